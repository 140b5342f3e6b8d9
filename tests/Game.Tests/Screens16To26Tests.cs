/*
 * Drives the pipe-maze screens through their exits. After each click it checks which screen index
 * becomes current, which entry side the next screen's state records, which sequence the hero plays
 * on the way out and in, and which checkpoint ends up saved. Each test starts with ContinueAt at
 * one index and then chains Exits and WalksIn pairs. Exits clicks a mark and advances the engine
 * clock past the exit and the curtain. WalksIn asserts the arrival, then advances the clock so the
 * screen's marks can be checked. Every test ends by asserting that the engine collected no
 * exceptions.
 */
using System;
using GAF.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Scene7, the pipes: each room's exits lead to the screen its code names, entered from the side it sets.
public class Screens16To26Tests : GameTest
{
	/// <summary>
	/// Finds the hero by name on every call and returns the name of the sequence its baked clip is
	/// on at that moment, so it reflects whatever the last click or Run left playing.
	/// </summary>
	private static string Playing(string hero)
	{
		return GameObject.Find(hero).GetComponent<GAFBakedMovieClip>().currentSequence.name;
	}

	// The screen at that index is the script's (its own index reached ScreensManager); its hero walks in with
	// `sequence`, and when that ends the screen shows its marks (the toilet paper's only while the paper is there).
	private void WalksIn(int screenIndex, Type script, string hero, string sequence)
	{
		// The index is always one more than the script's number in these tests: Screen16Manager is
		// checked at 17, Screen19Manager at 20, Screen26Manager at 27.
		Assert.Equal(screenIndex, Screens.currentScreen);
		// Checks that the script's root is active as well, not only that the index moved.
		Assert.True(ScreenRoots[script].activeSelf);
		// Read at once, before any Run, so this is the entry sequence picked on arrival; it
		// differs by entry side, e.g. p9_in_p10, p9_in_p12 or p9_in_p8 for Screen16.
		Assert.Equal(sequence, Playing(hero));
		// Every following Exits call relies on this wait, because it clicks marks that are checked
		// here as shown.
		EngineHost.Run(1.1f);
		foreach (string mark in GameHost.Marks[script])
		{
			// Expected value for each mark: a mark other than UI26ToiletPaper gives true, so it
			// must be active; UI26ToiletPaper with TookToiletPaper true gives false || false =
			// false, so it must be hidden.
			Assert.Equal(mark != "UI26ToiletPaper" || !Game.screen9State.TookToiletPaper, FindIn(ScreenRoots[script], mark).activeSelf);
		}
	}

	// A click on an exit: the hero plays `sequence` (none for a way out at hand), then the curtain closes.
	private void Exits(string mark, string hero, string sequence, float secondsToNextScreen = 1.1f)
	{
		Click(mark);
		if (sequence != null)
		{
			// Read right after the click, before this helper advances the clock, so it is the exit
			// sequence itself.
			Assert.Equal(sequence, Playing(hero));
			// One second for the exit sequence is added only when there is one; exits without an
			// animation go straight to the curtain wait.
			EngineHost.Run(1f);
		}
		// Defaults to 1.1 seconds; the moves between Screen15 and Screen16 pass 3 seconds instead.
		EngineHost.Run(secondsToNextScreen);
	}

	// The picture hint button opens the picture of that hint; the popup closes.
	private static void PicHintShows(int hint)
	{
		// The hint button is looked up by name, so whichever screen is current supplies the hint.
		EngineHost.Click(GameObject.Find("PicHintImage"));
		EngineHost.Run(0.5f);
		Assert.True(Game.popupsManager.PictureHintPopupOpen);
		// The expected sprite name pads the hint number to four digits with D4, e.g. hint 12 gives
		// Hints/hint0012.
		Assert.Equal("Hints/hint" + hint.ToString("D4"), GameObject.Find("HintImage").GetComponent<Image>().sprite.name);
		// The popup is closed by sending OnXButtonClick to its canvas rather than by clicking a
		// button.
		GameObject.Find("PictureHintCanvas(Clone)").SendMessage("OnXButtonClick");
		// The second call in the picture-hint test opens a new popup, so this one must be closed
		// first.
		EngineHost.Run(1f);
		Assert.False(Game.popupsManager.PictureHintPopupOpen);
	}

	/// <summary>
	/// Takes each of Screen16's four exits and comes back through it. Up leads to Screen19, left to
	/// Screen17 and right to Screen15, and each return checks the entry sequence for the side it
	/// came from.
	/// </summary>
	[Fact]
	public void Screen16LeadsUpToScreen19LeftToScreen17AndRightToScreen15FromEachSide()
	{
		ContinueAt(17);
		WalksIn(17, typeof(Screen16Manager), "hero16b_baked", "p9_in_p10");
		Exits("UI_AU16GoUpImage", "hero16b_baked", "p9_idle1_to_p12");
		// Going up records Bottom as Screen19's entry side, and Screen19 then plays p12_in.
		Assert.Equal(GameManager.Screen19State.EnterFromEnum.Bottom, Game.screen19State.EnterFrom);
		WalksIn(20, typeof(Screen19Manager), "hero19_baked", "p12_in");

		// Screen19's down exit plays no hero sequence; Screen16 then plays p9_in_p12 for an entry
		// from above.
		Exits("UI_AD19GoDownImage", "hero19_baked", null);
		WalksIn(17, typeof(Screen16Manager), "hero16b_baked", "p9_in_p12");
		Exits("UI_AL16GoLeftImage", "hero16b_baked", "p9_idle2_to_p10");
		WalksIn(18, typeof(Screen17Manager), "hero17_baked", "p10_in");

		Exits("UI_AR17GoRightImage", "hero17_baked", "turn_back");
		WalksIn(17, typeof(Screen16Manager), "hero16b_baked", "p9_in_p10");
		// The right exit needs 3 seconds, not the default 1.1, before Screen15 becomes current.
		Exits("UI_AR16GoRightImage", "hero16b_baked", "p9_idle1_to_p8", 3f);
		Assert.Equal(GameManager.Screen15State.EnterFromEnum.Left, Game.screen15State.EnterFrom);
		WalksIn(16, typeof(Screen15Manager), "hero15_baked", "p8_in_left");

		Exits("UI_AL15GoLeftImage", "hero15_baked", null, 3f);
		Assert.Equal(GameManager.Screen16State.EnterFromEnum.Right, Game.screen16State.EnterFrom);
		WalksIn(17, typeof(Screen16Manager), "hero16b_baked", "p9_in_p8");
		// This last exit is checked only through the current index. The checkpoint is still the 17
		// the test started from, so none of these moves saved a new one.
		Exits("UI_AR16GoRightImage", "hero16b_baked", null, 3f);
		Assert.Equal(16, Screens.currentScreen);
		Assert.Equal(17, SavedData().general.lastScreenPlayed);
		Assert.Empty(EngineHost.Exceptions);
	}

	/// <summary>
	/// Shows that the same hint button gives two pictures: SCREENX__MAZE_MAP without the wheel, and
	/// SCREEN7__MAZE_TO_WHEEL once S7_Wheel is among the items.
	/// </summary>
	[Fact]
	public void PipesPictureHintIsTheMazeMapOrTheWayToTheWheelWhileTheWheelIsCarried()
	{
		ContinueAt(17);
		WalksIn(17, typeof(Screen16Manager), "hero16b_baked", "p9_in_p10");
		// Exactly two paid picture hints, so the two openings below bring the count to zero.
		Game.playerData.payment.picHintCount = 2;
		PicHintShows(HintsManager.SCREENX__MAZE_MAP);
		// The wheel is added straight to the items, with no visit to the room that gives it.
		Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S7_Wheel);
		PicHintShows(HintsManager.SCREEN7__MAZE_TO_WHEEL);
		// Read from the saved data, so the spent hints must be written out, not only held in
		// playerData.
		Assert.Equal(0, SavedData().payment.picHintCount);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void Screen17IsADeadEndThatTurnsBackToScreen16()
	{
		// Screen17's only exit is its right mark. The hero turns back, and Screen16 records Left
		// and replays p9_in_p10.
		ContinueAt(18);
		WalksIn(18, typeof(Screen17Manager), "hero17_baked", "p10_in");
		Exits("UI_AR17GoRightImage", "hero17_baked", "turn_back");
		Assert.Equal(GameManager.Screen16State.EnterFromEnum.Left, Game.screen16State.EnterFrom);
		WalksIn(17, typeof(Screen16Manager), "hero16b_baked", "p9_in_p10");
		Assert.Equal(18, SavedData().general.lastScreenPlayed);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void Screen18IsADeadEndThatTurnsBackToScreen19()
	{
		// Screen18's right exit turns the hero back to Screen19, which records Left and plays
		// p12_in_left.
		ContinueAt(19);
		WalksIn(19, typeof(Screen18Manager), "hero18_baked", "p11_in");
		Exits("UI_AR18GoRightImage", "hero18_baked", "turn_back");
		Assert.Equal(GameManager.Screen19State.EnterFromEnum.Left, Game.screen19State.EnterFrom);
		WalksIn(20, typeof(Screen19Manager), "hero19_baked", "p12_in_left");
		Assert.Equal(19, SavedData().general.lastScreenPlayed);
		Assert.Empty(EngineHost.Exceptions);
	}

	/// <summary>
	/// Covers Screen19 from each entry side, because the exit sequences depend on it. The left exit
	/// plays p12_right_out after an entry from the right, p12_down_left after one from the bottom,
	/// and nothing after one from the left.
	/// </summary>
	[Fact]
	public void Screen19LeadsRightToScreen20LeftToScreen18AndDownToScreen16FromEachSide()
	{
		ContinueAt(20);
		WalksIn(20, typeof(Screen19Manager), "hero19_baked", "p12_in_left");
		Exits("UI_AR19GoRightImage", "hero19_baked", "p12_left_out");
		Assert.Equal(GameManager.Screen20State.EnterFromEnum.Left, Game.screen20State.EnterFrom);
		WalksIn(21, typeof(Screen20Manager), "hero20a_baked", "p4_in_2");

		Exits("UI_AL20GoLeftImage", "hero20a_baked", "turn_back2");
		Assert.Equal(GameManager.Screen19State.EnterFromEnum.Right, Game.screen19State.EnterFrom);
		WalksIn(20, typeof(Screen19Manager), "hero19_baked", "p12_in_right");
		Exits("UI_AL19GoLeftImage", "hero19_baked", "p12_right_out");
		WalksIn(19, typeof(Screen18Manager), "hero18_baked", "p11_in");

		Exits("UI_AR18GoRightImage", "hero18_baked", "turn_back");
		WalksIn(20, typeof(Screen19Manager), "hero19_baked", "p12_in_left");
		// From the left entry, the down exit plays p12_left_out, the same sequence as the right
		// exit from that side.
		Exits("UI_AD19GoDownImage", "hero19_baked", "p12_left_out");
		Assert.Equal(GameManager.Screen16State.EnterFromEnum.Top, Game.screen16State.EnterFrom);
		WalksIn(17, typeof(Screen16Manager), "hero16b_baked", "p9_in_p12");

		// Screen16's up exit plays nothing when the hero came in from above, unlike
		// p9_idle1_to_p12 after a left entry.
		Exits("UI_AU16GoUpImage", "hero16b_baked", null);
		WalksIn(20, typeof(Screen19Manager), "hero19_baked", "p12_in");
		Exits("UI_AL19GoLeftImage", "hero19_baked", "p12_down_left");
		WalksIn(19, typeof(Screen18Manager), "hero18_baked", "p11_in");

		// Back on the left side, the way out to the left leads straight to screen 19 (Screen18), as every other left exit.
		Exits("UI_AR18GoRightImage", "hero18_baked", "turn_back");
		WalksIn(20, typeof(Screen19Manager), "hero19_baked", "p12_in_left");
		Exits("UI_AL19GoLeftImage", "hero19_baked", null);
		WalksIn(19, typeof(Screen18Manager), "hero18_baked", "p11_in");
		Assert.Equal(20, SavedData().general.lastScreenPlayed);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void Screen20LeadsRightToScreen21AndLeftToScreen19FromEachSide()
	{
		// Screen20's right exit plays walk_to_out2 after a left entry and turn_back after a right
		// entry. Its left exit plays turn_back2 or walk_out1 in the same way.
		ContinueAt(21);
		WalksIn(21, typeof(Screen20Manager), "hero20a_baked", "p4_in_2");
		Exits("UI_AR20GoRightImage", "hero20a_baked", "walk_to_out2");
		Assert.Equal(GameManager.Screen21State.EnterFromEnum.Left, Game.screen21State.EnterFrom);
		WalksIn(22, typeof(Screen21Manager), "hero21_baked", "p14_in_left");

		Exits("UI_AL21GoLeftImage", "hero21_baked", "p14_left_to_p13");
		Assert.Equal(GameManager.Screen20State.EnterFromEnum.Right, Game.screen20State.EnterFrom);
		WalksIn(21, typeof(Screen20Manager), "hero20a_baked", "p13_in");
		Exits("UI_AR20GoRightImage", "hero20a_baked", "turn_back");
		WalksIn(22, typeof(Screen21Manager), "hero21_baked", "p14_in_left");

		Exits("UI_AL21GoLeftImage", "hero21_baked", "p14_left_to_p13");
		WalksIn(21, typeof(Screen20Manager), "hero20a_baked", "p13_in");
		Exits("UI_AL20GoLeftImage", "hero20a_baked", "walk_out1");
		Assert.Equal(GameManager.Screen19State.EnterFromEnum.Right, Game.screen19State.EnterFrom);
		WalksIn(20, typeof(Screen19Manager), "hero19_baked", "p12_in_right");
		Assert.Equal(21, SavedData().general.lastScreenPlayed);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void Screen21LeadsDownToScreen22AndLeftToScreen20FromEachSide()
	{
		// Screen21 from the left: down plays p14_left_to_p7. From the bottom: down plays p14_to_p7
		// and left plays p14_down_left.
		ContinueAt(22);
		WalksIn(22, typeof(Screen21Manager), "hero21_baked", "p14_in_left");
		Exits("UI_AD21GoDownImage", "hero21_baked", "p14_left_to_p7");
		Assert.Equal(GameManager.Screen22State.EnterFromEnum.Top, Game.screen22State.EnterFrom);
		// Screen22's hero object is hero14_baked and Screen23's is hero13_baked. Both play
		// p6_in_p7B when entered from the top and p6_in_p15 when entered from the bottom.
		WalksIn(23, typeof(Screen22Manager), "hero14_baked", "p6_in_p7B");

		Exits("UI_AU22GoUpImage", "hero14_baked", "p6_idle3_to_p7");
		Assert.Equal(GameManager.Screen21State.EnterFromEnum.Bottom, Game.screen21State.EnterFrom);
		WalksIn(22, typeof(Screen21Manager), "hero21_baked", "p14_in");
		Exits("UI_AD21GoDownImage", "hero21_baked", "p14_to_p7");
		WalksIn(23, typeof(Screen22Manager), "hero14_baked", "p6_in_p7B");

		Exits("UI_AU22GoUpImage", "hero14_baked", "p6_idle3_to_p7");
		WalksIn(22, typeof(Screen21Manager), "hero21_baked", "p14_in");
		Exits("UI_AL21GoLeftImage", "hero21_baked", "p14_down_left");
		Assert.Equal(GameManager.Screen20State.EnterFromEnum.Right, Game.screen20State.EnterFrom);
		WalksIn(21, typeof(Screen20Manager), "hero20a_baked", "p13_in");
		Assert.Equal(22, SavedData().general.lastScreenPlayed);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void Screen22LeadsDownToScreen23AndUpToScreen21FromEachSide()
	{
		// Screen22's down exit plays p6_to_p15. Its up exit plays p6_idle3_to_p7 from either entry
		// side and records Bottom on the screen above.
		ContinueAt(23);
		WalksIn(23, typeof(Screen22Manager), "hero14_baked", "p6_in_p7B");
		Exits("UI_AD22GoDownImage", "hero14_baked", "p6_to_p15");
		Assert.Equal(GameManager.Screen23State.EnterFromEnum.Top, Game.screen23State.EnterFrom);
		WalksIn(24, typeof(Screen23Manager), "hero13_baked", "p6_in_p7B");

		Exits("UI_AU23GoUpImage", "hero13_baked", "p6_idle3_to_p7");
		Assert.Equal(GameManager.Screen22State.EnterFromEnum.Bottom, Game.screen22State.EnterFrom);
		WalksIn(23, typeof(Screen22Manager), "hero14_baked", "p6_in_p15");
		Exits("UI_AU22GoUpImage", "hero14_baked", "p6_idle3_to_p7");
		Assert.Equal(GameManager.Screen21State.EnterFromEnum.Bottom, Game.screen21State.EnterFrom);
		WalksIn(22, typeof(Screen21Manager), "hero21_baked", "p14_in");
		Assert.Equal(23, SavedData().general.lastScreenPlayed);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void Screen23LeadsDownToScreen24AndUpToScreen22FromEachSide()
	{
		// Screen23 behaves like Screen22: down to Screen24, up to Screen22, with the same sequence
		// names.
		ContinueAt(24);
		WalksIn(24, typeof(Screen23Manager), "hero13_baked", "p6_in_p7B");
		Exits("UI_AD23GoDownImage", "hero13_baked", "p6_to_p15");
		Assert.Equal(GameManager.Screen24State.EnterFromEnum.Top, Game.screen24State.EnterFrom);
		WalksIn(25, typeof(Screen24Manager), "hero24_baked", "p15_in_p6");

		// Screen24's up exit plays nothing after an entry from the top, but p15_idle1_to_p6 after
		// an entry from the left.
		Exits("UI_AU24GoUpImage", "hero24_baked", null);
		Assert.Equal(GameManager.Screen23State.EnterFromEnum.Bottom, Game.screen23State.EnterFrom);
		WalksIn(24, typeof(Screen23Manager), "hero13_baked", "p6_in_p15");
		Exits("UI_AU23GoUpImage", "hero13_baked", "p6_idle3_to_p7");
		Assert.Equal(GameManager.Screen22State.EnterFromEnum.Bottom, Game.screen22State.EnterFrom);
		WalksIn(23, typeof(Screen22Manager), "hero14_baked", "p6_in_p15");
		Assert.Equal(24, SavedData().general.lastScreenPlayed);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void Screen24LeadsLeftToScreen25AndUpToScreen23FromEachSide()
	{
		// Screen24's left exit plays p15_idle2_to_16 after a top entry and p15_out_turn after a
		// left entry. Screen25 is entered with p13_in from that side.
		ContinueAt(25);
		WalksIn(25, typeof(Screen24Manager), "hero24_baked", "p15_in_p6");
		Exits("UI_AL24GoLeftImage", "hero24_baked", "p15_idle2_to_16");
		Assert.Equal(GameManager.Screen25State.EnterFromEnum.Right, Game.screen25State.EnterFrom);
		WalksIn(26, typeof(Screen25Manager), "hero25_baked", "p13_in");

		Exits("UI_AR25GoRightImage", "hero25_baked", "turn_back");
		Assert.Equal(GameManager.Screen24State.EnterFromEnum.Left, Game.screen24State.EnterFrom);
		WalksIn(25, typeof(Screen24Manager), "hero24_baked", "p15_in_p16");
		Exits("UI_AL24GoLeftImage", "hero24_baked", "p15_out_turn");
		WalksIn(26, typeof(Screen25Manager), "hero25_baked", "p13_in");

		Exits("UI_AR25GoRightImage", "hero25_baked", "turn_back");
		WalksIn(25, typeof(Screen24Manager), "hero24_baked", "p15_in_p16");
		Exits("UI_AU24GoUpImage", "hero24_baked", "p15_idle1_to_p6");
		Assert.Equal(GameManager.Screen23State.EnterFromEnum.Bottom, Game.screen23State.EnterFrom);
		WalksIn(24, typeof(Screen23Manager), "hero13_baked", "p6_in_p15");
		Assert.Equal(25, SavedData().general.lastScreenPlayed);
		Assert.Empty(EngineHost.Exceptions);
	}

	/// <summary>
	/// Shows that Screen26 saves checkpoint 27 only on its first entry. The first pass finds 27
	/// saved. After lastScreenPlayed is forced back to 26, a second entry leaves 26 saved.
	/// </summary>
	[Fact]
	public void Screen25LeadsLeftToScreen26SavingItOnlyTheFirstTimeAndRightToScreen24()
	{
		ContinueAt(26);
		WalksIn(26, typeof(Screen25Manager), "hero25_baked", "p4_in_2");
		Exits("UI_AL25GoLeftImage", "hero25_baked", "turn_back2");
		// Checked before WalksIn runs the clock, so the checkpoint is already saved when the
		// screen changes.
		Assert.Equal(27, SavedData().general.lastScreenPlayed);
		WalksIn(27, typeof(Screen26Manager), "hero9_baked", "toliet_in");
		// Cleared by the first arrival; the second pass below depends on it staying false.
		Assert.False(Game.screen26State.firstTimeOnScreen);

		Exits("UI_AR26ExitRight", "hero9_baked", null);
		Assert.Equal(GameManager.Screen25State.EnterFromEnum.Left, Game.screen25State.EnterFrom);
		WalksIn(26, typeof(Screen25Manager), "hero25_baked", "p4_in_2");
		Exits("UI_AR25GoRightImage", "hero25_baked", "walk_to_out2");
		Assert.Equal(GameManager.Screen24State.EnterFromEnum.Left, Game.screen24State.EnterFrom);
		WalksIn(25, typeof(Screen24Manager), "hero24_baked", "p15_in_p16");

		Exits("UI_AL24GoLeftImage", "hero24_baked", "p15_out_turn");
		WalksIn(26, typeof(Screen25Manager), "hero25_baked", "p13_in");
		Game.playerData.general.lastScreenPlayed = 26; // Screen26 saves its checkpoint (27) on the first way in only
		Exits("UI_AL25GoLeftImage", "hero25_baked", "walk_out1");
		WalksIn(27, typeof(Screen26Manager), "hero9_baked", "toliet_in");
		// 26, not 27: the value forced above was not overwritten by the later entry.
		Assert.Equal(26, SavedData().general.lastScreenPlayed);
		Assert.Empty(EngineHost.Exceptions);
	}

	/// <summary>
	/// Shows that the paper is taken only once. Its object hides at the click, the item arrives a
	/// second later, and after leaving and coming back the object stays hidden. WalksIn also checks
	/// the click mark against TookToiletPaper.
	/// </summary>
	[Fact]
	public void Screen26GivesTheToiletPaperOnceAndLeadsRightToScreen25()
	{
		ContinueAt(27);
		// Held from the start so its active state can still be read after it is hidden.
		GameObject paper = GameObject.Find("toilet_paper9");
		WalksIn(27, typeof(Screen26Manager), "hero9_baked", "toliet_in");
		Assert.True(paper.activeSelf);

		Click("UI26ToiletPaper");
		Assert.Equal("toliet_take", Playing("hero9_baked"));
		Assert.True(Game.screen9State.TookToiletPaper);
		Assert.False(paper.activeSelf);
		// Not in the inventory right after the click; it appears only after the one-second take
		// sequence.
		Assert.False(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S7_ToiletPaper));
		EngineHost.Run(1f);
		Assert.True(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S7_ToiletPaper));
		Assert.False(FindIn(ScreenRoots[typeof(Screen26Manager)], "UI26ToiletPaper").activeSelf);

		Exits("UI_AR26ExitRight", "hero9_baked", null);
		Assert.Equal(GameManager.Screen25State.EnterFromEnum.Left, Game.screen25State.EnterFrom);
		WalksIn(26, typeof(Screen25Manager), "hero25_baked", "p4_in_2");
		Exits("UI_AL25GoLeftImage", "hero25_baked", "turn_back2");
		WalksIn(27, typeof(Screen26Manager), "hero9_baked", "toliet_in");
		// Still hidden after the round trip, since TookToiletPaper stays set.
		Assert.False(paper.activeSelf);
		Assert.Equal(27, SavedData().general.lastScreenPlayed);
		Assert.Empty(EngineHost.Exceptions);
	}
}
