/*
 * Drives the game on a saved screen through clicks, key presses and SendMessage calls to popup
 * handlers, then checks the managers' flags, the save on disk and the engine's exception log. Each
 * test starts with ContinueAt or a helper built on it, so the game has booted, saved the screen
 * index and loaded its scene before the first click. Press and PressKey act on what is active now,
 * while the base Click also searches inactive marks and fails by name when one is missing. Game
 * time moves only inside EngineHost.Run, so the seconds after each action are what let animations,
 * timed hints and scene loads finish before the checks.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// What every screen rests on, in play on a screen reached by Continue (mostly Screen2, index 3): the game menu,
// hints, items, popups and the save on a screen's finish.
public class InPlayTests : GameTest
{
	// Screen2 (the host builds its marks); `seenTutorial` is a save where the hints tutorial was already shown.
	private void ContinueAtScreen2(bool seenTutorial = false)
	{
		// The callback is used only for when it runs: on Screen2's scene load, before its scripts
		// read the player data, so the tutorial flag is in place in time. The screen object it is
		// passed is ignored.
		ContinueAt(3, screen => Game.playerData.general.hintTutorialShowed = seenTutorial);
	}

	// Screen2 from its start to the moment the hero holds the cup.
	private void TakeTheCup()
	{
		// With the tutorial marked as seen, the red light's click plays out without the hints
		// tutorial.
		ContinueAtScreen2(true);
		// Each wait gives one step time to end before the next mark is clicked. A shorter wait can
		// click a mark that is not active yet, and then nothing happens.
		Click("UIPressRedLightImage", 2.5f);
		Click("UIPressWholeTableImage", 2.5f);
		Click("UITakeCupImage", 1.5f);
	}

	// Clicks an active object of the game menu or of a popup, as a player does.
	private static void Press(string name, float secondsAfter = 0.1f)
	{
		// GameObject.Find sees only active objects, and unlike the base Click nothing checks here
		// that the object was found.
		EngineHost.Click(GameObject.Find(name));
		EngineHost.Run(secondsAfter);
	}

	private static void PressKey(KeyCode key, float secondsAfter = 0.1f)
	{
		EngineHost.PressKey(key);
		EngineHost.Run(secondsAfter);
	}

	/// <summary>
	/// LastPlayed is the name of the last state this animator played, which the blink and
	/// checkpoint tests compare.
	/// </summary>
	private static Animator GameMenuAnimator { get { return Screens.mGameMenuCanvas.GetComponent<Animator>(); } }

	[Fact]
	public void PauseButtonPausesTheGameAndEscapeResumesIt()
	{
		ContinueAtScreen2();
		Press("PausePressImage");
		// Found while it is active, so the reference still works after Escape hides it, when
		// GameObject.Find could no longer reach it.
		GameObject panel = GameObject.Find("PausePanel");
		Assert.True(Game.popupsManager.PausePopupOpen);
		// The pause popup stops game time with a time scale of 0, and Escape brings it back to 1.
		Assert.Equal(0f, Time.timeScale);
		Assert.True(panel.activeSelf);

		PressKey(KeyCode.Escape);
		Assert.False(Game.popupsManager.PausePopupOpen);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(panel.activeSelf);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void BinocularHintCirclesTheActiveMarksForItsTimeForOneSavedHintAndWithNoneLeftOpensTheBuyPopup()
	{
		ContinueAtScreen2();
		// Kept from the start so that the same mark can be checked for circles after each later
		// step.
		GameObject redLight = GameObject.Find("UIPressRedLightImage");
		Press("BHintImage");
		// The fresh save holds one binocular hint. Using it writes 0 to disk at once, and the
		// menu's counter text shows the same.
		Assert.Equal(0, SavedData().payment.bHintCount);
		Assert.Equal("0", GameObject.Find("BHintText").GetComponent<Text>().text);
		// Exactly one circle is added under the red light mark.
		Assert.Single(redLight.GetComponentsInChildren<BHintCircleScript>());
		// Half a second past the show time, so the circle's removal cannot race the last frame.
		EngineHost.Run(AppConfigurationScript.BINOCULAR_HINT_SHOW_TIME + 0.5f);
		Assert.Empty(redLight.GetComponentsInChildren<BHintCircleScript>());

		GameObject pauseButton = GameObject.Find("PausePressImage");
		// With no hints left, the same press opens the buy popup instead, and the pause button
		// stays hidden while that popup is open.
		Press("BHintImage", 1f);
		Assert.True(Game.popupsManager.HintBuyPopupOpen);
		Assert.False(pauseButton.activeSelf);
		Assert.Empty(redLight.GetComponentsInChildren<BHintCircleScript>());
		// Escape closes the buy popup without a purchase, so the count stays 0 and the pause
		// button comes back.
		PressKey(KeyCode.Escape, 1f);
		Assert.False(Game.popupsManager.HintBuyPopupOpen);
		Assert.Equal(0, Game.playerData.payment.bHintCount);
		Assert.True(pauseButton.activeSelf);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void PictureHintShowsTheScreensPictureFreeInTheHintsTutorialThenForOneSavedHint()
	{
		ContinueAtScreen2();
		Click("UIPressRedLightImage", 2.5f); // the red light falls in the water: the hints tutorial
		Assert.True(GameObject.Find("HintCircleImage").GetComponent<Image>().enabled);
		// Inside the tutorial the picture hint costs nothing, so the count checked below is still
		// 1.
		Press("PicHintImage", 0.5f);
		Assert.True(Game.popupsManager.PictureHintPopupOpen);
		// The sprite name comes from this step's hint constant padded to four digits by D4. For
		// example, a value of 12 would give Hints/hint0012.
		Assert.Equal("Hints/hint" + HintsManager.SCREEN2__TAKE_CUP.ToString("D4"), GameObject.Find("HintImage").GetComponent<Image>().sprite.name);
		Assert.Equal(1, Game.playerData.payment.picHintCount);
		// SendMessage calls the close handler by name on the popup's clone. Closing it ends the
		// tutorial and saves that flag.
		GameObject.Find("PictureHintCanvas(Clone)").SendMessage("OnXButtonClick");
		EngineHost.Run(1f);
		Assert.False(Game.popupsManager.PictureHintPopupOpen);
		Assert.True(SavedData().general.hintTutorialShowed);

		// This second use is paid: the one saved hint drops to 0 on disk and in the counter text.
		Press("PicHintImage", 0.5f);
		Assert.True(Game.popupsManager.PictureHintPopupOpen);
		Assert.Equal(0, SavedData().payment.picHintCount);
		Assert.Equal("0", GameObject.Find("PicHintText").GetComponent<Text>().text);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void HintArrowWaitsItsEnableTimeInTheMatchingStateThenShowsAndHidesOnAStateChange()
	{
		// Index 2 is Screen1, where the flower puts the red light's state in place.
		ContinueAt(2);
		HintArrowScript arrow = GameObject.Find("HintArrowRounded").GetComponentInChildren<HintArrowScript>();
		Click("UIFlowerImage", 1.1f); // the red light's state: its hint waits
		// The arrow is not shown at once. It waits out its enable time in the matching state, and
		// the 3.5 further seconds are enough for that here.
		Assert.False(arrow.IsShown());
		EngineHost.Run(3.5f);
		Assert.True(arrow.IsShown());
		// The arrow points by turning its parent, to 216 degrees about z in this state.
		Assert.Equal(216f, arrow.transform.parent.eulerAngles.z);

		// The red ball changes the state, so the arrow hides at once and plays its hide animation.
		Click("UIRedBallImage");
		Assert.False(arrow.IsShown());
		Assert.Equal("ArrowHideAnimation", arrow.GetComponent<Animator>().LastPlayed);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ActiveHintButtonBlinksAfterTheNoticeTime()
	{
		ContinueAtScreen2();
		// The checks fall 6 seconds before and at the notice time, counted from the end of
		// ContinueAt, so the blink has to start inside that last window.
		EngineHost.Run(AppConfigurationScript.HINTS_NOTICE_BLINK_TIME_SEC - 6f);
		Assert.NotEqual("HintBNoticeAnimation", GameMenuAnimator.LastPlayed);
		EngineHost.Run(6f);
		Assert.Equal("HintBNoticeAnimation", GameMenuAnimator.LastPlayed);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ItemTakenIsShownInThePanelTellsThreeTimesItIsNotPressedAndGoesWhenUsed()
	{
		TakeTheCup();
		Assert.True(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S2_Cup));
		// The taken item appears as the panel's first child, named after its GAME_ITEMS value.
		GameObject cup = GameObject.Find("ItemsPanel").transform.GetChild(0).gameObject;
		Assert.Equal("S2_Cup", cup.name);
		Image message = GameObject.Find("ItemsNoPressMessage").GetComponent<Image>();
		// Clicking an item that has no use here shows the message: it takes raycasts by 0.5
		// seconds and is gone by 3. This repeats ItemsManager_NumOfTimeToShowTheMessage times;
		// with a value of 3, three clicks show it.
		for (int shown = 0; shown < AppConfigurationScript.ItemsManager_NumOfTimeToShowTheMessage; shown++)
		{
			EngineHost.Click(cup);
			EngineHost.Run(0.5f);
			Assert.True(message.raycastTarget);
			EngineHost.Run(2.5f);
			Assert.False(message.raycastTarget);
		}
		// One click past that count no longer shows the message.
		EngineHost.Click(cup);
		EngineHost.Run(0.5f);
		Assert.False(message.raycastTarget);

		Click("UIPressWholeTableImage"); // the water poured into the cup
		// Using the cup removes it from the items manager and from the panel.
		Assert.False(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S2_Cup));
		Assert.Equal(0, GameObject.Find("ItemsPanel").transform.childCount);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ItemsCarryAcrossASceneLoadAndTheMainMenuClearsThemAndTheStates()
	{
		TakeTheCup();
		// A flag of another screen's state, set here so the main menu can be checked for clearing
		// it.
		Game.screen5State.PicIsDown = true;
		Screens.SetScreen(4); // Screen3, in Scene3
		EngineHost.Run(4f);
		Assert.Equal(4, Screens.currentScreen);
		// The item taken in Scene2 is still held after Scene3 loads, and the panel there lists it.
		Assert.True(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S2_Cup));
		Assert.Equal("S2_Cup", GameObject.Find("ItemsPanel").transform.GetChild(0).name);

		Press("PausePressImage");
		// The menu button sits in the pause popup. The 4 seconds let Scene1 load.
		Press("MenuButton", 4f);
		Assert.Equal(0, Screens.currentScreen);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(Game.popupsManager.PausePopupOpen);
		Assert.Empty(Singleton<ItemsManager>.Instance.GetAllItems());
		Assert.False(Game.screen5State.PicIsDown);
		// The save keeps index 3, which ContinueAt saved, and not index 4, which was only set.
		Assert.Equal(3, SavedData().general.lastScreenPlayed);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ScreenFinishSavesTheNextScreenThePlayTimeAndTheFirstTimeFlowMarksAndShowsTheCheckpoint()
	{
		ContinueAt(2);
		// Three clicks in Screen1's order finish it, and each 1.1 seconds lets its step end.
		Click("UIFlowerImage", 1.1f);
		Click("UIRedBallImage", 1.1f);
		Click("UIWomanImage", 1.1f);
		PlayerDataVO saved = SavedData();
		Assert.Equal(3, saved.general.lastScreenPlayed);
		// Play time counts from boot, and the boot plus ContinueAt already run more than 3
		// seconds.
		Assert.True(saved.general.totalGameTimePlayed > 3f);
		// A false return means this flow was already marked on screen 2, so the finish saved it.
		Assert.False(saved.MarkFlowWithCheck(2, AnalyticsUtils.FLOW__SCREEN1__SMILING_AT_WOMAN));
		// Two more seconds move to Screen2, index 3, and play the checkpoint animation without
		// text.
		EngineHost.Run(2f);
		Assert.Equal(3, Screens.currentScreen);
		Assert.Equal("CheckPointNoTextAnimation", GameMenuAnimator.LastPlayed);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void RateUsNeverAgainIsSavedAndTheDialogIsNotShownAgain()
	{
		ContinueAtScreen2();
		// True means the dialog is being opened, and it is up 1.5 seconds later.
		Assert.True(RateUsCanvasScript.ShowRateUsDialogIfNeeded());
		EngineHost.Run(1.5f);
		Assert.True(Game.popupsManager.RateUsPopupOpen);
		// The never-again handler saves at once, before the popup has finished closing.
		GameObject.Find("RateUsCanvas(Clone)").SendMessage("OnNeverAskAgainButtonPressed");
		Assert.True(SavedData().rateUs.doNotShowAgain);
		EngineHost.Run(1.5f);
		Assert.False(Game.popupsManager.RateUsPopupOpen);

		// Once the choice is saved, the call returns false and opens nothing.
		Assert.False(RateUsCanvasScript.ShowRateUsDialogIfNeeded());
		EngineHost.Run(1.5f);
		Assert.False(Game.popupsManager.RateUsPopupOpen);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void SelfieOpensTheFBSharePopupWithItsPictureUntilClosed()
	{
		ContinueAtScreen2();
		Game.playerData.configuration.showSelfieCamera = true; // as the server's configuration allows
		// This shows the selfie button for picture 2, and its popup uses the sprite Selfie_02.
		Screens.EnableSelfieImage(true, 2);
		Press("SelfieImage", 0.5f);
		Assert.True(Game.popupsManager.FBSharePopupOpen);
		Assert.Equal("FBShare/Selfie_02", GameObject.Find("SelfiePicImage").GetComponent<Image>().sprite.name);

		PressKey(KeyCode.Escape, 1f); // closes the popup, without pausing the game
		Assert.False(Game.popupsManager.FBSharePopupOpen);
		Assert.False(Game.popupsManager.PausePopupOpen);
		// The popup's object is destroyed, not only hidden.
		Assert.Null(Object.FindObjectOfType<FBShareCanvasScript>());
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ToBeContinuedAtTheGamesEndIsOpenUntilItsMainMenuButtonTakesThePlayerBack()
	{
		ContinueAt(50);
		// Three clicks on the last screen, with 3 seconds after the last so the ending can play,
		// open the to-be-continued popup.
		Click("UI_49Elevator", 1.1f);
		Click("UI_49HeroIdle2", 1.1f);
		Click("UI_49Elevator", 3f);
		Assert.True(Game.popupsManager.ToBeContinuesPopupOpen);

		// The handler is called by name on the popup's clone, and the 4 seconds let the main
		// menu's scene load.
		GameObject.Find("ToBeContinuedCanvas(Clone)").SendMessage("OnMainMenuButonPressed");
		EngineHost.Run(4f);
		Assert.False(Game.popupsManager.ToBeContinuesPopupOpen);
		Assert.Equal(0, Screens.currentScreen);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void BlockedPlayerInTheServersDataGetsTheBlockPopupWithItsMessage()
	{
		ContinueAtScreen2();
		// The block flags are set straight in the player data. Then the server-finished event is
		// fired by name, so the game checks them as it does after a server reply.
		Game.playerData.blockUser.blockUser = true;
		Game.playerData.blockUser.blockMessage = "Blocked: unlicensed copy";
		Singleton<EventManagerScript>.Instance.TriggerEvent("event__serverTransactionFinished", null); // the server's data is in
		EngineHost.Run(0.1f);
		Assert.NotNull(Object.FindObjectOfType<BlockUserCanvasScript>());
		Assert.Equal("Blocked: unlicensed copy", GameObject.Find("BlockMessageText").GetComponent<Text>().text);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void MessagePopupShowsItsTextAndGoes()
	{
		ContinueAtScreen2();
		// The popup is built as a clone of its canvas, and 0.6 seconds let it show its text.
		PopupMessageCanvasScript.ShowPopup("Purchase restored");
		EngineHost.Run(0.6f);
		Assert.Equal("Purchase restored", GameObject.Find("PopupMessageCanvas(Clone)").GetComponentInChildren<Text>().text);

		// Sending the end of its show animation by hand lets it go, and after one second of frames
		// the object is gone.
		GameObject.Find("PopupMessageCanvas(Clone)").SendMessage("ShowAnimationFinished");
		EngineHost.Run(1f);
		Assert.Null(Object.FindObjectOfType<PopupMessageCanvasScript>());
		Assert.Empty(EngineHost.Exceptions);
	}
}
