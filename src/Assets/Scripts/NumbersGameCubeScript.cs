/*
 * Drives a single cell of the numbers game: its text, background, a frame sprite and a rotatable
 * arrow sprite. Every setter first stores its value in a field and applies it only if the matching
 * component has been found. Start finds the components and then replays all stored values. As a
 * result, setters called before Start still take effect once the components exist.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;



public class NumbersGameCubeScript : MonoBehaviour
{
    #region Private Variables
    private Text mCubeTextComponent;
    private Image mCubeBackgroundComponent;
    private Image mCubeFrameImage;
    private Image mCubeArrowImage;

    private string mCubeText = string.Empty;
    private bool mShowBackground = false;
    private bool mShowFrame = false;
    private bool mShowEffect = false;
    private bool mShowArrow = false;
    private int mArrowAngle = 0;
    private bool mArrowType1 = false;
    #endregion

    // Use this for initialization
    void Start()
    {
        mCubeTextComponent = GetComponentInChildren<Text>();
        mCubeBackgroundComponent = GetComponent<Image>();

        // The frame and arrow images are told apart only by their child object names; any other
        // Image, including this object's own background, is ignored here.
        Image[] images = GetComponentsInChildren<Image>();
        for (int i = 0; i < images.Length; i++)
        {
            if (images[i].name == "NumberGameFrameImage")
            {
                mCubeFrameImage = images[i];
                // Hidden at startup; the ShowFrame call at the end of Start re-enables it if a
                // frame was requested.
                mCubeFrameImage.enabled = false;
            }
            else if (images[i].name == "NumberGameArrowImage")
            {
                mCubeArrowImage = images[i];
                mCubeArrowImage.enabled = false;
            }
        }

        //Apply the properties
        SetText(mCubeText);
        ShowBackground(mShowBackground);
        ShowFrame(mShowFrame, mShowEffect);
        ShowArrow(mShowArrow, mArrowAngle, mArrowType1);
    }

    public void SetText(string text)
    {
        mCubeText = text;
        if (mCubeTextComponent != null)
            mCubeTextComponent.text = text;
    }

    public void ShowBackground(bool bShow)
    {
        mShowBackground = bShow;
        if (mCubeBackgroundComponent != null)
            mCubeBackgroundComponent.enabled = bShow;
    }

    /// <summary>
    /// Frame sprite comes from Screen41Manager.FrameSprite; when hidden, the sprite is cleared to
    /// null as well as disabled.
    /// </summary>
    public void ShowFrame(bool bShow, bool bShowEffect = false)
    {
        mShowFrame = bShow;
        mShowEffect = bShowEffect;
        if (mCubeFrameImage != null)
        {
            mCubeFrameImage.sprite = bShow ? Screen41Manager.FrameSprite : null;
            mCubeFrameImage.enabled = bShow;

            // Blinks the frame with ten 0.15 s fades, alternating to 0 and back to 1. That gives
            // five blinks over 1.5 s, ending fully opaque. The effect starts only when the frame
            // image was found, so a call before Start records the flag and Start replays the
            // blink.
            if (bShowEffect)
            {
                var dotweenSeq = DOTween.Sequence();
                dotweenSeq.Append(mCubeFrameImage.DOFade(0, 0.15f));
                dotweenSeq.Append(mCubeFrameImage.DOFade(1, 0.15f));
                dotweenSeq.Append(mCubeFrameImage.DOFade(0, 0.15f));
                dotweenSeq.Append(mCubeFrameImage.DOFade(1, 0.15f));
                dotweenSeq.Append(mCubeFrameImage.DOFade(0, 0.15f));
                dotweenSeq.Append(mCubeFrameImage.DOFade(1, 0.15f));
                dotweenSeq.Append(mCubeFrameImage.DOFade(0, 0.15f));
                dotweenSeq.Append(mCubeFrameImage.DOFade(1, 0.15f));
                dotweenSeq.Append(mCubeFrameImage.DOFade(0, 0.15f));
                dotweenSeq.Append(mCubeFrameImage.DOFade(1, 0.15f));
            }
        }
    }

    public void ShowArrow(bool bShow, int angle, bool isType1)
    {
        mShowArrow = bShow;
        mArrowAngle = angle;
        mArrowType1 = isType1;
        if (mCubeArrowImage != null)
        {
            // Hidden gives a null sprite; shown picks ArrowSprite1 when isType1 is true, otherwise
            // ArrowSprite2.
            mCubeArrowImage.sprite = bShow ? isType1 ? Screen41Manager.ArrowSprite1 : Screen41Manager.ArrowSprite2 : null;
            // The angle is applied as a rotation about Z in degrees, even while the arrow is
            // hidden, so 90 turns the sprite a quarter turn counter-clockwise.
            mCubeArrowImage.transform.localEulerAngles = new Vector3(0, 0, angle);
            mCubeArrowImage.enabled = bShow;
        }
    }
}
