/*
 * Runs a screen the hero can enter from the left or the right. OnStartScreen reads
 * screen20State.EnterFrom and plays the matching walk-in, and the end of that walk-in reaches a
 * Ready state that shows both direction buttons. A tap picks an exit sequence based on the side
 * the hero stands on. When that sequence stops, the handler in Start writes the entry side into
 * the next screen's state in GameManager and finishes this screen. The hint image offered depends
 * on whether S7_Wheel is held.
 */
using UnityEngine;
using System;
using GAF;
using GAF.Core;

public class Screen20Manager : ScreenBaseScript
{
    /// <summary>
    /// ReadyOnLeft and ReadyOnRight record which side the hero stands on; GoLeft and GoRight read
    /// that to choose a sequence.
    /// </summary>
    private enum SCREEN_STATE
    {
        None = 0,
        WalkInFromLeft,
        WalkInFromRight,
        GoLeft,
        GoRight,
        ReadyOnLeft,
        ReadyOnRight
    }

    /// <summary>
    /// Starts as None. SetState reads the old value inside its switch before overwriting it.
    /// </summary>
    private SCREEN_STATE mState;

    #region GAF 

    private GAFBakedMovieClip mHeroGAFMovieClip;

    #endregion

    // UI
    private GameObject mUIGoLeftImage;
    private GameObject mUIGoRightImage;

    private void Start()
    {
        this.mScreenIndex = 21;
        this.InitBaseScript();

        // UI
        mUIGoLeftImage = GameObject.Find("UI_AL20GoLeftImage");
        mUIGoRightImage = GameObject.Find("UI_AR20GoRightImage");

        // GAF

        mHeroGAFMovieClip = GameObject.Find("hero20a_baked").GetComponent<GAFBakedMovieClip>();
        
        // Arrival sequences lead to a Ready state, and exit sequences hand over to a neighbouring
        // screen. Each exit sets EnterFrom on the next screen's state before finishing, so that
        // screen's OnStartScreen can pick its matching walk-in.
        mHeroGAFMovieClip.on_stop_play += (movieClip) =>  {
            string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            if (sequenceName == "p4_in_2")
            {
                this.SetState(SCREEN_STATE.ReadyOnLeft);
            }
            if (sequenceName == "p13_in")
            {
                this.SetState(SCREEN_STATE.ReadyOnRight);
            }

            if (sequenceName == "walk_out1"
                || sequenceName == "turn_back2")
            {
                // Both leftward exits, walk_out1 and turn_back2, end here and set the Right side
                // on screen19State.
                Singleton<GameManager>.Instance.screen19State.EnterFrom = GameManager.Screen19State.EnterFromEnum.Right;
                this.SendScreenFinishedEvent(false, 20, true);
            }
            else if (sequenceName == "walk_to_out2"
                || sequenceName == "turn_back")
            {
                // 22 is the mScreenIndex Screen21Manager sets in Start, and Left is the value its
                // OnStartScreen maps to WalkInFromLeft.
                Singleton<GameManager>.Instance.screen21State.EnterFrom = GameManager.Screen21State.EnterFromEnum.Left;
                this.SendScreenFinishedEvent(false, 22, true);
            }
        };

        this.StartCommon();
    }

    /// <summary>
    /// An EnterFrom value other than Left or Right leaves the state at None, so no walk-in runs and
    /// no button is shown from here; the enter event is still sent.
    /// </summary>
    public override void OnStartScreen()
    {
        this.HandleMarksOnUI();
        this.TurnOffAllMarks();

        this.mBackgroundImage.SetActive(true);

        if (Singleton<GameManager>.Instance.screen20State.EnterFrom == GameManager.Screen20State.EnterFromEnum.Left)
        {
            this.SetState(SCREEN_STATE.WalkInFromLeft);
        }
        else if (Singleton<GameManager>.Instance.screen20State.EnterFrom == GameManager.Screen20State.EnterFromEnum.Right)
        {
            this.SetState(SCREEN_STATE.WalkInFromRight);
        }

        this.SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN20__ENTER);
    }

    private void SetState(SCREEN_STATE newState)
    {
        if (this.mState != newState)
        {
            Debug.Log("Screen state from: " + this.mState + " to: " + newState);

            SCREEN_STATE goneState = SCREEN_STATE.None;
            switch (newState)
            {
                // Both walk-ins play once with the crawl loop started through PlaySound2; the
                // Ready states end it with StopSound2.
                case SCREEN_STATE.WalkInFromLeft:
                    
                    ShowONGoingAnimation();
                    
                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Stop;
                    mHeroGAFMovieClip.setSequence("p4_in_2", true);
                    
                    Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop);
                    break;

                case SCREEN_STATE.WalkInFromRight:
                    
                    ShowONGoingAnimation();
                    
                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Stop;
                    mHeroGAFMovieClip.setSequence("p13_in", true);
                    
                    Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop);
                    break;

                // Both sides show the same two buttons; only mState remembers where the hero is.
                case SCREEN_STATE.ReadyOnLeft:
                case SCREEN_STATE.ReadyOnRight:
                    
                    Singleton<AudioManager>.Instance.StopSound2();
                    
                    mUIGoLeftImage.SetActive(true);
                    mUIGoRightImage.SetActive(true);

                    HideOnGoingAnimation();
                    break;

                // mState still holds the previous Ready state here because it is assigned after
                // the switch. From ReadyOnLeft the hero turns back (turn_back2), and from
                // ReadyOnRight he walks out (walk_out1); both end in the leftward exit. From any
                // other state neither branch runs, but the state still becomes GoLeft.
                case SCREEN_STATE.GoLeft:
                    
                    ShowONGoingAnimation();
                    
                    if (mState == SCREEN_STATE.ReadyOnLeft)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Stop;
                        mHeroGAFMovieClip.setSequence("turn_back2", true);
                        
                        // Same loop clip as in the other branches, with two extra arguments that
                        // are used only alongside the turn-back sequences.
                        Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true, 1);
                    }
                    else if (mState == SCREEN_STATE.ReadyOnRight)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Stop;
                        mHeroGAFMovieClip.setSequence("walk_out1", true);
                        
                        Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop);
                    }
                    break;

                // Mirror of GoLeft: walk_to_out2 from the left and turn_back from the right, both
                // ending in the exit that finishes with 22.
                case SCREEN_STATE.GoRight:
                    
                    ShowONGoingAnimation();

                    if (mState == SCREEN_STATE.ReadyOnLeft)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Stop;
                        mHeroGAFMovieClip.setSequence("walk_to_out2", true);
                        
                        Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop);
                    }
                    else if (mState == SCREEN_STATE.ReadyOnRight)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Stop;
                        mHeroGAFMovieClip.setSequence("turn_back", true);
                        
                        Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true, 1);
                    }
                    break;
            }
            
            this.mState = newState;

            // The hint checks run after mState is updated, so they see the new step.
            this.CheckPicHintActivation();
            this.CheckBHintActivation();
            
            if (goneState != SCREEN_STATE.None)
            {
                SetState(goneState);    
            }
        }
    }

    public override void OnUIPress(GameObject UIObject)
    {
        if (UIObject.Equals(mUIGoLeftImage))
        {
            SetState(SCREEN_STATE.GoLeft);
        }
        else if (UIObject.Equals(mUIGoRightImage))
        {
            SetState(SCREEN_STATE.GoRight);
        }
    }

    /// <summary>
    /// The result depends only on the inventory: holding S7_Wheel gives SCREEN7__MAZE_TO_WHEEL,
    /// otherwise SCREENX__MAZE_MAP.
    /// </summary>
    public override int GetPicHintIndex(bool activated)
    {
        int ret = 0;

        if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S7_Wheel) == true)
        {
            ret = HintsManager.SCREEN7__MAZE_TO_WHEEL;
        }
        else
        {
            ret = HintsManager.SCREENX__MAZE_MAP;
        }

        return ret;
    }
}
