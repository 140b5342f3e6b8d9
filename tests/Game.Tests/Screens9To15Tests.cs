using System;
using System.IO;
using System.Linq;
using GAF.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Scene6, the pipes: rooms that lead to each other by their exits; each room is entered from the side its neighbour sets.
public class Screens9To15Tests : GameTest
{
	// The hero waits in the room: its marks show.
	private bool Ready(int screenIndex)
	{
		// A room counts as ready as soon as any one of its exit marks is active in the hierarchy,
		// not all of them.
		return GameHost.Marks[GameHost.ScreenAt(screenIndex)].Any(mark => FindIn(ScreenRoots[GameHost.ScreenAt(screenIndex)], mark).activeInHierarchy);
	}

	// The game goes to the room, entered as a neighbour's exit sets it, and the hero walks in.
	private void Enter(int screenIndex, Action side)
	{
		// The side is set before the screen is, so the state already holds it when the room is
		// entered.
		side();
		Screens.SetScreen(screenIndex);
		// Three seconds cover the walk-in; before that no mark is active and Ready fails.
		EngineHost.Run(3f);
		Assert.Equal(screenIndex, Screens.currentScreen);
		Assert.True(Ready(screenIndex), GameHost.ScreenAt(screenIndex).Name + " is not ready");
	}

	// An exit leads to the room its code names (after the hero's move and the curtain), where the hero walks in from
	// the side it sets there.
	private void Exit(string mark, int next, string hero, string walkIn)
	{
		// 4.5 seconds cover the hero's move, the curtain and the walk-in on the next room.
		Click(mark, 4.5f);
		Assert.True(next == Screens.currentScreen, mark + " led to " + Screens.currentScreen);
		Assert.True(walkIn == Clip(hero).currentSequence.name, mark + ": " + hero + " played " + Clip(hero).currentSequence.name);
		// An exit into another scene (Screen15's left exit, to Scene7) has no Scene6 marks to
		// check, so Ready is asked only while Scene6 is still active.
		if (SceneManager.GetActiveScene().name == "Scene6")
			Assert.True(Ready(next), mark + ": the hero did not get there");
	}

	// From each side the room is entered, each of its exits leads where its code names.
	private void ExitsLead<TSide>(int room, TSide[] sides, Action<TSide> enterFrom, params (string mark, int next, string hero, string walkIn)[] exits)
	{
		// Every side is tried with every exit: three sides and two exits make six entries.
		foreach (TSide side in sides)
		{
			foreach ((string mark, int next, string hero, string walkIn) in exits)
			{
				// The room is entered again before each exit, because the previous exit left it.
				Enter(room, () => enterFrom(side));
				Exit(mark, next, hero, walkIn);
			}
		}
	}

	// A spin of the wheel game's arrows, from the buttons the scene wires to the screen's script; a spin takes its time.
	private void Spin(string button)
	{
		// The arrow buttons call the screen's script by message name, so the test sends that name
		// to the screen's root.
		ScreenRoots[typeof(Screen11Manager)].SendMessage(button);
		// The extra 0.1 second lets the spin finish before the next press.
		EngineHost.Run(AppConfigurationScript.SCREEN11_WHEEL_SPIN_TIME + 0.1f);
	}

	[Fact]
	public void Screen9IsEnteredFromScreen8AndLeadsUpToScreen10OrBackToScreen8WithThePipesSoundsPrepared()
	{
		// The console is captured so the sound loading lines can be checked afterwards.
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			// A screen's index is its number plus one: Screen9 is 10, and Screen27 is 28.
			ContinueAt(10); // from Screen8, which sets the left side; the first time the red flies off
			Game.screen8State.InPipe = true; // as Screen8 left it when the hero went into the pipe
			Assert.Equal("p2_in", Clip("hero9_baked").currentSequence.name);
			Assert.Empty(GameObject.Find("red9a_baked").GetComponentsInChildren<GAFBakedMovieClip>());
			Assert.False(Game.screen9State.FirstTimeOnScreen);
			Assert.True(Ready(10));
			// This exit is taken once before the loop, since only the first visit to Screen10
			// plays p3_red; every later entry plays p3_in.
			Exit("UI_AU9GoUpImage", 11, "hero10_baked", "p3_red"); // Screen10's first time: its red light

			var sides = new[] { GameManager.Screen9State.EnterFromEnum.Left, GameManager.Screen9State.EnterFromEnum.Top };
			ExitsLead(10, sides, side => Game.screen9State.EnterFrom = side,
				("UI_AU9GoUpImage", 11, "hero10_baked", "p3_in"),
				("UI_AL9ExitLeft", 9, "hero8b_baked", "enter_pipe"));
			Assert.Equal(10, SavedData().general.lastScreenPlayed);
		}
		finally
		{
			// The log is always written back out, even when an assertion inside fails.
			Console.SetOut(console);
			Console.Write(log.ToString());
		}
		Assert.Contains("Loading sounds for pipes screens", log.ToString());
		Assert.Contains("UnLoading 0 pipes sounds", log.ToString());
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void Screen10ShowsTheRedLightTheFirstTimeAndLeadsDownToScreen9LeftToScreen11AndRightToScreen12()
	{
		ContinueAt(11); // from Screen9 below, the first time: the red light, then the red is gone
		Assert.Equal("p3_red", Clip("hero10_baked").currentSequence.name);
		Assert.Empty(GameObject.Find("red10a_baked").GetComponentsInChildren<GAFBakedMovieClip>());
		Assert.False(Game.screen10State.FirstTimeOnScreen);

		// Every value of the enum is used, so a side added to it is tested too.
		ExitsLead(11, Enum.GetValues<GameManager.Screen10State.EnterFromEnum>(), side => Game.screen10State.EnterFrom = side,
			("UI_AD10GoDownImage", 10, "hero9_baked", "p2_in_p3"),
			("UI_AL10GoLeftImage", 12, "hero11b_baked", "p4_in"),
			("UI_AR10GoRightImage", 13, "hero12a_baked", "p5_in_p3"));
		Assert.Equal(11, SavedData().general.lastScreenPlayed);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void Screen11OpensTheGateWithTheWheelAndTheArrowsGameAndLeadsOnToScreen27()
	{
		ContinueAt(12); // the first time the red flies out before the hero can go on
		Assert.Equal("peek_loop", Clip("red11c_baked").currentSequence.name);
		Assert.False(Game.screen11State.FirstTimeOnScreen);
		// ContinueAt leaves the hero ready in the room, so this exit needs no Enter first.
		Exit("UI_AR11GoRightImage", 11, "hero10_baked", "p3_in_left");

		Enter(12, () => { });
		Click("UI_AL11GoLeftImage", 1.1f);
		Click("UI_AL11GoLeftImage", 1.1f); // no wheel: the hero needs one
		Assert.Equal("need_weel", Clip("bubble11_baked").currentSequence.name);
		Exit("UI_AR11GoRightImage", 11, "hero10_baked", "p3_in_left"); // turns back from the gate

		// The wheel is put in the inventory directly rather than picked up.
		ItemsManager.Instance.AddItem(ItemsManager.GAME_ITEMS.S7_Wheel);
		Enter(12, () => { });
		Click("UI_AL11GoLeftImage", 1.1f);
		Click("UI_AL11GoLeftImage", 1.1f); // puts the wheel in the gate
		Assert.False(ItemsManager.Instance.HaveItem(ItemsManager.GAME_ITEMS.S7_Wheel));
		Assert.True(Game.screen11State.WheelInGate);
		Assert.Equal("weel_idle", Clip("gate11b_baked").currentSequence.name);

		GameObject screen11 = ScreenRoots[typeof(Screen11Manager)];
		Animator wheelGame = screen11.GetComponent<Animator>();
		// With the wheel in the gate, a third press opens the wheel game instead of walking.
		Click("UI_AL11GoLeftImage");
		Assert.Equal("Screen11ShowWheelGame", wheelGame.LastPlayed);
		Assert.Equal(HintsManager.SCREEN11__REMEMBER_ARROWS, screen11.GetComponent<Screen11Manager>().GetPicHintIndex(false));
		Spin("OnGameLeftButtonClick");
		Spin("OnGameLeftButtonClick"); // out of the arrows' order
		screen11.SendMessage("OnCloseWheelGame"); // the close button
		// The room's marks come back only after this event, not on the close message alone.
		screen11.SendMessage("OnWheelGameHideAnimationCompleted"); // the hide animation's event, as the engine raises it
		Assert.True(Ready(12));

		Click("UI_AL11GoLeftImage"); // a new game starts over
		// Four presses match and the fifth breaks the order, so presses six to thirteen are the
		// first eight of a new run.
		foreach (string button in new[] { "Left", "Right", "Right", "Left", "Right", "Left", "Right", "Right", "Left", "Left", "Right", "Left", "Left" })
		{
			Spin("OnGame" + button + "ButtonClick"); // a wrong arrow (the fifth) starts the order over
		}
		// After thirteen presses the game is still showing, since only eight of the nine are in
		// order.
		Assert.Equal("Screen11ShowWheelGame", wheelGame.LastPlayed);
		Spin("OnGameRightButtonClick"); // the ninth in order wins and the game closes
		Assert.Equal("Screen11HideWheelGame", wheelGame.LastPlayed);
		screen11.SendMessage("OnWheelGameHideAnimationCompleted");
		Assert.Equal("gate_open", Clip("gate11b_baked").currentSequence.name);
		EngineHost.Run(3.1f); // through the gate and out, then the rate-us popup
		Assert.Equal("walk_2_to_out", Clip("hero11b_baked").currentSequence.name);
		// The rate-us popup holds the game until it is dismissed.
		GameObject.Find("RateUsCanvas(Clone)").SendMessage("OnAskMeLaterButtonPressed");
		EngineHost.Run(1.1f);
		// The last screen is saved before the screen itself changes, four seconds later.
		Assert.Equal(28, SavedData().general.lastScreenPlayed);
		EngineHost.Run(4f);
		Assert.Equal(28, Screens.currentScreen);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void Screen12LeadsLeftToScreen10RightToScreen13AndUpToScreen15()
	{
		ContinueAt(13);
		ExitsLead(13, Enum.GetValues<GameManager.Screen12State.EnterFromEnum>(), side => Game.screen12State.EnterFrom = side,
			("UI_AL12GoLeftImage", 11, "hero10_baked", "p3_in_right"),
			("UI_AR12GoRightImage", 14, "hero13_baked", "p6_in_p5"),
			("UI_AU12GoUpImage", 16, "hero15_baked", "p8_in"));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void Screen13LeadsLeftToScreen12AndUpToScreen14()
	{
		ContinueAt(14);
		ExitsLead(14, Enum.GetValues<GameManager.Screen13State.EnterFromEnum>(), side => Game.screen13State.EnterFrom = side,
			("UI_AL13GoLeftImage", 13, "hero12a_baked", "p5_in_p6"),
			("UI_AU13GoLeftUpImage", 15, "hero14_baked", "p3_in"));
		Assert.Empty(EngineHost.Exceptions);
	}

	// The binocular hint marks a room's ways out with arrows, not circles.
	[Fact]
	public void BinocularHintInAPipeRoomPointsAnArrowAtEachOfItsExits()
	{
		ContinueAt(14);
		Assert.True(Ready(14));
		EngineHost.Click(GameObject.Find("BHintImage"));
		EngineHost.Run(0.5f);
		// Every exit mark of Screen13 must get exactly one arrow.
		foreach (string mark in GameHost.Marks[typeof(Screen13Manager)])
		{
			Assert.Single(Mark(mark).GetComponentsInChildren<BHintArrowScript>());
		}
		Assert.Empty(ScreenRoots[typeof(Screen13Manager)].GetComponentsInChildren<BHintCircleScript>());
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void Screen14LeadsLeftToScreen15AndDownToScreen13()
	{
		ContinueAt(15);
		ExitsLead(15, Enum.GetValues<GameManager.Screen14State.EnterFromEnum>(), side => Game.screen14State.EnterFrom = side,
			("UI_AL14GoLeftImage", 16, "hero15_baked", "p8_in_right"),
			("UI_AD14GoLeftDownImage", 14, "hero13_baked", "p6_in_p7"));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void Screen15LeadsDownToScreen12RightToScreen14AndLeftToScreen16InScene7()
	{
		ContinueAt(16);
		ExitsLead(16, Enum.GetValues<GameManager.Screen15State.EnterFromEnum>(), side => Game.screen15State.EnterFrom = side,
			("UI_AD15GoDownImage", 13, "hero12a_baked", "p5_in_p8"),
			("UI_AR15GoRightImage", 15, "hero14_baked", "p3_in_left"),
			("UI_AL15GoLeftImage", 17, "hero16b_baked", "p9_in_p8"));
		Assert.Empty(EngineHost.Exceptions);
	}
}
