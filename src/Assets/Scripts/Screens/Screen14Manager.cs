/*
 * Runs a maze screen where the hero arrives from the left or bottom left, waits at that spot, then
 * leaves left or left-down. OnStartScreen picks the walk-in from screen14State.EnterFrom, and
 * SetState starts each state's hero sequence and sound. The on_stop_play handler from Start moves
 * to a waiting state or exits once a sequence ends. The left-down exit sets screen13State to
 * TopLeft and the left exit sets screen15State to Right, the entries those neighbours read on
 * arrival.
 */
using UnityEngine;
using System;
using com.ootii.Messages;
using GAF.Core;
using GAFInternal.Core;

public class Screen14Manager : ScreenBaseScript
{
	private enum SCREEN_STATE
	{
		None,
		WalkInLeft,
		WalkInLeftBottom,
		WaitLeft,
		WaitLeftBotttom,
		GoLeft,
		GoLeftDown,
	}
	
	private SCREEN_STATE mState;
	
	private GAFBakedMovieClip mHeroGAFMovieClip;
	
	private GameObject mUIGoLeftDownImage;
	private GameObject mUIGoLeftImage;
	
	public Screen14Manager()
	{
	}
	
	private void Start()
	{				
		// Index 15 for the class named Screen14; exits pass 16 with screen15State and 14 with
		// screen13State, the same one-higher pairing.
		mScreenIndex = 15;
				
		InitBaseScript();
		
		mUIGoLeftDownImage = GameObject.Find("UI_AD14GoLeftDownImage");

		mUIGoLeftImage = GameObject.Find("UI_AL14GoLeftImage");
		
		mHeroGAFMovieClip = GameObject.Find("hero14_baked").GetComponent<GAFBakedMovieClip>();
		// Entry sequences lead to their waiting state. p3_down_left and p3_left_out end in the
		// same exits SetState takes at once when the hero already stands on the chosen side. The
		// names must match those in SetState exactly.
		mHeroGAFMovieClip.on_stop_play += (movieClip) => 
		{
			string lCurrentSequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
			if(lCurrentSequenceName == "p3_in")
			{
				SetState(SCREEN_STATE.WaitLeftBotttom);
			}
			else if(lCurrentSequenceName == "p3_in_left")
			{
				SetState(SCREEN_STATE.WaitLeft);
			}
			else if(lCurrentSequenceName == "p3_down_left")
			{
				Singleton<GameManager>.Instance.screen15State.EnterFrom = GameManager.Screen15State.EnterFromEnum.Right;
				
				SendScreenFinishedEvent(false, 16, true);
			}
			else if(lCurrentSequenceName == "p3_left_out")
			{				
				Singleton<GameManager>.Instance.screen13State.EnterFrom = GameManager.Screen13State.EnterFromEnum.TopLeft;
				
				SendScreenFinishedEvent(false, 14, true);
			}
		};	
		
		StartCommon();
	}

	public override void OnStartScreen()
	{
		HandleMarksOnUI();
		TurnOffAllMarks();
		
		mBackgroundImage.SetActive(true);
		
		// Only Left and BottomLeft start a walk-in; other values leave the hero idle with no
		// arrows activated here.
		if(Singleton<GameManager>.Instance.screen14State.EnterFrom == GameManager.Screen14State.EnterFromEnum.Left)
		{
			SetState(SCREEN_STATE.WalkInLeft);
		}
		else if(Singleton<GameManager>.Instance.screen14State.EnterFrom == GameManager.Screen14State.EnterFromEnum.BottomLeft)
		{
			SetState(SCREEN_STATE.WalkInLeftBottom);
		}
		
		SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN14__ENTER,0);
	}
	
	private void SetState(SCREEN_STATE newState)
	{
		// Repeated requests are ignored, so a second press of an arrow while its exit plays has no
		// effect.
		if(mState != newState)
		{
			Debug.Log("Screen state from: " + mState + " to: " + newState);
			
			SCREEN_STATE lNewSubStateAfterSet = SCREEN_STATE.None;
			
			switch(newState)
			{
				case SCREEN_STATE.WalkInLeft:
				
					ShowONGoingAnimation();
					
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("p3_in_left", true);
					
					Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true, 0, 1);
					
					break;
				case SCREEN_STATE.WalkInLeftBottom:
				
					ShowONGoingAnimation();
				
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("p3_in", true);
					
					Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_grab_after_jump, false, 0.5f, 1);
					
					break;
				case SCREEN_STATE.WaitLeft:
				
					// Stops the crawl sound from the left walk-in; WaitLeftBotttom has no such
					// call, since the bottom-left entry sound was started with loop false.
					Singleton<AudioManager>.Instance.StopSound2();
				
					mUIGoLeftImage.SetActive(true);
					mUIGoLeftDownImage.SetActive(true);
				
					HideOnGoingAnimation();
				
					break;
				case SCREEN_STATE.WaitLeftBotttom:
				
					mUIGoLeftImage.SetActive(true);
					mUIGoLeftDownImage.SetActive(true);
				
					HideOnGoingAnimation();
					
					break;
				case SCREEN_STATE.GoLeft:
				
					ShowONGoingAnimation();
				
					// From the left spot the exit is immediate. From the bottom-left spot,
					// p3_down_left plays with a jump sound plus a second crawl sound on
					// PlaySound3, and the stop handler exits.
					if(mState == SCREEN_STATE.WaitLeft)
					{
						Singleton<GameManager>.Instance.screen15State.EnterFrom = GameManager.Screen15State.EnterFromEnum.Right;
					
						SendScreenFinishedEvent(false, 16, true);
					}
					else if(mState == SCREEN_STATE.WaitLeftBotttom)
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("p3_down_left", true);
						
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_pipes_jump_and_hang);
						Singleton<AudioManager>.Instance.PlaySound3(AudioManager.Sound_pipes_crawl_loop, true, 3.2f, 1);
					}
					
					break;
				case SCREEN_STATE.GoLeftDown:
				
					ShowONGoingAnimation();
				
					// Mirror of GoLeft: the bottom-left spot leaves left-down at once, and the
					// left spot crawls out through p3_left_out first.
					if(mState == SCREEN_STATE.WaitLeftBotttom)
					{
						Singleton<GameManager>.Instance.screen13State.EnterFrom = GameManager.Screen13State.EnterFromEnum.TopLeft;			
					
						SendScreenFinishedEvent(false, 14, true);
					}
					else if(mState == SCREEN_STATE.WaitLeft)
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("p3_left_out", true);
						
						Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true, 0, 1);
					}
				
					break;
			}
			
			// Set after the switch, which needs the old value to pick a branch.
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
		if(UIObject.Equals(mUIGoLeftImage))
		{
			SetState(SCREEN_STATE.GoLeft); 
		}
		else if(UIObject.Equals(mUIGoLeftDownImage))
		{
			SetState(SCREEN_STATE.GoLeftDown); 
		}
	}

	public override int GetPicHintIndex(bool activated)
	{
		int lReturnHint = HintsManager.SCREENX__MAZE_MAP;
		
		// Ignores activated; S7_Wheel in the inventory selects the maze-to-wheel hint instead of
		// the maze map.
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
