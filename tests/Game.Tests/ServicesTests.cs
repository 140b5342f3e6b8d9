/*
 * Drives the game's service-facing scripts through the shared test host and checks what each one
 * saves and shows. Each test boots or continues to a screen, presses buttons or sends the messages
 * and animation events that scenes and clips would send, and runs the engine clock forward.
 * StandInStore is set up before a buy. Without an approval queued, the purchase fails. Hear and
 * mHeard record the exact sequence of game events a test cares about. Every test ends by asserting
 * the engine raised no exceptions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// The services the game talks to, through the scripts that use them: the storage permission, Google Play sign-in,
// the store (hint bundles, chapter 2), rewarded videos; and the settings' eased first drop.
public class ServicesTests : GameTest
{
	// The game's events of these names, as a listener hears them ("name:payload").
	private readonly List<string> mHeard = new List<string>();

	/// <summary>
	/// Adds a listener for each name that appends "name:payload" to mHeard. String concatenation
	/// turns a null payload into nothing after the colon, as the expected "event__ucPart2P:" shows.
	/// Listeners are never removed, so mHeard holds everything heard since the call.
	/// </summary>
	private void Hear(params string[] names)
	{
		foreach (string name in names)
		{
			// A C# foreach gives each pass its own name variable, so each listener records its own
			// event name and not the last one.
			Singleton<EventManagerScript>.Instance.StartListening(name, obj => mHeard.Add(name + ":" + obj));
		}
	}

	// Screen2 (continued to, with the marks its scene holds) after its one free B hint is used: the next press on the
	// B hint opens the hints-buy popup.
	private HintsBuyCanvasScript OpenHintsBuyPopup()
	{
		ContinueAt(3);
		EngineHost.Click(GameObject.Find("BHintImage"));
		// Waits out the hint's show time plus a margin, so the first hint has finished before the
		// count is checked.
		EngineHost.Run(AppConfigurationScript.BINOCULAR_HINT_SHOW_TIME + 0.5f);
		// The one free hint is spent, so the next press has nothing to use.
		Assert.Equal(0, Game.playerData.payment.bHintCount);
		// With zero hints, this press opens the buy popup instead of showing a hint.
		EngineHost.Click(GameObject.Find("BHintImage"));
		EngineHost.Run(1f);
		Assert.True(Game.popupsManager.HintBuyPopupOpen);
		return Object.FindObjectOfType<HintsBuyCanvasScript>();
	}

	// Screen7 on the first visit, chapter 2 not bought: the hero walks in and the buy-more-content popup opens.
	private BuyMoreContentCanvasScript OpenChapter2Popup()
	{
		ContinueAt(8);
		// Gives the hero time to walk in and the popup time to open.
		EngineHost.Run(2f);
		BuyMoreContentCanvasScript popup = Object.FindObjectOfType<BuyMoreContentCanvasScript>();
		Assert.Equal(BuyMoreContentCanvasScript.ChapterTypeEnum.Chapter2, popup.mChapter);
		popup.OnPopinAnimationFinished(); // the pop-in clip's event
		return popup;
	}

	[Fact]
	public void BootWaitsForTheStoragePermissionAndGoesOnToTheOpeningScreenOnceItIsGranted()
	{
		// The permission request is denied, so boot stops at the permission canvas. No screen is
		// chosen (-1) and no player data is loaded.
		UniAndroidPermission.TestDenied = true;
		Boot();
		GameObject permission = GameObject.Find("NeedPermissionCanvas");
		Assert.Equal("In order to play this game it needs access to the file system", GameObject.Find("PermissionText").GetComponent<Text>().text);
		Assert.Equal(-1, Screens.currentScreen);
		Assert.Null(Game.playerData);

		UniAndroidPermission.TestDenied = false;
		EngineHost.Click(GameObject.Find("AllowButton"));
		EngineHost.Run(3f);
		// Unity's == treats a destroyed object as null, while Assert.Null checks the bare
		// reference. That is why the canvas's removal is tested this way, and likewise for the
		// popups below.
		Assert.True(permission == null);
		Assert.Equal(0, Screens.currentScreen);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void SettingsGooglePlayButtonSignsInThroughTheHelperAndSigningOutClearsTheSavedAutoSignin()
	{
		Boot();
		Assert.True(FindIn(GameObject.Find("OpeningScreen"), "GPGSignIn").activeSelf); // the boot's auto sign-in failed
		Assert.False(FindIn(GameObject.Find("OpeningScreen"), "GPGSignAcheivements").activeSelf);
		Text gpgText = GameObject.Find("SettingsGPGText").GetComponent<Text>();

		// Signing out clears the saved auto sign-in flag. The settings button sets it again, while
		// its label still offers sign-in.
		Singleton<SocialServicesHelper>.Instance.SignOut();
		Assert.False(SavedData().general.autoSigninGoogle);

		GameObject.Find("SettingsCanvas").SendMessage("OnGooglePlayGames");
		Assert.True(SavedData().general.autoSigninGoogle);
		Assert.Equal(LangScript.getString("SETTINGS__GOGGLE_PLAY_GAMES_SIGN_IN"), gpgText.text);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ApprovedChapter2IsGrantedAndSavedBeforeTheSuccessEventAndThePopupClosesOnToScreen7()
	{
		BuyMoreContentCanvasScript chapter = OpenChapter2Popup();
		bool savedAtSuccess = false;
		// Reads the saved flag at the moment the success event fires. True proves the chapter was
		// granted and saved before the event went out.
		Singleton<EventManagerScript>.Instance.StartListening(EventManagerScript.EVENT__PAYMENT_SUCCESS, obj => savedAtSuccess = SavedData().payment.part2Open);
		Hear(EventManagerScript.EVENT__PAYMENT_FAILED, EventManagerScript.EVENT__USER_COMPLETED_PART2_PURCHAUSE);
		// The chapter popup buys the IAP_GAME_PART_2a product, so that id is the one approved.
		StandInStore.ApproveNextPurchase(Constants.IAP_GAME_PART_2a);
		chapter.UIOnBuyButtonPressed();
		Assert.True(savedAtSuccess);
		Assert.Null(Object.FindObjectOfType<PromotionalIAPCanvasScript>());
		Assert.Equal("BuyMoreContentCanvasPopOutAnimation", chapter.GetComponent<Animator>().LastPlayed);
		chapter.OnPopoutAnimationFinished(); // the pop-out clip's event
		EngineHost.Run(0.1f);
		Assert.True(chapter == null);
		// Only the completion event was heard, with no failure event.
		Assert.Equal(new[] { "event__ucPart2P:" }, mHeard);
		Assert.Equal(8, Screens.currentScreen);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void PromotedChapter2FromTheStoreIsSavedAndThankedWithThePromotionalPopupAndEscapeAsksNothing()
	{
		Boot();
		// Accepts the privacy policy first. The promotion below is delivered after that.
		Object.FindObjectOfType<PricavyPolicyScript>().OnUIAcceptButtonPressed();
		EngineHost.Run(1.5f);
		// A purchase started from the store itself, not from a game popup. It saves the chapter
		// and opens the thank-you popup.
		StandInStore.DeliverPromotion(Constants.IAP_GAME_PART_2);
		EngineHost.Run(0.6f);
		Assert.True(SavedData().payment.part2Open);
		Assert.True(Game.popupsManager.PromotionalIAP);
		Assert.Equal(LangScript.getString("OPEN_SCREEN__PROMOTIONAL_CHAPTER2"), GameObject.Find("PromotionalIAPText").GetComponent<Text>().text);
		// Escape here only closes the popup. It must not also open the exit-confirmation popup.
		EngineHost.PressKey(KeyCode.Escape); // closes the popup; the main menu asks nothing
		EngineHost.Run(1f);
		Assert.False(Game.popupsManager.RUSureExitPopupOpen);
		Assert.False(Game.popupsManager.PromotionalIAP);

		// A hint bundle delivered the same way also opens the promotional popup, and its yes
		// button closes it.
		StandInStore.DeliverPromotion(Constants.IAP_HAPPY_BUNDLE1);
		EngineHost.Run(0.6f);
		Assert.True(Game.popupsManager.PromotionalIAP);
		GameObject.Find("PromotionalIAPCanvas(Clone)").SendMessage("OnUIYesButtonPressed");
		EngineHost.Run(1f);
		Assert.Null(Object.FindObjectOfType<PromotionalIAPCanvasScript>());
		Assert.False(Game.popupsManager.PromotionalIAP);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ApprovedHintBundleAddsItsCountsAndClosesThePopupWithoutTheVideoAward()
	{
		HintsBuyCanvasScript popup = OpenHintsBuyPopup();
		// Asks for package 2's product under the active A/B split. The counts are checked against
		// HappyBundleSetB[1], so set B's second bundle is expected.
		string bundle = ABTestingUtils.GetHappyBundleAccordingToAB(2);
		StandInStore.ApproveNextPurchase(bundle);
		popup.OnBuyPackageButtonPressed();
		// The buy-package press comes first, then the choice of package 2.
		popup.OnBuyPackage2();
		EngineHost.Run(1f);
		Assert.Equal(Constants.HappyBundleSetB[1].bHintCount, SavedData().payment.bHintCount);
		// The player already held one picture hint, which the failed buy below leaves unchanged at
		// 1.
		Assert.Equal(1 + Constants.HappyBundleSetB[1].picHintCount, SavedData().payment.picHintCount);
		Assert.Equal(Constants.HappyBundleSetB[1].bHintCount.ToString(), GameObject.Find("BHintText").GetComponent<Text>().text);
		Assert.False(Game.popupsManager.HintBuyPopupOpen);
		Assert.True(popup == null);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void UnpaidStoreFailsTheHintBundleGrantsNothingAndShowsTheFailure()
	{
		// No approval is queued, so the store fails the purchase.
		HintsBuyCanvasScript hints = OpenHintsBuyPopup();
		Hear(EventManagerScript.EVENT__PAYMENT_SUCCESS, EventManagerScript.EVENT__PAYMENT_FAILED);
		hints.OnBuyPackageButtonPressed();
		hints.OnBuyPackage1();
		EngineHost.Run(0.5f);
		Assert.True(GameObject.Find("HitsActionFailed").activeSelf);
		Assert.Equal(LangScript.getString("PAUSE_MENU__BUY_FAILED_TEXT"), GameObject.Find("HitsActionFailed").GetComponentInChildren<Text>().text);
		Assert.Equal(0, SavedData().payment.bHintCount);
		Assert.Equal(1, SavedData().payment.picHintCount);
		// The failure event carries the product id of package 1.
		Assert.Equal(new[] { "event_paymentFailed:" + ABTestingUtils.GetHappyBundleAccordingToAB(1) }, mHeard);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void UnpaidStoreFailsChapter2AndTheBuyPopupClosesToTheMainMenu()
	{
		BuyMoreContentCanvasScript chapter = OpenChapter2Popup();
		Hear(EventManagerScript.EVENT__PAYMENT_SUCCESS, EventManagerScript.EVENT__PAYMENT_FAILED);
		chapter.UIOnBuyButtonPressed();
		Assert.False(Game.playerData.payment.part2Open);
		Assert.Equal(new[] { "event_paymentFailed:" + Constants.IAP_GAME_PART_2a }, mHeard);
		chapter.OnPopoutAnimationFinished(); // the pop-out clip's event
		// After the pop-out, the game returns to the main menu (screen 0) with chapter 2 still
		// locked.
		EngineHost.Run(4f);
		Assert.Equal(0, Screens.currentScreen);
		Assert.False(SavedData().payment.part2Open);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void WatchedRewardedVideoAwardsOneBHintThroughThePauseMenuAndSavesTheCount()
	{
		HintsBuyCanvasScript popup = OpenHintsBuyPopup();
		// A video is available and plays through, so the award path runs.
		Supersonic.Agent.TestVideoAvailable = true;
		popup.OnSeeMovieButtonPressed();
		EngineHost.Run(1f);
		Assert.False(Game.popupsManager.HintBuyPopupOpen);
		// Zero hints plus the one awarded gives 1, saved and shown in the hint counter.
		Assert.Equal(1, SavedData().payment.bHintCount);
		Assert.Equal(1, SavedData().general.numOfRewardedVideoWatched);
		Assert.Equal("1", GameObject.Find("BHintText").GetComponent<Text>().text);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void SettingsFirstDropBouncesFromOffStageToItsRestingPlaceInItsShowTime()
	{
		Boot(0f);
		RectTransform board = (RectTransform)GameObject.Find("SettingsImage").transform;
		float start = -1f, end = -1f, last = board.anchoredPosition.y;
		bool bounced = false;
		// Steps one frame at a time up to 5 s of game time, watching every change of the board's
		// height.
		while (Time.time < 5f)
		{
			EngineHost.Step();
			float y = board.anchoredPosition.y;
			if (y != last)
			{
				// -1 marks "not yet moved", since times are never negative. The first change is
				// seen a frame after motion began, so one frame time is subtracted.
				start = start < 0f ? Time.time - EngineHost.FrameTime : start;
				end = Time.time;
				// The board drops, so any frame where y rises is the bounce.
				bounced |= y > last;
				last = y;
			}
		}
		Assert.Equal(710f, last);
		// The measured duration must match the configured show time to two decimal places.
		Assert.Equal(AppConfigurationScript.SETTINGS_FIRST_TIME_SHOW_TIME, end - start, 2);
		Assert.True(bounced);
		Assert.Empty(EngineHost.Exceptions);
	}
}
