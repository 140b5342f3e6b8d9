/*
 * Runs a short end scene as a small state machine. Entering plays the hero's walk once; when that
 * walk stops, the hero loops an idle sequence and a hug button is shown; pressing it plays the hug
 * once, and when that ends the screen reports it has finished. Progress is driven by the movie
 * clip's stop event, which checks the name of the sequence that just ended, and each one-shot
 * sequence is set to Once wrap mode before it plays. A cloud drifts in the background on a
 * repeating tween.
 */
using UnityEngine;
using GAF.Core;
using GAF;
using DG.Tweening;
using UnityEngine.UI;
using GAFInternal.Core;

public class Screen48Manager : ScreenBaseScript
{
    private enum SCREEN_STATE
    {
        None,
        Enter,
        WaitForHug,
        Hug
    }
    private SCREEN_STATE mState;

    private GAFBakedMovieClip mHeroGAFMovieClip;
    private GameObject mCloud;
    private GameObject mUIHug;

    void Start()
    {
        mScreenIndex = 49;
        DoNotShowHints = true;
        InitBaseScript();

        mCloud = GameObject.Find("Cloud48");
        mUIHug = GameObject.Find("UI_48Hug");

        mHeroGAFMovieClip = GameObject.Find("hero45d_baked").GetComponent<GAFBakedMovieClip>();
        // Any ended sequence other than the two named here is ignored, so only finish_walk and
        // finish_hug move the scene on.
        mHeroGAFMovieClip.on_stop_play += delegate (IGAFMovieClip movieClip) {
            string lastSequence = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            if (lastSequence == "finish_walk")
            {
                mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("finish_idle", true);
                SetState(SCREEN_STATE.WaitForHug);
            }
            else if(lastSequence == "finish_hug")
            {
                SendScreenFinishedEvent(false, -1, true);
            }
        };

        StartCommon();
    }

    public override void OnStartScreen()
    {
        HandleMarksOnUI();
        TurnOffAllMarks();

        SetState(SCREEN_STATE.Enter);

        StartCloudMovement();
        AudioManager.Instance.PlayBackgroundMusicScreen(-1, 1, true);
    }

    void StartCloudMovement()
    {
        // Resets X to 0 (z to 1), then moves to -15 over 300 seconds; OnComplete calls this method
        // again, so the drift repeats from the same start.
        mCloud.transform.localPosition = new Vector3(0f, mCloud.transform.localPosition.y, 1);

        mCloud.transform.DOLocalMoveX(-15f, 300f).OnComplete(StartCloudMovement);
    }

    /// <summary>
    /// A request for the current state does nothing, so a second hug press during Hug does not
    /// restart the sequence or its sound.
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
                    mHeroGAFMovieClip.setSequence("finish_walk", true);

                    AudioManager.Instance.PlaySound(AudioManager.Sound_s48_cactus_end_finish_walk);
                    break;

                case SCREEN_STATE.WaitForHug:
                    HideOnGoingAnimation();
                    mUIHug.SetActive(true);
                    break;

                case SCREEN_STATE.Hug:
                    ShowONGoingAnimation();
                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("finish_hug", true);
                    AudioManager.Instance.PlaySound(AudioManager.Sound_s48_cactus_end_finish_hug);
                    break;
            }

            // Stored after the switch, so the hint checks below run against the new state.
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
        // Only the hug button is handled; it is shown on entering WaitForHug.
        if (UIObject.Equals(mUIHug))
        {
            SetState(SCREEN_STATE.Hug);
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
