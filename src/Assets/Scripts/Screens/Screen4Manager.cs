/*
 * Runs one interactive scene as a state machine in which the hero tries the stairs, rides a broken
 * elevator and solves a five-button symbol riddle to finish. Player taps arrive in OnUIPress,
 * which picks the next state. SetState starts the animations, sounds, tweens and hotspots for that
 * state. When a hero clip sequence ends, the handler registered in Start moves to the following
 * state, and DOTween completion callbacks do the same for the riddle box. The state and the riddle
 * progress flags are shared by SetState, PlayButton and GetPicHintIndex.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GAF.Core;

// States are: Open, WaitingStart, GoToStairs, NearStrairs, StarisAfraid, GoToElevator, NearElevator, GetInElevator, InElevator, GettingOutOfElevator, TryFixElevator, PlayGame, StartGame, CloseGame, BackFromGame, GoInElevatorEnd, WinGame, None
public class Screen4Manager : ScreenBaseScript
{
    /// <summary>
    /// Each state either starts a one-shot animation and shows the ongoing-animation indicator, or
    /// waits for a tap with hotspots enabled. None is only the default value of mState before the
    /// first SetState.
    /// </summary>
    private enum SCREEN_STATE
    {
        None,
        Open,
        WaitingStart,
        GoToStairs,
        NearStrairs,
        StarisAfraid,
        GoToElevator,
        NearElevator,
        GetInElevator,
        InElevator,
        GettingOutOfElevator,
        TryFixElevator,
        PlayGame,
        StartGame,
        CloseGame,
        BackFromGame,
        GoInElevatorEnd,
        WinGame,
    }

    /// <summary>
    /// Starts as None, so the first SetState(Open) always passes the inequality check in SetState.
    /// </summary>
    private SCREEN_STATE mState;

    GAFBakedMovieClip mHeroGAFMovieClip = null;
    GAFBakedMovieClip mLightGAFMovieClip = null;
    /// <summary>
    /// Only the hero clip has a stop handler, so the light and elevator clips never drive state
    /// changes themselves.
    /// </summary>
    GAFBakedMovieClip mElevatorGAFMovieClip = null;

    GameObject mUIGoToStairsLeftPositionImage = null;
    GameObject mUIStairsPositionImage = null;
    GameObject mUIElevatorPositionImage = null;
    GameObject mUIElevatorOutPositionImage = null;
    GameObject mUIElevatorGamePositionImage = null;

    /// <summary>
    /// The five tappable riddle buttons. Their order matches mUIButtonsImage and the state arrays
    /// by index.
    /// </summary>
    GameObject[] mUIGameButtonsImage = null;
    GameObject mUIGameButtonCloseImage = null;

    Image[] mUIButtonsImage = null;

    GameObject mBoxGameContainer = null;
    GameObject mBoxGameImages = null;

    Sprite[] mSymbolsSprite = null;
    /// <summary>
    /// One symbol index per button, from 0 to 4. All start at 0.
    /// </summary>
    int[] mGameButtonStates = null;
    int[] mGameButtonWinStates = null;
    /// <summary>
    /// PlayButton compares the buttons against this configuration. An exact match sets
    /// mStateUserNeedHelpWithRiddleOrder.
    /// </summary>
    int[] mGameButtonNeedHelptates = null;

    /// <summary>
    /// Becomes true when the hero first enters the elevator. From then on, NearElevator shows the
    /// riddle hotspot instead of the elevator hotspot and plays the blast animation.
    /// </summary>
    private bool mBElevatorNotWorking = false;
    private bool mBWinGame = false;

    private bool mPlayedBoxGameAtLeasetOnce = false;
    private bool mStateUserNeedHelpWithRiddleOrder = false;
    private bool mStateUserHasSeenFirstRiddleHint = false;

    // Use this for initialization
    void Start () 
	{
        // InitBaseScript runs after this assignment.
        mScreenIndex = 5;

        InitBaseScript();

        mUIGoToStairsLeftPositionImage = GameObject.Find("UIGoToStairsLeftPositionImage");
        mUIStairsPositionImage = GameObject.Find("UIStairsPositionImage");
        mUIElevatorPositionImage = GameObject.Find("UIElevatorPositionImage");
        mUIElevatorOutPositionImage = GameObject.Find("UIElevatorOutPositionImage");
        mUIElevatorGamePositionImage = GameObject.Find("UIElevatorGamePositionImage");

        mUIGameButtonsImage = new GameObject[5];
        for (int i = 0, count = mUIGameButtonsImage.Length; i < count; ++i)
        {
            // Looks up NM_GameButton0Image through NM_GameButton4Image.
            mUIGameButtonsImage[i] = GameObject.Find("NM_GameButton" + i + "Image");
        }
        mUIGameButtonCloseImage = GameObject.Find("NM_GameButtonCloseImage");

        mUIButtonsImage = new Image[5];
        for (int i = 0, count = mUIButtonsImage.Length; i < count; ++i)
        {
            mUIButtonsImage[i] = GameObject.Find("Game" + i + "Image").GetComponent<Image>();
        }

        // Both lookups must run before the container is deactivated. GameObject.Find only returns
        // active objects, so finding the child images after SetActive(false) would return null.
        mBoxGameContainer = GameObject.Find("BoxGameContainer");
        mBoxGameImages = GameObject.Find("BoxGameImages");
        mBoxGameContainer.SetActive(false);

        mSymbolsSprite = new Sprite[5];
        for (int i = 0, count = mSymbolsSprite.Length; i < count; ++i)
        {
            // Loads symbol0 through symbol4 from Resources. A button state is used directly as an
            // index here, so there must be as many sprites as buttons.
            mSymbolsSprite[i] = Resources.Load<Sprite>("symbol" + i);
        }
        // Sized from the button count, so the modulo in PlayButton and the two five-element target
        // arrays all depend on there being exactly five buttons.
        mGameButtonStates = new int[mUIButtonsImage.Length];
        // Starting from all zeros, button 0 already matches. Buttons 1, 2, 3 and 4 need 1, 4, 3
        // and 2 presses, counted modulo 5.
        mGameButtonWinStates = new int[] { 0, 1, 4, 3, 2 };
        mGameButtonNeedHelptates = new int[] { 1, 2, 0, 3, 4 };

        mHeroGAFMovieClip = GameObject.Find("hero4_baked").GetComponent<GAFBakedMovieClip>();
        mLightGAFMovieClip = GameObject.Find("light4_baked").GetComponent<GAFBakedMovieClip>();
        mElevatorGAFMovieClip = GameObject.Find("elevator4_baked").GetComponent<GAFBakedMovieClip>();
        // Handles the end of every hero sequence by name, which drives the scene forward after
        // each one-shot animation. Names not listed here cause no transition.
        mHeroGAFMovieClip.on_stop_play += (GAFInternal.Core.IGAFMovieClip movieClip) =>
        {
            string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            if(sequenceName == "open")
            {
                SetState(SCREEN_STATE.WaitingStart);
            }
            else if(sequenceName == "goStairs")
            {
                SetState(SCREEN_STATE.StarisAfraid);
            }
            else if(sequenceName == "noStairs")
            {
                SetState(SCREEN_STATE.NearStrairs);
            }
            else if(sequenceName == "elevator1")
            {
                SetState(SCREEN_STATE.NearElevator);
            }
            else if(sequenceName == "enterElevator")
            {
                SetState(SCREEN_STATE.InElevator);
            }
            else if(sequenceName == "outElevator")
            {
                SetState(SCREEN_STATE.NearElevator);
                // The hero is now outside a broken elevator. The coroutine keeps replaying the
                // blast for as long as the state stays NearElevator.
                StartCoroutine(ShowBlast());
            }
            else if(sequenceName == "goGame")
            {
                SetState(SCREEN_STATE.PlayGame);
            }
            else if(sequenceName == "outGame")
            {
                // The win path in shown code jumps from WinGame straight to GoInElevatorEnd. This
                // branch only decides where the "outGame" sequence leads.
                if(mBWinGame)
                {
                    SetState(SCREEN_STATE.GoInElevatorEnd);
                }
                else
                {
                    SetState(SCREEN_STATE.NearElevator);
                }
            }
            else if(sequenceName == "finish")
            {
                // Elapsed seconds since OnStartScreen stored the start time. The cast to long
                // truncates the fraction, so 12.9 seconds is reported as 12.
                float screenTimeCounter = Time.time - GameManager.Instance.screenTimeCounter;
                AnalyticsUtils.Instance.SendScreenTiming(this.gameObject.name, (long) screenTimeCounter);

                // Finishing the "finish" sequence is the only place in this scene that reports the
                // screen as completed.
                SendScreenFinishedEvent(true, -1, false);
            }
        };

        mBElevatorNotWorking = false;
        mBWinGame = false;
        mPlayedBoxGameAtLeasetOnce = false;
        mStateUserNeedHelpWithRiddleOrder = false;
        mStateUserHasSeenFirstRiddleHint = false;

        StartCommon();
    }

    public override void OnStartScreen()
    {
        AnalyticsUtils.Instance.SendScreenEvent(this.gameObject.name);
        // Provides the start time that the "finish" handler subtracts to report how long the
        // screen took.
        GameManager.Instance.screenTimeCounter = Time.time;

        HandleMarksOnUI();
        TurnOffAllMarks();

        mBackgroundImage.SetActive(true);
        // Entering Open starts the intro animation. Its "open" sequence ending moves the scene to
        // WaitingStart.
        SetState(SCREEN_STATE.Open);

        AudioManager.Instance.PlayBackgroundMusicScreen(-1, 1f, true);
    }

    public override void OnPrepareToCloseScreen()
    {
        base.OnPrepareToCloseScreen();
    }

    /// <summary>
    /// Repeated requests for the current state do nothing, so a second tap on a hotspot can't
    /// restart an animation that is already running. The switch sets up the new state's visuals
    /// first. mState is assigned afterwards, and the hint checks then run against the new state.
    /// </summary>
    private void SetState(SCREEN_STATE newState)
    {
        if(mState != newState)
        {
            Debug.Log("Screen state from: " + mState + " to: " + newState);

            SCREEN_STATE finalNextState = SCREEN_STATE.None;  // checking for multiple state switch
            switch(newState)
            {
                case SCREEN_STATE.Open:
                    // Once mode plays the sequence a single time, so the clip stops and fires
                    // on_stop_play, which is what advances the state.
                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("open", true);
                    mLightGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mLightGAFMovieClip.setSequence("open", true);

                    AudioManager.Instance.PlaySound(AudioManager.Sound_s4_open);

                    ShowONGoingAnimation();

                    break;
                case SCREEN_STATE.WaitingStart:
                    // Enables the first tap target. What happens next depends on OnUIPress.
                    mUIGoToStairsLeftPositionImage.SetActive(true);

                    HideOnGoingAnimation();

                    break;
                case SCREEN_STATE.GoToStairs:
                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("goStairs", true);

                    AudioManager.Instance.PlaySound(AudioManager.Sound_s4_goStairs);

                    ShowONGoingAnimation();

                    break;
                case SCREEN_STATE.NearStrairs:
                    // Both choices become available, stairs and elevator. Tapping the stairs again
                    // only repeats the refusal animation.
                    mUIStairsPositionImage.SetActive(true);
                    mUIElevatorPositionImage.SetActive(true);

                    HideOnGoingAnimation();

                    break;
                case SCREEN_STATE.StarisAfraid:
                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("noStairs", true);

                    AudioManager.Instance.PlaySound(AudioManager.Sound_s4_noStairs);

                    ShowONGoingAnimation();

                    break;
                case SCREEN_STATE.GoToElevator:
                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("elevator1", true);
                    mElevatorGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mElevatorGAFMovieClip.setSequence("elevator1", true);

                    AudioManager.Instance.PlaySound(AudioManager.Sound_s4_elevator1);
                    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN4__ORDER_ELEVATOR, 0L);

                    ShowONGoingAnimation();

                    break;
                case SCREEN_STATE.NearElevator:
                    // Before the hero has entered the elevator, the elevator hotspot is offered.
                    // After that, only the riddle hotspot is offered, and the blast plays once on
                    // arrival.
                    mUIElevatorPositionImage.SetActive(!mBElevatorNotWorking);
                    mUIElevatorGamePositionImage.SetActive(mBElevatorNotWorking);

                    HideOnGoingAnimation();

                    if(mBElevatorNotWorking)
                    {
                        mElevatorGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mElevatorGAFMovieClip.setSequence("blast", true);

                        AudioManager.Instance.PlaySound(AudioManager.Sound_s4_blast);
                    }

                    break;
                case SCREEN_STATE.GetInElevator:
                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("enterElevator", true);
                    mElevatorGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mElevatorGAFMovieClip.setSequence("enterElevator", true);

                    AudioManager.Instance.PlaySound(AudioManager.Sound_s4_enterElevator);
                    // Set here rather than when the hero exits, so every later NearElevator entry
                    // treats the elevator as broken.
                    mBElevatorNotWorking = true;

                    ShowONGoingAnimation();

                    break;
                case SCREEN_STATE.InElevator:
                    // Only the exit hotspot is available inside. GetPicHintIndex also checks this
                    // state to pick the in-elevator hint.
                    mUIElevatorOutPositionImage.SetActive(true);

                    HideOnGoingAnimation();

                    break;
                case SCREEN_STATE.GettingOutOfElevator:
                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("outElevator", true);
                    mElevatorGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mElevatorGAFMovieClip.setSequence("outElevator", true);

                    AudioManager.Instance.PlaySound(AudioManager.Sound_s4_outElevator);

                    ShowONGoingAnimation();

                    break;
                case SCREEN_STATE.TryFixElevator:
                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("goGame", true);

                    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN4__PLAY_RIDDLE, 0L);

                    AudioManager.Instance.PlaySound(AudioManager.Sound_s4_goGame);

                    ShowONGoingAnimation();

                    break;
                case SCREEN_STATE.PlayGame:
                    // The box grows from zero scale over 0.3 seconds. Then its images blink by
                    // three instant hide and show pairs 0.2 seconds apart, so StartGame arrives
                    // about 1.5 seconds after this state is entered.
                    mBoxGameContainer.transform.localScale = Vector2.zero;
                    mBoxGameContainer.SetActive(true);
                    var boomSequence = DOTween.Sequence();
                    boomSequence.Append(mBoxGameContainer.transform.DOScale(1.0f, 0.3f).SetEase(Ease.InOutCubic));
                    boomSequence.Append(mBoxGameImages.transform.DOScale(0f, 0.0f).SetDelay(0.2f));
                    boomSequence.Append(mBoxGameImages.transform.DOScale(1.0f, 0.0f).SetDelay(0.2f));
                    boomSequence.Append(mBoxGameImages.transform.DOScale(0f, 0.0f).SetDelay(0.2f));
                    boomSequence.Append(mBoxGameImages.transform.DOScale(1.0f, 0.0f).SetDelay(0.2f));
                    boomSequence.Append(mBoxGameImages.transform.DOScale(0f, 0.0f).SetDelay(0.2f));
                    boomSequence.Append(mBoxGameImages.transform.DOScale(1.0f, 0.0f).SetDelay(0.2f));
                    boomSequence.OnComplete(OnShowBoxGameAnimationFinished);

                    // From now on GetPicHintIndex can offer riddle hints instead of the elevator
                    // hint.
                    mPlayedBoxGameAtLeasetOnce = true;
                    ShowONGoingAnimation();

                    break;
                case SCREEN_STATE.StartGame:
                    // The buttons become tappable only after the intro tween, so taps can't change
                    // symbols while the box is still animating.
                    for (int i = 0, count = mUIGameButtonsImage.Length; i < count; ++i)
                    {
                        mUIGameButtonsImage[i].SetActive(true);
                    }
                    mUIGameButtonCloseImage.SetActive(true);

                    HideOnGoingAnimation();

                    break;
                case SCREEN_STATE.CloseGame:
                    for (int i = 0, count = mUIGameButtonsImage.Length; i < count; ++i)
                    {
                        mUIGameButtonsImage[i].SetActive(false);
                    }
                    mUIGameButtonCloseImage.SetActive(false);
                    // The hero is only sent back after the shrink finishes.
                    // OnHideBoxGameAnimationFinished plays "outGame" without changing mState, and
                    // the end of that sequence leads to NearElevator.
                    mBoxGameContainer.transform.DOScale(0f, 0.3f).SetEase(Ease.InOutCubic).OnComplete(OnHideBoxGameAnimationFinished);

                    ShowONGoingAnimation();

                    break;
                case SCREEN_STATE.WinGame:
                    // The buttons and close control are hidden at once so no further taps can
                    // change a solved configuration during the celebration.
                    for (int i = 0, count = mUIGameButtonsImage.Length; i < count; ++i)
                    {
                        mUIGameButtonsImage[i].SetActive(false);
                    }
                    mUIGameButtonCloseImage.SetActive(false);
                    // Three blink pairs (about 1.2 seconds) followed by a 0.3 second shrink, after
                    // which the callback moves straight to GoInElevatorEnd.
                    var winSequence = DOTween.Sequence();
                    winSequence.Append(mBoxGameImages.transform.DOScale(0f, 0.0f).SetDelay(0.2f));
                    winSequence.Append(mBoxGameImages.transform.DOScale(1.0f, 0.0f).SetDelay(0.2f));
                    winSequence.Append(mBoxGameImages.transform.DOScale(0f, 0.0f).SetDelay(0.2f));
                    winSequence.Append(mBoxGameImages.transform.DOScale(1.0f, 0.0f).SetDelay(0.2f));
                    winSequence.Append(mBoxGameImages.transform.DOScale(0f, 0.0f).SetDelay(0.2f));
                    winSequence.Append(mBoxGameImages.transform.DOScale(1.0f, 0.0f).SetDelay(0.2f));
                    winSequence.Append(mBoxGameContainer.transform.DOScale(0f, 0.3f).SetEase(Ease.InOutCubic));
                    winSequence.OnComplete(OnHideAndWinBoxGameAnimationFinished);

                    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN4__RIDDLE_SOLVED, 0L);

                    AudioManager.Instance.PlaySound(AudioManager.Sound_s4_finish_bells);

                    ShowONGoingAnimation();

                    break;
                case SCREEN_STATE.BackFromGame:
                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("outGame", true);

                    ShowONGoingAnimation();

                    break;
                case SCREEN_STATE.GoInElevatorEnd:
                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("finish", true);
                    mElevatorGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mElevatorGAFMovieClip.setSequence("finish", true);

                    ShowONGoingAnimation();

                    // Uses PlaySound2, passing explicit arguments, instead of the PlaySound call
                    // used by the other states.
                    AudioManager.Instance.PlaySound2(AudioManager.Sound_s4_finish_elevator, false, 2f, 1f);

                    break;
            }

            mState = newState;

            // Hints for screen 4 are different all over the screen, we have several ifs  
            CheckPicHintActivation();
            CheckBHintActivation();

            if(finalNextState != SCREEN_STATE.None)
            {
                SetState(finalNextState);
            }
        }
    }

    IEnumerator ShowBlast()
    {
        // Waits a random 10 to 15 seconds between blasts. The state is checked again after each
        // wait because the player may have moved on while the coroutine slept, and the loop ends
        // once the state is no longer NearElevator.
        while(mState == SCREEN_STATE.NearElevator)
        {
            float waitPeriod = Random.Range(10f, 15f);
            yield return new WaitForSeconds(waitPeriod);

            if(mState == SCREEN_STATE.NearElevator)
            {
                mElevatorGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                mElevatorGAFMovieClip.setSequence("blast", true);

                AudioManager.Instance.PlaySound(AudioManager.Sound_s4_blast);
            }
        }
    }

    /// <summary>
    /// Matches the tapped object against the known hotspots in order. Anything not matched is
    /// checked against the riddle buttons, and other objects are ignored.
    /// </summary>
    public override void OnUIPress(GameObject UIObject)
    {
        if (UIObject.Equals(mUIGoToStairsLeftPositionImage))
        {
            SetState(SCREEN_STATE.GoToStairs);
        }
        else if (UIObject.Equals(mUIStairsPositionImage))
        {
            SetState(SCREEN_STATE.StarisAfraid);
        }
        else if (UIObject.Equals(mUIElevatorPositionImage))
        {
            // The elevator hotspot serves two states. From the stairs it walks the hero to the
            // elevator; once the hero is standing at the elevator, the same hotspot takes him
            // inside.
            if(mState == SCREEN_STATE.NearStrairs)
            {
                SetState(SCREEN_STATE.GoToElevator);
            }
            else
            {
                SetState(SCREEN_STATE.GetInElevator);
            }
        }
        else if (UIObject.Equals(mUIElevatorOutPositionImage))
        {
            SetState(SCREEN_STATE.GettingOutOfElevator);
        }
        else if (UIObject.Equals(mUIElevatorGamePositionImage))
        {
            SetState(SCREEN_STATE.TryFixElevator);
        }
        else if (UIObject.Equals(mUIGameButtonCloseImage))
        {
            SetState(SCREEN_STATE.CloseGame);
        }
        else
        {
            for (int i = 0, count = mUIGameButtonsImage.Length; i < count; ++i)
            {
                if (UIObject.Equals(mUIGameButtonsImage[i]))
                {
                    PlayButton(i);

                    break;
                }
            }
        }
    }

    private void OnShowBoxGameAnimationFinished()
    {
        SetState(SCREEN_STATE.StartGame);
    }

    /// <summary>
    /// Plays the walk-back directly instead of through SetState. mState stays CloseGame until
    /// "outGame" ends.
    /// </summary>
    private void OnHideBoxGameAnimationFinished()
    {
        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
        mHeroGAFMovieClip.setSequence("outGame", true);
    }

    private void OnHideAndWinBoxGameAnimationFinished()
    {
        SetState(SCREEN_STATE.GoInElevatorEnd);
    }

    /// <summary>
    /// Cycles one button through symbols 0 to 4 and then checks the whole row. For example, a
    /// button at 4 goes to 5, which reaches the button count and wraps to 0. A full match with
    /// mGameButtonWinStates wins. Otherwise the near-solution flag is recomputed.
    /// </summary>
    private void PlayButton(int buttonIndex)
    {
        AudioManager.Instance.PlaySound(AudioManager.Sound_s4_game_click);
        mGameButtonStates[buttonIndex]++;
        if(mGameButtonStates[buttonIndex] >= mUIButtonsImage.Length)
        {
            mGameButtonStates[buttonIndex] = 0;
        }
        // The sprite shown always follows the stored state, so the displayed symbol and the
        // checked value stay in step.
        mUIButtonsImage[buttonIndex].sprite = mSymbolsSprite[mGameButtonStates[buttonIndex]];

        bool win = true;
        // Exits on the first mismatch. A win needs every one of the five positions to match.
        for (int i = 0, count = mGameButtonStates.Length; i < count; ++i )
        {
            if(mGameButtonStates[i] != mGameButtonWinStates[i])
            {
                win = false;
                break;
            }
        }

        if (win)
        {
            // Set before SetState so the win is recorded before the WinGame transition begins.
            mBWinGame = true;
            SetState(SCREEN_STATE.WinGame);
        }
        else
        {
            bool userOneButtonAwayFromTheSolution = true;
            for (int i = 0, count = mGameButtonStates.Length; i < count; ++i)
            {
                if (mGameButtonStates[i] != mGameButtonNeedHelptates[i])
                {
                    userOneButtonAwayFromTheSolution = false;
                    break;
                }
            }

            // Recomputed on every non-winning press. Matching mGameButtonNeedHelptates sets it,
            // and any other configuration clears it, so the half-solution hint can switch off
            // again unless the first riddle hint has already been seen.
            mStateUserNeedHelpWithRiddleOrder = userOneButtonAwayFromTheSolution;
            if(mStateUserNeedHelpWithRiddleOrder)
            {
                SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN4__RIDDLE_ALMOST_SOLVED, 0L);
            }
        }
    }

    /// <summary>
    /// Picks one hint by priority: inside the elevator first, then the half-solution hint, then the
    /// first riddle hint, then the broken-elevator hint. It returns 0 when none applies, for
    /// example before the hero has entered the elevator.
    /// </summary>
    public override int GetPicHintIndex(bool activated)
    {
        int picHintIndex = 0;

        if(mState == SCREEN_STATE.InElevator)
        {
            // This check comes first, so being inside the elevator overrides any riddle progress.
            picHintIndex = HintsManager.SCREEN4__IN_ELEVATOR;
        }
        else if(mStateUserNeedHelpWithRiddleOrder || mStateUserHasSeenFirstRiddleHint)
        {
            // here because we have the same pathway -> SCREEN4__HALF_SOLUTION
            picHintIndex = HintsManager.SCREEN4__HALF_SOLUTION;
        }
        else if(mPlayedBoxGameAtLeasetOnce)
        {
            // Only an activated request marks this hint as seen. Every later request then falls
            // into the half-solution branch above.
            picHintIndex = HintsManager.SCREEN4__KEY_UNLOCKS_LOCK;

            if(activated)
            {
                mStateUserHasSeenFirstRiddleHint = true;
            }
        }
        else if(mState == SCREEN_STATE.NearElevator && mBElevatorNotWorking)   // needs to be after box game played logic, we need switch to half-solution 
        {
            // This hint applies only while the hero stands at the broken elevator before ever
            // opening the riddle box. After the box has been opened once, the branch above takes
            // over.
            picHintIndex = HintsManager.SCREEN4__IN_ELEVATOR;
        }

        return picHintIndex;
    }
}
