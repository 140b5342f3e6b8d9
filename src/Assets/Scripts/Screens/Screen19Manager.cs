/*
 * Runs a three-way maze junction: the hero arrives at the bottom, left or right spot chosen by
 * screen19State.EnterFrom. Each walk-in ends in a Ready state showing the down, left and right
 * arrows. The arrow for the hero's own spot exits at once, while the others play a move sequence
 * whose end the on_stop_play callback from Start turns into the exit. p12_left_out and
 * p12_right_out each serve two exits, so mExitDirection records the chosen one in SetState for the
 * callback to read.
 */
using GAFInternal.Core;
using UnityEngine;
using GAF.Core;
using UnityEngine.UI;

public class Screen19Manager : ScreenBaseScript
{
  //=====[ enums ]==============================
  private enum SCREEN_STATE
  {
    None = 0,

    WalkInBottom,
    WalkInFromLeft,
    WalkInFromRight,

    ReadyOnBottom,

    GoDown,
    GoLeft,
    GoRight,

    ReadyOnLeft,
    ReadyOnRight
  }

  /// <summary>
  /// Only consulted when p12_left_out or p12_right_out ends.
  /// </summary>
  private enum ExitDirection
  {
    Right,
    Left,
    Bottom
  }

  //=====[ member variables ]===================
  private SCREEN_STATE mState;

  private GAFBakedMovieClip mHeroGAFMovieClip;

  private GameObject mUIGoLeftImage;
  private GameObject mUIGoDownImage;
  private GameObject mUIGoRightImage;

  /// <summary>
  /// Defaults to Right, but each branch starting a left_out or right_out sequence writes it first,
  /// so no earlier choice leaks into the callback.
  /// </summary>
  private ExitDirection mExitDirection;

  //=====[ member functions ]===================
  public Screen19Manager()
  {
  }

  // Unity events
  private void Start()
  {
    // Exits follow the one-higher pairing of this SCREEN_20 index: SCREEN_21 with screen20State
    // and SCREEN_17 with screen16State.
    mScreenIndex = ScreenConstants.SCREEN_20;
    InitBaseScript();

    mUIGoLeftImage = GameObject.Find("UI_AL19GoLeftImage");
    mUIGoDownImage = GameObject.Find("UI_AD19GoDownImage");
    mUIGoRightImage = GameObject.Find("UI_AR19GoRightImage");

    mHeroGAFMovieClip = GameObject.Find("hero19_baked").GetComponent<GAFBakedMovieClip>();
    mHeroGAFMovieClip.on_stop_play += ((movieClip) =>
    {
      // Matched against the exact names given to setSequence in SetState.
      string animationSequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());

      if (animationSequenceName == "p12_in")
      {
        SetState(SCREEN_STATE.ReadyOnBottom);
      }
      else if (animationSequenceName == "p12_in_left")
      {
        SetState(SCREEN_STATE.ReadyOnLeft);
      }
      else if (animationSequenceName == "p12_in_right")
      {
        SetState(SCREEN_STATE.ReadyOnRight);
      }
      else if (animationSequenceName == "p12_down_right")
      {
        // screen20State Left is recorded before the finish event, as in every exit that names a
        // neighbour's state.
        Singleton<GameManager>.Instance.screen20State.EnterFrom = GameManager.Screen20State.EnterFromEnum.Left;
        SendScreenFinishedEvent(false, ScreenConstants.SCREEN_21, true);
      }
      else if (animationSequenceName == "p12_down_left")
      {
        // The left exit sets no EnterFrom: SCREEN_19 is Screen18Manager's index, and its
        // OnStartScreen sets WalkInRight without reading one.
        SendScreenFinishedEvent(false, ScreenConstants.SCREEN_19, true);
      }
      else if (animationSequenceName == "p12_left_out")
      {
        // Example: at ReadyOnLeft the right arrow stores Right and plays p12_left_out, and its end
        // sends SCREEN_21 with screen20State Left. The down arrow instead stores Bottom, and the
        // same sequence ends in screen16State Top and SCREEN_17, which makes Screen16Manager play
        // p9_in_p12.
        if (mExitDirection == ExitDirection.Right)
        {
          Singleton<GameManager>.Instance.screen20State.EnterFrom = GameManager.Screen20State.EnterFromEnum.Left;
          SendScreenFinishedEvent(false, ScreenConstants.SCREEN_21, true);
        }
        else if (mExitDirection == ExitDirection.Bottom)
        {
          Singleton<GameManager>.Instance.screen16State.EnterFrom = GameManager.Screen16State.EnterFromEnum.Top;
          SendScreenFinishedEvent(false, ScreenConstants.SCREEN_17, true);
        }
      }
      else if (animationSequenceName == "p12_right_out")
      {
        // p12_right_out starts only with Left or Bottom stored, from GoLeft or GoDown at
        // ReadyOnRight.
        if (mExitDirection == ExitDirection.Left)
        {
          SendScreenFinishedEvent(false, ScreenConstants.SCREEN_19, true);
        }
        else if (mExitDirection == ExitDirection.Bottom)
        {
          Singleton<GameManager>.Instance.screen16State.EnterFrom = GameManager.Screen16State.EnterFromEnum.Top;
          SendScreenFinishedEvent(false, ScreenConstants.SCREEN_17, true);
        }
      }
    });
    StartCommon();
  }

  // Called by Game Manager
  public override void OnStartScreen()
  {
    HandleMarksOnUI();
    TurnOffAllMarks();

    mBackgroundImage.SetActive(true);

    // Bottom is written by Screen16Manager's up exit and Left by Screen18Manager; other values
    // start no walk-in.
    if (Singleton<GameManager>.Instance.screen19State.EnterFrom == GameManager.Screen19State.EnterFromEnum.Bottom)
    {
      SetState(SCREEN_STATE.WalkInBottom);
    }
    else if (Singleton<GameManager>.Instance.screen19State.EnterFrom == GameManager.Screen19State.EnterFromEnum.Left)
    {
      SetState(SCREEN_STATE.WalkInFromLeft);
    }
    else if (Singleton<GameManager>.Instance.screen19State.EnterFrom == GameManager.Screen19State.EnterFromEnum.Right)
    {
      SetState(SCREEN_STATE.WalkInFromRight);
    }

    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN19__ENTER, 0);
  }

  //=====[ Screen Logic ]=======================================================
  private void SetState(SCREEN_STATE newState)
  {
    // Same-state requests are ignored, so pressing one arrow twice during a move does nothing.
    if (mState != newState)
    {
      Debug.Log("Screen state from: " + mState + " to: " + newState);

      SCREEN_STATE nextAction = SCREEN_STATE.None;
      switch (newState)
      {
        // The bottom arrival plays its landing sound through PlaySound3, while the side arrivals
        // start the crawl sound on PlaySound2.
        case SCREEN_STATE.WalkInBottom:
          ShowONGoingAnimation();
          mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
          mHeroGAFMovieClip.setSequence("p12_in", true);
          Singleton<AudioManager>.Instance.PlaySound3(AudioManager.Sound_pipes_land, false, 0.7f);
          break;

        case SCREEN_STATE.WalkInFromLeft:
          ShowONGoingAnimation();
          mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
          mHeroGAFMovieClip.setSequence("p12_in_left", true);
          Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true);
          break;

        case SCREEN_STATE.WalkInFromRight:
          ShowONGoingAnimation();
          mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
          mHeroGAFMovieClip.setSequence("p12_in_right", true);
          Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true);
          break;

        // One waiting setup serves all three spots: StopSound2 ends any side crawl sound, and all
        // three arrows are shown so each exit is reachable from each spot.
        case SCREEN_STATE.ReadyOnBottom:
        case SCREEN_STATE.ReadyOnLeft:
        case SCREEN_STATE.ReadyOnRight:
          Singleton<AudioManager>.Instance.StopSound2();
          mUIGoDownImage.SetActive(true);
          mUIGoLeftImage.SetActive(true);
          mUIGoRightImage.SetActive(true);
          HideOnGoingAnimation();
          break;

        case SCREEN_STATE.GoDown:
          // Down from the bottom spot exits at once to Screen16Manager's top spot; from a side
          // spot, Bottom is stored and the hero crawls out first.
          if (mState == SCREEN_STATE.ReadyOnBottom)
          {
            Singleton<GameManager>.Instance.screen16State.EnterFrom = GameManager.Screen16State.EnterFromEnum.Top;
            SendScreenFinishedEvent(false, ScreenConstants.SCREEN_17, true);
          }
          else if (mState == SCREEN_STATE.ReadyOnLeft)
          {
            mExitDirection = ExitDirection.Bottom;
            mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
            mHeroGAFMovieClip.setSequence("p12_left_out", true);
            Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true);
          }
          else if (mState == SCREEN_STATE.ReadyOnRight)
          {
            mExitDirection = ExitDirection.Bottom;
            mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
            mHeroGAFMovieClip.setSequence("p12_right_out", true);
            Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true);
          }
          break;

        case SCREEN_STATE.GoLeft:
          ShowONGoingAnimation();
          // From the bottom spot p12_down_left plays, and from the left spot the exit is
          // immediate. From the right spot, Left is stored and p12_right_out crosses.
          if (mState == SCREEN_STATE.ReadyOnBottom)
          {
            mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
            mHeroGAFMovieClip.setSequence("p12_down_left", true);      
            Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_pipes_jump_and_hang);
            Singleton<AudioManager>.Instance.PlaySound3(AudioManager.Sound_pipes_crawl_loop, true, 3.2f);
          }
          else if (mState == SCREEN_STATE.ReadyOnLeft)
          {
            SendScreenFinishedEvent(false, ScreenConstants.SCREEN_19, true);
          }
          else if (mState == SCREEN_STATE.ReadyOnRight)
          {
            mExitDirection = ExitDirection.Left;
            mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
            mHeroGAFMovieClip.setSequence("p12_right_out", true);
            Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true);
          }
          break;

        case SCREEN_STATE.GoRight:
          ShowONGoingAnimation();
          // Mirror of GoLeft: p12_down_right from the bottom, p12_left_out with Right stored from
          // the left spot, and an immediate SCREEN_21 exit from the right spot.
          if (mState == SCREEN_STATE.ReadyOnBottom)
          {
            mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
            mHeroGAFMovieClip.setSequence("p12_down_right", true);
            Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_pipes_jump_and_hang);
            Singleton<AudioManager>.Instance.PlaySound3(AudioManager.Sound_pipes_crawl_loop, true, 3.2f);
          }
          else if (mState == SCREEN_STATE.ReadyOnLeft)
          {
            mExitDirection = ExitDirection.Right;
            mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
            mHeroGAFMovieClip.setSequence("p12_left_out", true);
            Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true);
          }
          else if (mState == SCREEN_STATE.ReadyOnRight)
          {
            // Go Right 
            Singleton<GameManager>.Instance.screen20State.EnterFrom = GameManager.Screen20State.EnterFromEnum.Left;
            SendScreenFinishedEvent(false, ScreenConstants.SCREEN_21, true);
          }
          break;
      }
      // Assigned after the switch because each Go case branches on the spot held before it.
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

  /// <summary>
  /// Each arrow requests one Go state; the Go case decides from mState whether to exit or cross.
  /// </summary>
  public override void OnUIPress(GameObject UIObject)
  {
    if (UIObject.Equals(mUIGoDownImage))
    {
      SetState(SCREEN_STATE.GoDown);
    }
    else if (UIObject.Equals(mUIGoLeftImage))
    {
      SetState(SCREEN_STATE.GoLeft);
    }
    else if (UIObject.Equals(mUIGoRightImage))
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
