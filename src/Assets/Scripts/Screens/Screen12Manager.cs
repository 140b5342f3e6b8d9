/*
 * Runs a junction screen with three exits, where SetState starts clips and sounds and the hero
 * clip's on_stop_play handler moves on when a sequence ends. The entry side stored in
 * screen12State picks one of three walk-in clips, each ending in a Wait state that records where
 * the hero now stands. An arrow press then leaves at once if the hero already stands at that exit,
 * or plays a crossing clip whose end leaves through the chosen exit. Each exit writes the
 * destination's EnterFrom before sending the finish event, the same kind of field this screen's
 * OnStartScreen reads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using GAFInternal.Core;
using GAF.Core;

public class Screen12Manager : ScreenBaseScript
{
	void Start()
	{
		mScreenIndex = 13;
		InitBaseScript();
		mUIGoLeftImage = GameObject.Find("UI_AL12GoLeftImage");
		mUIGoRightImage = GameObject.Find("UI_AR12GoRightImage");
		mUIGoUpImage = GameObject.Find("UI_AU12GoUpImage");
		mHeroGAFMovieClip = GameObject.Find("hero12a_baked").GetComponent<GAFBakedMovieClip>();
		
		// Walk-in clips end in the Wait state for the side the hero arrived at; crossing clips end
		// by leaving through their exit.
		mHeroGAFMovieClip.on_stop_play += (IGAFMovieClip movieClip) =>
		{
			string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
			if (sequenceName == "p5_in_p3")
			{
				SetState(SCREEN_STATE.WaitLeft);
			}
			else if (sequenceName == "p5_in_p6")
			{
				SetState(SCREEN_STATE.WaitRight);
			}
			else if (sequenceName == "p5_in_p8")
			{
				SetState(SCREEN_STATE.WaitTop);
			}
			else if (sequenceName == "p5_idle3_p3" || sequenceName == "p5_idle2_to_p3")
			{
				Singleton<GameManager>.Instance.screen10State.EnterFrom = GameManager.Screen10State.EnterFromEnum.Right;
				SendScreenFinishedEvent(false, 11, true);
			}
			else if (sequenceName == "p5_idle2_to_p6"  || sequenceName == "p5_idle1_to_p6")
			{
				Singleton<GameManager>.Instance.screen13State.EnterFrom = GameManager.Screen13State.EnterFromEnum.Left;
				SendScreenFinishedEvent(false, 14, true);
			}
			else if (sequenceName == "p5_idle3_to_p8" || sequenceName == "p5_idle1_to_p8")
			{
				Singleton<GameManager>.Instance.screen15State.EnterFrom = GameManager.Screen15State.EnterFromEnum.Bottom;
				SendScreenFinishedEvent(false, 16, true);
			}
		};
		
		StartCommon();
	}
	
	public override void OnStartScreen()
	{
		HandleMarksOnUI();
		TurnOffAllMarks();
		mBackgroundImage.SetActive(true);
		
		// If EnterFrom holds none of these three values, no walk-in starts and the arrows stay
		// off.
		if (Singleton<GameManager>.Instance.screen12State.EnterFrom == GameManager.Screen12State.EnterFromEnum.Left)
		{
			SetState(SCREEN_STATE.WalkInLeft);
		}
		else if (Singleton<GameManager>.Instance.screen12State.EnterFrom == GameManager.Screen12State.EnterFromEnum.Right)
		{
			SetState(SCREEN_STATE.WalkInRight);
		}
		else if (Singleton<GameManager>.Instance.screen12State.EnterFrom == GameManager.Screen12State.EnterFromEnum.Top)
		{
			SetState(SCREEN_STATE.WalkInTop);
		}
		
		SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN12__ENTER, 0);
	}
	
	/// <summary>
	/// Same-state requests are ignored. mState is assigned after the switch, so the Go cases can
	/// read where the hero waited before the press.
	/// </summary>
	private void SetState(SCREEN_STATE newState)
	{
		if (mState != newState)
		{
			Debug.Log("Screen state from: " + mState + " to: " + newState);
			SCREEN_STATE doAfter = SCREEN_STATE.None;
		
			switch (newState)
			{
				case SCREEN_STATE.WalkInLeft:
					ShowONGoingAnimation();
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
					mHeroGAFMovieClip.setSequence("p5_in_p3", true);
					Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true);
					break;
				
				case SCREEN_STATE.WalkInRight:
					ShowONGoingAnimation();
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
					mHeroGAFMovieClip.setSequence("p5_in_p6", true);
					Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true);
					break;
					
				// This entry plays a one-off landing sound instead of the crawl loop, and WaitTop
				// likewise makes no StopSound2 call.
				case SCREEN_STATE.WalkInTop:
					ShowONGoingAnimation();
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
					mHeroGAFMovieClip.setSequence("p5_in_p8", true);
					Singleton<AudioManager>.Instance.PlaySound3(AudioManager.Sound_pipes_land, false, 0.7f);
					break;
				
				case SCREEN_STATE.WaitLeft:
					Singleton<AudioManager>.Instance.StopSound2();
					mUIGoLeftImage.SetActive(true);
					mUIGoRightImage.SetActive(true);
					mUIGoUpImage.SetActive(true);
					HideOnGoingAnimation();
					// FirstTimeOnScreen is cleared only on this path; arriving from the right or
					// top leaves it set.
					if (Singleton<GameManager>.Instance.screen12State.FirstTimeOnScreen)
					{
						Singleton<GameManager>.Instance.screen12State.FirstTimeOnScreen = false;
					}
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
					
				// From WaitLeft the hero is already at the left exit and leaves at once; from
				// WaitRight or WaitTop a crossing clip plays and its end performs the same exit in
				// the handler above.
				case SCREEN_STATE.GoLeft:
					ShowONGoingAnimation();
					if (mState == SCREEN_STATE.WaitLeft)
					{
						Singleton<GameManager>.Instance.screen10State.EnterFrom = GameManager.Screen10State.EnterFromEnum.Right;
						SendScreenFinishedEvent(false, 11, true);
					}
					else if (mState == SCREEN_STATE.WaitRight)
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
						mHeroGAFMovieClip.setSequence("p5_idle3_p3", true);
						Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true);
					}
					else if (mState == SCREEN_STATE.WaitTop)
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
						mHeroGAFMovieClip.setSequence("p5_idle2_to_p3", true);
					}
					break;
				
				// Mirrors GoLeft: immediate exit from WaitRight, otherwise a crossing clip toward
				// the right exit.
				case SCREEN_STATE.GoRight:
					ShowONGoingAnimation();
					if (mState == SCREEN_STATE.WaitRight)
					{
						Singleton<GameManager>.Instance.screen13State.EnterFrom = GameManager.Screen13State.EnterFromEnum.Left;
						SendScreenFinishedEvent(false, 14, true);
					}
					else if (mState == SCREEN_STATE.WaitLeft)
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
						mHeroGAFMovieClip.setSequence("p5_idle1_to_p6", true);
						Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true);
					}
					else if (mState == SCREEN_STATE.WaitTop)
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
						mHeroGAFMovieClip.setSequence("p5_idle2_to_p6", true);
					}
					break;
					
				// From WaitTop the screen is left at once with a jump sound; from the other sides
				// a walk-and-jump clip plays first.
				case SCREEN_STATE.GoUp:
					ShowONGoingAnimation();
					if (mState == SCREEN_STATE.WaitRight)
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
						mHeroGAFMovieClip.setSequence("p5_idle3_to_p8", true);
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_pipes_walk_and_jump);
					}
					else if (mState == SCREEN_STATE.WaitLeft)
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
						mHeroGAFMovieClip.setSequence("p5_idle1_to_p8", true);
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_pipes_walk_and_jump);
					}
					else if (mState == SCREEN_STATE.WaitTop)
					{
						Singleton<GameManager>.Instance.screen15State.EnterFrom = GameManager.Screen15State.EnterFromEnum.Bottom;
						SendScreenFinishedEvent(false, 16, true);
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_pipes_jump);
					}
					break;
			}
			
			mState = newState;
			
			CheckPicHintActivation();
			CheckBHintActivation();
			
			if (doAfter != SCREEN_STATE.None) SetState(doAfter);
		}
	}
	
	public override void OnUIPress(GameObject UIObject)
	{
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
	
	/// <summary>
	/// None is the default, so mState starts there and the first walk-in request always runs.
	/// </summary>
	private enum SCREEN_STATE
	{
		None,
		WalkInLeft,
		WalkInRight,
		WalkInTop,
		WaitLeft,
		WaitRight,
		WaitTop,
		GoLeft,
		GoRight,
		GoUp,
		
	};
	
	private SCREEN_STATE mState;
	
	private GAFBakedMovieClip mHeroGAFMovieClip;

	private GameObject mUIGoLeftImage;
	private GameObject mUIGoRightImage;
	private GameObject mUIGoUpImage;
	
	/// <summary>
	/// Gives the maze-to-wheel hint while the wheel is held, otherwise the maze map hint.
	/// </summary>
	public override int GetPicHintIndex(bool activated)
	{
		int id = 0;
		if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S7_Wheel))
		{
			id = HintsManager.SCREEN7__MAZE_TO_WHEEL;
		}
		else
		{
			id = HintsManager.SCREENX__MAZE_MAP;
		}
		return id;
	}
}
