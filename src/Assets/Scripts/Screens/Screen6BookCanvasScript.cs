/*
 * Shows a popup book that grows in when the object starts, lets the arrow buttons step through
 * five page sprites, and shrinks out on close. Start finds the container and page image that the
 * other methods use. SetOnBookClosed stores a callback, which runs once the shrink tween has
 * finished.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Screen6BookCanvasScript : MonoBehaviour {
    private GameObject mBookContainer;
    private Image mBookCurrentImage;
    private int mCurrentPageIndex;
    private Screen6Manager.BookClosedDelegate mBookCloseDelegate;

    void Start () {
        mBookContainer = GameObject.Find("BookContainer");
        mBookCurrentImage = GameObject.Find("BookCurrentImage").GetComponent<Image>();
        // Starting at zero scale lets PopupIn's tween grow the book from nothing.
        mBookContainer.transform.localScale = Vector2.zero;

        PopupIn();
    }

    private void PopupIn() {
        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s6_book_book_up);
        mBookContainer.transform.DOScale(1.7f, 0.3f).SetEase(Ease.InOutCubic);
    }

    private void PopOut() {
        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s6_book_down);
        mBookContainer.transform.DOScale(0, 0.3f).SetEase(Ease.InOutCubic).OnComplete(new TweenCallback(OnPopupOutFinished));
    }

    private void OnPopupOutFinished() {
        // Unity defers Destroy to the end of the frame, so the callback below still runs.
        Destroy(gameObject);
        mBookCloseDelegate();
    }

    public void OnUIBookRightArrowPress() {
        // The index stays between 0 and 4, giving five pages.
        if (mCurrentPageIndex < 4) {
            mCurrentPageIndex++;
            ShowCurrentPage();
        }
    }

    public void OnUIBookLefttArrowPress() {
        if (mCurrentPageIndex > 0) {
            mCurrentPageIndex--;
            ShowCurrentPage();
        }
    }

    private void ShowCurrentPage() {
        // The index is offset by one, so index 2 loads "book/pages0003".
        mBookCurrentImage.sprite = Resources.Load<Sprite>("book/pages000" + (mCurrentPageIndex + 1));
        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s6_book_turnPaper);
    }

    public void OnUIBookClosePress() {
        PopOut();
    }

    public void SetOnBookClosed(Screen6Manager.BookClosedDelegate bookCloseDelegate) {
        mBookCloseDelegate = bookCloseDelegate;
    }
}
