using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a fresh engine and an empty data folder, and boots the game as the example does.
public abstract class GameTest : IDisposable
{
	protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
		UniAndroidPermission.TestDenied = false;
		Supersonic.Agent.TestVideoAvailable = false;
		UnityEngine.Purchasing.StandInStore.ApproveNextPurchase(null);
		EngineHost.Reset();
	}

	public void Dispose()
	{
		EngineHost.Reset();
		Directory.Delete(DataPath, true);
	}

	protected static GameManager Game { get { return Singleton<GameManager>.Instance; } }
	protected static ScreensManager Screens { get { return Singleton<ScreensManager>.Instance; } }

	// The example's start: Scene1 with KickStartScript, then frames until the opening screen is up.
	protected void Boot(float seconds = 3f)
	{
		GameHost.Boot();
		EngineHost.Run(seconds);
	}

	// Saved progress at a screen, then Continue on the opening screen: the game loads that screen's scene and starts it.
	protected void ContinueAt(int screenIndex)
	{
		Boot();
		Game.playerData.general.lastScreenPlayed = screenIndex;
		Game.SaveData();
		Screens.SetScreen(screenIndex);
		EngineHost.Run(4f);
		Assert.Equal(screenIndex, Screens.currentScreen);
	}
}
