/*
 * Runs the flower screen: the hero walks in, red shows the flower, and two presses on the same
 * flower image first send the hero to the cliff and then take the flower. The hero's on_stop_play
 * handler moves "enter" on to RedFlower, "red_flower" on to WaitRight and "idle1_to_cliff" on to
 * OnClif. When "flower" ends, the screen finishes, after waiting for a rate-us dialog if one
 * opens. OnUIPress picks the step from the current state.
 */
using UnityEngine;
using System.Collections;
using GAF.Core;
using GAF.Assets;

public class Screen34Manager : ScreenBaseScript
{
	// Screen State
	enum SCREEN_STATE
	{
		None = 0,
		WalkIn,
		RedFlower,
		WaitRight,
		GoClif,
		OnClif,
		TakeFlower
	}
	private SCREEN_STATE mState;

	// Resources
	private GAFBakedMovieClip mHeroGAFMovieClip;
	private GAFBakedMovieClip mRedGAFMovieClip;

	private GameObject mUIFlowerImage;
	private GameObject mHeroMaskImage;

	private Coroutine mIdleGraphicCoroutine;

	// Use this for initialization
	void Start()
	{
		mScreenIndex = 35;
		InitBaseScript();

		mUIFlowerImage = GameObject.Find("UI34FlowerImage");

		mHeroMaskImage = GameObject.Find("HeroMaskImage");

		mHeroGAFMovieClip = GameObject.Find("hero34_baked").GetComponent<GAFBakedMovieClip>();
		mRedGAFMovieClip = GameObject.Find("red34_baked").GetComponent<GAFBakedMovieClip>();

		// Only the hero clip's sequence ends drive this screen; red's clip has no handler, so its
		// sequences do not affect transitions.
		mHeroGAFMovieClip.on_stop_play += delegate(GAFInternal.Core.IGAFMovieClip movieClip)
		{
			string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
			if (sequenceName == "enter")
			{
				SetState(SCREEN_STATE.RedFlower);
			}
			else if (sequenceName == "red_flower")
			{
				SetState(SCREEN_STATE.WaitRight);
			}
			else if (sequenceName == "idle1_to_cliff")
			{
				SetState(SCREEN_STATE.OnClif);
			}
			else if (sequenceName == "flower")
			{
				// Time since screenTimeCounter was set, cut to whole seconds by the cast.
				float screenDurationInSecs = Time.time - GameManager.Instance.screenTimeCounter;
				AnalyticsUtils.Instance.SendScreenTiming(this.gameObject.name, (long) (screenDurationInSecs));

				// If the dialog opens, finishing waits for its close event; otherwise the screen
				// finishes at once.
				if (RateUsCanvasScript.ShowRateUsDialogIfNeeded())
				{
					EventManagerScript.Instance.StartListening("event__wfruclose", OnRateUsClosed);
				}
				else
				{
					SendScreenFinishedEvent(false);
				}
			}
		};

		StartCommon();
	}

	/// <summary>
	/// Unsubscribes before finishing, so later close events do not call this again.
	/// </summary>
	void OnRateUsClosed(object obj)
	{
		EventManagerScript.Instance.StopListening("event__wfruclose", OnRateUsClosed);
		SendScreenFinishedEvent(false);
	}

	public override void OnStartScreen()
	{
		HandleMarksOnUI();
		TurnOffAllMarks();
		mBackgroundImage.SetActive(true);

		SetState(SCREEN_STATE.WalkIn);

		SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN34__ENTER);

		mIdleGraphicCoroutine = this.StartCoroutine(IdleGraphic());
	}

	public override void OnPrepareToCloseScreen()
	{
		this.StopCoroutine(mIdleGraphicCoroutine);

		// This screen also stops the background music when it closes.
		AudioManager.Instance.StopBackgroundMusic();

		base.OnPrepareToCloseScreen();
	}

	/// <summary>
	/// Waits 3 to 5 whole seconds between idles, since the int max is excluded. The idle sequence
	/// depends on whether the hero is at the start or on the cliff.
	/// </summary>
	IEnumerator IdleGraphic()
	{
		while (true)
		{
			yield return new WaitForSeconds(Random.Range(3, 6));

			if (mState == SCREEN_STATE.WaitRight)
			{
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				mHeroGAFMovieClip.setSequence("idle1", true);
			}
			else if (mState == SCREEN_STATE.OnClif)
			{
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				mHeroGAFMovieClip.setSequence("cliff_idle", true);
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

					AudioManager.Instance.PlaySound2(AudioManager.Sound_s34_hero_walk, true, 0.0f, 1.0f);

					ShowONGoingAnimation();

					break;

				case SCREEN_STATE.RedFlower:
					AudioManager.Instance.StopSound2();
					mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("red_flower", true);

					mRedGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					mRedGAFMovieClip.setSequence("red_flower", true);

					AudioManager.Instance.PlaySound(AudioManager.Sound_s34_red);

					ShowONGoingAnimation();

					break;

				case SCREEN_STATE.WaitRight:
					mUIFlowerImage.SetActive(true);

					HideOnGoingAnimation();
					break;

				case SCREEN_STATE.GoClif:
					mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("idle1_to_cliff", true);

					AudioManager.Instance.PlaySound2(AudioManager.Sound_s34_hero_walk, true, 0.0f, 1.0f);

					ShowONGoingAnimation();
					break;

				case SCREEN_STATE.OnClif:
					AudioManager.Instance.StopSound2();
					// The same flower image is offered again, and OnUIPress now maps it to
					// TakeFlower.
					mUIFlowerImage.SetActive(true);

					HideOnGoingAnimation();
					break;

				case SCREEN_STATE.TakeFlower:
					mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("flower", true);

					mRedGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					mRedGAFMovieClip.setSequence("flower", true);

					ShowONGoingAnimation();
					AudioManager.Instance.PlaySound(AudioManager.Sound_s34_take_flower);

					// The flow event is sent when the take begins, not when the "flower" sequence
					// ends.
					SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN34__TAKE_FLOWER);

					mHeroMaskImage.SetActive(true);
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
		// One image has two meanings by state: WaitRight leads to GoClif and OnClif leads to
		// TakeFlower, and a press in any other state does nothing.
		if (UIObject.Equals(mUIFlowerImage))
		{
			if (mState == SCREEN_STATE.OnClif)
			{
				SetState(SCREEN_STATE.TakeFlower);
			}
			else if (mState == SCREEN_STATE.WaitRight)
			{
				SetState(SCREEN_STATE.GoClif);
			}
		}
	}
}
