/*
 * Runs the title screen. Start looks up child buttons, images and canvases by object name, and
 * OnStartScreen sets them up each time the screen is shown, using saved progress, sound setting
 * and sign-in state, and subscribes to game events. To switch between the main, about and chapters
 * canvases, a handler sets mCloseScreenReason and plays the shared opening movie's "close"
 * sequence. OnOpeningMovieStop then shows the matching canvas and plays "open". Leaving for
 * gameplay goes through SendScreenFinishedEvent with a screen index, sometimes after a Retrieve*
 * method has written earlier screens' state into GameManager. mLoadingNewScene stops repeated taps
 * from starting a second transition.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using GAFInternal.Core;

public class OpeningScreenManager : ScreenBaseScript {

	/// <summary>
	/// Read by OnOpeningMovieStop when the "close" sequence ends to pick which canvas to show.
	/// IgnoreBecauseOfGameStart stops that switch while a game is being started.
	/// </summary>
	private CloseScreenReasonEnum mCloseScreenReason;

	/// <summary>
	/// Set just before the new-game question popup opens, so OnNewGameQuestionClosed knows which
	/// start or restart path the confirmation belongs to.
	/// </summary>
	private AskNewGameReasonEnum mAskNewGameReason;

	/// <summary>
	/// Filled in Start by matching child object names. A reference whose object is not found stays
	/// null.
	/// </summary>
	private GameObject mPlayButton;
	private GameObject mContinueButton;
	private GameObject mNewGameButton;
	/// <summary>
	/// These hold the parent of the "SoundOnImage"/"SoundOffImage" objects, and the parent is what
	/// gets toggled to show the current sound state.
	/// </summary>
	private GameObject mSoundOnPressImage;
	private GameObject mSoundOffPressImage;
	private GameObject mAboutCanvas;
	private GameObject mChaptersCanvas;
	private GameObject mOpeningCanvas;
	private GameObject mSettingsPanel;
	private GameObject mSettingsCanvas;
	private GameObject mGPGSignInButton;
	private GameObject mGPGAcheivmentsButton;
	/// <summary>
	/// Update checks this to leave Escape alone while the settings are open.
	/// </summary>
	private SettingsCanvasScript mSettingsCanvasScript;

	/// <summary>
	/// Becomes true once a transition to gameplay or a dev jump has started, and the entry points
	/// check it before acting. Nothing in this class sets it back to false.
	/// </summary>
	private bool mLoadingNewScene = false;

	/// <summary>
	/// Counts taps on the settings button. The developer panel opens only when the counter is above
	/// 4, so from the fifth tap on, and only once DEV_SETTINGS_VISIBLE is true.
	/// </summary>
	private uint mDevSettingsCounter;

	/// <summary>
	/// The unlocked artwork read from the chapter buttons in Start. PrepareChaptersScreenContent
	/// puts it back after a button has shown the lock sprite.
	/// </summary>
	private Sprite mChapter2Sprite;
	private Sprite mChapter3Sprite;

	// Use this for initialization
	void Start () {
		mScreenIndex = 0;

		DoNotShowHints = true;

		GameObject.Destroy(GameObject.Find ("PublisherTitle"));
		GameObject.Destroy(GameObject.Find ("PublisherName"));
		GameObject.Destroy(GameObject.Find ("LanguageChangeButton"));

		mDevSettingsCounter = 0;

		// GetComponentsInChildren skips inactive objects by default. So these lookups have to run
		// before the canvases are deactivated further down, or children such as the chapter
		// buttons inside ChaptersCanvas would not be found.
		Button[] buttonArray = GetComponentsInChildren<Button>();
		foreach (Button button in buttonArray) {
			if (button.gameObject.name == "PlayButton")
				mPlayButton = button.gameObject;
			else if (button.gameObject.name == "ContinueButton")
				mContinueButton = button.gameObject;
			else if (button.gameObject.name == "NewGameButton")
				mNewGameButton = button.gameObject;
			else if (button.gameObject.name == "GPGSignIn")
				mGPGSignInButton = button.gameObject;
			else if (button.gameObject.name == "GPGSignAcheivements")
				mGPGAcheivmentsButton = button.gameObject;
		}

		Image[] imagesArray = GetComponentsInChildren<Image>();
		foreach (Image image in imagesArray) {
			// For the sound images the parent object is stored, while for the chapter buttons only
			// their current sprite is kept.
			if (image.gameObject.name == "SoundOnImage")
				mSoundOnPressImage = image.gameObject.transform.parent.gameObject;
			else if (image.gameObject.name == "SoundOffImage")
				mSoundOffPressImage = image.gameObject.transform.parent.gameObject;
			else if (image.gameObject.name == "Chapter2Button")
				mChapter2Sprite = image.sprite;
			else if (image.gameObject.name == "Chapter3Button")
				mChapter3Sprite = image.sprite;
		}

		Text[] textsArray = GetComponentsInChildren<Text> ();
		foreach (Text text in textsArray) {
			if (text.gameObject.name == "VersionNumberText") {
				// The version label is the localized prefix, a space, then Application.version.
				text.text = LangScript.getString ("OPEN_SCREEN__VERSION") + " " +Application.version;
			}
		}

		// GameObject.Find only returns active objects, so each canvas is found while it is still
		// active and then hidden. After that these fields are the only way to reach them.
		mAboutCanvas = GameObject.Find("AboutCanvas");
		mAboutCanvas.SetActive(false);

		mChaptersCanvas = GameObject.Find ("ChaptersCanvas");
		mChaptersCanvas.SetActive (false);

		mOpeningCanvas = GameObject.Find("OpeningCanvas");

		mSettingsCanvas = GameObject.Find ("SettingsCanvas");
		mSettingsCanvasScript = mSettingsCanvas.GetComponent<SettingsCanvasScript> ();

		mSettingsPanel = GameObject.Find("SettingsPanel");
		mSettingsPanel.SetActive(false);

		// StartCommon is inherited from ScreenBaseScript and runs after all references are
		// collected.
		StartCommon();
	}

	// Update is called once per frame
	void Update () {
		// Escape is handled in priority order: any of the listed popups swallows it, an open about
		// or chapters canvas goes back to the main canvas, open settings or an exit popup swallows
		// it, and otherwise the quit confirmation is shown.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (GameManager.Instance.popupsManager.NewGameQuestionPopupOpen ||
				GameManager.Instance.popupsManager.PrivacyPolicyPopupOpen ||
				GameManager.Instance.popupsManager.PromotionalIAP) {
				return;
			}
			
			if (mAboutCanvas.activeInHierarchy || mChaptersCanvas.activeInHierarchy) {
				OnUIBackPressed ();
				return;
			}
			
			if (mSettingsCanvasScript.SettingsAreOpen)
				return;

			if (GameManager.Instance.popupsManager.RUSureExitPopupOpen)
				return;
			
			// The listener is registered before the popup is shown so its answer is not missed.
			// OnRUSurePopupClosed removes it again.
			EventManagerScript.Instance.StartListening("event__quitAfterClose", OnRUSurePopupClosed);
			RUSureQuitMessageCanvasScript.ShowPopup();
		}
	}

	/// <summary>
	/// The popup's event payload must be a boxed bool. The app quits only on true, and the listener
	/// is removed whatever the answer.
	/// </summary>
	void OnRUSurePopupClosed(object obj) {
		EventManagerScript.Instance.StopListening("event__quitAfterClose", OnRUSurePopupClosed);

		bool res = (bool)obj;
		if (res) {
			Application.Quit ();
		}
	}

	/// <summary>
	/// Runs each time the title screen is shown. It resets the sub-canvases, fits the buttons to
	/// saved progress and registers the listeners that OnPrepareToCloseScreen removes.
	/// </summary>
	public override void OnStartScreen(){
		AnalyticsUtils.Instance.SendScreenEvent (gameObject.name);

		// The argument is ignored, so null just forces the localized labels to refresh.
		OnLanguageUpdated (null);

		mSettingsPanel.SetActive(false);
		mAboutCanvas.SetActive(false);
		mChaptersCanvas.SetActive (false);
		
		// lastScreenPlayed 0 means no saved progress, so only Play is shown. Any other value shows
		// Continue and New Game. This method only hides these buttons and never reactivates them.
		if (GameManager.Instance.playerData.general.lastScreenPlayed == 0) {
			Debug.Log ("Show only play option");
			mContinueButton.SetActive (false);
			mNewGameButton.SetActive (false);
		} else {
			mPlayButton.SetActive (false);
		}

		AudioManager.Instance.PlayBackgroundMusicScreen(-1, 1, true);

		if (AppConfigurationScript.DEV_SETTINGS_VISIBLE && mSettingsPanel.activeSelf)
			PrepareDevSettings();
		
		mSoundOnPressImage.SetActive(GameManager.Instance.playerData.general.mSoundsEnabled);
		mSoundOffPressImage.SetActive(!GameManager.Instance.playerData.general.mSoundsEnabled);

		// Subscribes to the end of the shared movie's sequences, which drives the canvas switching
		// in OnOpeningMovieStop.
		ScreensManager.Instance.mOpeningMovie.on_stop_play += OnOpeningMovieStop;
		
		UpdateGPGButtons ();

		EventManagerScript.Instance.StartListening("event_socialSigninComplete", OnSocialSigninComplete);

		EventManagerScript.Instance.StartListening("event_deepLinkActivated", OnDeepLinkActivated);
		EventManagerScript.Instance.StartListening("event_chapter2Discount", OnChapter2Discount);
		EventManagerScript.Instance.StartListening("event_chapter3Discount", OnChapter3Discount);

		// These flags may already be set before the listeners above existed, so they are checked
		// directly as well. Each one leads to a delayed jump to a chapter screen.
		if (FBUtils.Instance.deepLinkActivated) {
			OnDeepLinkActivated(null);
		}

		if (GameManager.Instance.playerData.payment.markDiscountOnChapter2) {
			OnChapter2Discount(null);
		}
		if (GameManager.Instance.playerData.payment.markDiscountOnChapter3) {
			OnChapter3Discount(null);
		}

		// Kept subscribed so the labels follow language changes.
		EventManagerScript.Instance.StartListening("event_languageUpdated", OnLanguageUpdated);
	}

	/// <summary>
	/// Rewrites the text of each named label with its current localized string.
	/// </summary>
	private void OnLanguageUpdated(object obj) {
		GeneralUtilsScript.ReplaceLocalizedText("PlayButtonText", LangScript.getString("OPEN_SCREEN__PLAY"));
		GeneralUtilsScript.ReplaceLocalizedText("ContinueButtonText", LangScript.getString("OPEN_SCREEN__CONTINUE_GAME"));
		GeneralUtilsScript.ReplaceLocalizedText("NewButtonText", LangScript.getString("OPEN_SCREEN__NEW_GAME"));
		GeneralUtilsScript.ReplaceLocalizedText("AboutBack", LangScript.getString("OPEN_SCREEN__BACK"));
		GeneralUtilsScript.ReplaceLocalizedText("DevelopmentTitle", LangScript.getString("OPEN_SCREEN__DEVELOPER_TITLE"));
		GeneralUtilsScript.ReplaceLocalizedText("MusicTitle", LangScript.getString("OPEN_SCREEN__MUSIC_TITLE"));
		GeneralUtilsScript.ReplaceLocalizedText("ArtTitle", LangScript.getString("OPEN_SCREEN__ART_TITLE"));
		GeneralUtilsScript.ReplaceLocalizedText("PublisherTitle", LangScript.getString("OPEN_SCREEN__PUBLISHER_TITLE"));
		GeneralUtilsScript.ReplaceLocalizedText("PrivacyPolicyButtonText", LangScript.getString("PRIVACY_POLICY__PRIVACY_BUTTON"));
		GeneralUtilsScript.ReplaceLocalizedText("LicenseAgreementButtonText", LangScript.getString("PRIVACY_POLICY__LICENSE_BUTTON"));
	}

	/// <summary>
	/// Shows exactly one of sign-in or achievements depending on authentication. Nothing changes if
	/// the sign-in button was not found in Start.
	/// </summary>
	private void UpdateGPGButtons() {
		if (mGPGSignInButton != null) {
			if (SocialServicesHelper.Instance.IsAuthenticated()) {
				mGPGSignInButton.SetActive(false);
				mGPGAcheivmentsButton.SetActive(true);
			} else {
				mGPGSignInButton.SetActive(true);
				mGPGAcheivmentsButton.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Removes the movie-stop handler and the event listeners added in OnStartScreen, so they don't
	/// fire after this screen is left. It also clears the last payment id before the base close
	/// logic runs.
	/// </summary>
	public override void OnPrepareToCloseScreen(){
		Debug.Log("Preparing to close opening screen");

		MyIAPManager.Instance.mLastPaymentId = null;

		ScreensManager.Instance.mOpeningMovie.on_stop_play -= OnOpeningMovieStop;

		EventManagerScript.Instance.StopListening("event_socialSigninComplete", OnSocialSigninComplete);
		
		EventManagerScript.Instance.StopListening("event_deepLinkActivated", OnDeepLinkActivated);
		EventManagerScript.Instance.StopListening("event_chapter2Discount", OnChapter2Discount);
		EventManagerScript.Instance.StopListening("event_chapter3Discount", OnChapter3Discount);

		base.OnPrepareToCloseScreen();
	}

	/// <summary>
	/// If either later chapter is reachable, Play shows the chapters canvas through the close
	/// sequence instead of starting. Otherwise it starts the same way StartNewGame does, passing -1
	/// to SendScreenFinishedEvent.
	/// </summary>
	public void OnUIPlayPressed(){
		if (mLoadingNewScene == false) {

			if (NeedToShowChaptersScreen()) {
				mCloseScreenReason = CloseScreenReasonEnum.ChaptersScreen;
				ScreensManager.Instance.mOpeningMovie.setSequence ("close", true);
				return;
			}

			mLoadingNewScene = true;

			TurnOffAllMarks();

			// Time spent on this screen in seconds, truncated when cast to long. For example, 12.8
			// is reported as 12.
			float currentTimerValue = Time.time - GameManager.Instance.screenTimeCounter;
			AnalyticsUtils.Instance.SendScreenTiming (gameObject.name, (long)currentTimerValue);

			AnalyticsUtils.Instance.SendButtonClicked (gameObject.name, AnalyticsUtils.BUTTON__PLAY);

			SendScreenFinishedEvent(false, -1, false );

			SendGameFlowEventWithCheck ( AnalyticsUtils.OPENING_SCREEN__NEW_GAME, 0);
		}
	}

	public void OnUIContinuePressed(){
		if (mLoadingNewScene == false) {

			if (NeedToShowChaptersScreen()) {
				mCloseScreenReason = CloseScreenReasonEnum.ChaptersScreen;
				ScreensManager.Instance.mOpeningMovie.setSequence ("close", true);
				return;
			}
			
			mLoadingNewScene = true;


			TurnOffAllMarks();

			float currentTimerValue = Time.time - GameManager.Instance.screenTimeCounter;
			AnalyticsUtils.Instance.SendScreenTiming (gameObject.name, (long)currentTimerValue);

			// For these saved screens the progress flags of earlier screens are written back
			// first. For example, lastScreenPlayed 27 runs RetrieveScreen26Save7State and then
			// sends 27.
			if (GameManager.Instance.playerData.general.lastScreenPlayed == 46) {
				RetrieveScreen46Save7State ();
			} else if (GameManager.Instance.playerData.general.lastScreenPlayed == 45) {
				RetrieveScreen45Save7State ();
			} else if (GameManager.Instance.playerData.general.lastScreenPlayed == 27) {
				RetrieveScreen26Save7State ();
			} else if (GameManager.Instance.playerData.general.lastScreenPlayed == 10) {
				RetrieveScreen9SaveState ();
			}
			SendScreenFinishedEvent(false, GameManager.Instance.playerData.general.lastScreenPlayed, false);
		}

		// This analytics event is outside the loading guard, so it is sent on every press.
		AnalyticsUtils.Instance.SendButtonClicked (gameObject.name, AnalyticsUtils.BUTTON__CONTINUE);
	}

	/// <summary>
	/// Starting over always asks for confirmation first. The actual start happens in
	/// OnNewGameQuestionClosed.
	/// </summary>
	public void OnUINewGamePressed() {
		if (mLoadingNewScene == false) { 
			EventManagerScript.Instance.StartListening("event_newGameQuestion", OnNewGameQuestionClosed);
			mAskNewGameReason = AskNewGameReasonEnum.StartNewGame;
			NewGameQuestionScript.ShowPopup();
		}
	}

	/// <summary>
	/// A chapter button is unlocked if that part is paid for or lastScreenPlayed is exactly 8
	/// (chapter 2) or exactly 44 (chapter 3). For example, with part2Open false and
	/// lastScreenPlayed 9, chapter 2 shows the lock sprite and its Button is disabled.
	/// </summary>
	private void PrepareChaptersScreenContent() {
		if (GameManager.Instance.playerData.payment.part2Open || GameManager.Instance.playerData.general.lastScreenPlayed == 8) {
			GameObject.Find ("Chapter2Button").GetComponent<Image> ().sprite = mChapter2Sprite;
			GameObject.Find ("Chapter2Button").GetComponent<Button> ().enabled = true;
		} else {
			GameObject.Find ("Chapter2Button").GetComponent<Image> ().sprite = Resources.Load<Sprite> ("chapter_lock");
			GameObject.Find ("Chapter2Button").GetComponent<Button> ().enabled = false;
		}

		if (GameManager.Instance.playerData.payment.part3Open || GameManager.Instance.playerData.general.lastScreenPlayed == 44) {
			GameObject.Find("Chapter3Button").GetComponent<Image>().sprite = mChapter3Sprite;
			GameObject.Find ("Chapter3Button").GetComponent<Button> ().enabled = true;
		} else {
			GameObject.Find ("Chapter3Button").GetComponent<Image> ().sprite = Resources.Load<Sprite> ("chapter_lock");
			GameObject.Find ("Chapter3Button").GetComponent<Button> ().enabled = false;
		}

		// Labels become the localized word followed by the chapter number.
		string chapter = LangScript.getString ("OPEN_SCREEN__CHAPTER");

		GeneralUtilsScript.ReplaceLocalizedText ("Chapter1Text", chapter + " 1");
		GeneralUtilsScript.ReplaceLocalizedText ("Chapter2Text", chapter + " 2");
		GeneralUtilsScript.ReplaceLocalizedText ("Chapter3Text", chapter + " 3");
	}

	/// <summary>
	/// True when either later chapter would be unlocked under the same rules as
	/// PrepareChaptersScreenContent.
	/// </summary>
	private bool NeedToShowChaptersScreen() {
		bool res = GameManager.Instance.playerData.payment.part2Open || GameManager.Instance.playerData.general.lastScreenPlayed == 8
				   || GameManager.Instance.playerData.payment.part3Open || GameManager.Instance.playerData.general.lastScreenPlayed == 44;

		return res;
	}

	/// <summary>
	/// If saved progress is 8 or more, the player is asked before restarting. Otherwise play
	/// resumes at the saved screen, with 0 mapped to 1. For example, lastScreenPlayed 5 sends 5.
	/// </summary>
	public void OnUIChapter1Selected() {
		int screen = GameManager.Instance.playerData.general.lastScreenPlayed;
		if (screen >= 8) {
			EventManagerScript.Instance.StartListening("event_newGameQuestion", OnNewGameQuestionClosed);
			mAskNewGameReason = AskNewGameReasonEnum.RestartChapter1;
			NewGameQuestionScript.ShowPopup();
		} else {
			if (screen == 0)
				screen = 1;
			
			mLoadingNewScene = true;
			
			TurnOffAllMarks();
			
			float currentTimerValue = Time.time - GameManager.Instance.screenTimeCounter;
			AnalyticsUtils.Instance.SendScreenTiming (gameObject.name, (long)currentTimerValue);

			// Marks that a game is starting, so a close sequence that finishes later does not
			// switch canvases.
			mCloseScreenReason = CloseScreenReasonEnum.IgnoreBecauseOfGameStart;

			SendScreenFinishedEvent(false, screen, false );
		}
	}

	/// <summary>
	/// Progress of 44 or more asks before restarting. Otherwise the saved screen is raised to at
	/// least 8: 3 becomes 8, while 27 restores the earlier screens' state and sends 27.
	/// </summary>
	public void OnUIChapter2Selected() {
		int screen = GameManager.Instance.playerData.general.lastScreenPlayed;
		if (screen >= 44) {
			EventManagerScript.Instance.StartListening("event_newGameQuestion", OnNewGameQuestionClosed);
			mAskNewGameReason = AskNewGameReasonEnum.RestartChapter2;
			NewGameQuestionScript.ShowPopup();
		} else {
			if (screen < 8)
				screen = 8;
			
			mLoadingNewScene = true;
			
			TurnOffAllMarks();
			
			float currentTimerValue = Time.time - GameManager.Instance.screenTimeCounter;
			AnalyticsUtils.Instance.SendScreenTiming (gameObject.name, (long)currentTimerValue);

			mCloseScreenReason = CloseScreenReasonEnum.IgnoreBecauseOfGameStart;

			if (screen == 27) {
				RetrieveScreen26Save7State ();
			} else if (screen == 10) {
				RetrieveScreen9SaveState ();
			} else if (screen == 39) {
				RetrieveScreen39SaveState ();
			}
			SendScreenFinishedEvent(false, screen, false );
		}
	}

	/// <summary>
	/// No confirmation here. The saved screen is raised to at least 44, and the state for 45 or 46
	/// is restored before sending.
	/// </summary>
	public void OnUIChapter3Selected() {
		int screen = GameManager.Instance.playerData.general.lastScreenPlayed;
		if (screen < 44)
			screen = 44;
		
		mLoadingNewScene = true;
		
		TurnOffAllMarks();
		
		float currentTimerValue = Time.time - GameManager.Instance.screenTimeCounter;
		AnalyticsUtils.Instance.SendScreenTiming (gameObject.name, (long)currentTimerValue);

		mCloseScreenReason = CloseScreenReasonEnum.IgnoreBecauseOfGameStart;
		if (screen == 46) {
			RetrieveScreen46Save7State ();
		} else if (screen == 45) {
			RetrieveScreen45Save7State();
		}
		SendScreenFinishedEvent(false, screen, false );
	}

	/// <summary>
	/// Writes fixed values into the per-screen state objects for screens 40, 41, 44 and 46 and adds
	/// the S46_Bycicle item to the inventory.
	/// </summary>
	private void RetrieveScreen46Save7State() {
		GameManager.Instance.screen41State.baterryIsIn = true;
		GameManager.Instance.screen41State.numbersGameWon = true;
		GameManager.Instance.screen40State.birdGameWon = true;

		GameManager.Instance.screen44State.firstTimeOnScreen = false;
		GameManager.Instance.screen44State.areGuysFighting = true;
		GameManager.Instance.screen44State.coverOnFloor = true;
		GameManager.Instance.screen44State.elephantOnScreen = true;
		GameManager.Instance.screen44State.firstTimeOnScreen = false;
		GameManager.Instance.screen44State.flowerisOut = true;
		GameManager.Instance.screen44State.pipeIsConnected = true;
		GameManager.Instance.screen44State.pipeIsOut = true;
		GameManager.Instance.screen44State.stickOnFloor = false;

		GameManager.Instance.screen46State.tookWheel = true;

		ItemsManager.Instance.AddItem (ItemsManager.GAME_ITEMS.S46_Bycicle);
	}

	/// <summary>
	/// Sets only the two screen-41 flags that RetrieveScreen46Save7State also sets.
	/// </summary>
	private void RetrieveScreen45Save7State() {
		GameManager.Instance.screen41State.baterryIsIn = true;
		GameManager.Instance.screen41State.numbersGameWon = true;
	}

	/// <summary>
	/// Does the same as RetrieveScreen9SaveState and also clears the screen-26 first-time flag.
	/// </summary>
	private void RetrieveScreen26Save7State() {
		GameManager.Instance.screen26State.firstTimeOnScreen = false;
		GameManager.Instance.screen10State.FirstTimeOnScreen = false;
		GameManager.Instance.screen9State.FirstTimeOnScreen = false;
		GameManager.Instance.screen8State.WaterIsOpen = true;
		GameManager.Instance.screen8State.HatchIsOpen = true;
		GameManager.Instance.screen8State.InPipe = true;
		GameManager.Instance.screen8State.FirstTimeOnScreen = false;
		GameManager.Instance.screen7State.IsLeftDoorOpen = true;
		GameManager.Instance.screen7State.FirstTimeOnScreen = false;
		GameManager.Instance.screen7State.AlreadyGotScrewDriver = true;
	}

	private void RetrieveScreen9SaveState() {
		GameManager.Instance.screen10State.FirstTimeOnScreen = false;
		GameManager.Instance.screen9State.FirstTimeOnScreen = false;
		GameManager.Instance.screen8State.WaterIsOpen = true;
		GameManager.Instance.screen8State.HatchIsOpen = true;
		GameManager.Instance.screen8State.InPipe = true;
		GameManager.Instance.screen8State.FirstTimeOnScreen = false;
		GameManager.Instance.screen7State.IsLeftDoorOpen = true;
		GameManager.Instance.screen7State.FirstTimeOnScreen = false;
		GameManager.Instance.screen7State.AlreadyGotScrewDriver = true;
	}

	/// <summary>
	/// Unlike the other Retrieve methods, this copies several screen-35 and screen-36 values from
	/// the saved savingPointInfo, while screen 37 gets fixed values.
	/// </summary>
	private void RetrieveScreen39SaveState() {

		GameManager.Instance.screen35State.cableIsConnected = GameManager.Instance.playerData.savingPointInfo.screen35CableIsConnected;
		GameManager.Instance.screen35State.firstTimeOnScreen = false;
		GameManager.Instance.screen35State.tookCable = GameManager.Instance.playerData.savingPointInfo.screen35TookCable;
		GameManager.Instance.screen35State.wonTVGame = GameManager.Instance.playerData.savingPointInfo.screen35WonMemoryGame;
		
		GameManager.Instance.screen36State.cableIsConnected = GameManager.Instance.playerData.savingPointInfo.screen36CableIsConnected;
		GameManager.Instance.screen36State.firstTimeOnScreen = false;
		GameManager.Instance.screen36State.wonSimonGame = GameManager.Instance.playerData.savingPointInfo.screen36WonSimonGame;

		GameManager.Instance.screen37State.cableIsConnected = true;
		GameManager.Instance.screen37State.firstTimeOnScreen = false;
		GameManager.Instance.screen37State.fishermanInWater = false;
		GameManager.Instance.screen37State.tookMask = true;
		ItemsManager.Instance.AddItem (ItemsManager.GAME_ITEMS.S37_Mask);

		// This check reads the values copied just above, so it has to come after them. The cable
		// item is given back only if it was taken and not yet connected on screen 36.
		if (GameManager.Instance.screen35State.tookCable && (!GameManager.Instance.screen36State.cableIsConnected)) {
			ItemsManager.Instance.AddItem (ItemsManager.GAME_ITEMS.S35_Cable);
		}
	}

	/// <summary>
	/// Result handler for the new-game popup. It removes its own listener, and on false it does
	/// nothing, so the screen and mLoadingNewScene stay as they were.
	/// </summary>
	private void OnNewGameQuestionClosed(object obj){
		EventManagerScript.Instance.StopListening("event_newGameQuestion", OnNewGameQuestionClosed);
		bool res = (bool)obj;
		if (res) {
			mLoadingNewScene = true;
			mCloseScreenReason = CloseScreenReasonEnum.IgnoreBecauseOfGameStart;
			TurnOffAllMarks();
			float currentTimerValue = Time.time - GameManager.Instance.screenTimeCounter;
			AnalyticsUtils.Instance.SendScreenTiming (gameObject.name, (long)currentTimerValue);

			switch (mAskNewGameReason) {
			case AskNewGameReasonEnum.RestartChapter1:
			// Both reasons go through StartNewGame.
			case AskNewGameReasonEnum.StartNewGame:
				StartNewGame ();
				break;
			case AskNewGameReasonEnum.RestartChapter2:
				int screen = GameManager.Instance.playerData.general.lastScreenPlayed;
				// Saved screens of 43 or more, or below 8, become 8. For example, 43 becomes 8 and
				// 20 stays 20. When reached from OnUIChapter2Selected the saved screen is at least
				// 44, so this always resolves to 8.
				if (screen >= 43 || screen < 8)
					screen = 8;

				if (screen == 27) {
					RetrieveScreen26Save7State ();
				} else if (screen == 10) {
					RetrieveScreen9SaveState ();
				} else if (screen == 39) {
					RetrieveScreen39SaveState ();
				}
				SendScreenFinishedEvent(false, screen, false );
				break;
			case AskNewGameReasonEnum.RestartChapter3:
				int screen3 = GameManager.Instance.playerData.general.lastScreenPlayed;
				if (screen3 < 44)
					screen3 = 44;
	
				if (screen3 == 46) {
					RetrieveScreen46Save7State ();
				} else if (screen3 == 45) {
					RetrieveScreen45Save7State ();
				}

				SendScreenFinishedEvent(false, screen3, false );
				break;
			}
		}
	}

	/// <summary>
	/// Shared new-game start. It sets the loading guard, records screen timing, sends -1 to
	/// SendScreenFinishedEvent and logs the New Game click.
	/// </summary>
	private void StartNewGame () {
		mLoadingNewScene = true;

		TurnOffAllMarks();

		float currentTimerValue = Time.time - GameManager.Instance.screenTimeCounter;
		AnalyticsUtils.Instance.SendScreenTiming (gameObject.name, (long)currentTimerValue);
		
		SendScreenFinishedEvent(false, -1, false );

		AnalyticsUtils.Instance.SendButtonClicked (gameObject.name, AnalyticsUtils.BUTTON__NEW_GAME);
	}

	/// <summary>
	/// The "on" button is pressed while sound is enabled, so this turns sound off, saves it
	/// straight away and stops the music.
	/// </summary>
	public void OnUISoundOnPressed()
	{
		mSoundOnPressImage.SetActive(false);
		mSoundOffPressImage.SetActive(true);
		GameManager.Instance.playerData.general.mSoundsEnabled = false;
		GameManager.Instance.SaveData();

		AudioManager.Instance.StopBackgroundMusic();
	}

	/// <summary>
	/// Reverse of OnUISoundOnPressed. It enables sound, saves and restarts the background music
	/// with the same arguments OnStartScreen uses.
	/// </summary>
	public void OnUISoundOffPressed()
	{
		mSoundOnPressImage.SetActive(true);
		mSoundOffPressImage.SetActive(false);
		GameManager.Instance.playerData.general.mSoundsEnabled = true;
		GameManager.Instance.SaveData();

		AudioManager.Instance.PlayBackgroundMusicScreen(-1, 1, true);
	}

	/// <summary>
	/// Plays the close sequence. When it ends, OnOpeningMovieStop shows the about canvas.
	/// </summary>
	public void OnUIAboutPressed(){
		AnalyticsUtils.Instance.SendScreenEvent ("About");
		mCloseScreenReason = CloseScreenReasonEnum.AboutScreen;
		ScreensManager.Instance.mOpeningMovie.setSequence("close", true);
	}
	
	/// <summary>
	/// Also used from Update for Escape on the about or chapters canvas. The close sequence then
	/// brings back the main canvas.
	/// </summary>
	public void OnUIBackPressed(){
		mCloseScreenReason = CloseScreenReasonEnum.MainScreen;
		ScreensManager.Instance.mOpeningMovie.setSequence("close", true);
	}

	/// <summary>
	/// Only the end of "close" triggers a switch, and the end of "open" is ignored. The settings
	/// canvas is shown only with the main canvas, and the chapter buttons are refreshed just before
	/// the chapters canvas opens.
	/// </summary>
	private void OnOpeningMovieStop(IGAFMovieClip movieClip) {
		string sequenceName = movieClip.sequenceIndexToName (movieClip.getCurrentSequenceIndex ());
		if (sequenceName == "close" && (mCloseScreenReason != CloseScreenReasonEnum.IgnoreBecauseOfGameStart)) {
			mAboutCanvas.SetActive (mCloseScreenReason == CloseScreenReasonEnum.AboutScreen);
			mOpeningCanvas.SetActive (mCloseScreenReason == CloseScreenReasonEnum.MainScreen);
			mChaptersCanvas.SetActive (mCloseScreenReason == CloseScreenReasonEnum.ChaptersScreen);
			mSettingsCanvas.SetActive (mCloseScreenReason == CloseScreenReasonEnum.MainScreen);
			if (mCloseScreenReason == CloseScreenReasonEnum.ChaptersScreen) {
				PrepareChaptersScreenContent();
			}
			ScreensManager.Instance.mOpeningMovie.setSequence("open", true);
		}
	}

	/// <summary>
	/// Each tap counts. allowScreenSelection in player data switches on the dev flag for the rest
	/// of the run.
	/// </summary>
	public void OnUIShowSettings(){
		++mDevSettingsCounter;
		if (GameManager.Instance.playerData.general.allowScreenSelection) {
			AppConfigurationScript.DEV_SETTINGS_VISIBLE = true;
		}
		
		if (AppConfigurationScript.DEV_SETTINGS_VISIBLE && (mDevSettingsCounter > 4)) {
			mSettingsPanel.SetActive(true);

			Toggle toggleScript = GameObject.Find("GameUIToggle").GetComponent<Toggle>();
			toggleScript.isOn = AppConfigurationScript.SHOW_UI_MARKS;

			// The buy buttons may not exist, hence the null checks. They are hidden for parts
			// already owned.
			GameObject iapScreens = GameObject.Find("BuyPart2");
			if (iapScreens != null)
				iapScreens.SetActive(!GameManager.Instance.playerData.payment.part2Open);

			iapScreens = GameObject.Find("BuyPart3");
			if (iapScreens != null)
				iapScreens.SetActive(!GameManager.Instance.playerData.payment.part3Open);

			// Wires SettingsButton1 to SettingsButton15 to jump straight to a fixed screen index.
			// Some first restore earlier screens' state with the matching Retrieve method.
			PrepareDevSettings();
		}
	}

	public void OnUILicenseAgreementButtonPressed(){
		AnalyticsUtils.Instance.SendButtonClicked (gameObject.name, AnalyticsUtils.BUTTON__LICENSE_AGREEMENT);
		Application.OpenURL(AppConfigurationScript.LICENCE_AGREEMENT_URL);
	}
	
	public void OnUIPrivayPolicyButtonPressed(){
		AnalyticsUtils.Instance.SendButtonClicked (gameObject.name, AnalyticsUtils.BUTTON__PRIVACY_POLICY);
		Application.OpenURL(AppConfigurationScript.PRIVACY_POLICY_UTL);
	}

	/// <summary>
	/// Copies the toggle's current state into the global SHOW_UI_MARKS flag.
	/// </summary>
	public void OnUIGameUIToogle() {
		Toggle toggleScript = GameObject.Find("GameUIToggle").GetComponent<Toggle>();
		AppConfigurationScript.SHOW_UI_MARKS = toggleScript.isOn;
	}

	private void PrepareDevSettings() {
		GameObject.Find ("SettingsButton1").GetComponent<Button> ().onClick.AddListener (() => {
			PrepareDevScreenHelper(2);
		});

		GameObject.Find ("SettingsButton2").GetComponent<Button> ().onClick.AddListener (() => {
			PrepareDevScreenHelper(3);
		});
		
		GameObject.Find ("SettingsButton3").GetComponent<Button> ().onClick.AddListener (() => {
			PrepareDevScreenHelper(4);
		});
		
		GameObject.Find ("SettingsButton4").GetComponent<Button> ().onClick.AddListener (() => {
			PrepareDevScreenHelper(5);
		});
		
		GameObject.Find ("SettingsButton5").GetComponent<Button> ().onClick.AddListener (() => {
			PrepareDevScreenHelper(6);
		});
		
		GameObject.Find ("SettingsButton6").GetComponent<Button> ().onClick.AddListener (() => {
			PrepareDevScreenHelper(8);
		});		

		GameObject.Find ("SettingsButton7").GetComponent<Button> ().onClick.AddListener (() => {
			RetrieveScreen9SaveState ();
			PrepareDevScreenHelper(10);
		});

		GameObject.Find ("SettingsButton8").GetComponent<Button> ().onClick.AddListener (() => {
			RetrieveScreen26Save7State ();
			PrepareDevScreenHelper(27);
		});

		GameObject.Find ("SettingsButton9").GetComponent<Button> ().onClick.AddListener (() => {
			PrepareDevScreenHelper(28);
		});

		GameObject.Find ("SettingsButton10").GetComponent<Button> ().onClick.AddListener (() => {
			PrepareDevScreenHelper(34);
		});

		GameObject.Find ("SettingsButton11").GetComponent<Button> ().onClick.AddListener (() => {
			PrepareDevScreenHelper(36);
		});

		GameObject.Find ("SettingsButton12").GetComponent<Button> ().onClick.AddListener (() => {
			RetrieveScreen39SaveState ();
			PrepareDevScreenHelper(39);
		});

		GameObject.Find ("SettingsButton13").GetComponent<Button> ().onClick.AddListener (() => {
			PrepareDevScreenHelper(44);
		});

		GameObject.Find ("SettingsButton14").GetComponent<Button> ().onClick.AddListener (() => {
			RetrieveScreen45Save7State ();
			PrepareDevScreenHelper(45);
		});

		GameObject.Find ("SettingsButton15").GetComponent<Button> ().onClick.AddListener (() => {
			RetrieveScreen46Save7State ();
			PrepareDevScreenHelper(46);
		});
	}

	/// <summary>
	/// A dev jump is taken only if no transition has started yet. It hides the panel first.
	/// </summary>
	private void PrepareDevScreenHelper(int screenIndex) {
		if (mLoadingNewScene == false) {
			mLoadingNewScene = true;
			mSettingsPanel.SetActive(false);
			SendScreenFinishedEvent(false, screenIndex, false );
		}
	}

	/// <summary>
	/// Marks the part as owned and saves the player data straight away.
	/// </summary>
	public void OnBuyPart2() {
		GameManager.Instance.playerData.payment.part2Open = true;
		GameManager.Instance.SaveData();
	}

	public void OnBuyPart3() {
		GameManager.Instance.playerData.payment.part3Open = true;
		GameManager.Instance.SaveData();
	}

	public void OnMainLikeUsButtonPressed() {
		Application.OpenURL(AppConfigurationScript.FACEBOOK_LIKE_URL);
		AnalyticsUtils.Instance.SendButtonClicked (gameObject.name, AnalyticsUtils.BUTTON__LIKE_US_FB);
	}


	public void OnMainGPGSignInButtonPressed() {
		SocialServicesHelper.Instance.SignIn(false);
		AnalyticsUtils.Instance.SendButtonClicked (gameObject.name, AnalyticsUtils.BUTTON__GOOGLE_PLAY_GAMES);
	}

	void OnSocialSigninComplete(object obj) {
		UpdateGPGButtons ();
	}

	/// <summary>
	/// Waits two seconds, then clears the deep-link flag so OnStartScreen won't fire it again, and
	/// sends screen 8.
	/// </summary>
	void OnDeepLinkActivated(object obj) {
		StartCoroutine (OnDeepLinkActivatedDelayed ());
	}

	IEnumerator OnDeepLinkActivatedDelayed() {
		yield return new WaitForSeconds (2);
		FBUtils.Instance.deepLinkActivated = false;
		SendScreenFinishedEvent (false, 8, false);
	}

	void OnChapter2Discount(object obj) {
		StartCoroutine (OnChapter2DiscountDelayed ());
	}

	void OnChapter3Discount(object obj) {
		StartCoroutine (OnChapter3DiscountDelayed ());
	}

	/// <summary>
	/// After two seconds the chapter-2 discount mark is set and screen 8 is sent. The chapter-3
	/// version below does the same with screen 44.
	/// </summary>
	IEnumerator OnChapter2DiscountDelayed() {
		yield return new WaitForSeconds (2);
		GameManager.Instance.playerData.payment.markDiscountOnChapter2 = true;
		SendScreenFinishedEvent (false, 8, false);
	}

	IEnumerator OnChapter3DiscountDelayed() {
		yield return new WaitForSeconds (2);
		GameManager.Instance.playerData.payment.markDiscountOnChapter3 = true;
		SendScreenFinishedEvent (false, 44, false);
	}

	public void OnMainGPGAcheivementsButtonPressed() {
		SocialServicesHelper.Instance.ShowAchievements ();
	}

	/// <summary>
	/// On resume the sign-in state may have changed, so the button pair is refreshed.
	/// </summary>
	void OnApplicationPause(bool isPaused) {
		if (!isPaused) {
			UpdateGPGButtons ();
		}
	}

	public void OnUIAnazonStorePressed() {
		Application.OpenURL(AppConfigurationScript.AMAZON_STORE_URL);
		AnalyticsUtils.Instance.SendButtonClicked (gameObject.name, AnalyticsUtils.BUTTON__AMAZON_STORE);
	}

	/// <summary>
	/// Which start or restart the new-game popup was opened for.
	/// </summary>
	enum AskNewGameReasonEnum {
		StartNewGame,
		RestartChapter1,
		RestartChapter2,
		RestartChapter3
	}

	/// <summary>
	/// Which canvas to show after the close sequence, or IgnoreBecauseOfGameStart to show none.
	/// </summary>
	enum CloseScreenReasonEnum {
		AboutScreen,
		ChaptersScreen,
		MainScreen,
		IgnoreBecauseOfGameStart
	}
}
