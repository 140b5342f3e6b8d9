/*
 * Drives one board cell of the pattern game. A base Image and an overlay Image crossfade to show
 * how many times the path has passed through the cell. Two optional line Images show links to the
 * right and downward neighbours. The owning game script first calls SetParams with the cell's row
 * and column, the playable flag and itself. Start then finds the child images and, for playable
 * cells only, hooks pointer events that forward the cell position back to the game script. Update
 * runs three independent timed effects, all counting down per frame: the pass crossfade, the show
 * or hide fade and a looping scale pulse.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// ============================================================================
public class PatternGameCubeScript : MonoBehaviour {

	/// <summary>
	/// Number of passes through this cell; the game script compares its integer values with pattern
	/// numbers and increments it with +=.
	/// </summary>
	public enum VisualStateEnum
	{
		Off = 0,
		FirstPass = 1,
		SecondPass = 2
	}

	static float mBreathEffectTime = 0.6f;
	static float mBoardShowTime = 0.5f;
	static float mColorAnimationTime  = 1f;

	private VisualStateEnum mVisualState;
	private bool mIsPlayable = true;
	private PatternGameScript mPatternGameScript;
	private Vector2 mCubePosition;
	private bool mBreathEffectUp = true;
	private Image mImage1;
	private Image mImage2;
	private Image mLineRight;
	private Image mLineDown;
	private float mColorAnimationTimeCounter;
	private float mShowAnimationTimeCounter;
	private bool mShowAnimation;
	private bool mBreathEffectOn;
	private float mBreathEffectTimeConter;

	// ........................................................

	public VisualStateEnum VisualState
	{
		get { return mVisualState; }
		set
		{
			if (value == VisualStateEnum.Off) {
				mImage1.color = new Color(1f, 1f, 1f, 0f);
                mImage1.sprite = mPatternGameScript.mPicOffImage;
                mImage2.color = new Color(1f, 1f, 1f, 0f);
            } else if (value == VisualStateEnum.FirstPass) {
				// FirstPass puts the first-pass sprite on the overlay and starts the one-second
				// crossfade in Update, which raises the overlay alpha while lowering the base
				// alpha.
				mImage2.sprite = mPatternGameScript.mPicOn1Image;
				mColorAnimationTimeCounter = mColorAnimationTime;
			} else if (value == VisualStateEnum.SecondPass) {
				// SecondPass moves the first-pass sprite down to the base layer and resets the
				// overlay to a transparent second-pass sprite, so the same crossfade now goes from
				// the first-pass look to the second-pass look.
				mImage1.sprite = mPatternGameScript.mPicOn1Image;
				mImage2.color = new Color(1f, 1f, 1f, 0f);
				mImage2.sprite = mPatternGameScript.mPicOn2Image;
				mColorAnimationTimeCounter = mColorAnimationTime;
			}

			mVisualState = value;
		}
	}

	// ========================================================================
	void Start()
	{
		// Child images are told apart by tag or name. The overlay and line images ignore raycasts
		// so they do not catch pointer events, and the lines stay hidden until ShowLineRight or
		// ShowLineDown.
		Image[] images = GetComponentsInChildren<Image>();
		for(int i = 0; i < images.Length; i ++)
		{
			if (images[i].gameObject.tag == "main_cube") {
				mImage1 = images[i];
			} else if (images[i].gameObject.name == "OnImage") {
				mImage2 = images[i];
                mImage2.raycastTarget = false;
			} else  if (images[i].gameObject.name == "LineRight") {
				mLineRight = images[i];
                mLineRight.raycastTarget = false;
                mLineRight.enabled = false;
			} else if (images[i].gameObject.name == "LineDown") {
				mLineDown = images[i];
                mLineDown.raycastTarget = false;
                mLineDown.enabled = false;
            }
		}

		// mIsPlayable comes from SetParams, which the game script calls right after instantiating
		// and so before Start runs. Non-playable cells get no pointer handlers and are made fully
		// transparent.
		if (mIsPlayable) {
			// Each event type gets its own EventTrigger component, and each handler forwards only
			// this cell's grid position.
			EventTrigger trigger = gameObject.AddComponent<EventTrigger>();
			EventTrigger.Entry entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerEnter;
			entry.callback.AddListener(PointerEnterAction);
			trigger.triggers.Add(entry);

			trigger = gameObject.AddComponent<EventTrigger>();
			entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerDown;
			entry.callback.AddListener(PointerDownAction);
			trigger.triggers.Add(entry);

			trigger = gameObject.AddComponent<EventTrigger>();
			entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerUp;
			entry.callback.AddListener(PointerUpAction);
			trigger.triggers.Add(entry);
		} else {
			mImage1.color = mImage2.color = new Color(0f, 0f, 0f, 0f);
		}
	}

    // ========================================================================
    void Update()
    {

		if (mColorAnimationTimeCounter > 0) {
			mColorAnimationTimeCounter -= Time.deltaTime;
			if ( mColorAnimationTimeCounter < 0) {
				mColorAnimationTimeCounter = 0;
			}

			// The counter goes from 1 to 0 over one second; halfway through, both layers sit at
			// alpha 0.5.
			float normalCounter = mColorAnimationTimeCounter / mColorAnimationTime;

			mImage2.color = new Color(1, 1, 1, 1f - normalCounter);
			mImage1.color = new Color(1, 1, 1, normalCounter);
		}

		if (mShowAnimationTimeCounter > 0) {
			mShowAnimationTimeCounter -= Time.deltaTime;
			if ( mShowAnimationTimeCounter < 0) {
				mShowAnimationTimeCounter = 0;
			}

			// On show, the active layer fades from 0 to 1 over half a second; on hide, it fades
			// from 1 to 0 and any enabled line fades with it. Off cells animate the base layer,
			// while passed cells animate the overlay.
			float normalCounter = mShowAnimationTimeCounter / mBoardShowTime;

			if (mVisualState == VisualStateEnum.Off) {
				mImage1.color = new Color(1, 1, 1, mShowAnimation ? (1f - normalCounter) : normalCounter);

                if (mLineDown.enabled && !mShowAnimation) {
                    mLineDown.color = new Color(1, 1, 1, normalCounter);
                }

                if (mLineRight.enabled && !mShowAnimation) {
                    mLineRight.color = new Color(1, 1, 1, normalCounter);
                }
			} else {
				mImage2.color = new Color(1,1,1, mShowAnimation ? (1f - normalCounter) : normalCounter);

                if (mLineDown.enabled && !mShowAnimation) {
                    mLineDown.color = new Color(1, 1, 1, normalCounter);
                }

                if (mLineRight.enabled && !mShowAnimation) {
                    mLineRight.color = new Color(1, 1, 1, normalCounter);
                }
            }
		}

		if (mBreathEffectOn ) {
			mBreathEffectTimeConter -= Time.deltaTime;
			// Every 0.6 s the counter wraps and the direction flips, so the pulse repeats until
			// SetBreathEffect(false).
			if (mBreathEffectTimeConter <= 0) {
				mBreathEffectTimeConter = mBreathEffectTime;
				mBreathEffectUp = !mBreathEffectUp;
			}

			float normalized = mBreathEffectTimeConter / mBreathEffectTime;

            float easedValue = mBreathEffectUp ? (float)Easing.BounceEaseIn(1, 0, normalized, 1) : (float)Easing.BounceEaseIn(1, 0, normalized, 1);
            // While the eased value stays within 0 to 1, the scale stays between 1 and 1 + 1/15
            // (about 1.067). Growing uses 1 minus the eased value and shrinking uses it directly.
            float tempScale = mBreathEffectUp ? 1 + (1f - easedValue) / 15f : 1 + (easedValue) / 15f;

            (mImage1.gameObject.transform as RectTransform).localScale = new Vector2(tempScale, tempScale);
			(mImage2.gameObject.transform as RectTransform).localScale = new Vector2(tempScale, tempScale);
		}
	}

	// ========================================================================
	public void PointerDownAction(BaseEventData call)
	{
		PointerEventData temp = call as PointerEventData;
		mPatternGameScript.PointerDownAction(mCubePosition);
	}

	// ========================================================================
	public void PointerUpAction(BaseEventData call)
	{
		PointerEventData temp = call as PointerEventData;
		mPatternGameScript.PointerUpAction(mCubePosition);
    }

    // ========================================================================
    public void PointerEnterAction(BaseEventData call)
	{
		PointerEventData temp = call as PointerEventData;
        mPatternGameScript.PointerEnterAction(mCubePosition);
    }

	// ========================================================================
	public void ShowLineRight(int level)
	{
		// Level 1 selects the first line sprite; any other level selects the second.
		mLineRight.sprite = (level == 1 ? mPatternGameScript.mPicLine1 : mPatternGameScript.mPicLine2);
		mLineRight.enabled = true;
	}

	// ========================================================================
	public void ShowLineDown(int level)
	{
		mLineDown.sprite = (level == 1 ? mPatternGameScript.mPicLine1 : mPatternGameScript.mPicLine2);
		mLineDown.enabled = true;
    }

    // ========================================================================
    public void ShowCube(bool bShow, float hideDelay = 0f)
    {

        if (mIsPlayable) {
            // A delayed hide is scheduled by name through Invoke and finished by HideCubeDelayed.
            // Non-playable cells ignore ShowCube, so they stay invisible.
            if (bShow == false && hideDelay > 0f) {
                Invoke("HideCubeDelayed", hideDelay);
                return;
            }

            mShowAnimation = bShow;
            mShowAnimationTimeCounter = mBoardShowTime;
        }
    }


    // ========================================================================
    private void HideCubeDelayed()
    {
        mShowAnimation = false;
        mShowAnimationTimeCounter = mBoardShowTime;
    }

    // ========================================================================
    public void SetBreathEffect(bool bEnable)
	{
		// Enabling restarts the pulse at the start of a grow phase. Disabling puts both layers
		// back to normal scale, because Update no longer touches it.
		mBreathEffectUp = true;
		mBreathEffectTimeConter = mBreathEffectTime;
		mBreathEffectOn = bEnable;

		if (bEnable == false) {
			(mImage1.gameObject.transform as RectTransform).localScale = new Vector2(1, 1);
			(mImage2.gameObject.transform as RectTransform).localScale = new Vector2(1, 1);
		}
	}

	// ========================================================================
	public void SetParams(Vector2 cubePosition, bool isPlayable, PatternGameScript patternGameScript) {
		// Must run before Start and before any VisualState change, because the VisualState setter
		// reads its sprites from the game script.
		mIsPlayable = isPlayable;
		mPatternGameScript = patternGameScript;
		mCubePosition = cubePosition;
	}

}
