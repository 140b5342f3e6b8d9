/*
 * Runs one scene of the game: a hero who walks between a right and a left resting spot and works a
 * swing, a TV, a spoon and a string. Button presses in OnUIPress ask SetState for a new state,
 * SetState starts the matching animation and sound, and the hero clip's on_stop_play handler
 * commits the outcome to GameManager and ItemsManager, then returns to WaitRight or WaitLeft.
 * Puzzle progress persists in the GameManager singleton: Start and OnStartScreen rebuild the scene
 * from it, and GetPicHintIndex picks a hint from it. An IdleGraphic coroutine, started with the
 * screen and stopped before it closes, plays idle animations while the hero is waiting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GAF.Core;
using GAFInternal.Core;


/// <summary>
/// Screen28 manager.
/// </summary>
public class Screen28Manager : ScreenBaseScript
{
    /// <summary>
    /// States of the scene. WaitRight and WaitLeft are the only resting states and the only ones in
    /// which most buttons act; the Handle, Walk and GoOut states each last for one animation, and
    /// on_stop_play leaves them.
    /// </summary>
    private enum SCREEN_STATE
    {
        None,
        Enter,
        EnterFromLeft,
        WaitRight,
        HandleSwing,
        GoOutLeft,
        GoOutRight,
        HandleTV,
        WaitLeft,
        HandleSpoon,
        WalkLeft,
        WalkRight,
        HandleString
    }

    /// <summary>
    /// Starts at None, the enum's default, so the first SetState call from OnStartScreen always
    /// gets past the guard that ignores a request for the current state.
    /// </summary>
    SCREEN_STATE mState;

    /// <summary>
    /// Clips on the hero, the TV, the string and the swing; sequences are chosen on them by name,
    /// and the hero clip's stop event drives every state change after an action.
    /// </summary>
    GAFBakedMovieClip mHeroGAFMovieClip;

    GAFBakedMovieClip mTVGAFMovieClip;

    GAFBakedMovieClip mStringGAFMovieClip;

    GAFBakedMovieClip mSwingGAFMovieClip;

    /// <summary>
    /// Button objects that OnUIPress compares against; the wait states show or hide them from the
    /// saved puzzle progress.
    /// </summary>
    GameObject mUIGoLeftImage;

    GameObject mUIGoRightImage;

    GameObject mUITVImage;

    GameObject mUIStringImage;

    GameObject mUISwingImage;

    GameObject mUISpoonImage;

    /// <summary>
    /// Scene object for the spoon lying in the room, separate from the spoon button.
    /// </summary>
    GameObject mSpoonImage;

    /// <summary>
    /// Handle of the idle loop, kept so OnPrepareToCloseScreen can stop it.
    /// </summary>
    Coroutine mIdleGraphicCoroutine;

    /// <summary>
    /// Deferred requests: a press for an object on the other side first walks the hero across and
    /// sets one of these, and the wait state reached at the end of the walk clears it and runs the
    /// action.
    /// </summary>
    bool mWaitingToTakeString;

    bool mWaitingForSpoonAction;

    bool mWaitingForSwingAction;

    void Start()
    {
        // Set before InitBaseScript, which runs next.
        mScreenIndex = 29;
        InitBaseScript();

        mHeroGAFMovieClip = GameObject.Find("hero28a_baked").GetComponent<GAFBakedMovieClip>();

        mTVGAFMovieClip = GameObject.Find("tv28_baked").GetComponent<GAFBakedMovieClip>();

        mStringGAFMovieClip = GameObject.Find("string28_baked").GetComponent<GAFBakedMovieClip>();

        mSwingGAFMovieClip = GameObject.Find("swing28_baked").GetComponent<GAFBakedMovieClip>();

        mUIGoLeftImage = GameObject.Find("UI_AL28GoLeftImage");

        mUIGoRightImage = GameObject.Find("UI_AR28GoRightImage");

        mUITVImage = GameObject.Find("UI28TVImage");

        mUIStringImage = GameObject.Find("UI28StringImage");

        mUISwingImage = GameObject.Find("UI28SwingImage");

        mUISpoonImage = GameObject.Find("UI28SpoonImage");

        mSpoonImage = GameObject.Find("spoon28");

        // Dispatches on the name of the sequence that just stopped. Game progress is written only
        // here, after an animation has played out, so leaving the screen mid-animation commits
        // nothing. Sequences that end on the right side return to WaitRight and those ending on
        // the left return to WaitLeft.
        mHeroGAFMovieClip.on_stop_play += (GAFInternal.Core.IGAFMovieClip movieClip) =>
        {
            // Reads the name from the clip passed to the event; idleA and idleB, played by
            // IdleGraphic, match no branch, so they stop without changing the state.
            string currSequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());

            if ("enter".Equals(currSequenceName))
            {
                SetState(SCREEN_STATE.WaitRight);
            }
            else
            if ("out_idleB".Equals(currSequenceName))
            {
                SetState(SCREEN_STATE.WaitLeft);
            }
            else
            if ("swing1".Equals(currSequenceName))
            {
                SetState(SCREEN_STATE.WaitRight);
            }
            else
            if ("swing2".Equals(currSequenceName))
            {
                // The string leaves the inventory and is tied to the swing; the swing clip moves
                // to the idle of that step so the change stays visible.
                Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S28_String);

                Singleton<GameManager>.Instance.screen28State.stringInPlace = true;

                // The same idle that Start restores when stringInPlace is set, so the scene looks
                // the same on the next visit.
                mSwingGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mSwingGAFMovieClip.setSequence("swing2_idle", true);

                SetState(SCREEN_STATE.WaitRight);
            }
            else
            if ("swing3".Equals(currSequenceName))
            {
                SetState(SCREEN_STATE.WaitRight);
            }
            else
            if ("swing4".Equals(currSequenceName))
            {
                // The owl item is used up and owlOnSwing is set; Start will then restore
                // swing4_idle unless the owl's state on screen 27 has moved on.
                Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S29_Owl);

                Singleton<GameManager>.Instance.screen28State.owlOnSwing = true;

                mSwingGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mSwingGAFMovieClip.setSequence("swing4_idle", true);

                SetState(SCREEN_STATE.WaitRight);
            }
            else
            if ("swing5".Equals(currSequenceName))
            {
                // Writes to screen 27's state, not this screen's; the next swing press then
                // reaches the Turned branch of HandleSwing.
                Singleton<GameManager>.Instance.screen27State.owlState = GameManager.Screen27State.OwlStateEnum.Turned;

                SetState(SCREEN_STATE.WaitRight);
            }
            else
            if ("swing5_2".Equals(currSequenceName))
            {
                SetState(SCREEN_STATE.WaitRight);
            }
            else
            if ("swing6".Equals(currSequenceName))
            {
                // OnGround is the last swing step: the swing button stays hidden in both wait
                // states from now on, and Start restores swing6_idle.
                Singleton<GameManager>.Instance.screen27State.owlState = GameManager.Screen27State.OwlStateEnum.OnGround;

                SetState(SCREEN_STATE.WaitRight);
            }
            else
            if ("tv1".Equals(currSequenceName))
            {
                SetState(SCREEN_STATE.WaitRight);
            }
            else
            if ("tv2".Equals(currSequenceName))
            {
                // tv2 and tv3 both mark the TV as seen; they differ only in the side the hero ends
                // on, which is the side he pressed from.
                Singleton<GameManager>.Instance.screen28State.tvWasOn = true;

                SetState(SCREEN_STATE.WaitRight);
            }
            else
            if ("tv3".Equals(currSequenceName))
            {
                Singleton<GameManager>.Instance.screen28State.tvWasOn = true;

                SetState(SCREEN_STATE.WaitLeft);
            }
            else
            if ("spoon1".Equals(currSequenceName))
            {
                // HandleSpoon hid the spoon when the animation began; spoon1 is the try without
                // scissors, so the spoon is put back.
                mSpoonImage.SetActive(true);

                SetState(SCREEN_STATE.WaitLeft);
            }
            else
            if ("spoon2".Equals(currSequenceName))
            {
                // With scissors, the scissors are spent, the spoon is added and tookSpoon is set,
                // which keeps both the spoon object and its button hidden from then on.
                Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S31_Scissors);

                Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S28_Spoon);

                Singleton<GameManager>.Instance.screen28State.tookSpoon = true;

                SetState(SCREEN_STATE.WaitLeft);
            }
            else
            if ("idleA_out".Equals(currSequenceName) || "idleB_out".Equals(currSequenceName))
            {
                // Leaving to the left sets screen 29's entry side to Right before the
                // screen-finished event is sent.
                Singleton<GameManager>.Instance.screen29State.EnterFrom = GameManager.Screen29State.EnterFromEnum.Right;

                SendScreenFinishedEvent(false, -1, true);
            }
            else
            if ("idleA_back".Equals(currSequenceName) || "idleB_back".Equals(currSequenceName))
            {
                // Leaving to the right ends the screen with 28 as the second argument, unlike the
                // -1 used on the left exit.
                SendScreenFinishedEvent(false, 28, true);
            }
            else
            if ("idleB_idleA".Equals(currSequenceName))
            {
                SetState(SCREEN_STATE.WaitRight);
            }
            else
            if ("idleA_idleB".Equals(currSequenceName))
            {
                SetState(SCREEN_STATE.WaitLeft);
            }
            else
            if ("string".Equals(currSequenceName))
            {
                // Adds the string and sets tookString, which hides the string button and makes
                // OnStartScreen remove the string clip on later visits.
                Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S28_String);

                Singleton<GameManager>.Instance.screen28State.tookString = true;
                
                SetState(SCREEN_STATE.WaitLeft);
            }
        };

        // Restores the swing from saved progress, checking the latest step first: OnGround gives
        // swing6_idle, Turned gives swing5_idle, owlOnSwing gives swing4_idle, stringInPlace gives
        // swing2_idle, and with none of these the clip is left as loaded.
        if (Singleton<GameManager>.Instance.screen27State.owlState == GameManager.Screen27State.OwlStateEnum.OnGround)
        {
            mSwingGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
            mSwingGAFMovieClip.setSequence("swing6_idle", false);
        }
        else
        if (Singleton<GameManager>.Instance.screen27State.owlState == GameManager.Screen27State.OwlStateEnum.Turned)
        {
            mSwingGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
            mSwingGAFMovieClip.setSequence("swing5_idle", false);
        }
        else
        if (Singleton<GameManager>.Instance.screen28State.owlOnSwing)
        {
            mSwingGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
            mSwingGAFMovieClip.setSequence("swing4_idle", false);
        }
        else
        if (Singleton<GameManager>.Instance.screen28State.stringInPlace)
        {
            mSwingGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
            mSwingGAFMovieClip.setSequence("swing2_idle", false);
        }

        // Clears any deferred action before the screen begins, so a walk started later runs only
        // the action pressed for it.
        mWaitingToTakeString = false;

        mWaitingForSpoonAction = false;

        mWaitingForSwingAction = false;

        // Called last, once the stop handler is attached and the swing is restored.
        StartCommon();
    }

    public override void OnStartScreen()
    {
        Singleton<AnalyticsUtils>.Instance.SendScreenEvent(gameObject.name);

        HandleMarksOnUI();

        TurnOffAllMarks();

        // FirstTimeOnScreen is cleared on every entry; the spoon object shows only while the spoon
        // has not been taken.
        mBackgroundImage.SetActive(true);

        Singleton<GameManager>.Instance.screen28State.FirstTimeOnScreen = false;

        mSpoonImage.SetActive(!Singleton<GameManager>.Instance.screen28State.tookSpoon);

        // Destroy is given the movie clip component here, not its GameObject.
        if (Singleton<GameManager>.Instance.screen28State.tookString)
            Destroy(mStringGAFMovieClip);

        // The entry side chosen by the previous screen picks the first animation: "enter" ends in
        // WaitRight, while out_idleB ends in WaitLeft. Only the right-side entry sends the enter
        // flow event.
        if (Singleton<GameManager>.Instance.screen28State.EnterFrom == GameManager.Screen28State.EnterFromEnum.Right)
        {
            SetState(SCREEN_STATE.Enter);

            SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN28__ENTER, 0);
        }
        else
        {
            SetState(SCREEN_STATE.EnterFromLeft);
        }

        // Started after the first state is set, so the first idle cannot fire before the hero has
        // finished entering.
        mIdleGraphicCoroutine = StartCoroutine(IdleGraphic());
    }

    public override void OnPrepareToCloseScreen()
    {
        // Stops the walking sound and the idle loop before the base class closes the screen, so
        // neither keeps running after it.
        Singleton<AudioManager>.Instance.StopSound2();

        StopCoroutine(mIdleGraphicCoroutine);

        base.OnPrepareToCloseScreen();
    }

    /// <summary>
    /// Loops until stopped. After each pause it plays a one-shot idle only if the hero is resting;
    /// during an action it does nothing and tries again after the next pause.
    /// </summary>
    IEnumerator IdleGraphic()
    {
        while (true)
        {
            // With integer arguments Unity's Random.Range leaves out the upper bound, so each
            // pause is 2, 3 or 4 whole seconds.
            yield return new WaitForSeconds(Random.Range(2, 5));

            // idleA belongs to the right spot and idleB to the left one, the same letters as the
            // idleA_idleB and idleB_idleA walks.
            if (mState == SCREEN_STATE.WaitRight)
            {
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mHeroGAFMovieClip.setSequence("idleA", true);
            }
            else
            if (mState == SCREEN_STATE.WaitLeft)
            {
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mHeroGAFMovieClip.setSequence("idleB", true);
            }
        }
    }

    /// <summary>
    /// Changes the state and starts what the new state needs. The switch runs while mState still
    /// holds the old state, so cases such as HandleTV, GoOutLeft and WalkLeft can pick a sequence
    /// by the side the hero is on. mState is assigned after the switch, then the hint checks run,
    /// then any sub-state the switch chose is entered by a recursive call.
    /// </summary>
    void SetState(SCREEN_STATE newState)
    {
        // A request for the current state does nothing, which also stops a repeated press from
        // restarting a running action.
        if (mState != newState)
        {
            Debug.Log("Screen state from: " + mState + " to: " + newState);

            // Left as None unless a wait state finds a deferred action; it is entered only after
            // mState has become the wait state, so the action case sees the hero's real side.
            SCREEN_STATE subState = SCREEN_STATE.None;

            switch (newState)
            {
                case SCREEN_STATE.Enter:
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("enter", true);

                    // The walking sound goes through PlaySound2 and is ended by StopSound2 when
                    // either wait state is reached or the screen closes.
                    Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s28_hero_walk, true, 0, 1f);

                    ShowONGoingAnimation();

                    break;
                
                case SCREEN_STATE.EnterFromLeft:
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("out_idleB", true);
                    
                    Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s28_hero_walk, true, 0, 1f);

                    ShowONGoingAnimation();

                    break;

                // Right resting spot. The TV button is always shown here, while the left spot
                // shows it only with the remote. String and spoon buttons disappear once those
                // objects are taken, and the swing button disappears once the owl is on the
                // ground.
                case SCREEN_STATE.WaitRight:
                    Singleton<AudioManager>.Instance.StopSound2();
                    
                    mUIGoLeftImage.SetActive(true);
                    
                    mUIGoRightImage.SetActive(true);
                    
                    mUIStringImage.SetActive(!Singleton<GameManager>.Instance.screen28State.tookString);
                    
                    mUISwingImage.SetActive(!(Singleton<GameManager>.Instance.screen27State.owlState == GameManager.Screen27State.OwlStateEnum.OnGround));
                    
                    mUITVImage.SetActive(true);

                    mUISpoonImage.SetActive(!Singleton<GameManager>.Instance.screen28State.tookSpoon);
                    
                    HideOnGoingAnimation();

                    // Example: swing pressed at WaitLeft sets mWaitingForSwingAction and walks
                    // right; when idleB_idleA stops, the handler sets WaitRight, this branch
                    // clears the flag, and the recursive call enters HandleSwing.
                    if (mWaitingForSwingAction)
                    {
                        mWaitingForSwingAction = false;
                        
                        subState = SCREEN_STATE.HandleSwing;
                    }

                    break;
                
                case SCREEN_STATE.WaitLeft:
                    Singleton<AudioManager>.Instance.StopSound2();
                    
                    mUIGoLeftImage.SetActive(true);
                    
                    mUIGoRightImage.SetActive(true);
                    
                    mUIStringImage.SetActive(!Singleton<GameManager>.Instance.screen28State.tookString);
                    
                    mUISwingImage.SetActive(!(Singleton<GameManager>.Instance.screen27State.owlState == GameManager.Screen27State.OwlStateEnum.OnGround));
                    
                    mUITVImage.SetActive(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S30_Remote));
                    
                    mUISpoonImage.SetActive(!Singleton<GameManager>.Instance.screen28State.tookSpoon);
                    
                    HideOnGoingAnimation();

                    // The spoon request is checked before the string one, so if both flags were
                    // set the spoon would run first and the string flag would wait for the next
                    // WaitLeft.
                    if (mWaitingForSpoonAction)
                    {
                        mWaitingForSpoonAction = false;
                        
                        subState = SCREEN_STATE.HandleSpoon;
                    }
                    else
                    if (mWaitingToTakeString)
                    {
                        mWaitingToTakeString = false;
                        
                        subState = SCREEN_STATE.HandleString;
                    }

                    break;
                
                // The branches are tried in order and the first match plays. Each step's finish,
                // written in the stop handler, is what makes the next branch match: string tied,
                // then owl placed, then owl turned, then owl on the ground.
                case SCREEN_STATE.HandleSwing:
                    // Holding the string wins over all other checks; the swing2 finish uses up the
                    // string and sets stringInPlace.
                    if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S28_String))
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("swing2", true);

                        mSwingGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mSwingGAFMovieClip.setSequence("swing2", true);

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s28_swing2);

                        SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN28__VODO_PART2, 0);
                    }
                    else
                    if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S29_Owl) &&
                        Singleton<GameManager>.Instance.screen28State.stringInPlace)
                    {
                        // Only the hero clip is given swing4; the swing clip changes when the
                        // animation stops, to swing4_idle.
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("swing4", true);

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s28_swing4);

                        SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN28__VODO_PART4, 0);
                    }
                    else
                    if (Singleton<GameManager>.Instance.screen28State.owlOnSwing &&
                        Singleton<GameManager>.Instance.screen27State.owlState == GameManager.Screen27State.OwlStateEnum.Regular)
                    {
                        // The owl is on the swing and still Regular on screen 27; the swing5
                        // finish changes it to Turned.
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("swing5", true);

                        mSwingGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mSwingGAFMovieClip.setSequence("swing5", true);

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s28_swing5);

                        SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN28__VODO_PART5, 0);
                    }
                    else
                    if (Singleton<GameManager>.Instance.screen27State.owlState == GameManager.Screen27State.OwlStateEnum.Turned)
                    {
                        // With the owl Turned, sawOwlTurned chooses between swing6, which puts the
                        // owl on the ground, and swing5_2, which sets nothing and returns to
                        // WaitRight, so pressing again gives swing5_2 until sawOwlTurned is set.
                        if (Singleton<GameManager>.Instance.screen27State.sawOwlTurned)
                        {
                            mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                            mHeroGAFMovieClip.setSequence("swing6", true);

                            mSwingGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                            mSwingGAFMovieClip.setSequence("swing6", true);

                            Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s28_swing6);

                            SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN28__VODO_PART7, 0);
                        }
                        else
                        {
                            mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                            mHeroGAFMovieClip.setSequence("swing5_2", true);

                            mSwingGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                            mSwingGAFMovieClip.setSequence("swing5_2", true);

                            SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN28__VODO_PART6, 0);
                        }
                    }
                    else
                    if (Singleton<GameManager>.Instance.screen28State.stringInPlace && 
                        Singleton<GameManager>.Instance.screen27State.owlState == GameManager.Screen27State.OwlStateEnum.Regular)
                    {
                        // String in place but no owl in the inventory or on the swing: swing3
                        // plays and nothing is saved.
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("swing3", true);
                        
                        mSwingGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mSwingGAFMovieClip.setSequence("swing3", true);

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s28_swing3);
                    }
                    else
                    if (!Singleton<GameManager>.Instance.screen28State.stringInPlace)
                    {
                        // No string tied and none held: swing1 plays and nothing is saved.
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("swing1", true);
                        
                        mSwingGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mSwingGAFMovieClip.setSequence("swing1", true);

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s28_swing1);
                        
                        SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN28__VODO_PART1, 0);
                    }

                    // Called after the chain whichever branch ran; HideOnGoingAnimation is called
                    // when a wait state is reached.
                    ShowONGoingAnimation();

                    break;

                // Without the remote, tv1 plays from either side and its finish always leads to
                // WaitRight. With the remote, the hero's side picks tv2 or tv3 on the hero, while
                // the TV clip plays tv2 in both cases.
                case SCREEN_STATE.HandleTV:
                    if (!Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S30_Remote))
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("tv1", true);

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s28_tv1);
                    }
                    else
                    {
                        if (mState == SCREEN_STATE.WaitRight)
                        {
                            mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                            mHeroGAFMovieClip.setSequence("tv2", true);

                            mTVGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                            mTVGAFMovieClip.setSequence("tv2", true);

                            Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s28_tv2);
                        }
                        else
                        if (mState == SCREEN_STATE.WaitLeft)
                        {
                            mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                            mHeroGAFMovieClip.setSequence("tv3", true);

                            mTVGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                            mTVGAFMovieClip.setSequence("tv2", true);

                            Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s28_tv3);
                        }

                        SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN28__OPEN_TV, 0);
                    }

                    ShowONGoingAnimation();

                    break;

                case SCREEN_STATE.HandleSpoon:
                    // Scissors decide the outcome: spoon2 takes the spoon, spoon1 only plays and
                    // puts it back.
                    if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S31_Scissors))
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("spoon2", true);

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s28_spoon2);

                        SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN28__TAKE_SPOON, 0);
                    }
                    else
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("spoon1", true);

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s28_spoon1);
                    }
                    
                    // Hidden at the start of both spoon sequences; the spoon1 finish shows it
                    // again.
                    mSpoonImage.SetActive(false);

                    ShowONGoingAnimation();

                    break;

                // The exit sequence depends on the side: idleB_out from the left spot, idleA_out
                // from the right. Both end in the same left-exit branch of the stop handler.
                case SCREEN_STATE.GoOutLeft:
                    if (mState == SCREEN_STATE.WaitLeft)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("idleB_out", true);
                    }
                    else
                    if (mState == SCREEN_STATE.WaitRight)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("idleA_out", true);
                    }

                    Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s28_hero_walk, true, 0, 1f);

                    ShowONGoingAnimation();

                    break;

                // Same pattern for the right exit: idleB_back or idleA_back, both handled by the
                // right-exit branch.
                case SCREEN_STATE.GoOutRight:
                    if (mState == SCREEN_STATE.WaitLeft)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("idleB_back", true);
                    }
                    else
                    if (mState == SCREEN_STATE.WaitRight)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("idleA_back", true);
                    }

                    Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s28_hero_walk, true, 0, 1f);

                    ShowONGoingAnimation();

                    break;

                // Walks only from WaitRight; the idleA_idleB finish sets WaitLeft, where a
                // deferred spoon or string action runs.
                case SCREEN_STATE.WalkLeft:
                    if (mState == SCREEN_STATE.WaitRight)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("idleA_idleB", true);

                        Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s28_hero_walk, true, 0, 1f);

                        ShowONGoingAnimation();
                    }

                    break;
               
                // The reverse walk, from WaitLeft only; the idleB_idleA finish sets WaitRight,
                // where a deferred swing action runs.
                case SCREEN_STATE.WalkRight:
                    if (mState == SCREEN_STATE.WaitLeft)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("idleB_idleA", true);

                        Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s28_hero_walk, true, 0, 1f);

                        ShowONGoingAnimation();
                    }

                    break;

                // No side check here: OnUIPress enters HandleString only from WaitLeft, directly
                // or through a deferred walk.
                case SCREEN_STATE.HandleString:
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("string", true);

                    mStringGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mStringGAFMovieClip.setSequence("string", true);

                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s28_string);

                    ShowONGoingAnimation();

                    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN28__TAKE_STRING, 0);

                    break;
            }

            // Assigned only after the switch, since the cases above read the previous state.
            mState = newState;

            // Hint checks run on every change, with the new state already stored.
            CheckPicHintActivation();

            CheckBHintActivation();

            // Runs a deferred action that a wait state picked up.
            if (subState != SCREEN_STATE.None)
            {
                SetState(subState);
            }
        }
    }

    /// <summary>
    /// Maps a pressed button to a state request. The swing belongs to the right spot, the spoon and
    /// string to the left one: pressed from the other spot, they set a waiting flag and walk first.
    /// Swing, spoon and string presses do nothing outside the two wait states.
    /// </summary>
    public override void OnUIPress(GameObject UIObject)
    {
        if (UIObject.Equals(mUIGoLeftImage))
        {
            SetState(SCREEN_STATE.GoOutLeft);
        }
        else
        if (UIObject.Equals(mUISwingImage))
        {
            // Example: at WaitRight the swing action starts at once; at WaitLeft the flag is set
            // first, because SetState(WalkRight) starts the walk and the flag is read only when
            // WaitRight is reached.
            if (mState == SCREEN_STATE.WaitRight)
            {
                SetState(SCREEN_STATE.HandleSwing);
            }
            else
            if (mState == SCREEN_STATE.WaitLeft)
            {
                mWaitingForSwingAction = true;

                SetState(SCREEN_STATE.WalkRight);
            }
        }
        else
        if (UIObject.Equals(mUITVImage))
        {
            // Sent whatever the current state is; HandleTV chooses the sequence from the side and
            // whether the remote is held.
            SetState(SCREEN_STATE.HandleTV);
        }
        else
        if (UIObject.Equals(mUISpoonImage))
        {
            // The spoon is acted on from the left spot only; from the right the hero walks left
            // and HandleSpoon runs from WaitLeft.
            if (mState == SCREEN_STATE.WaitLeft)
            {
                SetState(SCREEN_STATE.HandleSpoon);
            }
            else
            if (mState == SCREEN_STATE.WaitRight)
            {
                mWaitingForSpoonAction = true;

                SetState(SCREEN_STATE.WalkLeft);
            }
        }
        else
        if (UIObject.Equals(mUIStringImage))
        {
            // Same left-side pattern as the spoon, with mWaitingToTakeString as the deferred flag.
            if (mState == SCREEN_STATE.WaitLeft)
            {
                SetState(SCREEN_STATE.HandleString);
            }
            else
            if (mState == SCREEN_STATE.WaitRight)
            {
                mWaitingToTakeString = true;

                SetState(SCREEN_STATE.WalkLeft);
            }
        }
        else
        if (UIObject.Equals(mUIGoRightImage))
        { 
            SetState(SCREEN_STATE.GoOutRight);
        }
    }

    /// <summary>
    /// Returns the hint for the first unfinished step, checked in puzzle order, or 0 when no
    /// condition matches. Example: string in place, owl on swing, owl OnGround, screen 30 already
    /// visited, no remote held and remoteOnFloor false gives SCREEN_30_CATCH_MAN.
    /// </summary>
    public override int GetPicHintIndex(bool activated)
    {
        int hintIndex = 0;

        if (!Singleton<GameManager>.Instance.screen28State.stringInPlace)
        {
            hintIndex = HintsManager.SCREEN_28_ATTACH_STRING;
        }
        else
        if (Singleton<GameManager>.Instance.screen28State.stringInPlace && 
            !Singleton<GameManager>.Instance.screen28State.owlOnSwing)
        {
            hintIndex = HintsManager.SCREEN_28_OWL_ON_SWING;
        }
        else if (Singleton<GameManager>.Instance.screen28State.owlOnSwing &&
                 Singleton<GameManager>.Instance.screen27State.owlState == GameManager.Screen27State.OwlStateEnum.Regular)
        {
            // Owl on the swing and still Regular: the next step is the swing5 action.
            hintIndex = HintsManager.SCREEN_28_OWL_ON_GROUND1;
        }
        else
        if (Singleton<GameManager>.Instance.screen27State.owlState == GameManager.Screen27State.OwlStateEnum.Turned)
        {
            hintIndex = HintsManager.SCREEN_28_OWL_ON_GROUND2;
        }
        else
        if (!Singleton<GameManager>.Instance.screen30State.FirstTimeOnScreen &&
            !Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S30_Remote) &&
            !Singleton<GameManager>.Instance.screen30State.remoteOnFloor)
        {
            // The later hints check screen 30's state and inventory items, and none of them
            // applies until screen 30 has been visited.
            hintIndex = HintsManager.SCREEN_30_CATCH_MAN;
        }
        else
        if (!Singleton<GameManager>.Instance.screen30State.FirstTimeOnScreen &&
            Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S30_Remote) &&
            !Singleton<GameManager>.Instance.screen28State.tvWasOn)
        {
            // With the remote held and the TV never turned on, the hint points at the TV on this
            // screen.
            hintIndex = HintsManager.SCREEN_28_WATCH_TV;
        }
        else
        if (!Singleton<GameManager>.Instance.screen30State.FirstTimeOnScreen &&
            Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S30_Remote) &&
            Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S28_Spoon) &&
            !Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S31_Coin2))
        {
            // Remote and spoon held but not the item S31_Coin2: the hint refers to screen 31.
            hintIndex = HintsManager.SCREEN_31_REMEMBER_TV;
        }

        return hintIndex;
    }
}
