/*
 * Runs the closing screen: on start it hides the noise overlay, black strips and game menu,
 * reports the screen to analytics, and plays the end animation. A click on the end screen returns
 * to the main menu.
 */
using UnityEngine;

public class ScreenLastManager : ScreenBaseScript
{
    private enum SCREEN_STATE
    {
        None,
        Start
    }
    private SCREEN_STATE mState;
    private Animator mAnimator;

    void Start()
    {
        mAnimator = GetComponent<Animator>();

        // Registers the screen with ScreensManager through the base class.
        StartCommon();
    }

    public override void OnStartScreen()
    {
        HandleMarksOnUI();

        // Both objects must exist and be active when the screen starts, because inactive objects
        // cannot be found by name.
        GameObject.Find("GeneralNoise").SetActive(false);
        GameObject.Find("black_strips").SetActive(false);

        Singleton<ScreensManager>.Instance.mGameMenuCanvas.SetActive(false);

        Singleton<AnalyticsUtils>.Instance.SendScreenEvent(gameObject.name);

        SetState(SCREEN_STATE.Start);
    }

    void SetState(SCREEN_STATE newState)
    {
        // Re-entering the current state is ignored; mState starts as None, so the first switch to
        // Start plays the animation.
        if (mState != newState)
        {
            Debug.Log("Screen state from: " + mState + " to: " + newState);

            SCREEN_STATE onEnterState = SCREEN_STATE.None;

            switch (newState)
            {
                case SCREEN_STATE.Start:
                    {

                        mAnimator.Play("EndScreenAnimation");
                    }
                    break;
            }

            mState = newState;

            // onEnterState is never changed in this method, so no chained state is entered.
            if (onEnterState != SCREEN_STATE.None)
            {
                SetState(onEnterState);
            }
        }
    }

    public void OnEndScreenClick()
    {
        Singleton<ScreensManager>.Instance.GoToMainMenu();
    }
}
