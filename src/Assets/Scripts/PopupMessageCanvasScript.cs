/*
 * Shows a text message as a popup. ShowPopup instantiates the prefab and sets messageText, and
 * Start copies it into the child Text and hides the object. ShowMe, after 0.25 seconds,
 * reactivates the object, applies the text again and plays the show animation.
 * ShowAnimationFinished destroys the popup, so the message lasts as long as that animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupMessageCanvasScript : PopupBaseScript
{
    /// <summary>
    /// Found as the first child Text, so the prefab's message label must come before any other
    /// Text.
    /// </summary>
    private Text mMessageTextComponent;

    public string messageText;

    private void Start()
    {
        mMessageTextComponent = GetComponentInChildren<Text>();
        // The text is read in Start, so it picks up the value ShowPopup assigned right after
        // Instantiate.
        mMessageTextComponent.text = messageText;

        gameObject.SetActive(false);
        Invoke("ShowMe", 0.25f);

        Singleton<AnalyticsUtils>.Instance.SendScreenEvent(this.gameObject.name);
        mPopupStartTime = Time.time;
    }

    private void ShowMe()
    {
        gameObject.SetActive(true);

        mMessageTextComponent.text = messageText;
        GetComponent<Animator>().Play("PopupMessageCanvasShowMessageAnimation");
    }

    public static void ShowPopup(string message)
    {
        GameObject cameraView = (GameObject)Instantiate(Resources.Load("PopupMessageCanvas", typeof(GameObject)));
        cameraView.GetComponent<PopupMessageCanvasScript>().messageText = message;
    }

    public void ShowAnimationFinished()
    {
        Destroy(gameObject);
    }
}
