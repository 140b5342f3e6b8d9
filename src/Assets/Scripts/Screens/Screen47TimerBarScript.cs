/*
 * Shows a countdown as a bar that shrinks to zero width. Start finds the child image named
 * UpperBarImage and records its full width. StartTimerCount resets the bar and tweens its width to
 * zero over the given seconds, then calls the caller's delegate, while StopTimerCount kills the
 * tween so it stops shrinking.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Screen47TimerBarScript : MonoBehaviour
{
    private float mCountDownTime;
    private Image mUpperBarImage;
    private float mUpperBarFullWidth;

    private Tweener mTimerTweener;

    // Start is called before the first frame update
    void Start()
    {
        Image[] ImageObjects = GetComponentsInChildren<Image>();
        for (int i = 0; i < ImageObjects.Length; i++)
        {
            if(ImageObjects[i].name == "UpperBarImage")
            {
                mUpperBarImage = ImageObjects[i];
                // Full width is read once from the layout; if several children share this name,
                // the last one found is kept.
                mUpperBarFullWidth = mUpperBarImage.rectTransform.sizeDelta.x;
            }
        }
    }    

    public void StartTimerCount(float countDownTime, Screen47Manager.GameTimerExpieredDelegate gameTimerExpieredDelegate)
    {
        // Width is restored first so every restart shrinks from full width, e.g. 400 down to 0
        // over countDownTime seconds, with height unchanged.
        mUpperBarImage.rectTransform.sizeDelta = new Vector2(mUpperBarFullWidth, mUpperBarImage.rectTransform.sizeDelta.y);
        mTimerTweener = mUpperBarImage.rectTransform.DOSizeDelta(new Vector2(0, mUpperBarImage.rectTransform.sizeDelta.y), countDownTime).OnComplete(delegate { OnTimerCountdownComplete(gameTimerExpieredDelegate); });
    }

    public void StopTimerCount()
    {
        // mTimerTweener is only assigned in StartTimerCount, so that must have run before this.
        mTimerTweener.Kill();
    }

    void OnTimerCountdownComplete(Screen47Manager.GameTimerExpieredDelegate gameTimerExpieredDelegate)
    {
        gameTimerExpieredDelegate();
    }
}
