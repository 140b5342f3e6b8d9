/*
 * Runs a short walk-through screen: the hero walks in, red leaves, and the hero can then exit to
 * the left. SetState is called from OnStartScreen, from the exit image press and from the hero and
 * red on_stop_play handlers. Those handlers chain the hero's "enter" into RedOut, then red's
 * "red_out" into WaitRight. When the hero's "idle1_out" sequence finishes, the screen ends.
 */
using UnityEngine;
using System.Collections;
using GAF.Core;
using GAF.Assets;

public class Screen33Manager : ScreenBaseScript
{
	// Screen State
	enum SCREEN_STATE
	{
		None = 0,
		WalkIn,
		RedOut,
		WaitRight,
		GoOut
	}
	private SCREEN_STATE mState;

	// Resources
	private GAFBakedMovieClip mHeroGAFMovieClip;
	private GAFBakedMovieClip mRedGAFMovieClip;

	private GameObject mUIExitLeft;

	private Coroutine mIdleGraphicCoroutine;

	// Use this for initialization
	void Start()
	{
		mScreenIndex = 34;
		InitBaseScript();

		mUIExitLeft = GameObject.Find("UI_AL33GoLeftImage");

		mHeroGAFMovieClip = GameObject.Find("hero33_baked").GetComponent<GAFBakedMovieClip>();
		mRedGAFMovieClip = GameObject.Find("red33_baked").GetComponent<GAFBakedMovieClip>();

		mHeroGAFMovieClip.on_stop_play += delegate(GAFInternal.Core.IGAFMovieClip movieClip)
		{
			string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
			// Once the walk-in ends, red's exit animation plays and the walking sound stops.
			if (sequenceName == "enter")
			{
				SetState(SCREEN_STATE.RedOut);
			}
			else if (sequenceName == "idle1_out")
			{
				// Only the end of the exit sequence finishes the screen; other hero sequences such
				// as "idle_1" are ignored here.
				SendScreenFinishedEvent(false);
			}
		};

		mRedGAFMovieClip.on_stop_play += delegate(GAFInternal.Core.IGAFMovieClip movieClip)
		{
			string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
			if (sequenceName == "red_out")
			{
				SetState(SCREEN_STATE.WaitRight);
			}
		};

		StartCommon();
	}

	public override void OnStartScreen()
	{
		AnalyticsUtils.Instance.SendScreenEvent(this.gameObject.name);
		// Starts the screen timer that timing analytics later subtract from Time.time.
		GameManager.Instance.screenTimeCounter = Time.time;

		HandleMarksOnUI();
		TurnOffAllMarks();
		mBackgroundImage.SetActive(true);

		SetState(SCREEN_STATE.WalkIn);

		// Kept in a field so OnPrepareToCloseScreen can stop this endless loop.
		mIdleGraphicCoroutine = this.StartCoroutine(IdleGraphic());

		SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN33__ENTER);

		AudioManager.Instance.PlayBackgroundMusicScreen(-1, 0.5f);
	}

	public override void OnPrepareToCloseScreen()
	{
		AudioManager.Instance.StopSound2();

		this.StopCoroutine(mIdleGraphicCoroutine);

		base.OnPrepareToCloseScreen();
	}

	/// <summary>
	/// Random.Range with ints excludes the max, so the hero idles every 3, 4 or 5 seconds, and only
	/// while waiting for the exit press.
	/// </summary>
	IEnumerator IdleGraphic()
	{
		while (true)
		{
			yield return new WaitForSeconds(Random.Range(3, 6));

			if (mState == SCREEN_STATE.WaitRight)
			{
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				mHeroGAFMovieClip.setSequence("idle_1", true);
			}
		}
	}

	void SetState(SCREEN_STATE newState)
	{
		if (mState != newState)
		{
			Debug.Log("Screen state from: " + mState + " to: " + newState);

			SCREEN_STATE pendingState = SCREEN_STATE.None;

			switch (newState)
			{
				case SCREEN_STATE.WalkIn:
					mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("enter", true);

					mRedGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
					mRedGAFMovieClip.setSequence("red_idle", true);

					AudioManager.Instance.PlaySound2(AudioManager.Sound_s33_hero_walk, true, 0.0f, 1.0f);

					ShowONGoingAnimation();

					break;

				case SCREEN_STATE.RedOut:
					AudioManager.Instance.StopSound2();

					mRedGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					mRedGAFMovieClip.setSequence("red_out", true);
					break;

				case SCREEN_STATE.WaitRight:
					mUIExitLeft.SetActive(true);

					HideOnGoingAnimation();
					break;

				case SCREEN_STATE.GoOut:
					mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("idle1_out", true);

					// The walk sound keeps looping through the exit until OnPrepareToCloseScreen
					// stops it.
					AudioManager.Instance.PlaySound2(AudioManager.Sound_s33_hero_walk, true, 0.0f, 1.0f);

					ShowONGoingAnimation();
					break;
			}

			mState = newState;

			CheckPicHintActivation();
			CheckBHintActivation();

			if (pendingState != SCREEN_STATE.None)
			{
				SetState(pendingState);
			}
		}
	}

	public override void OnUIPress(GameObject UIObject)
	{
		// Only the exit image is handled; repeated presses during GoOut are dropped by SetState.
		if (UIObject.Equals(mUIExitLeft))
		{
			SetState(SCREEN_STATE.GoOut);
		}
	}
}
