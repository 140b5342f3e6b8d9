/*
 * Drives a maze screen where the hero arrives from the left or the top left, waits at that spot,
 * then leaves left or left-up. OnStartScreen reads screen13State.EnterFrom to pick an entry state,
 * and SetState starts the matching hero sequence and sound. The on_stop_play handler registered in
 * Start turns each finished sequence into a waiting state or a screen exit. Before every exit, the
 * neighbouring screen's EnterFrom is written, so that screen knows which walk-in to play.
 */
using UnityEngine;
using System;
using com.ootii.Messages;
using GAF.Core;
using GAFInternal.Core;

public class Screen13Manager : ScreenBaseScript
{
	private enum SCREEN_STATE
	{
		None,
		WalkInLeft,
		WalkInTopLeft,
		WaitLeft,
		WaitTopLeft,
		GoLeft,
		GoLeftUp,
	}
	
	private SCREEN_STATE mState;
	
	private GAFBakedMovieClip mHeroGAFMovieClip;
	
	private GameObject mUIGoLeftUpImage;
	private GameObject mUIGoLeftImage;
	
	public Screen13Manager()
	{
	}
	
	private void Start()
	{
		// Index 14 for the class named Screen13; the exits keep the same one-higher pairing,
		// passing 13 with screen12State and 15 with screen14State.
		mScreenIndex = 14;

		InitBaseScript();
		
		mUIGoLeftUpImage = GameObject.Find("UI_AU13GoLeftUpImage");

		mUIGoLeftImage = GameObject.Find("UI_AL13GoLeftImage");
		
		mHeroGAFMovieClip = GameObject.Find("hero13_baked").GetComponent<GAFBakedMovieClip>();
		// Each sequence starts with wrapMode Once, so it ends and this handler reads which one
		// finished: entry sequences lead to a waiting state, and crossing sequences finish the
		// exit. The names must match those given to setSequence in SetState exactly, or the screen
		// stays in its Go state.
		mHeroGAFMovieClip.on_stop_play += (movieClip) => 
		{
			string lCurrentSequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
			if(lCurrentSequenceName == "p6_in_p5")
			{
				SetState(SCREEN_STATE.WaitLeft);
			}
			else if(lCurrentSequenceName == "p6_in_p7")
			{
				SetState(SCREEN_STATE.WaitTopLeft);
			}
			else if(lCurrentSequenceName == "p6_idle2_to_p5")
			{
				Singleton<GameManager>.Instance.screen12State.EnterFrom = GameManager.Screen12State.EnterFromEnum.Right;

				SendScreenFinishedEvent(false, 13, true);
			}
			else if(lCurrentSequenceName == "p6_idle1_to_p7" || lCurrentSequenceName == "p6_idle2_to_p7")
			{
				Singleton<GameManager>.Instance.screen14State.EnterFrom = GameManager.Screen14State.EnterFromEnum.BottomLeft;

				SendScreenFinishedEvent(false, 15, true);
			}
		};	
		
		StartCommon();
	}

	public override void OnStartScreen()
	{
		HandleMarksOnUI();
		TurnOffAllMarks();
		
		mBackgroundImage.SetActive(true);
		
		// Only Left and TopLeft start a walk-in; any other EnterFrom value leaves the hero idle
		// with no arrows activated here.
		if(Singleton<GameManager>.Instance.screen13State.EnterFrom == GameManager.Screen13State.EnterFromEnum.Left)
		{
			SetState(SCREEN_STATE.WalkInLeft);
		}
		else if(Singleton<GameManager>.Instance.screen13State.EnterFrom == GameManager.Screen13State.EnterFromEnum.TopLeft)
		{
			SetState(SCREEN_STATE.WalkInTopLeft);
		}
		
		SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN13__ENTER,0);
	}
	
	private void SetState(SCREEN_STATE newState)
	{
		// Requests for the current state are ignored, so pressing the same arrow again while its
		// exit plays does nothing.
		if(mState != newState)
		{
			Debug.Log("Screen state from: " + mState + " to: " + newState);
			
			SCREEN_STATE lNewSubStateAfterSet = SCREEN_STATE.None;
			
			switch(newState)
			{
				case SCREEN_STATE.WalkInLeft:
				
					ShowONGoingAnimation();
				
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("p6_in_p5", true);
					
					Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true, 0, 1);
					
					break;
				case SCREEN_STATE.WalkInTopLeft:
				
					ShowONGoingAnimation();
				
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("p6_in_p7", true);
				
					Singleton<AudioManager>.Instance.PlaySound3(AudioManager.Sound_pipes_land, false, 0.7f, 1);
				
					break;
				case SCREEN_STATE.WaitLeft:
				
					// Stops the crawl sound the left walk-in started on PlaySound2; WaitTopLeft
					// skips this because its entry sound went through PlaySound3 without looping.
					Singleton<AudioManager>.Instance.StopSound2();
				
					mUIGoLeftImage.SetActive(true);
					mUIGoLeftUpImage.SetActive(true);
				
					HideOnGoingAnimation();
				
					break;
				case SCREEN_STATE.WaitTopLeft:
				
					mUIGoLeftImage.SetActive(true);
					mUIGoLeftUpImage.SetActive(true);
				
					HideOnGoingAnimation();

					break;
				case SCREEN_STATE.GoLeft:
				
					ShowONGoingAnimation();
				
					// After the left walk-in the hero already stands at the left exit, so it
					// leaves at once; from the top-left spot p6_idle2_to_p5 plays first and the
					// stop handler performs the same exit.
					if(mState == SCREEN_STATE.WaitLeft)
					{
						Singleton<GameManager>.Instance.screen12State.EnterFrom = GameManager.Screen12State.EnterFromEnum.Right;				
				
						SendScreenFinishedEvent(false, 13, true);
					}
					else if(mState == SCREEN_STATE.WaitTopLeft)
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("p6_idle2_to_p5", true);
						
						Singleton<AudioManager>.Instance.PlaySound3(AudioManager.Sound_pipes_slide, false, 0.8f, 1);
					}
					
					break;
				case SCREEN_STATE.GoLeftUp:
				
					ShowONGoingAnimation();
				
					if(mState == SCREEN_STATE.WaitTopLeft)
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("p6_idle2_to_p7", true);
						
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_pipes_jump);
					}
					else if(mState == SCREEN_STATE.WaitLeft)
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("p6_idle1_to_p7", true);
						
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_pipes_walk_and_jump);
					}
				
					break;
			}
			
			// Assigned after the switch because the Go cases read the previous value to choose
			// between leaving at once and playing a crossing.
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
		else if(UIObject.Equals(mUIGoLeftUpImage))
		{
			SetState(SCREEN_STATE.GoLeftUp); 
		}
	}
	
	public override int GetPicHintIndex(bool activated)
	{
		int lReturnHint = HintsManager.SCREENX__MAZE_MAP;
		
		// Ignores activated; holding S7_Wheel switches the picture hint from the maze map to the
		// maze-to-wheel hint.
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
