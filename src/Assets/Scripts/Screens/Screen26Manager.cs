/*
 * Runs the dead-end toilet screen, entered only from its right, where the hero can pick up the
 * toilet paper and then leave the way it came. Whether the paper is still there comes from
 * screen9State.TookToiletPaper, so the choice made here is shared with screen 9. OnStartScreen
 * always starts the walk-in, and the on_stop_play handler from Start returns the hero to
 * ReadyOnRight after either sequence. Taking the paper sets the flag right away, while the
 * inventory item is added only when the take sequence ends. Exiting opens screen 25 entering from
 * its left.
 */
using UnityEngine;
using GAF.Core;
using GAFInternal.Core;

public class Screen26Manager : ScreenBaseScript 
{
   	enum SCREEN_STATE
	{
        None,
        WalkInFromRight,
        ReadyOnRight,
        TakeToiletPaper,
        ExitRight,
	}
	SCREEN_STATE mState = SCREEN_STATE.None;

    GAFBakedMovieClip mHeroGAFMovieClip;
    GameObject mUIExitRight;
    GameObject mUIToiletPaper;
    GameObject mToiletPaperItem;

    // Functions
	void Start()
	{
        mScreenIndex = 27;
		InitBaseScript ();

		// UI
        mUIToiletPaper = GameObject.Find("UI26ToiletPaper");
        mUIExitRight = GameObject.Find("UI_AR26ExitRight");

        // Objects
        mToiletPaperItem = GameObject.Find("toilet_paper9");

        // Hero
        mHeroGAFMovieClip = GameObject.Find("hero9_baked").GetComponent<GAFBakedMovieClip>();
        // Called when the hero clip stops. Both the walk-in and the take sequence end in
        // ReadyOnRight, which re-evaluates whether the paper button should show.
        mHeroGAFMovieClip.on_stop_play += (GAFInternal.Core.IGAFMovieClip movieClip) =>
        {
            var sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            if (sequenceName == "toliet_in")
            {
                SetState(SCREEN_STATE.ReadyOnRight);
            }
            else if (sequenceName == "toliet_take")
            {
                // The item is granted only after the take sequence finishes, not when the button
                // is pressed.
                Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S7_ToiletPaper);
                SetState(SCREEN_STATE.ReadyOnRight);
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
        // The paper object and its button both follow the same flag, so after a pickup neither
        // shows on later visits.
        mToiletPaperItem.SetActive(!GameManager.Instance.screen9State.TookToiletPaper);
        SetState(SCREEN_STATE.WalkInFromRight);
        SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN26__ENTER);

        // Cleared after the walk-in starts. Screen25Manager reads this flag when it opens this
        // screen, so later transitions here pass false.
        GameManager.Instance.screen26State.firstTimeOnScreen = false;

        Singleton<AudioManager>.Instance.PlayBackgroundMusicScreen();
    }

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// States
	void SetState(SCREEN_STATE newState)
	{
		// Ignores a request for the current state, so pressing a button again while its action
		// runs has no effect.
		if (mState != newState)
		{
			Debug.Log ("Screen state from: " + mState.ToString () + " to: " + newState.ToString ());
			SCREEN_STATE action = SCREEN_STATE.None;

			switch(newState)
			{
                case SCREEN_STATE.WalkInFromRight:
                    ShowONGoingAnimation();
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("toliet_in", true);
                    Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true, 0.0f);
                    break;

                case SCREEN_STATE.ReadyOnRight:
                    Singleton<AudioManager>.Instance.StopSound2();
                    // After TakeToiletPaper the flag is already true, so returning here hides the
                    // paper button and leaves only the exit.
                    mUIToiletPaper.SetActive(!GameManager.Instance.screen9State.TookToiletPaper);
                    mUIExitRight.SetActive(true);
                    HideOnGoingAnimation();
                    break;

                case SCREEN_STATE.TakeToiletPaper:
                    ShowONGoingAnimation();
                    // The object is hidden and the shared flag set before the sequence plays, so
                    // the paper cannot be taken a second time.
                    mToiletPaperItem.SetActive(false);
                    GameManager.Instance.screen9State.TookToiletPaper = true;
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("toliet_take", true);
                    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN26__TOOK_TOILET_PAPER);
                    Singleton<SocialServicesHelper>.Instance.MarkAchievment("ACHIEVEMENT_ID_PLACEHOLDER", 100.0f);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_pipes_toilet_take);
                    break;

                case SCREEN_STATE.ExitRight:
                    ShowONGoingAnimation();
                    GameManager.Instance.screen25State.EnterFrom = GameManager.Screen25State.EnterFromEnum.Left;
                    // 26 is Screen25Manager's mScreenIndex. The screen change is sent at once,
                    // with no hero sequence and no stop event.
                    SendScreenFinishedEvent(false, 26, true);
                    break;
			}

			// Written after the switch, so the cases above still see the previous state.
			mState = newState;

            // Hints
            CheckPicHintActivation();
            // Hints are rechecked after each real state change, including the return to
            // ReadyOnRight after a pickup.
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
		if (UIObject.Equals (mUIToiletPaper))
		{
            SetState(SCREEN_STATE.TakeToiletPaper);
		}
        else if (UIObject.Equals (mUIExitRight))
        {
            SetState(SCREEN_STATE.ExitRight);
		}
	}

    /// <summary>
    /// Returns the wheel hint when S7_Wheel is held, and the maze map hint otherwise.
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
