/*
 * Popup asking whether to start a new game, created by ShowPopup from a Resources prefab. On Start
 * it fills its texts, hides itself and reappears after half a second with a show animation. It
 * also marks itself open in the popups manager. Yes, No or Escape runs ClosePopup, which plays the
 * hide animation and schedules DestroyMe half a second later. DestroyMe clears the open flag and
 * raises "event_newGameQuestion" with the chosen answer.
 */
using UnityEngine;

public class NewGameQuestionScript : PopupBaseScript
{
    /// <summary>
    /// Stays false unless Yes is pressed, so Escape is reported to listeners as a No.
    /// </summary>
    private bool mYesResultSelected = false;

    #region Public Functions/Callbacks
    // Use this for initialization
    void Start()
    {
		GeneralUtilsScript.ReplaceLocalizedText("NewGameQText", LangScript.getString("NEW_GAME_QUESTION_TEXT"));
        GeneralUtilsScript.ReplaceLocalizedText("NewGameYesText", LangScript.getString("NEW_GAME_QUESTION_YES"));
        GeneralUtilsScript.ReplaceLocalizedText("NewGameNoText", LangScript.getString("NEW_GAME_QUESTION_NO"));
        
        // The popup is deactivated until ShowMe runs, and Unity does not call Update on an
        // inactive object, so Escape has no effect during the first half second.
        gameObject.SetActive(false);
        Invoke("ShowMe", 0.5f);

		Singleton<AnalyticsUtils>.Instance.SendScreenEvent(gameObject.name);
        
        mPopupStartTime = Time.time;

        Singleton<GameManager>.Instance.popupsManager.NewGameQuestionPopupOpen = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown (KeyCode.Escape))
            ClosePopup();
    }

    void ShowMe()
    {
        gameObject.SetActive(true);
        GetComponent<Animator>().Play("NewGameQuestionShowAnimation");

        Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_popin, false);
    }

    void ClosePopup()
    {
        Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_popout, false);
        GetComponent<Animator>().Play("NewGameQuestionHideAnimation");
        Invoke("DestroyMe", 0.5f);

        // The cast truncates the elapsed seconds, so a popup open for 2.9 s is reported as 2.
        Singleton<AnalyticsUtils>.Instance.SendScreenTiming(gameObject.name, (long)(Time.time - mPopupStartTime));
    }

    public static void ShowPopup()
    {
        GameObject popupPrefab = Resources.Load("NewGameQuestionCanvas", typeof(GameObject)) as GameObject;
        Instantiate(popupPrefab);
    }

    void DestroyMe()
    {
        Singleton<GameManager>.Instance.popupsManager.NewGameQuestionPopupOpen = false;

        Destroy(gameObject);
        // Listeners receive the result only after the open flag is cleared.
        Singleton<EventManagerScript>.Instance.TriggerEvent("event_newGameQuestion", mYesResultSelected);
    }

    //Called when the user pressed the popup's Yes button
    public void UIOnYesPressed()
    {
        mYesResultSelected = true;
        ClosePopup ();
    }

    //Called when the user pressed the popup's No button
    public void UIOnNoPressed()
    {
        mYesResultSelected = false;
        ClosePopup();
    }
    #endregion
}
