/*
 * Shows the privacy policy consent popup. Start localizes its four texts, hides the popup for one
 * second and sets the popup-open flag. Agreeing clears the flag, plays the pop-out animation, logs
 * the click and time, and raises event_privacyPopupClosed at once. It then destroys the popup one
 * second later. The license and privacy buttons open their configured URLs and log the click
 * without closing the popup.
 */
using UnityEngine;

public class PricavyPolicyScript : PopupBaseScript
{
    private void Start()
    {
        GeneralUtilsScript.ReplaceLocalizedText("PrivacyPolicyText", LangScript.getString("PRIVACY_POLICY__TEXT"));
        GeneralUtilsScript.ReplaceLocalizedText("AgreeButtonText", LangScript.getString("PRIVACY_POLICY__AGREE"));
        GeneralUtilsScript.ReplaceLocalizedText("PrivacyPolicyButtonText", LangScript.getString("PRIVACY_POLICY__PRIVACY_BUTTON"));
        GeneralUtilsScript.ReplaceLocalizedText("LicenseAgreementButtonText", LangScript.getString("PRIVACY_POLICY__LICENSE_BUTTON"));

        gameObject.SetActive(false);
        // The popup appears one second after Start, through ShowMe.
        Invoke("ShowMe", 1f);

        Singleton<AnalyticsUtils>.Instance.SendScreenEvent(this.gameObject.name);
        mPopupStartTime = Time.time;

        Singleton<GameManager>.Instance.popupsManager.PrivacyPolicyPopupOpen = true;
    }

    public void OnUIAcceptButtonPressed()
    {
        // The flag is cleared as soon as the button is pressed, a full second before the object is
        // destroyed.
        Singleton<GameManager>.Instance.popupsManager.PrivacyPolicyPopupOpen = false;
        Singleton<AudioManager>.Instance.PlayGeneralSound (AudioManager.Sound_general_button_click);
        GetComponent<Animator>().Play("PrivacyPolicyCanvasPopIOutAnimation");
		Singleton<AudioManager>.Instance.PlayGeneralSound (AudioManager.Sound_general_popin);
        // This one-second delay lets the pop-out animation play before DestroyMe runs.
        Invoke("DestroyMe", 1);

        Singleton<AnalyticsUtils>.Instance.SendButtonClicked(this.gameObject.name, AnalyticsUtils.BUTTON__AGREE);
        Singleton<AnalyticsUtils>.Instance.SendScreenTiming(this.gameObject.name, (long)(Time.time - mPopupStartTime));
        // Listeners are told the popup closed while it is still animating out.
        Singleton<EventManagerScript>.Instance.TriggerEvent("event_privacyPopupClosed", null);
    }

    private void ShowMe()
    {
        gameObject.SetActive(true);
        GetComponent<Animator>().Play("PrivacyPolicyCanvasPopInAnimation");
        Singleton<AudioManager>.Instance.PlayGeneralSound (AudioManager.Sound_general_popout);
    }

    private void DestroyMe()
    {
        Destroy(gameObject);
    }

    public void OnUILicenseAgreementButtonPressed()
    {
        Singleton<AudioManager>.Instance.PlayGeneralSound (AudioManager.Sound_general_button_click);
        Singleton<AnalyticsUtils>.Instance.SendButtonClicked(this.gameObject.name, AnalyticsUtils.BUTTON__LICENSE_AGREEMENT);
        // Opens the license page outside the app; the popup stays open and must still be accepted.
        Application.OpenURL(AppConfigurationScript.LICENCE_AGREEMENT_URL);
    }

    public void OnUIPrivayPolicyButtonPressed()
    {
        Singleton<AudioManager>.Instance.PlayGeneralSound (AudioManager.Sound_general_button_click);
        Singleton<AnalyticsUtils>.Instance.SendButtonClicked(this.gameObject.name, AnalyticsUtils.BUTTON__PRIVACY_POLICY);
        // Opens the privacy policy page outside the app; the popup stays open.
        Application.OpenURL(AppConfigurationScript.PRIVACY_POLICY_UTL);
    }
}
