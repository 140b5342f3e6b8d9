/*
 * Runs one maze screen where the hero arrives from above or below, waits, and then leaves up or
 * down as the player chooses. OnStartScreen reads screen22State.EnterFrom to pick the walk-in, and
 * SetState starts the matching hero sequence and sound. The on_stop_play handler attached in Start
 * turns each finished sequence into the next state or a screen change. OnUIPress only forwards
 * button presses to SetState, so every transition passes through that one method and its hint
 * checks.
 */
using UnityEngine;
using GAF.Core;
using GAFInternal.Core;

public class Screen22Manager : ScreenBaseScript 
{
   	/// <summary>
   	/// Screen-local states. None is only the starting value of mState, before OnStartScreen chooses
   	/// a walk-in.
   	/// </summary>
   	enum SCREEN_STATE
	{
        None,
        WalkInTop,
        WalkInBottom,
		WaitRight,
        GoUp,
        GoDown,
	}
	SCREEN_STATE mState = SCREEN_STATE.None;

    GAFBakedMovieClip mHeroGAFMovieClip;
    GameObject mUIGoDownImage;
    GameObject mUIGoUpImage;

    // Functions
	void Start()
	{
        mScreenIndex = 23;
		InitBaseScript ();

		// UI
        mUIGoDownImage = GameObject.Find("UI_AD22GoDownImage");
        mUIGoUpImage = GameObject.Find("UI_AU22GoUpImage");

        // Hero
        mHeroGAFMovieClip = GameObject.Find("hero14_baked").GetComponent<GAFBakedMovieClip>();
        // Runs whenever the hero clip stops, and the sequence that just ended decides what
        // follows. Both walk-in sequences lead to WaitRight. The two exit sequences first write
        // the neighbouring screen's EnterFrom so that screen starts with the matching walk-in:
        // climbing up makes screen 21 start from its bottom, and sliding down makes screen 23
        // start from its top.
        mHeroGAFMovieClip.on_stop_play += (GAFInternal.Core.IGAFMovieClip movieClip) =>
        {
            var sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            if (sequenceName == "p6_in_p7B")
            {
                SetState(SCREEN_STATE.WaitRight);
            }
            else if (sequenceName == "p6_in_p15")
            {
                SetState(SCREEN_STATE.WaitRight);
            }
            else if(sequenceName == "p6_idle3_to_p7")
            {
                GameManager.Instance.screen21State.EnterFrom = GameManager.Screen21State.EnterFromEnum.Bottom;
                SendScreenFinishedEvent(false, 22, true);
            }
            else if (sequenceName == "p6_to_p15")
            {
                GameManager.Instance.screen23State.EnterFrom = GameManager.Screen23State.EnterFromEnum.Top;
                // The number is the index of the screen to open. It equals the mScreenIndex that
                // Screen23Manager sets in its Start, which is 24.
                SendScreenFinishedEvent(false, 24, true);
            }
        };

        // Finish common base init
        StartCommon ();
	}

	public override void OnStartScreen()
	{
		HandleMarksOnUI ();
        TurnOffAllMarks();
		mBackgroundImage.SetActive (true);

        // If EnterFrom is neither Top nor Bottom, no walk-in starts, mState keeps its old value
        // and the buttons are not enabled here.
        if (GameManager.Instance.screen22State.EnterFrom == GameManager.Screen22State.EnterFromEnum.Top)
        {
            SetState(SCREEN_STATE.WalkInTop);
        }
        else if (GameManager.Instance.screen22State.EnterFrom == GameManager.Screen22State.EnterFromEnum.Bottom)
        {
            SetState(SCREEN_STATE.WalkInBottom);
        }

        SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN22__ENTER);
    }

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// States
	void SetState(SCREEN_STATE newState)
	{
		// Asking for the current state again does nothing, so a repeated press of the same button
		// while its exit runs does not restart the sequence or the sound.
		if (mState != newState)
		{
			Debug.Log ("Screen state from: " + mState.ToString () + " to: " + newState.ToString ());
			SCREEN_STATE action = SCREEN_STATE.None;

			switch(newState)
			{
                case SCREEN_STATE.WalkInTop:
                    ShowONGoingAnimation();
                    // Once makes the sequence stop at its end instead of looping, and that stop is
                    // what the handler in Start waits for.
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("p6_in_p7B", true);
                    Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_grab_after_jump, false, 0.5f);
                    break;

                case SCREEN_STATE.WalkInBottom:
                    ShowONGoingAnimation();
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("p6_in_p15", true);
                    Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_grab_after_jump, false, 0.5f);
                    break;

                // Entered only from the stop handler after either walk-in, so the direction
                // buttons become active only once the hero has finished arriving.
                case SCREEN_STATE.WaitRight:
                    mUIGoDownImage.SetActive(true);
                    mUIGoUpImage.SetActive(true);
                    HideOnGoingAnimation();
                    break;

                case SCREEN_STATE.GoUp:
                    ShowONGoingAnimation();
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("p6_idle3_to_p7", true);
                    Singleton<AudioManager>.Instance.PlaySound3(AudioManager.Sound_pipes_slide, false, 1.8f);
                    break;

                case SCREEN_STATE.GoDown:
                    ShowONGoingAnimation();
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("p6_to_p15", true);
                    Singleton<AudioManager>.Instance.PlaySound3(AudioManager.Sound_pipes_slide, false, 0.8f);
                    break;
			}

			// Assigned after the switch, so code inside the switch still sees the previous state.
			mState = newState;

            // Hints
            CheckPicHintActivation();
            // Hint availability is rechecked after every real state change, including the changes
            // made from the stop handler.
            CheckBHintActivation();

			if (action != SCREEN_STATE.None)
			{
				SetState(action);
			}
		}
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// On UI Press
	override public void OnUIPress(GameObject UIObject)
	{
		if (UIObject.Equals (mUIGoDownImage))
		{
            SetState(SCREEN_STATE.GoDown);
		}
        else if (UIObject.Equals(mUIGoUpImage))
        {
            SetState(SCREEN_STATE.GoUp);
        }
	}

    /// <summary>
    /// Returns the wheel hint once the S7_Wheel item is held, and the maze map hint before that.
    /// </summary>
    public override int GetPicHintIndex(bool activated)
    {
        int hintIndex = 0;
        if(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S7_Wheel))
        {
            hintIndex = HintsManager.SCREEN7__MAZE_TO_WHEEL;
        }
        else
        {
            hintIndex = HintsManager.SCREENX__MAZE_MAP;
        }
        return hintIndex;
    }
}
