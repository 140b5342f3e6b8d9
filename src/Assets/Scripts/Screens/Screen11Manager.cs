/*
 * Runs one screen as a state machine in which SetState starts clips, sounds and arrow buttons, and
 * the hero and red clips' on_stop_play handlers pick the next state from the name of the sequence
 * that just ended. On the first visit the hero's entry leads into the red character's reveal
 * before the arrows appear, and later visits go straight to ReadyOnScreen. Near the gate, a left
 * press asks for the wheel, inserts it, or opens a wheel mini-game whose presses must follow
 * mWheelSequence. Winning it opens the gate and exits, and a right press leads back out after
 * writing screen10State's entry side. Flags kept on the GameManager singleton (FirstTimeOnScreen,
 * WheelInGate, AlreadyPlayedOneGameAtLeast) carry progress between visits.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using GAFInternal.Core;
using GAF.Core;

public class Screen11Manager : ScreenBaseScript
{
	void Start()
	{
		mScreenIndex = 12;
		InitBaseScript();
		mAnimator = GetComponent<Animator>();
		mUIGoLeftImage = GameObject.Find("UI_AL11GoLeftImage");
		mUIGoRightImage = GameObject.Find("UI_AR11GoRightImage");
		mWheelImage = GameObject.Find("WheelImage").GetComponent<Image>();
		mWheelGameCanvas = GameObject.Find("WheelGameCanvas");
		// GameObject.Find only returns active objects, so the canvas must be looked up while still
		// active and hidden only afterwards; StartWheelGame shows it again.
		mWheelGameCanvas.SetActive(false);
		mHeroGAFMovieClip = GameObject.Find("hero11b_baked").GetComponent<GAFBakedMovieClip>();
		mRedGAFMovieClip = GameObject.Find("red11c_baked").GetComponent<GAFBakedMovieClip>();
		mGateGAFMovieClip = GameObject.Find("gate11b_baked").GetComponent<GAFBakedMovieClip>();
		mBubbleGAFMovieClip = GameObject.Find("bubble11_baked").GetComponent<GAFBakedMovieClip>();
		
		// Every hero sequence end is routed here by its name; a name not listed below causes no
		// transition.
		mHeroGAFMovieClip.on_stop_play += (IGAFMovieClip movieClip) =>
		{
			string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
			if (sequenceName == "p4_in")
			{
				// The flag is cleared here, not when WalkIn starts, because the WalkIn case reads
				// it to decide whether the red clip plays its entry too.
				if (Singleton<GameManager>.Instance.screen11State.FirstTimeOnScreen)
				{
					Singleton<GameManager>.Instance.screen11State.FirstTimeOnScreen = false;
					SetState(SCREEN_STATE.ShowRed);
				}
				else
				{
					SetState(SCREEN_STATE.ReadyOnScreen);
				}
			}
			else if (sequenceName == "turn_back")
			{
				// Ends the same way as GoRight from ReadyOnScreen: set screen10State's entry side
				// first, then finish.
				Singleton<GameManager>.Instance.screen10State.EnterFrom = GameManager.Screen10State.EnterFromEnum.Left;
				SendScreenFinishedEvent(false, 11, true);
			}
			else if (sequenceName == "walk_1_to_2")
			{
				// Both the crawl to the gate and the 'need wheel' clip end back in ReadyNearGate,
				// which shows the arrows again.
				SetState(SCREEN_STATE.ReadyNearGate);
			}
			else if (sequenceName == "need_weel")
			{
				SetState(SCREEN_STATE.ReadyNearGate);
			}
			else if (sequenceName == "weel_in")
			{
				// The wheel item is consumed only once the insert clip has ended (WheelInGate was
				// already set when it began), and the gate is switched to the same idle look
				// OnStartScreen restores on later visits.
				Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S7_Wheel);
				mGateGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
				mGateGAFMovieClip.setSequence("weel_idle", false);
				SetState(SCREEN_STATE.ReadyNearGate);
			}
			else if (sequenceName == "gate_open")
			{
				SetState(SCREEN_STATE.ExitLeft);
			}
			else if (sequenceName == "walk_2_to_out")
			{
				Singleton<AudioManager>.Instance.StopSound2();
				// Time spent is measured from GameManager.screenTimeCounter and truncated by the
				// cast, e.g. 42.9 seconds is sent as 42.
				float spentSeconds = Time.time - Singleton<GameManager>.Instance.screenTimeCounter;
				Singleton<AnalyticsUtils>.Instance.SendScreenTiming(gameObject.name, (long)spentSeconds);
				
				// When the rating dialog is shown, finishing waits for its close event, which
				// OnRateUsClosed handles.
				if(RateUsCanvasScript.ShowRateUsDialogIfNeeded())
				{
					Singleton<EventManagerScript>.Instance.StartListening("event__wfruclose", OnRateUsClosed);
				}
				else
				{
					SendScreenFinishedEvent(true, 28);
				}
			}
		};
		
		// Only the end of red_out matters; it makes the arrows appear after the first-visit
		// reveal.
		mRedGAFMovieClip.on_stop_play += (IGAFMovieClip movieClip) =>
		{
			string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
			if (sequenceName == "red_out")
			{
				SetState(SCREEN_STATE.ReadyOnScreen);
			}
		};
		
		StartCommon();
	}
	
	/// <summary>
	/// The listener is removed before finishing so a later close event cannot finish the screen a
	/// second time.
	/// </summary>
	void OnRateUsClosed(System.Object obj)
	{
		Singleton<EventManagerScript>.Instance.StopListening("event__wfruclose", OnRateUsClosed);
		SendScreenFinishedEvent(true, 28);
	}
	
	/// <summary>
	/// While a spin is active the wheel image turns at 50 degrees per second until the timer set by
	/// WheelSpinHelper runs out; e.g. a 2-second spin turns it about 100 degrees. If that spin
	/// completed the sequence, the game closes only when the spin stops, so the last turn is seen.
	/// base.Update runs every frame either way.
	/// </summary>
	protected override void Update()
	{
		if (mWheelIsSpinning)
		{
			mWheelSpinTime -= Time.deltaTime;
			if (mWheelSpinDirectionRight)
			{
				mWheelImage.transform.Rotate(Vector3.forward * Time.deltaTime * 50.0f);
			}
			else
			{
				mWheelImage.transform.Rotate(Vector3.back * Time.deltaTime * 50.0f);
			}
			if (mWheelSpinTime <= 0.0f)
			{
				mWheelIsSpinning = false;
				Debug.Log("Stop spin");
				if (mWheelGameWon)
				{
					Debug.Log("Wheel game won");
					OnCloseWheelGame();
				}
			}
		}
		base.Update();
	}
	
	public override void OnStartScreen()
	{
		HandleMarksOnUI();
		TurnOffAllMarks();
		mBackgroundImage.SetActive(true);
		
		// Restores the gate with the wheel already in it when it was inserted on an earlier visit.
		if (Singleton<GameManager>.Instance.screen11State.WheelInGate)
		{
			mGateGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
			mGateGAFMovieClip.setSequence("weel_idle", false);
		}
		
		SetState(SCREEN_STATE.WalkIn);
		
		SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN11__ENTER, 0);
	}
	
	/// <summary>
	/// Requests for the current state are ignored, so repeated presses do nothing. mState is
	/// assigned only after the switch, so the GoLeft and GoRight cases can branch on where the hero
	/// stood before the press.
	/// </summary>
	private void SetState(SCREEN_STATE newState)
	{
		if (mState != newState)
		{
			Debug.Log("Screen state from: " + mState + " to: " + newState);
			SCREEN_STATE doAfter = SCREEN_STATE.None;
		
			switch (newState)
			{
				case SCREEN_STATE.WalkIn:
					ShowONGoingAnimation();
					Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true);
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
					mHeroGAFMovieClip.setSequence("p4_in", true);
					
					// The red clip's entry plays only on the first visit; later visits leave it as
					// it is.
					if (Singleton<GameManager>.Instance.screen11State.FirstTimeOnScreen)
					{
						mRedGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
						mRedGAFMovieClip.setSequence("p4_in", true);
					}
					break;
				
				case SCREEN_STATE.ShowRed:
					Singleton<AudioManager>.Instance.StopSound2();
					ShowONGoingAnimation();
					mRedGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
					mRedGAFMovieClip.setSequence("red_out", true);
					Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_pipes_red);
					break;
				
				// The red clip keeps looping peek_loop from here onward, while the arrows are
				// enabled.
				case SCREEN_STATE.ReadyOnScreen:
					Singleton<AudioManager>.Instance.StopSound2();
					mRedGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
					mRedGAFMovieClip.setSequence("peek_loop", true);
					mUIGoLeftImage.SetActive(true);
					mUIGoRightImage.SetActive(true);
					HideOnGoingAnimation();
					break; 
				
				case SCREEN_STATE.GoLeft:
					ShowONGoingAnimation();
					// From ReadyOnScreen a left press crawls to the gate, whose end gives
					// ReadyNearGate; near the gate it picks one of three outcomes below.
					if (mState == SCREEN_STATE.ReadyOnScreen)
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
						mHeroGAFMovieClip.setSequence("walk_1_to_2", true);
						Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true);
					}
					else if (mState == SCREEN_STATE.ReadyNearGate)
					{
						// No wheel held and none inserted: hero and bubble play need_weel, whose
						// end returns to ReadyNearGate.
						if (!Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S7_Wheel) && !Singleton<GameManager>.Instance.screen11State.WheelInGate)
						{
							mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
							mHeroGAFMovieClip.setSequence("need_weel", true);
							mBubbleGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
							mBubbleGAFMovieClip.setSequence("need_weel", true);
							
							Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_pipes_need_wheel);
						}
						else if (!Singleton<GameManager>.Instance.screen11State.WheelInGate)
						{
							// WheelInGate is set before the insert clip runs, so a later left
							// press opens the mini-game instead of inserting again.
							Singleton<GameManager>.Instance.screen11State.WheelInGate = true;
							mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
							mHeroGAFMovieClip.setSequence("weel_in", true);
							SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN11__PUT_WHEEL_IN, 0);
							Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_pipes_wheel_in);
						}
						else
						{
							// Wheel already in the gate: the mini-game opens and the state stays
							// GoLeft until OnWheelGameHideAnimationCompleted picks OpenGate or
							// ReadyNearGate.
							HideOnGoingAnimation();
							StartWheelGame();
							SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN11__START_WHEEL_GAME, 0);
							Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_pipes_wheel_popup);
						}
					}
					break;
					
				case SCREEN_STATE.GoRight:
					ShowONGoingAnimation();
					Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true);
					
					// At the screen's start the exit happens at once; at the gate the hero first
					// plays turn_back, whose end exits the same way.
					if (mState == SCREEN_STATE.ReadyOnScreen)
					{
						Singleton<GameManager>.Instance.screen10State.EnterFrom = GameManager.Screen10State.EnterFromEnum.Left;
						SendScreenFinishedEvent(false, 11, true);
					}
					else if (mState == SCREEN_STATE.ReadyNearGate)
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
						mHeroGAFMovieClip.setSequence("turn_back", true);
					}
					break;
					
				case SCREEN_STATE.ReadyNearGate: 
					Singleton<AudioManager>.Instance.StopSound2();
					mUIGoLeftImage.SetActive(true);
					mUIGoRightImage.SetActive(true);
					HideOnGoingAnimation();
					break;
				
				case SCREEN_STATE.OpenGate:
					ShowONGoingAnimation();
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
					mHeroGAFMovieClip.setSequence("gate_open", true);
					mGateGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
					mGateGAFMovieClip.setSequence("gate_open", true);
					Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_pipes_open_gate);
					break;
					
				case SCREEN_STATE.ExitLeft:
					Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_pipes_crawl_loop, true);
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
					mHeroGAFMovieClip.setSequence("walk_2_to_out", true);
					
					Singleton<SocialServicesHelper>.Instance.MarkAchievment("YOUR_ACHIEVEMENT_ID", 100d);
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
	}
	
	/// <summary>
	/// Progress is reset each time the game opens, so an earlier unfinished attempt restarts at
	/// step 0. The flag set here enables the pic hint in GetPicHintIndex.
	/// </summary>
	private void StartWheelGame()
	{
		Singleton<GameManager>.Instance.screen11State.AlreadyPlayedOneGameAtLeast = true;
		mWheelSequenceIndex = 0;
		mWheelIsSpinning = false;
		mWheelGameWon = false;
		mWheelGameCanvas.SetActive(true);
		mAnimator.Play("Screen11ShowWheelGame");
		Singleton<ScreensManager>.Instance.ShowHintButtons(false, false);
	}
	
	/// <summary>
	/// Only starts the hide animation and restores the hint buttons; the state change waits for
	/// OnWheelGameHideAnimationCompleted.
	/// </summary>
	public void OnCloseWheelGame()
	{
		mWheelIsSpinning = false;
		mAnimator.Play("Screen11HideWheelGame");
		Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_pipes_wheel_popout);
		Singleton<ScreensManager>.Instance.ShowHintButtons(true, true);
	}
	
	/// <summary>
	/// Because the state is still GoLeft here, both OpenGate and ReadyNearGate are real transitions
	/// that SetState will not ignore.
	/// </summary>
	public void OnWheelGameHideAnimationCompleted()
	{
		mWheelGameCanvas.SetActive(false);
		if (mWheelGameWon)
		{
			SetState(SCREEN_STATE.OpenGate);
		}
		else
		{
			SetState(SCREEN_STATE.ReadyNearGate);
		}
	}
	
	/// <summary>
	/// Presses are ignored during a spin and after a win, so each accepted press counts as exactly
	/// one step; this button passes 1.
	/// </summary>
	public void OnGameLeftButtonClick()
	{
		if (!mWheelIsSpinning && !mWheelGameWon)
		{
			Debug.Log("Start right spin");
			mWheelSpinDirectionRight = false;
			WheelSpinHelper(1);
		}
	}
	
	public void OnGameRightButtonClick()
	{
		if (!mWheelIsSpinning && !mWheelGameWon)
		{
			Debug.Log("Start left spin");
			mWheelSpinDirectionRight = true;
			WheelSpinHelper(0);
		}
	}
	
	/// <summary>
	/// The press is compared with the expected step: a match advances, a mismatch resets to 0
	/// without re-checking the press against step 0. With the sequence 1,0,0,1,..., left, right,
	/// right reaches index 3; a right press there resets to 0. Reaching index 9 wins, and the won
	/// flag then blocks further presses, so the index is never read at Length.
	/// </summary>
	private void WheelSpinHelper(int leftOrRight)
	{
		mWheelSpinTime = AppConfigurationScript.SCREEN11_WHEEL_SPIN_TIME;
		mWheelIsSpinning = true;
		Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_pipes_wheel_turn);
		if (mWheelSequence[mWheelSequenceIndex] == leftOrRight)
		{
			mWheelSequenceIndex++;
			Debug.Log("Game sequence # " + mWheelSequenceIndex);
			if (mWheelSequenceIndex == mWheelSequence.Length)
			{
				//win
				mWheelGameWon = true;
				SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN11__WON_WHEEL_GAME, 0);
			}
		}
		else
		{
			Debug.Log("Not in sequence...");
			//fail
			mWheelSequenceIndex = 0;
		}
	}
	
	/// <summary>
	/// None is the default value, so mState starts as None and the first SetState(WalkIn) always
	/// runs.
	/// </summary>
	private enum SCREEN_STATE
	{
		None,
		WalkIn,
		ShowRed,
		ReadyOnScreen,
		GoLeft,
		GoRight,
		ReadyNearGate,
		OpenGate,
		ExitLeft
	};
	
	private SCREEN_STATE mState;

	private GAFBakedMovieClip mHeroGAFMovieClip;
	private GAFBakedMovieClip mRedGAFMovieClip;
	private GAFBakedMovieClip mGateGAFMovieClip;
	private GAFBakedMovieClip mBubbleGAFMovieClip;

	private GameObject mUIGoLeftImage;
	private GameObject mUIGoRightImage;
	
	// Wheel Game Variables
	private Image mWheelImage;
	private GameObject mWheelGameCanvas;
	private Animator mAnimator;

	private bool mWheelIsSpinning = false;
	private bool mWheelSpinDirectionRight = false;
	private float mWheelSpinTime = 0.0f;

	/// <summary>
	/// Each entry is the value the matching button passes: 1 for the left button, 0 for the right;
	/// all nine must be entered in order.
	/// </summary>
	private int[] mWheelSequence = { 1, 0, 0, 1, 1, 0, 1, 1, 0 };
	private int mWheelSequenceIndex = 0;
	private bool mWheelGameWon = false;
	
	/// <summary>
	/// Returns 0 until a wheel game has been opened at least once, then the remember-arrows hint.
	/// </summary>
	public override int GetPicHintIndex(bool activated)
	{
		int id = 0;
		if (Singleton<GameManager>.Instance.screen11State.AlreadyPlayedOneGameAtLeast)
		{
			id = HintsManager.SCREEN11__REMEMBER_ARROWS;
		}
		return id;
	}
}
