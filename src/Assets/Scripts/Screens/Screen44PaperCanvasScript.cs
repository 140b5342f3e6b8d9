/*
 * Pops up a paper canvas loaded from Resources: ShowPopup instantiates it and plays a sound, Start
 * scales its container in from zero, and OnClose scales it out, then destroys it and raises a
 * closed event.
 */
using UnityEngine;
using DG.Tweening;

public class Screen44PaperCanvasScript : MonoBehaviour 
{
	private RectTransform mContainerRT;

	void Start () 
	{
		mContainerRT = GameObject.Find("PaperCanvasContainer").GetComponent<RectTransform>();
		mContainerRT.localScale = Vector2.zero;
		mContainerRT.transform.DOScale(Vector2.one, 0.4f).SetEase(Ease.OutBack);
	}

	public static void ShowPopup()
	{
		Object.Instantiate(Resources.Load("PaperCanvas", typeof(GameObject)));
		Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_news_enter);
	}

	public void OnClose()
	{
		// Destruction waits for the 0.4s shrink to finish, through OnComplete.
		mContainerRT.transform.DOScale(Vector2.zero, 0.4f).SetEase(Ease.InBack).OnComplete(OnPopOutComplete);
		Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_news_exit);
	}

	private void OnPopOutComplete()
	{
		Destroy(this.gameObject);
		Singleton<EventManagerScript>.Instance.TriggerEvent("event_paperCanvasClosed", null);
	}
}
