/*
 * Shows a promotional purchase popup for an item id. ShowPopup instantiates the prefab and sets
 * mIAPItemId. Start finds the promotional text, localizes the continue button, hides the popup for
 * 0.5 seconds and sets the open flag. ShowMe picks the chapter-2 text for either chapter-2 item id
 * and the pack text for any other id. Escape or the yes button closes the popup: the flag is
 * cleared, the hide animation plays, the popup is destroyed 0.5 seconds later and the time is
 * reported.
 */
using UnityEngine;
using UnityEngine.UI;

public class PromotionalIAPCanvasScript : PopupBaseScript
{
    /// <summary>
    /// Assigned by ShowPopup right after Instantiate and read only later, in ShowMe.
    /// </summary>
    public string mIAPItemId;

    private bool mQuitAfterClose = false;
    Text mPromotionalText;

    private void Start()
    {
        Text[] texts = GetComponentsInChildren<Text>();
        for (int i = 0; i < texts.Length; i++)
        {
            if (texts[i].name == "PromotionalIAPText")
            {
                // mPromotionalText stays null if no child has this name, and ShowMe would then
                // throw.
                mPromotionalText = texts[i];
            } else if (texts[i].name == "ContinueButtonText")
            {
                texts[i].text = LangScript.getString("OPEN_SCREEN__CONTINUE_GAME");
            }
        }

        gameObject.SetActive(false);
        Invoke("ShowMe", 0.5f);

        Singleton<AnalyticsUtils>.Instance.SendScreenEvent(this.gameObject.name);
        mPopupStartTime = Time.time;

        Singleton<GameManager>.Instance.popupsManager.PromotionalIAP = true;
    }

    private void Update()
    {
        // Escape works only after ShowMe reactivates the object, since Update is not called while
        // it is inactive.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ClosePopup();
        }
    }

    public static void ShowPopup(string iAPItemId)
    {
        GameObject cameraView = (GameObject)Instantiate(Resources.Load("PromotionalIAPCanvas", typeof(GameObject)));
        cameraView.GetComponent<PromotionalIAPCanvasScript>().mIAPItemId = iAPItemId;
    }

    private void ShowMe()
    {
        // The item id is compared only to these two constants; any other id, including null, gets
        // the generic pack text.
        if (mIAPItemId == Constants.IAP_GAME_PART_2 || mIAPItemId == Constants.IAP_GAME_PART_2a)
        {
            mPromotionalText.text = LangScript.getString("OPEN_SCREEN__PROMOTIONAL_CHAPTER2");
        }
        else
        {
            mPromotionalText.text = LangScript.getString("OPEN_SCREEN__PROMOTIONAL_PACK");
        }

        gameObject.SetActive(true);
        GetComponent<Animator>().Play("PromotionalIAPShowAnimation");
        Singleton<AudioManager>.Instance.PlayGeneralSound (AudioManager.Sound_general_popout);
    }

    private void ClosePopup()
    {
        // The open flag is cleared at the start of closing, before the 0.5-second hide animation
        // ends.
        Singleton<GameManager>.Instance.popupsManager.PromotionalIAP = false;
        GetComponent<Animator>().Play("PromotionalIAPHideAnimation");
        Singleton<AudioManager>.Instance.PlayGeneralSound (AudioManager.Sound_general_popin);
        Invoke("DestroyMe", 0.5f);
        Singleton<AnalyticsUtils>.Instance.SendScreenTiming(this.gameObject.name, (long)(Time.time - mPopupStartTime));
    }

    private void DestroyMe()
    {
        Destroy(gameObject);
    }

    public void OnUIYesButtonPressed()
    {
        Singleton<AudioManager>.Instance.PlayGeneralSound (AudioManager.Sound_general_button_click);
        // The yes button is logged under the continue button id, and then the popup closes the
        // same way as Escape.
        Singleton<AnalyticsUtils>.Instance.SendButtonClicked(this.gameObject.name, AnalyticsUtils.BUTTON__CONTINUE);

        mQuitAfterClose = true;
        ClosePopup();
    }
}
