/*
 * Runs a corridor screen entered from the left or right, where the hero stops on that side and can
 * then go either way. SetState uses the side the hero is waiting on, ReadyOnLeft or ReadyOnRight,
 * to choose between a turn-back sequence and a walk-out sequence for each direction. OnStartScreen
 * picks the walk-in from screen25State.EnterFrom. The on_stop_play handler from Start maps
 * finished walk-ins to the ready states and finished exits to screen changes. Leaving left opens
 * screen 26, and leaving right opens screen 24 with its EnterFrom set to Left.
 */
using UnityEngine;
using GAF.Core;
using GAFInternal.Core;

public class Screen25Manager : ScreenBaseScript 
{
   	/// <summary>
   	/// The ready states record which side the hero is standing on, and both GoLeft and GoRight
   	/// branch on them.
   	/// </summary>
   	enum SCREEN_STATE
	{
        None,
        WalkInFromLeft,
        WalkInFromRight,
        GoLeft,
        GoRight,
        ReadyOnLeft,
        ReadyOnRight,
	}
	SCREEN_STATE mState = SCREEN_STATE.None;

    GAFBakedMovieClip mHeroGAFMovieClip;
    GameObject mUIGoLeftImage;
    GameObject mUIGoRightImage;

    // Functions
	void Start()
	{
        mScreenIndex = 26;
		InitBaseScript ();

		// UI
        mUIGoLeftImage = GameObject.Find("UI_AL25GoLeftImage");
        mUIGoRightImage = GameObject.Find("UI_AR25GoRightImage");

        // Hero
        mHeroGAFMovieClip = GameObject.Find("hero25_baked").GetComponent<GAFBakedMovieClip>();
        // Triggered when the hero clip stops. p4_in_2 leaves the hero ready on the left, and
        // p13_in leaves it ready on the right. Both left exits, walk_out1 and turn_back2, open
        // index 27, which is Screen26Manager. Both right exits, walk_to_out2 and turn_back, mark
        // screen 24 to be entered from the left and open index 25.
        mHeroGAFMovieClip.on_stop_play += (GAFInternal.Core.IGAFMovieClip movieClip) =>
        {
            var sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            if (sequenceName == "p4_in_2")
            {
                SetState(SCREEN_STATE.ReadyOnLeft);
            }
            else if (sequenceName == "p13_in")
            {
                SetState(SCREEN_STATE.ReadyOnRight);
            }
            else if(sequenceName == "walk_out1" || sequenceName == "turn_back2")
            {
                // The first argument is screen26State.firstTimeOnScreen. Screen26Manager sets it
                // to false in each OnStartScreen, so after the first visit this always passes
                // false. No EnterFrom is written because Screen26Manager always uses the same
                // walk-in.
                SendScreenFinishedEvent(GameManager.Instance.screen26State.firstTimeOnScreen, 27, true);
            }
            else if (sequenceName == "walk_to_out2" || sequenceName == "turn_back")
            {
                GameManager.Instance.screen24State.EnterFrom = GameManager.Screen24State.EnterFromEnum.Left;
                SendScreenFinishedEvent(false, 25, true);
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

        // Only Left and Right start a walk-in. Any other EnterFrom starts nothing, and the buttons
        // stay unchanged.
        if (GameManager.Instance.screen25State.EnterFrom == GameManager.Screen25State.EnterFromEnum.Left)
        {
            SetState(SCREEN_STATE.WalkInFromLeft);
        }
        else if (GameManager.Instance.screen25State.EnterFrom == GameManager.Screen25State.EnterFromEnum.Right)
        {
            SetState(SCREEN_STATE.WalkInFromRight);
        }

        SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN25__ENTER);
    }

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// States
	void SetState(SCREEN_STATE newState)
	{
		// Requests for the current state are ignored, so a second press of the same button during
		// an exit does nothing.
		if (mState != newState)
		{
			Debug.Log ("Screen state from: " + mState.ToString () + " to: " + newState.ToString ());
			SCREEN_STATE action = SCREEN_STATE.None;

			switch(newState)
			{
                case SCREEN_STATE.WalkInFromLeft:
                    ShowONGoingAnimation();
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("p4_in_2", true);
                    // Starts the looping crawl sound. The ready states stop it with StopSound2
                    // once the walk-in ends.
                    Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true, 0.0f);
                    break;

                case SCREEN_STATE.WalkInFromRight:
                    ShowONGoingAnimation();
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("p13_in", true);
                    Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true, 0.0f);
                    break;

                case SCREEN_STATE.ReadyOnLeft:
                case SCREEN_STATE.ReadyOnRight:
                    // Shared by both sides: the loop is stopped and both buttons are enabled,
                    // whichever side the hero arrived on.
                    Singleton<AudioManager>.Instance.StopSound2();
                    mUIGoLeftImage.SetActive(true);
                    mUIGoRightImage.SetActive(true);
                    HideOnGoingAnimation();
                    break;

                case SCREEN_STATE.GoLeft:
                    ShowONGoingAnimation();
                    // mState still holds the previous state because it is written only after the
                    // switch. Ready on the left, going left means turning back (turn_back2); ready
                    // on the right, it means walking out (walk_out1). From any other state no
                    // sequence starts and the screen does not advance.
                    if (mState == SCREEN_STATE.ReadyOnLeft)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("turn_back2", true);
                        Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true, 1.0f);
                    }
                    else if (mState == SCREEN_STATE.ReadyOnRight)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("walk_out1", true);
                        Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true, 0.0f);
                    }
                    break;

                case SCREEN_STATE.GoRight:
                    ShowONGoingAnimation();
                    // Mirror of GoLeft: from the left side the hero walks out to the right, and
                    // from the right side it turns back.
                    if (mState == SCREEN_STATE.ReadyOnLeft)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("walk_to_out2", true);
                        Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true, 0.0f);
                    }
                    else if (mState == SCREEN_STATE.ReadyOnRight)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("turn_back", true);
                        Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true, 1.0f);
                    }
                    break;
			}

			// Updated after the switch, which the side checks above depend on.
			mState = newState;

            // Hints
            CheckPicHintActivation();
            // Hints are rechecked after every real state change.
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
		if (UIObject.Equals (mUIGoLeftImage))
		{
            SetState(SCREEN_STATE.GoLeft);
		}
        else if (UIObject.Equals(mUIGoRightImage))
        {
            SetState(SCREEN_STATE.GoRight);
        }
	}

    /// <summary>
    /// Returns the wheel hint when S7_Wheel is held, and otherwise the maze map hint.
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
