/*
 * Drives a UI hint image through a timed state machine. A call to ShowHintCircle arms a start
 * delay, after which the image grows and fades in over FADE_TIME and then holds. On request it
 * shrinks and fades out before its object is destroyed. Calls that arrive before Start are
 * remembered and replayed once Start has fetched the Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class BHintsBase : MonoBehaviour {

    protected STATE_ENUM mState;
    protected float mTimeCounter = 0;
    protected float mStartTime = 0;
    /// <summary>
    /// Set by Start; until then ShowHintCircle only stores its arguments and sets mPendingStart.
    /// </summary>
    protected bool bStarted = false;
    protected bool mPendingStart = false;
    protected bool mWaitingForDestroy = false;
    protected static float FADE_TIME = .3f;
    protected static float ROTATE_SPEED = 100;
    protected int mParam = 0;

    protected enum STATE_ENUM
    {
        WaitForStart,
        Start,
        FadeIn,
        Working,
        FadeOut,
        End
    };

    protected Image hintImage;

	public BHintsBase()
	{
	}

	// Use this for initialization
	protected virtual void Start () {
        hintImage = GetComponent<Image>();
        mState = STATE_ENUM.WaitForStart;
	    bStarted = true;
        if (mPendingStart)
        {
            ShowHintCircle(mStartTime, mParam);
        }
	}
		
	// Update is called once per frame
	protected virtual void Update ()
    {
        if (mState == STATE_ENUM.Start)
        {
            // Counts up to the delay given to ShowHintCircle, then restarts the counter for the
            // fade-in.
            mTimeCounter += Time.deltaTime;
            if (mTimeCounter >= mStartTime)
            {
                mTimeCounter = 0f;
                mState = STATE_ENUM.FadeIn;
            }
        } else if (mState == STATE_ENUM.FadeIn)
        {
            mTimeCounter += Time.deltaTime;
            if (mTimeCounter >= FADE_TIME)
            {
                mState = STATE_ENUM.Working;
            } else
            {
                // Scale and alpha share one ratio, e.g. 0.15 s into a 0.3 s fade gives 0.5.
                float percent = mTimeCounter / FADE_TIME;
                gameObject.transform.localScale = new Vector2(percent, percent);
                hintImage.color = new Color(hintImage.color.r, hintImage.color.g, hintImage.color.b, percent);
            }
        } else if (mState == STATE_ENUM.FadeOut)
        {
            mTimeCounter += Time.deltaTime;
            if (mTimeCounter >= FADE_TIME)
            {
                mTimeCounter = 0;
                mState = STATE_ENUM.End;
                // Only a fade-out begun by HideAndDestroyHint removes the object; otherwise the
                // hint stays in End.
                if (mWaitingForDestroy)
                {
                    Debug.Log("Destroying go" + name);
                    GameObject.Destroy(gameObject);
                }
            } else
            {
                // Mirror of the fade-in, e.g. 0.1 s in gives 1 - 0.1/0.3, about 0.67; Min caps it
                // at 1.
                float percent = Mathf.Min(1, (1 - (mTimeCounter / FADE_TIME)));
                gameObject.transform.localScale = new Vector2(percent, percent);
                hintImage.color = new Color(hintImage.color.r, hintImage.color.g, hintImage.color.b, percent);
            }
        }
	}

    public virtual void ShowHintCircle(float startTime, int param = 0)
    {
        mStartTime = startTime;
        mParam = param;
        if (bStarted)
        {
            mTimeCounter = 0f;
            mState = STATE_ENUM.Start;
        } else
        {
            mPendingStart = true;
        }
    }

    public void HideAndDestroyHint(bool bImmediatly)
    {
        if (bImmediatly)
        {
            GameObject.Destroy(gameObject);
        } else
        {
            // With no fade running and none pending, there is nothing to animate, so the object
            // goes at once.
            if (mState == STATE_ENUM.WaitForStart || mState == STATE_ENUM.End)
            {
                GameObject.Destroy(gameObject);
            } else
            {
                // The counter is reset so the fade-out starts at full size; a hint already fading
                // out keeps its counter and carries on.
                if (mState == STATE_ENUM.FadeIn || mState == STATE_ENUM.Working)
                {
                    mTimeCounter = 0;
                }
                mWaitingForDestroy = true;
                mState = STATE_ENUM.FadeOut;
            }
        }
    }
}
