/*
 * Runs one game screen as a state machine. SetState starts the hero, light, water, table and fish
 * animations and shows the tappable UI images, while the on_stop_play handlers registered in Start
 * map each finished sequence to the next state. OnUIPress picks a state from the pressed object
 * and from whether the cup item is held. The flow goes from walking in, to pressing the red light,
 * to the light flying into the water, an optional one-time hint tutorial, and the table where the
 * cup is taken and then poured. The screen is reported finished when the light's "tap_water"
 * sequence ends, and GetPicHintIndex reads the same mState to choose the picture hint.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using GAF.Core;
using GAF.UI;
using GAFInternal.Core;


public class Screen2Manager : ScreenBaseScript
{
    /// <summary>
    /// Some states only pass through: GotToRedLight chains straight into PressRedLight inside
    /// SetState. None is the enum's default value, so it is the state before anything has run.
    /// </summary>
    enum SCREEN_STATE { None, WalkIn, WaitingForClickOnLight, GoToLight, GotToRedLight, PressRedLight, RedLightGotToWater, ShowHintTutorial, RedLightInWater,
                        GoToTable, GotToTable, WaitingNearTable, TakingCup, HaveCup, PurWater, TouchBigBottle, PurWaterNoCup };
    /// <summary>
    /// Starts at None, so the first SetState(WalkIn) from OnStartScreen always passes the
    /// inequality guard in SetState.
    /// </summary>
    SCREEN_STATE mState;
    
    // GAF
    GAFBakedMovieClip       mHeroGAFMovieClip;
    GAFBakedMovieClip       mLightGAFMovieClip;
    GAFBakedMovieClip       mWaterGAFMovieClip;
    GAFBakedMovieClip       mTableGAFMovieClip;
    GAFBakedMovieClip       mFishGAFMovieClip;

    // UI
    GameObject          mUIRedLight;
    GameObject          mUIWholeTable;
    GameObject          mUITakeCupImage;
    GameObject          mUIPureWaterImage;
    GameObject          mUIBigBottleImage;
    
    
	void Start ()
    {
        mScreenIndex = 3;

        InitBaseScript();

        // GameObject.Find only returns active objects, so these images must be active in the scene
        // when Start runs; SetState switches them on later as each step allows, and a missing name
        // leaves the field null.
        mUIRedLight = GameObject.Find("UIPressRedLightImage");
        mUIWholeTable = GameObject.Find("UIPressWholeTableImage");
        mUITakeCupImage = GameObject.Find("UITakeCupImage");
        mUIPureWaterImage = GameObject.Find("UIPureWaterImage");
        mUIBigBottleImage = GameObject.Find("UIBigBottleImage");
       
        // GAFs
        mHeroGAFMovieClip = GameObject.Find("hero_baked").GetComponent<GAFBakedMovieClip>();
        mLightGAFMovieClip = GameObject.Find("light2_baked").GetComponent<GAFBakedMovieClip>();
        mWaterGAFMovieClip = GameObject.Find("water2a_baked").GetComponent<GAFBakedMovieClip>();
        mTableGAFMovieClip = GameObject.Find("table_baked").GetComponent<GAFBakedMovieClip>();
        mFishGAFMovieClip = GameObject.Find("fish_baked").GetComponent<GAFBakedMovieClip>();

        // Maps the hero sequence that just finished to the next state. "no", "tap" and "stop" all
        // lead back to WaitingNearTable. This works after TouchBigBottle or PurWaterNoCup because
        // mState differs at that point; if mState is already WaitingNearTable, the guard makes the
        // call do nothing.
        mHeroGAFMovieClip.on_stop_play += (movieClip) => 
        {
            string lCurrentSequence = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            if (lCurrentSequence == "open")
            {
                SetState(SCREEN_STATE.WaitingForClickOnLight);
            }
            else if (lCurrentSequence == "walk_01")
            {
                SetState(SCREEN_STATE.GotToRedLight);
            }
            else if (lCurrentSequence == "walk1")
            {
                SetState(SCREEN_STATE.GotToTable);
            }
            else if (lCurrentSequence == "stop")
            {
                SetState(SCREEN_STATE.WaitingNearTable);
            }
            else if (lCurrentSequence == "cap")
            {                
                SetState(SCREEN_STATE.HaveCup);
            }
            else if (lCurrentSequence == "no")
            {
                SetState(SCREEN_STATE.WaitingNearTable);
            }
            else if (lCurrentSequence == "tap")
            {
                SetState(SCREEN_STATE.WaitingNearTable);
            }            
        };
       
        // The fish plays "fly" once during PressRedLight and is then switched to a looping idle so
        // it keeps moving.
        mFishGAFMovieClip.on_stop_play += (movieClip) =>
        {
            string lCurrentSequence = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            if (lCurrentSequence == "fly")
            {
                mFishGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mFishGAFMovieClip.setSequence("fish_loop");
            }
        };

        // The end of "fly" hides the light in RedLightGotToWater. The end of "tap_water", started
        // in PurWater, is the only place this screen reports itself finished.
        mLightGAFMovieClip.on_stop_play += (movieClip) =>
        {
            string lCurrentSequence = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            if (lCurrentSequence == "fly")
            {
                SetState(SCREEN_STATE.RedLightGotToWater);                
            }
            else if (lCurrentSequence == "tap_water")
            {
                SendScreenFinishedEvent(true, -1, false);
            }
        };

        // The end of the water's "fly" ends the light's flight. The hint tutorial flag is set and
        // saved before the state change, so only the first run takes the ShowHintTutorial branch
        // and later runs go straight to RedLightInWater.
        mWaterGAFMovieClip.on_stop_play += (movieClip) =>
        {
            string lCurrentSequence = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            if (lCurrentSequence == "fly")
            {
                mWaterGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mWaterGAFMovieClip.setSequence("idle1");

                if (!Singleton<GameManager>.Instance.playerData.general.hintTutorialShowed)
                {
                    Singleton<GameManager>.Instance.playerData.general.hintTutorialShowed = true;
                    Singleton<GameManager>.Instance.SaveData();
                    SetState(SCREEN_STATE.ShowHintTutorial);
                }
                else
                {
                    SetState(SCREEN_STATE.RedLightInWater);
                }
            }
            else if (lCurrentSequence == "tap")
            {
                mWaterGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mWaterGAFMovieClip.setSequence("idle1");
            }
        };
       
        // Called after every handler above is attached, so no sequence end is missed.
        StartCommon();
    }
    
    /// <summary>
    /// Stores the start time in GameManager.screenTimeCounter, which OnPrepareToCloseScreen
    /// subtracts from. It then hides the hint buttons, resets the marks and starts the walk-in.
    /// </summary>
    public override void OnStartScreen()
    {        
        Singleton<AnalyticsUtils>.Instance.SendScreenEvent(gameObject.name);
        Singleton<GameManager>.Instance.screenTimeCounter = Time.time;

        Singleton<ScreensManager>.Instance.ShowHintButtons(false, false);

        HandleMarksOnUI();

        TurnOffAllMarks();
        mBackgroundImage.SetActive(true);
        
        SetState(SCREEN_STATE.WalkIn);

        Singleton<AudioManager>.Instance.PlayBackgroundMusicScreen(-1, 1.0f, true);
        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s2_open);
                
        Singleton<SocialServicesHelper>.Instance.MarkAchievment("ACHIEVEMENT_CHAPTER_2_ID", 100);
    }

    public override void OnPrepareToCloseScreen()
    {
        // Elapsed seconds are cut to whole seconds by the long cast: a start at 12.5 and a close
        // at 47.9 give 35.4, which is sent as 35.
        float lScreenTime = Time.time - Singleton<GameManager>.Instance.screenTimeCounter;
        Singleton<AnalyticsUtils>.Instance.SendScreenTiming(gameObject.name, (long)lScreenTime);

        base.OnPrepareToCloseScreen();
    }

    /// <summary>
    /// A call with the current state does nothing, so repeated taps or repeated sequence ends
    /// cannot restart an animation. After the switch, mState is updated and both hint checks run
    /// before any chained state is entered.
    /// </summary>
    void SetState(SCREEN_STATE newState)
    {
        if (mState != newState)
        {
            Debug.Log("Screen state from: " + mState + " to: " + newState);

            // Only GotToRedLight sets this. The recursive call comes after mState is assigned, so
            // the pass-through state is recorded and hint-checked before PressRedLight begins.
            SCREEN_STATE lNextState = SCREEN_STATE.None;

            switch (newState)
            {
                case SCREEN_STATE.WalkIn:
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("open");
                    ShowONGoingAnimation();
                    break;
                case SCREEN_STATE.WaitingForClickOnLight:
                    HideOnGoingAnimation();
                    mUIRedLight.SetActive(true);
                    break;
                case SCREEN_STATE.GoToLight:
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("walk_01");
                    ShowONGoingAnimation();
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s2_walk_01);
                    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN2__GO_TO_LIGHT);
                    break;
                case SCREEN_STATE.GotToRedLight:
                    lNextState = SCREEN_STATE.PressRedLight;
                    break;
                // The light, water and fish all start "fly" together with wrapMode Once, so each
                // raises its own on_stop_play when done.
                case SCREEN_STATE.PressRedLight:  
                    mLightGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;

                    mLightGAFMovieClip.enabled = false;
                    mLightGAFMovieClip.enabled = true;
                    mLightGAFMovieClip.setSequence("fly");
                    
                    mWaterGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mWaterGAFMovieClip.setSequence("fly");

                    mFishGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mFishGAFMovieClip.setSequence("fly");

                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s2_fly);
                    ShowONGoingAnimation();
                    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN2__PRESS_RED_LIGHT);
                    break;
                case SCREEN_STATE.RedLightGotToWater:
                    ShowONGoingAnimation();
                    // The light is hidden once it reaches the water. PurWater re-activates it and
                    // places it for its "tap_water" sequence.
                    mLightGAFMovieClip.gameObject.SetActive(false);
                    break;
                case SCREEN_STATE.ShowHintTutorial:
                    ShowONGoingAnimation();
                    // The listener is registered before the tutorial is shown, and
                    // OnHintTutorialFinished removes it, then moves on to RedLightInWater.
                    Singleton<EventManagerScript>.Instance.StartListening("event_hintTutorialFinished", OnHintTutorialFinished);
                    Singleton<ScreensManager>.Instance.ShowHintsTutorial();
                    break;
                // Reached either straight from the water handler or after the tutorial. This sets
                // the water and fish to looping idles and offers the whole-table tap.
                case SCREEN_STATE.RedLightInWater:

                    mWaterGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                    mWaterGAFMovieClip.setSequence("idle1");

                    // wrapMode is set before the clip is re-enabled and its sequence chosen, so
                    // "fish_loop" starts looping.
                    mFishGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                  
                    mFishGAFMovieClip.enabled = false;
                    mFishGAFMovieClip.enabled = true;
                    mFishGAFMovieClip.setSequence("fish_loop");

                    HideOnGoingAnimation();
                    mUIWholeTable.SetActive(true);
                    break;

                case SCREEN_STATE.GoToTable:
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("walk1");
                    ShowONGoingAnimation();
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s2_walk_02);
                    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN2__GO_TO_TABLE);
                    break;
                case SCREEN_STATE.GotToTable:
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("stop");
                    break;
                case SCREEN_STATE.WaitingNearTable:
                    // The take-cup image is shown only while the cup is not yet held. The pour and
                    // big-bottle images are always shown near the table.
                    mUITakeCupImage.SetActive((!Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S2_Cup)));
                    HideOnGoingAnimation();
                    mUIPureWaterImage.SetActive(true);
                    mUIBigBottleImage.SetActive(true);
                    break;
                case SCREEN_STATE.TakingCup:
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("cap");
                    mTableGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mTableGAFMovieClip.setSequence("cap");
                    ShowONGoingAnimation();
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s2_cap);
                    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN2__TAKE_CUP);
                    break;
                case SCREEN_STATE.HaveCup:
                    HideOnGoingAnimation();
                    mUIWholeTable.SetActive(true);
                    // The cup is added when the "cap" animation finishes, not when it is tapped,
                    // so hint checks during the animation still see no cup.
                    Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S2_Cup);
                    break;
                case SCREEN_STATE.PurWater:
                    ShowONGoingAnimation();
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("tap_water");
                    mWaterGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mWaterGAFMovieClip.setSequence("tap_water");
                    mLightGAFMovieClip.gameObject.SetActive(true);
                    mLightGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mLightGAFMovieClip.setSequence("tap_water");
                    // Only x is moved; y is set to 0 and z keeps its current value.
                    mLightGAFMovieClip.transform.localPosition = new Vector3(2.484f, 0, mLightGAFMovieClip.transform.localPosition.z);
                    
                    // The cup is removed as pouring starts. The screen then ends when the light's
                    // "tap_water" finishes.
                    Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S2_Cup);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s2_tap_water);
                    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN2__FILL_WATER);
                    break;
                case SCREEN_STATE.TouchBigBottle:
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("no");
                    break;
                case SCREEN_STATE.PurWaterNoCup:
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("tap");
                    mWaterGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mWaterGAFMovieClip.setSequence("tap");
                    ShowONGoingAnimation();
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s2_tap);
                    break;
            }

            mState = newState;

            CheckPicHintActivation();
            CheckBHintActivation();
            if (lNextState != SCREEN_STATE.None)
            {
                SetState(lNextState);
            }
        }
    }

    /// <summary>
    /// Unsubscribes before changing state, so a repeated tutorial-finished event does not run this
    /// again.
    /// </summary>
    void OnHintTutorialFinished(System.Object obj)
    {
        Singleton<EventManagerScript>.Instance.StopListening("event_hintTutorialFinished", OnHintTutorialFinished);

        SetState(SCREEN_STATE.RedLightInWater);
    }

    /// <summary>
    /// Compares the pressed object against the stored images. Both the whole-table image and the
    /// pour image lead to PurWater when the cup is held. Without the cup, the whole table walks the
    /// hero over, and the pour image plays the empty "tap" attempt.
    /// </summary>
    public override void OnUIPress(GameObject UIObject)
    {
        if (UIObject.Equals(mUIRedLight))
        {
            SetState(SCREEN_STATE.GoToLight);
        }
        else if (UIObject.Equals(mUIWholeTable))
        {
            if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S2_Cup))
            {
                SetState(SCREEN_STATE.PurWater);
            }
            else
            {
                SetState(SCREEN_STATE.GoToTable);
            }
        }
        else if (UIObject.Equals(mUITakeCupImage))
        {
            SetState(SCREEN_STATE.TakingCup);
        }
        else if (UIObject.Equals(mUIPureWaterImage))
        {
            if (!Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S2_Cup))
            {
                SetState(SCREEN_STATE.PurWaterNoCup);
            }
            else
            {
                SetState(SCREEN_STATE.PurWater);
            }
        }
        else if (UIObject.Equals(mUIBigBottleImage))
        {
            SetState(SCREEN_STATE.TouchBigBottle);
        }
    }

    /// <summary>
    /// Returns 0 when no hint applies. For example, in HaveCup it returns SCREEN2__TAKE_NEED_FILL,
    /// and in RedLightInWater it returns SCREEN2__TAKE_CUP.
    /// </summary>
    public override int GetPicHintIndex(bool activated)
    {
        int lRes = 0;

        if (mState == SCREEN_STATE.WaitingNearTable || 
            mState == SCREEN_STATE.RedLightInWater ||
            mState == SCREEN_STATE.ShowHintTutorial)
        {
            lRes = HintsManager.SCREEN2__TAKE_CUP;
        }
        else if (mState == SCREEN_STATE.HaveCup)
        {
            lRes = HintsManager.SCREEN2__TAKE_NEED_FILL;
        }

        return lRes;
    }
}
