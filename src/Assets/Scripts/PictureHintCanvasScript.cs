/*
 * Shows a picture hint chosen by index as a popup. ShowPopup instantiates the prefab and sets
 * mHintIndex before Start runs. Start then finds the image and label, loads the hint sprite, hides
 * the popup and sets its open flag. ShowMe reveals the popup 0.25 seconds later, and Escape or the
 * X button closes it. Closing plays the hide animation, and DestroyMe, 0.5 seconds later, clears
 * the flag and raises event__pictureHintPopupClosed.
 */
using UnityEngine;
using UnityEngine.UI;

public class PictureHintCanvasScript : PopupBaseScript
{
    /// <summary>
    /// Written by ShowPopup right after Instantiate, which comes before Start reads it to pick the
    /// sprite.
    /// </summary>
    public int mHintIndex;

    private Image mHintImage;
    private Text mTempLabel;
    private Animator mAnimator;

    private void Start()
    {
        mAnimator = GetComponent<Animator>();

        Image[] parts = GetComponentsInChildren<Image>(); 
        for (int i = 0; i < parts.Length; i++) 
        {
            if (parts[i].name == "HintImage") 
            {
                mHintImage = parts [i];
            }
        }

        Text[] texts = GetComponentsInChildren<Text>(); 
        for (int i = 0; i < texts.Length; i++) 
        {
            if (texts[i].name == "LabelText") 
            {
                mTempLabel = texts [i];
            }
        }

        // The popup stays hidden until ShowMe reactivates it and plays the show animation.
        gameObject.SetActive(false);
        Invoke("ShowMe", 0.25f);

        Singleton<AnalyticsUtils>.Instance.SendScreenEvent(this.gameObject.name);
        mPopupStartTime = Time.time;

        mTempLabel.text = string.Empty;
        // "D4" pads the index to four digits, so index 7 loads Hints/hint0007.
        string imageName = "Hints/hint" + mHintIndex.ToString("D4");
        mHintImage.sprite = Resources.Load<Sprite>(imageName);

        Singleton<GameManager>.Instance.popupsManager.PictureHintPopupOpen = true;
    }

    private void Update()
    {
        // Update runs only while the object is active, so Escape has no effect before ShowMe.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ClosePopup();
        }
    }

    private void ShowMe()
    {
        gameObject.SetActive(true);
        mAnimator.Play("PictureHintCanvasShowMessageAnimation");
        Singleton<AudioManager>.Instance.PlayGeneralSound (AudioManager.Sound_general_popin);
    }

    public static void ShowPopup(int hintIndex)
    {
        GameObject cameraView = (GameObject)Instantiate(Resources.Load("PictureHintCanvas", typeof(GameObject)));
        cameraView.GetComponent<PictureHintCanvasScript>().mHintIndex = hintIndex;
    }

	public void OnXButtonClick()
	{
		ClosePopup ();
	}
        
    private void ClosePopup()
    {
        mAnimator.Play("PictureHintCanvasHideMessageAnimation");
        Singleton<AudioManager>.Instance.PlayGeneralSound (AudioManager.Sound_general_popout);
        Invoke("DestroyMe", 0.5f);
        // The reported time is measured when closing starts, before the 0.5-second hide delay.
        Singleton<AnalyticsUtils>.Instance.SendScreenTiming(this.gameObject.name, (long)(Time.time - mPopupStartTime));
    }

    private void DestroyMe()
    {
        Singleton<GameManager>.Instance.popupsManager.PictureHintPopupOpen = false;
        Destroy(gameObject);
        // The closed event is raised after the open flag has been cleared.
        Singleton<EventManagerScript>.Instance.TriggerEvent("event__pictureHintPopupClosed", null);
    }
}
