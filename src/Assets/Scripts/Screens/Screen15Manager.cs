/*
 * Runs a three-way maze junction: the hero arrives at the bottom, left or right spot chosen by
 * screen15State.EnterFrom. Every walk-in ends in a Ready state that shows the down, left and right
 * arrows. The arrow matching the hero's spot exits at once; any other plays a move sequence whose
 * end the on_stop_play callback from Start turns into the exit. p8_left_out and p8_right_out each
 * lead to two different exits, so mExitDirection carries the chosen direction from SetState to the
 * callback, alongside mState.
 */
using UnityEngine;
using System;
using com.ootii.Messages;
using GAF.Core;
using GAFInternal.Core;

public class Screen15Manager : ScreenBaseScript
{
	private enum SCREEN_STATE
	{
		None,
		WalkInBottom,
		WalkInFromLeft,
		WalkInFromRight,
		ReadyOnBottom,
		GoDown,
		GoLeft,
		GoRight,
		ReadyOnLeft,
		ReadyOnRight,
	}
	
	/// <summary>
	/// Read only when p8_left_out or p8_right_out ends, to tell which of their two exits was
	/// chosen.
	/// </summary>
	private enum ExitDirection
	{
		Right,
		Left,
		Bottom,
	}
	
	private SCREEN_STATE mState;
	
	private GAFBakedMovieClip mHeroGAFMovieClip;
	
	private GameObject mUIGoLeftImage;
	private GameObject mUIGoDownImage;
	private GameObject mUIGoRightImage;
	
	/// <summary>
	/// Defaults to Right, the first member, but every branch that starts p8_left_out or
	/// p8_right_out writes it first, so the callback never sees a value left from an earlier
	/// choice.
	/// </summary>
	private ExitDirection mExitDirection;
	
	public Screen15Manager()
	{
	}
	
	private void Start()
	{	
		// Index 16 for the class named Screen15; exits pass 15 with screen14State, 17 with
		// screen16State and 13 with screen12State.
		mScreenIndex = 16;
		
		InitBaseScript();
		
		mUIGoDownImage = GameObject.Find("UI_AD15GoDownImage");

		mUIGoLeftImage = GameObject.Find("UI_AL15GoLeftImage");
		
		mUIGoRightImage = GameObject.Find("UI_AR15GoRightImage");
		
		mHeroGAFMovieClip = GameObject.Find("hero15_baked").GetComponent<GAFBakedMovieClip>();
		mHeroGAFMovieClip.on_stop_play += (movieClip) => 
		{
			// The name of the sequence that just ended, matched below against the exact strings
			// SetState passes to setSequence.
			string lCurrentSequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
			if(lCurrentSequenceName == "p8_in")
			{
				SetState(SCREEN_STATE.ReadyOnBottom);
			}
			else if(lCurrentSequenceName == "p8_in_left")
			{
				SetState(SCREEN_STATE.ReadyOnLeft);
			}
			else if(lCurrentSequenceName == "p8_in_right")
			{
				SetState(SCREEN_STATE.ReadyOnRight);
			}
			else if(lCurrentSequenceName == "p8_down_right")
			{
				// p8_down_right and p8_down_left start only from the bottom spot, so they need no
				// stored direction.
				Singleton<GameManager>.Instance.screen14State.EnterFrom = GameManager.Screen14State.EnterFromEnum.Left;
				
				SendScreenFinishedEvent(false, 15, true);
			}
			else if(lCurrentSequenceName == "p8_down_left")
			{
				Singleton<GameManager>.Instance.screen16State.EnterFrom = GameManager.Screen16State.EnterFromEnum.Right;
				
				SendScreenFinishedEvent(false, 17, true);
			}
			else if(lCurrentSequenceName == "p8_left_out")			
			{
				// Example: at ReadyOnLeft the right arrow stores Right and plays p8_left_out, and
				// on its end this branch sets screen14State to Left and passes 15. The down arrow
				// instead stores Bottom, and the same sequence leads to screen12State Top and 13.
				if(mExitDirection == ExitDirection.Right)
				{
					Singleton<GameManager>.Instance.screen14State.EnterFrom = GameManager.Screen14State.EnterFromEnum.Left;
			
					SendScreenFinishedEvent(false, 15, true);
				}
				else if(mExitDirection == ExitDirection.Bottom)
				{
					Singleton<GameManager>.Instance.screen12State.EnterFrom = GameManager.Screen12State.EnterFromEnum.Top;	
					
					SendScreenFinishedEvent(false, 13, true);
				}
			}
			else if(lCurrentSequenceName == "p8_right_out")			
			{
				// p8_right_out is only started with Left or Bottom stored, from GoLeft or GoDown
				// at ReadyOnRight.
				if(mExitDirection == ExitDirection.Left)
				{
					Singleton<GameManager>.Instance.screen16State.EnterFrom = GameManager.Screen16State.EnterFromEnum.Right;
			
					SendScreenFinishedEvent(false, 17, true);
				}
				else if(mExitDirection == ExitDirection.Bottom)
				{					
					Singleton<GameManager>.Instance.screen12State.EnterFrom = GameManager.Screen12State.EnterFromEnum.Top;	
					
					SendScreenFinishedEvent(false, 13, true);
				}
			}			
		};
		
		StartCommon();
	}

	public override void OnStartScreen()
	{				
		HandleMarksOnUI();
		TurnOffAllMarks();
		
		mBackgroundImage.SetActive(true);
		
		// Bottom, Left and Right each pick a walk-in, and any other value sets no state; only the
		// left arrival calls PlayBackgroundMusicScreen.
		if(Singleton<GameManager>.Instance.screen15State.EnterFrom == GameManager.Screen15State.EnterFromEnum.Bottom)
		{
			SetState(SCREEN_STATE.WalkInBottom);
		}
		else if(Singleton<GameManager>.Instance.screen15State.EnterFrom == GameManager.Screen15State.EnterFromEnum.Left)
		{
			SetState(SCREEN_STATE.WalkInFromLeft);
		
			Singleton<AudioManager>.Instance.PlayBackgroundMusicScreen(9, 1, true);
		}
		else if(Singleton<GameManager>.Instance.screen15State.EnterFrom == GameManager.Screen15State.EnterFromEnum.Right)
		{
			SetState(SCREEN_STATE.WalkInFromRight);
		}
		
		SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN15__ENTER,0);
	}
	
	private void SetState(SCREEN_STATE newState)
	{
		// Same-state requests are ignored, so repeated presses of one arrow during a move sequence
		// do nothing.
		if(mState != newState)
		{
			Debug.Log("Screen state from: " + mState + " to: " + newState);
			
			SCREEN_STATE lNewSubStateAfterSet = SCREEN_STATE.None;
			
			switch(newState)
			{
				case SCREEN_STATE.WalkInBottom:
				
					ShowONGoingAnimation();
				
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("p8_in", true);
					
					Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_grab_after_jump, false, 0.5f, 1);
					
					break;
				case SCREEN_STATE.WalkInFromLeft:
				
					ShowONGoingAnimation();
				
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("p8_in_left", true);
					
					Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true, 0, 1);
					
					break;
				case SCREEN_STATE.WalkInFromRight:
				
					ShowONGoingAnimation();
				
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("p8_in_right", true);
					
					Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true, 0, 1);
					
					break;
				// All three spots share one waiting setup. Each walk-in started its sound on
				// PlaySound2, which is stopped here, and all three arrows are shown so any exit
				// can be picked from any spot.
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
					
					// Down from the bottom spot exits straight to screen12State Top. From a side
					// spot, Bottom is stored and the hero crawls out first, with the callback
					// finishing the same exit.
					if(mState == SCREEN_STATE.ReadyOnBottom)
					{
						Singleton<GameManager>.Instance.screen12State.EnterFrom = GameManager.Screen12State.EnterFromEnum.Top;				
					
						SendScreenFinishedEvent(false, 13, true);
					}
					else if(mState == SCREEN_STATE.ReadyOnLeft)
					{
						mExitDirection = ExitDirection.Bottom;
						
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("p8_left_out", true);
						
						Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true, 0, 1);
					}
					else if(mState == SCREEN_STATE.ReadyOnRight)
					{
						mExitDirection = ExitDirection.Bottom;

						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("p8_right_out", true);
						
						Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true, 0, 1);
					}				
				
					break;
				case SCREEN_STATE.GoLeft:
				
					ShowONGoingAnimation();
				
					// From the bottom spot p8_down_left plays and its end exits, and from the left
					// spot the exit is immediate. From the right spot, Left is stored and the hero
					// crawls across via p8_right_out.
					if(mState == SCREEN_STATE.ReadyOnBottom)
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("p8_down_left", true);
						
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_pipes_jump_and_hang);
						Singleton<AudioManager>.Instance.PlaySound3(AudioManager.Sound_pipes_crawl_loop, true, 3.2f, 1);
					}
					else if(mState == SCREEN_STATE.ReadyOnLeft)
					{
						Singleton<GameManager>.Instance.screen16State.EnterFrom = GameManager.Screen16State.EnterFromEnum.Right;
					
						SendScreenFinishedEvent(false, 17, true);
					}
					else if(mState == SCREEN_STATE.ReadyOnRight)
					{
						mExitDirection = ExitDirection.Left;
						
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("p8_right_out", true);
						
						Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true, 0, 1);
					}					
				
					break;
				case SCREEN_STATE.GoRight:
				
					ShowONGoingAnimation();
				
					// Mirror of GoLeft: p8_down_right from the bottom, p8_left_out with Right
					// stored from the left spot, and an immediate exit to screen14State Left from
					// the right spot.
					if(mState == SCREEN_STATE.ReadyOnBottom)
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;						
						mHeroGAFMovieClip.setSequence("p8_down_right", true);
						
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_pipes_jump_and_hang);
						Singleton<AudioManager>.Instance.PlaySound3(AudioManager.Sound_pipes_crawl_loop, true, 3.2f, 1);
					}
					else if(mState == SCREEN_STATE.ReadyOnLeft)
					{
						mExitDirection = ExitDirection.Right;
						
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("p8_left_out", true);	

						Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true, 0, 1);
					}
					else if(mState == SCREEN_STATE.ReadyOnRight)
					{
						Singleton<GameManager>.Instance.screen14State.EnterFrom = GameManager.Screen14State.EnterFromEnum.Left;
					
						SendScreenFinishedEvent(false, 15, true);
					}					
				
					break;
			}
			
			// Assigned after the switch because every Go case branches on the previous spot.
			mState = newState;

			CheckPicHintActivation();
			CheckBHintActivation();
			
			if(lNewSubStateAfterSet != SCREEN_STATE.None)
			{
				SetState(lNewSubStateAfterSet);
			}
		}
	}
	
	public override void OnUIPress(GameObject UIObject)
	{
		if(UIObject.Equals(mUIGoDownImage))
		{
			SetState(SCREEN_STATE.GoDown); 
		}
		else if(UIObject.Equals(mUIGoLeftImage))
		{
			SetState(SCREEN_STATE.GoLeft);
		}
		else if(UIObject.Equals(mUIGoRightImage))
		{
			SetState(SCREEN_STATE.GoRight);
		}	
	}
	
	public override int GetPicHintIndex(bool activated)
	{
		int lReturnHint = HintsManager.SCREENX__MAZE_MAP;
		
		// Ignores activated; holding S7_Wheel picks the maze-to-wheel hint, otherwise the maze
		// map.
		if(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S7_Wheel))
		{
			lReturnHint = HintsManager.SCREEN7__MAZE_TO_WHEEL;
		}
		else
		{				
			lReturnHint = HintsManager.SCREENX__MAZE_MAP;
		}
		
		return lReturnHint;		
	}
		
}
