/*
 * Shows a blocking message in the scene's BlockMessageText element and sends a screen event with
 * this object's name on Start; a message may arrive before or after Start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BlockUserCanvasScript : MonoBehaviour {

	private Text mMessageText;
	private string mMessageToShow;

	private void Start () {
		mMessageText = GameObject.Find("BlockMessageText").GetComponent<Text>();
		mMessageText.text = mMessageToShow;
		Singleton<AnalyticsUtils>.Instance.SendScreenEvent(gameObject.name);
	}

	public void SetMessage(string message) {
		mMessageToShow = message;
		// Before Start the text component is not looked up yet, so the message is only stored and
		// Start copies it in.
		if(mMessageText != null) {
			mMessageText.text = mMessageToShow;
		}
	}
}
