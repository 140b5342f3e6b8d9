/*
 * Runs one game screen as a state machine driven by taps and by the end of animations. OnUIPress
 * picks a target state from the current one and calls SetState, which starts hero and prop
 * sequences and sounds, and writes flags to GameManager.Instance.screen8State. When a hero or red
 * clip stops, the on_stop_play handlers wired in Start map the finished sequence name to the next
 * state or end the screen. Three waiting flags let a tap queue an action behind a walk. The
 * persisted HatchIsOpen, WaterIsOpen, InPipe and FirstTimeOnScreen flags decide how OnStartScreen
 * rebuilds the scene on each entry.
 */
using UnityEngine;
using GAF.Core;
using GAF.Assets;
using GAFInternal.Core;

public class Screen8Manager : ScreenBaseScript
{
	enum SCREEN_STATE
	{
		/// <summary>
		/// None is the default value of mState before any transition, and it also means "no
		/// follow-up state" inside SetState.
		/// </summary>
		None,

		EnterScreen,
		RedOut,

		ReadyOnScreen,
		OpenWater,
		ExitRight,

		ReadyNearOpen,
		GoToOpen,
		OpenHatch,

		GoToPipe,
		InHatch,

		ExitPipe,

		EnterScreenFromPipe,
	}

	SCREEN_STATE mState;

	GAFBakedMovieClip mHeroGAFMovieClip;
	GAFBakedMovieClip mOpenGAFMovieClip;
	GAFBakedMovieClip mRedGAFMovieClip;
	GAFBakedMovieClip mWaterPipeGAFMovieClip;

	GameObject mUIOpenImage;
	GameObject mUIWaterPipeImage;
	GameObject mUIExitRightImage;

	/// <summary>
	/// Set when the water pipe is tapped in ReadyNearOpen and cleared in ReadyOnScreen, which then
	/// chains straight into OpenWater.
	/// </summary>
	bool mStateWaitingToOpenWater;
	/// <summary>
	/// Set when the hatch is tapped in ReadyOnScreen and cleared in ReadyNearOpen, which then
	/// chains straight into OpenHatch.
	/// </summary>
	bool mStateWaitingForOpenHatch;
	/// <summary>
	/// Raised once the red clip finishes red_out, and cleared in OpenHatch so the red clip's
	/// open_enter plays together with the hero's entry only once.
	/// </summary>
	bool mStateWaitingForRedLightToShowInPipe;

	Animator mAnimator;

	// Use this for initialization
	void Start()
	{
		mScreenIndex = 9;

		InitBaseScript();

		mAnimator = GetComponent<Animator>();

		mUIOpenImage = GameObject.Find("UIOpenImage");
		mUIWaterPipeImage = GameObject.Find("UIWaterPipeImage");
		mUIExitRightImage = GameObject.Find("UI_ARExitRightImage");

		mHeroGAFMovieClip = GameObject.Find("hero8b_baked").GetComponent<GAFBakedMovieClip>();
		mOpenGAFMovieClip = GameObject.Find("open8_baked").GetComponent<GAFBakedMovieClip>();
		mRedGAFMovieClip = GameObject.Find("red8_baked").GetComponent<GAFBakedMovieClip>();
		mWaterPipeGAFMovieClip = GameObject.Find("water_pipe8_baked").GetComponent<GAFBakedMovieClip>();

		// After the red clip's red_out ends, its open_enter sequence is loaded with a false second
		// argument, and the flag lets OpenHatch play it later.
		mRedGAFMovieClip.on_stop_play += movieClip =>
		{
			string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());

			if (sequenceName == "red_out") {
				mRedGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mRedGAFMovieClip.setSequence("open_enter", false);

				mStateWaitingForRedLightToShowInPipe = true;
			}
		};

		// Central dispatch: each finished hero sequence name maps to the next state or to leaving
		// the screen. A name not listed here leaves the state unchanged.
		mHeroGAFMovieClip.on_stop_play += movieClip =>
		{
			string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());

			if (sequenceName == "enter_toilet") {
				// On the first visit the walk sound is stopped and the red_out scene follows. The
				// flag is then cleared, so later entries go straight to ReadyOnScreen.
				if (GameManager.Instance.screen8State.FirstTimeOnScreen) {
					AudioManager.Instance.StopSound2();

					SetState(SCREEN_STATE.RedOut);
					GameManager.Instance.screen8State.FirstTimeOnScreen = false;
				} else
					SetState(SCREEN_STATE.ReadyOnScreen);

			} else if (sequenceName == "red_out") {
				SetState(SCREEN_STATE.ReadyOnScreen);

			} else if (sequenceName == "open_pipe" || sequenceName == "open_to_pipes") {
				SetState(SCREEN_STATE.ReadyOnScreen);

			} else if (sequenceName == "open_out" || sequenceName == "pipes_out") {
				// Both walk-out sequences, pipes_out and open_out, end the screen with the same
				// arguments.
				SendScreenFinishedEvent(false, 8, true);
					
			} else if (sequenceName == "pipe_to_open") {
				SetState(SCREEN_STATE.ReadyNearOpen);

			} else if (sequenceName == "open_try") {
				// A failed attempt chains into need_screw, and control returns only when that
				// sequence ends.
				mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHeroGAFMovieClip.setSequence("need_screw", true);

			} else if (sequenceName == "need_screw") {
				SetState(SCREEN_STATE.ReadyNearOpen);

			} else if (sequenceName == "open_screw") {
				// The screwdriver is used up, and the hatch clip is left on idle_B, the same pose
				// OnStartScreen loads when HatchIsOpen is set.
				ItemsManager.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S7_ScrewDriver);

				mOpenGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mOpenGAFMovieClip.setSequence("idle_B", false);

				SetState(SCREEN_STATE.ReadyOnScreen);

			} else if (sequenceName == "open_enter") {
				SetState(SCREEN_STATE.InHatch);

			} else if (sequenceName == "back_to_room") {
				SetState(SCREEN_STATE.ReadyNearOpen);

			} else if (sequenceName == "exit") {
				// Setting EnterFrom to Left makes Screen9Manager.OnStartScreen take its WalkIn
				// branch.
				GameManager.Instance.screen9State.EnterFrom = GameManager.Screen9State.EnterFromEnum.Left;

				SendScreenFinishedEvent(GameManager.Instance.screen9State.FirstTimeOnScreen, 10, false);

			} else if (sequenceName == "enter_pipe") {
				SetState(SCREEN_STATE.InHatch);
			}
		};

		// The waiting flags start cleared on each Start, so no queued action carries over.
		mStateWaitingToOpenWater = false;
		mStateWaitingForOpenHatch = false;
		mStateWaitingForRedLightToShowInPipe = false;

		StartCommon();
	}

	public override void OnStartScreen()
	{
		HandleMarksOnUI();
		TurnOffAllMarks();

		mBackgroundImage.SetActive(true);

		// Persisted props are restored to their end poses, so a finished action is not replayed.
		if (GameManager.Instance.screen8State.HatchIsOpen) {
			mOpenGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
			mOpenGAFMovieClip.setSequence("idle_B", true);
		}

		if (GameManager.Instance.screen8State.WaterIsOpen) {
			mWaterPipeGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
			mWaterPipeGAFMovieClip.setSequence("water_idle_2", true);
		}

		// Re-entering while InPipe is set skips the red clip and starts the tunnel fade-in at
		// normalized time 1.1, past its end, so the tunnel shows already faded in instead of
		// animating.
		if (GameManager.Instance.screen8State.InPipe) {
			SetState(SCREEN_STATE.EnterScreenFromPipe);
			Destroy(mRedGAFMovieClip);

			mAnimator.Play("Screen8TunnelFadeInAnimation", 0, 1.1f);

			AudioManager.Instance.PlayBackgroundMusicScreen(7, 1.0f, true);
		} else
			SetState(SCREEN_STATE.EnterScreen);
	}

	/// <summary>
	/// A request for the current state is ignored. mState is assigned only after the switch, so
	/// cases such as ExitRight can still read the previous state. A follow-up state chosen by a
	/// case runs after the hint checks, through one recursive call.
	/// </summary>
	void SetState(SCREEN_STATE newState)
	{
		if (mState != newState) {

			Debug.Log("Screen state from: " + mState + " to: " + newState);

			SCREEN_STATE afterState = SCREEN_STATE.None;

			switch (newState) {
				case SCREEN_STATE.EnterScreen:
					ShowONGoingAnimation();

					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("enter_toilet", true);

					// Only on the first visit the red clip loops its enter sequence alongside the
					// hero.
					if (GameManager.Instance.screen8State.FirstTimeOnScreen) {
						mRedGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
						mRedGAFMovieClip.setSequence("enter", true);

						AudioManager.Instance.PlaySound2(AudioManager.Sound_s8_hero_walk);
					}

					break;

				case SCREEN_STATE.RedOut:
					ShowONGoingAnimation();

					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("red_out", true);

					mRedGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mRedGAFMovieClip.setSequence("red_out", true);

					AudioManager.Instance.PlaySound(AudioManager.Sound_s8_red);

					break;

				case SCREEN_STATE.ReadyOnScreen:
					AudioManager.Instance.StopSound2();

					mUIExitRightImage.SetActive(true);
					mUIOpenImage.SetActive(true);
					// The water button stays hidden once the water is open.
					mUIWaterPipeImage.SetActive(!GameManager.Instance.screen8State.WaterIsOpen);

					// Example: tapping water in ReadyNearOpen sets the flag and plays
					// open_to_pipes. When that ends, the handler sets ReadyOnScreen, which clears
					// the flag and chains to OpenWater.
					if (mStateWaitingToOpenWater) {
						mStateWaitingToOpenWater = false;
						afterState = SCREEN_STATE.OpenWater;
					}

					HideOnGoingAnimation();
					break;
				
				case SCREEN_STATE.OpenWater:
					ShowONGoingAnimation();

					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("open_pipe", true);

					mWaterPipeGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mWaterPipeGAFMovieClip.setSequence("open_pipe", true);

					GameManager.Instance.screen8State.WaterIsOpen = true;

					SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN8__OPEN_WATER, 0);

					AudioManager.Instance.PlaySound(AudioManager.Sound_s8_open_water);

					break;

				// The walk-out sequence depends on where the hero stands. From any other state
				// only the ongoing-animation indicator is shown.
				case SCREEN_STATE.ExitRight:
					ShowONGoingAnimation();

					if (mState == SCREEN_STATE.ReadyOnScreen) {
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("pipes_out", true);

						AudioManager.Instance.PlaySound2(AudioManager.Sound_s8_hero_walk);

					} else if (mState == SCREEN_STATE.ReadyNearOpen) {
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("open_out", true);

						AudioManager.Instance.PlaySound2(AudioManager.Sound_s8_hero_walk);

					} else if (mState == SCREEN_STATE.InHatch) {
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("exit", true);
					}
					break;

				case SCREEN_STATE.ReadyNearOpen:
					AudioManager.Instance.StopSound2();

					mUIExitRightImage.SetActive(true);
					mUIOpenImage.SetActive(true);
					mUIWaterPipeImage.SetActive(!GameManager.Instance.screen8State.WaterIsOpen);
					
					if (mStateWaitingForOpenHatch) {
						mStateWaitingForOpenHatch = false;
						afterState = SCREEN_STATE.OpenHatch;
					}

					HideOnGoingAnimation();
					break;

				case SCREEN_STATE.GoToOpen:
					ShowONGoingAnimation();

					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("pipe_to_open", true);

					AudioManager.Instance.PlaySound2(AudioManager.Sound_s8_hero_walk);

					break;

				// With the hatch closed, the screwdriver decides between opening it and the failed
				// try. With the hatch open, the hero climbs in, and InPipe is persisted so the
				// next entry begins at EnterScreenFromPipe.
				case SCREEN_STATE.OpenHatch:
					ShowONGoingAnimation();

					if (!GameManager.Instance.screen8State.HatchIsOpen) {
						if (ItemsManager.Instance.HaveItem(ItemsManager.GAME_ITEMS.S7_ScrewDriver)) {
							mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
							mHeroGAFMovieClip.setSequence("open_screw", true);

							mOpenGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
							mOpenGAFMovieClip.setSequence("open_screw", true);

							GameManager.Instance.screen8State.HatchIsOpen = true;

							SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN8__HATCH_OPENED, 0);

							AudioManager.Instance.PlaySound(AudioManager.Sound_s8_open_screw);

						} else {
							mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
							mHeroGAFMovieClip.setSequence("open_try", true);

							AudioManager.Instance.PlaySound(AudioManager.Sound_s8_open_try);
						}
					} else {
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("open_enter", true);

						if (mStateWaitingForRedLightToShowInPipe) {
							mStateWaitingForRedLightToShowInPipe = false;

							mRedGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
							mRedGAFMovieClip.setSequence("open_enter", true);
						}

						GameManager.Instance.screen8State.InPipe = true;
						// The tunnel fade-in plays from its start here, unlike the 1.1 jump used
						// in OnStartScreen.
						mAnimator.Play("Screen8TunnelFadeInAnimation", 0, 0);

						SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN8__GOT_INTO_HATCH, 0);

						AudioManager.Instance.PlaySound(AudioManager.Sound_s8_open_enter);
					}

					break;

				case SCREEN_STATE.GoToPipe:
					ShowONGoingAnimation();

					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("open_to_pipes", true);

					AudioManager.Instance.PlaySound2(AudioManager.Sound_s8_hero_walk);

					break;

				// Only the hatch and exit buttons are shown here. The hatch button now leads back
				// out through ExitPipe.
				case SCREEN_STATE.InHatch:
					mUIOpenImage.SetActive(true);
					mUIExitRightImage.SetActive(true);

					HideOnGoingAnimation();
					break;

				case SCREEN_STATE.ExitPipe:
					ShowONGoingAnimation();

					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("back_to_room", true);
					// The fade-out runs, and InPipe is cleared so the next entry is a normal one.
					mAnimator.Play("Screen8TunnelFadeOutAnimation", 0, 0);

					GameManager.Instance.screen8State.InPipe = false;

					AudioManager.Instance.PlaySound(AudioManager.Sound_s8_back_to_room);

					break;

				case SCREEN_STATE.EnterScreenFromPipe:
					ShowONGoingAnimation();

					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("enter_pipe", true);

					break;
			}

			mState = newState;
			
			CheckPicHintActivation();
			CheckBHintActivation();

			// The chain is at most one level deep, because only ReadyOnScreen and ReadyNearOpen
			// set afterState and the states they chain to never do.
			if (afterState != SCREEN_STATE.None)
				SetState(afterState);
		}
	}

	/// <summary>
	/// The hatch and water buttons act according to the current state: they either act directly or
	/// walk first and queue the action. Taps in other states do nothing.
	/// </summary>
	public override void OnUIPress(GameObject UIObject)
	{
		if (UIObject.Equals(mUIExitRightImage)) {
			SetState(SCREEN_STATE.ExitRight);

		} else if (UIObject.Equals(mUIOpenImage)) {
			if (mState == SCREEN_STATE.ReadyOnScreen) {
				mStateWaitingForOpenHatch = true;

				SetState(SCREEN_STATE.GoToOpen);

			} else if (mState == SCREEN_STATE.ReadyNearOpen) {
				SetState(SCREEN_STATE.OpenHatch);

			} else if (mState == SCREEN_STATE.InHatch) {
				SetState(SCREEN_STATE.ExitPipe);
			}
		} else if (UIObject.Equals(mUIWaterPipeImage)) {
			if (mState == SCREEN_STATE.ReadyOnScreen) {
				SetState(SCREEN_STATE.OpenWater);

			} else if (mState == SCREEN_STATE.ReadyNearOpen) {
				mStateWaitingToOpenWater = true;
				SetState(SCREEN_STATE.GoToPipe);
			}
		}
	}
	/// <summary>
	/// Returns 0 when neither condition holds. A held screwdriver with a closed hatch takes
	/// precedence over the wheel hint.
	/// </summary>
	public override int GetPicHintIndex(bool activated)
	{
		int picHintIndex = 0;

		if (GameManager.Instance.screen7State.AlreadyGotScrewDriver &&
			!GameManager.Instance.screen8State.HatchIsOpen) {
			picHintIndex = HintsManager.SCREEN7__NEED_OPEN_HATCH;

		} else if (ItemsManager.Instance.HaveItem(ItemsManager.GAME_ITEMS.S7_Wheel)) {
			picHintIndex = HintsManager.SCREEN7__MAZE_TO_WHEEL;
		}

		return picHintIndex;
	}
}
