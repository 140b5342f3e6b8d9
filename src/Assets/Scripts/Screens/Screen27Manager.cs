/*
 * Runs one game screen as a state machine over four baked GAF clips: hero, light, door and owl.
 * Start looks up the scene objects and hooks the hero clip's stop event, so each finished hero
 * sequence moves mState on. OnStartScreen picks the first-visit entrance or the return entrance
 * from the left, and starts a coroutine that plays random idle animations. SetState plays each
 * state's animations, sounds and UI buttons, and can chain one follow-up state. OnUIPress turns
 * button taps into transitions, and GetPicHintIndex picks a hint index from the shared GameManager
 * and ItemsManager progress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using GAF.Core;
using System;

public class Screen27Manager : ScreenBaseScript
{
	//**********************************************************
	private enum SCREEN_STATE
	{
		None,
		Enter,
		WaitRight,
		GoToIdleB,
		WaitIdleB,
		TryGetCoin,
		ExitLeft,
		EnterFromLeft,
		WaitIdleC,
		WaitIdleD,
		TakeCoin,
		WaitIdleE,
	}
	/// <summary>
	/// Starts at the enum default None, so the first SetState call, to Enter or EnterFromLeft,
	/// always passes the inequality guard in SetState.
	/// </summary>
	SCREEN_STATE mState;
	
	//
	private GAF.Core.GAFBakedMovieClip mHeroGAFMovieClip = null;
	/// <summary>
	/// The light clip is used only on the first visit; on later visits OnStartScreen destroys this
	/// component.
	/// </summary>
	private GAF.Core.GAFBakedMovieClip mLightGAFMovieClip = null;
	private GAF.Core.GAFBakedMovieClip mDoorGAFMovieClip = null;
	private GAF.Core.GAFBakedMovieClip mOwlGAFMovieClip = null;

	private GameObject mUIOwlImage;
	private GameObject mUIGoLeftImage;
	private GameObject mUICoinImage;
	//
	private Coroutine mIdleGraphicCoroutine;
	/// <summary>
	/// Swing and coin scene images, shown only when the owl is on the ground; the coin shows only
	/// while S27_Coin is not yet held.
	/// </summary>
	private GameObject mSwingImage;
	private GameObject mCoinImage;
	/// <summary>
	/// Set when the owl is tapped in WaitRight; the later WaitIdleB transition clears it and chains
	/// straight into TryGetCoin.
	/// </summary>
	private bool mStateWaitingForOwlAction;
	/// <summary>
	/// Set when go-left is tapped in WaitRight; when the walk to idleB ends, the stop handler
	/// clears it and exits instead of waiting.
	/// </summary>
	private bool mContinueWalkToExit;
	//***********************************

	private void Start()
	{
		mScreenIndex = 28;
		InitBaseScript();

		// GameObject.Find only returns active objects, so every lookup here runs before the swing
		// and coin images are deactivated below; the fields keep the references for later
		// SetActive(true).
		mHeroGAFMovieClip = GameObject.Find("hero27_baked").GetComponent<GAF.Core.GAFBakedMovieClip>();
		mLightGAFMovieClip = GameObject.Find("red27_baked").GetComponent<GAF.Core.GAFBakedMovieClip>();
		mDoorGAFMovieClip = GameObject.Find("door27_baked").GetComponent<GAF.Core.GAFBakedMovieClip>();
		mOwlGAFMovieClip = GameObject.Find("owl27a_baked").GetComponent<GAF.Core.GAFBakedMovieClip>();

		mUIOwlImage = GameObject.Find("UI27OwlImage");
		mUICoinImage = GameObject.Find("UI27CoinImage");
		mUIGoLeftImage = GameObject.Find("UI_AL27GoLeftImage");
		mSwingImage = GameObject.Find("SwingImage");
		mCoinImage = GameObject.Find("CoinImage");
		
		//hack to not show anything that is animated, in order to fix 1st animation frame bug...
		mSwingImage.SetActive(false);
		mCoinImage.SetActive(false);
		
		// With wrap mode Once the hero clip stops at the end of its sequence, and the name of that
		// sequence decides the next state. Names not listed here, such as the idleA and idleB
		// fidgets from IdleGraphic, leave the state unchanged.
		mHeroGAFMovieClip.on_stop_play += (GAFInternal.Core.IGAFMovieClip movieClip) => {
			string curSequence = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
			//
			if(curSequence == "enter")
			{
				SetState(SCREEN_STATE.WaitRight);
			}
			else if(curSequence == "idleA_idleB")
			{
				//
				if(mContinueWalkToExit)
				{
					//
					mContinueWalkToExit = false;

					//
					SetState(SCREEN_STATE.ExitLeft);
				}
				else
				{
					SetState(SCREEN_STATE.WaitIdleB);
				}
			}
			//
			else if(curSequence == "coin1")
			{
				SetState(SCREEN_STATE.WaitIdleB);
			}
			else if(curSequence == "coin2")
			{
				// After coin2 the owl stays turned, so it loops idleC until the screen changes it.
				mOwlGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mOwlGAFMovieClip.setSequence("idleC", true);
				
				//
				SetState(SCREEN_STATE.WaitIdleC);
			}
			//
			else if(curSequence == "idleB_out" || curSequence == "idleD_out" || curSequence == "idleE_out")
			{
				// Each of the three walk-out sequences ends the screen the same way: it records
				// that the next screen is entered from the right, then reports this screen as
				// finished.
				Singleton<GameManager>.Instance.screen28State.EnterFrom = GameManager.Screen28State.EnterFromEnum.Right;
				SendScreenFinishedEvent(false, 29, true);
			}
			else if(curSequence == "out_idle")
			{
				// After the return walk-in, the screen waits in WaitIdleC, where both the owl and
				// go-left buttons are live.
				SetState(SCREEN_STATE.WaitIdleC);
			}
			else if(curSequence == "out_idleD")
			{
				// With the owl on the ground, the return walk-in ends in WaitIdleD, where the coin
				// button can appear.
				SetState(SCREEN_STATE.WaitIdleD);
			}
			//
			else if(curSequence == "take_coin")
			{
				//give coin
				Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S27_Coin);
			
				//
				SetState(SCREEN_STATE.WaitIdleE);
			}
		};

		// Reset before StartCommon so that a tap can't be left pending from an earlier run.
		mStateWaitingForOwlAction = false;
		StartCommon();
	}

	//**************************************
	public override void OnStartScreen()
	{
		//
		Singleton<AnalyticsUtils>.Instance.SendScreenEvent(gameObject.name);

		//
		HandleMarksOnUI();
		//
		TurnOffAllMarks();
		// Turned on before any state starts its animations.
		mBackgroundImage.SetActive(true);
		
		//
		if(Singleton<GameManager>.Instance.screen27State.firstTimeOnScreen)
		{
			//
			Singleton<GameManager>.Instance.screenTimeCounter = Time.time;

			//
			Singleton<GameManager>.Instance.screen27State.firstTimeOnScreen = false;

			//
			SetState(SCREEN_STATE.Enter);
			
			//
			Singleton<AudioManager>.Instance.PlayBackgroundMusicScreen(-1, 0.5f, true);
			
			//report
			SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN27__ENTER, 0);
		}
		else
		{
			//hack - destroy the light's gaf comp to remove it's first wrong frame anim bug!!
			Destroy(mLightGAFMovieClip);
			
			//
			if(Singleton<GameManager>.Instance.screen27State.owlState == GameManager.Screen27State.OwlStateEnum.Turned)
			{
				//
				Singleton<GameManager>.Instance.screen27State.sawOwlTurned = true;
				
				//
				mOwlGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				// A returning visit with the owl turned resumes the looping idleC pose and enables
				// the selfie image.
				mOwlGAFMovieClip.setSequence("idleC", true);
				
				//
				Singleton<ScreensManager>.Instance.EnableSelfieImage(true, 5);
			}
			else if(Singleton<GameManager>.Instance.screen27State.owlState == GameManager.Screen27State.OwlStateEnum.OnGround)
			{
				//
				mOwlGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				// With the owl on the ground, idleD plays once here; IdleGraphic replays it on
				// each later cycle.
				mOwlGAFMovieClip.setSequence("idleD", true);
				
				//
				mSwingImage.SetActive(true);
				// The coin lies beside the swing only until S27_Coin is in the inventory.
				mCoinImage.SetActive(!Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S27_Coin));
			}

			//
			SetState(SCREEN_STATE.EnterFromLeft);
		}
		
		//
		mIdleGraphicCoroutine = StartCoroutine(IdleGraphic());
	}

	//
	public override void OnPrepareToCloseScreen()
	{
		//
		Singleton<AudioManager>.Instance.StopSound2();
		
		//
		StopCoroutine(mIdleGraphicCoroutine);

		//
		base.OnPrepareToCloseScreen();
	}
	//**************************************

	//**************************************
	IEnumerator IdleGraphic()
	{
		// Loops for as long as the screen is open; OnPrepareToCloseScreen stops it through the
		// handle kept in mIdleGraphicCoroutine.
		while(true)
		{
			//
			yield return new WaitForSeconds(UnityEngine.Random.Range(2,5));
			
			//
			if(mState == SCREEN_STATE.WaitRight ||
			   mState == SCREEN_STATE.GoToIdleB ||
			   mState == SCREEN_STATE.WaitIdleB ||
			   mState == SCREEN_STATE.WaitIdleC)
			{
				//
				if(Singleton<GameManager>.Instance.screen27State.owlState == GameManager.Screen27State.OwlStateEnum.Regular)
				{
					//
					mOwlGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					// The owl fidgets only in the waiting states and only while its state is
					// Regular. Random.Range with ints excludes the top value, so each wait is 2, 3
					// or 4 seconds.
					mOwlGAFMovieClip.setSequence("idleA", true);
					Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s27_owl_idleA);
				}
			}
			
			//
			yield return new WaitForSeconds(UnityEngine.Random.Range(2,5));
			
			//
			if(mState == SCREEN_STATE.WaitRight)
			{
				//
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				// Hero fidgets match the pose of the current wait state; in WaitIdleC, D and E the
				// hero doesn't fidget.
				mHeroGAFMovieClip.setSequence("idleA", true);
			}
			else if(mState == SCREEN_STATE.WaitIdleB)
			{
				//
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				mHeroGAFMovieClip.setSequence("idleB", true);
			}
			
			//
			if(Singleton<GameManager>.Instance.screen27State.owlState == GameManager.Screen27State.OwlStateEnum.OnGround)
			{
				//
				mOwlGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				// Runs in every state, not only wait states, whenever the owl is on the ground,
				// with its own sound.
				mOwlGAFMovieClip.setSequence("idleD", true);
				//
				Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s27_idleD);
			}
			//
		}
	}
	//**************************************
	
	//**************************************
	private void SetState(SCREEN_STATE newState)
	{
		// Asking for the current state does nothing, so repeated taps or events for the same state
		// can't restart its animations.
		if(mState != newState)
		{
			//
			Debug.Log("Screen state from: " + mState + " to: " + newState);

			//
			SCREEN_STATE followUpState = SCREEN_STATE.None;
			
			//
			switch(newState)
			{
				//
				case SCREEN_STATE.Enter:
					//
					mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					// The first entrance starts all four clips together; the hero clip's stop
					// event then moves to WaitRight.
					mHeroGAFMovieClip.setSequence("enter", true);

					//
					mLightGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					mLightGAFMovieClip.setSequence("enter", true);

					//
					mDoorGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					mDoorGAFMovieClip.setSequence("enter", true);

					//
					mOwlGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					mOwlGAFMovieClip.setSequence("enter", true);
					
					//
					Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s27_hero_enter);

					//
					ShowONGoingAnimation();

				break;

				//
				case SCREEN_STATE.WaitRight:
					//
					mUIOwlImage.SetActive(true);
					// WaitRight, WaitIdleB and WaitIdleC show the same two buttons, stop the
					// looping walk sound and hide the busy indicator.
					mUIGoLeftImage.SetActive(true);
					
					//
					Singleton<AudioManager>.Instance.StopSound2();

					//
					HideOnGoingAnimation();
				break;

				//
				case SCREEN_STATE.GoToIdleB:
					//
					mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					// The walk sequence has two endings: the stop handler goes to ExitLeft if
					// mContinueWalkToExit is set, or to WaitIdleB otherwise.
					mHeroGAFMovieClip.setSequence("idleA_idleB", true);
					
					//
					Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s27_hero_walk, true, 0, 1);

					//
					ShowONGoingAnimation();
				break;

				//
				case SCREEN_STATE.WaitIdleB:		
					//
					mUIOwlImage.SetActive(true);
					// Example: owl tapped in WaitRight sets the flag, then GoToIdleB, and the walk
					// ends in WaitIdleB. The flag is cleared here and TryGetCoin runs as the
					// follow-up, once mState is already WaitIdleB.
					mUIGoLeftImage.SetActive(true);
					
					//
					Singleton<AudioManager>.Instance.StopSound2();

					//from GoToIdleB state
					if(mStateWaitingForOwlAction)
					{
						//
						mStateWaitingForOwlAction = false;
						
						//
						followUpState = SCREEN_STATE.TryGetCoin;
					}
					//
					HideOnGoingAnimation();
				break;

				//
				case SCREEN_STATE.TryGetCoin:
					//
					if(Singleton<GameManager>.Instance.screen27State.owlState == GameManager.Screen27State.OwlStateEnum.Regular)
					{
						//
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						// With the owl Regular, the hero and owl both play coin1 and the hint
						// blinks start; coin1 ends back in WaitIdleB.
						mHeroGAFMovieClip.setSequence("coin1", true);

						//
						mOwlGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mOwlGAFMovieClip.setSequence("coin1", true);
						
						//
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s27_coin1);

						//
						SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN27__PRESS_OWL_REGULAR, 0);

						//
						ShowHintsBlinkIn(10);

					}
					else if(Singleton<GameManager>.Instance.screen27State.owlState == GameManager.Screen27State.OwlStateEnum.Turned)
					{
						//
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						// With the owl Turned, both play coin2; its end switches the owl to loop
						// idleC and waits in WaitIdleC.
						mHeroGAFMovieClip.setSequence("coin2", true);
						
						//
						mOwlGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mOwlGAFMovieClip.setSequence("coin2", true);
						
						//
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s27_coin2);

						//
						SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN27__PRESS_OWL_TURNED, 0);
					}

					//
					ShowONGoingAnimation();
				break;

				//
				case SCREEN_STATE.ExitLeft:
					//
					Singleton<ScreensManager>.Instance.EnableSelfieImage(false, -1);
					
					//
					if(mState == SCREEN_STATE.WaitIdleE)
					{
						//
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						// mState still holds the previous state here, because it is assigned only
						// after this switch, so the walk-out can match the pose the hero is
						// leaving.
						mHeroGAFMovieClip.setSequence("idleE_out", true);
					}
					else if(mState == SCREEN_STATE.WaitIdleD)
					{
						//
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("idleD_out", true);
					}
					else
					{
						//
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("idleB_out", true);
					}

					//
					Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s27_hero_walk, true, 0, 1);

					//
					ShowONGoingAnimation();
				break;

				//
				case SCREEN_STATE.EnterFromLeft:
					//
					if(Singleton<GameManager>.Instance.screen27State.owlState == GameManager.Screen27State.OwlStateEnum.OnGround)
					{
						//
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						// The return walk-in has a variant that ends in the idleD pose when the
						// owl is on the ground.
						mHeroGAFMovieClip.setSequence("out_idleD", true);
					}
					else
					{
						//
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("out_idle", true);

					}

					//
					Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s27_hero_walk, true, 0, 1);

					//
					ShowONGoingAnimation();
				break;

				//
				case SCREEN_STATE.WaitIdleC:
					//
					mUIOwlImage.SetActive(true);
					mUIGoLeftImage.SetActive(true);
					
					//
					Singleton<AudioManager>.Instance.StopSound2();

					// Here the owl and go-left buttons come back; the coin button belongs to
					// WaitIdleD.
					HideOnGoingAnimation();
				break;

				//
				case SCREEN_STATE.WaitIdleD:
					//
					mUICoinImage.SetActive(!Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S27_Coin));
					mUIGoLeftImage.SetActive(true);
					
					//
					Singleton<AudioManager>.Instance.StopSound2();
					
					HideOnGoingAnimation();
				break;

				//
				case SCREEN_STATE.TakeCoin:
					//
					mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					// MakeCoinVanish hides the coin part way through this sequence, and the item
					// itself is added when take_coin ends, in the stop handler.
					mHeroGAFMovieClip.setSequence("take_coin", true);
					
					//
					StartCoroutine(MakeCoinVanish());
					
					//
					ShowONGoingAnimation();

					//
					SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN27__TAKE_COIN, 0);

					//
					Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s27_take_coin);
				break;

				//
				case SCREEN_STATE.WaitIdleE:
					// Only go-left is offered after the coin is taken.
					mUIGoLeftImage.SetActive(true);
					
					//
					Singleton<AudioManager>.Instance.StopSound2();
					
					HideOnGoingAnimation();

					//
					Singleton<GameManager>.Instance.Check3CoinsRateUs();
				break;
			}
			
			//
			mState = newState;
			
			//
			CheckPicHintActivation();
			// The hint checks run for every state change, including each step of a chained change.
			CheckBHintActivation();

			//
			if(followUpState != SCREEN_STATE.None)
			{
				//
				SetState(followUpState);
			}
			//
		}
	}
	//**************************************

	//
	IEnumerator MakeCoinVanish()
	{
		//
		yield return new WaitForSeconds(1.92f);
		
		//
		mCoinImage.SetActive(false);
	}
	
	//**************************************
	public override void OnUIPress(GameObject UIObject)
	{
		//
		if(UIObject.Equals(mUIOwlImage))
		{
			//
			if(mState == SCREEN_STATE.WaitRight)
			{
				//
				mStateWaitingForOwlAction = true;
				
				//
				SetState(SCREEN_STATE.GoToIdleB);
			}
			//
			else if(mState == SCREEN_STATE.WaitIdleB || mState == SCREEN_STATE.WaitIdleC)
			{
				//
				SetState(SCREEN_STATE.TryGetCoin);
			}
		}
		//
		else if(UIObject.Equals(mUIGoLeftImage))
		{
			//
			if(mState == SCREEN_STATE.WaitIdleB ||
			   mState == SCREEN_STATE.WaitIdleC ||
			   mState == SCREEN_STATE.WaitIdleD ||
			   mState == SCREEN_STATE.WaitIdleE)
			{
				//
				SetState(SCREEN_STATE.ExitLeft);
			}
			else if(mState == SCREEN_STATE.WaitRight)
			{
				//
				mContinueWalkToExit = true;

				//
				SetState(SCREEN_STATE.GoToIdleB);
			}
		}
		//
		else if(UIObject.Equals(mUICoinImage))
		{
			// Goes to TakeCoin from any current state except TakeCoin itself.
			SetState(SCREEN_STATE.TakeCoin);
		}
	}
	//**************************************
	public override int GetPicHintIndex(bool activated)
	{
		// Returns 0 when the screen-28 state is on its first visit or when no condition below
		// matches. Otherwise the first matching condition in this order wins, so earlier puzzle
		// steps take priority over later ones.
		int hintIndex = 0;
		
		//
		if(Singleton<GameManager>.Instance.screen28State.FirstTimeOnScreen)
		{
		}
		else
		{
			//if first picking string wasn't done yet...
			if(!Singleton<GameManager>.Instance.screen28State.stringInPlace)
			{
				//
				hintIndex = HintsManager.SCREEN_28_ATTACH_STRING;
			}
			//
			//if owl is on string, guide to push owl to swing
			else if(Singleton<GameManager>.Instance.screen28State.stringInPlace &&
					Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S29_Owl) &&
					!Singleton<GameManager>.Instance.screen28State.owlOnSwing)
			{
				//
				hintIndex = HintsManager.SCREEN_28_OWL_ON_SWING;
			}
			//
			//if first press on owl was not done yet...
			else if(Singleton<GameManager>.Instance.screen28State.owlOnSwing && Singleton<GameManager>.Instance.screen27State.owlState == GameManager.Screen27State.OwlStateEnum.Regular)
			{
				//
				hintIndex = HintsManager.SCREEN_28_OWL_ON_GROUND1;
			}
			//
			//guide to double press on screen 27
			else if(Singleton<GameManager>.Instance.screen27State.owlState == GameManager.Screen27State.OwlStateEnum.Turned)
			{
				// Reached whenever the owl is Turned and no earlier case applies, as the Regular
				// case above needs the owl on the swing.
				hintIndex = HintsManager.SCREEN_28_OWL_ON_GROUND2;
			}
			//
			//if first time on 30, no remote and after remote was taken, guide to click on remote screen
			else if(!Singleton<GameManager>.Instance.screen30State.FirstTimeOnScreen &&
				!Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S30_Remote)  && !Singleton<GameManager>.Instance.screen30State.remoteOnFloor)
			{
				//
				hintIndex = HintsManager.SCREEN_30_CATCH_MAN;
			}
			//
			//if has remote but no change on tv
			else if(!Singleton<GameManager>.Instance.screen30State.FirstTimeOnScreen &&
					Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S30_Remote) &&
					!Singleton<GameManager>.Instance.screen28State.tvWasOn)
			{
				//
				hintIndex = HintsManager.SCREEN_28_WATCH_TV;
			}
			//
			//if has remote after tv was open and already went to 31
			else if(!Singleton<GameManager>.Instance.screen30State.FirstTimeOnScreen &&
					Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S30_Remote) &&
					Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S28_Spoon) &&
					!Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S31_Coin2))
			{
				//
				hintIndex = HintsManager.SCREEN_31_REMEMBER_TV;
			}
		}
		
		//
		return hintIndex;
	}
	//**************************************
}
