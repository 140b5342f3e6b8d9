using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

// Encrypts the save data: AES with a key derived from the secret; the random IV is stored in front of the cipher text, all as base64.
public static class SimpleAES
{
	private static readonly byte[] Salt = Encoding.UTF8.GetBytes("TheOfficeQuestSalt");

	private static Aes CreateAes(string secret)
	{
		Aes aes = Aes.Create();
		aes.Key = Rfc2898DeriveBytes.Pbkdf2(secret, Salt, 1000, HashAlgorithmName.SHA256, 32);
		return aes;
	}

	public static string EncryptStringAES(string plainText, string secret)
	{
		using (Aes aes = CreateAes(secret))
		using (MemoryStream output = new MemoryStream())
		{
			output.Write(aes.IV, 0, aes.IV.Length);
			byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);
			output.Write(cipher, 0, cipher.Length);
			return Convert.ToBase64String(output.ToArray());
		}
	}

	public static string DecryptStringAES(string cipherText, string secret)
	{
		byte[] data = Convert.FromBase64String(cipherText);
		using (Aes aes = CreateAes(secret))
		{
			byte[] iv = new byte[aes.BlockSize / 8];
			Array.Copy(data, iv, iv.Length);
			return Encoding.UTF8.GetString(aes.DecryptCbc(new ReadOnlySpan<byte>(data, iv.Length, data.Length - iv.Length), iv));
		}
	}
}
