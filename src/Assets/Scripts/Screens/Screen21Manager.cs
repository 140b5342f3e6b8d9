/*
 * Runs a screen the hero enters from the left or from below. OnStartScreen reads
 * screen21State.EnterFrom and plays the matching arrival, whose end reaches a Ready state showing
 * the left and down buttons. A tap picks one of four exit sequences from the current side. When
 * that sequence stops, the handler in Start records the hero's entry side for the next screen in
 * GameManager and finishes this screen. The hint image follows whether S7_Wheel is held.
 */
using UnityEngine;
using System;
using GAF;
using GAF.Core;

public class Screen21Manager : ScreenBaseScript
{
    /// <summary>
    /// ReadyOnLeft and ReadyOnBottom hold the hero's position, which GoLeft and GoDown read to pick
    /// a sequence.
    /// </summary>
    private enum SCREEN_STATE
    {
        None = 0,
        WalkInFromLeft,
        WalkInFromBottom,
        GoLeft,
        GoDown,
        ReadyOnLeft,
        ReadyOnBottom
    }

    /// <summary>
    /// Starts as None and keeps the previous step until SetState's switch has finished.
    /// </summary>
    private SCREEN_STATE mState;

    #region GAF 

    private GAFBakedMovieClip mHeroGAFMovieClip;

    #endregion

    // UI
    private GameObject mUIGoLeftImage;
    private GameObject mUIGoDownImage;


    private void Start()
    {
        this.mScreenIndex = 22;
        this.InitBaseScript();

        // UI
        mUIGoLeftImage = GameObject.Find("UI_AL21GoLeftImage");
        mUIGoDownImage = GameObject.Find("UI_AD21GoDownImage");

        // GAF

        mHeroGAFMovieClip = GameObject.Find("hero21_baked").GetComponent<GAFBakedMovieClip>();
        
        // p14_in_left and p14_in end the two arrivals. The remaining four names end an exit, and
        // each pair sets the next screen's entry side before finishing.
        mHeroGAFMovieClip.on_stop_play += (movieClip) =>  {
            string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            if (sequenceName == "p14_in_left")
            {
                this.SetState(SCREEN_STATE.ReadyOnLeft);
            }
            if (sequenceName == "p14_in")
            {
                this.SetState(SCREEN_STATE.ReadyOnBottom);
            }

            if (sequenceName == "p14_left_to_p13"
                || sequenceName == "p14_down_left")
            {
                // 21 is Screen20Manager's mScreenIndex, and Right is the value its OnStartScreen
                // maps to WalkInFromRight, so leaving leftwards here arrives from the right there.
                Singleton<GameManager>.Instance.screen20State.EnterFrom = GameManager.Screen20State.EnterFromEnum.Right;
                this.SendScreenFinishedEvent(false, 21, true);
            }
            else if (sequenceName == "p14_left_to_p7"
                || sequenceName == "p14_to_p7")
            {
                // Both downward sequences end here and set Top on screen22State before finishing
                // with 23.
                Singleton<GameManager>.Instance.screen22State.EnterFrom = GameManager.Screen22State.EnterFromEnum.Top;
                this.SendScreenFinishedEvent(false, 23, true);
            }
        };

        this.StartCommon();
    }

    /// <summary>
    /// An EnterFrom value other than Left or Bottom leaves the state at None, so no arrival plays
    /// and no button appears from here; the enter event is still sent.
    /// </summary>
    public override void OnStartScreen()
    {
        this.HandleMarksOnUI();
        this.TurnOffAllMarks();

        this.mBackgroundImage.SetActive(true);

        if (Singleton<GameManager>.Instance.screen21State.EnterFrom == GameManager.Screen21State.EnterFromEnum.Left)
        {
            this.SetState(SCREEN_STATE.WalkInFromLeft);
        }
        else if (Singleton<GameManager>.Instance.screen21State.EnterFrom == GameManager.Screen21State.EnterFromEnum.Bottom)
        {
            this.SetState(SCREEN_STATE.WalkInFromBottom);
        }
        

        this.SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN21__ENTER);
    }

    private void SetState(SCREEN_STATE newState)
    {
        if (this.mState != newState)
        {
            Debug.Log("Screen state from: " + this.mState + " to: " + newState);

            SCREEN_STATE goneState = SCREEN_STATE.None;
            switch (newState)
            {
                // Arrival from the left uses the crawl loop through PlaySound2, which StopSound2
                // ends once a Ready state is reached.
                case SCREEN_STATE.WalkInFromLeft:
                    
                    ShowONGoingAnimation();
                    
                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Stop;
                    mHeroGAFMovieClip.setSequence("p14_in_left", true);
                    
                    Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop);
                    break;

                // Arrival from below plays the grab sound through PlaySound2 with false and 0.5f
                // instead of the crawl loop.
                case SCREEN_STATE.WalkInFromBottom:
                    
                    ShowONGoingAnimation();
                    
                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Stop;
                    mHeroGAFMovieClip.setSequence("p14_in", true);
                    
                    Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_grab_after_jump, false, 0.5f);
                    break;

                // Either side shows both buttons; the side itself is kept only in mState.
                case SCREEN_STATE.ReadyOnLeft:
                case SCREEN_STATE.ReadyOnBottom:
                    
                    Singleton<AudioManager>.Instance.StopSound2();
                    
                    mUIGoLeftImage.SetActive(true);
                    mUIGoDownImage.SetActive(true);

                    HideOnGoingAnimation();
                    break;

                // mState is still the previous Ready state here. From the left the hero crawls to
                // p13; from the bottom he jumps, with the jump-and-hang clip on PlaySound and the
                // crawl loop on PlaySound3 with 3.2f. From any other state neither branch runs.
                case SCREEN_STATE.GoLeft:
                    
                    ShowONGoingAnimation();
                    
                    if (mState == SCREEN_STATE.ReadyOnLeft)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Stop;
                        mHeroGAFMovieClip.setSequence("p14_left_to_p13", true);
                        
                        Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop);
                    }
                    else if (mState == SCREEN_STATE.ReadyOnBottom)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Stop;
                        mHeroGAFMovieClip.setSequence("p14_down_left", true);
                        
                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_pipes_jump_and_hang);
                        Singleton<AudioManager>.Instance.PlaySound3(AudioManager.Sound_pipes_crawl_loop, true, 3.2f);
                    }
                    break;

                // From the left the hero crawls to p7; from the bottom he slides, with the slide
                // clip on PlaySound3. Both sequences end in the downward exit that finishes with
                // 23.
                case SCREEN_STATE.GoDown:
                    
                    ShowONGoingAnimation();

                    if (mState == SCREEN_STATE.ReadyOnLeft)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Stop;
                        mHeroGAFMovieClip.setSequence("p14_left_to_p7", true);
                        
                        Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop);
                    }
                    else if (mState == SCREEN_STATE.ReadyOnBottom)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Stop;
                        mHeroGAFMovieClip.setSequence("p14_to_p7", true);
                        
                        Singleton<AudioManager>.Instance.PlaySound3(AudioManager.Sound_pipes_slide, false, 0.8f);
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
        else if (UIObject.Equals(mUIGoDownImage))
        {
            SetState(SCREEN_STATE.GoDown);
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
