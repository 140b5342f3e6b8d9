/*
 * Runs a share popup. The static ShowPopup loads the "FBShareCanvas" prefab from Resources and
 * sets its share index. Start then loads the matching selfie sprite, hides the popup and
 * reactivates it 0.25 s later in ShowMe. ShowMe plays the show animation and subscribes to
 * "event_shareComplete". ClosePopup unsubscribes, plays the hide animation and destroys the object
 * 0.5 s later, clearing the open flag in the shared popups manager.
 */
using UnityEngine;
using UnityEngine.UI;


public class FBShareCanvasScript : PopupBaseScript {
	
	/// <summary>
	/// Set by ShowPopup right after Instantiate and before Start runs. It picks the sprite and is
	/// the value passed to MakeShare.
	/// </summary>
	[HideInInspector]
	public int mShareIndex = 0;

	private Image mShareImage;
	private Animator mAnimator;

	// Use this for initialization
	void Start () {

		mAnimator = GetComponent<Animator> ();

		Image[] tImages = GetComponentsInChildren<Image>();
		for(int i=0; i<tImages.Length; i++)
		{
			// Expects one child Image named "SelfiePicImage". If there are several, the last one
			// found wins.
			if(tImages[i].name == "SelfiePicImage")
			{
				mShareImage = tImages [i];
			}
		}

		GeneralUtilsScript.ReplaceLocalizedText ("ShareButtonText", LangScript.getString ("FB_SHARE__SHARE"));
		gameObject.SetActive (false);
		Invoke ("ShowMe", 0.25f);
		AnalyticsUtils.Instance.SendScreenEvent (gameObject.name);
		mPopupStartTime = Time.time;

		string shareImageName = "FBShare/Selfie_";
		// "D2" pads to two digits, so index 3 gives "FBShare/Selfie_03" and index 12 gives
		// "FBShare/Selfie_12".
		shareImageName = shareImageName+mShareIndex.ToString("D2");
		mShareImage.sprite = Resources.Load<Sprite>(shareImageName);
		GameManager.Instance.popupsManager.FBSharePopupOpen = true;

	}
	
	// Update is called once per frame
	void Update () 
	{
		//android back button pressed
		if (Input.GetKeyDown (KeyCode.Escape))
			ClosePopup ();

	}

	void ShowMe ()
	{
		gameObject.SetActive (true);
		mAnimator.Play ("FBSharePopupShowAnimation");
		AudioManager.Instance.PlayGeneralSound (AudioManager.Sound_general_popin);
		EventManagerScript.Instance.StartListening("event_shareComplete", OnShareCompleted);
	}

	void OnShareCompleted(object obj)
	{
		ClosePopup ();
	}

	public static void ShowPopup(int shareIndex)
	{
		GameObject popUp = (GameObject) Instantiate(Resources.Load("FBShareCanvas", typeof(GameObject))); 
		popUp.GetComponent<FBShareCanvasScript>().mShareIndex = shareIndex;
	}

	//button event
	public void OnUIShareButtonPressed()
	{
		FBUtils.Instance.MakeShare (mShareIndex);
	}

	//button event
	public void OnXButtonClick()
	{
		ClosePopup ();
	}

	void ClosePopup()
	{
		EventManagerScript.Instance.StopListening("event_shareComplete", OnShareCompleted);
		mAnimator.Play ("FBSharePopupHideAnimation");
		AudioManager.Instance.PlayGeneralSound (AudioManager.Sound_general_popout);
		Invoke ("DestroyMe", 0.5f);
		// The elapsed time is cast to long and truncated to whole seconds, so 3.8 s is sent as 3.
		AnalyticsUtils.Instance.SendScreenTiming (gameObject.name, (long)((Time.time-mPopupStartTime)));
	}

	void DestroyMe()
	{
		// The open flag stays set until the hide animation has had its 0.5 s.
		GameManager.Instance.popupsManager.FBSharePopupOpen = false;
		Destroy (gameObject);
	}
}
