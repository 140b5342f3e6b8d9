/*
 * Saves through GameManager, then calls Initialize again, which gives playerData a new object
 * loaded from disk. The checked fields cover general and payment values, an int, bools and a
 * float. The file on disk is also read as text to show that the XML is not stored plain. The
 * second test writes bad saves straight through LocalStorage and expects the first-run defaults to
 * load.
 */
using Xunit;

// The player's progress saved by GameManager (PlayerDataVO's XML sealed by SimpleAES, kept by LocalStorage) and loaded back.
public class SaveDataTests : GameTest
{
	[Fact]
	public void ProgressSavedByGameManagerLoadsBackIntoFreshPlayerDataAndIsNotPlainXmlOnDisk()
	{
		Game.Initialize();
		PlayerDataVO data = Game.playerData;
		data.general.isFirstTime = false;
		data.general.lastScreenPlayed = 27;
		data.payment.bHintCount = 7;
		data.payment.picHintCount = 4;
		data.payment.part2Open = true;
		data.general.mSoundsEnabled = false;
		data.general.musicVolume = 0.3f;
		Game.SaveData();

		Game.Initialize();
		PlayerDataVO loaded = Game.playerData;
		// NotSame shows that the values came back from disk and not from the object kept in
		// memory.
		Assert.NotSame(data, loaded);
		Assert.False(loaded.general.isFirstTime);
		Assert.Equal(27, loaded.general.lastScreenPlayed);
		Assert.Equal(7, loaded.payment.bHintCount);
		Assert.Equal(4, loaded.payment.picHintCount);
		Assert.True(loaded.payment.part2Open);
		Assert.False(loaded.general.mSoundsEnabled);
		Assert.Equal(0.3f, loaded.general.musicVolume);
		string onDisk = LocalStorage.LoadPlayerData();
		Assert.DoesNotContain("<root>", onDisk);
		Assert.DoesNotContain("lastScreenPlayed", onDisk);
	}

	[Fact]
	public void SaveFileOfGarbageOrSealedWithAnotherSecretLoadsAsTheDefaults()
	{
		Game.Initialize();
		Game.playerData.general.isFirstTime = false;
		Game.playerData.general.lastScreenPlayed = 27;
		Game.SaveData();
		// Decrypting with AppConfigurationScript.SCREEN_SIZE_MAX as the secret gives the plain
		// XML. Sealing it again with another secret makes a save that is well formed but that the
		// game loads only as defaults.
		string xml = SimpleAES.DecryptStringAES(LocalStorage.LoadPlayerData(), AppConfigurationScript.SCREEN_SIZE_MAX);

		foreach (string saved in new[] { "not a save file", SimpleAES.EncryptStringAES(xml, "another secret") })
		{
			LocalStorage.SavePlayerData(saved);
			Game.Initialize();
			Assert.True(Game.playerData.general.isFirstTime);
			Assert.Equal(0, Game.playerData.general.lastScreenPlayed);
		}
	}
}
