using System.IO;
using UnityEngine;

// Keeps the (encrypted) player data in a file under the app's persistent data folder.
public static class LocalStorage
{
	private const string PLAYER_DATA_FILE_NAME = "playerData.dat";

	private static string PlayerDataPath
	{
		get { return Path.Combine(Application.persistentDataPath, PLAYER_DATA_FILE_NAME); }
	}

	public static void SavePlayerData(string playerData)
	{
		File.WriteAllText(PlayerDataPath, playerData);
	}

	public static string LoadPlayerData()
	{
		return File.Exists(PlayerDataPath) ? File.ReadAllText(PlayerDataPath) : "";
	}
}
