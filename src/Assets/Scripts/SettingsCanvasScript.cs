/*
 * Slides a settings panel that hangs on a rope up and down between a closed height
 * (MAX_SETTINGS_Y) and an open one (MIN_SETTINGS_Y). A backdrop darkens as the panel comes down.
 * Taps, drags, Escape, an upward swipe and the About and More Games buttons only fill the shared
 * animation fields. Update then plays the move and, when the time left reaches zero, sets
 * SettingsAreOpen from the final position and runs any deferred action. Opening snapshots the
 * language, and closing saves and broadcasts it if it changed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class SettingsCanvasScript : MonoBehaviour
{
	/// <summary>
	/// This has no initializer, so it is 0: the height of the fully lowered, open panel. Open-ratio
	/// and snap calculations measure from here.
	/// </summary>
	private static float MIN_SETTINGS_Y;
	/// <summary>
	/// This is the closed, raised panel height. It is also the top of the drag clamp and where the
	/// first-run drop ends.
	/// </summary>
	private static float MAX_SETTINGS_Y = 710f;
	/// <summary>
	/// Start parks the panel here, above MAX_SETTINGS_Y, before the first-run drop.
	/// </summary>
	private static float OFF_STAGE_POSITION = 840f;
	/// <summary>
	/// This is the snap threshold when a drag ends: below 500 the panel finishes opening, and at or
	/// above it the panel returns to closed.
	/// </summary>
	private static float SETTING_OPEN_VALUE = 500f;
	/// <summary>
	/// Speed in anchored units per second, so a move takes distance / 1100 seconds; e.g. a full
	/// 710-unit move takes about 0.65 s.
	/// </summary>
	private static float SETTINGS_CLOSE_SPEED = 1100f;

	private RectTransform mRopeImageRT;
	private RectTransform mSettingsImageRT;
	private Image mSettingsBKPanel;
	private Button mPurchaseRestoreButton;
	private GameObject mSettingsButtons;
	private GameObject mMoreGames;
	/// <summary>
	/// Drags are applied as offsets from this resting height, not from the panel's current
	/// position.
	/// </summary>
	private float mOriginalYSettingsPosition;
	private float mMouseDragStartYPosition;
	/// <summary>
	/// Seconds left in the current move. While it is nonzero, the drag handlers ignore input.
	/// </summary>
	private float mSettingsAnimationCurrentMoveTime;
	private float mSettingsAnimationTotalMoveTime;
	private float mSettingsAnimationFinalPosition;
	private float mSettingsAnimationStartPosition;
	private float mSettingsAnimationMoveRange;
	/// <summary>
	/// The language captured when the panel finished opening. On close it is compared with
	/// mSelectedLanguage to decide whether to save and broadcast.
	/// </summary>
	private string mSelectedLanguageOnSettigsOpen;
	private string mSelectedLanguage;
	private bool mSettingsAreOpen;
	private Vector2 mFirstPressPos;
	private bool mShowAboutScreenAfterClose;
	private bool mShowMoreGamesAfterClose;
	private float mFirstTimeShowTime;
	private Image mLanguageIconImage;
	private Image[] mMusicBarImages;
	private Image[] mSoundBarImages;
	/// <summary>
	/// True from a press on a volume bar until release, so entering another bar keeps adjusting the
	/// level.
	/// </summary>
	private bool mMusicPointerDown;
	private bool mSoundPointerDown;

	/// <summary>
	/// This is assigned only when a move ends in Update, so it stays false during drags and
	/// animations. False saves a changed language to PlayerPrefs and fires event_languageUpdated.
	/// True re-reads the current language into both fields.
	/// </summary>
	public bool SettingsAreOpen{
		get{ return mSettingsAreOpen; }
		set{
			mSettingsAreOpen = value;
			if(!mSettingsAreOpen)
			{
				if(mSelectedLanguage != mSelectedLanguageOnSettigsOpen)
				{
					Debug.Log("The language has been changed");
					PlayerPrefs.SetString("selectedLanguage", mSelectedLanguage);
					PlayerPrefs.Save ();
					Singleton<EventManagerScript>.Instance.TriggerEvent("event_languageUpdated", mSelectedLanguage);
				}
			}else{
				mSelectedLanguage = mSelectedLanguageOnSettigsOpen = LangScript.getLanguage ();
			}
		}
	}

	/// <summary>
	/// Destroys several buttons and sliders found by name and caches the panel, rope and backdrop.
	/// If there is no player data, or the rope was never used, it parks the panel off stage and
	/// arms the drop 1.5 s later.
	/// </summary>
	void Start ()
	{
		Destroy(GameObject.Find("GetMoreGamesButton"));
		mLanguageIconImage = GameObject.Find("LanguageIconImage").GetComponent<Image>();
		Destroy(GameObject.Find("RestorePurchaseButton"));
		Destroy(GameObject.Find("Game6Button"));
		Destroy(GameObject.Find("MusicVolumeSlider"));
		Destroy(GameObject.Find("SoundsVolumeSlider"));

		mMoreGames = GameObject.Find("MoreGamesContainer");
		mSettingsButtons = GameObject.Find("SettingButtonsContainer");
		mMoreGames.SetActive(false);

		mSettingsImageRT = GameObject.Find("SettingsImage").transform as RectTransform;
		mRopeImageRT = GameObject.Find("RopeImage").transform as RectTransform;
		mOriginalYSettingsPosition = mSettingsImageRT.anchoredPosition.y;
		mSettingsBKPanel = GameObject.Find("SettingsBKPanel").GetComponent<Image>();

		if(Singleton<GameManager>.Instance.playerData != null)
		{
			if(!Singleton<GameManager>.Instance.playerData.general.usedSettingsRope)
			{
				mSettingsImageRT.anchoredPosition = new Vector2(mSettingsImageRT.anchoredPosition.x, OFF_STAGE_POSITION);
				Invoke("ShowEffectFirstTimeDelayed", 1.5f);
			}
		}else{
			mSettingsImageRT.anchoredPosition = new Vector2(mSettingsImageRT.anchoredPosition.x, OFF_STAGE_POSITION);
			Invoke("ShowEffectFirstTimeDelayed", 1.5f);
		}

		Singleton<EventManagerScript>.Instance.StartListening("event_socialSigninComplete", OnSocialSigninComplete);
	}

	/// <summary>
	/// Arming the countdown is all that is needed, because Update animates the drop while
	/// mFirstTimeShowTime is positive.
	/// </summary>
	void ShowEffectFirstTimeDelayed()
	{
		mFirstTimeShowTime = AppConfigurationScript.SETTINGS_FIRST_TIME_SHOW_TIME;
	}

	/// <summary>
	/// Refreshes every label in the current language, and the flag picks the sign-out or sign-in
	/// caption. The language name and the icon (Resources path LanguageIcons/languageIcon plus the
	/// index) come from the current language index.
	/// </summary>
	public void UpdateTexts(bool googleSocialSignedin)
	{
		GeneralUtilsScript.ReplaceLocalizedText ("SettingsContactUsText", LangScript.getString ("SETTINGS__CONTACT_US"));
		GeneralUtilsScript.ReplaceLocalizedText ("SettingsRestorePText", LangScript.getString ("SETTINGS__RESTORE_PURCHASE"));
		GeneralUtilsScript.ReplaceLocalizedText ("SettingsLikeUsFBText", LangScript.getString ("SETTINGS__LIKE_US_FB"));
		GeneralUtilsScript.ReplaceLocalizedText ("SettingsGetMoreGamesText", LangScript.getString ("SETTINGS__MORE_GAMES"));
		GeneralUtilsScript.ReplaceLocalizedText ("SettingsAboutText", LangScript.getString ("SETTINGS__ABOUT"));
		GeneralUtilsScript.ReplaceLocalizedText ("SettingsAppInviteText", LangScript.getString ("SETTINGS__FB_APP_INVITE"));

		if(googleSocialSignedin)
		{
			GeneralUtilsScript.ReplaceLocalizedText ("SettingsGPGText", LangScript.getString ("SETTINGS__GOGGLE_PLAY_GAMES_SIGN_OUT"));
		}else{
			GeneralUtilsScript.ReplaceLocalizedText ("SettingsGPGText", LangScript.getString ("SETTINGS__GOGGLE_PLAY_GAMES_SIGN_IN"));
		}

		int index =LangScript.getCurrentLanguageIndex();
		GeneralUtilsScript.ReplaceLocalizedText ("LanguageChangeText", LangScript.LanguagesRealNames[index]);
		mLanguageIconImage.sprite = Resources.Load<Sprite>("LanguageIcons/languageIcon" + index);
	}

	void Update ()
	{
		// This is the first-run drop. Progress runs from 1 to 0, and newY = 840 - 130 * (1 -
		// eased), which moves from 840 at eased 1 to 710 at eased 0.
		if(mFirstTimeShowTime > 0f)
		{
			mFirstTimeShowTime -= Time.deltaTime;
			// Clamping lets the last frame land exactly at 710 and stops this block from running
			// again.
			if(mFirstTimeShowTime < 0f)
			{
				mFirstTimeShowTime = 0f;
			}
			float progress = mFirstTimeShowTime / AppConfigurationScript.SETTINGS_FIRST_TIME_SHOW_TIME;
			float eased = (float)Easing.BounceEaseIn(progress, 0, 1, 1);
			float newY = OFF_STAGE_POSITION - (OFF_STAGE_POSITION - MAX_SETTINGS_Y) * (1f - eased);
			mSettingsImageRT.anchoredPosition = new Vector2(mSettingsImageRT.anchoredPosition.x, newY);
		}

		if(Input.GetKeyDown(KeyCode.Escape) && SettingsAreOpen)
		{
			OnSettingsClosePressed();
		}

		if(mSettingsAnimationCurrentMoveTime > 0f)
		{
			mSettingsAnimationCurrentMoveTime -= Time.deltaTime;
			// On the finishing frame, the open or closed state is settled first. The position code
			// below still runs with progress 0, so the panel lands exactly on its final height.
			if(mSettingsAnimationCurrentMoveTime <= 0f)
			{
				mSettingsAnimationCurrentMoveTime = 0f;
				// The panel counts as open exactly when the move ended at MIN_SETTINGS_Y.
				SettingsAreOpen = mSettingsAnimationFinalPosition == MIN_SETTINGS_Y;
				Debug.Log("mSettingsAreOpen: " + SettingsAreOpen);
				if(!SettingsAreOpen)
				{
					// When closed, touches pass through the backdrop again. Any action deferred by
					// OnAboutUs or OnGetMoreGames then runs.
					mSettingsBKPanel.raycastTarget = false;
					if(mShowAboutScreenAfterClose)
					{
						mShowAboutScreenAfterClose = false;
						GameObject.Find("OpeningScreen").GetComponent<OpeningScreenManager>().OnUIAboutPressed();
					}else if(mShowMoreGamesAfterClose)
					{
						mShowMoreGamesAfterClose = false;
						// Swaps to the more-games container and slides the panel straight back
						// down to show it.
						mMoreGames.SetActive(true);
						mSettingsButtons.SetActive(false);
						OnSettingsOpen();
					}else{
						// A plain close resets to the normal buttons, so the next open is not left
						// on the more-games view.
						mMoreGames.SetActive(false);
						mSettingsButtons.SetActive(true);
					}
				}
			}
			// newY = start - range * (1 - eased) gives the start height at eased 1 and the final
			// height (start - range) at eased 0.
			float progress = mSettingsAnimationCurrentMoveTime / mSettingsAnimationTotalMoveTime;
			float eased = (float)Easing.ExpoEaseIn(progress, 0, 1, 1);
			float newY = mSettingsAnimationStartPosition - mSettingsAnimationMoveRange * (1f - eased);
			mSettingsImageRT.anchoredPosition = new Vector2(mSettingsImageRT.anchoredPosition.x, newY);
			// The backdrop alpha is 0.75 times openRatio, which is 0 at a height of 710 and 1 at
			// 0. E.g. y = 355 gives a ratio of 0.5 and an alpha of 0.375.
			float openRatio = 1f - (mSettingsImageRT.anchoredPosition.y - MIN_SETTINGS_Y) / (MAX_SETTINGS_Y - MIN_SETTINGS_Y);
			mSettingsBKPanel.color = new Color(0f, 0f, 0f, openRatio * 0.75f);
		}

		// An upward swipe closes the panel. The normalized press-to-release vector needs y > 0
		// (upward) and |x| < 0.5, which keeps it within 30 degrees of vertical. A (30, 100) drag
		// becomes about (0.29, 0.96) and closes; a tap normalizes to zero and is ignored.
		if(SettingsAreOpen)
		{
			if(Input.GetMouseButtonDown(0))
			{
				mFirstPressPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			}else if(Input.GetMouseButtonUp(0))
			{
				Vector2 secondPressPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
				Vector2 swipe = new Vector2(secondPressPos.x - mFirstPressPos.x, secondPressPos.y - mFirstPressPos.y);
				swipe.Normalize();
				if(swipe.y > 0f && swipe.x > -0.5f && swipe.x < 0.5f)
				{
					OnSettingsClosePressed();
				}
			}
		}
	}

	public void OnContactUsButtonPressed()
	{
		SendEmailToContactUs();
		Singleton<AnalyticsUtils>.Instance.SendButtonClicked(gameObject.name, AnalyticsUtils.BUTTON__CONTACT_US);
	}

	/// <summary>
	/// Subscribes before starting the restore so the result is caught. The handler unsubscribes,
	/// making this one-shot per press.
	/// </summary>
	public void OnRestorePurchase()
	{
		Singleton<EventManagerScript>.Instance.StartListening("event__purchaseRestoreResut", OnPurchaseRestoreResult);
		Singleton<MyIAPManager>.Instance.RestoreTransactions();
		Singleton<AnalyticsUtils>.Instance.SendButtonClicked(gameObject.name, AnalyticsUtils.BUTTON__RESTORE_PURCHASE);
	}

	void OnPurchaseRestoreResult(object obj)
	{
		Singleton<EventManagerScript>.Instance.StopListening("event__purchaseRestoreResut", OnPurchaseRestoreResult);
		// The payload must be a bool, or the cast throws.
		bool restored = (bool)obj;
		if(restored)
		{
			mPurchaseRestoreButton.enabled = false;
			PopupMessageCanvasScript.ShowPopup(LangScript.getString("SETTINGS__PURCHASE_RESTORED"));
		}else{
			PopupMessageCanvasScript.ShowPopup(LangScript.getString("SETTINGS__ERROR_PURCHASE_RESTORE"));
		}
	}

	public void OnLIkeUsOnFBButton()
	{
		Application.OpenURL(AppConfigurationScript.FACEBOOK_LIKE_URL);
		Singleton<AnalyticsUtils>.Instance.SendButtonClicked(gameObject.name, AnalyticsUtils.BUTTON__LIKE_US_FB);
	}

	/// <summary>
	/// Toggles the sign-in state. The caption changes only when event_socialSigninComplete reaches
	/// OnSocialSigninComplete.
	/// </summary>
	public void OnGooglePlayGames()
	{
		if(Singleton<SocialServicesHelper>.Instance.IsAuthenticated())
		{
			Singleton<SocialServicesHelper>.Instance.SignOut();
		}else{
			Singleton<SocialServicesHelper>.Instance.SignIn(false);
		}
		Singleton<AnalyticsUtils>.Instance.SendButtonClicked(gameObject.name, AnalyticsUtils.BUTTON__GOOGLE_PLAY_GAMES);
	}

	void OnSocialSigninComplete(object obj)
	{
		bool signedIn = (bool)obj;
		Debug.Log("OnSocialSigninComplete: " + signedIn);
		UpdateTexts(signedIn);
	}

	/// <summary>
	/// The close is skipped unless the panel is open. The flag is consumed when the next close
	/// finishes.
	/// </summary>
	public void OnGetMoreGames()
	{
		mShowMoreGamesAfterClose = true;
		OnSettingsClosePressed();
		Singleton<AnalyticsUtils>.Instance.SendButtonClicked(gameObject.name, AnalyticsUtils.BUTTON__GET_MORE_GAMES);
	}

	/// <summary>
	/// Works like OnGetMoreGames, but opens the About screen on the OpeningScreen object after
	/// closing.
	/// </summary>
	public void OnAboutUs()
	{
		mShowAboutScreenAfterClose = true;
		OnSettingsClosePressed();
		Singleton<AnalyticsUtils>.Instance.SendButtonClicked(gameObject.name, AnalyticsUtils.BUTTON__ABOUT_US);
	}

	/// <summary>
	/// The invite runs only once the Facebook SDK reports it is initialized.
	/// </summary>
	public void OnAppInvite()
	{
		if(Facebook.Unity.FB.IsInitialized)
		{
			Singleton<FBUtils>.Instance.InviteFriends();
			Singleton<AnalyticsUtils>.Instance.SendButtonClicked(gameObject.name, AnalyticsUtils.BUTTON__INVITE_FRIENDS);
		}else{
			PopupMessageCanvasScript.ShowPopup(LangScript.getString("SETTINGS__FB_IS_NOT_INITIALIZED"));
		}
	}

	void SendEmailToContactUs()
	{
		string email = AppConfigurationScript.CONTACT_US_EMAIL;
		string subject = MyEscapeURL("TheOfficeQuest game contact us");
		// The body carries the app version, the device identifier and the Firebase id.
		string body = MyEscapeURL("Game ver: " + Application.version + ", User: " + SystemInfo.deviceUniqueIdentifier + System.Environment.NewLine + ", FiBID: " + Singleton<FirebaseUtils>.Instance.GetFBId());
		Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
	}

	string MyEscapeURL(string url)
	{
		return WWW.EscapeURL(url).Replace("+", "%20");
	}

	/// <summary>
	/// A rope tap refreshes the labels and plays the full open. It does nothing if the panel is
	/// already open.
	/// </summary>
	public void OnRopeClick()
	{
		UpdateTexts(Singleton<SocialServicesHelper>.Instance.IsAuthenticated());
		OnSettingsOpen();
	}

	/// <summary>
	/// This is ignored while a move plays. It makes the backdrop block touches, then marks the rope
	/// as used and saves, which stops the first-run drop on later starts.
	/// </summary>
	public void OnRopeDragStart()
	{
		if(mSettingsAnimationCurrentMoveTime == 0f)
		{
			mMouseDragStartYPosition = Input.mousePosition.y;
			mSettingsBKPanel.raycastTarget = true;
			UpdateTexts(Singleton<SocialServicesHelper>.Instance.IsAuthenticated());
			if(Singleton<GameManager>.Instance.playerData != null && !Singleton<GameManager>.Instance.playerData.general.usedSettingsRope)
			{
				Singleton<GameManager>.Instance.playerData.general.usedSettingsRope = true;
				Singleton<GameManager>.Instance.SaveData();
			}
		}
	}

	public void OnRopeDrag()
	{
		if(mSettingsAnimationCurrentMoveTime == 0f)
		{
			float dragDelta = Input.mousePosition.y - mMouseDragStartYPosition;
			// Adds the pointer's vertical travel to the resting height, then clamps to [0, 710].
			// E.g. resting at 710, a 300-unit downward drag gives 410.
			float newY = mOriginalYSettingsPosition + dragDelta;
			if(newY < MIN_SETTINGS_Y)
			{
				newY = MIN_SETTINGS_Y;
			}else if(newY > MAX_SETTINGS_Y)
			{
				newY = MAX_SETTINGS_Y;
			}
			mSettingsImageRT.anchoredPosition = new Vector2(mSettingsImageRT.anchoredPosition.x, newY);
			float openRatio = 1f - (mSettingsImageRT.anchoredPosition.y - MIN_SETTINGS_Y) / (MAX_SETTINGS_Y - MIN_SETTINGS_Y);
			mSettingsBKPanel.color = new Color(0f, 0f, 0f, openRatio * 0.75f);
		}
	}

	/// <summary>
	/// Snaps around the 500 threshold. Released at 410, the panel opens to 0 in 410 / 1100 ≈ 0.37
	/// s; released at 600, it returns to 710 in 0.1 s.
	/// </summary>
	public void OnRopeDragEnd()
	{
		mSettingsAnimationStartPosition = mSettingsImageRT.anchoredPosition.y;
		if(mSettingsImageRT.anchoredPosition.y < SETTING_OPEN_VALUE)
		{
			mSettingsAnimationTotalMoveTime = (mSettingsImageRT.anchoredPosition.y - MIN_SETTINGS_Y) / SETTINGS_CLOSE_SPEED;
			mSettingsAnimationFinalPosition = MIN_SETTINGS_Y;
		}else{
			mSettingsAnimationTotalMoveTime = (MAX_SETTINGS_Y - mSettingsImageRT.anchoredPosition.y) / SETTINGS_CLOSE_SPEED;
			mSettingsAnimationFinalPosition = MAX_SETTINGS_Y;
		}
		mSettingsAnimationMoveRange = mSettingsAnimationStartPosition - mSettingsAnimationFinalPosition;
		mSettingsAnimationCurrentMoveTime = mSettingsAnimationTotalMoveTime;
		// A release already at the target gives zero time. A tiny time keeps Update's block
		// running one frame, so SettingsAreOpen and the after-close actions still run without
		// dividing by zero.
		if(mSettingsAnimationCurrentMoveTime == 0f)
		{
			mSettingsAnimationTotalMoveTime = mSettingsAnimationCurrentMoveTime = 1e-05f;
		}
	}

	public void OnSettingsClosePressed()
	{
		if(SettingsAreOpen)
		{
			mSettingsAnimationStartPosition = mSettingsImageRT.anchoredPosition.y;
			// The duration is the remaining distance to 710 at 1100 units per second.
			mSettingsAnimationTotalMoveTime = (MAX_SETTINGS_Y - mSettingsImageRT.anchoredPosition.y) / SETTINGS_CLOSE_SPEED;
			mSettingsAnimationFinalPosition = MAX_SETTINGS_Y;
			mSettingsAnimationMoveRange = mSettingsAnimationStartPosition - mSettingsAnimationFinalPosition;
			mSettingsAnimationCurrentMoveTime = mSettingsAnimationTotalMoveTime;
		}
	}

	/// <summary>
	/// Mirrors the close but targets MIN_SETTINGS_Y. Update also calls it to bring the panel back
	/// down on the more-games view.
	/// </summary>
	void OnSettingsOpen()
	{
		if(!SettingsAreOpen)
		{
			mSettingsAnimationStartPosition = mSettingsImageRT.anchoredPosition.y;
			mSettingsAnimationTotalMoveTime = (mSettingsImageRT.anchoredPosition.y - MIN_SETTINGS_Y) / SETTINGS_CLOSE_SPEED;
			mSettingsAnimationFinalPosition = MIN_SETTINGS_Y;
			mSettingsAnimationMoveRange = mSettingsAnimationStartPosition - mSettingsAnimationFinalPosition;
			mSettingsAnimationCurrentMoveTime = mSettingsAnimationTotalMoveTime;
		}
	}

	public void OnUIMoreGames1Pressed()
	{
		OnMoreGamesHelper(0);
	}

	public void OnUIMoreGames2Pressed()
	{
		OnMoreGamesHelper(1);
	}

	public void OnUIMoreGames3Pressed()
	{
		OnMoreGamesHelper(2);
	}

	public void OnUIMoreGames4Pressed()
	{
		OnMoreGamesHelper(3);
	}

	public void OnUIMoreGames5Pressed()
	{
		OnMoreGamesHelper(4);
	}

	public void OnUIMoreGames6Pressed()
	{
		OnMoreGamesHelper(5);
	}

	void OnMoreGamesHelper(int gameIndex)
	{
		// gameIndex is 0-based for MORE_GAMES_LINKS, but the analytics label is 1-based, so index
		// 2 reports 3.
		Singleton<AnalyticsUtils>.Instance.SendButtonClicked(gameObject.name, AnalyticsUtils.BUTTON__MORE_GAMES + (gameIndex + 1).ToString());
		Application.OpenURL(Constants.MORE_GAMES_LINKS[gameIndex]);
	}

	/// <summary>
	/// Steps to the next language and wraps after the last one. The labels update at once, but the
	/// choice is saved and broadcast only on close, through SettingsAreOpen.
	/// </summary>
	public void OnUILanguageChangePressed()
	{
		int index = LangScript.getCurrentLanguageIndex();
		index++;
		if(index == LangScript.LanguagesReferenceNames.Length)
		{
			index = 0;
		}
		mSelectedLanguage = LangScript.LanguagesReferenceNames[index];
		LangScript.setLanguage(mSelectedLanguage);
		UpdateTexts(Singleton<SocialServicesHelper>.Instance.IsAuthenticated());
		GeneralUtilsScript.ReplaceLocalizedText("LanguageChangeText", LangScript.LanguagesRealNames[index]);
	}

	/// <summary>
	/// Finds the pressed bar's position in mMusicBarImages, applies that level and marks the
	/// pointer as held.
	/// </summary>
	void OnMusicSliderDown(BaseEventData data)
	{
		PointerEventData pointerData = data as PointerEventData;
		Image barImage = pointerData.pointerEnter.GetComponent<Image>();
		int index = 0;
		for(; index < mMusicBarImages.Length; index++)
		{
			if(barImage == mMusicBarImages[index])
			{
				break;
			}
		}
		SetMusicBar(index);
		mMusicPointerDown = true;
	}

	void OnMusicSliderUp(BaseEventData data)
	{
		mMusicPointerDown = false;
		// Release saves the chosen volume with the player data.
		Singleton<GameManager>.Instance.SaveData();
	}

	/// <summary>
	/// Dragging across bars while held applies the level of each bar entered.
	/// </summary>
	void OnMusicSliderEnter(BaseEventData data)
	{
		if(mMusicPointerDown)
		{
			OnMusicSliderDown(data);
		}
	}

	/// <summary>
	/// Bars 1 through index turn solid black and the rest half-transparent; bar 0 is never
	/// recolored. The level is stored as index / 10, so bar 7 gives 0.7.
	/// </summary>
	void SetMusicBar(int index)
	{
		for(int i = 1; i <= index; i++)
		{
			mMusicBarImages[i].color = Color.black;
		}
		for(int i = index + 1; i < mMusicBarImages.Length; i++)
		{
			mMusicBarImages[i].color = new Color(0f, 0f, 0f, 0.5f);
		}
		Singleton<GameManager>.Instance.playerData.general.musicVolume = index / 10f;
		Singleton<AudioManager>.Instance.BackgroundMusicVolumeChange(index / 10f / Singleton<GameManager>.Instance.playerData.general.musicVolume, 0f);
	}

	void OnSoundSliderDown(BaseEventData data)
	{
		PointerEventData pointerData = data as PointerEventData;
		Image barImage = pointerData.pointerEnter.GetComponent<Image>();
		int index = 0;
		for(; index < mSoundBarImages.Length; index++)
		{
			if(barImage == mSoundBarImages[index])
			{
				break;
			}
		}
		SetSoundBar(index);
		mSoundPointerDown = true;
	}

	void OnSoundSliderUp(BaseEventData data)
	{
		mSoundPointerDown = false;
		Singleton<GameManager>.Instance.SaveData();
	}

	void OnSoundSliderEnter(BaseEventData data)
	{
		if(mSoundPointerDown)
		{
			OnSoundSliderDown(data);
		}
	}

	/// <summary>
	/// Uses the same coloring as SetMusicBar and stores index / 10 as the sound volume; it is saved
	/// on release.
	/// </summary>
	void SetSoundBar(int index)
	{
		for(int i = 1; i <= index; i++)
		{
			mSoundBarImages[i].color = Color.black;
		}
		for(int i = index + 1; i < mSoundBarImages.Length; i++)
		{
			mSoundBarImages[i].color = new Color(0f, 0f, 0f, 0.5f);
		}
		Singleton<GameManager>.Instance.playerData.general.soundsVolume = index / 10f;
	}
}
