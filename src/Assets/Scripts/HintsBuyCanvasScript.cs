/*
 * Shows a hint-purchase popup that offers hint packages bought through the store, or a rewarded
 * video in their place, and reports how it was closed. ShowPopup creates the prefab and sets the
 * hint type before Start runs. Start fills in the localized texts, prices and bundle counts, hides
 * the popup and reveals it half a second later. The user goes from the first panel to the package
 * list, or plays a video, or sees a failure panel. Store and video results arrive as events that
 * this popup subscribes to only while it waits. Every close goes through ClosePopup and then
 * DestroyMe, which raises event__buyPanelClosed with mCloseResult.
 */
using Supersonic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class HintsBuyCanvasScript : PopupBaseScript {

    /// <summary>
    /// DestroyMe sends these values with event__buyPanelClosed. Only a finished video gives
    /// VideoWatched; a successful purchase and a plain close both give JustClose.
    /// </summary>
    public enum CloseResultEnum
    {
        VideoWatched = 0,
        JustClose = 1
    }

    /// <summary>
    /// The default is 0, which is VideoWatched, so each path that calls ClosePopup assigns this
    /// field first.
    /// </summary>
    private CloseResultEnum mCloseResult;

    private GameObject mHintsBuyPanelStep1;
    private GameObject mHintsBuyPanelStep2;
    private GameObject mHintsActionFailed;
    private GameObject mSeeVideoButton;

    /// <summary>
    /// ShowPopup writes this right after Instantiate, before Start reads it to choose the help text
    /// and image.
    /// </summary>
    private PauseMenuScript.HintTypeEnum mHintType;
    /// <summary>
    /// While true, a second package press is ignored and the close button and Escape do nothing,
    /// until a payment success or failure event clears it.
    /// </summary>
    private bool mDuringPurchase = false;
    /// <summary>
    /// This is true only while sounds are paused for a video. Both OnRewardedVideoFinished and
    /// DestroyMe clear it before restoring, so the sound comes back once.
    /// </summary>
    private bool mBNeedToReturnSoundAfterMovie = false;

    private Text mHintActionFailMessage;

    /// <summary>
    /// Makes ClosePopup run once. Pressing Escape during the pop-out animation does not replay the
    /// animation or schedule a second DestroyMe.
    /// </summary>
    bool mIsClosing = false;

    /// <summary>
    /// The volume saved before muting for a video. It is passed back to BackgroundMusicVolumeChange
    /// when sound is restored.
    /// </summary>
    float mBackgroundMusicVolumeBeforeVideoAd;

    // Use this for initialization
    void Start () {
        // Init text according to language
        GeneralUtilsScript.ReplaceLocalizedText("HitsBuyStep1Text", LangScript.getString("PAUSE_MENU__BUY_STEP1_TEXT"));
        GeneralUtilsScript.ReplaceLocalizedText("BuyHintsPackageButtonText", LangScript.getString("PAUSE_MENU__BUY_HINT"));
        GeneralUtilsScript.ReplaceLocalizedText("WatchMovieButtonText", LangScript.getString("PAUSE_MENU__WATCH_MOVIE"));
        GeneralUtilsScript.ReplaceLocalizedText("HitsBuyStep2Text", LangScript.getString("PAUSE_MENU__BUY_STEP2_TEXT"));
        GeneralUtilsScript.ReplaceLocalizedText("HitsBuyFailedText", LangScript.getString("PAUSE_MENU__BUY_FAILED_TEXT"));
        GeneralUtilsScript.ReplaceLocalizedText("HitsVideoNotAvailableText", LangScript.getString("PAUSE_MENU__VIDEO_NOT_AVAILABLE"));

        // Prices are looked up with the same product ids, indices 1 to 5, that BuyPackageHelper
        // passes to MakePurchase, so each button shows the price of what it buys.
        GameObject.Find("Package1BuyText").GetComponent<Text>().text = Singleton<MyIAPManager>.Instance.GetItemLocalizedPrice(ABTestingUtils.GetHappyBundleAccordingToAB(1));
        GameObject.Find("Package2BuyText").GetComponent<Text>().text = Singleton<MyIAPManager>.Instance.GetItemLocalizedPrice(ABTestingUtils.GetHappyBundleAccordingToAB(2));
        GameObject.Find("Package3BuyText").GetComponent<Text>().text = Singleton<MyIAPManager>.Instance.GetItemLocalizedPrice(ABTestingUtils.GetHappyBundleAccordingToAB(3));
        GameObject.Find("Package4BuyText").GetComponent<Text>().text = Singleton<MyIAPManager>.Instance.GetItemLocalizedPrice(ABTestingUtils.GetHappyBundleAccordingToAB(4));
        GameObject.Find("Package5BuyText").GetComponent<Text>().text = Singleton<MyIAPManager>.Instance.GetItemLocalizedPrice(ABTestingUtils.GetHappyBundleAccordingToAB(5));

        mHintsBuyPanelStep1 = GameObject.Find("HitsBuyStep1");
        mHintsBuyPanelStep2 = GameObject.Find("HitsBuyStep2");
        mHintsActionFailed = GameObject.Find("HitsActionFailed");
        mHintActionFailMessage = mHintsActionFailed.GetComponentInChildren<Text>();

        // Binocular shows the B-hint explanation and hides the picture image. Any other hint type
        // shows the picture explanation and hides the B image.
        if (mHintType == PauseMenuScript.HintTypeEnum.Binocular)
        {
            GeneralUtilsScript.ReplaceLocalizedText("HitsBuyStep1HelpText", LangScript.getString("PAUSE_MENU__BUY_B_HINT_EXPLAIN"));
            GameObject.Find("HintsBuyHelpPicImage").SetActive(false);
        }
        else
        {
            GeneralUtilsScript.ReplaceLocalizedText("HitsBuyStep1HelpText", LangScript.getString("PAUSE_MENU__BUY_PIC_HINT_EXPLAIN"));
            GameObject.Find("HintsBuyHelpBImage").SetActive(false);
        }

        // Set bundle texts
        Constants.HappyBundle[] happyBundleArray = Constants.HappyBundleSetB;
        GameObject.Find("Package1Text1").GetComponent<Text>().text = "x" + happyBundleArray[0].picHintCount.ToString();
        GameObject.Find("Package1Text2").GetComponent<Text>().text = "x" + happyBundleArray[0].bHintCount.ToString();
        GameObject.Find("Package2Text1").GetComponent<Text>().text = "x" + happyBundleArray[1].picHintCount.ToString();
        GameObject.Find("Package2Text2").GetComponent<Text>().text = "x" + happyBundleArray[1].bHintCount.ToString();
        GameObject.Find("Package3Text1").GetComponent<Text>().text = "x" + happyBundleArray[2].picHintCount.ToString();
        GameObject.Find("Package3Text2").GetComponent<Text>().text = "x" + happyBundleArray[2].bHintCount.ToString();
        GameObject.Find("Package4Text1").GetComponent<Text>().text = "x" + happyBundleArray[3].picHintCount.ToString();
        GameObject.Find("Package4Text2").GetComponent<Text>().text = "x" + happyBundleArray[3].bHintCount.ToString();
        GameObject.Find("Package5Text1").GetComponent<Text>().text = "x" + happyBundleArray[4].picHintCount.ToString();
        GameObject.Find("Package5Text2").GetComponent<Text>().text = "x" + happyBundleArray[4].bHintCount.ToString();

        mHintsBuyPanelStep1.SetActive(true);
        mHintsBuyPanelStep2.SetActive(false);
        mHintsActionFailed.SetActive(false);

        // The popup starts hidden. ShowMe activates it 0.5 seconds later and plays the pop-in
        // animation and sound.
        this.gameObject.SetActive(false);
        Invoke("ShowMe", 0.5f);

        Singleton<AnalyticsUtils>.Instance.SendScreenEvent(this.gameObject.name);
        // ClosePopup sends the open duration as a long, which truncates it to whole seconds, for
        // example 7.9 becomes 7.
        mPopupStartTime = Time.time;

        // DestroyMe sets this flag back to false.
        Singleton<GameManager>.Instance.popupsManager.HintBuyPopupOpen = true;
    }

    public static void ShowPopup(PauseMenuScript.HintTypeEnum hintType)
    {
        // Start has not run yet at this point, so the hint type set on the next line is already in
        // place when Start reads it.
        GameObject tempPopup = Instantiate(Resources.Load("HintsBuyCanvas", typeof(GameObject))) as GameObject;
        tempPopup.GetComponent<HintsBuyCanvasScript>().mHintType = hintType;
    }

    void ShowMe()
    {
        this.gameObject.SetActive(true);
        this.gameObject.GetComponent<Animator>().Play("HintsBuyCanvasPopInAnimation");
        Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_popin, false);
    }

    void ClosePopup()
    {
        if (!mIsClosing)
        {
            mIsClosing = true;
            // The first panel has its own pop-out animation. The package list and the failure
            // panel share the second one.
            if (mHintsBuyPanelStep1.activeInHierarchy)
            {
                this.gameObject.GetComponent<Animator>().Play("HintsBuyCanvasPopOutAnimation");
            }
            else
            {
                this.gameObject.GetComponent<Animator>().Play("HintsBuyCanvasPopOut2Animation");
            }
            Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_popout, false);
            Singleton<AnalyticsUtils>.Instance.SendScreenTiming(this.gameObject.name, (long)(Time.time - mPopupStartTime));
            // The 0.5 second delay gives the pop-out animation time to play before the object is
            // destroyed.
            Invoke("DestroyMe", 0.5f);
        }
    }

    void DestroyMe()
    {
        Singleton<GameManager>.Instance.popupsManager.HintBuyPopupOpen = false;
        // This drops the video subscription in case a video was started but never finished, so the
        // callback cannot reach a destroyed popup.
        Singleton<EventManagerScript>.Instance.StopListening("event_rewardVideoFinished", OnRewardedVideoFinished);
        // Sound is still paused here only if the popup closed while a video was pending.
        if (mBNeedToReturnSoundAfterMovie)
        {
            mBNeedToReturnSoundAfterMovie = false;
            Singleton<AudioManager>.Instance.ContinueAllSounds();
            Singleton<AudioManager>.Instance.BackgroundMusicVolumeChange(mBackgroundMusicVolumeBeforeVideoAd, 2.0f);
        }
        Singleton<EventManagerScript>.Instance.TriggerEvent("event__buyPanelClosed", mCloseResult);
        Destroy(this.gameObject);
    }

    void Update()
    {
        // Escape, which is also the Android back button, goes through the close handler, so it is
        // blocked during a purchase in the same way.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnBuyCloseButtonPressed();
        }
    }

    public void OnBuyPackageButtonPressed()
    {
        mHintsBuyPanelStep1.SetActive(false);
        mHintsBuyPanelStep2.SetActive(true);
        Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_button_click, false);
    }

    public void OnBuyPackage1()
    {
        BuyPackageHelper(1);
    }

    public void OnBuyPackage2()
    {
        BuyPackageHelper(2);
    }

    public void OnBuyPackage3()
    {
        BuyPackageHelper(3);
    }

    public void OnBuyPackage4()
    {
        BuyPackageHelper(4);
    }

    public void OnBuyPackage5()
    {
        BuyPackageHelper(5);
    }

    /// <summary>
    /// The success and failure handlers are subscribed before MakePurchase, so a result raised
    /// during that call is still received.
    /// </summary>
    void BuyPackageHelper(int bundleIndex)
    {
        if (!mDuringPurchase)
        {
            Singleton<EventManagerScript>.Instance.StartListening("event_paymentSuccess", OnPaymentSuccess);
            Singleton<EventManagerScript>.Instance.StartListening("event_paymentFailed", OnPaymentFailed);

            mDuringPurchase = true;
            Singleton<ScreensManager>.Instance.ShowOnGoingAnimation();
            Singleton<MyIAPManager>.Instance.MakePurchase(ABTestingUtils.GetHappyBundleAccordingToAB(bundleIndex));
            Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_button_click, false);
        }
    }

    public void OnPaymentSuccess(object obj)
    {
        mDuringPurchase = false;
        Singleton<ScreensManager>.Instance.HideOnGoingAnimation();

        // Both handlers are removed on either outcome, so store results from later purchases no
        // longer reach this popup.
        Singleton<EventManagerScript>.Instance.StopListening("event_paymentSuccess", OnPaymentSuccess);
        Singleton<EventManagerScript>.Instance.StopListening("event_paymentFailed", OnPaymentFailed);
        Singleton<FirebaseUtils>.Instance.SetRemoteDBUserBoughtHintPack();

        // A successful purchase closes the popup with the same result as the close button.
        mCloseResult = CloseResultEnum.JustClose;
        ClosePopup();
    }

    public void OnPaymentFailed(object obj)
    {
        mDuringPurchase = false;
        Singleton<ScreensManager>.Instance.HideOnGoingAnimation();

        Singleton<EventManagerScript>.Instance.StopListening("event_paymentSuccess", OnPaymentSuccess);
        Singleton<EventManagerScript>.Instance.StopListening("event_paymentFailed", OnPaymentFailed);

        // A failed purchase keeps the popup open on the failure panel. Since mDuringPurchase is
        // now false, the user can close it.
        mHintsBuyPanelStep1.SetActive(false);
        mHintsBuyPanelStep2.SetActive(false);
        mHintsActionFailed.SetActive(true);
        mHintActionFailMessage.text = LangScript.getString("PAUSE_MENU__BUY_FAILED_TEXT");
    }


    public void OnSeeMovieButtonPressed()
    {
        if (Singleton<SupersonicUtils>.Instance.IsVideoReady())
        {
            // Removing the handler before adding it keeps a second press from subscribing twice,
            // which would call OnRewardedVideoFinished twice.
            Singleton<EventManagerScript>.Instance.StopListening("event_rewardVideoFinished", OnRewardedVideoFinished);
            Singleton<EventManagerScript>.Instance.StartListening("event_rewardVideoFinished", OnRewardedVideoFinished);
            // Sound is paused only if it is enabled and not already paused. Without the second
            // check, a second press would save the muted volume of 0 as the volume to restore.
            if (Singleton<GameManager>.Instance.playerData.general.soundsEnabled && !mBNeedToReturnSoundAfterMovie)
            {
                mBNeedToReturnSoundAfterMovie = true;
                Singleton<AudioManager>.Instance.PauseAllSounds();
                mBackgroundMusicVolumeBeforeVideoAd = Singleton<AudioManager>.Instance.GetBackgroundMusicVolume();
                Singleton<AudioManager>.Instance.BackgroundMusicVolumeChange(0f, 0.0f);
            }
            Singleton<SupersonicUtils>.Instance.ShowVideo(Singleton<ScreensManager>.Instance.IsCurrentScreenAfterDLC());
        }
        else
        {
            Debug.Log("Video not available");
            // If no video is ready, the failure panel shows the video-not-available message in
            // place of the first panel.
            mHintsBuyPanelStep1.SetActive(false);
            mHintsActionFailed.SetActive(true);
            mHintActionFailMessage.text = LangScript.getString("PAUSE_MENU__VIDEO_NOT_AVAILABLE");
        }

        Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_button_click, false);
    }

    public void OnBuyCloseButtonPressed()
    {
        if (!mDuringPurchase)
        {
            mCloseResult = CloseResultEnum.JustClose;
            ClosePopup();
        }
    }

    /// <summary>
    /// Removes the handler first so one video rewards only once. It then restores sound before
    /// closing, so DestroyMe finds the flag already cleared.
    /// </summary>
    void OnRewardedVideoFinished(object obj)
    {
        Debug.Log("Rewarded video finished - rewarding player");
        Singleton<EventManagerScript>.Instance.StopListening("event_rewardVideoFinished", OnRewardedVideoFinished);

        if (mBNeedToReturnSoundAfterMovie)
        {
            mBNeedToReturnSoundAfterMovie = false;
            Singleton<AudioManager>.Instance.ContinueAllSounds();
            Singleton<AudioManager>.Instance.BackgroundMusicVolumeChange(mBackgroundMusicVolumeBeforeVideoAd, 2.0f);
        }
        mCloseResult = CloseResultEnum.VideoWatched;
        ClosePopup();
    }
}
