/*
 * Runs one interactive scene as a state machine. Start looks up the scene objects by name and
 * subscribes to the stop events of the hero and birdman clips. OnStartScreen rebuilds the visuals
 * from the persisted screen37State, screen36State and screen39State flags and picks the entry
 * state. OnUIPress maps hotspot taps to states, and SetState starts the matching clips and sounds.
 * When a hero clip finishes, its stop handler applies that step's outcome, such as setting flags,
 * adding items or switching idle loops, and then usually returns to IdleRight, which enables the
 * hotspots that the updated flags allow.
 */
using UnityEngine;
using GAF.Core;
using GAFInternal.Core;

public class Screen37Manager : ScreenBaseScript
{
    /// <summary>
    /// Every state except None and IdleRight starts one or more clips. The scene then waits in that
    /// state until a stop callback moves it on.
    /// </summary>
    private enum SCREEN_STATE
    {
        None,
        OpenAnimation,
        HeroEnter,
        IdleRight,
        TalkFisherman,
        AskFlower,
        ConnectCable,
        FixAntena,
        MoveTV,
        ExitRight,
        CheckPipe
    }

    /// <summary>
    /// Starts at None, the enum default, so the first SetState call always passes the inequality
    /// check.
    /// </summary>
    private SCREEN_STATE mState;

    /// <summary>
    /// Resolved once in Start. Nearly all state changes come from the hero clip's stop event. The
    /// birdman clip's stop event only ends the opening animation.
    /// </summary>
    private GAFBakedMovieClip mHeroGAFMovieClip;
    private GAFBakedMovieClip mFishermanGAFMovieClip;
    private GAFBakedMovieClip mTVGAFMovieClip;
    private GAFBakedMovieClip mBirdmanGAFMovieClip;
    private GAFBakedMovieClip mAntgenaGAFMovieClip;

    /// <summary>
    /// Both are set up in OnStartScreen with different move offsets.
    /// </summary>
    private Screen35FloatingTVScript mFlotingTV1Script;
    private Screen35FloatingTVScript mFlotingTV2Script;

    // UI
    private GameObject mUIBirdmanImage;
    /// <summary>
    /// These are tappable hotspots. OnUIPress compares the pressed object against them, and
    /// IdleRight decides which of them are active.
    /// </summary>
    private GameObject mUIFishermanImage;
    private GameObject mUIAntenaImage;
    private GameObject mUIExitRightImage;
    private GameObject mUIPipeImage;
    private GameObject mUICableImage;
    private GameObject mUITVImage;
    /// <summary>
    /// Cable art. The off image is shown while the fisherman is in water and the cable is
    /// unplugged. The on image replaces it once cableIsConnected is set.
    /// </summary>
    private GameObject mCableOffImage;
    private GameObject mCableOnImage;
    /// <summary>
    /// Shown only while screen39State.allLightsAreOn is set, as decided in OnStartScreen.
    /// </summary>
    private GameObject mElectricityAnimation;

    /// <summary>
    /// GameObject.Find returns null for a missing or inactive object, so a renamed scene object
    /// makes the GetComponent calls below throw.
    /// </summary>
    void Start()
    {
        mScreenIndex = 38;
        InitBaseScript();
        mUIBirdmanImage = GameObject.Find("UI_37BirdmanImage");
        mUIFishermanImage = GameObject.Find("UI_37FishermanImage");
        mUIAntenaImage = GameObject.Find("UI_37AntenaImage");
        mUIExitRightImage = GameObject.Find("UI_AR37ExitRightImage");
        mUIPipeImage = GameObject.Find("UI_37PipeImage");
        mUICableImage = GameObject.Find("UI_37CableImage");
        mUITVImage = GameObject.Find("UI_37TVImage");
        mCableOffImage = GameObject.Find("screen37_cable_off");
        mCableOnImage = GameObject.Find("screen37_cable_on");
        mElectricityAnimation = GameObject.Find("ElectricityAnimation");

        mHeroGAFMovieClip = GameObject.Find("hero37a_baked").GetComponent<GAFBakedMovieClip>();
        mFishermanGAFMovieClip = GameObject.Find("fishman37_baked").GetComponent<GAFBakedMovieClip>();
        mTVGAFMovieClip = GameObject.Find("tv37b_baked").GetComponent<GAFBakedMovieClip>();
        mBirdmanGAFMovieClip = GameObject.Find("birdman37_baked").GetComponent<GAFBakedMovieClip>();
        mAntgenaGAFMovieClip = GameObject.Find("antenna37_baked").GetComponent<GAFBakedMovieClip>();
        mFlotingTV1Script = GameObject.Find("Floating37TV1").GetComponent<Screen35FloatingTVScript>();
        mFlotingTV2Script = GameObject.Find("Floating37TV2").GetComponent<Screen35FloatingTVScript>();

        // Reads the name of the sequence that just stopped and dispatches on it. Each branch
        // applies the outcome of the action that SetState started.
        mHeroGAFMovieClip.on_stop_play += (movieClip) => {
            string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            // This branch handles both entry walks and the second half of the plain pipe check.
            // Stopping the general sound ends the looping walk sound that the right-side entrance
            // starts.
            if ((sequenceName == "out_idle")||(sequenceName=="pipe_eye2")||(sequenceName=="pipe2"))
            {
                Singleton<AudioManager>.Instance.StopGeneralSound();
                SetState(SCREEN_STATE.IdleRight);
            }
            else if (sequenceName=="talk_fish")
            {
                SetState(SCREEN_STATE.IdleRight);
            }
            else if (sequenceName=="ask_flower")
            {
                // Returns the birdman to its looping idle after the flower exchange. Its own clip
                // was started with wrapMode Once.
                mBirdmanGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mBirdmanGAFMovieClip.setSequence("idle", true);

                SetState(SCREEN_STATE.IdleRight);
            }
            else if (sequenceName=="cable")
            {
                // The flag is persisted before IdleRight runs, because IdleRight reads
                // cableIsConnected to hide the cable hotspot.
                Singleton<GameManager>.Instance.screen37State.cableIsConnected = true;
                mCableOnImage.SetActive(true);
                mTVGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mTVGAFMovieClip.setSequence("idle_white", true);
                SetState(SCREEN_STATE.IdleRight);
            }
            else if (sequenceName == "fix_antenna")
            {
                // This runs after the first antenna fix. FixAntena has already set antennaIndex to
                // 1, which matches this "idle_1" loop.
                mTVGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mTVGAFMovieClip.setSequence("idle_1", true);
                SetState(SCREEN_STATE.IdleRight);
            }
            else if (sequenceName == "no")
            {
                SetState(SCREEN_STATE.IdleRight);
            }
            else if (sequenceName == "antenna_to")
            {
                // Resumes the looping idle for the channel that FixAntena already advanced. For
                // example, an antennaIndex of 3 selects "idle_3".
                mTVGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mTVGAFMovieClip.setSequence("idle_" + Singleton<GameManager>.Instance.screen37State.antennaIndex, true);
                SetState(SCREEN_STATE.IdleRight);
            }
            else if (sequenceName == "move_tv")
            {
                // Runs after a failed push. MoveTV hid the cable-on art, so this branch shows it
                // again and returns the TV to its channel loop.
                mCableOnImage.SetActive(true);
                mTVGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mTVGAFMovieClip.setSequence("idle_" + Singleton<GameManager>.Instance.screen37State.antennaIndex, true);
                SetState(SCREEN_STATE.IdleRight);
            }
            else if (sequenceName == "move_feather")
            {
                // Runs after a successful push. Clearing fishermanInWater hides the antenna and TV
                // hotspots in IdleRight. On later entries it also hides both cable images and the
                // TV renderer.
                Singleton<GameManager>.Instance.screen37State.fishermanInWater = false;
                mFishermanGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mFishermanGAFMovieClip.setSequence("idle2", true);
                SetState(SCREEN_STATE.IdleRight);
            }
            else if (sequenceName == "mask")
            {
                // Both the flag and the inventory item are set before IdleRight, which hides the
                // fisherman hotspot once tookMask is true.
                Singleton<GameManager>.Instance.screen37State.tookMask = true;
                Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S37_Mask);

                mFishermanGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mFishermanGAFMovieClip.setSequence("idle3", true);
                SetState(SCREEN_STATE.IdleRight);
            }
            else if (sequenceName == "idle_out")
            {
                // Leaves through the right exit. The next screen's state is told that the hero
                // enters from its left. The state stays here rather than returning to IdleRight,
                // because the screen is finishing.
                Singleton<AudioManager>.Instance.StopGeneralSound();
                Singleton<GameManager>.Instance.screen36State.enterFrom = GameManager.Screen36State.EnterFromEnum.Left;
                SendScreenFinishedEvent(false, 37, true);
            }
            else if (sequenceName == "guitar")
            {
                // Finishes the chapter. It clears the inventory, reports the time spent on the
                // screen, marks part 2 finished and saves, notifies analytics and the remote DB,
                // and then finishes the screen.
                Singleton<ItemsManager>.Instance.ClearItems();

                // Send timing event
                float timing = Time.time - Singleton<GameManager>.Instance.screenTimeCounter;
                Singleton<AnalyticsUtils>.Instance.SendScreenTiming(name, (long)timing);

                Singleton<GameManager>.Instance.playerData.general.playerFinishedPart2 = true;
                Singleton<GameManager>.Instance.SaveData();
                Singleton<FBUtils>.Instance.SendUserFinishedGameSegmentEvent(2);
                Singleton<FirebaseUtils>.Instance.SetRemoteDBUserFinishedChapter2();

                // If the rate-us dialog opens, finishing the screen waits for its close event.
                // Otherwise the screen finishes immediately with the same arguments.
                if (RateUsCanvasScript.ShowRateUsDialogIfNeeded())
                {
                    Singleton<EventManagerScript>.Instance.StartListening("event__wfruclose", OnRateUsClosed);
                }
                else
                {
                    SendScreenFinishedEvent(true, 44, false);
                }
            }
            else if (sequenceName == "pipe1")
            {
                // The pipe check without the eye is a two-part animation. pipe1 chains into pipe2,
                // and pipe2's end returns to IdleRight through the first branch.
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mHeroGAFMovieClip.setSequence("pipe2", true);
            }
            else if (sequenceName == "pipe_eye1")
            {
                // The eye entrance flag is set on screen39State before this screen finishes, so it
                // is already in place when the screen closes.
                Singleton<GameManager>.Instance.screen39State.needToShowEyeEntrence = true;
                SendScreenFinishedEvent(false, 40, false);
            }
        };

        // This is only reached on a first visit, where OpenAnimation plays the birdman's "open"
        // clip. Its end hands control to the hero entrance.
        mBirdmanGAFMovieClip.on_stop_play += (movieClip) => {
		    string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            if (sequenceName == "open") 
            {
                SetState(SCREEN_STATE.HeroEnter);
            }
        };
        StartCommon();
    }

    /// <summary>
    /// Unsubscribes before finishing, so a later close event cannot run this handler again.
    /// </summary>
    void OnRateUsClosed(object obj)
    {
        Singleton<EventManagerScript>.Instance.StopListening("event__wfruclose", OnRateUsClosed);
        SendScreenFinishedEvent(true, 44, false);
    }

    /// <summary>
    /// Runs on every entry and restores all visuals from persisted flags, so repeat visits show the
    /// progress already made.
    /// </summary>
    public override void OnStartScreen()
    {
        HandleMarksOnUI();
        TurnOffAllMarks();
        mBackgroundImage.SetActive(true);

        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
        // Loaded with false as the second argument. The SetState calls that start playback pass
        // true.
        mHeroGAFMovieClip.setSequence("out_idle", false);

        // Once the fisherman is out of the water, both cable images are hidden. Otherwise
        // cableIsConnected chooses between the off and on images.
        mCableOffImage.SetActive(!Singleton<GameManager>.Instance.screen37State.cableIsConnected && Singleton<GameManager>.Instance.screen37State.fishermanInWater);
        mCableOnImage.SetActive(Singleton<GameManager>.Instance.screen37State.cableIsConnected && Singleton<GameManager>.Instance.screen37State.fishermanInWater);
        // The fisherman's idle loop reflects progress. He uses idle1 while in water, idle2 after
        // leaving the water with the mask not yet taken, and idle3 after the mask is taken.
        if (Singleton<GameManager>.Instance.screen37State.fishermanInWater)
        {
            mFishermanGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
            mFishermanGAFMovieClip.setSequence("idle1", true);
        }
        else if (!Singleton<GameManager>.Instance.screen37State.tookMask)
        {
            mFishermanGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
            mFishermanGAFMovieClip.setSequence("idle2", true);
        }
        else
        {
            mFishermanGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
            mFishermanGAFMovieClip.setSequence("idle3", true);
        }

        // The electricity effect follows a flag held in screen39State. Its loop sound plays on the
        // sound2 channel only until the guitar has been taken.
        mElectricityAnimation.SetActive(Singleton<GameManager>.Instance.screen39State.allLightsAreOn);
        if (Singleton<GameManager>.Instance.screen39State.allLightsAreOn)
        {
            GetComponent<Animator>().Play("Screen37ElectricityAnimation");
            if (!Singleton<GameManager>.Instance.screen39State.tookGuitar)
            {
                Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s37_electric_loop, true, 0f, 1f);
            }
        }

        // Gives the two floating TVs different offsets, 0 and 0.3.
        mFlotingTV1Script.SetMoveOffset(0f);
        mFlotingTV2Script.SetMoveOffset(0.3f);
        // The TV is shown only while the fisherman is in water. An antennaIndex above 0 means the
        // antenna was fixed and selects the channel loop. Otherwise the closed idle plays.
        // FixAntena treats -1 as not yet fixed.
        if (Singleton<GameManager>.Instance.screen37State.fishermanInWater)
        {
            if (Singleton<GameManager>.Instance.screen37State.antennaIndex > 0)
            {
                mTVGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mTVGAFMovieClip.setSequence("idle_" + Singleton<GameManager>.Instance.screen37State.antennaIndex, true);
            }
            else
            {
                mTVGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mTVGAFMovieClip.setSequence("idle_close", true);
            }
        }
        else
        {
            mTVGAFMovieClip.GetComponent<Renderer>().enabled = false;
        }

        // Coming in through the eye pipe starts the background music for screen 35.
        if (Singleton<GameManager>.Instance.screen37State.enterFrom==GameManager.Screen37State.EnterFromEnum.EyePipe)
        {
            Singleton<AudioManager>.Instance.PlayBackgroundMusicScreen(35, 1f, true);
        }

        // On the first visit only, this plays the opening animation and sends the enter analytics
        // event. The flag is then cleared so later visits go straight to HeroEnter.
        if (Singleton<GameManager>.Instance.screen37State.firstTimeOnScreen)
        {
            SetState(SCREEN_STATE.OpenAnimation);
            Singleton<GameManager>.Instance.screen37State.firstTimeOnScreen = false;
            SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN37__ENTER, 0);
        }
        else
        {
            SetState(SCREEN_STATE.HeroEnter);
        }
    }

    /// <summary>
    /// Stops the sound2 channel, which carries the electric loop started in OnStartScreen, before
    /// the base close logic runs.
    /// </summary>
    public override void OnPrepareToCloseScreen()
    {
        Singleton<AudioManager>.Instance.StopSound2();
        base.OnPrepareToCloseScreen();
    }

    /// <summary>
    /// A request for the current state is ignored. mState is assigned only after the case has
    /// started its clips. The hint checks therefore see the new state.
    /// </summary>
    void SetState(SCREEN_STATE newState)
    {
        if (mState != newState)
        {
            Debug.Log("Screen state from: " + mState + " to: " + newState);
            SCREEN_STATE stateToSwitch = SCREEN_STATE.None;

            switch (newState)
            {
                case SCREEN_STATE.OpenAnimation:
                    ShowONGoingAnimation();
                    mBirdmanGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mBirdmanGAFMovieClip.setSequence("open", true);
                    mTVGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mTVGAFMovieClip.setSequence("idle_close", false);

                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s37_open);
                    break;
                // HeroEnter chooses the entry walk from enterFrom. Right plays the walk-in with a
                // looping walk sound. Any other value plays the pipe_eye2 emergence. Both clips
                // end in the stop handler's IdleRight branch.
                case SCREEN_STATE.HeroEnter:
                    ShowONGoingAnimation();
                    if (Singleton<GameManager>.Instance.screen37State.enterFrom == GameManager.Screen37State.EnterFromEnum.Right)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("out_idle", true);
                        Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_hero_walk, true);
                    }
                    else
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("pipe_eye2", true);
                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s37_pipe_eye2);
                    }
                    mBirdmanGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                    mBirdmanGAFMovieClip.setSequence("idle", true);
                    break;
                // IdleRight decides which hotspots are available from persisted flags. Birdman,
                // exit and pipe are always on. Antenna needs the fisherman in water, fisherman
                // needs the mask not yet taken, and cable needs the cable unplugged.
                case SCREEN_STATE.IdleRight:
                    HideOnGoingAnimation();
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                    mHeroGAFMovieClip.setSequence("idle", true);
                    mUIAntenaImage.SetActive(Singleton<GameManager>.Instance.screen37State.fishermanInWater);
                    mUIBirdmanImage.SetActive(true);
                    mUIExitRightImage.SetActive(true);
                    mUIFishermanImage.SetActive(!Singleton<GameManager>.Instance.screen37State.tookMask);
                    mUIPipeImage.SetActive(true);
                    mUICableImage.SetActive(!Singleton<GameManager>.Instance.screen37State.cableIsConnected);
                    // The TV can only be pushed after the antenna has been fixed, meaning
                    // antennaIndex is above 0, and while the fisherman is still in the water.
                    mUITVImage.SetActive((Singleton<GameManager>.Instance.screen37State.antennaIndex > 0) && Singleton<GameManager>.Instance.screen37State.fishermanInWater);
                    break;
                // With the fisherman in water, this only plays a talk clip. Once he is out, the
                // same tap plays the mask exchange. The hero clip's "mask" stop grants the item
                // and sets tookMask.
                case SCREEN_STATE.TalkFisherman:
                    ShowONGoingAnimation();
                    if (Singleton<GameManager>.Instance.screen37State.fishermanInWater)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("talk_fish", true);
                    }
                    else
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("mask", true);

                        mFishermanGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mFishermanGAFMovieClip.setSequence("mask", true);
                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s37_mask);

                        // The took-mask analytics event is sent when the exchange starts, not when
                        // the clip ends.
                        SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN37__TOOK_MASK, 0);
                    }
                    break;
                // Once screen39State.tookGuitar is set, the birdman tap plays the three-clip
                // guitar scene that ends the chapter. Before that, it plays the flower request,
                // which returns to IdleRight.
                case SCREEN_STATE.AskFlower:
                    ShowONGoingAnimation();
                    if (Singleton<GameManager>.Instance.screen39State.tookGuitar)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("guitar", true);

                        mBirdmanGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mBirdmanGAFMovieClip.setSequence("guitar", true);

                        mFishermanGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mFishermanGAFMovieClip.setSequence("guitar", true);
                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s37_guitar);
                        SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN37__GIVE_GUITAR, 0);
                    }
                    else
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("ask_flower", true);
                        mBirdmanGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mBirdmanGAFMovieClip.setSequence("ask_flower", true);
                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s37_ask_flower);
                    }
                    break;
                // Hides the unplugged art now. The plugged art is shown by the stop handler when
                // the hero's "cable" clip ends.
                case SCREEN_STATE.ConnectCable:
                    ShowONGoingAnimation();
                    mCableOffImage.SetActive(false);
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("cable", true);

                    mTVGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mTVGAFMovieClip.setSequence("cable", true);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s37_cable);
                    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN37__CONENCT_CABLE, 0);
                    break;
                case SCREEN_STATE.FixAntena:
                    ShowONGoingAnimation();
                    // Without the cable, the hero refuses with the "no" clip. With the cable, the
                    // first use takes antennaIndex from -1 to 1. Later uses cycle through channels
                    // 1 to 6.
                    if (Singleton<GameManager>.Instance.screen37State.cableIsConnected)
                    {
                        if (Singleton<GameManager>.Instance.screen37State.antennaIndex == -1)
                        {
                            mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                            mHeroGAFMovieClip.setSequence("fix_antenna", true);

                            mAntgenaGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                            mAntgenaGAFMovieClip.setSequence("fix_antenna", true);

                            mTVGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                            mTVGAFMovieClip.setSequence("fix_antenna", true);
                            Singleton<GameManager>.Instance.screen37State.antennaIndex = 1;
                            Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s37_fix_antenna);
                        }
                        else
                        {
                            mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                            mHeroGAFMovieClip.setSequence("antenna_to", true);

                            mAntgenaGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                                mAntgenaGAFMovieClip.setSequence("antenna_to2", true);

                            // The index is advanced and 7 wraps back to 1. For example, 6 becomes
                            // 7, which wraps to 1 and plays "antenna_to1". The index is changed
                            // before the clip starts, so the stop handler's idle loop uses the new
                            // channel.
                            Singleton<GameManager>.Instance.screen37State.antennaIndex = Singleton<GameManager>.Instance.screen37State.antennaIndex + 1;
                            if (Singleton<GameManager>.Instance.screen37State.antennaIndex == 7)
                            {
                                Singleton<GameManager>.Instance.screen37State.antennaIndex = 1;
                            }

                            mTVGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                            mTVGAFMovieClip.setSequence("antenna_to" + Singleton<GameManager>.Instance.screen37State.antennaIndex, true);
                            Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s37_antenna_to);
                        }
                    }
                    else
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("no", true);
                    }
                    break;
                // Only channel 6 succeeds and triggers the feather scene. Any other channel plays
                // a failed push whose TV clip name carries the index, for example "move_tv4", and
                // then returns to idle.
                case SCREEN_STATE.MoveTV:
                    ShowONGoingAnimation();
                    if (Singleton<GameManager>.Instance.screen37State.antennaIndex == 6)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("move_feather", true);

                        mTVGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mTVGAFMovieClip.setSequence("move_feather", true);

                        mFishermanGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mFishermanGAFMovieClip.setSequence("move_feather", true);

                        // The cable-on art is hidden during either push. Only the failed path's
                        // stop handler shows it again.
                        mCableOnImage.SetActive(false);
                        SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN37__SUCCESS_PUSH_TV, 0);
                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s37_move_feather);
                    }
                    else
                    {
                        mCableOnImage.SetActive(false);
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("move_tv", true);

                        mTVGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mTVGAFMovieClip.setSequence("move_tv" + Singleton<GameManager>.Instance.screen37State.antennaIndex, true);
                        SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN37__TRY_PUSH_TV, 0);
                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s37_move_tv);
                    }
                    break;
                case SCREEN_STATE.ExitRight:
                    ShowONGoingAnimation();
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("idle_out", true);
                    Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_hero_walk, true);
                    break;
                // With the eye from screen 36, the hero plays pipe_eye1, whose end finishes the
                // screen. Without the eye, the plain pipe1/pipe2 animation plays and returns to
                // idle.
                case SCREEN_STATE.CheckPipe:
                    ShowONGoingAnimation();
                    if (Singleton<GameManager>.Instance.screen36State.tookEye)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("pipe_eye1", true);
                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s37_pipe_eye1);

                        if (Singleton<GameManager>.Instance.screen39State.allLightsAreOn)
                        {
                            SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN37__USE_EYE_IN_HOLE_NO_CURRENT, 0);
                        }
                        else
                        {
                            SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN37__USE_EYE_IN_HOLE_WITH_CURRENT, 0);
                        }

                        // Setting usedHoleWithEye lets GetPicHintIndex move past the eye hint.
                        Singleton<GameManager>.Instance.screen37State.usedHoleWithEye = true;
                    }
                    else
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("pipe1", true);
                    }
                    break;
            }
            mState = newState;

            CheckPicHintActivation();
            CheckBHintActivation();

            if (stateToSwitch != SCREEN_STATE.None)
            {
                SetState(stateToSwitch);
            }
        }
    }
    
    /// <summary>
    /// Each hotspot maps to exactly one state. A press on any other object falls through every
    /// comparison and does nothing.
    /// </summary>
    public override void OnUIPress(GameObject UIObject)
    {
        if (UIObject.Equals(mUIFishermanImage))
        {
            SetState(SCREEN_STATE.TalkFisherman);
        }
        else if (UIObject.Equals(mUIBirdmanImage))
        {
            SetState(SCREEN_STATE.AskFlower);
        }
        else if (UIObject.Equals(mUICableImage))
        {
            SetState(SCREEN_STATE.ConnectCable);
        }
        else if (UIObject.Equals(mUIAntenaImage))
        {
            SetState(SCREEN_STATE.FixAntena);
        }
        else if (UIObject.Equals(mUITVImage))
        {
            SetState(SCREEN_STATE.MoveTV);
        }
        else if (UIObject.Equals(mUIExitRightImage))
        {
            SetState(SCREEN_STATE.ExitRight);
        }
        else if (UIObject.Equals(mUIPipeImage))
        {
            SetState(SCREEN_STATE.CheckPipe);
        }
    }

#region Hints
    /// <summary>
    /// Returns the hint for the first unmet step, in this order: connect cable, push TV, take mask,
    /// eye in hole, give guitar. It returns 0 when none applies, for example when every step before
    /// the guitar is done but the guitar has not been taken.
    /// </summary>
    public override int GetPicHintIndex(bool activated)
    {
        int hintIndex = 0;

		if (!Singleton<GameManager>.Instance.screen37State.cableIsConnected)
		{
			hintIndex = HintsManager.SCREEN_37_CONNECT_CABLE;
		}
        else if (Singleton<GameManager>.Instance.screen37State.fishermanInWater)
        {
            hintIndex = HintsManager.SCREEN_37_PUSH_TV;
        }
        else if (!Singleton<GameManager>.Instance.screen37State.tookMask)
        {
            hintIndex = HintsManager.SCREEN_37_TAKE_MASK;
        }
        else if (!Singleton<GameManager>.Instance.screen37State.usedHoleWithEye)
        {
            hintIndex = HintsManager.SCREEN_37_EYE_IN_HOLE;
        }
        else if (Singleton<GameManager>.Instance.screen39State.tookGuitar)
        {
            hintIndex = HintsManager.SCREEN_37_GIVE_GUITAR;
        }

        return hintIndex;
    }
        #endregion Hints
}
