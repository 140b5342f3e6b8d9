/*
 * Runs a dead-end screen with one arrival and one way back. OnStartScreen plays the p11_in
 * walk-in, its end shows the right arrow, and pressing that arrow plays turn_back, whose end
 * returns the hero to Screen19Manager. The on_stop_play callback from Start links each finished
 * sequence to the next step, with mState guarding against repeated presses.
 */
using GAFInternal.Core;
using UnityEngine;
using GAF.Core;
using UnityEngine.UI;

public class Screen18Manager : ScreenBaseScript
{
  //=====[ enums ]==============================
  private enum SCREEN_STATE
  {
    None = 0,

    WalkInRight,

    WaitRight,

    GoRight,
  }

  //=====[ member variables ]===================
  private SCREEN_STATE mState;

  private GAFBakedMovieClip mHeroGAFMovieClip;

  private GameObject mUIGoRightImage;

  //=====[ member functions ]===================
  public Screen18Manager()
  {
  }

  //========[ Unity events ]========
  private void Start()
  {
    // Setup
    mScreenIndex = ScreenConstants.SCREEN_19;
    // Common initialize
    InitBaseScript();

    // Setup screen variables
    mUIGoRightImage = GameObject.Find("UI_AR18GoRightImage");

    mHeroGAFMovieClip = GameObject.Find("hero18_baked").GetComponent<GAFBakedMovieClip>();
    // turn_back's end writes screen19State Left, so Screen19Manager plays p12_in_left; SCREEN_20
    // pairs with screen19State, one above its number.
    mHeroGAFMovieClip.on_stop_play += ((movieClip) =>
    {
      string animationSequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());

      if (animationSequenceName == "p11_in")
      {
        SetState(SCREEN_STATE.WaitRight);
      }
      else if (animationSequenceName == "turn_back")
      {
        Singleton<GameManager>.Instance.screen19State.EnterFrom = GameManager.Screen19State.EnterFromEnum.Left;
        SendScreenFinishedEvent(false, ScreenConstants.SCREEN_20, true);
      }
    });

    // Start screen 
    StartCommon();
  }

  // Called by Game Manager
  public override void OnStartScreen()
  {
    HandleMarksOnUI();
    TurnOffAllMarks();

    mBackgroundImage.SetActive(true);

    // No EnterFrom is read, which is why Screen19Manager's left exit passes SCREEN_19 without
    // setting one.
    SetState(SCREEN_STATE.WalkInRight);

    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN18__ENTER, 0);
  }

  //=====[ Screen Logic ]=======================================================
  private void SetState(SCREEN_STATE newState)
  {
    // Repeated GoRight requests during turn_back stop at this check.
    if (mState != newState)
    {
      Debug.Log("Screen state from: " + mState + " to: " + newState);

      SCREEN_STATE nextAction = SCREEN_STATE.None;
      switch (newState)
      {
        case SCREEN_STATE.WalkInRight:
          ShowONGoingAnimation();
          // wrapMode Once lets p11_in end and raise the stop callback that moves to WaitRight.
          mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
          mHeroGAFMovieClip.setSequence("p11_in", true);
          Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true);
          break;

        case SCREEN_STATE.WaitRight:
          // Stops the crawl sound started by the walk-in.
          Singleton<AudioManager>.Instance.StopSound2();
          mUIGoRightImage.SetActive(true);
          HideOnGoingAnimation();
          break;

        case SCREEN_STATE.GoRight:
          ShowONGoingAnimation();
          mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
          mHeroGAFMovieClip.setSequence("turn_back", true);
          Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true, 1.0f);
          break;
      }
      mState = newState;

      // Hint Related
      CheckPicHintActivation();
      CheckBHintActivation();

      // Set next state
      if (nextAction != SCREEN_STATE.None)
      {
        SetState(nextAction);
      }
    }
  }

  public override void OnUIPress(GameObject UIObject)
  {
    if (UIObject.Equals(mUIGoRightImage))
    {
      SetState(SCREEN_STATE.GoRight);
    }
  }

  public override int GetPicHintIndex(bool activated)
  {
    int index = 0;

    // Ignores activated; S7_Wheel selects the maze-to-wheel hint, otherwise the maze map.
    if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S7_Wheel))
    {
      index = HintsManager.SCREEN7__MAZE_TO_WHEEL;
    }
    else
    {
      index = HintsManager.SCREENX__MAZE_MAP;
    }

    return index;
  }
}
