/*
 * Runs one game screen as a state machine built around a single baked GAF hero animation. Taps on
 * UI icons reach OnUIPress, which calls SetState. SetState picks a sequence from the requested
 * state and the current one, plays it once, and updates sound and icons. When a sequence stops,
 * the on_stop_play handler set up in Start maps its name to the next waiting state, records
 * pickups in the GameManager and ItemsManager singletons, or finishes the screen. Two flags carry
 * a pending dig or scissors action across a walk so that it starts when the hero arrives, a
 * coroutine plays random idle sequences while the hero waits, and GetPicHintIndex picks a hint
 * from progress kept across screens.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using GAF.Core;
using DG.Tweening;
using GAFInternal.Core;

/// <summary>
/// OnStartScreen and OnUIPress use the objects that Start looks up, so Start must have run before
/// either of them.
/// </summary>
public class Screen31Manager : ScreenBaseScript
{
	/// <summary>
	/// The four Wait states are resting points where OnUIPress reacts to taps. The other states
	/// each play a one-shot sequence, and the on_stop_play handler moves the screen on when that
	/// sequence ends.
	/// </summary>
	private enum SCREEN_STATE
    {
        None,
        Enter,
        EnterFromLeft,

        WaitRight,
        TakeCoin,
        GoOutLeft,
        GoOutRight,

        WalkToDig,
        WaitNearScissors,
        WaitLeft,
        WaitDig,
        HandleDig,

        WalkToScissors,
        TakeScissors,
        GoToRight
    };
    /// <summary>
    /// Starting at None means the first SetState call, Enter or EnterFromLeft, always passes the
    /// same-state guard.
    /// </summary>
    private SCREEN_STATE mState = SCREEN_STATE.None;


    /// <summary>
    /// Every sequence is set with wrapMode Once, so each one ends and fires on_stop_play, which
    /// drives the state changes.
    /// </summary>
    private GAFBakedMovieClip mHeroGAFMovieClip = null;

    /// <summary>
    /// Tap targets, activated on entering each Wait state.
    /// </summary>
    private GameObject mUIGoLeftImage = null;
    private GameObject mUIGoRightImage = null;
    private GameObject mUICoinImage = null;
    private GameObject mUIScissorsImage = null;
    private GameObject mUIDigImage = null;

    /// <summary>
    /// Scene props, hidden once picked up and kept hidden on later visits through the screen31State
    /// flags.
    /// </summary>
    private GameObject mCoinImage = null;
    private GameObject mScissorsImage = null;

    /// <summary>
    /// Kept so that OnPrepareToCloseScreen can stop the endless idle loop started in OnStartScreen.
    /// </summary>
    private Coroutine mIdleGraphicCoroutine;

    /// <summary>
    /// Set by OnUIPress when a tap needs a walk first; the matching Wait case in SetState consumes
    /// the flag and chains the action.
    /// </summary>
    private bool mStateWaitingToTakeScissors;
    private bool mStateWaitingToDig;


    // Use this for initialization
    void Start ()
    {	
        mScreenIndex = 32;
        InitBaseScript();

        // The scene must contain these names, because a failed Find returns null and the chained
        // GetComponent call would then throw.
        mHeroGAFMovieClip = GameObject.Find("hero31a_baked").GetComponent<GAFBakedMovieClip>();

        mUIGoLeftImage = GameObject.Find("UI_AL31GoLeftImage");
        mUIGoRightImage = GameObject.Find("UI_AR31GoRightImage");
        mUICoinImage = GameObject.Find("UI31CoinImage");
        mUIScissorsImage = GameObject.Find("UI31ScissorsImage");
        mUIDigImage = GameObject.Find("UI31DigImage");

        mCoinImage = GameObject.Find("coin31");
        mScissorsImage = GameObject.Find("scissors31");

        mHeroGAFMovieClip.on_stop_play += delegate (GAFInternal.Core.IGAFMovieClip movieClip)
        {
            // The name of the sequence that just ended decides the next step. Idle sequences are
            // not listed, so when one of them ends the state stays as it is.
            string name = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            
            if(name == "enter_R")
            {
                SetState(SCREEN_STATE.WaitRight);
            }
            else if(name == "enter_L")
            {
                SetState(SCREEN_STATE.WaitLeft);
            }
            else if(name == "piece_take")
            {
                // The coin is recorded only after piece_take finishes, not when the tap starts it.
                Singleton<SocialServicesHelper>.Instance.MarkAchievment("YOUR_ACHIEVEMENT_ID", 100d);
                Singleton<GameManager>.Instance.screen31State.tookCoin = true;
                Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S31_Coin);
                SetState(SCREEN_STATE.WaitRight);
            }
            else if(name == "idle1_to_dig" || name == "L_to_dig" || name == "scissors_to_Dig")
            {
                SetState(SCREEN_STATE.WaitDig);
            }
            else if(name == "idle1_to_scissors" || name == "L_to_scissors" || name == "dig_to_scissors")
            {
                SetState(SCREEN_STATE.WaitNearScissors);
            }
            else if(name == "idle1_to_Boss" || name == "dig_to_Boss" || name == "scissors_to_Boss")
            {
                // Left exits finish the screen with -1, while right exits below pass 31 and first
                // set screen 30's entry side.
                SendScreenFinishedEvent(false, -1, true);
            }
            else if(name == "L_to_R_out" || name == "dig_to_Right" || name == "scissors_to_Right")
            {
                Singleton<GameManager>.Instance.screen30State.EnterFrom = GameManager.Screen30State.EnterFromEnum.Left;
                SendScreenFinishedEvent(false, 31, true);
            }
            else if(name == "dig_NoSpoon")
            {
                // A dig without the spoon changes nothing and returns to waiting at the dig spot.
                SetState(SCREEN_STATE.WaitDig);
            }
            else if(name == "dig_spoon")
            {
                // A successful dig grants the second coin and uses up both the spoon and the
                // remote.
                Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S31_Coin2);
                Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S28_Spoon);
                Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S30_Remote);

                // tookCoin2 hides the dig icon from then on, since every Wait case checks it.
                Singleton<GameManager>.Instance.screen31State.tookCoin2 = true;
                SetState(SCREEN_STATE.WaitDig);
            }
            else if(name == "scissors")
            {
                // Going back to WaitNearScissors does not take them again, because SetState
                // cleared mStateWaitingToTakeScissors before TakeScissors was chained.
                Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S31_Scissors);
                Singleton<GameManager>.Instance.screen31State.tookScissors = true;
                SetState(SCREEN_STATE.WaitNearScissors);
            }
            else if(name == "scissors_to_idleR" || name == "L_to_R_idle")
            {
                SetState(SCREEN_STATE.WaitRight);
            }
        };

        // Reset so that a tap left pending from an earlier visit is not carried over.
        mStateWaitingToTakeScissors = false;
        mStateWaitingToDig = false;
        StartCommon();
    }

    public override void OnStartScreen()
    {
        HandleMarksOnUI();
        TurnOffAllMarks();

        mBackgroundImage.SetActive(true);

        // The props are shown again only for items not yet taken.
        mCoinImage.SetActive(!Singleton<GameManager>.Instance.screen31State.tookCoin);
        mScissorsImage.SetActive(!Singleton<GameManager>.Instance.screen31State.tookScissors);

        // The saved entry side picks the entry sequence, enter_R leads to WaitRight and enter_L to
        // WaitLeft, and only entering from the right sends the enter flow event.
        if(Singleton<GameManager>.Instance.screen31State.EnterFrom == GameManager.Screen31State.EnterFromEnum.Right)
        {
            // Player wanders into scene 31 from the right
            SetState(SCREEN_STATE.Enter);
            SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN31__ENTER);
        }
        else
        {
            // Player wanders into scene 31 from the left
            SetState(SCREEN_STATE.EnterFromLeft);
        }

        // Started after SetState, and it only acts in Wait states, so no idle sequence can cut
        // into the entry walk.
        mIdleGraphicCoroutine = StartCoroutine(IdleGraphic());
    }

    public override void OnPrepareToCloseScreen()
    {
        // Stops the looping walk sound, which would otherwise keep playing if the screen closes
        // during a walk.
        Singleton<AudioManager>.Instance.StopSound2();
        StopCoroutine(mIdleGraphicCoroutine);
        base.OnPrepareToCloseScreen();
    }

    private IEnumerator IdleGraphic()
    {
        while (true)
        {
            // The int overload of Random.Range excludes its upper bound, so each pause is 2, 3 or
            // 4 seconds.
            yield return new WaitForSeconds(UnityEngine.Random.Range(2, 5));
            
            // Only Wait states play an idle sequence, so idles never interrupt a walk, pickup or
            // dig in progress.
            if(mState == SCREEN_STATE.WaitRight)
            {
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mHeroGAFMovieClip.setSequence("idle_R", true);
            }
            else if(mState == SCREEN_STATE.WaitLeft)
            {
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mHeroGAFMovieClip.setSequence("idle_L", true);
            }
            else if(mState == SCREEN_STATE.WaitDig)
            {
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mHeroGAFMovieClip.setSequence("idle_dig", true);
            }
            else if(mState == SCREEN_STATE.WaitNearScissors)
            {
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mHeroGAFMovieClip.setSequence("idle_scissors", true);
            }
        }
    }

    /// <summary>
    /// Acts only on a real change. The case for the new state often reads the old mState to choose
    /// a sequence, which is why mState is assigned only after the switch.
    /// </summary>
    private void SetState(SCREEN_STATE newState)
    {
        if(mState != newState)
        {
            Debug.Log("Screen state from: " + mState + " to: " + newState);

            // A follow-up state, set only by WaitDig or WaitNearScissors when an action is
            // pending.
            SCREEN_STATE extraState = SCREEN_STATE.None;

            switch(newState)
            {
                case SCREEN_STATE.Enter :
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("enter_R", true); 
                    // The walk sound starts with PlaySound2 here and in the other walking cases,
                    // and each Wait case stops it with StopSound2.
                    Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s31_hero_walk, true, 0, 1);
                    ShowONGoingAnimation();
                    break;
                case SCREEN_STATE.EnterFromLeft :
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("enter_L", true); 
                    Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s31_hero_walk, true, 0, 1);
                    ShowONGoingAnimation();
                    break;

                case SCREEN_STATE.WaitRight :
                    Singleton<AudioManager>.Instance.StopSound2();
                    mUIGoLeftImage.SetActive(true);
                    mUIGoRightImage.SetActive(true);
                    // The dig icon shows only while the second coin is untaken and the TV on
                    // screen 28 has been on; the same rule repeats in every Wait case.
                    mUIDigImage.SetActive(!Singleton<GameManager>.Instance.screen31State.tookCoin2 && Singleton<GameManager>.Instance.screen28State.tvWasOn);
                    mUICoinImage.SetActive(!Singleton<GameManager>.Instance.screen31State.tookCoin);
                    mUIScissorsImage.SetActive(!Singleton<GameManager>.Instance.screen31State.tookScissors);
                    HideOnGoingAnimation();

                    // Runs only on entering WaitRight and WaitDig, right after a coin can have
                    // been gained.
                    Singleton<GameManager>.Instance.Check3CoinsRateUs();
                    break;

                case SCREEN_STATE.WaitDig :
                    Singleton<AudioManager>.Instance.StopSound2();
                    mUIGoLeftImage.SetActive(true);
                    mUIGoRightImage.SetActive(true);
                    mUIDigImage.SetActive(!Singleton<GameManager>.Instance.screen31State.tookCoin2 && Singleton<GameManager>.Instance.screen28State.tvWasOn);
                    mUICoinImage.SetActive(!Singleton<GameManager>.Instance.screen31State.tookCoin);
                    mUIScissorsImage.SetActive(!Singleton<GameManager>.Instance.screen31State.tookScissors);
                    if(mStateWaitingToDig)
                    {
                        // The flag is cleared before chaining so that dig_NoSpoon or dig_spoon
                        // returning here later does not start HandleDig again.
                        mStateWaitingToDig = false;
                        extraState = SCREEN_STATE.HandleDig;
                    }
                    HideOnGoingAnimation();

                    Singleton<GameManager>.Instance.Check3CoinsRateUs();
                    break;

                case SCREEN_STATE.WaitLeft :
                    Singleton<AudioManager>.Instance.StopSound2();
                    mUIGoLeftImage.SetActive(true);
                    mUIGoRightImage.SetActive(true);
                    mUIDigImage.SetActive(!Singleton<GameManager>.Instance.screen31State.tookCoin2 && Singleton<GameManager>.Instance.screen28State.tvWasOn);
                    mUICoinImage.SetActive(!Singleton<GameManager>.Instance.screen31State.tookCoin);
                    mUIScissorsImage.SetActive(!Singleton<GameManager>.Instance.screen31State.tookScissors);
                    HideOnGoingAnimation();
                    break;

                case SCREEN_STATE.WaitNearScissors :
                    Singleton<AudioManager>.Instance.StopSound2();
                    mUIGoLeftImage.SetActive(true);
                    mUIGoRightImage.SetActive(true);
                    mUIDigImage.SetActive(!Singleton<GameManager>.Instance.screen31State.tookCoin2 && Singleton<GameManager>.Instance.screen28State.tvWasOn);
                    mUICoinImage.SetActive(!Singleton<GameManager>.Instance.screen31State.tookCoin);
                    mUIScissorsImage.SetActive(!Singleton<GameManager>.Instance.screen31State.tookScissors);
                    HideOnGoingAnimation();
                    if(mStateWaitingToTakeScissors)
                    {
                        mStateWaitingToTakeScissors = false;
                        extraState = SCREEN_STATE.TakeScissors;
                    }
                    break;

                case SCREEN_STATE.TakeCoin :
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("piece_take", true);
                    // The prop is hidden partway through the take sequence rather than at its end.
                    StartCoroutine(MakeCoinVanish());
                    ShowONGoingAnimation();
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s31_take_coin);
                    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN31__TOOK_COIN1);
                    break;

                case SCREEN_STATE.WalkToDig :
                    // The walk sequence depends on where the hero stands. From any other state no
                    // sequence is set, but the walk sound and ShowONGoingAnimation still run.
                    if(mState == SCREEN_STATE.WaitRight)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("idle1_to_dig", true);
                    }
                    else if(mState == SCREEN_STATE.WaitLeft)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("L_to_dig", true);
                    }
                    else if(mState == SCREEN_STATE.WaitNearScissors)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("scissors_to_Dig", true);
                    }

                    Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s31_hero_walk, true, 0, 1);
                    ShowONGoingAnimation();
                    break;

                // Same choice as WalkToDig, with WaitDig instead of WaitNearScissors as a starting
                // point.
                case SCREEN_STATE.WalkToScissors :
                    if(mState == SCREEN_STATE.WaitRight)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("idle1_to_scissors", true);
                    }
                    else if(mState == SCREEN_STATE.WaitLeft)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("L_to_scissors", true);
                    }
                    else if(mState == SCREEN_STATE.WaitDig)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("dig_to_scissors", true);
                    }
                    
                    Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s31_hero_walk, true, 0, 1);
                    ShowONGoingAnimation();
                    break;

                case SCREEN_STATE.HandleDig :
                    // The spoon is checked when the dig starts. For example, holding S28_Spoon
                    // plays dig_spoon, and when it ends the handler adds S31_Coin2 and removes the
                    // spoon and remote.
                    if(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S28_Spoon))
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("dig_spoon", true);
                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s31_dig_spoon);
                        SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN31__TOOK_COIN2);
                    }
                    else
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("dig_NoSpoon", true);
                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s31_dig_no_spoon);
                    }
                    ShowONGoingAnimation();
                    break;

                case SCREEN_STATE.TakeScissors :
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("scissors", true);
                    StartCoroutine(MakeScissorsVanish());
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s31_take_scissors);
                    ShowONGoingAnimation();
                    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN31__TOOK_SCISSORS);
                    break;


                // From WaitLeft the screen finishes at once with no walk-out sequence; from the
                // other three Wait states a sequence plays and its end finishes the screen.
                case SCREEN_STATE.GoOutLeft :
                    if(mState == SCREEN_STATE.WaitRight)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("idle1_to_Boss", true);
                    }
                    else if(mState == SCREEN_STATE.WaitLeft)
                    {
                        SendScreenFinishedEvent(false, -1, true);
                    }
                    else if(mState == SCREEN_STATE.WaitDig)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("dig_to_Boss", true);
                    }
                    else if(mState == SCREEN_STATE.WaitNearScissors)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("scissors_to_Boss", true);
                    }

                    Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s31_hero_walk, true, 0, 1);
                    ShowONGoingAnimation();
                    break;

                // Mirrors GoOutLeft: from WaitRight the screen finishes at once, and from the
                // other Wait states the walk-out sequence's end does the same.
                case SCREEN_STATE.GoOutRight :
                    if(mState == SCREEN_STATE.WaitRight)
                    {
                        Singleton<GameManager>.Instance.screen30State.EnterFrom = GameManager.Screen30State.EnterFromEnum.Left;
                        SendScreenFinishedEvent(false, 31, true);
                    }
                    else if(mState == SCREEN_STATE.WaitLeft)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("L_to_R_out", true);
                    }
                    else if(mState == SCREEN_STATE.WaitDig)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("dig_to_Right", true);
                    }
                    else if(mState == SCREEN_STATE.WaitNearScissors)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("scissors_to_Right", true);
                    }

                    Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s31_hero_walk, true, 0, 1);
                    ShowONGoingAnimation();
                    break;

                // OnUIPress requests this only from WaitNearScissors or WaitLeft, the two states
                // with a sequence here, and both sequences end in WaitRight.
                case SCREEN_STATE.GoToRight :
                    if(mState == SCREEN_STATE.WaitLeft)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("L_to_R_idle", true);
                    }
                    else if(mState == SCREEN_STATE.WaitNearScissors)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("scissors_to_idleR", true);
                    }

                    Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s31_hero_walk, true, 0, 1);
                    ShowONGoingAnimation();
                    break;

            }

            // Assigned before the chained call, so the nested SetState sees the Wait state as the
            // previous state and the final mState is the chained one, not overwritten afterwards.
            mState = newState;

            // The hint checks run after mState is updated, so they see the new state.
            CheckPicHintActivation();
            CheckBHintActivation();
            
            if(extraState != SCREEN_STATE.None)
            {
                // For example, tapping scissors from WaitRight plays idle1_to_scissors; when it
                // ends, WaitNearScissors is entered, the flag becomes TakeScissors, and this call
                // starts it.
                SetState(extraState);
            }

        }
    }

    private IEnumerator MakeCoinVanish()
    {
        // Counted from the start of piece_take, so the coin disappears about 0.84 seconds into
        // that sequence.
        yield return new WaitForSeconds(0.84f);
        mCoinImage.SetActive(false);
    }
    private IEnumerator MakeScissorsVanish()
    {
        yield return new WaitForSeconds(0.64f);
        mScissorsImage.SetActive(false);
    }

    /// <summary>
    /// Maps taps to state requests based on where the hero stands.
    /// </summary>
    public override void OnUIPress(GameObject UIObject)
    {
        if(UIObject.Equals(mUICoinImage))
        {
            // Tapping the coin away from the right side only walks the hero to WaitRight, and a
            // second tap there takes it. In WaitDig the tap does nothing.
            if(mState == SCREEN_STATE.WaitNearScissors || mState == SCREEN_STATE.WaitLeft)
            {
                SetState(SCREEN_STATE.GoToRight);
            }
            else if(mState == SCREEN_STATE.WaitRight)
            {
                SetState(SCREEN_STATE.TakeCoin);
            }
        }
        else if(UIObject.Equals(mUIDigImage))
        {
            // Away from the dig spot the dig is queued and the hero walks there first; at the spot
            // it starts at once.
            if(mState != SCREEN_STATE.WaitDig)
            {
                mStateWaitingToDig = true;
                SetState(SCREEN_STATE.WalkToDig);
            }
            else
            {
                SetState(SCREEN_STATE.HandleDig);
            }
        }
        else if(UIObject.Equals(mUIScissorsImage))
        {
            // Works the same way as the dig tap, queueing TakeScissors behind the walk.
            if(mState != SCREEN_STATE.WaitNearScissors)
            {
                mStateWaitingToTakeScissors = true;
                SetState(SCREEN_STATE.WalkToScissors);
            }
            else
            {
                SetState(SCREEN_STATE.TakeScissors);
            }
        }
        else if(UIObject.Equals(mUIGoLeftImage))
        {
            // The exits are passed on as they are; the GoOut cases choose how to leave from
            // mState.
            SetState(SCREEN_STATE.GoOutLeft);
        }
        else if(UIObject.Equals(mUIGoRightImage))
        {
            SetState(SCREEN_STATE.GoOutRight);
        }
   }

    /// <summary>
    /// Checks the conditions in order and returns the first match, or 0 when none hold. For
    /// example, with the string in place, the owl on the swing and owlState Turned, the third check
    /// fails because the owl state is not Regular, and the fourth returns SCREEN_28_OWL_ON_GROUND2.
    /// </summary>
    public override int GetPicHintIndex(bool activated)
    {
        int hintIndex = 0;

        if(!Singleton<GameManager>.Instance.screen28State.stringInPlace)
        {
            hintIndex = HintsManager.SCREEN_28_ATTACH_STRING;
        }
        else if(Singleton<GameManager>.Instance.screen28State.stringInPlace && Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S29_Owl) && !Singleton<GameManager>.Instance.screen28State.owlOnSwing)
        {
            hintIndex = HintsManager.SCREEN_28_OWL_ON_SWING;
        }
        else if(Singleton<GameManager>.Instance.screen28State.owlOnSwing && Singleton<GameManager>.Instance.screen27State.owlState == GameManager.Screen27State.OwlStateEnum.Regular)
        {
            hintIndex = HintsManager.SCREEN_28_OWL_ON_GROUND1;
        }
        else if(Singleton<GameManager>.Instance.screen27State.owlState == GameManager.Screen27State.OwlStateEnum.Turned)
        {
            hintIndex = HintsManager.SCREEN_28_OWL_ON_GROUND2;
        }
        else if(!Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S30_Remote) && !Singleton<GameManager>.Instance.screen30State.remoteOnFloor)
        {
            hintIndex = HintsManager.SCREEN_30_CATCH_MAN;
        }
        else if(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S30_Remote) && !Singleton<GameManager>.Instance.screen28State.tvWasOn)
        {
            hintIndex = HintsManager.SCREEN_28_WATCH_TV;
        }
        else if(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S30_Remote) && Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S28_Spoon) && !Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S31_Coin2))
        {
            hintIndex = HintsManager.SCREEN_31_REMEMBER_TV;
        }

        return hintIndex;
    }
}
