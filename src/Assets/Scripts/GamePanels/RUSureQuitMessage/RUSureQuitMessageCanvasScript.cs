/*
 * Shows a quit-confirmation popup. ShowPopup loads the prefab from Resources and instantiates it.
 * Start localizes the texts, hides the popup, brings it back half a second later with the show
 * animation, and marks it open in the popups manager. Yes, No and Escape all go through
 * ClosePopup, which plays the hide animation and schedules DestroyMe. Half a second later,
 * DestroyMe raises the quit-after-close event with the player's choice and destroys the popup.
 */
using UnityEngine;

public class RUSureQuitMessageCanvasScript : PopupBaseScript
{
    /// <summary>
    /// Set by the Yes and No handlers just before ClosePopup. Escape leaves it unchanged, so it
    /// stays false unless Yes was pressed.
    /// </summary>
    private bool mQuitAfterClose;

    // Use this for initialization
    void Start()
    {
        /// Localized all the texts in Ui...
        GeneralUtilsScript.ReplaceLocalizedText("RUSureText", LangScript.getString("RUSURE_MESSAGE__RUSURE"));
        GeneralUtilsScript.ReplaceLocalizedText("NoButtonText", LangScript.getString("RUSURE_MESSAGE__NO"));
        GeneralUtilsScript.ReplaceLocalizedText("YesButtonText", LangScript.getString("RUSURE_MESSAGE__YES"));

        // hide all the gameobject
        gameObject.SetActive(false);
        // ShowMe re-activates the object after 0.5 s and plays the show animation and pop-out
        // sound.
        Invoke("ShowMe", 0.5f);

        Singleton<AnalyticsUtils>.Instance.SendScreenEvent(gameObject.name);
        mPopupStartTime = Time.time;
        Singleton<GameManager>.Instance.popupsManager.RUSureExitPopupOpen = true;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape closes like No, but without the click sound or the button analytics.
            ClosePopup();
        }
    }

    public static void ShowPopup()
    {
        GameObject res = Resources.Load("RUSureQuitMessageCanvas", typeof(GameObject)) as GameObject;
        Instantiate(res);
    }

    private void ShowMe()
    {
        gameObject.SetActive(true);
        GetComponent<Animator>().Play("RUSureQuitMessageShowAnimation");
        Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_popout, false);
    }

    private void ClosePopup()
    {
        // The open flag is cleared when closing starts, not when the object is destroyed half a
        // second later.
        Singleton<GameManager>.Instance.popupsManager.RUSureExitPopupOpen = false;
        GetComponent<Animator>().Play("RUSureQuitMessageHideAnimation");
        Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_popin, false);
        
        Invoke("DestroyMe", 0.5f);
        // Reports whole seconds shown, truncated by the cast; for example, 3.7 s is sent as 3.
        Singleton<AnalyticsUtils>.Instance.SendScreenTiming(gameObject.name, (long)(Time.time - mPopupStartTime));
    }

    private void DestroyMe()
    {
        // Listeners get the Yes/No outcome as the event argument; this popup does not quit the
        // application itself.
        Singleton<EventManagerScript>.Instance.TriggerEvent("event__quitAfterClose", mQuitAfterClose);
        Destroy(gameObject);
    }

    public void OnUIYesButtonPressed()
    {
        Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_button_click, false);
        Singleton<AnalyticsUtils>.Instance.SendButtonClicked(gameObject.name, AnalyticsUtils.BUTTON__YES);

        mQuitAfterClose = true;
        ClosePopup();
    }

    public void OnUINoButtonPressed()
    {
        Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_button_click, false);
        Singleton<AnalyticsUtils>.Instance.SendButtonClicked(gameObject.name, AnalyticsUtils.BUTTON__NO);

        mQuitAfterClose = false;
        ClosePopup();
    }
}
