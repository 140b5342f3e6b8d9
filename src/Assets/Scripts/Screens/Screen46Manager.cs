/*
 * Runs one interactive game screen as a state machine in which three baked GAF clips (hero,
 * birdman and a small bird) play the scene. Start looks up the scene objects and UI hotspots and
 * subscribes handlers to each clip's stop event. OnStartScreen restores the scene from the
 * persisted screen46State and enters EnterLeft. Taps reach OnUIPress, which either calls SetState
 * to start animations or starts a clip directly and sets a pending flag. When a sequence stops,
 * the handlers read its name to chain the next sequence, update items and persisted flags, and
 * usually return to Idle, which turns the hotspots back on.
 */
using UnityEngine;
using GAF.Core;
using GAFInternal.Core;
using static ScreenBaseScript;
using DG.Tweening;
public class Screen46Manager : ScreenBaseScript
{
    //object
    private enum SCREEN_STATE
    {
        /// <summary>
        /// SetState runs a state's entry actions only when the state changes. BirdClimbPole,
        /// HandleElephantHero and HandleElephantBird stay current while the player taps again, and
        /// OnUIPress branches on them to finish or cancel those actions.
        /// </summary>
        None,
        EnterLeft,
        Idle,
        TakeWheel,
        SelectBird,
        SelectHero,
        HandleLightNoStickIn,
        HandleElephantHero,
        HandleElephantBird,
        HeroReturnFromElephant,
        DragElephant,
        BirdReturnFromElephant,
        PutStick,
        HeroTryClimb,
        BirdClimbPole,
        CatchBird,
        GoLeft,
        HandleHeroHoleNo,
    }
    //SCREEN_STATE
    private SCREEN_STATE mState = SCREEN_STATE.None;
    //GameObject
    private GameObject mCloud;
    /// <summary>
    /// Shown only while screen46State.tookWheel is false, and hidden as soon as the pickup
    /// animation starts.
    /// </summary>
    private GameObject mWheel;
    /// <summary>
    /// The nose and body objects are hidden while a character's animation draws that part of the
    /// elephant, and shown again when the character lets go.
    /// </summary>
    private GameObject mElephantNose;
    private GameObject mElephantBody;
    /// <summary>
    /// Visible only after the stick is placed, which is persisted as screen46State.stickInPool.
    /// </summary>
    private GameObject mStick;
    private GAFBakedMovieClip mHeroGAFMovieClip;
    private GAFBakedMovieClip mBirdGAFMovieClip;
    /// <summary>
    /// The small bird clip plays sequences with the same names as the birdman or hero clip, so the
    /// two animations start together and stay in step.
    /// </summary>
    private GAFBakedMovieClip mSmallBirdyGAFMovieClip;
    //UI
    private GameObject mUIElephant;
    /// <summary>
    /// Hotspots the player taps; OnUIPress compares the tapped object against these references, and
    /// the Idle state decides which of them are active.
    /// </summary>
    private GameObject mUIWheel;
    private GameObject mUIHeroIdle;
    private GameObject mUIBirdIdle;
    private GameObject mUIPollUp;
    private GameObject mUIPollDown;
    private GameObject mUIGoLeft;
    //States
    bool mStateHeroStanding;
    /// <summary>
    /// Set when the hero is tapped during BirdClimbPole; the end of hero_idle1_up clears it and
    /// enters CatchBird.
    /// </summary>
    bool mStatePendingCatchBird;
    /// <summary>
    /// Set when the second character is sent to the elephant by tapping it; the end of birdman_up
    /// or hero_idle1_up clears it and starts that character's elephant animation.
    /// </summary>
    bool mStatePendingElephantPush;
    //method
    void Start()
    {
        mScreenIndex = 47;
        InitBaseScript();
        // GameObject.Find returns only active objects, so each of these must be active in the
        // scene when Start runs; later code only toggles them.
        mCloud = GameObject.Find("Cloud46");
        mWheel = GameObject.Find("wheel46");
        mElephantNose = GameObject.Find("nose46");
        mElephantBody = GameObject.Find("body46");
        mStick = GameObject.Find("stick46");
        mUIElephant = GameObject.Find("UI_46Elephant");
        mUIWheel = GameObject.Find("UI_46Wheel");
        mUIHeroIdle = GameObject.Find("UI_46HeroIdle");
        mUIBirdIdle = GameObject.Find("UI_46BirdIdle");
        mUIPollUp = GameObject.Find("UI_46PollUp");
        mUIPollDown = GameObject.Find("UI_46PollDown");
        mUIGoLeft = GameObject.Find("UI_46GoLeft");

        mHeroGAFMovieClip = GameObject.Find("hero46_baked").GetComponent<GAFBakedMovieClip>();
        mBirdGAFMovieClip = GameObject.Find("birdman46_baked").GetComponent<GAFBakedMovieClip>();
        mSmallBirdyGAFMovieClip = GameObject.Find("birdy46_baked").GetComponent<GAFBakedMovieClip>();
        // The handler looks up the name of the sequence that just stopped and branches on it, so
        // these strings must match the sequence names in the animation exactly. Most sequences are
        // played with Once, and their end is what drives the next step.
        mHeroGAFMovieClip.on_stop_play += (IGAFMovieClip movieClip) =>
        {
            string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            if (string.Equals(sequenceName, "enter_left"))
            {
                // Once the entry walk ends, the hero loops in idle and the screen becomes
                // interactive; the birdman's own enter_left is chained separately in the birdman
                // handler.
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("hero_idle1", true);
                SetState(SCREEN_STATE.Idle);
            }
            else if (string.Equals(sequenceName, "hero_idle1_to_idle2"))
            {
                // Second step of TakeWheel, after hero_idle1_to_idle2 set in SetState: the walk
                // sound stops, and the wheel object is hidden because the pickup animation draws
                // the wheel itself.
                AudioManager.Instance.StopGeneralSound();
                mWheel.SetActive(false);
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mHeroGAFMovieClip.setSequence("wheel_pickUp", true);
                AudioManager.Instance.PlaySound(AudioManager.Sound_s46_traffic_p2_wheel_pickUp);
            }
            else if (string.Equals(sequenceName, "wheel_pickUp"))
            {
                // The item is granted only when the pickup finishes, then the hero walks back with
                // the walk sound looping.
                ItemsManager.Instance.AddItem(ItemsManager.GAME_ITEMS.S46_Bycicle);
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mHeroGAFMovieClip.setSequence("hero_idle2_to_idle1", true);
                AudioManager.Instance.PlayGeneralSound(AudioManager.Sound_general_hero_walk, true);
            }
            else if (string.Equals(sequenceName, "hero_idle2_to_idle1"))
            {
                AudioManager.Instance.StopGeneralSound();
                // hero_idle2_to_idle1 ends both the wheel chain and the return from the elephant
                // (hero_elephant_down leads here). The wheel is recorded as taken only on the
                // wheel chain, which is any state other than HeroReturnFromElephant.
                if (mState != SCREEN_STATE.HeroReturnFromElephant)
                {
                    GameManager.Instance.screen46State.tookWheel = true;
                }
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mHeroGAFMovieClip.setSequence("hero_idle1", true);
                SetState(SCREEN_STATE.Idle);
            }
            else if (string.Equals(sequenceName, "hero_idle1_sit"))
            {
                // Reached after SelectBird, BirdReturnFromElephant or a bird descent. During
                // BirdReturnFromElephant the state is left alone so that the end of
                // birdman_nose_down is what returns to Idle.
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("hero_idle1_sit_idle", true);
                if (mState != SCREEN_STATE.BirdReturnFromElephant)
                {
                    SetState(SCREEN_STATE.Idle);
                }

            }
            else if (string.Equals(sequenceName, "hero_idle1_up"))
            {
                // hero_idle1_up is played by SelectHero, by GoLeft when the hero sits, and by hero
                // taps during BirdClimbPole or HandleElephantBird; the pending flags tell these
                // cases apart. For a pending push the state stays HandleElephantBird, so the end
                // of the push starts DragElephant.
                if (mStatePendingElephantPush)
                {
                    mStatePendingElephantPush = false;
                    ShowONGoingAnimation();
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("hero_elephant_push_idle1", true);
                    AudioManager.Instance.PlaySound(AudioManager.Sound_s46_traffic_p2_hero_elephant_push_idle1);
                    mElephantBody.SetActive(false);
                }
                else if (mStatePendingCatchBird)
                {
                    mStatePendingCatchBird = false;
                    // The hero is now standing next to the climbing birdman, so the catch starts
                    // as if the upper pole hotspot had been tapped.
                    SetState(SCREEN_STATE.CatchBird);
                }
                else
                {
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                    mHeroGAFMovieClip.setSequence("hero_idle1", true);
                    // In GoLeft the birdman was standing and starts walking at once, while the
                    // hero had to stand up first and now follows.
                    if (mState == SCREEN_STATE.GoLeft)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("hero_idle1_to_left", true);
                        AudioManager.Instance.PlaySound(AudioManager.Sound_s46_traffic_p2_hero_idle1_to_left);
                    }
                    else if ((mState != SCREEN_STATE.BirdClimbPole) &&
                        (mState != SCREEN_STATE.HandleElephantBird))
                    {
                        SetState(SCREEN_STATE.Idle);
                    }
                }
            }
            else if (string.Equals(sequenceName, "hero_clap_birdy"))
            {
                // End of the standing hero's clap at the unreachable bird: both the hero clip and
                // the small bird clip go back to their idle loops.
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("hero_idle1", true);
                mSmallBirdyGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mSmallBirdyGAFMovieClip.setSequence("birdy_idle", true);
                SetState(SCREEN_STATE.Idle);
            }
            else if (string.Equals(sequenceName, "hero_elephant_push_idle1"))
            {
                // If the birdman already holds the nose (HandleElephantBird), both characters are
                // in place and the elephant is dragged. Otherwise the hero holds the elephant and
                // waits for the birdman.
                if (mState == SCREEN_STATE.HandleElephantBird)
                {
                    SetState(SCREEN_STATE.DragElephant);
                }
                else
                {
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("hero_elephant_idle", true);
                }
            }
            else if (string.Equals(sequenceName, "hero_elephant_idle"))
            {
                // The state stays HandleElephantHero. The hero hotspot now recalls the hero, and
                // the bird and elephant hotspots send the birdman to help.
                HideOnGoingAnimation();
                mUIHeroIdle.SetActive(true);
                mUIBirdIdle.SetActive(true);
                mUIElephant.SetActive(true);
            }
            else if (string.Equals(sequenceName, "hero_elephant_down"))
            {
                // The body is shown again because the hero no longer draws it, and the hero walks
                // back through the same hero_idle2_to_idle1 step as the wheel chain.
                mElephantBody.SetActive(true);
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mHeroGAFMovieClip.setSequence("hero_idle2_to_idle1", true);
                AudioManager.Instance.PlayGeneralSound(AudioManager.Sound_general_hero_walk, true);
            }
            else if (string.Equals(sequenceName, "elephant_push"))
            {
                // Only the hero clip's end of elephant_push is handled, although both clips play
                // it. The elephant leaves this screen and is marked as carried for screen 44, then
                // the screen finishes toward 45.
                GameManager.Instance.screen46State.elephentInScreen = false;
                GameManager.Instance.screen44State.caringElephant = true;
                GameManager.Instance.screen44State.enterFrom = GameManager.Screen44State.EnterFromEnum.RightTraffic2;
                SendScreenFinishedEvent(false, 45, true);
            }
            else if (string.Equals(sequenceName, " hero_stick_in"))
            {
                // The name, including its leading space, is the same string PutStick plays, so the
                // two must stay identical. The stick moves from the inventory into the pole, and
                // the persisted flag keeps it shown on later visits.
                ItemsManager.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S44_Stick);
                GameManager.Instance.screen46State.stickInPool = true;
                mStick.SetActive(true);
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("hero_idle1", true);
                SetState(SCREEN_STATE.Idle);
            }
            else if (string.Equals(sequenceName, "hero_stick_try_elephant")
                || string.Equals(sequenceName, "hero_stick_try"))
            {
                // Either climbing attempt, with or without the elephant, ends with the hero back
                // in idle.
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("hero_idle1", true);
                SetState(SCREEN_STATE.Idle);
            }
            else if (string.Equals(sequenceName, "birdman_birdy_hero"))
            {
                // On the hero clip this marks the bird as taken: it is removed from the pole in
                // saved state and added to the items, and the hero sits.
                GameManager.Instance.screen46State.birdOnPole = false;
                ItemsManager.Instance.AddItem(ItemsManager.GAME_ITEMS.S46_Bird);
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("hero_idle1_sit", true);
                AudioManager.Instance.PlaySound(AudioManager.Sound_s46_traffic_p2_hero_idle1_sit);
            }
            else if (string.Equals(sequenceName, "hero_idle1_to_left"))
            {
                // The hero finished walking off to the left, so the screen finishes toward 45 with
                // the same enterFrom value as the elephant exit but without changing the elephant
                // flags.
                GameManager.Instance.screen44State.enterFrom = GameManager.Screen44State.EnterFromEnum.RightTraffic2;
                SendScreenFinishedEvent(false, 45, true);
            }
            else if (string.Equals(sequenceName, "hero_hole_no"))
            {
                // End of the hero's refusal at the empty hole, played when the hero has no stick
                // and none is in the pole.
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("hero_idle1", true);
                SetState(SCREEN_STATE.Idle);
            }
        };
        // The birdman handler works like the hero's, branching on the name of the sequence that
        // just stopped.
        mBirdGAFMovieClip.on_stop_play += (IGAFMovieClip movieClip) =>
        {
            string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            if (string.Equals(sequenceName, "enter_left"))
            {
                // The birdman enters, sits, then loops sitting, which matches mStateHeroStanding
                // starting as true.
                mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mBirdGAFMovieClip.setSequence("birdman_sit", true);
            }
            else if (string.Equals(sequenceName, "birdman_sit"))
            {
                mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mBirdGAFMovieClip.setSequence("birdman_sit_idle", true);
            }
            else if (string.Equals(sequenceName, "birdman_up"))
            {
                // birdman_up is played by SelectBird, by GoLeft when the hero stands, and by a
                // bird tap during HandleElephantHero. In GoLeft, for example, a standing hero
                // walks off directly while the sitting birdman stands first and then walks.
                if (mStatePendingElephantPush)
                {
                    mStatePendingElephantPush = false;
                    ShowONGoingAnimation();
                    mElephantNose.SetActive(false);
                    mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    // The state stays HandleElephantHero, so the end of birdman_elephant_nose
                    // starts DragElephant.
                    mBirdGAFMovieClip.setSequence("birdman_elephant_nose", true);

                }
                else if (mState == SCREEN_STATE.GoLeft)
                {
                    mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mBirdGAFMovieClip.setSequence("birdman_idle1_left", true);
                }
                else
                {
                    mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                    mBirdGAFMovieClip.setSequence("birdman_idle", true);
                }
            }
            else if (string.Equals(sequenceName, "birdman_try_birdy"))
            {
                // End of the birdman's failed reach for the bird without the stick; both clips
                // loop again and the screen is idle.
                mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mBirdGAFMovieClip.setSequence("birdman_idle", true);
                mSmallBirdyGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mSmallBirdyGAFMovieClip.setSequence("birdy_idle", true);
                SetState(SCREEN_STATE.Idle);
            }
            else if (string.Equals(sequenceName, "birdman_elephant_nose"))
            {
                // Mirror of the hero's push handler: if the hero already holds the elephant, both
                // are in place and the drag starts; otherwise the birdman holds the nose and
                // waits.
                if (mState == SCREEN_STATE.HandleElephantHero)
                {
                    SetState(SCREEN_STATE.DragElephant);
                }
                else
                {
                    mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mBirdGAFMovieClip.setSequence("birdman_nose_idle", true);
                    AudioManager.Instance.PlaySound(AudioManager.Sound_s46_traffic_p2_birdman_nose_idle);
                }
            }
            else if (string.Equals(sequenceName, "birdman_nose_idle"))
            {
                // Only the hero and bird hotspots are turned on here; the state stays
                // HandleElephantBird, and those taps decide between recalling the birdman and
                // sending the hero.
                HideOnGoingAnimation();
                mUIHeroIdle.SetActive(true);
                mUIBirdIdle.SetActive(true);
            }
            else if (string.Equals(sequenceName, "birdman_nose_down"))
            {
                // The nose object returns once the birdman lets go, and the birdman resumes
                // looping idle.
                mElephantNose.SetActive(true);
                mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mBirdGAFMovieClip.setSequence("birdman_idle", true);
                SetState(SCREEN_STATE.Idle);
            }
            else if (string.Equals(sequenceName, "birdman_birdy_up"))
            {
                // The birdman stays at the top of the pole with the bird. The cycle sound loops on
                // the second channel until CatchBird or a bird tap stops it, and the state stays
                // BirdClimbPole for the next tap.
                mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mBirdGAFMovieClip.setSequence("birdman_birdy_cycle", true);
                mSmallBirdyGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mSmallBirdyGAFMovieClip.setSequence("birdman_birdy_cycle", true);
                AudioManager.Instance.PlaySound2(AudioManager.Sound_s46_traffic_p2_birdman_birdy_cycleloop, true);
                HideOnGoingAnimation();
                mUIHeroIdle.SetActive(true);
                mUIPollUp.SetActive(true);
                mUIBirdIdle.SetActive(true);
            }
            else if (string.Equals(sequenceName, "birdman_birdy_down"))
            {
                // After the climb is cancelled by a bird tap, the hero sits only if his current
                // sequence is plain hero_idle1; then the screen returns to Idle.
                mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mBirdGAFMovieClip.setSequence("birdman_idle", true);
                mSmallBirdyGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mSmallBirdyGAFMovieClip.setSequence("birdy_idle", true);
                if (string.Equals(mHeroGAFMovieClip.currentSequence.name, "hero_idle1"))
                {
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("hero_idle1_sit", true);
                    AudioManager.Instance.PlaySound(AudioManager.Sound_s46_traffic_p2_hero_idle1_sit);
                }
                SetState(SCREEN_STATE.Idle);
            }
            else if (string.Equals(sequenceName, "birdman_birdy_hero"))
            {
                // The birdman clip's end of the catch; the hero clip's end of the same sequence is
                // what grants the bird item.
                mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mBirdGAFMovieClip.setSequence("birdman_idle", true);
                SetState(SCREEN_STATE.Idle);
            }
        };
        // These flags are reset only here, while OnStartScreen restores the rest of the scene from
        // persisted state.
        mStateHeroStanding = true;
        mStatePendingCatchBird = false;
        mStatePendingElephantPush = false;
        StartCommon();
    }



    public override void OnStartScreen()
    {
        // The order matters: marks are prepared and then turned off before the scene is rebuilt
        // from screen46State.
        HandleMarksOnUI();
        TurnOffAllMarks();
        mBackgroundImage.SetActive(true);
        mStick.SetActive(GameManager.Instance.screen46State.stickInPool);
        if (GameManager.Instance.screen46State.birdOnPole)
        {
            mSmallBirdyGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
            mSmallBirdyGAFMovieClip.setSequence("birdy_idle", true);
        }
        else
        {
            // Once the bird is taken, its clip is deactivated instead of played.
            mSmallBirdyGAFMovieClip.gameObject.SetActive(false);
        }
        mElephantNose.SetActive(GameManager.Instance.screen46State.elephentInScreen);
        mElephantBody.SetActive(GameManager.Instance.screen46State.elephentInScreen);
        mWheel.SetActive(!GameManager.Instance.screen46State.tookWheel);
        // The entry plays only if mState differs from EnterLeft, because SetState ignores a
        // repeated state.
        SetState(SCREEN_STATE.EnterLeft);
        SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN46__ENTER);
        StartCloudMovement();
    }

    /// <summary>
    /// Moves the cloud from x 8.5 to x -15 over 300 seconds while keeping its y, then the
    /// OnComplete callback calls this method again. The cloud jumps back to 8.5 each time, so it
    /// scrolls in an endless loop.
    /// </summary>
    private void StartCloudMovement()
    {
        mCloud.transform.localPosition = new Vector3(8.5f, mCloud.transform.localPosition.y, 1);
        mCloud.transform.DOLocalMoveX(-15, 300).OnComplete(StartCloudMovement);
    }

    /// <summary>
    /// Runs the entry actions for newState and only then stores it, so the entry code still sees
    /// the old mState. The hint checks run after the store and see the new state; a call with the
    /// current state does nothing.
    /// </summary>
    private void SetState(SCREEN_STATE newState)
    {
        if (mState != newState)
        {
            Debug.Log("Screen state from: " + mState + " to: " + newState);
            switch (newState)
            {
                case SCREEN_STATE.EnterLeft:
                    ShowONGoingAnimation();
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("enter_left", true);
                    mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mBirdGAFMovieClip.setSequence("enter_left", true);
                    AudioManager.Instance.PlaySound(AudioManager.Sound_s46_traffic_p2_enter_left);
                    break;
                // Shows hotspots from the flags. The wheel appears only if it is not taken and the
                // hero stands. Exactly one of the hero and bird hotspots is shown: the one for the
                // character who is not active. For example, after SelectBird the hero hotspot is
                // on and the wheel is off. The pole hotspots follow birdOnPole and the elephant
                // hotspot follows elephentInScreen.
                case SCREEN_STATE.Idle:
                    HideOnGoingAnimation();
                    mUIWheel.SetActive(!GameManager.Instance.screen46State.tookWheel && mStateHeroStanding);
                    mUIHeroIdle.SetActive(!mStateHeroStanding);
                    mUIBirdIdle.SetActive(mStateHeroStanding);
                    mUIPollUp.SetActive(GameManager.Instance.screen46State.birdOnPole);
                    mUIPollDown.SetActive(GameManager.Instance.screen46State.birdOnPole);
                    mUIElephant.SetActive(GameManager.Instance.screen46State.elephentInScreen);
                    mUIGoLeft.SetActive(true);
                    break;
                // Starts the wheel chain; the hero handler continues it through wheel_pickUp and
                // hero_idle2_to_idle1.
                case SCREEN_STATE.TakeWheel:
                    ShowONGoingAnimation();
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("hero_idle1_to_idle2", true);
                    AudioManager.Instance.PlayGeneralSound(AudioManager.Sound_general_hero_walk, true);
                    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN46__TAKE_BIKE);
                    break;
                // The hero sits while the birdman stands; the flag flips here, before the
                // animations end, so later taps and the next Idle already treat the birdman as
                // active.
                case SCREEN_STATE.SelectBird:
                    ShowONGoingAnimation();
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("hero_idle1_sit", true);
                    mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mBirdGAFMovieClip.setSequence("birdman_up", true);
                    AudioManager.Instance.PlaySound(AudioManager.Sound_s46_traffic_p2_hero_idle1_sit);
                    mStateHeroStanding = false;
                    break;
                // Mirror of SelectBird: the hero stands up and the birdman sits.
                case SCREEN_STATE.SelectHero:
                    ShowONGoingAnimation();
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("hero_idle1_up", true);
                    AudioManager.Instance.PlaySound(AudioManager.Sound_s46_traffic_p2_hero_idle1_up);
                    mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mBirdGAFMovieClip.setSequence("birdman_sit", true);
                    mStateHeroStanding = true;
                    break;
                // Tapping the upper pole without a stick in it: the standing hero claps at the
                // bird, with the small bird clip playing a matching sequence; otherwise the
                // birdman tries to reach it.
                case SCREEN_STATE.HandleLightNoStickIn:
                    ShowONGoingAnimation();
                    if (mStateHeroStanding)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("hero_clap_birdy", true);
                        mSmallBirdyGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mSmallBirdyGAFMovieClip.setSequence("hero_clap_birdy", true);
                        AudioManager.Instance.PlaySound(AudioManager.Sound_s46_traffic_p2_hero_clap_birdy);
                    }
                    else
                    {
                        mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mBirdGAFMovieClip.setSequence("birdman_try_birdy", true);
                        AudioManager.Instance.PlaySound(AudioManager.Sound_s46_traffic_p2_birdman_try_birdy);
                    }
                    break;
                // The body is hidden because the push animation draws it; the handler for
                // hero_elephant_push_idle1 decides whether to wait or drag.
                case SCREEN_STATE.HandleElephantHero:
                    ShowONGoingAnimation();
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("hero_elephant_push_idle1", true);
                    AudioManager.Instance.PlaySound(AudioManager.Sound_s46_traffic_p2_hero_elephant_push_idle1);
                    mElephantBody.SetActive(false);
                    break;
                // The birdman sits only if it is in its plain standing idle.
                case SCREEN_STATE.HeroReturnFromElephant:
                    ShowONGoingAnimation();
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("hero_elephant_down", true);
                    AudioManager.Instance.PlaySound(AudioManager.Sound_s46_traffic_p2_hero_elephant_down);
                    if (string.Equals(mBirdGAFMovieClip.currentSequence.name, "birdman_idle"))
                    {
                        mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mBirdGAFMovieClip.setSequence("birdman_sit", true);
                    }
                    break;
                // Mirror of HeroReturnFromElephant, with the hero sitting only from plain
                // hero_idle1.
                case SCREEN_STATE.BirdReturnFromElephant:
                    ShowONGoingAnimation();
                    mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mBirdGAFMovieClip.setSequence("birdman_nose_down", true);
                    AudioManager.Instance.PlaySound(AudioManager.Sound_s46_traffic_p2_birdman_nose_down);
                    if (string.Equals(mHeroGAFMovieClip.currentSequence.name, "hero_idle1"))
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("hero_idle1_sit", true);
                        AudioManager.Instance.PlaySound(AudioManager.Sound_s46_traffic_p2_hero_idle1_sit);
                    }
                    break;
                // Both characters play elephant_push together, and the hero clip's end leaves the
                // screen.
                case SCREEN_STATE.DragElephant:
                    ShowONGoingAnimation();
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("elephant_push", true);
                    mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mBirdGAFMovieClip.setSequence("elephant_push", true);
                    AudioManager.Instance.PlaySound(AudioManager.Sound_s46_traffic_p2_elephant_push);
                    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN46__MOVE_ELEPHANT);
                    break;
                case SCREEN_STATE.HandleElephantBird:
                    ShowONGoingAnimation();
                    mElephantNose.SetActive(false);
                    mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mBirdGAFMovieClip.setSequence("birdman_elephant_nose", true);
                    AudioManager.Instance.PlaySound(AudioManager.Sound_s46_traffic_p2_birdman_elephant_nose);
                    break;
                // The sequence name includes a leading space and must match the string in the hero
                // handler.
                case SCREEN_STATE.PutStick:
                    ShowONGoingAnimation();
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence(" hero_stick_in", true);
                    AudioManager.Instance.PlaySound(AudioManager.Sound_s46_traffic_p2_hero_stick_in);
                    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN46__PUT_STICK);
                    break;
                // Which attempt plays depends only on whether the elephant is still on this
                // screen.
                case SCREEN_STATE.HeroTryClimb:
                    ShowONGoingAnimation();
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    if (GameManager.Instance.screen46State.elephentInScreen)
                    {
                        mHeroGAFMovieClip.setSequence("hero_stick_try_elephant", true);
                        AudioManager.Instance.PlaySound(AudioManager.Sound_s46_traffic_p2_hero_stick_try_elephant);
                    }
                    else
                    {
                        mHeroGAFMovieClip.setSequence("hero_stick_try", true);
                        AudioManager.Instance.PlaySound(AudioManager.Sound_s46_traffic_p2_hero_stick_try);
                    }
                    break;
                case SCREEN_STATE.BirdClimbPole:
                    ShowONGoingAnimation();
                    mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mBirdGAFMovieClip.setSequence("birdman_birdy_up", true);
                    mSmallBirdyGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mSmallBirdyGAFMovieClip.setSequence("birdman_birdy_up", true);
                    AudioManager.Instance.PlaySound(AudioManager.Sound_s46_traffic_p2_birdman_birdy_up);
                    break;
                // Stops the looping climb sound first; all three clips play the catch sequence,
                // and both character handlers react to its end.
                case SCREEN_STATE.CatchBird:
                    AudioManager.Instance.StopSound2();
                    ShowONGoingAnimation();
                    mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mBirdGAFMovieClip.setSequence("birdman_birdy_hero", true);
                    mSmallBirdyGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mSmallBirdyGAFMovieClip.setSequence("birdman_birdy_hero", true);
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("birdman_birdy_hero", true);
                    AudioManager.Instance.PlaySound(AudioManager.Sound_s46_traffic_p2_birdman_birdy_hero);
                    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN46__TAKE_BIRD);
                    break;
                // Each character either walks off directly or first stands. For example, with the
                // hero standing the hero plays hero_idle1_to_left and the birdman plays
                // birdman_up; the handlers then chain birdman_idle1_left.
                case SCREEN_STATE.GoLeft:
                    ShowONGoingAnimation();
                    mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mBirdGAFMovieClip.setSequence(mStateHeroStanding ? "birdman_up" : "birdman_idle1_left", true);
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence(mStateHeroStanding ? "hero_idle1_to_left" : "hero_idle1_up", true);
                    if (mStateHeroStanding)
                    {
                        AudioManager.Instance.PlaySound(AudioManager.Sound_s46_traffic_p2_hero_idle1_to_left);
                    }
                    else
                    {
                        AudioManager.Instance.PlaySound(AudioManager.Sound_s46_traffic_p2_hero_idle1_up);
                    }
                    break;
                // The only entry here that starts no sound; its end returns to Idle.
                case SCREEN_STATE.HandleHeroHoleNo:
                    ShowONGoingAnimation();
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("hero_hole_no", true);
                    break;
            }
            mState = newState;
            CheckPicHintActivation();
            CheckBHintActivation();
        }//newState
    }//SetState

    /// <summary>
    /// Each tap is matched to a hotspot by reference. The same hotspot means different actions
    /// depending on mState and on which character is active.
    /// </summary>
    public override void OnUIPress(GameObject UIObject)
    {
        if (Equals(UIObject, mUIWheel))
        {
            SetState(SCREEN_STATE.TakeWheel);
        }
        else if (Equals(UIObject, mUIBirdIdle))
        {
            // Cancels the climb without a state change; the end of birdman_birdy_down returns to
            // Idle.
            if (mState == SCREEN_STATE.BirdClimbPole)
            {
                mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mBirdGAFMovieClip.setSequence("birdman_birdy_down", true);
                mSmallBirdyGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mSmallBirdyGAFMovieClip.setSequence("birdman_birdy_down", true);
                AudioManager.Instance.PlaySound(AudioManager.Sound_s46_traffic_p2_birdman_birdy_down);
                AudioManager.Instance.StopSound2();
            }
            else if (mState == SCREEN_STATE.HandleElephantBird)
            {
                // The birdman holds the nose, and a bird tap recalls it.
                SetState(SCREEN_STATE.BirdReturnFromElephant);
            }
            else if (mState == SCREEN_STATE.HandleElephantHero)
            {
                // The hero holds the elephant, so the birdman is sent to help directly, keeping
                // HandleElephantHero for the DragElephant check.
                mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mBirdGAFMovieClip.setSequence("birdman_up", true);
                mStatePendingElephantPush = true;
                //updated in next frame with bird_up complete event
            }
            else
            {
                SetState(SCREEN_STATE.SelectBird);
            }
        }
        else if (Equals(UIObject, mUIHeroIdle))
        {
            // Catching starts only after the hero has stood up; the pending flag hands off to
            // CatchBird in the hero handler.
            if (mState == SCREEN_STATE.BirdClimbPole)
            {
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mHeroGAFMovieClip.setSequence("hero_idle1_up", true);
                AudioManager.Instance.PlaySound(AudioManager.Sound_s46_traffic_p2_hero_idle1_up);
                mStatePendingCatchBird = true;
            }
            else if (mState == SCREEN_STATE.HandleElephantBird)
            {
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mHeroGAFMovieClip.setSequence("hero_idle1_up", true);
                AudioManager.Instance.PlaySound(AudioManager.Sound_s46_traffic_p2_hero_idle1_up);
                mStatePendingElephantPush = true;
                //updated in next frame with hero_idle1_up complete event
            }
            else if (mState == SCREEN_STATE.HandleElephantHero)
            {
                SetState(SCREEN_STATE.HeroReturnFromElephant);
            }
            else
            {
                SetState(SCREEN_STATE.SelectHero);
            }
        }
        else if (Equals(UIObject, mUIPollDown))
        {
            // A standing hero places a stick from the inventory, climbs if one is already in the
            // pole, or refuses at the empty hole. The birdman acts only when the stick is in, and
            // a tap does nothing otherwise.
            if (mStateHeroStanding)
            {
                if (ItemsManager.Instance.HaveItem(ItemsManager.GAME_ITEMS.S44_Stick))
                {
                    SetState(SCREEN_STATE.PutStick);
                }
                else if (GameManager.Instance.screen46State.stickInPool)
                {
                    SetState(SCREEN_STATE.HeroTryClimb);
                }
                else
                {
                    SetState(SCREEN_STATE.HandleHeroHoleNo);
                }
            }
            else
            {
                if (GameManager.Instance.screen46State.stickInPool)
                {
                    SetState(SCREEN_STATE.BirdClimbPole);
                }
            }
        }
        else if (Equals(UIObject, mUIPollUp))
        {
            // During the climb this catches the bird; otherwise it starts a climb, or the failed
            // reach when no stick is in.
            if (mState == SCREEN_STATE.BirdClimbPole)
            {
                SetState(SCREEN_STATE.CatchBird);
            }
            else
            {
                if (GameManager.Instance.screen46State.stickInPool)
                {
                    SetState(SCREEN_STATE.BirdClimbPole);
                }
                else
                {
                    SetState(SCREEN_STATE.HandleLightNoStickIn);
                }
            }
        }
        else if (Equals(UIObject, mUIElephant))
        {
            // When one character already holds the elephant, the other is sent with the same
            // actions as the matching SetState case, but the state is not changed. For example,
            // with the hero holding the elephant (HandleElephantHero), a tap sends the birdman to
            // the nose, and its end starts DragElephant.
            if (mState == SCREEN_STATE.HandleElephantBird)
            {
                ShowONGoingAnimation();
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mHeroGAFMovieClip.setSequence("hero_elephant_push_idle1", true);
                AudioManager.Instance.PlaySound(AudioManager.Sound_s46_traffic_p2_hero_elephant_push_idle1);
                mElephantBody.SetActive(false);
            }
            else if (mState == SCREEN_STATE.HandleElephantHero)
            {
                ShowONGoingAnimation();
                mElephantNose.SetActive(false);
                mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mBirdGAFMovieClip.setSequence("birdman_elephant_nose", true);
                AudioManager.Instance.PlaySound(AudioManager.Sound_s46_traffic_p2_birdman_elephant_nose);
            }
            else
            {
                if (mStateHeroStanding)
                {
                    SetState(SCREEN_STATE.HandleElephantHero);
                }
                else
                {
                    SetState(SCREEN_STATE.HandleElephantBird);
                }
            }
        }
        else if (Equals(UIObject, mUIGoLeft))
        {
            SetState(SCREEN_STATE.GoLeft);
        }


    }

    /// <summary>
    /// Picks the pictured hint in priority order: place the stick, then take the bird, then move
    /// the elephant, and 0 once none applies. For example, with the stick placed, the bird taken
    /// and the elephant still present, it returns SCREEN_46_MOVE_ELEPHANT.
    /// </summary>
    public override int GetPicHintIndex(bool activated)
    {
        int ret = 0;
        if (!GameManager.Instance.screen46State.stickInPool)
        {
            ret = HintsManager.SCREEN_46_PUT_STICK;
        }
        else if (GameManager.Instance.screen46State.birdOnPole)
        {
            ret = HintsManager.SCREEN_46_TAKE_BIRD;
        }
        else if (GameManager.Instance.screen46State.elephentInScreen)
        {
            ret = HintsManager.SCREEN_46_MOVE_ELEPHANT;
        }
        return ret;
    }

};
