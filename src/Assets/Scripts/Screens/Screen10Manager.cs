/*
 * Drives one game screen as a state machine. Start finds the three arrow images and the hero and
 * red-light baked GAF clips, then hooks the hero clip's stop event. OnStartScreen picks a walk-in
 * state from screen10State.EnterFrom. SetState starts the animation and sounds for each new state,
 * using the previous mState to pick the branch. When a hero sequence stops, the handler routes on
 * its name: to a Ready state, which shows the arrows, or to an exit. An exit sets the next
 * screen's EnterFrom where needed and calls SendScreenFinishedEvent. The red-light clip plays only
 * on the first entry from the bottom; otherwise its component is destroyed.
 */
using UnityEngine;

public class Screen10Manager : ScreenBaseScript
{
    /// <summary>
    /// Ready states wait for an arrow press, and the Go states come from OnUIPress. The meaning of
    /// a Go state depends on which Ready state came before it.
    /// </summary>
    enum SCREEN_STATE
    {
        None = 0,
        WalkInBottom = 1,
        WalkInFromLeft = 2,
        WalkInFromRight = 3,
        ShowRedLight = 4,
        ReadyOnBottom = 5,
        GoDown = 6,
        GoLeft = 7,
        GoRight = 8,
        ReadyOnLeft = 9,
        ReadyOnRight = 10,
    };

    /// <summary>
    /// Stored when the hero has to crawl out of a side position before leaving, so the stop handler
    /// knows which screen to finish to.
    /// </summary>
    enum ExitDirection
    {
        Right = 0,
        Left = 1,
        Bottom = 2,
    }

    /// <summary>
    /// Starts at None, so the first SetState call always passes the inequality check.
    /// </summary>
    SCREEN_STATE mState;
    GAF.Core.GAFBakedMovieClip mHeroGAFMovieClip;
    GAF.Core.GAFBakedMovieClip mRedGAFMovieClip;

    GameObject mUIGoLeftImage;
    GameObject mUIGoDownImage;
    GameObject mUIGoRightImage;

    ExitDirection mExitDirection;

    // Use this for initialization
    void Start()
    {
        mScreenIndex = 11;
        InitBaseScript();

        mUIGoLeftImage = GameObject.Find("UI_AL10GoLeftImage");
        mUIGoDownImage = GameObject.Find("UI_AD10GoDownImage");
        mUIGoRightImage = GameObject.Find("UI_AR10GoRightImage");

        mHeroGAFMovieClip = GameObject.Find("hero10_baked").GetComponent<GAF.Core.GAFBakedMovieClip>();
        mRedGAFMovieClip = GameObject.Find("red10a_baked").GetComponent<GAF.Core.GAFBakedMovieClip>();
        // The handler looks up the name of the sequence that just stopped and routes on it;
        // unlisted names do nothing.
        mHeroGAFMovieClip.on_stop_play += (GAFInternal.Core.IGAFMovieClip movieClip) =>
        {
            string sequence = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());

            if (sequence == "p3_in")
            {
                // The first entry from the bottom plays the red-light sequence. The flag is then
                // cleared, so later bottom entries go straight to ReadyOnBottom.
                if (Singleton<GameManager>.Instance.screen10State.FirstTimeOnScreen)
                {
                    Singleton<GameManager>.Instance.screen10State.FirstTimeOnScreen = false;
                    SetState(SCREEN_STATE.ShowRedLight);
                }
                else
                {
                    SetState(SCREEN_STATE.ReadyOnBottom);
                }
            }
            else if (sequence == "p3_red")
            {
                // Destroying the GAFBakedMovieClip removes only that component, not its
                // GameObject.
                Destroy(mRedGAFMovieClip);
                SetState(SCREEN_STATE.ReadyOnBottom);
            }
            else if (sequence == "p3_down_left")
            {
                SendScreenFinishedEvent(false, 12, true);
            }
            else if (sequence == "p3_down_right")
            {
                // Unlike p3_down_left, this exit sets screen12State.EnterFrom to Left before
                // finishing with 13.
                Singleton<GameManager>.Instance.screen12State.EnterFrom = GameManager.Screen12State.EnterFromEnum.Left;
                SendScreenFinishedEvent(false, 13, true);
            }
            else if (sequence == "p3_right_out")
            {
                // This sequence is started only from ReadyOnRight, by GoDown (Bottom) or GoLeft
                // (Left), so Right is not handled here.
                if (mExitDirection == ExitDirection.Left)
                {
                    SendScreenFinishedEvent(false, 12, true);
                }
                else if (mExitDirection == ExitDirection.Bottom)
                {
                    Singleton<GameManager>.Instance.screen9State.EnterFrom = GameManager.Screen9State.EnterFromEnum.Top;
                    SendScreenFinishedEvent(false, 10, true);
                }
            }
            else if (sequence == "p3_in_left")
            {
                SetState(SCREEN_STATE.ReadyOnLeft);
            }
            else if (sequence == "p3_in_right")
            {
                SetState(SCREEN_STATE.ReadyOnRight);
            }
            else if (sequence == "p3_left_out")
            {
                // This sequence is started only from ReadyOnLeft, by GoDown (Bottom) or GoRight
                // (Right).
                if (mExitDirection == ExitDirection.Right)
                {
                    Singleton<GameManager>.Instance.screen12State.EnterFrom = GameManager.Screen12State.EnterFromEnum.Left;
                    SendScreenFinishedEvent(false, 13, true);
                }
                else if (mExitDirection == ExitDirection.Bottom)
                {
                    Singleton<GameManager>.Instance.screen9State.EnterFrom = GameManager.Screen9State.EnterFromEnum.Top;
                    SendScreenFinishedEvent(false, 10, false);
                }
            }
        };

        StartCommon();
    }

    public override void OnStartScreen()
    {
        HandleMarksOnUI();
        TurnOffAllMarks();

        // The background is switched on before the walk-in state starts its animation.
        mBackgroundImage.SetActive(true);

        // If EnterFrom is none of Bottom, Left or Right, no state is set. The screen then stays in
        // None with no animation and no arrows.
        if (Singleton<GameManager>.Instance.screen10State.EnterFrom == GameManager.Screen10State.EnterFromEnum.Bottom)
        {
            SetState(SCREEN_STATE.WalkInBottom);
        }
        else if (Singleton<GameManager>.Instance.screen10State.EnterFrom == GameManager.Screen10State.EnterFromEnum.Left)
        {
            // Side entries never show the red light, so its clip is removed before walking in.
            Destroy(mRedGAFMovieClip);
            SetState(SCREEN_STATE.WalkInFromLeft);
        }
        else if (Singleton<GameManager>.Instance.screen10State.EnterFrom == GameManager.Screen10State.EnterFromEnum.Right)
        {
            Destroy(mRedGAFMovieClip);
            SetState(SCREEN_STATE.WalkInFromRight);
        }

        SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN10__ENTER, 0L);
    }

    /// <summary>
    /// Ignores a request for the current state, so a repeated arrow press does nothing. Each case
    /// reads mState as the previous state, because it is overwritten only after the switch. If a Go
    /// state is requested while mState is another Go state, no inner branch matches and only mState
    /// changes.
    /// </summary>
    private void SetState(SCREEN_STATE newState)
    {
        if (mState != newState)
        {
            Debug.Log("Screen state from: " + mState + " to: " + newState);

            SCREEN_STATE nextState = SCREEN_STATE.None;

            switch (newState)
            {
                case SCREEN_STATE.WalkInBottom:
                    {
                        ShowONGoingAnimation();

                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        // With wrapMode Once, the p3_in sequence stops after one play, and the
                        // stop handler then picks ShowRedLight or ReadyOnBottom.
                        mHeroGAFMovieClip.setSequence("p3_in", true);
                        Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_grab_after_jump, false, 0.5f, 1f);
                        // On the first visit the red clip loops p3_in until ShowRedLight switches
                        // it to a single p3_red play.
                        if (Singleton<GameManager>.Instance.screen10State.FirstTimeOnScreen)
                        {
                            mRedGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                            mRedGAFMovieClip.setSequence("p3_in", true);
                            Singleton<AudioManager>.Instance.PlaySound3(AudioManager.Sound_pipes_red, false, 2f, 1f);
                        }
                        else
                        {
                            Destroy(mRedGAFMovieClip);
                        }
                    }
                    break;
                case SCREEN_STATE.WalkInFromLeft:
                    {
                        ShowONGoingAnimation();

                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("p3_in_left", true);
                        Destroy(mRedGAFMovieClip);
                        // The crawl sound loops until a Ready state stops it with StopSound2.
                        Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true, 0f, 1f);
                    }
                    break;
                case SCREEN_STATE.WalkInFromRight:
                    {
                        ShowONGoingAnimation();

                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("p3_in_right", true);
                        Destroy(mRedGAFMovieClip);
                        Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true, 0f, 1f);
                    }
                    break;
                case SCREEN_STATE.ShowRedLight:
                    {
                        ShowONGoingAnimation();

                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        // Hero and red clip start p3_red together; the hero's stop event for
                        // p3_red removes the red clip and moves to ReadyOnBottom.
                        mHeroGAFMovieClip.setSequence("p3_red", true);
                        mRedGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mRedGAFMovieClip.setSequence("p3_red", true);
                    }
                    break;
                case SCREEN_STATE.ReadyOnBottom:
                // All three Ready states share one setup: stop the looping sound, show the three
                // arrows and hide the on-going animation.
                case SCREEN_STATE.ReadyOnLeft:
                case SCREEN_STATE.ReadyOnRight:
                    {
                        Singleton<AudioManager>.Instance.StopSound2();

                        mUIGoDownImage.SetActive(true);
                        mUIGoLeftImage.SetActive(true);
                        mUIGoRightImage.SetActive(true);

                        HideOnGoingAnimation();
                    }
                    break;
                case SCREEN_STATE.GoDown:
                    {
                        // From the bottom, going down finishes at once with no animation. From a
                        // side, the hero first plays a crawl-out, and the stop handler finishes
                        // once mExitDirection is Bottom.
                        if (mState == SCREEN_STATE.ReadyOnBottom)
                        {
                            Singleton<GameManager>.Instance.screen9State.EnterFrom = GameManager.Screen9State.EnterFromEnum.Top;
                            SendScreenFinishedEvent(false, 10, true);
                        }
                        else if (mState == SCREEN_STATE.ReadyOnLeft)
                        {
                            mExitDirection = ExitDirection.Bottom;

                            mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                            mHeroGAFMovieClip.setSequence("p3_left_out", true);
                            Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true, 0f, 1f);
                        }
                        else if (mState == SCREEN_STATE.ReadyOnRight)
                        {
                            mExitDirection = ExitDirection.Bottom;

                            mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                            mHeroGAFMovieClip.setSequence("p3_right_out", true);
                            Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true, 0f, 1f);
                        }
                    }
                    break;
                case SCREEN_STATE.GoLeft:
                    {
                        ShowONGoingAnimation();

                        // From the bottom, p3_down_left plays and its stop event finishes to 12.
                        // From ReadyOnLeft the screen finishes at once. From ReadyOnRight the hero
                        // crawls out first, with mExitDirection set to Left.
                        if (mState == SCREEN_STATE.ReadyOnBottom)
                        {
                            mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                            mHeroGAFMovieClip.setSequence("p3_down_left", true);
                            Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_pipes_jump_and_hang);
                            Singleton<AudioManager>.Instance.PlaySound3(AudioManager.Sound_pipes_crawl_loop, true, 3.2f, 1f);
                        }
                        else if (mState == SCREEN_STATE.ReadyOnLeft)
                        {
                            SendScreenFinishedEvent(false, 12, true);
                        }
                        else if (mState == SCREEN_STATE.ReadyOnRight)
                        {
                            mExitDirection = ExitDirection.Left;

                            mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                            mHeroGAFMovieClip.setSequence("p3_right_out", true);
                            Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true, 0f, 1f);
                        }
                    }
                    break;
                case SCREEN_STATE.GoRight:
                    {
                        ShowONGoingAnimation();

                        // Mirror of GoLeft. From the bottom, p3_down_right plays, and its stop
                        // handler sets screen12State.EnterFrom and finishes to 13. From
                        // ReadyOnLeft the hero crawls out with mExitDirection set to Right. From
                        // ReadyOnRight the screen finishes at once.
                        if (mState == SCREEN_STATE.ReadyOnBottom)
                        {
                            mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                            mHeroGAFMovieClip.setSequence("p3_down_right", true);
                            Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_pipes_jump_and_hang);
                            Singleton<AudioManager>.Instance.PlaySound3(AudioManager.Sound_pipes_crawl_loop, true, 3.2f, 1f);
                        }
                        else if (mState == SCREEN_STATE.ReadyOnLeft)
                        {
                            mExitDirection = ExitDirection.Right;

                            mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                            mHeroGAFMovieClip.setSequence("p3_left_out", true);
                            Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true, 0f, 1f);
                        }
                        else if (mState == SCREEN_STATE.ReadyOnRight)
                        {
                            Singleton<GameManager>.Instance.screen12State.EnterFrom = GameManager.Screen12State.EnterFromEnum.Left;
                            SendScreenFinishedEvent(false, 13, true);
                        }
                    }
                    break;
            }

            // Assigned only after the switch, so the cases above could read the previous state.
            mState = newState;

            // The picture and B hints are re-checked after every state change, using the new
            // mState.
            CheckPicHintActivation();
            CheckBHintActivation();

            if (nextState != SCREEN_STATE.None)
            {
                SetState(nextState);
            }
        }
    }

    public override void OnUIPress(GameObject UIObject)
    {
        // Presses on any other UI object are ignored.
        if (UIObject.Equals(mUIGoDownImage))
        {
            SetState(SCREEN_STATE.GoDown);
        }
        else if (UIObject.Equals(mUIGoLeftImage))
        {
            SetState(SCREEN_STATE.GoLeft);
        }
        else if (UIObject.Equals(mUIGoRightImage))
        {
            SetState(SCREEN_STATE.GoRight);
        }
    }

    /// <summary>
    /// The hint depends only on the inventory: SCREEN7__MAZE_TO_WHEEL while S7_Wheel is held,
    /// otherwise SCREENX__MAZE_MAP.
    /// </summary>
    public override int GetPicHintIndex(bool activated)
    {
        int picHint = 0;

        if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S7_Wheel))
        {
            picHint = HintsManager.SCREEN7__MAZE_TO_WHEEL;
        }
        else
        {
            picHint = HintsManager.SCREENX__MAZE_MAP;
        }

        return picHint;
    }
}
