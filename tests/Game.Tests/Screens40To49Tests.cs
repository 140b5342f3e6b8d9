using System;
using System.IO;
using System.Text;
using GAF.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Scenes 13 to 21: the bird game, the numbers game, the river game, the desert screens and the end.
public class Screens40To49Tests : GameTest
{
	// What the game logs (the analytics events among it), kept for the test while still printed.
	private sealed class Logged : TextWriter
	{
		/// <summary>
		/// TextWriter sends its other Write overloads through Write(char) by default, so overriding
		/// only this one captures everything printed. Each character is also passed on to Out, so
		/// the console still shows it.
		/// </summary>
		public readonly TextWriter Out;
		public readonly StringBuilder Text = new StringBuilder();
		public Logged(TextWriter output) { Out = output; }
		public override Encoding Encoding { get { return Out.Encoding; } }
		public override void Write(char value) { Text.Append(value); Out.Write(value); }
	}
	/// <summary>
	/// This field is static, so it is set once, before the first constructor calls SetOut. Every
	/// test's Logged therefore wraps the real console, not the previous test's Logged.
	/// </summary>
	private static readonly TextWriter Printed = Console.Out;
	private readonly Logged mLog = new Logged(Printed);

	public Screens40To49Tests()
	{
		// xUnit builds a new instance for each test, so mLog.Text holds only this test's output.
		// The Contains checks on logged results rely on that.
		Console.SetOut(mLog);
	}

	private static string Playing(string clip)
	{
		// This throws if the clip object or its baked movie clip is missing.
		return GameObject.Find(clip).GetComponent<GAFBakedMovieClip>().currentSequence.name;
	}

	// The story so far (states, items), told once before the target screen starts (the harness calls back at each load of its scene).
	private static Action<GameObject> Story(Action story)
	{
		// The flag lives in the closure, so each Story call gets its own flag. A later reload of
		// the same scene does not replay the story.
		bool told = false;
		return screen =>
		{
			if (!told)
				story();
			// The flag is set after story() runs. If story throws, the next load tries it again.
			told = true;
		};
	}

	private static GameObject Cube(int number)
	{
		// Cubes are numbered from 1.
		return GameObject.Find("NumbersGameCube" + number);
	}

	// Screen41, the numbers game (index 42): a chain of neighbouring cubes that sums to each level's target.
	[Fact]
	public void Screen41TakesTheBatterySolvesEachLevelByItsChainOfCubesAndReturnsToScreen43Won()
	{
		ContinueAt(42, Story(() => Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S43_Battery)));
		// Cube images stay off until the battery is in.
		Assert.False(Cube(1).GetComponent<Image>().enabled);
		Click("UI_41Battery", 1.1f);
		Assert.False(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S43_Battery));
		Assert.True(Game.screen41State.baterryIsIn);
		Text target = GameObject.Find("DT_41TargetText").GetComponent<Text>();
		// The text reads as chain sum / level target.
		Assert.Equal("0 / 10", target.text);
		Assert.Equal("1", Cube(1).GetComponentInChildren<Text>().text);

		// A chain grows by neighbours only; a press on a chain cube cuts the chain there; a press elsewhere starts anew.
		Click("NumbersGameCube1");
		Assert.Equal("1 / 10", target.text);
		Click("NumbersGameCube6");
		Assert.Equal("3 / 10", target.text);
		Click("NumbersGameCube2");
		Click("NumbersGameCube3");
		Assert.Equal("8 / 10", target.text);
		Assert.True(FindIn(Cube(6), "NumberGameArrowImage").GetComponent<Image>().enabled);
		Assert.Equal(90f, FindIn(Cube(6), "NumberGameArrowImage").transform.localEulerAngles.z);
		// Pressing cube 2 inside the chain drops it and every cube after it, leaving 1 + 2 = 3.
		Click("NumbersGameCube2");
		Assert.Equal("3 / 10", target.text);
		Assert.False(FindIn(Cube(3), "NumberGameFrameImage").GetComponent<Image>().enabled);
		// Each step in these chains changes the cube number by 1 or 4. The 1.6 s wait after each
		// chain lets the won level give way to the next before the next presses.
		foreach (int[] chain in new[] { new[] { 1, 2, 3, 4 }, new[] { 1, 5, 6, 2, 3 }, new[] { 13, 14, 10, 11, 15, 16 } })
		{
			foreach (int cube in chain)
			{
				Click("NumbersGameCube" + cube);
			}
			EngineHost.Run(1.6f);
		}
		Assert.Equal(3, Game.screen41State.currenLevel);
		Assert.True(Game.screen41State.numbersGameWon);
		for (int level = 1; level <= 3; level++)
		{
			// The colon after the level number keeps level 1 from matching a longer number.
			Assert.Contains("NumberGameLevelWinResult:" + level + ":", mLog.Text.ToString());
		}

		// The won game returns to Screen43, which then goes on by itself to Screen44.
		RunUntil(() => Screens.currentScreen == 44);
		Assert.Equal(GameManager.Screen43State.EnterFromEnum.NumbersGame, Game.screen43State.enterFrom);
		Assert.Equal("mini_game_finish", Playing("hero43b_baked"));
		RunUntil(() => Screens.currentScreen == 45);
		Assert.Equal(45, SavedData().general.lastScreenPlayed);
		Assert.False(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S43_Battery));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void Screen41WithoutTheBatteryStaysDarkAndItsCloseReturnsToScreen43NotWon()
	{
		ContinueAt(42);
		Click("UI_41Battery", 1.1f);
		Assert.False(Game.screen41State.baterryIsIn);
		Click("NumbersGameCube1");
		// Without the battery, a press changes nothing and the target text stays empty.
		Assert.Equal("", GameObject.Find("DT_41TargetText").GetComponent<Text>().text);

		Click("UI_41Close");
		RunUntil(() => Screens.currentScreen == 44);
		Assert.Equal("mini_game_close", Playing("hero43b_baked"));
		EngineHost.Run(1.6f);
		Assert.False(Game.screen41State.numbersGameWon);
		Assert.Equal("hero_idle3", Playing("hero43b_baked"));
		// After the unwon close, Screen43 shows the chapter purchase popup again.
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<BuyMoreContentCanvasScript>());
		Assert.Empty(EngineHost.Exceptions);
	}

	// Screen48 (index 49): the hero walks in, the hug ends it, and the game goes on to Screen49 in the same scene unsaved.
	[Fact]
	public void Screen48WaitsForTheHugThenGoesOnToScreen49()
	{
		ContinueAt(49);
		Assert.Equal("finish_idle", Playing("hero45d_baked"));
		Assert.True(Mark("UI_48Hug").activeSelf);
		Click("UI_48Hug");
		Assert.Equal("finish_hug", Playing("hero45d_baked"));
		RunUntil(() => Screens.currentScreen == 50);
		Assert.Equal("enter", Playing("cactus_end_49_baked"));
		// Moving on to Screen49 leaves the save at 49.
		Assert.Equal(49, SavedData().general.lastScreenPlayed);
		Assert.Empty(EngineHost.Exceptions);
	}

	// Screen49 (index 50), the end: to the flower, then into the elevator; the to-be-continued popup leads to the main menu.
	[Fact]
	public void Screen49PicksTheFlowerEntersTheElevatorAndEndsAtTheToBeContinuedPopup()
	{
		ContinueAt(50);
		Assert.Equal("idle1", Playing("cactus_end_49_baked"));
		Assert.False(Mark("UI_49HeroIdle2").activeSelf);
		Click("UI_49Elevator", 1.1f);
		Assert.Equal("idle2", Playing("cactus_end_49_baked"));
		// The elevator mark hides until the flower is picked.
		Assert.False(Mark("UI_49Elevator").activeSelf);
		Click("UI_49HeroIdle2", 1.1f);
		Assert.Equal("idle3", Playing("cactus_end_49_baked"));
		Click("UI_49Elevator");
		Assert.Equal("open_elevator", Playing("cactus_end_49_baked"));
		EngineHost.Run(1.1f);
		Assert.Equal("enter_elevator", Playing("cactus_end_49_baked"));
		EngineHost.Run(1.6f);
		Assert.True(Game.popupsManager.ToBeContinuesPopupOpen);

		// Unity appends "(Clone)" to the name of an instantiated object, and the popup is created
		// at run time.
		GameObject.Find("ToBeContinuedCanvas(Clone)").SendMessage("OnMainMenuButonPressed");
		RunUntil(() => Screens.currentScreen == 0);
		Assert.False(Game.popupsManager.ToBeContinuesPopupOpen);
		// Leaving to the main menu keeps the save at the last screen.
		Assert.Equal(50, SavedData().general.lastScreenPlayed);
		Assert.Empty(EngineHost.Exceptions);
	}

	// Screen42, the river game (index 43): three heroes and three bosses cross in a two-seat boat; bosses may never
	// outnumber heroes on a bank that has heroes.
	[Fact]
	public void Screen42LosesWhenBossesOutnumberHeroesRestartsAndIsWonByTheElevenCrossings()
	{
		ContinueAt(43);
		RunUntil(() => Mark("UI_42RightHero1Image").activeSelf);
		Assert.False(Mark("UI_42LeftHero1Image").activeSelf);

		// Two heroes leave one hero with three bosses on the right bank, so the game is lost.
		Cross("UI_42RightHero1Image", "UI_42RightHero2Image");
		Assert.Equal("lose3", Playing("river_game_boss3_baked"));
		Assert.Contains("RiverGameResult:False", mLog.Text.ToString());
		EngineHost.Run(1.1f);
		Assert.Equal(5, GameObject.Find("GameLosePanel").transform.childCount);
		RunUntil(() => Mark("UI_42RightHero1Image").activeSelf);
		Assert.Equal("idle1", Playing("river_game_hero1_baked"));

		// Bank counts as heroes/bosses, left then right: 0/2 3/1, 0/1 3/2, 0/3 3/0, 0/2 3/1, 2/2
		// 1/1, 1/1 2/2, 3/1 0/2, 3/0 0/3, 3/2 0/1, 3/1 0/2, 3/3 0/0. No bank with heroes ever has
		// more bosses.
		Cross("UI_42RightBoss1Image", "UI_42RightBoss2Image");
		Assert.True(Mark("UI_42LeftBoss1Image").activeSelf);
		Assert.False(Mark("UI_42RightHero1Image").activeSelf);
		Cross("UI_42LeftBoss1Image");
		Cross("UI_42RightBoss1Image", "UI_42RightBoss3Image");
		Cross("UI_42LeftBoss1Image");
		Cross("UI_42RightHero1Image", "UI_42RightHero2Image");
		Cross("UI_42LeftHero1Image", "UI_42LeftBoss2Image");
		Cross("UI_42RightHero1Image", "UI_42RightHero3Image");
		Cross("UI_42LeftBoss3Image");
		Cross("UI_42RightBoss1Image", "UI_42RightBoss2Image");
		Cross("UI_42LeftBoss1Image");
		Cross("UI_42RightBoss1Image", "UI_42RightBoss3Image");
		Assert.Equal("win6", Playing("river_game_hero1_baked"));
		Assert.Contains("RiverGameResult:True", mLog.Text.ToString());

		RunUntil(() => Screens.currentScreen == 46);
		Assert.True(Game.screen45State.solvedBossBrainTest);
		Assert.Equal(GameManager.Screen45State.EnterFromEnum.BrainTest, Game.screen45State.enterFrom);
		Assert.Empty(EngineHost.Exceptions);
	}

	// Boards each of `marks` in turn, rows the boat (the scene-wired move button) and lets the boat unload on the other bank.
	private void Cross(params string[] marks)
	{
		foreach (string mark in marks)
		{
			Click(mark, 1.1f);
		}
		// The boat is moved through its screen's message, not a click on a button.
		GameObject.Find("Screen42").SendMessage("OnUIMoveBoatButtonPressed");
		// The next boarding happens only after the boat has crossed and unloaded.
		EngineHost.Run(1.1f + 1.3f);
	}

	// Screen40, the bird game (index 41): five timed levels, each won at its on/off switch; the parts the bird touches
	// open its way; electricity and the timer kill the bird and the level restarts.
	[Fact]
	public void Screen40PlaysItsFiveLevelsThroughTheirPartsRestartsOnDeathAndIsWonToScreen44()
	{
		ContinueAt(41);
		Assert.Equal("idle", Playing("BirdGame_birda_baked"));
		Assert.False(Mark("light0").activeSelf);

		// GameObject.Find returns the first ElectricityLight, which belongs to level 1. Touching
		// it kills the bird there.
		Touch("ElectricityLight");
		Assert.Equal("electricity", Playing("BirdGame_birda_baked"));
		NextLevelStarts();
		Assert.Contains("BirdGameLevelResult:1:False", mLog.Text.ToString());
		// currentLevel counts levels won. A death leaves it unchanged.
		Assert.Equal(0, Game.screen40State.currentLevel);

		Touch("Level1BirdButton");
		Assert.True(GameObject.Find("Level1ElevatorUpDown").GetComponent<BirdGameElevatorScript>().mBIsActive);
		Touch("Level1BirdSwitch");
		Assert.Equal("push", Playing("BirdGame_birda_baked"));
		Assert.False(FindIn(GameObject.Find("Level1Electrocity"), "ElectricityLight").activeSelf);
		EngineHost.Run(1.1f);
		Assert.Equal("idle", Playing("BirdGame_birda_baked"));
		WinLevel(1);

		Touch("Level2BirdSwitch", 1.1f);
		Assert.True(GameObject.Find("Level2ElevatorUpDown").GetComponent<BirdGameElevatorScript>().mBIsActive);
		Assert.Equal(1f, FindIn(GameObject.Find("Level2Gate"), "GateUp").transform.localPosition.y, 2);
		Touch("Level2BirdButton");
		Assert.False(FindIn(GameObject.Find("Level2Electrocity1"), "ElectricityLight").activeSelf);
		WinLevel(2);

		// Level 3 turns the lights off; the time running out kills the bird, and the level starts again lit.
		Touch("Level3BirdButton");
		Touch("Level3BirdSwitch", 1.1f);
		Assert.Equal("idle_black", Playing("BirdGame_birda_baked"));
		// The 70 s limit is longer than level 3's 1:03, which is the time shown again after the
		// restart.
		RunUntil(() => Playing("BirdGame_birda_baked") == "electricity", 70f);
		Assert.Equal("0:00", GameObject.Find("GameTime").GetComponent<Text>().text);
		NextLevelStarts();
		Assert.Equal("1:03", GameObject.Find("GameTime").GetComponent<Text>().text);
		Assert.Equal("BirdGameLevel3LightsOnAnimation", Mark("BirdGameLevel3").GetComponent<Animator>().LastPlayed);
		Assert.Equal("idle", Playing("BirdGame_birda_baked"));
		Touch("Level3BirdButton");
		WinLevel(3, "win_black");

		Touch("Level4BirdButton");
		Assert.True(GameObject.Find("Level4ElevatorUpDown").GetComponent<BirdGameElevatorScript>().mBIsActive);
		Touch("Level4BirdSwitch");
		WinLevel(4);

		// Level 5: button 1 opens gate 2, button 3 opens gate 3 and button 4 closes it, button 5 turns the electricity off.
		Touch("Level5BirdSwitch");
		Touch("Level5BirdButton1");
		Touch("Level5BirdButton3", 1.1f);
		Assert.Equal(1f, FindIn(GameObject.Find("Level5Gate3"), "GateUp").transform.localPosition.y, 2);
		Touch("Level5BirdButton4", 1.1f);
		// The gate's GateUp sits at y 1 when open and at 0.45 once button 4 closes it. Both are
		// checked to two decimal places.
		Assert.Equal(0.45f, FindIn(GameObject.Find("Level5Gate3"), "GateUp").transform.localPosition.y, 2);
		Touch("Level5BirdButton5");
		Assert.False(FindIn(GameObject.Find("Level5Electrocity"), "ElectricityLight").activeSelf);
		Touch("Level5OnOffSwitch", 1.1f);
		Assert.Equal(5, Game.screen40State.currentLevel);
		Assert.True(Mark("light4").activeSelf);

		RunUntil(() => Screens.currentScreen == 45);
		Assert.True(Game.screen40State.birdGameWon);
		Assert.Equal(GameManager.Screen44State.EnterFromEnum.BirdGame, Game.screen44State.enterFrom);
		// The won bird game leaves the save at 41, although Screen44 is showing.
		Assert.Equal(41, SavedData().general.lastScreenPlayed);
		Assert.Empty(EngineHost.Exceptions);
	}

	// The physics' part: the bird and the named object (or its tagged child) touch, and both get the engine's trigger call.
	private static void Touch(string part, float secondsAfter = 0.1f)
	{
		GameObject bird = GameObject.Find("BirdGame_birda_baked");
		GameObject other = GameObject.Find(part);
		// Both sides get the trigger call, as two colliding 2D colliders would.
		other.SendMessage("OnTriggerEnter2D", bird.GetComponent<Collider2D>());
		bird.SendMessage("OnTriggerEnter2D", other.GetComponent<Collider2D>());
		EngineHost.Run(secondsAfter);
	}

	// The bird reaches the level's on/off switch: the level is won, its light goes on and the next level starts.
	private void WinLevel(int level, string win = "win")
	{
		Touch("Level" + level + "OnOffSwitch");
		Assert.Equal(win, Playing("BirdGame_birda_baked"));
		EngineHost.Run(1.1f);
		Assert.Equal(level, Game.screen40State.currentLevel);
		// Lights are numbered from 0, so level n lights light(n - 1).
		Assert.True(Mark("light" + (level - 1)).activeSelf);
		NextLevelStarts();
		// Level 5 does not use WinLevel, because there is no BirdGameLevel6. Its win leads to
		// Screen44 instead.
		Assert.True(Mark("BirdGameLevel" + (level + 1)).activeSelf);
	}

	// The curtain closes, the level is set up again and the curtain opens on it.
	private static void NextLevelStarts()
	{
		// The three 1.1 s waits cover closing the curtain, setting the level up and opening the
		// curtain.
		EngineHost.Run(1.1f + 1.1f + 1.1f);
		// "_black" is stripped so the check also holds while level 3's lights are off.
		Assert.Equal("idle", Playing("BirdGame_birda_baked").Replace("_black", ""));
	}

	// Screen46 (index 47): the wheel, the stick into the pool for the bird to climb the pole and catch the birdy, then the
	// hero and the bird push the elephant away, back to Screen44 with it.
	[Fact]
	public void Screen46TakesTheWheelPlantsTheStickCatchesTheBirdyAndPushesTheElephantToScreen44()
	{
		ContinueAt(47, Story(() =>
		{
			Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S44_Stick);
			// This marks Screen44 as visited before.
			Game.screen44State.firstTimeOnScreen = false;
		}));
		Assert.True(Mark("UI_46Wheel").activeSelf);
		Click("UI_46PollUp", 1.1f);
		Assert.Equal("birdy_idle", Playing("birdy46_baked"));
		Assert.True(Game.screen46State.birdOnPole);

		Click("UI_46Wheel", 3.1f);
		Assert.True(Game.screen46State.tookWheel);
		Assert.True(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S46_Bycicle));
		Assert.False(Mark("UI_46Wheel").activeSelf);
		Click("UI_46PollDown", 1.1f);
		Assert.True(Game.screen46State.stickInPool);
		Assert.False(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S44_Stick));

		Click("UI_46BirdIdle", 1.1f);
		Assert.True(Mark("UI_46HeroIdle").activeSelf);
		Click("UI_46PollDown", 1.1f);
		Assert.Equal("birdman_birdy_cycle", Playing("birdman46_baked"));
		Click("UI_46PollUp", 2.1f);
		Assert.False(Game.screen46State.birdOnPole);
		Assert.True(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S46_Bird));

		Click("UI_46Elephant", 2.1f);
		Assert.Equal("birdman_nose_idle", Playing("birdman46_baked"));
		Click("UI_46HeroIdle", 2.1f);
		Assert.Equal("elephant_push", Playing("hero46_baked"));
		RunUntil(() => Screens.currentScreen == 45);
		Assert.False(Game.screen46State.elephentInScreen);
		Assert.Equal(GameManager.Screen44State.EnterFromEnum.RightTraffic2, Game.screen44State.enterFrom);
		Assert.Equal("elephant_enter", Playing("hero44c_baked"));
		Assert.Empty(EngineHost.Exceptions);
	}

	// Screen47 (index 48): the bottle and the ball; the giraffe's doors memory game (four levels of animals behind doors,
	// one answer cube shows them in their order) gives the cork; the monkeys' game trades items up to the banana; the wheel;
	// out to the left, back to Screen44.
	[Fact]
	public void Screen47WinsTheMemoryGameAfterAMissTradesThroughTheMonkeysToTheBananaAndLeavesToScreen44()
	{
		ContinueAt(48, Story(() =>
		{
			Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S44_Bill50);
			Game.screen45State.cactus2HasFallen = true;
		}));
		Click("UI_47Ball", 1.1f);
		Assert.True(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_Ball));
		Click("UI_47Giraffe", 1.1f);
		Assert.Equal("hero_idle1", Playing("hero47b_baked"));
		Click("UI_47Bottle", 1.1f);
		Assert.True(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_Bottle));

		Click("UI_47Giraffe");
		int answer = WatchTheDoors(3);
		// (answer + 1) % 4 is always a cube other than the answer, wrapping 3 to 0. It is the
		// miss.
		GameObject.Find("Screen47").SendMessage("OnGameAnswerSelected", (answer + 1) % 4);
		RunUntil(() => Playing("hero47b_baked") == "hero_idle1");
		Assert.Contains("MemoryGameProgress:False:0", mLog.Text.ToString());
		Assert.False(Game.screen47State.wonMemoryGame);
		Click("UI_47Giraffe");
		// After the miss the game starts again at its first level. The four levels show 3, 4, 4
		// and 5 doors.
		foreach (int doors in new[] { 3, 4, 4, 5 })
		{
			GameObject.Find("Screen47").SendMessage("OnGameAnswerSelected", WatchTheDoors(doors));
		}
		RunUntil(() => Game.screen47State.wonMemoryGame);
		// The last of the four levels is logged as 3, counting from 0.
		Assert.Contains("MemoryGameProgress:True:3", mLog.Text.ToString());
		Assert.True(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_Corc));

		Click("UI_47MonkeyDriver", 1.1f);
		Assert.True(Game.screen47State.monkeyGotMoney);
		Assert.False(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S44_Bill50));
		foreach (string door in new[] { "UI_47Door4", "UI_47Door5", "UI_47Door2", "UI_47Door1", "UI_47Door4", "UI_47Door3" })
		{
			Click(door, 1.1f);
		}
		Assert.True(Game.screen47State.wonMonkeyGame);
		Assert.True(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_Banana));
		Assert.False(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_PaperBird));
		EngineHost.Run(1.1f);
		Assert.False(Mark("UI_47MonkeyDriver").activeSelf);

		Click("UI_47Wheel", 1.1f);
		Assert.True(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S46_Bycicle));
		Click("UI_47ExitLeft");
		RunUntil(() => Screens.currentScreen == 45);
		Assert.Equal(GameManager.Screen44State.EnterFromEnum.RightLimo, Game.screen44State.enterFrom);
		Assert.Empty(EngineHost.Exceptions);
	}

	// A player's eyes on the memory game: which animal each door shows as they open, then the answer cube (0-based)
	// whose pictures show those animals in that order.
	private static int WatchTheDoors(int doors)
	{
		string[] animals = { "fish47", "forest_dude47", "pig_loop47", "pineapple47", "bunny2_47", "bunny47", "egglady47", "carrot47" };
		// The doors are read only once the first door holds an animal.
		RunUntil(() => GameObject.Find("Door1").transform.childCount > 0);
		// This allows 0.1 s for each door to open.
		EngineHost.Run(0.1f * doors);
		string[] pictures = new string[doors];
		for (int d = 0; d < doors; d++)
		{
			string animal = GameObject.Find("Door" + (d + 1)).transform.GetChild(0).name.Replace("_baked", "");
			// The animal's place in the list, counted from 1, names its picture. For example,
			// pig_loop47 becomes memory_game_character3. An animal not in the list gives
			// character0, which no cube shows, so the throw below is reached.
			pictures[d] = "memory_game_character" + (Array.IndexOf(animals, animal) + 1);
		}
		// The answer cubes can be read only once the game's canvas is enabled.
		RunUntil(() => GameObject.Find("MemoryGameCanvas").GetComponent<Canvas>().enabled);
		for (int cube = 0; cube < 4; cube++)
		{
			GameObject answer = GameObject.Find("GameResultCube" + (cube + 1));
			bool same = true;
			for (int d = 0; d < doors; d++)
			{
				same &= FindIn(answer, "AnswerImage" + (d + 1)).GetComponent<Image>().sprite.name == pictures[d];
			}
			if (same)
				return cube;
		}
		// This is reached only when none of the four cubes matches the doors in order.
		throw new Exception("no answer cube shows the doors' animals");
	}

	// Screen45 (index 46): the cactus blocks the way until the bird's music and the bottle make it drunk and three dances
	// put it to sleep (its hand and a ball to take); a ball fells the second cactus; the boss's funny test wants three
	// balls, the banana and the bike; with the other two tests solved it is the finish, on to Screen48.
	[Fact]
	public void Screen45PutsTheCactusToSleepFellsTheSecondAndPassesTheFunnyTestWithAllItsItemsToScreen48()
	{
		ContinueAt(46, Story(() =>
		{
			foreach (ItemsManager.GAME_ITEMS item in new[] { ItemsManager.GAME_ITEMS.S47_Bottle, ItemsManager.GAME_ITEMS.S46_Bycicle, ItemsManager.GAME_ITEMS.S47_Banana, ItemsManager.GAME_ITEMS.S44_Ball, ItemsManager.GAME_ITEMS.S47_Ball })
				Singleton<ItemsManager>.Instance.AddItem(item);
			Game.screen45State.solvedBossBrainTest = true;
			Game.screen45State.solvedBossStrengthTest = true;
		}));
		RunUntil(() => Mark("UI_AR45OutRight").activeSelf);
		Click("UI_AL45LeftArea");
		Assert.Equal("stop1", Playing("cactus45a-1_baked"));
		EngineHost.Run(1.1f);
		Assert.True(Mark("UI_45Bird").activeSelf);

		Click("UI_45Bird", 1.05f);
		Click("UI_45Cactus1", 1.1f);
		Assert.True(Game.screen45State.cactusDrunk);
		Assert.False(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_Bottle));
		Assert.Equal("drunk_idle", Playing("cactus45a-1_baked"));
		Click("UI_45Bird", 1.05f);
		Click("UI_45Cactus1", 1.1f);
		Assert.Equal("dizzy1", Playing("cactus45a-1_baked"));
		Click("UI_45Cactus1", 1.1f);
		Assert.Equal("dizzy2", Playing("cactus45a-1_baked"));
		Click("UI_45Cactus1", 1.1f);
		Assert.True(Game.screen45State.cactus1Sleeping);
		Click("UI_45CactusSleep", 1.1f);
		Click("UI_45CactusBall1", 1.1f);
		Assert.True(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S45_Hand));
		Assert.True(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S45_Ball1));

		Click("UI_AL45LeftArea", 1.1f);
		Click("UI_45Cactus2", 1.1f);
		Assert.True(Game.screen45State.cactus2HasFallen);
		Assert.False(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S45_Ball1));
		// The Story gave two balls and the first was spent on the second cactus. With one ball
		// left the funny test fails, and it passes once Ball2 makes three.
		Click("UI_45Boss", 2.1f);
		Assert.Equal("clouds_2_3", Playing("boss45b_baked"));
		Assert.False(Mark("UI_45BossTestBrain").activeSelf);
		Click("UI_45BossTestFunny");
		Assert.Equal("funny_bikeBanana", Playing("hero45d_baked"));
		EngineHost.Run(1f);
		Assert.False(Game.screen45State.solvedBossFunnyTest);

		Click("UI_AR45RightArea", 1.1f);
		Click("UI_45CactusBall2", 1.1f);
		Assert.True(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S45_Ball2));
		Click("UI_AL45LeftArea", 1.1f);
		Click("UI_45Boss", 2.1f);
		Click("UI_45BossTestFunny", 1.1f);
		Assert.True(Game.screen45State.solvedBossFunnyTest);
		Assert.Equal("finish", Playing("hero45d_baked"));
		RunUntil(() => Screens.currentScreen == 49);
		// The funny test and the finish use up every item held.
		Assert.Empty(Singleton<ItemsManager>.Instance.GetAllItems());
		// The save stays at 46 when the game moves on to index 49.
		Assert.Equal(46, SavedData().general.lastScreenPlayed);
		Assert.Empty(EngineHost.Exceptions);
	}

	// Screen43 (index 44): the chapter-3 purchase comes first; then the bird plays to the lizard so the hero can pull the
	// key from its tail, the rodeo knocks the battery off the elephant, and the key opens the pool door to the numbers
	// game, entered again through the open door after closing it.
	[Fact]
	public void Screen43IsBoughtThenTakesTheKeyAndTheBatteryAndEntersTheNumbersGameThroughThePoolDoor()
	{
		ContinueAt(44, Story(() => Game.screen43State.horseIsClosed = true)); // the horse's dance, timed on the art's lengths, closed it earlier
		BuyMoreContentCanvasScript popup = UnityEngine.Object.FindObjectOfType<BuyMoreContentCanvasScript>();
		Assert.Equal(BuyMoreContentCanvasScript.ChapterTypeEnum.Chapter3, popup.mChapter);
		Assert.False(Mark("UI_43Lizard").activeSelf);
		// These calls follow the popup's clips in order: pop-in, then buy, then pop-out. The
		// purchase is approved before the buy press.
		popup.OnPopinAnimationFinished(); // the pop-in clip's event
		UnityEngine.Purchasing.StandInStore.ApproveNextPurchase(Constants.IAP_GAME_PART_3);
		popup.UIOnBuyButtonPressed();
		popup.OnPopoutAnimationFinished(); // the pop-out clip's event
		EngineHost.Run(0.1f);
		Assert.True(SavedData().payment.part3Open);
		// The lizard appears only after chapter 3 is bought.
		Assert.True(Mark("UI_43Lizard").activeSelf);

		Click("UI_43BirdIdleRight", 1.1f);
		Click("UI_43Lizard", 2.05f);
		Assert.Equal("birdMan_lizard_loop", Playing("birdMan43d_baked"));
		Click("UI_43Lizard", 2.1f);
		Assert.True(Game.screen43State.keyIsOut);
		Click("UI_43Key", 3.1f);
		Assert.True(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S43_Key));

		Click("UI_43Horse", 2.1f);
		Assert.Equal("rodeo_loop", Playing("horse43a_baked"));
		Click("UI_43ElephentRodeo");
		Assert.True(Game.screen43State.elephantGotHit);
		RunUntil(() => Mark("UI_43Battery").activeSelf);
		Assert.Equal("wheel_idle", Playing("elephant43b_baked"));
		Assert.True(Game.screen43State.batteryOnFloor);
		Click("UI_43Battery", 2.1f);
		Assert.True(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S43_Battery));

		Click("UI_43Pool");
		RunUntil(() => Screens.currentScreen == 42);
		Assert.True(Game.screen43State.poolDoorOpen);
		Assert.False(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S43_Key));
		// The key was spent opening the pool door. The door stays open, so the second entry needs
		// no key.
		Click("UI_41Close");
		RunUntil(() => Screens.currentScreen == 44);
		RunUntil(() => Mark("UI_43Pool").activeSelf);
		Click("UI_43Pool");
		RunUntil(() => Screens.currentScreen == 42);
		Assert.Equal(44, SavedData().general.lastScreenPlayed);
		Assert.Empty(EngineHost.Exceptions);
	}

	// Screen44 (index 45), back from the won bird game: the bird comes out of the cash machine with its cover off, so the
	// pipe can be pulled out and, on the elephant's nose, connected; the hero jumps on the elephant and, with the bird, jumps
	// the flower out: on to Screen45, saved. The way left stays closed before.
	[Fact]
	public void Screen44PullsThePipeConnectsItToTheElephantAndJumpsTheFlowerOutToScreen45()
	{
		ContinueAt(45, Story(() =>
		{
			Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S46_Bird);
			Game.screen44State.firstTimeOnScreen = false;
			Game.screen44State.enterFrom = GameManager.Screen44State.EnterFromEnum.BirdGame;
			Game.screen44State.areGuysFighting = true;
			Game.screen44State.elephantOnScreen = true;
			Game.screen40State.birdGameWon = true;
		}));
		// Entering from the won bird game puts the cover on the floor and takes back the bird
		// item.
		Assert.True(Game.screen44State.coverOnFloor);
		Assert.False(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S46_Bird));
		RunUntil(() => Mark("UI_MachineHole").activeSelf);
		Click("UI_AL44ExitLeft");
		// The left exit refuses before the flower is out.
		Assert.Equal("out_no", Playing("hero44c_baked"));
		EngineHost.Run(1.1f);
		Click("UI_44Stick", 1.1f);
		Assert.True(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S44_Stick));

		Click("UI_MachineHole", 1.1f);
		Assert.True(Game.screen44State.pipeIsOut);
		Click("UI_Elephant", 2.1f);
		Assert.Equal("nose_idle", Playing("bird44b_baked"));
		Click("UI_44LeftArea", 1.1f);
		Assert.True(Game.screen44State.pipeIsConnected);
		Click("UI_HeoIdle5", 1.1f);
		Assert.Equal("jump_loop", Playing("hero44c_baked"));
		Click("UI_BirdIdle5", 1f);
		Assert.Equal("flower_out", Playing("hero44c_baked"));
		RunUntil(() => Screens.currentScreen == 46);
		Assert.True(Game.screen44State.flowerisOut);
		Assert.Equal(GameManager.Screen45State.EnterFromEnum.Right, Game.screen45State.enterFrom);
		Assert.Equal(46, SavedData().general.lastScreenPlayed);
		Assert.Empty(EngineHost.Exceptions);
	}

	// Screen44's cash machine, the guys fighting: the bird goes in to the bird game; closed unwon, the game gives it back.
	[Fact]
	public void Screen44SendsTheBirdIntoTheCashMachineToTheBirdGameWhoseCloseBringsItBackUnwon()
	{
		ContinueAt(45, Story(() =>
		{
			Game.screen44State.firstTimeOnScreen = false;
			Game.screen44State.enterFrom = GameManager.Screen44State.EnterFromEnum.RightTraffic1;
			Game.screen44State.areGuysFighting = true;
		}));
		// The bird is given after the screen has loaded, not in the Story.
		Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S46_Bird);
		Assert.True(Mark("UI_CashMachine").activeSelf);
		Click("UI_CashMachine");
		Assert.Equal("cash_bird1", Playing("hero44c_baked"));
		RunUntil(() => Screens.currentScreen == 41);
		GameObject.Find("Screen40").SendMessage("OnUICloseButtonPressed");
		RunUntil(() => Screens.currentScreen == 45);
		// The unwon close sends the bird back out of the machine, and the bird item returns.
		Assert.Equal("bird_out1", Playing("hero44c_baked"));
		RunUntil(() => Mark("UI_CashMachine").activeSelf);
		Assert.False(Mark("UI_MachineHole").activeSelf);
		Assert.False(Game.screen40State.birdGameWon);
		Assert.True(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S46_Bird));
		Assert.Equal(45, SavedData().general.lastScreenPlayed);
		Assert.Empty(EngineHost.Exceptions);
	}
}
