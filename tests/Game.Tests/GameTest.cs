using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a fresh engine and an empty data folder, and boots the game as the example does.
public abstract class GameTest : IDisposable
{
	/// <summary>
	/// A new folder per test, so no test sees another's saved progress; Dispose deletes it.
	/// </summary>
	protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
		// These switches are static and outlive a test, so each is put back to its default before
		// the engine is reset.
		UniAndroidPermission.TestDenied = false;
		Supersonic.Agent.TestVideoAvailable = false;
		UnityEngine.Purchasing.StandInStore.ApproveNextPurchase(null);
		EngineHost.Reset();
	}

	public void Dispose()
	{
		EngineHost.Reset();
		// The folder must exist by now: Directory.Delete throws when it does not.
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

	// The screens' roots as the host builds them, by script, for the scenes loaded since the test began.
	protected readonly Dictionary<Type, GameObject> ScreenRoots = new Dictionary<Type, GameObject>();

	// Saved progress at a screen, then the game goes there as Continue does: it loads the screen's scene (the host
	// builds its screens; `build` adds what the test clicks, before the scripts start) and starts the screen.
	protected void ContinueAt(int screenIndex, Action<GameObject> build = null)
	{
		Boot();
		Type target = GameHost.ScreenAt(screenIndex);
		// Runs on every scene load from here on, so ScreenRoots follows the scenes the test passes
		// through; `build` runs only for the scene that holds the target screen.
		SceneManager.sceneLoaded += (scene, mode) =>
		{
			foreach (Type script in GameHost.Scenes[scene.name])
			{
				ScreenRoots[script] = GameObject.Find(GameHost.ScreenName(script));
			}
			if (build != null && Array.IndexOf(GameHost.Scenes[scene.name], target) >= 0)
			{
				build(ScreenRoots[target]);
			}
		};
		// Saved before SetScreen, so the game finds this screen as its save point, as after a real
		// Continue.
		Game.playerData.general.lastScreenPlayed = screenIndex;
		Game.SaveData();
		Screens.SetScreen(screenIndex);
		EngineHost.Run(4f);
		Assert.Equal(screenIndex, Screens.currentScreen);
	}

	// The object of that name in a hierarchy, active or not (null when there is none).
	protected static GameObject FindIn(GameObject root, string name)
	{
		if (root.name == name)
			return root;
		for (int i = 0; i < root.transform.childCount; i++)
		{
			GameObject found = FindIn(root.transform.GetChild(i).gameObject, name);
			if (found != null)
				return found;
		}
		return null;
	}

	// The object of that name in the loaded screens, active or not (null when there is none).
	protected GameObject Mark(string name)
	{
		GameObject found = null;
		foreach (GameObject root in ScreenRoots.Values)
		{
			// `??` keeps the first match, so a name found in two screens gives the one met first;
			// a destroyed root compares equal to null and is skipped.
			found = found ?? (root != null ? FindIn(root, name) : null);
		}
		return found;
	}

	// Clicks the object of that name in the loaded screens, as a player does (nothing happens when it is not active).
	protected void Click(string name, float secondsAfter = 0.1f)
	{
		GameObject target = Mark(name);
		// Fails with the name before clicking, rather than clicking nothing.
		Assert.True(target != null, name + " is not in the scene");
		EngineHost.Click(target);
		EngineHost.Run(secondsAfter);
	}

	// The player data as saved on disk.
	protected static PlayerDataVO SavedData()
	{
		PlayerDataVO data = new PlayerDataVO();
		data.LoadFromString(LocalStorage.LoadPlayerData());
		return data;
	}

	// The GAF clip of the scene object of that name.
	protected static GAF.Core.GAFBakedMovieClip Clip(string name)
	{
		return GameObject.Find(name).GetComponent<GAF.Core.GAFBakedMovieClip>();
	}

	// Frames until the game shows `done` (at most `seconds` of game time).
	protected static void RunUntil(Func<bool> done, float seconds = 20f)
	{
		// Stops as soon as `done` holds; if `seconds` of frames pass first, the assert below
		// fails.
		for (float waited = 0f; !done() && waited < seconds; waited += EngineHost.FrameTime)
		{
			EngineHost.Step();
		}
		Assert.True(done());
	}
}
