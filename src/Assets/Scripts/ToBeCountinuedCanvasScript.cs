/*
 * Runs a popup that asks the player for an email address to receive updates. Start fills in
 * localized text, finds and caches the child objects, hides the result line, result buttons and
 * like button, and schedules ShowMe to reveal the popup half a second later. Typing enables Send
 * only for addresses matching the email pattern. Sending stores the address through Firebase and
 * then swaps the email line for the result line and buttons. Closing plays the pop-out animation,
 * and after half a second DestroyMe clears the popup-open flag, destroys the popup and returns to
 * the main menu.
 */
using System.Text.RegularExpressions;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ToBeCountinuedCanvasScript : PopupBaseScript
{
    private Text mEmailText;
    private Button mSendButton;
    private GameObject mSpinnerContainerImage;
    private Image mSpinnerImage;
    private GameObject mSentResultLine;
    private GameObject mSentResultButtons;
    private GameObject mEmailLine;
    private GameObject mTryAgainButton;
    private GameObject mLikeUsFBButton;
    private InputField mEmailInputField;

    private Image mResultImage;
    private Text mEmailSentResultText;

    /// <summary>
    /// Holds the last value handed to OnServerEmailSentResult; it picks the success or failure text
    /// and sprite.
    /// </summary>
    private bool mEmailSent;

    private void Start()
    {
        GeneralUtilsScript.ReplaceLocalizedText("ToBeContinuedText", LangScript.getString("TO_BE_CONTINUE__TEXT"));
        GeneralUtilsScript.ReplaceLocalizedText("GetEmailUpdateText1", LangScript.getString("TO_BE_CONTINUE__GET_UPDATES1"));
        GeneralUtilsScript.ReplaceLocalizedText("GetEmailUpdateText2", LangScript.getString("TO_BE_CONTINUE__GET_UPDATES2"));
        GeneralUtilsScript.ReplaceLocalizedText("SendButtonText", LangScript.getString("TO_BE_CONTINUE__SEND"));
        GeneralUtilsScript.ReplaceLocalizedText("TryAgainButtonText", LangScript.getString("TO_BE_CONTINUE__TRY_AGAIN"));
        GeneralUtilsScript.ReplaceLocalizedText("MainMenuButtonText", LangScript.getString("TO_BE_CONTINUE__MAIN_MENU"));

        mLikeUsFBButton = GameObject.Find("LikeUsFBButton");
        mLikeUsFBButton.SetActive(false);

        mEmailText = GameObject.Find("EmailText").GetComponent<Text>();
        mSendButton = GameObject.Find("SendButton").GetComponent<Button>();
        mSendButton.interactable = false;
        mSpinnerContainerImage = GameObject.Find("SpinnerContainerImage");
        mSpinnerImage = GameObject.Find("SpinnerImage").GetComponent<Image>();
        mSpinnerImage.enabled = false;
        mEmailInputField = GameObject.Find("EmailInputField").GetComponent<InputField>();
        mTryAgainButton = GameObject.Find("TryAgainButton");

        mSentResultLine = GameObject.Find("SentResultLine");
        mResultImage = mSentResultLine.GetComponentInChildren<Image>();
        mEmailSentResultText = mSentResultLine.GetComponentInChildren<Text>();
        mSentResultLine.SetActive(false);
        mSentResultButtons = GameObject.Find("SentResultButtons");
        mSentResultButtons.SetActive(false);
        mEmailLine = GameObject.Find("EmailLine");

        // The popup starts hidden so ShowMe can make it active and play the pop-in animation after
        // the 0.5 second delay.
        gameObject.SetActive(false);
        Invoke("ShowMe", 0.5f);
        Singleton<AnalyticsUtils>.Instance.SendScreenEvent(gameObject.name);
        mPopupStartTime = Time.time;
        // This flag stays true until DestroyMe clears it, including during the half-second
        // pop-out.
        Singleton<GameManager>.Instance.popupsManager.ToBeContinuesPopupOpen = true;
    }

    private void ShowMe()
    {
        gameObject.SetActive(true);
        GetComponent<Animator>().Play("ToBeContinuesPopInAnimation");
        Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_popin);
    }

    private void ClosePopup()
    {
        mLikeUsFBButton.SetActive(false);
        GetComponent<Animator>().Play("ToBeContinuesPopOutAnimation");
        Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_popout);
        // The delay lets the pop-out animation play before DestroyMe removes the object.
        Invoke("DestroyMe", 0.5f);
        // The elapsed time is cast to long, so it is sent in whole seconds with the fraction
        // dropped.
        Singleton<AnalyticsUtils>.Instance.SendScreenTiming(gameObject.name, (long)(Time.time - mPopupStartTime));
    }

    private void DestroyMe()
    {
        Singleton<GameManager>.Instance.popupsManager.ToBeContinuesPopupOpen = false;
        Destroy(gameObject);
        Singleton<ScreensManager>.Instance.GoToMainMenu();
    }

    private static Regex ValidEmailRegex = CreateValidEmailRegex();

    private static Regex CreateValidEmailRegex()
    {
        // The local part is either a quoted string or a run of allowed characters with no leading,
        // trailing or doubled dots. The domain must start and end with a letter or digit and end
        // in a dot followed by at least two letters. Because the domain needs at least two
        // characters before that dot, "bc.co" passes but "b.co" does not.
        string pattern = @"^(?!\.)(""([^""\r\\]|\\[""\r\\])*""|"
                              + @"([-a-z0-9!#$%&'*+/=?^_`{|}~]|(?<!\.)\.)*)(?<!\.)"
                              + "@" + @"[a-zA-Z0-9][\w\.-]*[a-zA-Z0-9]\.[a-zA-Z][a-zA-Z\.]*[a-zA-Z]$";
        return new Regex(pattern, RegexOptions.IgnoreCase);
    }

    private bool EmailIsValid(string emailAddress)
    {
        bool valid = ValidEmailRegex.IsMatch(emailAddress);
        Debug.Log("Is valid: " + emailAddress + ", " + valid);
        return valid;
    }

    private void Update()
    {
        if (mSpinnerImage.enabled)
        {
            // Spins the loading image at 100 degrees per second while a send is in progress.
            mSpinnerImage.transform.Rotate(Vector3.forward, 100 * Time.deltaTime);
        }
    }

    private void OnEmailInputValueChange()
    {
        // Send stays disabled until the current input text matches the email pattern.
        mSendButton.interactable = EmailIsValid(mEmailInputField.text) ? true : false;
    }

    private void OnSendEmail()
    {
        mSpinnerImage.enabled = true;
        mSendButton.interactable = false;

        Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_button_click);
        Singleton<AnalyticsUtils>.Instance.SendButtonClicked(gameObject.name, AnalyticsUtils.BUTTON__SEND_EMAIL);

        // The address is read from the EmailText label rather than from the input field.
        Singleton<FirebaseUtils>.Instance.SetRemoteDBUserEmail(mEmailText.text);

        // The result handler is called straight away with true, so the success branch runs after
        // the write.
        OnServerEmailSentResult(true);
    }

    private void OnServerEmailSentResult(object obj)
    {
        // The argument is unboxed to bool, so any value that is not a boxed bool throws
        // InvalidCastException.
        mEmailSent = (bool)obj;
        mSentResultLine.SetActive(true);
        mSentResultButtons.SetActive(true);
        mSpinnerImage.enabled = false;

        mEmailLine.SetActive(false);

        if (mEmailSent)
        {
            mEmailSentResultText.text = LangScript.getString("TO_BE_CONTINUE__EMAIL_SENT");

            mTryAgainButton.SetActive(false);
            // Loads the result sprite by resource name from a Resources folder.
            mResultImage.sprite = Resources.Load<Sprite>("X_Y_0001");

            mLikeUsFBButton.SetActive(true);
        }
        else
        {
            mEmailSentResultText.text = LangScript.getString("TO_BE_CONTINUE__EMAIL_SENT_FAIL");
            mResultImage.sprite = Resources.Load<Sprite>("X_Y_0002");
        }
    }

    public void OnMainMenuButonPressed()
    {
        Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_button_click);
        ClosePopup();
    }

    public void OnTryAgainButtonPressed()
    {
        Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_button_click);

        mSentResultLine.SetActive(false);
        mSentResultButtons.SetActive(false);
        // Send is re-enabled without running the email check again.
        mSendButton.interactable = true;
        mEmailLine.SetActive(true);
    }

    public void OnUIFBLikeButtonPressed()
    {
        Application.OpenURL(AppConfigurationScript.FACEBOOK_LIKE_URL);
        Singleton<AnalyticsUtils>.Instance.SendButtonClicked(gameObject.name, AnalyticsUtils.BUTTON__LIKE_US_FB);
    }
}
