/*
 * Shows and hides a hint arrow sprite through its Animator. Start hides it, ShowHint enables and
 * animates it, and either HideHint or a countdown in Update plays the hide animation.
 */
using UnityEngine;

public class HintArrowScript : MonoBehaviour 
{
	Animator mAnimator;
	float mTimeCounter;

	SpriteRenderer mSpriteRenderer;
	bool mIsShown;

	// Use this for initialization
	void Start () 
	{
		mAnimator = GetComponent<Animator>();
		mSpriteRenderer = GetComponent<SpriteRenderer>();
		mAnimator.enabled = false;
		mSpriteRenderer.enabled = false;
		mIsShown = false;
	}

	public void ShowHint(float showTime=0, HintDataVO.TYPE type = HintDataVO.TYPE.Regular)
	{
		mAnimator.enabled = true;
		mSpriteRenderer.enabled = true;

		if(type == HintDataVO.TYPE.Regular)
		{
			mAnimator.Play("SidedArrowAnimation");
		}
		else if(type == HintDataVO.TYPE.Rounded)
		{
			mAnimator.Play("SideArrowAnimation");
		}

		mAnimator.Play("ArrowShowAnimation");

		// A showTime of 0 leaves the countdown idle, so the arrow stays until HideHint is called;
		// a showTime of 2.5 plays the hide animation after about 2.5 seconds of frames.
		mTimeCounter = showTime;
		mIsShown = true;
	}

	public void HideHint()
	{
		mAnimator.Play("ArrowHideAnimation");
		mIsShown = false;
	}

	public bool IsShown()
	{
		return mIsShown;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(mTimeCounter > 0)
		{
			mTimeCounter -= Time.deltaTime;
			if(mTimeCounter <= 0)
			{
				mAnimator.Play("ArrowHideAnimation");
				mTimeCounter = 0;
			}
		}
	}
}
