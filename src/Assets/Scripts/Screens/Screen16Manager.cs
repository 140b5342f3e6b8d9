/*
 * Controls a maze junction with exits left, right and up and an arrival at each of those sides,
 * chosen by screen16State.EnterFrom. Each walk-in ends in a Wait state that shows all three
 * arrows. The arrow on the hero's side exits at once, and any other arrow plays a crossing
 * sequence that the on_stop_play callback from Start turns into the same exit. Each of the six
 * crossings has its own sequence name, so unlike Screen15Manager no exit direction is stored;
 * mState alone links presses and callbacks.
 */
using GAFInternal.Core;
using UnityEngine;
using GAF.Core;
using UnityEngine.UI;

public class Screen16Manager : ScreenBaseScript
{
  //=====[ enums ]==============================
  private enum SCREEN_STATE
  {
    None = 0,

    WalkInLeft,
    WalkInRight,
    WalkInTop,

    WaitLeft,
    WaitRight,
    WaitTop,

    GoLeft,
    GoRight,
    GoUp
  }

  //=====[ member variables ]===================
  private SCREEN_STATE mState;

  private GAFBakedMovieClip mHeroGAFMovieClip;

  private GameObject mUIGoLeftImage;
  private GameObject mUIGoRightImage;
  private GameObject mUIGoUpImage;

  //=====[ member functions ]===================
  public Screen16Manager()
  {
  }

  //========[ Unity events ]========
  private void Start()
  {
    // Setup
    mScreenIndex = ScreenConstants.SCREEN_17;
    // Common initialize
    InitBaseScript();

    // Setup screen variables
    mUIGoUpImage = GameObject.Find("UI_AU16GoUpImage");
    mUIGoLeftImage = GameObject.Find("UI_AL16GoLeftImage");
    mUIGoRightImage = GameObject.Find("UI_AR16GoRightImage");

    // The clip's stop event drives every step after a walk-in or crossing starts, since SetState
    // only begins sequences.
    mHeroGAFMovieClip = GameObject.Find("hero16b_baked").GetComponent<GAFBakedMovieClip>();
    mHeroGAFMovieClip.on_stop_play += ((movieClip) =>
    {
      // Matched against the names SetState passes to setSequence, which must agree exactly;
      // p9_idle3_p10 has no to_ like the others.
      string animationSequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());

      // The three walk-ins each end in the waiting state for their side.
      if (animationSequenceName == "p9_in_p10")
      {
        SetState(SCREEN_STATE.WaitLeft);
      }
      else if (animationSequenceName == "p9_in_p8")
      {
        SetState(SCREEN_STATE.WaitRight);
      }
      else if (animationSequenceName == "p9_in_p12")
      {
        SetState(SCREEN_STATE.WaitTop);
      }
      else if (animationSequenceName == "p9_idle3_p10" || animationSequenceName == "p9_idle2_to_p10")
      {
        // Go Left
        SendScreenFinishedEvent(false, ScreenConstants.SCREEN_18, true);
      }
      else if (animationSequenceName == "p9_idle2_to_p8" || animationSequenceName == "p9_idle1_to_p8")
      {
        // Go Right
        Singleton<GameManager>.Instance.screen15State.EnterFrom = GameManager.Screen15State.EnterFromEnum.Left;
        // Setting screen15State to Left makes Screen15Manager play p8_in_left; SCREEN_16 follows
        // the one-higher pairing, as this class's own index is SCREEN_17.
        SendScreenFinishedEvent(false, ScreenConstants.SCREEN_16, true);
      }
      else if (animationSequenceName == "p9_idle3_to_p12" || animationSequenceName == "p9_idle1_to_p12")
      {
        // Go Up
        Singleton<GameManager>.Instance.screen19State.EnterFrom = GameManager.Screen19State.EnterFromEnum.Bottom;
        // screen19State Bottom makes Screen19Manager start its p12_in walk-in at the bottom spot.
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

    // Left, Right and Top each pick a walk-in, and other values pick none; only the right arrival
    // calls PlayBackgroundMusicScreen.
    if (Singleton<GameManager>.Instance.screen16State.EnterFrom == GameManager.Screen16State.EnterFromEnum.Left)
    {
      SetState(SCREEN_STATE.WalkInLeft);
    }
    else if (Singleton<GameManager>.Instance.screen16State.EnterFrom == GameManager.Screen16State.EnterFromEnum.Right)
    {
      SetState(SCREEN_STATE.WalkInRight);

      // Background music
      Singleton<AudioManager>.Instance.PlayBackgroundMusicScreen(9, 1.0f, true);
    }
    else if (Singleton<GameManager>.Instance.screen16State.EnterFrom == GameManager.Screen16State.EnterFromEnum.Top)
    {
      SetState(SCREEN_STATE.WalkInTop);
    }

    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN16__ENTER, 0);
  }

  //=====[ Screen Logic ]=======================================================
  private void SetState(SCREEN_STATE newState)
  {
    // Same-state requests are ignored, so pressing one arrow twice during a crossing changes
    // nothing.
    if (mState != newState)
    {
      Debug.Log("Screen state from: " + mState + " to: " + newState);

      SCREEN_STATE nextAction = SCREEN_STATE.None;
      switch (newState)
      {
        case SCREEN_STATE.WalkInLeft:
          ShowONGoingAnimation();
          // wrapMode Once is set before every setSequence so the clip stops at the sequence end
          // and raises on_stop_play instead of looping.
          mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
          mHeroGAFMovieClip.setSequence("p9_in_p10", true);
          Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true);
          break;

        case SCREEN_STATE.WalkInRight:
          ShowONGoingAnimation();
          mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
          mHeroGAFMovieClip.setSequence("p9_in_p8", true);
          Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true);
          break;

        case SCREEN_STATE.WalkInTop:
          ShowONGoingAnimation();
          mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
          mHeroGAFMovieClip.setSequence("p9_in_p12", true);
          Singleton<AudioManager>.Instance.PlaySound3(AudioManager.Sound_pipes_land, false, 0.7f);
          break;

        // WaitLeft and WaitRight stop the crawl sound their walk-ins started on PlaySound2;
        // WaitTop does not, as the top walk-in played its landing sound through PlaySound3 without
        // looping.
        case SCREEN_STATE.WaitLeft:
          Singleton<AudioManager>.Instance.StopSound2();
          mUIGoLeftImage.SetActive(true);
          mUIGoRightImage.SetActive(true);
          mUIGoUpImage.SetActive(true);
          HideOnGoingAnimation();
          break;

        case SCREEN_STATE.WaitRight:
          Singleton<AudioManager>.Instance.StopSound2();
          mUIGoLeftImage.SetActive(true);
          mUIGoRightImage.SetActive(true);
          mUIGoUpImage.SetActive(true);
          HideOnGoingAnimation();
          break;

        case SCREEN_STATE.WaitTop:
          mUIGoLeftImage.SetActive(true);
          mUIGoRightImage.SetActive(true);
          mUIGoUpImage.SetActive(true);
          HideOnGoingAnimation();
          break;

        case SCREEN_STATE.GoLeft:
          ShowONGoingAnimation();
          // The left exit writes no EnterFrom: SCREEN_18 is Screen17Manager's index, and its
          // OnStartScreen sets WalkInRight without reading one.
          if (mState == SCREEN_STATE.WaitLeft)
          {
            // Go Left
            SendScreenFinishedEvent(false, ScreenConstants.SCREEN_18, true);
          }
          else if (mState == SCREEN_STATE.WaitRight)
          {
            // From the right spot the hero crawls across on p9_idle3_p10; from the top spot
            // p9_idle2_to_p10 plays with no new sound.
            mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
            mHeroGAFMovieClip.setSequence("p9_idle3_p10", true);
            Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true);
          }
          else if (mState == SCREEN_STATE.WaitTop)
          {
            mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
            mHeroGAFMovieClip.setSequence("p9_idle2_to_p10", true);
          }
          break;

        case SCREEN_STATE.GoRight:
          ShowONGoingAnimation();
          // Mirror of GoLeft: the right exit is immediate from the right spot; otherwise
          // p9_idle1_to_p8 or p9_idle2_to_p8 plays and the callback exits.
          if (mState == SCREEN_STATE.WaitRight)
          {
            // Go Right
            Singleton<GameManager>.Instance.screen15State.EnterFrom = GameManager.Screen15State.EnterFromEnum.Left;
            SendScreenFinishedEvent(false, ScreenConstants.SCREEN_16, true);
          }
          else if (mState == SCREEN_STATE.WaitLeft)
          {
            mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
            mHeroGAFMovieClip.setSequence("p9_idle1_to_p8", true);
            Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true);
          }
          else if (mState == SCREEN_STATE.WaitTop)
          {
            mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
            mHeroGAFMovieClip.setSequence("p9_idle2_to_p8", true);
          }
          break;

        case SCREEN_STATE.GoUp:
          ShowONGoingAnimation();
          // Each side leads up through its own jump sequence. From the top spot the exit is
          // immediate, and the jump sound is requested right after the finish event.
          if (mState == SCREEN_STATE.WaitRight)
          {
            mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
            mHeroGAFMovieClip.setSequence("p9_idle3_to_p12", true);
            Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_pipes_walk_and_jump);
          }
          else if (mState == SCREEN_STATE.WaitLeft)
          {
            mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
            mHeroGAFMovieClip.setSequence("p9_idle1_to_p12", true);
            Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_pipes_walk_and_jump);
          }
          else if (mState == SCREEN_STATE.WaitTop)
          {
            // Go Up
            Singleton<GameManager>.Instance.screen19State.EnterFrom = GameManager.Screen19State.EnterFromEnum.Bottom;
            SendScreenFinishedEvent(false, ScreenConstants.SCREEN_20, true);
            Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_pipes_jump);
          }
          break;
      }
      // Assigned after the switch, which branches on the previous spot.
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
    // Each arrow maps to one Go state; the Go case then decides from mState whether to exit or
    // cross.
    if (UIObject.Equals(mUIGoLeftImage))
    {
      SetState(SCREEN_STATE.GoLeft);
    }
    else if (UIObject.Equals(mUIGoRightImage))
    {
      SetState(SCREEN_STATE.GoRight);
    }
    else if (UIObject.Equals(mUIGoUpImage))
    {
      SetState(SCREEN_STATE.GoUp);
    }
  }

  public override int GetPicHintIndex(bool activated)
  {
    int index = 0;

    // Ignores activated; the hint becomes the maze-to-wheel one once S7_Wheel is held, else the
    // maze map.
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
