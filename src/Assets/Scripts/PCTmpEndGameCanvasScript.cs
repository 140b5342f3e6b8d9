/*
 * Plays a timed ending sequence as a popup and then returns to the main menu. Start localizes the
 * credit titles, logs the screen, records the open time and sets the popup-open flag before
 * starting the coroutine. The coroutine alternates two Image components: it loads the next sprite
 * into one image, fades it in over the other, and sends the other to the back. Credit text groups
 * switch in step with the images, and a thank-you text fades in and out at the end. ClosePopup
 * schedules DestroyMe, which clears the flag set in Start, destroys the popup and goes to the main
 * menu.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

public class PCTmpEndGameCanvasScript : PopupBaseScript {

	public Image BKImage;
	public Text DevText1;
	public Text DevText2;

	public Text MusicText1;
	public Text MusicText2;

	public Text ArtText1;
	public Text ArtText2;
	public Text ArtText3;

	public Text ThankYouText;

	public Image firstImage;
	public Image secondImage;

	void Start() {
		GeneralUtilsScript.ReplaceLocalizedText("PCDevelopmentTitle", LangScript.getString("OPEN_SCREEN__DEVELOPER_TITLE"));
		GeneralUtilsScript.ReplaceLocalizedText("PCMusicTitle", LangScript.getString("OPEN_SCREEN__MUSIC_TITLE"));
		GeneralUtilsScript.ReplaceLocalizedText("PCArtTitle", LangScript.getString("OPEN_SCREEN__ART_TITLE"));

		GeneralUtilsScript.ReplaceLocalizedText("ThankYouText", LangScript.getString("TO_BE_CONTINUE__THANK_YOU"));

		Singleton<AnalyticsUtils>.Instance.SendScreenEvent (gameObject.name);
		// Read back in ClosePopup to report how long the sequence was on screen.
		mPopupStartTime = Time.time;
        // Stays true for the whole sequence until DestroyMe clears it.
        Singleton<GameManager>.Instance.popupsManager.PCTmpEndGamePopupOpen = true;

		StartCoroutine (PlayEndSequnce ());
	}

	IEnumerator PlayEndSequnce()
	{
		// Both images start hidden and every credit text starts fully transparent, so later DOFade
		// calls, which tween only alpha, reveal them.
		firstImage.enabled = false;
		secondImage.enabled = false;

		ArtText1.color = new Color (0, 0, 0, 0);
		ArtText2.color = new Color (0, 0, 0, 0);
		ArtText3.color = new Color (0, 0, 0, 0);

		MusicText1.color = new Color (0, 0, 0, 0);
		MusicText2.color = new Color (0, 0, 0, 0);

		DevText1.color = new Color (0, 0, 0, 0);
		DevText2.color = new Color (0, 0, 0, 0);

		// This 3-second fade runs while the coroutine waits 5 seconds, so the background is fully
		// shown before the first image appears.
		BKImage.DOFade (1, 3).SetEase (Ease.OutCubic);
		// The sprite is loaded while the image is still disabled, so it is ready when the image is
		// enabled.
		firstImage.sprite = Resources.Load<Sprite> ("pc_end_1");

		yield return new WaitForSeconds (5f);

		//start outro music
		Singleton<AudioManager>.Instance.PlayBackgroundMusicScreen(-1, 1f, false);

		// Alpha is set to 0 before enabling so the image fades in instead of appearing at full
		// opacity.
		firstImage.color = new Color (1, 1, 1, 0);
		firstImage.enabled = true;
		firstImage.DOFade (1, 0.5f);
		secondImage.sprite = Resources.Load<Sprite> ("pc_end_2");

		yield return new WaitForSeconds (6f);

		firstImage.DOFade (0, 0.5f);

		// The fade-out takes 0.5 s, which leaves 1 s of empty background before the second image
		// comes in.
		yield return new WaitForSeconds (1.5f);

		secondImage.color = new Color (1, 1, 1, 0);
		secondImage.enabled = true;
		secondImage.DOFade (1, 0.5f);
		firstImage.sprite = Resources.Load<Sprite> ("pc_end_3");

		yield return new WaitForSeconds (3.5f);

		// From here each step fades the image holding the newer sprite in on top, then moves the
		// other image to first sibling so it draws behind and can take the next sprite.
		firstImage.color = new Color (1, 1, 1, 0);
		firstImage.DOFade (1, 0.5f);
		secondImage.transform.SetAsFirstSibling ();

		yield return new WaitForSeconds (3.5f);

		secondImage.sprite = Resources.Load<Sprite> ("pc_end_4");
		secondImage.color = new Color (1, 1, 1, 0);
		secondImage.DOFade (1, 0.5f);
		firstImage.transform.SetAsFirstSibling ();
		ArtText1.DOFade (1, 0.5f);
		ArtText2.DOFade (1, 0.5f);
		ArtText3.DOFade (1, 0.5f);

		yield return new WaitForSeconds (4f);

		firstImage.sprite = Resources.Load<Sprite> ("pc_end_5");
		firstImage.color = new Color (1, 1, 1, 0);
		firstImage.DOFade (1, 0.5f);
		secondImage.transform.SetAsFirstSibling ();

		// A zero-duration DOFade switches the text groups instantly; only the new images
		// cross-fade.
		ArtText1.DOFade (0, 0);
		ArtText2.DOFade (0, 0);
		ArtText3.DOFade (0, 0);

		DevText1.DOFade (1, 0);
		DevText2.DOFade (1, 0);

		yield return new WaitForSeconds (3.5f);

		secondImage.sprite = Resources.Load<Sprite> ("pc_end_6");
		secondImage.color = new Color (1, 1, 1, 0);
		secondImage.DOFade (1, 0.5f);
		firstImage.transform.SetAsFirstSibling ();

		DevText1.DOFade (0, 0);
		DevText2.DOFade (0, 0);

		MusicText1.DOFade (1, 0.5f);
		MusicText2.DOFade (1, 0.5f);

		yield return new WaitForSeconds (3.5f);

		firstImage.sprite = Resources.Load<Sprite> ("pc_end_7");
		firstImage.color = new Color (1, 1, 1, 0);
		firstImage.DOFade (1, 0.5f);
		secondImage.transform.SetAsFirstSibling ();

		MusicText1.DOFade (0, 0);
		MusicText2.DOFade (0, 0);

		yield return new WaitForSeconds (3.8f);

		secondImage.sprite = Resources.Load<Sprite> ("pc_end_8");
		secondImage.color = new Color (1, 1, 1, 0);
		secondImage.DOFade (1, 0.5f);
		firstImage.transform.SetAsFirstSibling ();

		yield return new WaitForSeconds (3f);

		// firstImage is made transparent at once, so only secondImage remains and fades out over 3
		// seconds.
		firstImage.color = new Color (1, 1, 1, 0);
		secondImage.DOFade (0, 3f);

		yield return new WaitForSeconds (3f);

		ThankYouText.DOFade (1, 1f).SetEase (Ease.OutCubic);

		yield return new WaitForSeconds (3f);

		ThankYouText.DOFade (0, 1f).SetEase (Ease.OutCubic);

		yield return new WaitForSeconds (3f);

		// The waits add up to 5+6+1.5+3.5+3.5+4+3.5+3.5+3.8+3+3+3+3 = 46.3 seconds before
		// ClosePopup runs.
		ClosePopup();
	}

	private void ClosePopup() {
		// Invoke looks the method up by name, so renaming DestroyMe breaks this call without a
		// compile error.
		Invoke("DestroyMe", 0.5f);
		// The cast to long truncates, so a 46.8-second viewing is reported as 46.
		Singleton<AnalyticsUtils>.Instance.SendScreenTiming(gameObject.name, (long)(Time.time - mPopupStartTime));
	}

	private void DestroyMe() {
		Singleton<GameManager>.Instance.popupsManager.PCTmpEndGamePopupOpen = false;
		Destroy(gameObject);
		// The popup-open flag is cleared before the scene changes to the main menu.
		Singleton<ScreensManager>.Instance.GoToMainMenu();
	}
}
