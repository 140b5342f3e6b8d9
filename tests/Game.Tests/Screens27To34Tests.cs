using System;
using System.Collections.Generic;
using System.Linq;
using GAF.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Items = ItemsManager.GAME_ITEMS;
using Owl = GameManager.Screen27State.OwlStateEnum;

/// <summary>
/// Each test continues the saved game at one screen and plays it through its marks. ContinueAt and
/// Screens.currentScreen count one above the ScreenN names, so Screen28 is 29.
/// </summary>
public class Screens27To34Tests : GameTest
{
	[Fact]
	public void Screen27TheOwlKeepsTheCoinUntilItIsOnTheGroundThenTheThirdCoinAsksForARating()
	{
		ContinueAt(28);
		// Finish calls are only recorded from here on, so this must come before any click that can
		// end the screen.
		List<(bool, int, bool)> finishes = Finishes(typeof(Screen27Manager));
		GAFBakedMovieClip hero = Clip("hero27_baked");
		Assert.False(Game.screen27State.firstTimeOnScreen);

		// While the owl has not fallen, clicking it only plays coin1, and the coin stays with the
		// owl.
		ClickPlays("UI27OwlImage", hero, "idleA_idleB", "coin1");
		Assert.Equal("coin1", Clip("owl27a_baked").currentSequence.name);
		Assert.False(ItemsManager.Instance.HaveItem(Items.S27_Coin));
		ClickPlays("UI_AL27GoLeftImage", hero, "idleB_out");
		Assert.Equal(new[] { (false, 29, true) }, finishes);
		Assert.Equal(GameManager.Screen28State.EnterFromEnum.Right, Game.screen28State.EnterFrom);
		EngineHost.Run(1.5f);
		Assert.Equal(29, Screens.currentScreen);
		Plays(Clip("hero28a_baked"), "enter");

		// the owl fell from the swing (Screen28), and the other two coins are in the bag
		Game.screen27State.owlState = Owl.OnGround;
		// The two Screen31 coins are added first, so taking this coin makes three. That sets
		// showedRateUsOn3Coins and brings up the rating popup.
		ItemsManager.Instance.AddItem(Items.S31_Coin);
		ItemsManager.Instance.AddItem(Items.S31_Coin2);
		ClickPlays("UI_AR28GoRightImage", Clip("hero28a_baked"), "idleA_back");
		EngineHost.Run(1.5f);
		Assert.Equal(28, Screens.currentScreen);
		// Back on the screen with the owl on the ground, the owl shows idleD and the hero comes in
		// with out_idleD.
		Assert.Equal("idleD", Clip("owl27a_baked").currentSequence.name);
		Plays(hero, "out_idleD");
		ClickPlays("UI27CoinImage", hero, "take_coin");
		Assert.True(ItemsManager.Instance.HaveItem(Items.S27_Coin));
		Assert.True(Game.screen27State.showedRateUsOn3Coins);
		// The popup is given a second to come up before it is looked for.
		EngineHost.Run(1f);
		Assert.NotNull(GameObject.FindObjectOfType<RateUsCanvasScript>());

		ClickPlays("UI_AL27GoLeftImage", hero, "idleE_out");
		// Only the count of finish calls is checked here, not the second call's values.
		Assert.Equal(2, finishes.Count);
		EngineHost.Run(1.5f);
		Assert.Equal(29, Screens.currentScreen);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void Screen28TheStringTheOwlAndTheSwingTurnTheOwlOverTwoRoomsThenTheRemoteAndTheScissorsGiveTheTVAndTheSpoon()
	{
		ContinueAt(29, screen =>
		{
			Game.screen27State.firstTimeOnScreen = false;
		});
		List<(bool, int, bool)> finishes = Finishes(typeof(Screen28Manager));
		Screen28Manager screen28 = ScreenRoots[typeof(Screen28Manager)].GetComponent<Screen28Manager>();
		GAFBakedMovieClip hero = Clip("hero28a_baked");
		GAFBakedMovieClip swing = Clip("swing28_baked");

		// The picture hint follows the puzzle: attach the string, then the owl on the swing, then
		// the owl on the ground.
		Assert.Equal(HintsManager.SCREEN_28_ATTACH_STRING, screen28.GetPicHintIndex(false));
		// Before the string is in place, the swing only plays swing1. The string has to be taken,
		// then used on the swing.
		ClickPlays("UI28SwingImage", hero, "swing1");
		ClickPlays("UI28StringImage", hero, "idleA_idleB", "string");
		Assert.True(ItemsManager.Instance.HaveItem(Items.S28_String));
		Assert.False(FindIn(ScreenRoots[typeof(Screen28Manager)], "UI28StringImage").activeSelf);
		ClickPlays("UI28SwingImage", hero, "idleB_idleA", "swing2");
		// Using the string on the swing takes it out of the bag.
		Assert.False(ItemsManager.Instance.HaveItem(Items.S28_String));
		Assert.True(Game.screen28State.stringInPlace);
		Assert.Equal("swing2_idle", swing.currentSequence.name);
		Assert.Equal(HintsManager.SCREEN_28_OWL_ON_SWING, screen28.GetPicHintIndex(false));
		ClickPlays("UI28SwingImage", hero, "swing3"); // an empty swing

		ItemsManager.Instance.AddItem(Items.S29_Owl); // won on Screen29
		// With the owl in the bag, the swing puts it on and takes it from the bag. The next click
		// turns it over (owlState Turned).
		ClickPlays("UI28SwingImage", hero, "swing4");
		Assert.True(Game.screen28State.owlOnSwing);
		Assert.False(ItemsManager.Instance.HaveItem(Items.S29_Owl));
		ClickPlays("UI28SwingImage", hero, "swing5");
		Assert.Equal(Owl.Turned, Game.screen27State.owlState);
		Assert.Equal(HintsManager.SCREEN_28_OWL_ON_GROUND2, screen28.GetPicHintIndex(false));
		ClickPlays("UI28SwingImage", hero, "swing5_2"); // the turned owl must be seen first

		// Screen27 must be visited now. sawOwlTurned is set there, and only after that does the
		// swing drop the owl (swing6 rather than swing5_2).
		ClickPlays("UI_AR28GoRightImage", hero, "idleA_back");
		Assert.Equal(new[] { (false, 28, true) }, finishes);
		EngineHost.Run(1.5f);
		Assert.Equal(28, Screens.currentScreen);
		Assert.True(Game.screen27State.sawOwlTurned);
		Plays(Clip("hero27_baked"), "out_idle");
		ClickPlays("UI27OwlImage", Clip("hero27_baked"), "coin2");
		Assert.Equal("idleC", Clip("owl27a_baked").currentSequence.name);
		ClickPlays("UI_AL27GoLeftImage", Clip("hero27_baked"), "idleB_out");
		EngineHost.Run(1.5f);
		Assert.Equal(29, Screens.currentScreen);
		Plays(hero, "enter");

		ClickPlays("UI28SwingImage", hero, "swing6");
		Assert.Equal(Owl.OnGround, Game.screen27State.owlState);
		// Once the owl is on the ground, the swing mark is hidden.
		Assert.False(FindIn(ScreenRoots[typeof(Screen28Manager)], "UI28SwingImage").activeSelf);

		// Without the remote, the TV only plays tv1. With it, tv2 turns it on and sets tvWasOn.
		ClickPlays("UI28TVImage", hero, "tv1");
		Assert.False(Game.screen28State.tvWasOn);
		ItemsManager.Instance.AddItem(Items.S30_Remote);
		ClickPlays("UI28TVImage", hero, "tv2");
		Assert.True(Game.screen28State.tvWasOn);

		// The spoon is taken only with the scissors, which leave the bag in exchange.
		ClickPlays("UI28SpoonImage", hero, "idleA_idleB", "spoon1");
		Assert.False(Game.screen28State.tookSpoon);
		ItemsManager.Instance.AddItem(Items.S31_Scissors);
		ClickPlays("UI28SpoonImage", hero, "spoon2");
		Assert.True(ItemsManager.Instance.HaveItem(Items.S28_Spoon));
		Assert.False(ItemsManager.Instance.HaveItem(Items.S31_Scissors));

		ClickPlays("UI_AL28GoLeftImage", hero, "idleB_out");
		// -1 asks for the screen after this one, here Screen29 (30).
		Assert.Equal((false, -1, true), finishes[1]);
		Assert.Equal(GameManager.Screen29State.EnterFromEnum.Right, Game.screen29State.EnterFrom);
		EngineHost.Run(1.5f);
		Assert.Equal(30, Screens.currentScreen);
		Assert.Empty(EngineHost.Exceptions);
	}

	// The lights game's six levels, each solved by one path over its cubes ("row column" of each cube in turn).
	private static readonly string[] LightsSolutions =
	{
		"10 11 12 13 23 33 32 31",
		"11 21 31 32 33 23 13 12 11",
		"00 10 20 21 22 32 42 43 44 34 24 23 22 12 02 01",
		"21 11 01 02 03 13 23 24 34 44 43 42 41 40 30 20 21 22 23",
		"12 02 01 00 10 20 21 22 32 42 43 44 34 24 23 22 32 42 41",
		"20 10 11 12 22 32 42 43 44 34 24 14 04 03 02 12 13 14 24 23 22 21 20",
	};

	/// <summary>
	/// The six levels are solved over two visits. Closing keeps the level reached, and the game
	/// reopens on it.
	/// </summary>
	[Fact]
	public void Screen29TheTreeOpensTheLightsGameClosedItKeepsItsLevelSolvedItGivesTheOwl()
	{
		ContinueAt(30);
		List<(bool, int, bool)> finishes = Finishes(typeof(Screen29Manager));
		Screen29Manager screen29 = ScreenRoots[typeof(Screen29Manager)].GetComponent<Screen29Manager>();
		GAFBakedMovieClip hero = Clip("hero29a_baked");

		ClickPlays("UI29TreeImage", hero, "game_start");
		EngineHost.Run(1f);
		Assert.Equal(HintsManager.SCREEN_29_GAME_LEVEL1, screen29.GetPicHintIndex(false));
		Solve(LightsSolutions[0]);
		// 2.1 s lets the won level's transition finish before the next level's cubes are clicked.
		EngineHost.Run(2.1f);
		Assert.Equal(1, Game.screen29State.treeGameLevel);
		Assert.Equal(HintsManager.SCREEN_29_GAME_LEVEL2, screen29.GetPicHintIndex(false));
		// Closing removes the game canvas and brings back the tree mark.
		EngineHost.Click(FindIn(LightsGame(), "CloseButton"));
		Plays(hero, "close");
		Assert.Null(FindIn(ScreenRoots[typeof(Screen29Manager)], "PatternGameCanvas(Clone)"));
		Assert.True(FindIn(ScreenRoots[typeof(Screen29Manager)], "UI29TreeImage").activeSelf);

		ClickPlays("UI29TreeImage", hero, "game_start");
		EngineHost.Run(1f);
		// Progress shows on the lights: the won level's light is at alpha 0.8 or more, the next
		// one's still at 0.
		Assert.True(FindIn(LightsGame(), "Light1").GetComponentInChildren<UnityEngine.UI.Image>().color.a >= 0.8f); // the level won stays lit
		Assert.Equal(0f, FindIn(LightsGame(), "Light2").GetComponentInChildren<UnityEngine.UI.Image>().color.a);
		// Levels 1 to 5 are the rest of LightsSolutions, so the loop ends with the sixth level
		// won.
		for (int level = 1; level < 6; level++)
		{
			Solve(LightsSolutions[level]);
			EngineHost.Run(2.1f);
		}
		Assert.Equal("win", hero.currentSequence.name);
		Assert.True(Game.screen29State.wonTreeGame);
		EngineHost.Run(1f);
		// The owl reaches the bag a second after the win. Screen28's swing takes it from there.
		Assert.True(ItemsManager.Instance.HaveItem(Items.S29_Owl));
		Assert.Equal("win_idle", Clip("tree29_baked").currentSequence.name);
		Assert.False(FindIn(ScreenRoots[typeof(Screen29Manager)], "UI29TreeImage").activeSelf);

		ClickPlays("UI_AL29GoLeftImage", hero, "idle_tree_to_outL");
		Assert.Equal(new[] { (false, -1, false) }, finishes); // on to Screen30 (31), in the next scene
		Assert.Equal(GameManager.Screen30State.EnterFromEnum.Right, Game.screen30State.EnterFrom);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void Screen29LightsGameABoardIsWonOnlyWhenEveryCubeIsLitAsOftenAsItsPatternSays()
	{
		ContinueAt(30, screen =>
		{
			Game.screen29State.treeGameLevel = 1; // the second level: a loop whose first cube is lit twice
		});
		ClickPlays("UI29TreeImage", Clip("hero29a_baked"), "game_start");
		EngineHost.Run(1f);

		Solve("21 11 12 13 23 33 32 31 21"); // every cube lit, but the loop closed on a cube meant to be lit once
		Solve("11");
		Solve("33"); // not a neighbour: nothing
		EngineHost.Run(2.1f);
		// None of these paths wins, so the level stays at 1.
		Assert.Equal(1, Game.screen29State.treeGameLevel);

		// 0.1 s lets the restart take effect before the next path is clicked.
		EngineHost.Click(FindIn(LightsGame(), "RestartButton"));
		EngineHost.Run(0.1f);
		Solve("11 21 31 32 33 23 13 12");
		EngineHost.Run(2.1f);
		Assert.Equal(1, Game.screen29State.treeGameLevel); // one pass short on the first cube
		Assert.Equal(Cube("00").sizeDelta, Cube("11").sizeDelta); // left behind, the first cube stops breathing at its size
		// One more click on 11 gives the first cube its second pass and wins the level.
		Solve("11");
		EngineHost.Run(2.1f);
		Assert.Equal(2, Game.screen29State.treeGameLevel);
		Assert.Empty(EngineHost.Exceptions);
	}

	// Clicks the lights game's cubes in turn (each "row column").
	private void Solve(string path)
	{
		// Each click gets a frame of its own, so the game sees the cubes one at a time.
		foreach (string cube in path.Split(' '))
		{
			EngineHost.Click(Cube(cube).gameObject);
			EngineHost.Step();
		}
	}

	private RectTransform Cube(string rowColumn)
	{
		// The row picks the board's Line child, and the column digit picks its child. For example,
		// "23" is child 3 of Line2. Both must be single digits.
		return (RectTransform)FindIn(FindIn(LightsGame(), "Board"), "Line" + rowColumn[0]).transform.GetChild(rowColumn[1] - '0');
	}

	private GameObject LightsGame()
	{
		// The canvas is a clone under the screen root. This returns null once the game is closed.
		return FindIn(ScreenRoots[typeof(Screen29Manager)], "PatternGameCanvas(Clone)");
	}

	[Fact]
	public void Screen30TheManCaughtInTimeDropsTheRemote()
	{
		ContinueAt(31);
		List<(bool, int, bool)> finishes = Finishes(typeof(Screen30Manager));
		GAFBakedMovieClip man = Clip("man30a_baked");

		// The man must be clicked soon after he shows. This first click is 0.7 s late and does
		// nothing.
		GameObject showing = ManShowing();
		EngineHost.Run(0.7f); // 21 frames into his sequence: too late
		Click(showing.name);
		Assert.DoesNotContain("_press", man.currentSequence.name);
		Assert.False(Game.screen30State.remoteOnFloor);

		// Waits for the next man, so the second click comes on the frame he shows.
		while (ManShowing() == showing)
			EngineHost.Step();
		showing = ManShowing();
		Click(showing.name);
		// The mark name has 16 characters before its number, so mark 3 expects "man3_press".
		Assert.Equal("man" + showing.name.Substring(16) + "_press", man.currentSequence.name);
		EngineHost.Run(1f);
		Assert.True(Game.screen30State.remoteOnFloor);
		// After the remote drops, no mark comes on within 8 s.
		Assert.Null(ManShowing()); // no more men
		ClickPlays("UI30RemoteImage", Clip("hero30_baked"), "take_remote");
		Assert.True(ItemsManager.Instance.HaveItem(Items.S30_Remote));
		Assert.True(Game.screen30State.tookRemote);

		ClickPlays("UI_AL30GoLeftImage", Clip("hero30_baked"), "idle_out");
		Assert.Equal(new[] { (false, 32, true) }, finishes);
		Assert.Equal(GameManager.Screen31State.EnterFromEnum.Right, Game.screen31State.EnterFrom);
		EngineHost.Run(1.5f);
		Assert.Equal(32, Screens.currentScreen);
		Assert.Empty(EngineHost.Exceptions);
	}

	// The mark of the man out of a bush or a tree, once one shows (null when none shows within 8 s).
	private GameObject ManShowing()
	{
		// Polls a frame at a time for up to 8 s of engine time. Marks 1 to 6 are checked in order,
		// and the first active one is returned.
		for (float waited = 0; waited < 8f; waited += EngineHost.FrameTime)
		{
			for (int i = 1; i <= 6; i++)
			{
				GameObject mark = FindIn(ScreenRoots[typeof(Screen30Manager)], "NUI30UIManPresss" + i);
				if (mark.activeSelf)
					return mark;
			}
			EngineHost.Step();
		}
		return null;
	}

	[Fact]
	public void Screen31TheCoinTheScissorsAndTheSpoonDugCoinThenTheBossOnTheLeft()
	{
		ContinueAt(32, screen =>
		{
			Game.screen28State.tvWasOn = true; // the TV showed where to dig
			// This coin is added so that the dug coin makes three and sets showedRateUsOn3Coins.
			// The remote is in the bag because the spoon dig takes it, as asserted below.
			ItemsManager.Instance.AddItem(Items.S27_Coin);
			ItemsManager.Instance.AddItem(Items.S30_Remote);
		});
		List<(bool, int, bool)> finishes = Finishes(typeof(Screen31Manager));
		GAFBakedMovieClip hero = Clip("hero31a_baked");
		GameObject coin = GameObject.Find("coin31");

		ClickPlays("UI31CoinImage", hero, "piece_take");
		Assert.True(ItemsManager.Instance.HaveItem(Items.S31_Coin));
		Assert.False(coin.activeSelf);
		ClickPlays("UI31ScissorsImage", hero, "idle1_to_scissors", "scissors");
		Assert.True(ItemsManager.Instance.HaveItem(Items.S31_Scissors));
		// Without the spoon, the dig gives no coin.
		ClickPlays("UI31DigImage", hero, "scissors_to_Dig", "dig_NoSpoon");
		Assert.False(ItemsManager.Instance.HaveItem(Items.S31_Coin2));

		ItemsManager.Instance.AddItem(Items.S28_Spoon); // the scissors bought it on Screen28
		ClickPlays("UI31DigImage", hero, "dig_spoon");
		Assert.True(ItemsManager.Instance.HaveItem(Items.S31_Coin2));
		Assert.False(ItemsManager.Instance.HaveItem(Items.S28_Spoon));
		Assert.False(ItemsManager.Instance.HaveItem(Items.S30_Remote));
		// After the spoon dig, the dig mark is hidden.
		Assert.False(FindIn(ScreenRoots[typeof(Screen31Manager)], "UI31DigImage").activeSelf);
		Assert.True(Game.screen27State.showedRateUsOn3Coins);

		ClickPlays("UI_AL31GoLeftImage", hero, "dig_to_Boss");
		Assert.Equal(new[] { (false, -1, true) }, finishes);
		EngineHost.Run(1.5f);
		Assert.Equal(33, Screens.currentScreen);
		Assert.Empty(EngineHost.Exceptions);
	}

	/// <summary>
	/// Three games are lost to the boss on purpose, then the fourth is won. Each new game needs
	/// only a click, not another payment.
	/// </summary>
	[Fact]
	public void Screen32TheBossPlaysForTheThreeCoinsAgainAfterEachLostGameAndTheWonGameSavesTheWayOut()
	{
		ContinueAt(33);
		List<(bool, int, bool)> finishes = Finishes(typeof(Screen32Manager));
		GAFBakedMovieClip hero = Clip("hero32_baked");
		GAFBakedMovieClip game = Clip("game32_baked");
		GameObject line = GameObject.Find("GameLineImage");

		ClickPlays("UI32GameImage", hero, "ask_red"); // no coins yet
		foreach (Items coin in new[] { Items.S27_Coin, Items.S31_Coin, Items.S31_Coin2 })
			ItemsManager.Instance.AddItem(coin);
		ClickPlays("UI32GameImage", hero, "give");
		Assert.True(Game.screen32State.bossHaveCoins);
		Assert.False(ItemsManager.Instance.HaveItem(Items.S31_Coin2));
		// While the boss holds the coins, the way right is closed.
		Assert.False(FindIn(ScreenRoots[typeof(Screen32Manager)], "UI_AR32GoRightImage").activeSelf);
		// lost counts the games lost so far. The fourth game (lost == 3) is played to win.
		for (int lost = 0; ; lost++)
		{
			Plays(game, "game_in", "game_tut");
			char winner = PlayBossGame(line, lost == 3);
			Plays(game, "game_out");
			if (lost == 3)
			{
				Assert.Equal('W', winner);
				break;
			}
			Assert.Equal('B', winner);
			Plays(hero, "lose");
			Click("UI32GameImage"); // the coins are on the table: straight to a new game
		}
		Plays(hero, "win");

		ClickPlays("UI_AL32GoLeftImage", hero, "out");
		// The win finishes with save set, and lastScreenPlayed becomes 34.
		Assert.Equal(new[] { (true, -1, false) }, finishes);
		Assert.Equal(34, SavedData().general.lastScreenPlayed);
		Assert.Empty(EngineHost.Exceptions);
	}

	// The boss game's board (BossGameScript's places: 0-7 around, 8 the middle; a line is a place around, the middle
	// and the place opposite), as the player sees it by its coins: '.' empty, 'W' the player's, 'B' the boss's.
	private static readonly Vector2[] BossPlaces =
	{
		new Vector2(-161.5f, 140f), new Vector2(0, 183.2f), new Vector2(161.5f, 140f), new Vector2(200f, -24f),
		new Vector2(161.5f, -171f), new Vector2(0, -214f), new Vector2(-161.5f, -171f), new Vector2(-200f, -24f), new Vector2(7f, -25f)
	};
	/// <summary>
	/// Memo of BossWorth by board, depth and side to move. It is per test, as xUnit makes a new
	/// test class instance for each test.
	/// </summary>
	private readonly Dictionary<string, int> mBossWorths = new Dictionary<string, int>();

	// Plays the boss game from his first move to its line, to win it or to lose it (the player drags a coin of his, the
	// engine's drag events, then both coins move); the line's animation ends it. Returns the line's side.
	private char PlayBossGame(GameObject line, bool toWin)
	{
		// Waits for the boss's first move before the board is read.
		EngineHost.Run(0.7f);
		// A game ends when the line image comes on. 60 turns caps a game that goes round and
		// round.
		for (int turn = 0; !line.activeSelf; turn++)
		{
			Assert.True(turn < 60, "no line after 60 moves");
			string board = BossBoard();
			// To win, moves are ranked by a 9-move look-ahead, highest worth first. To lose, by a
			// 3-move one, lowest first.
			List<(int from, int to, string next)> moves = BossMoves(board, 'W');
			// the best move for the player's end; ties taken in turn, so that an even game does not go round in circles
			(int from, int to, string next) move = moves.Select((m, i) => moves[(i + turn) % moves.Count])
				.OrderBy(m => (toWin ? -1 : 1) * BossWorth(m.next, toWin ? 9 : 3, false)).First();
			// The dragged coin is the white one standing on the move's place.
			GameObject coin = Enumerable.Range(1, 3).Select(i => GameObject.Find("GameWhiteCoin" + i)).First(c => BossPlace(c) == move.from);
			// Place offsets are in design units. Scaling by Screen.width / Constants.SCREEN_WIDTH
			// turns them into screen pixels for the drag.
			Drag(coin, (BossPlaces[move.to] - BossPlaces[move.from]) * (Screen.width / Constants.SCREEN_WIDTH));
			// 1.3 s lets the player's coin and the boss's answer both move before the next board
			// is read.
			EngineHost.Run(1.3f);
		}
		Assert.Equal("Screen32ShowLineAnimation", ScreenRoots[typeof(Screen32Manager)].GetComponent<Animator>().LastPlayed);
		// The winner is read off the coins before the line animation's end event is sent.
		char winner = BossLine(BossBoard());
		// The animation's event is sent by hand, then one frame lets the screen act on it.
		ScreenRoots[typeof(Screen32Manager)].SendMessage("LineAnimationFinished"); // the animation's event
		EngineHost.Step();
		return winner;
	}

	// The engine's part of a drag: begin at the mouse's place, move it by `delta`, end there.
	private static void Drag(GameObject coin, Vector2 delta)
	{
		// The coin's own trigger entries are invoked in begin, drag, end order. The mouse is at
		// zero for BeginDrag and at delta for Drag and EndDrag.
		EventTrigger trigger = coin.GetComponent<EventTrigger>();
		EngineHost.SetMouse(Vector3.zero);
		foreach (EventTriggerType type in new[] { EventTriggerType.BeginDrag, EventTriggerType.Drag, EventTriggerType.EndDrag })
		{
			foreach (EventTrigger.Entry entry in trigger.triggers)
				if (entry.eventID == type)
					entry.callback.Invoke(new PointerEventData { pointerDrag = coin });
			EngineHost.SetMouse(delta);
		}
	}

	private static int BossPlace(GameObject coin)
	{
		Vector2 at = ((RectTransform)coin.transform).anchoredPosition;
		// A coin is snapped to the nearest of the nine places, so a coin still moving reads as the
		// place it is closest to.
		return Enumerable.Range(0, 9).OrderBy(i => Vector2.Distance(at, BossPlaces[i])).First();
	}

	private static string BossBoard()
	{
		// One char per place, 0 to 8. Each of a side's three coins marks its place.
		char[] board = ".........".ToCharArray();
		for (int i = 1; i <= 3; i++)
		{
			board[BossPlace(GameObject.Find("GameWhiteCoin" + i))] = 'W';
			board[BossPlace(GameObject.Find("GameBlackCoin" + i))] = 'B';
		}
		return new string(board);
	}

	// A side's moves: a coin to an empty neighbour place (around, or to and from the middle), and the board after it.
	private static List<(int from, int to, string next)> BossMoves(string board, char side)
	{
		// The middle (8) neighbours every place. Around the ring, neighbours differ by 1, or by 7
		// for places 0 and 7.
		List<(int, int, string)> moves = new List<(int, int, string)>();
		for (int from = 0; from < 9; from++)
			for (int to = 0; to < 9; to++)
				if (board[from] == side && board[to] == '.' && (from == 8 || to == 8 || Math.Abs(from - to) == 1 || Math.Abs(from - to) == 7))
				{
					char[] next = board.ToCharArray();
					next[to] = side;
					next[from] = '.';
					moves.Add((from, to, new string(next)));
				}
		return moves;
	}

	// The side of the first line whose three places are alike (as the game scans them: an empty line ends the scan).
	private static char BossLine(string board)
	{
		// Places 1 to 4 with their opposites 5, 6, 7 and 0 ((4 + 4) % 8) give the four lines
		// through the middle. With the middle empty, an empty line returns '.' at once.
		for (int i = 1; i <= 4; i++)
			if (board[i] == board[8] && board[8] == board[(i + 4) % 8])
				return board[8];
		return '.';
	}

	// A board's worth to the player, looking `depth` moves further: 1 won, -1 lost (a line of the boss's, or no move
	// left to the player), 0 open.
	private int BossWorth(string board, int depth, bool playerToMove)
	{
		char line = BossLine(board);
		// Past the look-ahead, an open board is worth 0.
		if (line != '.' || depth < 0)
			return line == 'W' ? 1 : line == 'B' ? -1 : 0;
		// The key joins the board, the depth and "True" or "False".
		string key = board + depth + playerToMove;
		int worth;
		if (!mBossWorths.TryGetValue(key, out worth))
		{
			IEnumerable<int> worths = BossMoves(board, playerToMove ? 'W' : 'B').Select(m => BossWorth(m.next, depth - 1, !playerToMove));
			// With no move, the player has lost (-1), while a stuck boss counts as open (0). The
			// player takes the highest worth, the boss the lowest.
			worth = mBossWorths[key] = !worths.Any() ? (playerToMove ? -1 : 0) : playerToMove ? worths.Max() : worths.Min();
		}
		return worth;
	}

	[Fact]
	public void Screen33RedGoesOutThenTheHeroLeavesToScreen34()
	{
		ContinueAt(34);
		List<(bool, int, bool)> finishes = Finishes(typeof(Screen33Manager));
		// Red is already going out on entry, and the only way on is left.
		Assert.Equal("red_out", Clip("red33_baked").currentSequence.name);

		ClickPlays("UI_AL33GoLeftImage", Clip("hero33_baked"), "idle1_out");
		Assert.Equal(new[] { (false, -1, false) }, finishes);
		EngineHost.Run(1.5f);
		Assert.Equal(35, Screens.currentScreen);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void Screen34TheFlowerFromTheCliffEndsTheChapterAfterTheRatingPopupCloses()
	{
		ContinueAt(35);
		List<(bool, int, bool)> finishes = Finishes(typeof(Screen34Manager));
		GAFBakedMovieClip hero = Clip("hero34_baked");
		Assert.Equal("red_flower", Clip("red34_baked").currentSequence.name);

		// The first click takes the hero to the cliff. The second picks the flower, which brings
		// up the rating popup.
		ClickPlays("UI34FlowerImage", hero, "idle1_to_cliff");
		ClickPlays("UI34FlowerImage", hero, "flower");
		EngineHost.Run(1f);
		RateUsCanvasScript rateUs = GameObject.FindObjectOfType<RateUsCanvasScript>();
		Assert.NotNull(rateUs);
		Assert.Empty(finishes); // waits for the popup

		// The never-ask-again answer is saved at once. The screen finishes about a second later.
		rateUs.gameObject.SendMessage("OnNeverAskAgainButtonPressed");
		Assert.True(SavedData().rateUs.doNotShowAgain);
		EngineHost.Run(1.1f);
		Assert.Equal(new[] { (false, -1, false) }, finishes); // on to the next screen, 36, in the next scene
		Assert.Empty(EngineHost.Exceptions);
	}

	// Clicks a mark, then sees the clip play each sequence to its end in turn.
	private void ClickPlays(string mark, GAFBakedMovieClip clip, params string[] sequences)
	{
		Click(mark);
		Plays(clip, sequences);
	}

	// The clip plays each sequence to its end in turn.
	private static void Plays(GAFBakedMovieClip clip, params string[] sequences)
	{
		foreach (string sequence in sequences)
		{
			// Each sequence must be the current one when its turn comes, then a nominal sequence
			// length is run. A sequence left out or out of order fails here.
			Assert.Equal(sequence, clip.currentSequence.name);
			EngineHost.Run(GAFMovieClip.NominalSequenceLength);
		}
	}

	// The calls of the screen's finish (save the game, the next screen or -1 for the one after it, keep the music).
	private List<(bool, int, bool)> Finishes(Type screen)
	{
		List<(bool, int, bool)> finishes = new List<(bool, int, bool)>();
		// Every call of on_screen_finish is appended as (save, next, keepMusic).
		ScreenRoots[screen].GetComponent<ScreenBaseScript>().on_screen_finish += (save, next, keepMusic) => finishes.Add((save, next, keepMusic));
		return finishes;
	}
}
