/*
 * Runs a maze screen entered from the left or from the top, with exits to the left and upward. The
 * way the hero leaves depends on where it is waiting: SetState branches on the previous state,
 * WaitLeft or WaitTop, to choose a different exit sequence or to jump away at once. OnStartScreen
 * picks the walk-in from screen24State.EnterFrom. The on_stop_play handler set in Start turns
 * finished walk-ins into wait states and finished exits into screen changes that also tell the
 * target screen which side the hero enters from.
 */
using UnityEngine;
using GAF.Core;
using GAFInternal.Core;

public class Screen24Manager : ScreenBaseScript 
{
   	/// <summary>
   	/// Two wait states stand for the two spots the hero can stand in. They enable the same buttons,
   	/// but GoLeft and GoUp read them to choose how to leave.
   	/// </summary>
   	enum SCREEN_STATE
	{
        None,
        WalkInLeft,
        WalkInTop,
		WaitLeft,
        WaitTop,
        GoLeft,
        GoUp,
	}
	SCREEN_STATE mState = SCREEN_STATE.None;

    GAFBakedMovieClip mHeroGAFMovieClip;
    GameObject mUIGoUpImage;
    GameObject mUIGoLeftImage;

    // Functions
	void Start()
	{
        mScreenIndex = 25;
		InitBaseScript ();

		// UI
        mUIGoLeftImage = GameObject.Find("UI_AL24GoLeftImage");
        mUIGoUpImage = GameObject.Find("UI_AU24GoUpImage");

        // Hero
        mHeroGAFMovieClip = GameObject.Find("hero24_baked").GetComponent<GAFBakedMovieClip>();
        // Fired when the hero clip stops. The walk-in from the left ends in WaitLeft and the
        // walk-in from the top ends in WaitTop. Either left exit sequence opens screen 25 entering
        // from its right. The upward sequence opens screen 23 entering from its bottom; 24 is
        // Screen23Manager's mScreenIndex.
        mHeroGAFMovieClip.on_stop_play += (GAFInternal.Core.IGAFMovieClip movieClip) =>
        {
            var sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            if (sequenceName == "p15_in_p16")
            {
                SetState(SCREEN_STATE.WaitLeft);
            }
            else if (sequenceName == "p15_in_p6")
            {
                SetState(SCREEN_STATE.WaitTop);
            }
            else if(sequenceName == "p15_out_turn" || sequenceName == "p15_idle2_to_16")
            {
                GameManager.Instance.screen25State.EnterFrom = GameManager.Screen25State.EnterFromEnum.Right;
                SendScreenFinishedEvent(false, 26, true);
            }
            else if (sequenceName == "p15_idle1_to_p6")
            {
                GameManager.Instance.screen23State.EnterFrom = GameManager.Screen23State.EnterFromEnum.Bottom;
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

        // Only Left and Top start a walk-in here. Any other EnterFrom leaves the screen idle.
        if (GameManager.Instance.screen24State.EnterFrom == GameManager.Screen24State.EnterFromEnum.Left)
        {
            SetState(SCREEN_STATE.WalkInLeft);
        }
        else if (GameManager.Instance.screen24State.EnterFrom == GameManager.Screen24State.EnterFromEnum.Top)
        {
            SetState(SCREEN_STATE.WalkInTop);
        }

        SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN24__ENTER);
    }

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// States
	void SetState(SCREEN_STATE newState)
	{
		// Ignores a request for the current state, so repeated presses of one button during an
		// exit are dropped.
		if (mState != newState)
		{
			Debug.Log ("Screen state from: " + mState.ToString () + " to: " + newState.ToString ());
			SCREEN_STATE action = SCREEN_STATE.None;

			switch(newState)
			{
                case SCREEN_STATE.WalkInLeft:
                    ShowONGoingAnimation();
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("p15_in_p16", true);
                    // The crawl sound loops (true) until a wait state calls StopSound2 when the
                    // walk-in ends.
                    Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true, 0.0f);
                    break;

                case SCREEN_STATE.WalkInTop:
                    ShowONGoingAnimation();
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("p15_in_p6", true);
                    Singleton<AudioManager>.Instance.PlaySound3(AudioManager.Sound_pipes_land, false, 0.7f);
                    break;

                case SCREEN_STATE.WaitLeft:
                case SCREEN_STATE.WaitTop:
                    // Stops the looping crawl sound started by the left walk-in. The top walk-in
                    // used the one-shot channel instead.
                    Singleton<AudioManager>.Instance.StopSound2();
                    mUIGoLeftImage.SetActive(true);
                    mUIGoUpImage.SetActive(true);
                    HideOnGoingAnimation();
                    break;

                case SCREEN_STATE.GoLeft:
                    ShowONGoingAnimation();
                    // mState is still the previous state here because it is only updated after the
                    // switch. If it is neither wait state, only ShowONGoingAnimation runs and no
                    // sequence starts, so no stop event will move the screen on.
                    if (mState == SCREEN_STATE.WaitLeft)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("p15_out_turn", true);
                        Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true, 1.0f);
                    }
                    else if (mState == SCREEN_STATE.WaitTop)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("p15_idle2_to_16", true);
                        Singleton<AudioManager>.Instance.PlaySound3(AudioManager.Sound_pipes_slide, false, 0.8f);
                    }
                    break;

                case SCREEN_STATE.GoUp:
                    ShowONGoingAnimation();
                    // From WaitTop the screen changes at once, with no hero sequence. The stop
                    // handler is therefore not involved, and the EnterFrom value is written here
                    // instead.
                    if (mState == SCREEN_STATE.WaitTop)
                    {
                        GameManager.Instance.screen23State.EnterFrom = GameManager.Screen23State.EnterFromEnum.Bottom;
                        SendScreenFinishedEvent(false, 24, true);
                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_pipes_jump);
                    }
                    else if (mState == SCREEN_STATE.WaitLeft)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("p15_idle1_to_p6", true);
                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_pipes_walk_and_jump);
                    }
                    break;
			}

			// Written after the switch on purpose, since the GoLeft and GoUp cases read the old
			// value.
			mState = newState;

            // Hints
            CheckPicHintActivation();
            // Hints are rechecked after each real state change.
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
        else if (UIObject.Equals(mUIGoUpImage))
        {
            SetState(SCREEN_STATE.GoUp);
        }
	}

    /// <summary>
    /// The wheel hint applies once S7_Wheel is held; before that, the maze map hint is given.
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
