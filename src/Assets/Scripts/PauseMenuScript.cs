/*
 * Drives an overlay that persists across scenes: the pause panel with its sound toggle and menu
 * and continue actions, the binocular and picture hint buttons with their counters, the hint
 * tutorial overlay, the selfie share button and the loading image. Start looks up every UI piece
 * by object name, so the public methods rely on it having run first. Several of them skip their UI
 * work on a null reference, and PauseButtonEnabled stores its value for Start to apply. Pausing
 * records which hint buttons were visible and freezes scaled time, and continuing restores both.
 * Hint counts live in the shared player data and are spent, awarded and saved here, while the buy
 * and picture-hint popups report back through one-shot event subscriptions.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Expects an Animator on the same object, since BlinkHints and EnableSelfieImage play states on
/// its layers 3, 4 and 6.
/// </summary>
public class PauseMenuScript : MonoBehaviour
{
    /// <summary>
    /// Tells the buy popup which hint is being bought, and tells OnBuyPanelClosed which counter a
    /// watched video adds to.
    /// </summary>
    public enum HintTypeEnum { Binocular = 0, Picture }

    /// <summary>
    /// Set just before the buy popup opens and read when it closes, so only one buy flow should be
    /// open at a time.
    /// </summary>
    private HintTypeEnum mHintType;

    private GameObject mPausePanel;
    private Text mSoundText;
    private Image mSoundImage;
    private Image mWaitingImage;
    private GameObject mWaitingImagePanel;

    /// <summary>
    /// The Image component at the main scene with the main buttons
    /// We would like to disable it while the pause panel is open
    /// </summary>
    private GameObject mPausePressImage;

    /// <summary>
    /// Loaded once in Start and swapped on the sound image whenever the saved sound setting flips.
    /// </summary>
    private Sprite mSoundOnSprite;
    private Sprite mSoundOffSprite;

    private Text mBHintText;
    private Text mPicHintText;
    private Image mPicHintImage;
    private Image mBHintImage;
    private GameObject mSelfieImage;
    private int mSelfieIndex;

    /// <summary>
    /// Filled by OnLanguageUpdated, so a language change also changes the sound label shown after
    /// the next toggle.
    /// </summary>
    private string mSoundOnText;
    private string mSoundOffText;

    /// <summary>
    /// Cycles 8, 9, 10, 11 and back to 8 for the forest loading images; it is kept on this
    /// persistent object, so the cycle carries over between loads.
    /// </summary>
    private int mForestPicIndexCounter = 8;


    /// <summary>
    /// True while the hint can be used; flipping it restarts the fade timer, and the press handlers
    /// ignore taps while it is false.
    /// </summary>
    private bool mPicHintActivated;
    private bool mBHintActivated;
    private Vector2 mOriginalPicHintPosition;
    private Vector2 mOriginalBHintPosition;

    private bool mHintBButtonVisible;
    private bool mHintPicButtonVisible;

    private float mPicHintTimer;    // once we activate the hint, we fade it in / out for HINT_ICONS_SHOW_TIME
    private float mBHintTimer;
    /// <summary>
    /// Snapshot of the button visibility taken before a pause or popup hides the buttons, replayed
    /// by ShowHintButtons when it closes.
    /// </summary>
    private bool mNeedToReturnBHintButton;
    private bool mNeedToReturnPicHintButton;

    // initial active state of the pause press image (if set before Start)
    private bool mPauseImageInitialStateEnabled; 

    // Hints tutorial images
    private Image mBehindHintsPanel;
    private Image mHintCircleImage;
    private Text mHintReminderText;
    private Image mHintReminderImage;


    private Animator mAnimator;
    /// <summary>
    /// Set when a picture hint is opened while the tutorial overlay is up, so that the
    /// tutorial-finished event is sent once, after that popup closes.
    /// </summary>
    private bool mNeedToSendTutorialFinishEvent;

    /// <summary>
    /// Set on each language event; OnPuasePressed re-runs the text refresh and clears it, so the
    /// pause panel texts are brought up to date when it next opens.
    /// </summary>
    private bool mlanguageHasChanged = false;

    /// <summary>
    /// Keeps this object alive through scene loads, which lets the references found in Start, the
    /// hint state and the forest counter outlive scene changes.
    /// </summary>
    void Awake() {
        DontDestroyOnLoad(this);
    }

    // Use this for initialization
    void Start () {

        // Every lookup below uses GameObject.Find, which only returns active objects; a missing or
        // inactive name gives null and the following GetComponent call throws.
        mAnimator = GetComponent<Animator>();
        mBHintText = GameObject.Find("BHintText").GetComponent<Text>();
        mPicHintText = GameObject.Find("PicHintText").GetComponent<Text>();
        mPausePressImage = GameObject.Find("PausePressImage");
        // Applies any value PauseButtonEnabled stored before this reference existed.
        mPausePressImage.SetActive(mPauseImageInitialStateEnabled);
        // Counters show the saved hint counts from the start, before any hint is activated.
        mBHintText.text = Singleton<GameManager>.Instance.playerData.payment.bHintCount.ToString();
        mPicHintText.text = Singleton<GameManager>.Instance.playerData.payment.picHintCount.ToString();
        mSelfieImage = GameObject.Find("SelfieImage");
        mBHintImage = GameObject.Find("BHintImage").GetComponent<Image>();
        mPicHintImage = GameObject.Find("PicHintImage").GetComponent<Image>();

        mPicHintImage.sprite = Resources.Load<Sprite>("PicHintWithXOn");
        // The selfie button starts hidden; EnableSelfieImage turns it on per scene.
        GeneralUtilsScript.ActivateChildren(mSelfieImage, false);

        mOriginalPicHintPosition = mPicHintImage.gameObject.transform.GetComponent<RectTransform>().anchoredPosition;
        mOriginalBHintPosition = mBHintImage.gameObject.transform.GetComponent<RectTransform>().anchoredPosition;

        mBHintImage.enabled = false;
        mBHintText.enabled = false;
        // Overridden moments later by ShowHintButtons(false, false), which hides both picture hint
        // parts.
        mPicHintText.enabled = mHintPicButtonVisible; 

        mSoundOnSprite = Resources.Load<Sprite>("sound_on");
        mSoundOffSprite = Resources.Load<Sprite>("sound_off");

        mPausePanel = GameObject.Find("PausePanel");
        mSoundText = GameObject.Find("SoundText").GetComponent<Text>();
        mSoundImage = GameObject.Find("SoundImage").GetComponent<Image>();
        mWaitingImage = GameObject.Find("WaitingImage").GetComponent<Image>();

        mWaitingImagePanel = GameObject.Find("WaitingImagePanel");
        // Hidden until ShowWaitingImage picks an image for a screen.
        mWaitingImagePanel.SetActive(false);

        
        // The icon matches the saved setting; the matching label is set in OnLanguageUpdated.
        mSoundImage.sprite = (Singleton<GameManager>.Instance.playerData.general.mSoundsEnabled)
            ? mSoundOnSprite 
            : mSoundOffSprite;

        // The tutorial overlay pieces start disabled; OnShowHintsTutorial fades them in and
        // ShowPicHint fades them out.
        mBehindHintsPanel = GameObject.Find("BehideHintsPanel").GetComponent<Image>();
        mBehindHintsPanel.enabled = false;
        mHintCircleImage = GameObject.Find("HintCircleImage").GetComponent<Image>();
        mHintCircleImage.enabled = false;

        mHintReminderImage = GameObject.Find("HintReminderImage").GetComponent<Image>();
        mHintReminderImage.enabled = false;
        mHintReminderText = GameObject.Find("HintReminderText").GetComponent<Text>();
        mHintReminderText.enabled = false;



        // Hidden only after all lookups, since GameObject.Find would no longer find objects under
        // an inactive panel.
        mPausePanel.SetActive(false);
        ShowHintButtons(false, false);

        // Runs the refresh once directly to fill the labels, then subscribes for later changes.
        // This also sets the changed flag, so the first pause refreshes the texts again.
        OnLanguageUpdated(null);
        Singleton<EventManagerScript>.Instance.StartListening("event_languageUpdated", OnLanguageUpdated);

    } // method Start

    /// <summary>
    /// Reloads the localized strings into the named text objects and relabels the sound state. It
    /// does not touch the sound sprite, which only changes on a toggle.
    /// </summary>
    private void OnLanguageUpdated(object obj)
    {
        mlanguageHasChanged = true;

        mSoundOnText    = LangScript.getString("PAUSE_MENU__SOUND_ON");
        mSoundOffText    = LangScript.getString("PAUSE_MENU__SOUND_OFF");

        GeneralUtilsScript.ReplaceLocalizedText("MenuText", LangScript.getString("PAUSE_MENU__MAIN_MENU"));
        GeneralUtilsScript.ReplaceLocalizedText("ProgressNotSavedText", LangScript.getString("PAUSE_MENU__SOME_CHANGES_MAY_NOT_BE_SAVED"));
        GeneralUtilsScript.ReplaceLocalizedText("ContinueText", LangScript.getString("PAUSE_MENU__CONTINUE"));

        GeneralUtilsScript.ReplaceLocalizedText("HintReminderText", LangScript.getString("PAUSE_MENU__DONT_FORGET_HINTS"));
        GeneralUtilsScript.ReplaceLocalizedText("SelfieText", LangScript.getString("FB_SHARE__SELFIE"));

        // update sound statusu
        mSoundText.text = (Singleton<GameManager>.Instance.playerData.general.mSoundsEnabled)
            ? mSoundOnText
            : mSoundOffText;

    } // function OnLanguageUpdated

    // Update is called once per frame
    void Update () {
        // check if escape has been pressed
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Do not allow PauseME to be activated from the intro
            if (SceneManager.GetActiveScene().name != "Scene1")
            {
                // if currently pause menu is displayed -> continue
                if (Singleton<GameManager>.Instance.popupsManager.PausePopupOpen)
                {
                    // Escape works as a toggle: it closes the pause panel if it is open, and
                    // otherwise opens it only when none of the listed popups is showing.
                    OnContinuePressed();
                }
                else if ( !(Singleton<GameManager>.Instance.popupsManager.HintBuyPopupOpen
                         || Singleton<GameManager>.Instance.popupsManager.PictureHintPopupOpen
                         || Singleton<GameManager>.Instance.popupsManager.FBSharePopupOpen
                         || Singleton<GameManager>.Instance.popupsManager.RateUsPopupOpen
                         || Singleton<GameManager>.Instance.popupsManager.ToBeContinuesPopupOpen
                         || Singleton<GameManager>.Instance.popupsManager.PCTmpEndGamePopupOpen)
                    )
                {
                    OnPuasePressed();
                }
            } // if PauseME has not been disabled
        } // if pressed on escape key


        // update b hints display
        if (mBHintTimer > 0)
        {
            // Counts down in scaled time, so while paused (timeScale 0) the fade freezes where it
            // is.
            mBHintTimer -= Time.deltaTime;
            // Clamping to zero lets the last frame land on the exact end alpha; the outer check
            // then skips this block until the timer is restarted.
            if ( mBHintTimer <= 0)
            {
                mBHintTimer = 0;
            }

            // The ratio runs from 1 down to 0 over the fade.
            float timeRatio = mBHintTimer/AppConfigurationScript.HINT_ICONS_SHOW_TIME;


            if (mBHintActivated)
            {
                // Fading in: alpha goes from 0.5 up to 1. Halfway through, the ratio is 0.5 and
                // alpha is 1 - 0.25 = 0.75.
                mBHintImage.color = new Color(mBHintImage.color.r, mBHintImage.color.g, mBHintImage.color.b, (1f - timeRatio/2f) );
                mBHintText.color = new Color(mBHintText.color.r, mBHintText.color.g, mBHintText.color.b, 1f - timeRatio / 2f);
            }
            else
            {
                // Fading out: alpha goes from 1 down to 0.5, so an inactive hint stays half
                // visible. Halfway through it is also 0.75.
                mBHintImage.color = new Color(mBHintImage.color.r, mBHintImage.color.g, mBHintImage.color.b, (0.5f + timeRatio / 2f));
                mBHintText.color = new Color(mBHintText.color.r, mBHintText.color.g, mBHintText.color.b, 0.5f + timeRatio / 2f);
            }
        }



        // update pic hints display
        if (mPicHintTimer > 0)
        {
            // Same countdown and fade as the binocular hint, applied to the picture hint image and
            // its counter.
            mPicHintTimer -= Time.deltaTime;
            if (mPicHintTimer <= 0)
            {
                mPicHintTimer = 0;
            }

            float timeRatio = mPicHintTimer / AppConfigurationScript.HINT_ICONS_SHOW_TIME;
            // Activated ramps alpha from 0.5 to 1, deactivated ramps it from 1 to 0.5.
            if (mPicHintActivated)
            {
                mPicHintImage.color = new Color(mPicHintImage.color.r, mPicHintImage.color.g, mPicHintImage.color.b, 1f - timeRatio / 2f);
                mPicHintText.color = new Color(mPicHintText.color.r, mPicHintText.color.g, mPicHintText.color.b, 1f - timeRatio / 2f);
            }
            else
            {
                mPicHintImage.color = new Color(mPicHintImage.color.r, mPicHintImage.color.g, mPicHintImage.color.b, 0.5f + timeRatio / 2f);
                mPicHintText.color = new Color(mPicHintText.color.r, mPicHintText.color.g, mPicHintText.color.b, 0.5f + timeRatio / 2f);
            }
        }
    } // function Update


    /// <summary>
    /// Saves which hint buttons were shown so OnContinuePressed can bring them back, then hides
    /// them while the panel is up.
    /// </summary>
    public void OnPuasePressed()
    {
        mNeedToReturnBHintButton = mHintBButtonVisible;
        mNeedToReturnPicHintButton = mHintPicButtonVisible;
        ShowHintButtons(false, false);


        // This flag is what the Escape handling in Update reads to decide between pausing and
        // continuing.
        Singleton<GameManager>.Instance.popupsManager.PausePopupOpen = true;
        mPausePanel.SetActive(true);
 
        Singleton<AudioManager>.Instance.PauseAllSounds();
        // Freezes all scaled-time work, including the hint fades in Update, until
        // OnContinuePressed or OnMenuPressed sets it back to 1.
        Time.timeScale = 0;


        // Texts are refreshed lazily here rather than on every language event while the panel is
        // hidden.
        if (mlanguageHasChanged)
        {
            OnLanguageUpdated(null);
            mlanguageHasChanged = false;
        }
    } // function OnPuasePressed

    /// <summary>
    /// Flips the saved sound setting and saves it right away. Turning sound off pauses all sounds
    /// and stops the music; turning it on only resumes the background music, and paused effects
    /// stay paused.
    /// </summary>
    public void OnSoundPressed()
    {
        Singleton<GameManager>.Instance.playerData.general.mSoundsEnabled = !Singleton<GameManager>.Instance.playerData.general.mSoundsEnabled;
        Singleton<GameManager>.Instance.SaveData();

        if (!Singleton<GameManager>.Instance.playerData.general.mSoundsEnabled)
        {
            Singleton<AudioManager>.Instance.PauseAllSounds();
            Singleton<AudioManager>.Instance.StopBackgroundMusic();
        }
        else
        {
            Singleton<AudioManager>.Instance.ContinueBackgroundMusicScreen();
        }

        // Update pause menu 
        mSoundText.text = (Singleton<GameManager>.Instance.playerData.general.mSoundsEnabled)
            ? mSoundOnText
            : mSoundOffText;
        mSoundImage.sprite = (Singleton<GameManager>.Instance.playerData.general.mSoundsEnabled)
            ? mSoundOnSprite
            : mSoundOffSprite;
    }
    
    /// <summary>
    /// Undoes the pause flag, time scale and panel before leaving. Unlike continue, it does not
    /// resume sounds or restore the hint buttons.
    /// </summary>
    public void OnMenuPressed()
    {
        Singleton<GameManager>.Instance.popupsManager.PausePopupOpen = false;
        Time.timeScale = 1;
        mPausePanel.SetActive(false);
        Singleton<ScreensManager>.Instance.GoToMainMenu();
    }

    /// <summary>
    /// Reverses OnPuasePressed step for step, restoring the button visibility saved there.
    /// </summary>
    public void OnContinuePressed()
    {
        Singleton<GameManager>.Instance.popupsManager.PausePopupOpen = false;
        Time.timeScale = 1;
        mPausePanel.SetActive(false);

        Singleton<AudioManager>.Instance.ContinueAllSounds();

        ShowHintButtons(mNeedToReturnBHintButton, mNeedToReturnPicHintButton);
    }

    /// <summary>
    /// Shows the picture hint button, starts its fade-in, then fades in the dim panel, circle and
    /// reminder. Each piece is made transparent before it is enabled, so none of them flashes at
    /// full alpha for a frame.
    /// </summary>
    public void OnShowHintsTutorial()
    {
        ShowHintButtons(false, true);
        SetPicHintActive(true);

        float hintReminderArrowInitialX = mHintReminderImage.transform.GetComponent<RectTransform>().anchoredPosition.x;
        float hintReminderTextInitialX = mHintReminderText.transform.GetComponent<RectTransform>().anchoredPosition.x;

        mBehindHintsPanel.color = GeneralUtilsScript.GetColorTransparent(mBehindHintsPanel.color);
        mHintCircleImage.color = GeneralUtilsScript.GetColorTransparent(mHintCircleImage.color);
        mHintReminderImage.color = GeneralUtilsScript.GetColorTransparent(mHintReminderImage.color);
        mHintReminderText.color = GeneralUtilsScript.GetColorTransparent(mHintReminderText.color);

        mBehindHintsPanel.enabled = true;
        mHintCircleImage.enabled = true;
        mHintReminderImage.enabled = true;
        mHintReminderText.enabled = true;


        // The dim panel and circle stop at partial alpha (0.6 and 0.3). The reminder pieces wait
        // 0.5 s and fade to full, and the text fade's completion starts the arrow motion.
        mBehindHintsPanel.DOFade(0.6f, 0.3f).SetEase(Ease.InOutBack);
        mHintCircleImage.DOFade(0.3f, 0.3f).SetEase(Ease.InOutBack);
        mHintReminderImage.DOFade(1f, 0.2f).SetEase(Ease.InOutBack).SetDelay(0.5f);
        mHintReminderText.DOFade(1f, 0.2f).SetEase(Ease.InOutBack).SetDelay(0.5f).OnComplete(OnStartMovingHintArrow);

        
    } // function OnShowHintsTutorial


    /// <summary>
    /// Reads the arrow's current X as the base, so the motion starts wherever the arrow sits at
    /// that moment.
    /// </summary>
    private void OnStartMovingHintArrow()
    {
        float hintReminderArrowInitialX = mHintReminderImage.transform.GetComponent<RectTransform>().anchoredPosition.x;

        // Each loop moves the arrow 30 units right in 0.5 s and back in 0.5 s, so 20 loops run for
        // about 20 seconds.
        Sequence hintReminderArrowSequence = DOTween.Sequence()
            .SetLoops(20);

        hintReminderArrowSequence.Append(
            mHintReminderImage.rectTransform.DOAnchorPosX(hintReminderArrowInitialX+30f, 0.5f, false)
            .SetEase(Ease.Linear));
        hintReminderArrowSequence.Append(
            mHintReminderImage.rectTransform.DOAnchorPosX(hintReminderArrowInitialX, 0.5f, false)
            .SetEase(Ease.Linear));
    } // function OnStartMovingHintArrow


    /// <summary>
    /// Ignored unless the picture hint is active. With hints in stock one is spent and saved. While
    /// the tutorial circle is enabled the hint is free even at zero count; otherwise, at zero, the
    /// buy popup opens.
    /// </summary>
    public void OnPicHintPressed()
    {
        if (mPicHintActivated)
        {
            Singleton<AnalyticsUtils>.Instance.SendButtonClicked(gameObject.name, AnalyticsUtils.BUTTON_PIC_HINT);
            if (Singleton<GameManager>.Instance.playerData.payment.picHintCount > 0 || mHintCircleImage.enabled)
            {
                // Tutorial uses don't decrement. The circle is disabled only when its fade-out
                // completes in ShowPicHint's flow, which ends free use.
                if (!mHintCircleImage.enabled)
                {
                    Singleton<GameManager>.Instance.playerData.payment.picHintCount--;
                    Debug.Log("Player used one b hint, total left: " + Singleton<GameManager>.Instance.playerData.payment.picHintCount);
                    Singleton<GameManager>.Instance.SaveData();
                    mPicHintText.text = Singleton<GameManager>.Instance.playerData.payment.picHintCount.ToString();
                }

                Singleton<ScreensManager>.Instance.OnPicHintPressed();
            }
            else
            {
                // Before the buy popup opens, the pause button and the hint buttons are hidden and
                // their state saved. OnBuyPanelClosed restores them and unsubscribes itself.
                mHintType = HintTypeEnum.Picture;
                mPausePressImage.SetActive(false);
                mNeedToReturnBHintButton = mHintBButtonVisible;
                mNeedToReturnPicHintButton = mHintPicButtonVisible;
                ShowHintButtons(false, false);
                Singleton<EventManagerScript>.Instance.StartListening("event__buyPanelClosed", OnBuyPanelClosed);
                HintsBuyCanvasScript.ShowPopup(mHintType);
            }
        }
    } // function OnPicHintPressed

    /// <summary>
    /// Always refreshes the counter text, but restarts the fade only when the state actually
    /// changes, so a repeated call with the same value leaves a running fade alone. Does nothing
    /// before Start has found the text.
    /// </summary>
    public void SetPicHintActive(bool isActive)
    {
        if (mPicHintText != null)
        {
            mPicHintText.text = Singleton<GameManager>.Instance.playerData.payment.picHintCount.ToString();
            if (isActive && !mPicHintActivated)
            {
                mPicHintActivated = true;
                mPicHintTimer = AppConfigurationScript.HINT_ICONS_SHOW_TIME;
            }
            else if (!isActive && mPicHintActivated)
            {
                mPicHintActivated = false;
                mPicHintTimer = AppConfigurationScript.HINT_ICONS_SHOW_TIME;
            }
        }
    } // function SetPicHintActive

    /// <summary>
    /// Hides the hint buttons, remembering their state for OnPictureHintPopupClosed, and opens the
    /// picture hint popup. If the tutorial overlay is showing, it is faded out at the same time.
    /// The screen name argument is not read.
    /// </summary>
    public void ShowPicHint(string screenName, int picHintIndex)
    {
        Singleton<EventManagerScript>.Instance.StartListening("event__pictureHintPopupClosed", OnPictureHintPopupClosed);
        mNeedToReturnBHintButton = mHintBButtonVisible;
        mNeedToReturnPicHintButton = mHintPicButtonVisible;
        ShowHintButtons(false, false);

        // The dim panel's enabled state serves as the "tutorial is showing" test; it is only
        // enabled by OnShowHintsTutorial and disabled by OnTutorialEffectFinished.
        if (mBehindHintsPanel.enabled)
        {
            mBehindHintsPanel.DOFade(0f, 0.3f).SetEase(Ease.InOutBack);
            // Only the circle's fade has a completion callback, which disables the panel and
            // circle once all four 0.3 s fades have run together.
            mHintCircleImage.DOFade(0f, 0.3f).SetEase(Ease.InOutBack).OnComplete(OnTutorialEffectFinished);
            mHintReminderImage.DOFade(0f, 0.3f).SetEase(Ease.InOutBack);
            mHintReminderText.DOFade(0f, 0.3f).SetEase(Ease.InOutBack);
            mNeedToSendTutorialFinishEvent = true;
        }

        PictureHintCanvasScript.ShowPopup(picHintIndex);
    } // function ShowPicHint

    /// <summary>
    /// The subscription is removed first, so the handler runs once per ShowPicHint call.
    /// </summary>
    private void OnPictureHintPopupClosed(object obj)
    {
        Singleton<EventManagerScript>.Instance.StopListening("event__pictureHintPopupClosed", OnPictureHintPopupClosed);
        ShowHintButtons(mNeedToReturnBHintButton, mNeedToReturnPicHintButton);
        if (mNeedToSendTutorialFinishEvent)
        {
            mNeedToSendTutorialFinishEvent = false;
            // Sent after the popup closes rather than when the tutorial fades, and the flag is
            // cleared first so it fires only once.
            Singleton<EventManagerScript>.Instance.TriggerEvent("event_hintTutorialFinished", null);

        }
    } // function OnPictureHintPopupClosed

    /// <summary>
    /// The reminder image and text stay enabled but fully transparent after their fade; only these
    /// two are switched off.
    /// </summary>
    private void OnTutorialEffectFinished()
    {
        mBehindHintsPanel.enabled = false;
        mHintCircleImage.enabled = false;
    }

    /// <summary>
    /// Stores and applies only the picture hint button's visibility, setting its image and counter
    /// text together. The null check lets it be called before Start.
    /// </summary>
    public void ShowHintButtons(bool bShowBHint, bool bShowPicHint)
    {
        mHintPicButtonVisible = bShowPicHint;

        if (mPicHintImage != null)
        {
            mPicHintImage.enabled = mHintPicButtonVisible;
            mPicHintText.enabled = mHintPicButtonVisible;
        }
    }

    /// <summary>
    /// Restarts each animation from its beginning (normalized time 0) on its own layer, and only
    /// for hints that are currently active.
    /// </summary>
    public void BlinkHints()
    {
        if (mPicHintActivated) {
            mAnimator.Play("HintPicNoticeAnimation", 4, 0f);
        }

        if (mBHintActivated) {
            mAnimator.Play("HintBNoticeAnimation", 3, 0f);
        }
    } // function BlinkHints

   
    /// <summary>
    /// Same flow as the picture hint but without a free tutorial path: it spends a saved hint if
    /// any remain, and otherwise opens the buy popup for binocular hints.
    /// </summary>
    public void OnBinocularHintPressed()
    {
        if (mBHintActivated)
        {
            Singleton<AnalyticsUtils>.Instance.SendButtonClicked(gameObject.name, AnalyticsUtils.BUTTON_B_HINT);
            if (Singleton<GameManager>.Instance.playerData.payment.bHintCount > 0)
            { 
                Singleton<GameManager>.Instance.playerData.payment.bHintCount--;
                Debug.Log("Player used one b hint, total left: " + Singleton<GameManager>.Instance.playerData.payment.bHintCount);
                Singleton<GameManager>.Instance.SaveData();
                mBHintText.text = Singleton<GameManager>.Instance.playerData.payment.bHintCount.ToString();
                Singleton<ScreensManager>.Instance.ShowBinocularHint();
            }
            else
            {
                mHintType = HintTypeEnum.Binocular;
                mPausePressImage.SetActive(false);
                mNeedToReturnBHintButton = mHintBButtonVisible;
                mNeedToReturnPicHintButton = mHintPicButtonVisible;
                ShowHintButtons(false, false);
                Singleton<EventManagerScript>.Instance.StartListening("event__buyPanelClosed", OnBuyPanelClosed);
                HintsBuyCanvasScript.ShowPopup(mHintType);
            }
        }
    } // function OnBinocularHintPressed

    /// <summary>
    /// Mirrors SetPicHintActive: it always refreshes the count, restarts the fade only on a real
    /// state change, and does nothing before Start.
    /// </summary>
    public void SetBinocularHintActive(bool isActive)
    {
        if (mBHintText != null)
        {
            mBHintText.text = Singleton<GameManager>.Instance.playerData.payment.bHintCount.ToString();
            if (isActive && !mBHintActivated)
            {
                mBHintActivated = true;
                mBHintTimer = AppConfigurationScript.HINT_ICONS_SHOW_TIME;
            }
            else if (!isActive && mBHintActivated)
            {
                mBHintActivated = false;
                mBHintTimer = AppConfigurationScript.HINT_ICONS_SHOW_TIME;
            }
        }
    } // function SetBinocularHintActive

    // Called from the GAME screen
    public void PauseButtonEnabled(bool bEnabled)
    {
        // Before Start the reference is null, so the value is kept and Start applies it once the
        // image is found.
        if (mPausePressImage != null)
        {
            mPausePressImage.SetActive(bEnabled);
        }
        else
        {
            mPauseImageInitialStateEnabled = bEnabled;
        } // if pause press button was already created

    } // function PauseButtonEnabled

    /// <summary>
    /// One-shot handler for a buy popup opened by either hint button. It unsubscribes first, then
    /// restores the pause button and the hint buttons saved before the popup opened.
    /// </summary>
    private void OnBuyPanelClosed(object obj)
    {
        Singleton<EventManagerScript>.Instance.StopListening("event__buyPanelClosed", OnBuyPanelClosed);
        mPausePressImage.SetActive(true);
        ShowHintButtons(mNeedToReturnBHintButton, mNeedToReturnPicHintButton);

        // The event payload must be a boxed CloseResultEnum; any other object fails this cast.
        HintsBuyCanvasScript.CloseResultEnum resultCode = (HintsBuyCanvasScript.CloseResultEnum)obj;

        // If player did not buy/share or invite, we do not award hints
        if (resultCode == HintsBuyCanvasScript.CloseResultEnum.JustClose)
        {
            // Player did not earn any hints
            mBHintText.text = Singleton<GameManager>.Instance.playerData.payment.bHintCount.ToString();
            // Both counters are redisplayed from the saved data and nothing is awarded.
            mPicHintText.text = Singleton<GameManager>.Instance.playerData.payment.picHintCount.ToString();
        }
        else if (resultCode == HintsBuyCanvasScript.CloseResultEnum.VideoWatched)
        {
            // A watched video awards one hint of the type the popup was opened for, saved at once.
            // Any other close result changes nothing here.
            if (mHintType == HintTypeEnum.Binocular)
            {
                Singleton<GameManager>.Instance.playerData.payment.bHintCount++;
                Singleton<GameManager>.Instance.SaveData();
                mBHintText.text = Singleton<GameManager>.Instance.playerData.payment.bHintCount.ToString();
            }
            else if (mHintType == HintTypeEnum.Picture)
            {
                Singleton<GameManager>.Instance.playerData.payment.picHintCount++;
                Singleton<GameManager>.Instance.SaveData();
                mPicHintText.text = Singleton<GameManager>.Instance.playerData.payment.picHintCount.ToString();
            }
        } // if player has finished the share/buy process successfully
    } // function OnBuyPanelClosed

    /// <summary>
    /// The open-popup check stops a second share popup from stacking on the first. The index passed
    /// is the one stored by the last EnableSelfieImage call that showed the image.
    /// </summary>
    public void OnUISelfieImagePressed() {
        if (!Singleton<GameManager>.Instance.popupsManager.FBSharePopupOpen)
        {
            FBShareCanvasScript.ShowPopup(mSelfieIndex);
            Singleton<AnalyticsUtils>.Instance.SendButtonClicked(gameObject.name, AnalyticsUtils.BUTTON_CAMERA);
            Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_camera_sound, false);
        } // if FB Share popup can be displayed
    } // function OnUISelfieImagePressed

    /**
    * Function: enable or disable the selfie image and the camera click fx. according to if
    * we need the selfie image in the current scene or not. We'd like it on only if it has finished 
    * loading
    * @param: bEnable: set to true if we'd like to show the image component (depends if it is relevant
    * to the current scene)
    * set to false if we do not want it to be included in the current scene (if will covere
    * other images)
    */
    public void EnableSelfieImage(bool bEnable, int selfieIndex = -1)
    {
        // If can use selfie and if active state has changed
        if (Singleton<FBUtils>.Instance.IsInitialized()
         && mSelfieImage != null
         && mSelfieImage.activeSelf != bEnable)
        {
            // enable or disable the image component unless share button has been disabled
            GeneralUtilsScript.ActivateChildren(mSelfieImage.gameObject, bEnable && Singleton<GameManager>.Instance.playerData.configuration.showSelfieCamera);
            // The index and show animation are only set when the button is really shown; the
            // configuration flag can keep it hidden even when the scene asks for it.
            if ( bEnable && Singleton<GameManager>.Instance.playerData.configuration.showSelfieCamera )
            {
                mSelfieIndex = selfieIndex;
                mAnimator.Play("SelfieShowAnimation", 6, 0f);
            }
        }
    } // function EnableSelfieImage

    /// <summary>
    /// Chooses a loading image from the screen index. Index 0 means "no image" and hides the panel,
    /// which also covers the default -1, index 41 and any other index not matched below.
    /// </summary>
    public void ShowWaitingImage(bool bShow, int screenIndex = -1)
    {
        if (mWaitingImage != null)
        {
            if (bShow)
            {
                int imageIndex = 0;
                // Exact matches come before the ranges, so screen 8 gets image 2 even though it
                // also lies in the 8 to 27 range.
                if (screenIndex == 4)
                {
                    imageIndex = 1;
                }
                else if (screenIndex == 6)
                {
                    imageIndex = 3;
                }
                else if (screenIndex == 8)
                {
                    imageIndex = 2;
                }
                else if (screenIndex >= 8 && screenIndex < 28)
                {
                    // Unity's integer Random.Range excludes its maximum, so this picks 4 to 7.
                    imageIndex = UnityEngine.Random.Range(4, 8);
                }
                else if (screenIndex >= 28 && screenIndex < 37) // Forest
                {
                    // Returns the current value and then advances: 8, 9, 10, 11, then it wraps to
                    // 8, because returning 11 leaves the counter at 12, which is reset.
                    imageIndex = mForestPicIndexCounter++;
                    if (mForestPicIndexCounter == 12)
                    {
                        mForestPicIndexCounter = 8;
                    }
                }
                else if (screenIndex >= 37 && screenIndex < 41) // control room
                {
                    // Chapter: 2, show images 12, 13, 14, 15, 16
                    List<int> availableControlRoomImages = new List<int>();
                    // Image 12 is always added, so the list is never empty and the random index
                    // below is always in range.
                    availableControlRoomImages.Add(12);
                    if (Singleton<GameManager>.Instance.screen36State.cassetteInVCR)
                    {
                        availableControlRoomImages.Add(14);
                    }
                    if (Singleton<GameManager>.Instance.screen38State.wonTVGame)
                    {
                        availableControlRoomImages.Add(13);
                    }
                    if (!Singleton<GameManager>.Instance.screen38State.firstTimeOnScreen)
                    {
                        availableControlRoomImages.Add(15);
                    }
                    if (Singleton<GameManager>.Instance.screen37State.tookMask)
                    {
                        availableControlRoomImages.Add(16);
                    }
                    // Each image unlocked by the player's progress is equally likely; for example,
                    // with only the cassette added the choice is 12 or 14.
                    imageIndex = availableControlRoomImages[UnityEngine.Random.Range(0, availableControlRoomImages.Count)];
                } // if entering control room
                else if (screenIndex == 44)
                {
                    // Screen 44 is tested before the broader range that follows, so it always
                    // shows image 15.
                    imageIndex = 15;
                }
                else if (screenIndex >= 42)
                {
                    // Chapter 3, from 17 to 19
                    imageIndex = UnityEngine.Random.Range(17, 20);
                }

                if (imageIndex != 0)
                {
                    // Two-digit padding after the fixed "00" prefix gives names like
                    // "Chapters/loading_0005" for 5 and "Chapters/loading_0017" for 17.
                    string indexToFormattedString = imageIndex.ToString("D2");
                    String imageFileName = "Chapters/loading_00" + indexToFormattedString;
                    mWaitingImage.sprite = Resources.Load<Sprite>(imageFileName);
                    mWaitingImagePanel.SetActive(true);

                    // The loading label is localized each time the panel is shown, so it follows
                    // the current language.
                    GeneralUtilsScript.ReplaceLocalizedText("LoadingText", LangScript.getString("PAUSE_MENU__LOADING"));



                }
                else
                {
                    mWaitingImagePanel.SetActive(false);
                }
            }
            else
            {
                // Hiding needs no index; any call with bShow false turns the panel off.
                mWaitingImagePanel.SetActive(false);
            }

        } // if we can display the waiting image
    } // function ShowWaitingImage
}
