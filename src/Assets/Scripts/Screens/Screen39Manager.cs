/*
 * Runs one interactive scene as a state machine. Start finds scene objects and UI hotspots by name
 * and subscribes to the stop events of the hero and eye GAF clips. OnStartScreen rebuilds what is
 * visible from the persistent screen39State flags in GameManager and chooses an entry state.
 * OnUIPress turns taps into SetState calls, which start animations and sounds. When a sequence
 * ends, the stop handlers write progress flags back and return to IdleRight or IdleLeft, or leave
 * the screen. A tap on the far side first walks the hero across, storing a pending flag that the
 * arriving idle state turns into a second, deferred state change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GAF.Core;
using GAFInternal.Core;

public class Screen39Manager : ScreenBaseScript
{
    /// <summary>
    /// Only IdleRight, IdleLeft and EyeIdle wait for input. The other states start a clip, and the
    /// clip's stop event chooses the next state.
    /// </summary>
    private enum SCREEN_STATE
    {
        None,
        OpenAnimation,
        IdleRight,
        RightCableAction,   //go left then right cable action
        GoLeft,
        GoOutRight,
        ShowEyeIn,
        IdleLeft,
        GoRight,
        TakeGuitar,         //go right then left take guitar
        UseLeftCable,       //go right then left use cable
        TakeGuitarUp,       //go right then left take guitar up
        EyeIdle,
        EyeOut,
    };

    /// <summary>
    /// Defaults to None, so the first SetState to any other value runs its entry actions. SetState
    /// ignores a request for the state already held.
    /// </summary>
    private SCREEN_STATE mState;
    private Animator mAnimator;

    /// <summary>
    /// Kept so that EyeOut can stop the loop that EyeIdle started.
    /// </summary>
    private Coroutine mEyeIdleLoopCoroutine;

    private GAFBakedMovieClip mHeroGAFMovieClip;
    private GAFBakedMovieClip mFireFlyGAFMovieClip;
    private GAFBakedMovieClip mMonsterGAFMovieClip;
    private GAFBakedMovieClip mScreensGAFMovieClip;
    private GAFBakedMovieClip mEyesGAFMovieClip;
    private GAFBakedMovieClip m3ScreensGAFMovieClip;

    private GameObject mUIGoInCaveImage;
    private GameObject mUIRightCable;
    private GameObject mUIOutRight;
    private GameObject mUIIdleRight;
    private GameObject mUIGuitar;
    private GameObject mUILeftCable;
    private GameObject mUIGuitarUp;
    private GameObject mUIEye;

    private GameObject mRightCable;
    private GameObject mLeftCable;
    private GameObject mLeftGradientBlackSquare;
    private GameObject mAllHeroRelatedItems;
    private GameObject mEyeInBlackSquare;
    private GameObject mEyeGradient;
    private GameObject mGuitarRegular;
    private GameObject mGuitarWithCable;
    private GameObject mGuitarUp;

    /// <summary>
    /// Local y of the right cable when it is raised, which happens when the guitar is up or the
    /// cable is on the guitar.
    /// </summary>
    private static float RIGHT_CABLE_UP_VALUE = 1.171f;
    /// <summary>
    /// Local y of the right cable when it hangs down, before the cable is used and again after the
    /// guitar is taken.
    /// </summary>
    private static float RIGHT_CABLE_DOWN_VALUE = 0.772f;

    /// <summary>
    /// Each pending flag is set by OnUIPress when the hero must first walk left, or right for the
    /// cable. The idle state reached on arrival clears the flag and chains the action.
    /// </summary>
    private bool mStatePendingTakeGuitar;
    private bool mStatePendingUseLeftCable;
    private bool mStatePendingRightCableAction;
    private bool mStatePendingGuitarUp;

    // Use this for initialization
    void Start ()
    {
        mScreenIndex = 40;
        InitBaseScript();

        mAnimator = GetComponent<Animator>();
        // GameObject.Find returns only active objects. Each of these must be active when Start
        // runs, or its field stays null and the later SetActive calls throw.
        mRightCable = GameObject.Find("RightCable");
        mLeftCable = GameObject.Find("LeftCable");
        mLeftGradientBlackSquare = GameObject.Find("LeftGradientBlackSquare");
        mAllHeroRelatedItems = GameObject.Find("AllHeroRelatedItems");
        mEyeInBlackSquare = GameObject.Find("EyeInBlackSquare");
        mEyeGradient = GameObject.Find("EyeGradient");
        mGuitarRegular = GameObject.Find("guitar_01");
        mGuitarWithCable = GameObject.Find("guitar_03");
        mGuitarUp = GameObject.Find("guitar_02");

        mUIGoInCaveImage = GameObject.Find("UI_39GoInCaveImage");
        mUIRightCable = GameObject.Find("UI_39RightCableImage");
        mUIOutRight = GameObject.Find("UI_39OutRight");
        mUIIdleRight = GameObject.Find("UI_39IdleRightImage");
        mUIGuitar = GameObject.Find("UI_39GuitarImage");
        mUILeftCable = GameObject.Find("UI_39LeftCableImage");
        mUIGuitarUp = GameObject.Find("UI_39GuitarUpImage");
        mUIEye = GameObject.Find("UI_39Eye");

        // If a named object is missing, Find returns null and GetComponent throws here, stopping
        // Start before the handlers are added.
        mHeroGAFMovieClip = GameObject.Find("hero39_baked").GetComponent<GAFBakedMovieClip>();
        mFireFlyGAFMovieClip = GameObject.Find("firefly39_baked").GetComponent<GAFBakedMovieClip>();
        mMonsterGAFMovieClip = GameObject.Find("monster39_baked").GetComponent<GAFBakedMovieClip>();
        mScreensGAFMovieClip = GameObject.Find("screens39_baked").GetComponent<GAFBakedMovieClip>(); //screen + eye
        mEyesGAFMovieClip = GameObject.Find("eye39_baked").GetComponent<GAFBakedMovieClip>();
        m3ScreensGAFMovieClip = GameObject.Find("3screens39_baked").GetComponent<GAFBakedMovieClip>(); //3 screens

        // eye_in ends in EyeIdle, which waits for a tap on the eye. eye_out marks screen 37 as
        // entered from the eye pipe, then finishes the screen with false and 38.
        mEyesGAFMovieClip.on_stop_play += (GAFInternal.Core.IGAFMovieClip movieClip) =>
        {
            string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            if (sequenceName == "eye_in")
            {
                SetState(SCREEN_STATE.EyeIdle);
            }
            else if (sequenceName == "eye_out")
            {
                Singleton<GameManager>.Instance.screen37State.enterFrom = GameManager.Screen37State.EnterFromEnum.EyePipe;
                SendScreenFinishedEvent(false, 38);
            }
        };

        // Chooses what to do from the name of the hero sequence that just ended. Every chained
        // sequence is started with wrap mode Once, so each one raises a single stop event.
        mHeroGAFMovieClip.on_stop_play += (GAFInternal.Core.IGAFMovieClip movieClip) =>
        {
            string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            if (sequenceName == "out_idle1")
            {
                SetState(SCREEN_STATE.IdleRight);
            }
            else if (sequenceName == "idle2_idle1")
            {
                SetState(SCREEN_STATE.IdleRight);
            }
            else if (sequenceName == "monster")
            {
                SetState(SCREEN_STATE.IdleRight);
            }
            else if (sequenceName == "cable")
            {
                //show lights
                if (!Singleton<GameManager>.Instance.screen39State.leftLightIsOn)
                {
                    // The light animation plays on animator layer 1 from time 0, and only the
                    // first time. Its sound plays only then as well.
                    mAnimator.Play("Screen39RightGradientBlackSquareAnimation", 1, 0);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s39_lights_on);
                }
                // Always chains into light_on. Its stop event saves leftLightIsOn and shows the
                // right cable again, which RightCableAction hid.
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mHeroGAFMovieClip.setSequence("light_on", true);
            }
            else if (sequenceName == "light_on")
            {
                Singleton<GameManager>.Instance.screen39State.leftLightIsOn = true;
                mRightCable.SetActive(true);
                SetState(SCREEN_STATE.IdleRight);
            }
            else if (sequenceName == "idle1_out" || sequenceName == "idle2_out")
            {
                // Walking out from either side marks screen 38 as entered from the cave, then
                // finishes with false and 39.
                Singleton<GameManager>.Instance.screen38State.enterFrom = GameManager.Screen38State.EnterFromEnum.Cave;
                SendScreenFinishedEvent(false, 39);
            }
            else if (sequenceName == "idle1_idle2")
            {
                SetState(SCREEN_STATE.IdleLeft);
            }
            else if (sequenceName == "guitar_stuck")
            {
                // TakeGuitar hid the plain guitar during the stuck animation; it comes back
                // because the guitar stays in place.
                mGuitarRegular.SetActive(true);
                SetState(SCREEN_STATE.IdleLeft);
            }
            else if (sequenceName == "no")
            {
                SetState(SCREEN_STATE.IdleLeft);
            }
            else if (sequenceName == "guitar_cable")
            {
                // Saves cableOnGuitar, raises the right cable to the up height, and shows the
                // cable and the guitar-with-cable objects that UseLeftCable hid.
                Singleton<GameManager>.Instance.screen39State.cableOnGuitar = true;
                mRightCable.transform.localPosition = new Vector2(mRightCable.transform.localPosition.x, RIGHT_CABLE_UP_VALUE);
                mRightCable.SetActive(true);
                mGuitarWithCable.SetActive(true);
                SetState(SCREEN_STATE.IdleLeft);
            }
            else if (sequenceName == "free_guitar")
            {
                // Saves guitarIsUp. The raised-guitar object replaces the one with the cable,
                // which RightCableAction hid along with the right cable.
                Singleton<GameManager>.Instance.screen39State.guitarIsUp = true;
                mGuitarUp.SetActive(true);
                mRightCable.SetActive(true);
                SetState(SCREEN_STATE.IdleRight);
            }
            else if (sequenceName == "take_guitar")
            {
                // Clears guitarIsUp and cableOnGuitar and sets tookGuitar, so later screen starts
                // hide all guitar objects and show the left cable. The cable drops back to the
                // down height, and the hero is set to idle2 before the guitar is added to the
                // items.
                Singleton<GameManager>.Instance.screen39State.guitarIsUp = false;
                Singleton<GameManager>.Instance.screen39State.cableOnGuitar = false;
                Singleton<GameManager>.Instance.screen39State.tookGuitar = true;
                mRightCable.transform.localPosition = new Vector2(mRightCable.transform.localPosition.x, RIGHT_CABLE_DOWN_VALUE);
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mHeroGAFMovieClip.setSequence("idle2", false);
                Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S39_Guitar);

                mGuitarUp.SetActive(false);

                mLeftCable.SetActive(true);
                mRightCable.SetActive(true);

                SetState(SCREEN_STATE.IdleLeft);
            }
            else if (sequenceName == "cable_no")
            {
                // cable_no only plays; both cables, hidden when RightCableAction began, are shown
                // again and no flag changes.
                mRightCable.SetActive(true);
                mLeftCable.SetActive(true);
                SetState(SCREEN_STATE.IdleRight);
            }
        };

        // Pending flags start cleared. A stale flag would chain an action on the first idle
        // arrival.
        mStatePendingTakeGuitar = false;
        mStatePendingUseLeftCable = false;
        mStatePendingRightCableAction = false;
        mStatePendingGuitarUp = false;

        StartCommon();
    }

    /// <summary>
    /// Runs on each entry to the screen. It derives all visibility from the saved flags, so the
    /// scene matches progress however the player left.
    /// </summary>
    public override void OnStartScreen()
    {
        HandleMarksOnUI();
        TurnOffAllMarks();
        mBackgroundImage.SetActive(true);

        // The left dark overlay stays until the cable sequence has turned the left light on.
        mLeftGradientBlackSquare.SetActive(!Singleton<GameManager>.Instance.screen39State.leftLightIsOn);
        // The eye entrance overlays show only while the eye must be shown and not all lights are
        // on; the hero items are hidden for the whole eye entrance.
        mEyeInBlackSquare.SetActive(Singleton<GameManager>.Instance.screen39State.needToShowEyeEntrence && !Singleton<GameManager>.Instance.screen39State.allLightsAreOn);
        mAllHeroRelatedItems.SetActive(!Singleton<GameManager>.Instance.screen39State.needToShowEyeEntrence);
        mEyeGradient.SetActive(Singleton<GameManager>.Instance.screen39State.needToShowEyeEntrence && !Singleton<GameManager>.Instance.screen39State.allLightsAreOn);

        mGuitarRegular.SetActive(!Singleton<GameManager>.Instance.screen39State.cableOnGuitar);
        mGuitarWithCable.SetActive(Singleton<GameManager>.Instance.screen39State.cableOnGuitar && !Singleton<GameManager>.Instance.screen39State.guitarIsUp);
        mGuitarUp.SetActive(Singleton<GameManager>.Instance.screen39State.guitarIsUp);

        // Example: guitarIsUp false and cableOnGuitar true give y = 1.171 (up); both false give
        // 0.772 (down).
        mRightCable.transform.localPosition = new Vector2(mRightCable.transform.localPosition.x, (Singleton<GameManager>.Instance.screen39State.guitarIsUp || Singleton<GameManager>.Instance.screen39State.cableOnGuitar) ? RIGHT_CABLE_UP_VALUE : RIGHT_CABLE_DOWN_VALUE);
        // The loose left cable is shown only while it is neither on the guitar nor lifted with it.
        mLeftCable.SetActive(!Singleton<GameManager>.Instance.screen39State.cableOnGuitar && !Singleton<GameManager>.Instance.screen39State.guitarIsUp);

        // This is the final plain-guitar visibility. It replaces the value set above by also
        // requiring the guitar to be neither raised nor taken.
        mGuitarRegular.SetActive(!Singleton<GameManager>.Instance.screen39State.cableOnGuitar && !Singleton<GameManager>.Instance.screen39State.guitarIsUp && !Singleton<GameManager>.Instance.screen39State.tookGuitar);

        // Eye and three-screen clips are hidden by disabling their renderers, not their objects,
        // so their components stay active.
        mEyesGAFMovieClip.GetComponent<Renderer>().enabled = Singleton<GameManager>.Instance.screen39State.needToShowEyeEntrence;
        m3ScreensGAFMovieClip.GetComponent<Renderer>().enabled = Singleton<GameManager>.Instance.screen39State.allLightsAreOn;

        // With all lights on, the hero items are hidden and the screens loop "idle". Otherwise
        // they loop "clear" with false as the second argument.
        if (Singleton<GameManager>.Instance.screen39State.allLightsAreOn)
        {
            mAllHeroRelatedItems.SetActive(false);

            mScreensGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
            mScreensGAFMovieClip.setSequence("idle", true);
        }
        else
        {
            mScreensGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
            mScreensGAFMovieClip.setSequence("clear", false);
        }

        // On the eye entrance, ShowEyeIn plays eye_in. The hero clip is only set to out_idle1 with
        // false, unlike OpenAnimation, which passes true.
        if (Singleton<GameManager>.Instance.screen39State.needToShowEyeEntrence)
        {
            SetState(SCREEN_STATE.ShowEyeIn);
            mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
            mHeroGAFMovieClip.setSequence("out_idle1", false);
        }
        else
        {
            //firsttimechk
            if (Singleton<GameManager>.Instance.screen39State.firstTimeOnScreen)
            {
                // The flag is cleared before the analytics call, so the enter event is sent only
                // on the first normal visit, never on eye entrances.
                Singleton<GameManager>.Instance.screen39State.firstTimeOnScreen = false;
                SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN39__ENTER, 0);
            }
            SetState(SCREEN_STATE.OpenAnimation);
        }

        Singleton<AudioManager>.Instance.PlayBackgroundMusicScreen();
    }

    /// <summary>
    /// Entry actions for newState run while mState still holds the old state; GoOutRight reads it
    /// to pick its exit. mState is then assigned, hints are rechecked, and at most one deferred
    /// state is entered by recursion.
    /// </summary>
    private void SetState(SCREEN_STATE newState)
    {
        if (mState != newState)
        {
            Debug.Log("Screen state from: " + mState + " to: " + newState);

            // Set only by the two idle cases when a pending flag is found; None means no chained
            // action.
            SCREEN_STATE deferredState = SCREEN_STATE.None;

            switch (newState)
            {
                case SCREEN_STATE.OpenAnimation:
                    ShowONGoingAnimation();
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("out_idle1", true);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s39_out_idle1);
                    break;

                case SCREEN_STATE.IdleRight:
                    HideOnGoingAnimation();

                    // The right cable hotspot is hidden once the guitar is raised. The cave and
                    // exit hotspots are always offered on this side.
                    mUIRightCable.SetActive(!Singleton<GameManager>.Instance.screen39State.guitarIsUp);
                    mUIGoInCaveImage.SetActive(true);
                    mUIOutRight.SetActive(true);
                    // The guitar hotspots change only when all lights are on; otherwise they keep
                    // their last activity.
                    if (Singleton<GameManager>.Instance.screen39State.allLightsAreOn)
                    {
                        mUIGuitar.SetActive(!Singleton<GameManager>.Instance.screen39State.guitarIsUp && !Singleton<GameManager>.Instance.screen39State.tookGuitar);
                        mUILeftCable.SetActive(!Singleton<GameManager>.Instance.screen39State.cableOnGuitar && !Singleton<GameManager>.Instance.screen39State.tookGuitar);
                        mUIGuitarUp.SetActive(Singleton<GameManager>.Instance.screen39State.guitarIsUp && !Singleton<GameManager>.Instance.screen39State.tookGuitar) ;
                    }

                    // Reached after the GoRight walk when the cable was tapped from the left side.
                    if (mStatePendingRightCableAction)
                    {
                        mStatePendingRightCableAction = false;
                        deferredState = SCREEN_STATE.RightCableAction;
                    }
                    break;

                case SCREEN_STATE.RightCableAction:
                    ShowONGoingAnimation();
                    // Checked in this order: cable on guitar frees it; lights off runs the cable
                    // sequence; otherwise cable_no plays. Example: cableOnGuitar false and
                    // allLightsAreOn true give cable_no.
                    if (Singleton<GameManager>.Instance.screen39State.cableOnGuitar)
                    {
                        //free guitar
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("free_guitar", true);
                        mRightCable.SetActive(false);
                        mGuitarWithCable.SetActive(false);

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s39_freeGuitar);
                        SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN39__PULL_GUITAR_UP, 0);
                    }
                    else if (!Singleton<GameManager>.Instance.screen39State.allLightsAreOn)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("cable", true);

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s39_cable);
                        mRightCable.SetActive(false);
                    }
                    else if (Singleton<GameManager>.Instance.screen39State.allLightsAreOn)
                    {
                        //cable NO
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("cable_no", true);
                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s39_CableNo);
                        mRightCable.SetActive(false);
                        mLeftCable.SetActive(false);
                    }
                    break;

                case SCREEN_STATE.GoLeft:
                    ShowONGoingAnimation();
                    // With all lights on, the hero walks left. Otherwise the monster plays on the
                    // hero and monster clips, and the hero's stop event returns to IdleRight, so
                    // any pending flag stays set until IdleLeft is next entered.
                    if (Singleton<GameManager>.Instance.screen39State.allLightsAreOn)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("idle1_idle2", true);

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s39_idle1_idle2);
                    }
                    else
                    {
                        //monster
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("monster", true);

                        mMonsterGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mMonsterGAFMovieClip.setSequence("monster", true);

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s39_monster);
                    }
                    break;

                case SCREEN_STATE.GoOutRight:
                    ShowONGoingAnimation();
                    // The exit sequence is chosen by the state being left. From any other state
                    // only ShowONGoingAnimation runs, and no stop event leaves the screen.
                    if (mState == SCREEN_STATE.IdleRight)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("idle1_out", true);

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s39_idle1_out);
                    }
                    else if (mState == SCREEN_STATE.IdleLeft)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("idle2_out", true);

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s39_idle2_out);
                    }
                    break;

                case SCREEN_STATE.ShowEyeIn:
                    ShowONGoingAnimation();
                    mEyesGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mEyesGAFMovieClip.setSequence("eye_in", true);

                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s39_EyeIn);

                    // The eye-in overlay animation runs on animator layer 2 from time 0, beside
                    // the eye clip.
                    mAnimator.Play("Screen39EyeInAnimation", 2, 0);
                    break;

                case SCREEN_STATE.IdleLeft:
                    HideOnGoingAnimation();

                    mUIOutRight.SetActive(true);
                    mUIIdleRight.SetActive(true);
                    if (Singleton<GameManager>.Instance.screen39State.allLightsAreOn)
                    {
                        mUIGuitar.SetActive(!Singleton<GameManager>.Instance.screen39State.guitarIsUp && !Singleton<GameManager>.Instance.screen39State.tookGuitar);
                        mUILeftCable.SetActive(!Singleton<GameManager>.Instance.screen39State.cableOnGuitar && !Singleton<GameManager>.Instance.screen39State.tookGuitar);
                        mUIGuitarUp.SetActive(Singleton<GameManager>.Instance.screen39State.guitarIsUp && !Singleton<GameManager>.Instance.screen39State.tookGuitar);                       
                    }
                    // Unlike IdleRight, this side offers the return hotspot instead of the cave
                    // and exit pair.
                    mUIRightCable.SetActive(!Singleton<GameManager>.Instance.screen39State.guitarIsUp);

                    // If several flags are set, each later check overwrites deferredState.
                    // TakeGuitarUp has the highest priority, then UseLeftCable, then TakeGuitar,
                    // and all found flags are cleared.
                    if (mStatePendingTakeGuitar)
                    {
                        mStatePendingTakeGuitar = false;
                        deferredState = SCREEN_STATE.TakeGuitar;
                    }

                    if (mStatePendingUseLeftCable)
                    {
                        mStatePendingUseLeftCable = false;
                        deferredState = SCREEN_STATE.UseLeftCable;
                    }

                    if (mStatePendingGuitarUp)
                    {
                        mStatePendingGuitarUp = false;
                        deferredState = SCREEN_STATE.TakeGuitarUp;
                    }
                    break;

                case SCREEN_STATE.GoRight:
                    ShowONGoingAnimation();
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("idle2_idle1", true);

                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s39_idle2_idle1);
                    break;

                case SCREEN_STATE.TakeGuitar:
                    {
                        ShowONGoingAnimation();
                        // With the cable already on the guitar, the hero refuses with "no".
                        // Otherwise the plain guitar is hidden for the stuck animation and
                        // restored when it ends.
                        if (Singleton<GameManager>.Instance.screen39State.cableOnGuitar)
                        {
                            mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                            mHeroGAFMovieClip.setSequence("no", true);
                        }
                        else
                        {
                            //guitar - stuck
                            mGuitarRegular.SetActive(false);

                            mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                            mHeroGAFMovieClip.setSequence("guitar_stuck", true);

                            Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s39_GuitarStuck);
                        }
                    }
                    break;

                case SCREEN_STATE.UseLeftCable:
                    ShowONGoingAnimation();
                    // Both cables and the plain guitar are hidden while guitar_cable shows them in
                    // the hero's hands; its stop event sets what reappears.
                    mLeftCable.SetActive(false);
                    mRightCable.SetActive(false);
                    mGuitarRegular.SetActive(false);
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("guitar_cable", true);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s39_GuitarCable);
                    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN39__USE_CABLE_ON_GUITAR, 0);
                    break;

                case SCREEN_STATE.TakeGuitarUp:
                    ShowONGoingAnimation();
                    // The raised guitar and both cables are hidden for take_guitar. Its stop event
                    // shows the cables again and leaves the guitar hidden.
                    mLeftCable.SetActive(false);
                    mRightCable.SetActive(false);
                    mGuitarUp.SetActive(false);
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("take_guitar", true);

                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s39_take_guitar);
                    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN39__TAKE_GUITAR, 0);
                    break;

                case SCREEN_STATE.EyeIdle:
                    HideOnGoingAnimation();
                    // The eye hotspot is the only input offered. The idle loop's handle is stored
                    // so EyeOut can stop it.
                    mUIEye.SetActive(true);

                    mEyeIdleLoopCoroutine = StartCoroutine(EyeIdleLoop());
                    break;

                case SCREEN_STATE.EyeOut:
                    ShowONGoingAnimation();
                    mEyesGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mEyesGAFMovieClip.setSequence("eye_out", true);

                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s39_EyeOut);
                    mAnimator.Play("Screen39EyeOutAnimation", 2, 0);
                    // Stops the idle loop so it cannot restart eye_idle over eye_out. This relies
                    // on EyeIdle having stored the handle first.
                    StopCoroutine(mEyeIdleLoopCoroutine);
                    break;
            }

            //apply new state  
            mState = newState;
            // Hint checks run after mState changes, so they see the new state.
            CheckPicHintActivation();
            CheckBHintActivation();

            //if new state is deferred then change state

            if (deferredState != SCREEN_STATE.None)
            {
                // Runs only after mState is updated, so the chained action's entry logic sees the
                // idle state as the previous one.
                SetState(deferredState);
            }
        }
    }

    //-------------------

    private IEnumerator EyeIdleLoop()
    {
        // Waits 1 or 2 whole seconds, since the int overload of Random.Range excludes its maximum,
        // then plays eye_idle once. It stops after 100 plays unless stopped sooner.
        int idleCounter = 0;
        while (idleCounter < 100)
        {
            yield return new WaitForSeconds(Random.Range(1, 3));
            mEyesGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
            mEyesGAFMovieClip.setSequence("eye_idle", true);

            ++idleCounter;
        }
    }

    //------------------

    public override void OnUIPress(GameObject UIObject)
    { 
        // UIObject is compared with each cached hotspot in turn; a press on any other object is
        // ignored.
        if (UIObject.Equals(mUIGoInCaveImage))
        {
            SetState(SCREEN_STATE.GoLeft);
        }
        else if (UIObject.Equals(mUIRightCable))
        {
            // From the left side, the cable action is stored as pending and the hero walks right.
            // The GoRight stop event enters IdleRight, which runs the action.
            if (mState == SCREEN_STATE.IdleLeft)
            {
                mStatePendingRightCableAction = true;
                SetState(SCREEN_STATE.GoRight);
            }
            else
            {
                SetState(SCREEN_STATE.RightCableAction);
            }
        }
        else if (UIObject.Equals(mUIOutRight))
        {
            SetState(SCREEN_STATE.GoOutRight);
        }
        else if (UIObject.Equals(mUIIdleRight))
        {
            SetState(SCREEN_STATE.GoRight);
        }
        else if (UIObject.Equals(mUIEye))
        {
            SetState(SCREEN_STATE.EyeOut);
        }
        else if (UIObject.Equals(mUIGuitar))
        {
            // From the right side, the hero walks left first and IdleLeft runs the stored action.
            // If GoLeft plays the monster instead, the action waits.
            if (mState == SCREEN_STATE.IdleRight)
            {
                mStatePendingTakeGuitar = true;
                SetState(SCREEN_STATE.GoLeft);
            }
            else
            {
                SetState(SCREEN_STATE.TakeGuitar);
            }
        }
        else if (UIObject.Equals(mUILeftCable))
        {
            if (mState == SCREEN_STATE.IdleRight)
            {
                mStatePendingUseLeftCable = true;
                SetState(SCREEN_STATE.GoLeft);
            }
            else
            {
                SetState(SCREEN_STATE.UseLeftCable);
            }
        }
        else if (UIObject.Equals(mUIGuitarUp))
        {
            if (mState == SCREEN_STATE.IdleRight)
            {
                mStatePendingGuitarUp = true;
                SetState(SCREEN_STATE.GoLeft);
            }
            else
            {
                SetState(SCREEN_STATE.TakeGuitarUp);
            }
        }       
    }

    /// <summary>
    /// Returns HintsManager.SCREEN_39_USE_CABLE only while all lights are on and the guitar is not
    /// yet taken, and 0 otherwise, whatever activated is.
    /// </summary>
    public override int GetPicHintIndex(bool activated)
    {
        int uniqueHintIndex = 0;
        if (Singleton<GameManager>.Instance.screen39State.allLightsAreOn && !Singleton<GameManager>.Instance.screen39State.tookGuitar)
        {
            uniqueHintIndex = HintsManager.SCREEN_39_USE_CABLE;
        }
        return uniqueHintIndex;
    }
}
