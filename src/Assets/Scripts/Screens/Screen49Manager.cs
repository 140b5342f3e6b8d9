/*
 * Runs the final scene as a state machine that alternates one-shot hero animations with waiting
 * states that show a button. A press starts a one-shot sequence through SetState; when it ends,
 * the movie clip's stop handler reads the finished sequence's name, starts the matching looped
 * idle and moves to the next waiting state. The path is Enter, Idle1, WalkToIdle2, Idle2,
 * TakeFlower, Idle3, then OpenElevator. After that, the stop handler itself plays the elevator
 * entry and, when it ends, creates a to-be-continued canvas loaded from Resources.
 */
using UnityEngine;
using GAF.Core;
using GAF;
using DG.Tweening;
using UnityEngine.UI;
using GAFInternal.Core;

public class Screen49Manager : ScreenBaseScript
{
    private enum SCREEN_STATE
    {
        None,
        Enter,
        Idle1,
        WalkToIdle2,
        Idle2,
        TakeFlower,
        Idle3,
        OpenElevator,
        Idle4,
        EnterElevator
    }
    private SCREEN_STATE mState;

    private GAFBakedMovieClip mHeroGAFMovieClip;
    private GameObject mUIElevator;
    private GameObject mUIHeroIdle2;

    void Start()
    {
        mScreenIndex = 50;
        DoNotShowHints = true;
        InitBaseScript();

        mUIElevator = GameObject.Find("UI_49Elevator");
        mUIHeroIdle2 = GameObject.Find("UI_49HeroIdle2");

        mHeroGAFMovieClip = GameObject.Find("cactus_end_49_baked").GetComponent<GAFBakedMovieClip>();
        // After open_elevator and enter_elevator this handler does not call SetState, so mState
        // stays OpenElevator while enter_elevator plays.
        mHeroGAFMovieClip.on_stop_play += delegate (IGAFMovieClip movieClip) {
            string lastSequence = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            if (lastSequence == "enter")
            {
                mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("idle1", true);
                SetState(SCREEN_STATE.Idle1);
            }
            else if (lastSequence == "idle1_to_idle2")
            {
                mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("idle2", true);
                // This looping sound starts here and keeps playing through flower pick and idle3;
                // in this class it is stopped only by the StopSound2 call in the open_elevator
                // branch.
                AudioManager.Instance.PlaySound2(AudioManager.Sound_s49_cactus_end_idle2_loop, true);
                SetState(SCREEN_STATE.Idle2);
            }
            else if (lastSequence == "flower_pick")
            {
                mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("idle3", true);
                SetState(SCREEN_STATE.Idle3);
            }
            else if (lastSequence == "open_elevator")
            {
                mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                mHeroGAFMovieClip.setSequence("enter_elevator", true);
                // Stops the idle2 loop before the elevator entry sound starts, so the two do not
                // overlap.
                AudioManager.Instance.StopSound2();
                AudioManager.Instance.PlaySound(AudioManager.Sound_s49_cactus_end_enter_elevator);
            }
            else if (lastSequence == "enter_elevator")
            {
                // The scene ends by creating the ToBeContinuedCanvas prefab; no screen-finished
                // event is sent from this handler.
                Object.Instantiate((GameObject)Resources.Load("ToBeContinuedCanvas", typeof(GameObject)));
            }
        };

        StartCommon();
    }

    public override void OnStartScreen()
    {
        HandleMarksOnUI();
        TurnOffAllMarks();

        SetState(SCREEN_STATE.Enter);
    }

    /// <summary>
    /// A request for the current state is ignored, e.g. a second elevator press while in
    /// OpenElevator leads to SetState(OpenElevator) and does nothing.
    /// </summary>
    void SetState(SCREEN_STATE newState)
    {
        if (mState != newState)
        {
            Debug.Log("Screen state from: " + mState + " to: " + newState);

            SCREEN_STATE queueState = SCREEN_STATE.None;

            switch (newState)
            {
                case SCREEN_STATE.Enter:
                    ShowONGoingAnimation();
                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("enter", true);

                    AudioManager.Instance.PlaySound(AudioManager.Sound_s49_cactus_end_enter);
                    break;

                case SCREEN_STATE.Idle1:
                    HideOnGoingAnimation();
                    // The elevator button is shown here and again in Idle3; OnUIPress tells the
                    // two uses apart by mState.
                    mUIElevator.SetActive(true);
                    break;

                case SCREEN_STATE.WalkToIdle2:
                    ShowONGoingAnimation();
                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("idle1_to_idle2", true);
                    AudioManager.Instance.PlaySound(AudioManager.Sound_s49_cactus_end_idle1_to_idle2);
                    break;

                case SCREEN_STATE.Idle2:
                    HideOnGoingAnimation();
                    // The hero button shown here starts the flower pick when pressed.
                    mUIHeroIdle2.SetActive(true);
                    break;

                case SCREEN_STATE.TakeFlower:
                    ShowONGoingAnimation();
                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("flower_pick", true);
                    AudioManager.Instance.PlaySound(AudioManager.Sound_s49_cactus_end_flower_pick);
                    break;

                case SCREEN_STATE.Idle3:
                    HideOnGoingAnimation();
                    mUIElevator.SetActive(true);
                    break;

                case SCREEN_STATE.OpenElevator:
                    ShowONGoingAnimation();
                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("open_elevator", true);
                    AudioManager.Instance.PlaySound(AudioManager.Sound_s49_cactus_end_open_elevator);
                    break;

                case SCREEN_STATE.EnterElevator:
                    ShowONGoingAnimation();
                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("enter_elevator", true);
                    AudioManager.Instance.PlaySound(AudioManager.Sound_s49_cactus_end_enter_elevator);
                    break;
            }

            // Stored after the switch, so the hint checks below see the new state.
            mState = newState;

            CheckPicHintActivation();
            CheckBHintActivation();

            if (queueState != SCREEN_STATE.None)
            {
                SetState(queueState);
            }
        }
    }

    public override void OnPrepareToCloseScreen()
    {
        AudioManager.Instance.StopGeneralSound();

        base.OnPrepareToCloseScreen();
    }

    public override void OnUIPress(GameObject UIObject)
    {
        if (UIObject.Equals(mUIElevator))
        {
            // Only Idle1 sends the hero walking to idle2; a press in any other state, e.g. Idle3,
            // opens the elevator.
            if (mState == SCREEN_STATE.Idle1)
            {
                SetState(SCREEN_STATE.WalkToIdle2);
            }
            else
            {
                SetState(SCREEN_STATE.OpenElevator);
            }
        }
        else if(UIObject.Equals(mUIHeroIdle2))
        {
            // The hero button leads to TakeFlower, which plays flower_pick once and, when it ends,
            // returns to a looped idle3 in Idle3.
            SetState(SCREEN_STATE.TakeFlower);
        }
    }

    /// <summary>
    /// Returns picture 0 whatever activated is.
    /// </summary>
    public override int GetPicHintIndex(bool activated)
    {
        int picToShow = 0;

        return picToShow;
    }
}
