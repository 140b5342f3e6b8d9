/*
 * Runs a maze screen as a state machine, entered from the left (Screen8Manager sets this when its
 * hero exits through the hatch) or from the top. OnStartScreen reads screen9State.EnterFrom to
 * start the matching entry walk, and the hero's on_stop_play handler turns each finished sequence
 * into the next state or into leaving the screen. The red clip plays only on the first entry from
 * the left and is destroyed otherwise. SetState ignores repeated requests and can read the
 * previous state before overwriting it.
 */
using UnityEngine;
using GAF.Core;
using GAF.Assets;
using GAFInternal.Core;

public class Screen9Manager : ScreenBaseScript
{
	enum SCREEN_STATE
	{
		None,

		WalkIn,

		ReadyOnLeft,

		GoUp,

		WalkInFromTop,
		ReadyStandOnLeft,

		ExitLeft,
	}

	SCREEN_STATE mState;

	GAFBakedMovieClip mHeroGAFMovieClip;
	GAFBakedMovieClip mRedGAFMovieClip;

	GameObject mUIGoUpImage;
	GameObject mUIExitLeft;

	GameObject mToiletPaperItem;

	// Use this for initialization
	void Start()
	{
		mScreenIndex = 10;

		InitBaseScript();

		mUIGoUpImage = GameObject.Find("UI_AU9GoUpImage");
		mUIExitLeft = GameObject.Find("UI_AL9ExitLeft");

		mToiletPaperItem = GameObject.Find("toilet_paper9");

		mHeroGAFMovieClip = GameObject.Find("hero9_baked").GetComponent<GAFBakedMovieClip>();
		mRedGAFMovieClip = GameObject.Find("red9a_baked").GetComponent<GAFBakedMovieClip>();

		mHeroGAFMovieClip.on_stop_play += movieClip =>
		{
			string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());

			// The first-visit flag is cleared only after the entry walk ends, so the red clip
			// stays for its whole p2_in run before it is destroyed.
			if (sequenceName == "p2_in") {
				SetState(SCREEN_STATE.ReadyOnLeft);

				if (GameManager.Instance.screen9State.FirstTimeOnScreen) {
					GameManager.Instance.screen9State.FirstTimeOnScreen = false;
					Destroy(mRedGAFMovieClip);
				}

			} else if (sequenceName == "p2_idle1_to_p3" || sequenceName == "p2_idle2_to_p3") {
				// Both climbing sequences mark the next screen as entered from the bottom before
				// this screen ends.
				GameManager.Instance.screen10State.EnterFrom = GameManager.Screen10State.EnterFromEnum.Bottom;

				SendScreenFinishedEvent(false, 11, true);

			} else if (sequenceName == "p2_in_p3") {
				SetState(SCREEN_STATE.ReadyStandOnLeft);

			} else if (sequenceName == "p2_idle2_to_p1") {
				SendScreenFinishedEvent(false, 9, false);
			}
		};
        
		StartCommon();
	}

	public override void OnStartScreen()
	{
		HandleMarksOnUI();
		TurnOffAllMarks();

		mBackgroundImage.SetActive(true);

		// The toilet paper stays hidden once it has been taken.
		mToiletPaperItem.SetActive(!GameManager.Instance.screen9State.TookToiletPaper);

		// If EnterFrom is neither Left nor Top, no entry state is set and mState keeps its
		// previous value.
		if (GameManager.Instance.screen9State.EnterFrom == GameManager.Screen9State.EnterFromEnum.Left) {
			AudioManager.Instance.PlayBackgroundMusicScreen(-1, 1.0f, true);
			
			SetState(SCREEN_STATE.WalkIn);

		} else if (GameManager.Instance.screen9State.EnterFrom == GameManager.Screen9State.EnterFromEnum.Top) {
			Destroy(mRedGAFMovieClip);

			SetState(SCREEN_STATE.WalkInFromTop);
		}

		SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN9__ENTER, 0);
	}

	void SetState(SCREEN_STATE newState)
	{
		if (mState != newState) {

			Debug.Log("Screen state from: " + mState + " to: " + newState);

			SCREEN_STATE afterState = SCREEN_STATE.None;

			switch (newState) {
				case SCREEN_STATE.WalkIn:
					ShowONGoingAnimation();

					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("p2_in", true);

					AudioManager.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop);
					
					if (GameManager.Instance.screen9State.FirstTimeOnScreen) {
						mRedGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mRedGAFMovieClip.setSequence("p2_in", true);

						AudioManager.Instance.PlaySound3(AudioManager.Sound_pipes_red, false, 1.2f, 1f);
					} else {
						// On later entries from the left the red clip is removed rather than
						// played.
						Destroy(mRedGAFMovieClip);
					}

					break;

				case SCREEN_STATE.ReadyOnLeft:
					AudioManager.Instance.StopSound2();

					mUIGoUpImage.SetActive(true);
					mUIExitLeft.SetActive(true);

					HideOnGoingAnimation();
					break;

				// The climb animation and sound depend on whether the hero is in ReadyOnLeft or
				// ReadyStandOnLeft.
				case SCREEN_STATE.GoUp:
					ShowONGoingAnimation();

					if (mState == SCREEN_STATE.ReadyOnLeft) {
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("p2_idle1_to_p3", true);

						AudioManager.Instance.PlaySound(AudioManager.Sound_pipes_walk_and_jump);
					} else if (mState == SCREEN_STATE.ReadyStandOnLeft) {
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("p2_idle2_to_p3", true);

						AudioManager.Instance.PlaySound(AudioManager.Sound_pipes_jump);
					}

					break;

				case SCREEN_STATE.WalkInFromTop:
					ShowONGoingAnimation();

					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("p2_in_p3", true);

					AudioManager.Instance.PlaySound3(AudioManager.Sound_pipes_land, false, 0.7f, 1f);

					break;

				case SCREEN_STATE.ReadyStandOnLeft:
					mUIExitLeft.SetActive(true);
					mUIGoUpImage.SetActive(true);

					HideOnGoingAnimation();
					break;

				case SCREEN_STATE.ExitLeft:
					ShowONGoingAnimation();

					// Only from ReadyStandOnLeft does the hero slide out first. From any other
					// state the screen ends immediately with no animation.
					if (mState == SCREEN_STATE.ReadyStandOnLeft) {
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("p2_idle2_to_p1", true);

						AudioManager.Instance.PlaySound3(AudioManager.Sound_pipes_slide, false, 0.8f, 1f);
					} else {
						SendScreenFinishedEvent(false, 9, false);
					}
					break;
			}

			// mState is updated after the switch, so GoUp and ExitLeft above can still branch on
			// the previous state.
			mState = newState;
			
			CheckPicHintActivation();
			CheckBHintActivation();
			
			if (afterState != SCREEN_STATE.None)
				SetState(afterState);
		}
	}

	public override void OnUIPress(GameObject UIObject)
	{
		if (UIObject.Equals(mUIGoUpImage)) {
			SetState(SCREEN_STATE.GoUp);

		} else if (UIObject.Equals(mUIExitLeft)) {
			SetState(SCREEN_STATE.ExitLeft);
		}
	}
	/// <summary>
	/// The wheel hint wins when the wheel is held. Otherwise the maze map hint is returned, so the
	/// result is never 0.
	/// </summary>
	public override int GetPicHintIndex(bool activated)
	{
		int picHintIndex = 0;
		
		if (ItemsManager.Instance.HaveItem(ItemsManager.GAME_ITEMS.S7_Wheel)) {
			picHintIndex = HintsManager.SCREEN7__MAZE_TO_WHEEL;
		} else {
			picHintIndex = HintsManager.SCREENX__MAZE_MAP;
		}
		
		return picHintIndex;
	}
}
