/*
 * Runs a rate-us popup of three steps. ShowRateUsDialogIfNeeded instantiates the prefab only while
 * the player's saved doNotShowAgain flag is false. Start localizes all texts, leaves only step 1
 * visible and pops the canvas in after one second. Yes swaps step 1 for step 3, whose buttons are
 * rate now, ask later and never again. No saves the flag and swaps step 1 for step 2, whose
 * buttons are contact support and no thanks. Every way out calls ClosePopup; after its one-second
 * hide animation, DestroyMe clears the open flag, destroys the canvas and raises a close event.
 */
using UnityEngine;

public class RateUsCanvasScript : PopupBaseScript
{
    /// <summary>
    /// Step panels found by name in Start. Start hides steps 2 and 3, and the Yes and No handlers
    /// swap step 1 for step 3 or step 2.
    /// </summary>
    GameObject mStep1;
    GameObject mStep2;
    GameObject mStep3;

    // Use this for initialization
    void Start()
    {
        /// Localized all the texts in Ui...
        GeneralUtilsScript.ReplaceLocalizedText("Step1Text", LangScript.getString("RATE_US__STEP1_TEXT"));
        GeneralUtilsScript.ReplaceLocalizedText("YesButtonText", LangScript.getString("RATE_US__YES_BUTTON_TEXT"));
        GeneralUtilsScript.ReplaceLocalizedText("NoButtonText", LangScript.getString("RATE_US__NO_BUTTON_TEXT"));
        GeneralUtilsScript.ReplaceLocalizedText("Step2Text", LangScript.getString("RATE_US__STEP2_TEXT"));
        GeneralUtilsScript.ReplaceLocalizedText("ContactUsButtonText", LangScript.getString("RATE_US__CONTACT_US_BUTTON_TEXT"));
        GeneralUtilsScript.ReplaceLocalizedText("NoThanksButtonText", LangScript.getString("RATE_US__NO_THANKS_BUTTON_TEXT"));
        GeneralUtilsScript.ReplaceLocalizedText("Step3aText", LangScript.getString("RATE_US__STEP3A_TEXT"));
        GeneralUtilsScript.ReplaceLocalizedText("Step3bText", LangScript.getString("RATE_US__STEP3B_TEXT"));
        GeneralUtilsScript.ReplaceLocalizedText("RateUsButtonText", LangScript.getString("RATE_US__RATE_US_BUTTON_TEXT"));
        GeneralUtilsScript.ReplaceLocalizedText("AskMeLaterButtonText", LangScript.getString("RATE_US__ASK_LATER_BUTTON_TEXT"));
        GeneralUtilsScript.ReplaceLocalizedText("NeverAgainButtonText", LangScript.getString("RATE_US__NEVER_AGAIN_BUTTON_TEXT"));

        // GameObject.Find returns only active objects, so all three step images must be active
        // when Start runs. If one is not found, the field stays null and the SetActive calls below
        // throw.
        mStep1 = GameObject.Find("Step1Image");
        mStep2 = GameObject.Find("Step2Image");
        mStep3 = GameObject.Find("Step3Image");

        mStep2.SetActive(false);
        mStep3.SetActive(false);

        gameObject.SetActive(false);
        // The popup stays hidden for one second before ShowMe pops it in.
        Invoke("ShowMe", 1f);

        Singleton<AnalyticsUtils>.Instance.SendScreenEvent(gameObject.name);

        mPopupStartTime = Time.time;
        Singleton<GameManager>.Instance.popupsManager.RateUsPopupOpen = true;
    }

    private void ShowMe()
    {
        gameObject.SetActive(true);
        GetComponent<Animator>().Play("RateUsCanvasPopinAnimation");
        Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_popin, false);
    }

    private void ClosePopup()
    {
        // Step 3 has its own pop-out animation; steps 1 and 2 share the other one.
        if (mStep3.activeInHierarchy)
        {
            GetComponent<Animator>().Play("RateUsCanvasPopOut2Animation");
        }
        else
        {
            GetComponent<Animator>().Play("RateUsCanvasPopOutAnimation");
        }
        Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_popout, false);
        // Destruction waits one second so the pop-out animation can finish; RateUsPopupOpen stays
        // true until then.
        Invoke("DestroyMe", 1);

        Singleton<AnalyticsUtils>.Instance.SendScreenTiming(gameObject.name, (long)(Time.time - mPopupStartTime));
    }

    private void DestroyMe()
    {
        Singleton<GameManager>.Instance.popupsManager.RateUsPopupOpen = false;
        Destroy(gameObject);
        // Destroy takes effect only at the end of the frame, so this event is still raised from
        // the live component.
        Singleton<EventManagerScript>.Instance.TriggerEvent("event__wfruclose", null);
    }

    /// <summary>
    /// Returns whether a popup was created, so the caller can act on a skipped prompt.
    /// </summary>
    public static bool ShowRateUsDialogIfNeeded()
    {
        bool displayed = !Singleton<GameManager>.Instance.playerData.rateUs.doNotShowAgain;

        if (displayed)
        {
            Debug.Log("Showing rate us box");
            GameObject res = Resources.Load("RateUsCanvas", typeof(GameObject)) as GameObject;
            Instantiate(res);
        }
        else
        {
            Debug.Log("Not showing rate us box");
        }

        return displayed;
    }

    //UI Buttons
    public void OnYesButtonPressed()
    {
        Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_button_click, false);
        Singleton<AnalyticsUtils>.Instance.SendButtonClicked(gameObject.name, AnalyticsUtils.BUTTON__YES);

        mStep1.SetActive(false);
        mStep3.SetActive(true);
    }

    public void OnNoButtonPressed()
    {
        Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_button_click, false);

        // The flag is saved the moment No is pressed. Whichever step 2 button follows, the box
        // will not be offered again.
        Singleton<GameManager>.Instance.playerData.rateUs.doNotShowAgain = true;
        Singleton<GameManager>.Instance.SaveData();

        mStep1.SetActive(false);
        mStep2.SetActive(true);

        Singleton<AnalyticsUtils>.Instance.SendButtonClicked(gameObject.name, AnalyticsUtils.BUTTON__NO);
    }

    public void OnContactUsButtonPressed()
    {
        Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_button_click, false);
        Singleton<AnalyticsUtils>.Instance.SendButtonClicked(gameObject.name, AnalyticsUtils.BUTTON__CONTACT_US);

        SendEmailToSupport();
        ClosePopup();
    }

    /// <summary>
    /// Closes without analytics or any flag change; the flag was already saved by No.
    /// </summary>
    public void OnNoThanksButtonPressed()
    {
        Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_button_click, false);
        ClosePopup();
    }

    public void OnRateUsButtonPressed()
    {
        Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_button_click, false);
        Singleton<AnalyticsUtils>.Instance.SendButtonClicked(gameObject.name, AnalyticsUtils.BUTTON__RATE_US);

        // ClosePopup only schedules the destroy, so the save and OpenURL below still run in this
        // call.
        ClosePopup();

        Singleton<GameManager>.Instance.playerData.rateUs.doNotShowAgain = true;
        Singleton<GameManager>.Instance.SaveData();

        Application.OpenURL(AppConfigurationScript.RATE_US_ANDROID_URL);
    }

    public void OnAskMeLaterButtonPressed()
    {
        Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_button_click, false);
        Singleton<AnalyticsUtils>.Instance.SendButtonClicked(gameObject.name, AnalyticsUtils.BUTTON__ASK_LATER);
        
        ClosePopup();
    }

    public void OnNeverAskAgainButtonPressed()
    {
        Singleton<AnalyticsUtils>.Instance.SendButtonClicked(gameObject.name, AnalyticsUtils.BUTTON__NEVER_AGAIN);

        // Never again, Rate us and No all set and save the same flag; Ask me later leaves it
        // false, so the prompt can return.
        Singleton<GameManager>.Instance.playerData.rateUs.doNotShowAgain = true;
        Singleton<GameManager>.Instance.SaveData();

        ClosePopup();
    }

    void SendEmailToSupport()
    {
        string email = AppConfigurationScript.SUPPOT_EMAIL;
        string subject = MyEscapeURL("TheOfficeQuest game feedback");
        // The body holds the app version, the device unique identifier and the value returned by
        // GetFBId. Each part is escaped so it fits in the mailto query.
        string body = MyEscapeURL("Game ver: " + Application.version + ", User: " + SystemInfo.deviceUniqueIdentifier + System.Environment.NewLine + ", FiBID: " + Singleton<FirebaseUtils>.Instance.GetFBId());
        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
    }

    string MyEscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }
}
