/*
 * Runs the third puzzle screen as a state machine over a room that spans two camera positions: a
 * left side with a piñata and a right side with a machine, a worker and a boss. Player taps on UI
 * markers reach OnUIPress, which calls SetState. SetState starts the matching GAF clips and sounds
 * and shows the next set of markers. When a clip finishes, its on_stop_play handler moves to the
 * following state. Moves between the two sides play the shared opening movie's "close" and "open"
 * sequences, and OnOpeningMovieStop picks the next state from mState. Inventory items (broom, toy,
 * hammer) held in ItemsManager decide which branch each action takes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GAF.Core;
using GAFInternal.Core;
using UnityEngine.Purchasing;
using Object = System.Object;


/// <summary>
/// Start must run before OnStartScreen, because OnStartScreen and SetState use the clips, markers
/// and flags that Start looks up and resets.
/// </summary>
public class Screen3Manager : ScreenBaseScript {

	/// <summary>
	/// Most states either play an animation and wait for a clip to stop, or are idle states that
	/// turn markers back on and wait for a tap.
	/// </summary>
	enum SCREEN_STATE // your custom enumeration
	{
		None,
		ShowRoom,
		WalkIn,
		WaitingToGoToPiniyataArea,
		WalkToPiniyata,
		StandingNearPiniyata,
		KickPiniyata,
		GoToRight,
		SwitchToRightScreen,
		OnRightShowScreen,
		OnStartRightScreen,
		HandleSwitch,
		OnHeroReadyOnRightScreen,
		TakeBroom,
		JumpIntoMachine,
		GoToMachineRight,
		OnMachineRight,
		TakeTool,
		ReturnToMachineLeft,
		TryToExit,
		InMacihne,
		OnLeftShowScreen,
		SwitchToLeftScreen,
		OnBackToLeftScreen,
		StandingNearPiniyataRight,
		HitPiniyata,
		PiniyataIsBroken,
		TakeToy,
		TookToy,
		OnBrokeGlass,
		OnBossCatchHero,
		BossWalkToButton,
		BossFanHair,
		OnTryAgain,
		ResetAfterTryAgain,
		ShowTryAgainSign
	};

	/// <summary>
	/// SetState assigns this only after its switch has run, so inside a case it still holds the
	/// previous state. GoToRight, GoToMachineRight and ReturnToMachineLeft rely on that to choose
	/// their animation.
	/// </summary>
	private SCREEN_STATE mState = SCREEN_STATE.None;
	private GAFBakedMovieClip mHeroGAFMovieClip;
	private GAFBakedMovieClip mPiniyataGAFMovieClip;
	private GAFBakedMovieClip mHeroBossGAFMovieClip;
	private GAFBakedMovieClip mManGAFMovieClip;
	private GAFBakedMovieClip mBossGAFMovieClip;
	private GAFBakedMovieClip mButtonGAFMovieClip;

	/// <summary>
	/// Set to true in OnHeroReadyOnRightScreen and to false in OnMachineRight. It chooses the
	/// JumpIntoMachine animation. The worker's looping sounds play only while it is false.
	/// </summary>
	private bool mBHeroOnLeftSideOfMachine;
	/// <summary>
	/// Set only in OnBrokeGlass. Once set, HandleSwitch presses the button instead of refusing, and
	/// OnMachineRight stops offering the tool marker.
	/// </summary>
	private bool mGlassIsBroken;
	/// <summary>
	/// Set when the button is pressed and cleared by ResetAfterTryAgain. TryToExit succeeds only
	/// while it is true, and it also chooses hideFromBoss and which markers InMacihne shows.
	/// </summary>
	private bool mBossIsOut;
	/// <summary>
	/// Set only by ResetAfterTryAgain and read only by GetPicHintIndex, so a caught player gets the
	/// hiding hint.
	/// </summary>
	private bool mCaughtByBossBefore;
	/// <summary>
	/// Cleared the first time the hero is ready on the right side. That starts the light loop once,
	/// and GetPicHintIndex returns 0 until it happens.
	/// </summary>
	private bool mFirstTimeOnRightScreen;
	/// <summary>
	/// Scene object, hidden once it is taken and whenever the view goes back to the left side.
	/// </summary>
	private GameObject mBroom;

	private GAFBakedMovieClip mLightMovieClip;

	/// <summary>
	/// Tap targets that OnUIPress compares by reference. Idle states in SetState turn subsets of
	/// them back on.
	/// </summary>
	private GameObject mUIPinyataPositionImage;
	private GameObject mUIGoRightPositionImage;
	private GameObject mUISwitchPositionImage;
	private GameObject mUIBroomPositionImage;
	private GameObject mUIMachinePositionImage;
	private GameObject mUIMachineRightPositionImage;
	private GameObject mUIToolPositionImage;
	private GameObject mUIExitPositionImage;
	private GameObject mUIGoLeftPositionImage;
	private GameObject mUITakeToyPositionImage;

	private GameObject mTryAgainText;

	/// <summary>
	/// GameObject.Find only returns active objects, so the light clip and the try-again text are
	/// looked up before they are deactivated. The markers must also be active when they are looked
	/// up further down.
	/// </summary>
	void Start () {

		mScreenIndex = 4;

		GeneralUtilsScript.ReplaceLocalizedText("TryAgainText", LangScript.getString("SCREEN3__TRY_AGAIN"));

		InitBaseScript ();
		
		mHeroGAFMovieClip = GameObject.Find("hero3_baked").GetComponent<GAFBakedMovieClip> ();
		mPiniyataGAFMovieClip = GameObject.Find("pinyata_baked").GetComponent<GAFBakedMovieClip> ();
		mHeroBossGAFMovieClip = GameObject.Find("hero_boss_baked").GetComponent<GAFBakedMovieClip> ();
		mManGAFMovieClip = GameObject.Find("man3_baked").GetComponent<GAFBakedMovieClip> ();
		mBossGAFMovieClip =  GameObject.Find("boss_baked").GetComponent<GAFBakedMovieClip>();
		mButtonGAFMovieClip = GameObject.Find("button_baked").GetComponent<GAFBakedMovieClip>();
		mTryAgainText = GameObject.Find("TryAgainText");

		mLightMovieClip =  GameObject.Find("light3a_baked").GetComponent<GAFBakedMovieClip>();
		mLightMovieClip.gameObject.SetActive(false);

		mTryAgainText.SetActive (false);

		mBroom = GameObject.Find ("Broom");

		// Maps each finished hero sequence on the left side to the next state. For example, a tap
		// on go-right while waiting plays walk1, then kick1, then StandingNearPiniyata, which
		// chains on to GoToRight. Every walkOut variant leads to the switch to the right side.
		mHeroGAFMovieClip.on_stop_play += delegate(IGAFMovieClip movieClip) {
			string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());

			if(sequenceName == "open"){
				SetState(SCREEN_STATE.WaitingToGoToPiniyataArea);
			}
			else if(sequenceName == "walk1"){
				SetState(SCREEN_STATE.KickPiniyata);
			}
			else if(sequenceName == "kick1"){
				SetState(SCREEN_STATE.StandingNearPiniyata);
			}
			else if(sequenceName == "walkOut1" || sequenceName == "walkOut2" || sequenceName == "walkOut3"){
				SetState(SCREEN_STATE.SwitchToRightScreen);
			}
			else if(sequenceName == "open2"){
				SetState(SCREEN_STATE.StandingNearPiniyataRight);
			}
			else if(sequenceName == "break"){
				SetState(SCREEN_STATE.PiniyataIsBroken);

				// Reported only when the break sequence finishes, which is the moment the piñata
				// has actually been broken.
				Singleton<SocialServicesHelper>.Instance.MarkAchievment("YOUR_ACHIEVEMENT_ID_FREE_2", 100d); 
			}
			else if(sequenceName == "takeToy"){
				SetState(SCREEN_STATE.TookToy);
			}
			else if(sequenceName == "kick2"){
				SetState(SCREEN_STATE.StandingNearPiniyataRight);
			}

		};

		// Handles the hero clip used on the right side. Most finished sequences return to one of
		// the idle states: OnHeroReadyOnRightScreen, OnMachineRight or InMacihne. Inventory
		// changes and the end of the screen happen here too.
		mHeroBossGAFMovieClip.on_stop_play += delegate(IGAFMovieClip movieClip) {
			string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
			
			if(sequenceName == "open"){
				SetState(SCREEN_STATE.OnHeroReadyOnRightScreen);
			}
			else if(sequenceName == "idleNo" || sequenceName == "breakWithToy"){
				SetState(SCREEN_STATE.OnHeroReadyOnRightScreen);
			}
			else if(sequenceName == "breakWithHammer"){
				SetState(SCREEN_STATE.OnBrokeGlass);
			}
			else if(sequenceName == "takeBroom"){
				Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S3_Broom);
				SetState(SCREEN_STATE.OnHeroReadyOnRightScreen);
			}
			else if(sequenceName == "hideToBoss" || sequenceName == "idleToBoss"){
				SetState(SCREEN_STATE.OnMachineRight);
			}
			else if(sequenceName == "switch"){
				// Swapping the toy for the hammer also restarts the worker at the second part of
				// its loop. Because the hero now holds the hammer, that part is takeToy.
				Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S3_Hammer);
				Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S3_Toy);
				SetState(SCREEN_STATE.OnMachineRight);
				StartBossAndMachineAnimation(true);
			}
			else if(sequenceName == "bossToIdle" || sequenceName == "hideToIdle"){
				SetState(SCREEN_STATE.OnHeroReadyOnRightScreen);
			}
			else if(sequenceName == "idleToHide" || sequenceName == "hideFromBoss"){
				SetState(SCREEN_STATE.InMacihne);
			}
			else if(sequenceName == "bossToHide"){
				SetState(SCREEN_STATE.InMacihne);
			}
			else if(sequenceName == "goBoss"){
				SetState(SCREEN_STATE.OnMachineRight);
			}
			else if(sequenceName == "bossShout"){
				SetState(SCREEN_STATE.OnTryAgain);
			}
			else if(sequenceName == "out"){

				// screenTimeCounter is set in OnStartScreen, so this is the number of seconds
				// since the screen started, cut to whole seconds by the cast to long.
				float timeInScreen = Time.time - Singleton<GameManager>.Instance.screenTimeCounter;
				Singleton<AnalyticsUtils>.Instance.SendScreenTiming(gameObject.name, (long) timeInScreen);

				SendScreenFinishedEvent(true);
			}
			else if(sequenceName == "no"){
				SetState(SCREEN_STATE.OnMachineRight);
			}
			else if(sequenceName == "pressOnButton"){
				// No state change happens here. The boss clip's pressOnButton handler decides what
				// comes next.
				HideOnGoingAnimation();
			}
		};

		// When the boss finishes pressing the button, the outcome depends on where the hero is.
		// Inside the machine, or still jumping in, the boss walks away and the exit opens.
		// Anywhere else the hero is caught.
		mBossGAFMovieClip.on_stop_play += delegate(IGAFMovieClip movieClip) {
			string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());

			if(sequenceName == "walkToButton"){
				SetState(SCREEN_STATE.BossFanHair);
			}
			else if(sequenceName == "pressOnButton"){
				if(mState == SCREEN_STATE.InMacihne || mState == SCREEN_STATE.JumpIntoMachine){
					SetState(SCREEN_STATE.BossWalkToButton);
				}
				else
				{
					SetState(SCREEN_STATE.OnBossCatchHero);
				}
			}
		};

		// The light plays idleBass once, because ShowLightBossDelayed sets the Once wrap mode.
		// Each stop schedules the next play a random 10 to 15 seconds later, which keeps it
		// looping for as long as the screen runs.
		mLightMovieClip.on_stop_play += delegate(IGAFMovieClip movieClip) {
			string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
			
			if(sequenceName == "idleBass"){
				float delayTime = UnityEngine.Random.Range(10.0f, 15.0f);
				StartCoroutine(ShowLightBossDelayed(delayTime));
			}
		};

		// The worker's sequences alternate in pairs, idle1 with idleHammer and idle2 with takeToy.
		// Each is started with the Once wrap mode, so every finish fires this handler again.
		// TakeTool reads currentSequence to see whether the worker is holding the hammer right
		// now.
		mManGAFMovieClip.on_stop_play += delegate(IGAFMovieClip movieClip) {
			string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
			
			if(sequenceName == "idle1"){
				mManGAFMovieClip.setSequence("idleHammer", true);

				if(!mBHeroOnLeftSideOfMachine){
					Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s3_man_hammer);
				}
			}
			else if(sequenceName == "idleHammer"){
				mManGAFMovieClip.setSequence("idle1", true);
			}
			else if(sequenceName == "idle2"){
				mManGAFMovieClip.setSequence("takeToy", true);

				if(!mBHeroOnLeftSideOfMachine){
					Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s3_man_toy);
				}
			}
			else if(sequenceName == "takeToy"){
				mManGAFMovieClip.setSequence("idle2", true);
			}
			else if(sequenceName == "takeHammer"){
				// After the takeHammer attempt, the worker's loop restarts at its second part.
				SetState(SCREEN_STATE.OnMachineRight);
				StartBossAndMachineAnimation(true);
			}
		};
		
		mUIPinyataPositionImage = GameObject.Find("UIPinyataPositionImage");
		mUIGoRightPositionImage = GameObject.Find("UI_ARGoRightPositionImage");
		mUISwitchPositionImage = GameObject.Find("UISwitchPositionImage");
		mUIBroomPositionImage = GameObject.Find("UIBroomPositionImage");
		mUIMachinePositionImage = GameObject.Find("UIMachinePositionImage");
		mUIMachineRightPositionImage = GameObject.Find("UIMachineRightPositionImage");
		mUIToolPositionImage = GameObject.Find("UIToolPositionImage");
		mUIExitPositionImage = GameObject.Find("UI_ARExitPositionImage");
		mUIGoLeftPositionImage = GameObject.Find("UI_ALGoLeftPositionImage");
		mUITakeToyPositionImage = GameObject.Find("UITakeToyPositionImage");

		// Resets all progress and pending flags so the screen begins its puzzle state from
		// scratch.
		mBHeroOnLeftSideOfMachine = true;
		mGlassIsBroken = false;
		mBossIsOut = false;
		mCaughtByBossBefore = false;
		mFirstTimeOnRightScreen = true;

		mStateTookBroom = false;
		mStateBreakPiniyata = false;
		mStateHammerSwitched = false;
		mStateBrokeGlass = false;
		mStatePushedButton = false;
		mStateHiddenInMachine = false;

		mStateGoingDirectlyToRightScreen = false;
		mStateWaitingToTakeBroom = false;
		mStateWaitingToHandleButton = false;

		StartCommon ();
	}
	
	/// <summary>
	/// Subscribed to the shared opening movie only while this screen is active. "close" hides the
	/// view so it can be moved or reset. "open" reveals it, and the next state depends on why the
	/// movie was played. An "open" in any other state is ignored.
	/// </summary>
	void OnOpeningMovieStop(IGAFMovieClip movieClip) {
		string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
		
		if(sequenceName == "close"){
			if(mState == SCREEN_STATE.SwitchToLeftScreen){
				SetState(SCREEN_STATE.OnLeftShowScreen);
			}
			else if(mState == SCREEN_STATE.OnTryAgain){
				SetState(SCREEN_STATE.ShowTryAgainSign);
			}
			else
			{
				SetState(SCREEN_STATE.OnRightShowScreen);
			}
		}
		else if(sequenceName == "open"){
			if(mState == SCREEN_STATE.OnLeftShowScreen){
				SetState(SCREEN_STATE.OnBackToLeftScreen);
			}
			else if(mState == SCREEN_STATE.OnRightShowScreen){
				SetState(SCREEN_STATE.OnStartRightScreen);
			}
			else if(mState == SCREEN_STATE.ResetAfterTryAgain){
				SetState(SCREEN_STATE.OnBrokeGlass);
			}
		}
	}

	/// <summary>
	/// Forces the Once wrap mode so the clip stops and fires its on_stop_play handler, which
	/// schedules the next run.
	/// </summary>
	IEnumerator ShowLightBossDelayed(float delayTime){
		yield return new WaitForSeconds(delayTime);
		
		mLightMovieClip.settings.wrapMode = GAFWrapMode.Once;
		mLightMovieClip.setSequence("idleBass", true);
	}

	/// <summary>
	/// The screen-start time recorded here is read back when the exit sequence "out" finishes.
	/// </summary>
	public override void OnStartScreen(){

		Singleton<AnalyticsUtils>.Instance.SendScreenEvent(gameObject.name);
		Singleton<GameManager>.Instance.screenTimeCounter = Time.time;
		
		HandleMarksOnUI ();
		TurnOffAllMarks ();

		mBackgroundImage.SetActive (true);

		SetState (SCREEN_STATE.ShowRoom);

		Singleton<AudioManager>.Instance.PlayBackgroundMusicScreen(-1);

		Singleton<ScreensManager>.Instance.mOpeningMovie.on_stop_play += this.OnOpeningMovieStop;

	}

	/// <summary>
	/// Unsubscribes so the shared opening movie no longer drives this screen's states after it
	/// closes.
	/// </summary>
	public override void OnPrepareToCloseScreen(){

		Singleton<ScreensManager>.Instance.mOpeningMovie.on_stop_play -= this.OnOpeningMovieStop;;

		base.OnPrepareToCloseScreen ();
	}

	/// <summary>
	/// Ignores a request for the current state. Each case starts clips, sounds and markers. After
	/// mState is updated and the hint checks run, an optional nextState is entered by a recursive
	/// call. That call sees the just-entered state as the previous one, so StandingNearPiniyata
	/// chaining to GoToRight picks walkOut1 unless the toy is held.
	/// </summary>
	void SetState(SCREEN_STATE newState) {
		if (mState != newState) {
			Debug.Log("Screen state from: " + mState + " to: " + newState);

			SCREEN_STATE nextState = SCREEN_STATE.None;

			switch(newState){

			// Both hero clips stay hidden while this object's Animation plays.
			// OnStartAnimationFinished then moves on to WalkIn. The broom is taken out of the
			// inventory at the start.
			case SCREEN_STATE.ShowRoom:
				mHeroBossGAFMovieClip.gameObject.SetActive(false);
				mHeroGAFMovieClip.gameObject.SetActive(false);
				
				//start walk in animation
				GetComponent<Animation>().Play();
				
				StartBossAndMachineAnimation();
				
				mPiniyataGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mPiniyataGAFMovieClip.setSequence("opening", true);
				mLightMovieClip.gameObject.SetActive(true);
				Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s3_pinyata_open);					

				ShowONGoingAnimation();

				Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S3_Broom);

				break;
				
			case SCREEN_STATE.WalkIn:
				mHeroGAFMovieClip.gameObject.SetActive(true);
				mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHeroGAFMovieClip.setSequence("open", true);

				Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s3_hero_open);

				break;
				
			case SCREEN_STATE.WaitingToGoToPiniyataArea:
				mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
				mHeroGAFMovieClip.setSequence("idle1", true);
				
				mUIPinyataPositionImage.SetActive(true);
				mUIGoRightPositionImage.SetActive(true);
				HideOnGoingAnimation();

				break;
				
			case SCREEN_STATE.WalkToPiniyata:
				mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHeroGAFMovieClip.setSequence("walk1", true);
				
				ShowONGoingAnimation();
				Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s3_hero_walk1);

				break;
				
			case SCREEN_STATE.StandingNearPiniyata:
				// Consumes the go-right request set in OnUIPress, so the hero walks straight out
				// after the kick instead of standing idle.
				if(mStateGoingDirectlyToRightScreen){
					mStateGoingDirectlyToRightScreen = false;
					nextState = SCREEN_STATE.GoToRight;
				}
				else
				{
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
					mHeroGAFMovieClip.setSequence("idle2", true);
					
					mUIPinyataPositionImage.SetActive(true);
					mUIGoRightPositionImage.SetActive(true);
					HideOnGoingAnimation();
				}
				break;
				
			case SCREEN_STATE.KickPiniyata:
				mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHeroGAFMovieClip.setSequence("kick1", true);
				
				mPiniyataGAFMovieClip.setSequence("kick1", true);

				Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s3_hero_kick);

				ShowONGoingAnimation();

				SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN3__KICK_PINIYATA, 0);

				break;
				
			// Picks the exit animation in priority order. Holding the toy gives walkOut3. Coming
			// from the right of the piñata gives walkOut2. Anything else gives walkOut1.
			case SCREEN_STATE.GoToRight:
				mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;

				if(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S3_Toy)){
					mHeroGAFMovieClip.setSequence("walkOut3", true);
					Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s3_hero_walkOut3);
				}
				else if(mState == SCREEN_STATE.StandingNearPiniyataRight){
					mHeroGAFMovieClip.setSequence("walkOut2", true);
					Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s3_hero_walkOut2);
				}
				else
				{
					mHeroGAFMovieClip.setSequence("walkOut1", true);
					Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s3_hero_walkOut1);
				}
				
				ShowONGoingAnimation();

				break;
				
			case SCREEN_STATE.SwitchToRightScreen:

				Singleton<ScreensManager>.Instance.mOpeningMovie.setSequence("close", true);

				break;

			case SCREEN_STATE.OnRightShowScreen:

				// Shifts the whole screen left by 13 units so the right half is in view.
				// OnLeftShowScreen moves it back to 0.
				gameObject.transform.localPosition = new Vector3(-13.00f, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z);

				ShowONGoingAnimation();

				// The broom is shown only while the hero holds none of broom, toy or hammer.
				mBroom.SetActive(!Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S3_Broom) 
				                 && !Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S3_Toy)
				                 && !Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S3_Hammer));

				Singleton<ScreensManager>.Instance.mOpeningMovie.setSequence("open", true);
				
				break;

			case SCREEN_STATE.OnStartRightScreen:
				mHeroBossGAFMovieClip.gameObject.SetActive(true);
				mHeroGAFMovieClip.gameObject.SetActive(false);
				
				ShowONGoingAnimation();
				
				mHeroBossGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHeroBossGAFMovieClip.setSequence("open", true);

				Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s3_hero_boss_open);

				break;

			// Entered after the opening animation and after every return from the machine. The
			// first visit places the light and starts its loop with no delay. Pending requests set
			// in OnUIPress are carried out here. For example, a broom tap at the machine's right
			// side plays bossToIdle, arrives here, and then goes on to TakeBroom.
			case SCREEN_STATE.OnHeroReadyOnRightScreen:
				Singleton<AudioManager>.Instance.StopSound2();

				if(mFirstTimeOnRightScreen){
					mLightMovieClip.transform.localPosition = new Vector3(19.29f, mLightMovieClip.transform.localPosition.y, mLightMovieClip.transform.localPosition.z);
					StartCoroutine(ShowLightBossDelayed(0.0f));
					mFirstTimeOnRightScreen = false;
				}

				mBHeroOnLeftSideOfMachine = true;

				mUISwitchPositionImage.SetActive(true);
				mUIMachinePositionImage.SetActive(true);
				mUIGoLeftPositionImage.SetActive(true);
				mUIMachineRightPositionImage.SetActive(true);

				mUIBroomPositionImage.SetActive(!mStateTookBroom);

				if(mStateWaitingToTakeBroom){
					mStateWaitingToTakeBroom = false;
					nextState = SCREEN_STATE.TakeBroom;
				}
				else if(mStateWaitingToHandleButton){
					mStateWaitingToHandleButton = false;
					nextState = SCREEN_STATE.HandleSwitch;
				}

				HideOnGoingAnimation();

				break;

			// Checks in order: toy, then hammer, then broken glass, then none of these. Only the
			// hammer breaks the glass; its breakWithHammer clip leads to OnBrokeGlass. Only a
			// later press with the glass already broken and neither toy nor hammer held releases
			// the boss. The toy and the plain case just play a refusal and return to idle.
			case SCREEN_STATE.HandleSwitch:
				ShowONGoingAnimation();

				if(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S3_Toy)){
					mHeroBossGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroBossGAFMovieClip.setSequence("breakWithToy", true);
					Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s3_hero_boss_breakWithToy);
				}
				else if(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S3_Hammer)){
					mHeroBossGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroBossGAFMovieClip.setSequence("breakWithHammer", true);
					Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s3_hero_boss_breakWithHammer);

					mButtonGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mButtonGAFMovieClip.setSequence("break", true);

					SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN3__BREAK_GLASS, 0);

					mStateBrokeGlass = true;
				}
				else if(mGlassIsBroken){
					mHeroBossGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroBossGAFMovieClip.setSequence("pressOnButton", true);
					Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s3_hero_boss_pressOnButton);
					// The water sound loops on the second channel until a later StopSound2 ends
					// it.
					Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s3_water, true, 1.5f, 1f);
					Singleton<AudioManager>.Instance.PlaySound3(AudioManager.Sound_s3_alarm, false, 2f, 0.4f);


					mBossGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mBossGAFMovieClip.setSequence("pressOnButton", true);

					mUIMachinePositionImage.SetActive(true);
					// From here on, hiding in the machine and leaving through the exit become
					// possible.
					mBossIsOut = true;

					SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN3__PUSH_BUTTON, 0);

					mStatePushedButton = true;
				}
				else
				{
					mHeroBossGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroBossGAFMovieClip.setSequence("idleNo", true);
				}

				break;

			case SCREEN_STATE.TakeBroom:
				mHeroBossGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHeroBossGAFMovieClip.setSequence("takeBroom", true);

				mStateTookBroom = true;

				Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s3_hero_boss_takeBroom);

				mBroom.SetActive(false);

				ShowONGoingAnimation();

				SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN3__TAKE_BROOM, 0);

				break;

			case SCREEN_STATE.JumpIntoMachine:

				Singleton<AudioManager>.Instance.StopSound2();
				// The hero is moved to sprite layer 2 for the machine. The component is disabled
				// and enabled again after the change, the same pattern used at every other layer
				// change in this class.
				mHeroBossGAFMovieClip.settings.spriteLayerValue = 2;
				mHeroBossGAFMovieClip.enabled = false;
				mHeroBossGAFMovieClip.enabled = true;

				// From the left side, the hero hides from the boss once the boss is out and
				// otherwise just hides. From the right side, bossToHide plays with a looping walk
				// sound.
				if(mBHeroOnLeftSideOfMachine){
					if(mBossIsOut){
						mHeroBossGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroBossGAFMovieClip.setSequence("hideFromBoss", true);

						SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN3__HIDE_IN_MACHINE, 0);

						mStateHiddenInMachine = true;
					}
					else
					{
						mHeroBossGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroBossGAFMovieClip.setSequence("idleToHide", true);
					}
					Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s3_hero_boss_idleToHide);
				}
				else
				{
					mHeroBossGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroBossGAFMovieClip.setSequence("bossToHide", true);
					Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s3_hero_walk, true, 0f, 1f);
				}

				ShowONGoingAnimation();

				break;

			// Starts idleToBoss with layer 5 when the hero is idle on the left, and hideToBoss
			// with layer 2 when coming out of the machine.
			case SCREEN_STATE.GoToMachineRight:
				mHeroBossGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;

				if(mState == SCREEN_STATE.OnHeroReadyOnRightScreen){
					mHeroBossGAFMovieClip.settings.spriteLayerValue = 5;
					mHeroBossGAFMovieClip.enabled = false;
					mHeroBossGAFMovieClip.enabled = true;

					mHeroBossGAFMovieClip.setSequence("idleToBoss", true);
				}
				else
				{
					mHeroBossGAFMovieClip.settings.spriteLayerValue = 2;
					mHeroBossGAFMovieClip.enabled = false;
					mHeroBossGAFMovieClip.enabled = true;

					mHeroBossGAFMovieClip.setSequence("hideToBoss", true);
				}
				Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s3_hero_walk, true, 0f, 1f);

				ShowONGoingAnimation();
				
				break;

			// The tool marker is offered only while the hero lacks the hammer and the glass is
			// still intact.
			case SCREEN_STATE.OnMachineRight:
				Singleton<AudioManager>.Instance.StopSound2();
				mBossGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
				mBossGAFMovieClip.setSequence("idle", true);

				mUISwitchPositionImage.SetActive(true);
				mUIBroomPositionImage.SetActive(!mStateTookBroom);
				mUIGoLeftPositionImage.SetActive(true);
				mUIMachinePositionImage.SetActive(true);
				mUIExitPositionImage.SetActive(true);
				mUIToolPositionImage.SetActive(!Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S3_Hammer) && !mGlassIsBroken);

				HideOnGoingAnimation();

				// Marks the hero as being at the machine's right side, which lets the worker's
				// hammer and toy sounds play.
				mBHeroOnLeftSideOfMachine = false;

				break;

			// While the worker holds the hammer (idleHammer), any attempt is refused with "no".
			// Otherwise, holding the toy swaps it for the hammer. Without the toy, the takeHammer
			// animation plays and its clip handler returns to OnMachineRight without giving an
			// item.
			case SCREEN_STATE.TakeTool:

				if(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S3_Toy)){
					if(mManGAFMovieClip.currentSequence.name == "idleHammer"){
						mHeroBossGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroBossGAFMovieClip.setSequence("no", true);
					}
					else
					{
						mHeroBossGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroBossGAFMovieClip.setSequence("switch", true);
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s3_hero_boss_switch);
						mManGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mManGAFMovieClip.setSequence("switch", true);


						SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN3__SWITCH_HAMMER, 0);
						mStateHammerSwitched = true;
					}
				}
				else if(mManGAFMovieClip.currentSequence.name == "idleHammer"){
					mHeroBossGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroBossGAFMovieClip.setSequence("no", true);
				}
				else
				{
					mHeroBossGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroBossGAFMovieClip.setSequence("takeHammer", true);
					mManGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mManGAFMovieClip.setSequence("takeHammer", true);
					Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s3_hero_boss_takeHammer);
				}
				
				ShowONGoingAnimation();
				
				break;

			// Leaving the machine plays hideToIdle. Leaving the right side plays bossToIdle and
			// first restores layer 5. Both end in OnHeroReadyOnRightScreen, which carries out any
			// pending request.
			case SCREEN_STATE.ReturnToMachineLeft:

				if(mState == SCREEN_STATE.InMacihne){
					mHeroBossGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroBossGAFMovieClip.setSequence("hideToIdle", true);
				}
				else
				{
					mHeroBossGAFMovieClip.settings.spriteLayerValue = 5;
					mHeroBossGAFMovieClip.enabled = false;
					mHeroBossGAFMovieClip.enabled = true;
					mHeroBossGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroBossGAFMovieClip.setSequence("bossToIdle", true);
				}
				Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s3_hero_walk, true, 0f, 1f);

				ShowONGoingAnimation();
				
				break;

			case SCREEN_STATE.InMacihne:
				Singleton<AudioManager>.Instance.StopSound2();
				
				// While the boss is out, these markers stay off, so the hero can only stay hidden
				// until BossWalkToButton enables the exit.
				mUIMachineRightPositionImage.SetActive(!mBossIsOut);
				mUISwitchPositionImage.SetActive(!mBossIsOut);
				mUIBroomPositionImage.SetActive(!mStateTookBroom && !mBossIsOut);
				mUIGoLeftPositionImage.SetActive(!mBossIsOut);

				HideOnGoingAnimation();

				break;

			// Escape needs the boss to be out. Otherwise the hero and the boss both play goBoss,
			// which returns to OnMachineRight.
			case SCREEN_STATE.TryToExit:
				if(mBossIsOut){
					mHeroBossGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroBossGAFMovieClip.setSequence("out", true);
					
					Singleton<ScreensManager>.Instance.EnableSelfieImage(false);

					Singleton<SocialServicesHelper>.Instance.MarkAchievment("YOUR_ACHIEVEMENT_ID_FREE_3", 100d); 

					StartCoroutine(MoveHeroLayerForExit());

					SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN3__ESCAPE_ROOM, 0);
				}
				else
				{
					mHeroBossGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroBossGAFMovieClip.setSequence("goBoss", true);
					mBossGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mBossGAFMovieClip.setSequence("goBoss", true);
					
					Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s3_hero_boss_goBoss);
				}
				
				ShowONGoingAnimation();

				break;
				
			case SCREEN_STATE.SwitchToLeftScreen:
				
				ShowONGoingAnimation();
				Singleton<ScreensManager>.Instance.mOpeningMovie.setSequence("close", true);

				break;
				
			// The x position goes back to 0 to show the left half. The broom is hidden because it
			// sits on the right side.
			case SCREEN_STATE.OnLeftShowScreen:
				StopCoroutine(ShowLightBossDelayed(0.0f));

				gameObject.transform.localPosition = new Vector3(0.00f, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z);

				mHeroBossGAFMovieClip.gameObject.SetActive(false);
				mHeroGAFMovieClip.gameObject.SetActive(true);

				ShowONGoingAnimation();
				
				mBroom.SetActive(false);
				
				Singleton<ScreensManager>.Instance.mOpeningMovie.setSequence("open", true);

				break;
				
			case SCREEN_STATE.OnBackToLeftScreen:
				mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHeroGAFMovieClip.setSequence("open2", true);
				
				ShowONGoingAnimation();

				Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s3_hero_open2);

				break;
				
			// The piñata marker is offered again only before the toy or the hammer has been
			// obtained.
			case SCREEN_STATE.StandingNearPiniyataRight:
				mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
				mHeroGAFMovieClip.setSequence("idle3", true);

				if(!Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S3_Toy)
					&& !Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S3_Hammer)){
					mUIPinyataPositionImage.SetActive(true);
				}

				mUIGoRightPositionImage.SetActive(true);
				HideOnGoingAnimation();

				break;

			// Only the broom breaks the piñata. Without it a kick plays and the state returns to
			// StandingNearPiniyataRight.
			case SCREEN_STATE.HitPiniyata:
				if(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S3_Broom)){
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("break", true);
					
					mPiniyataGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mPiniyataGAFMovieClip.setSequence("break", true);

					Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s3_hero_break);

					SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN3__BREAK_PINIYATA, 0);

					mStateBreakPiniyata = true;
				}
				else{
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("kick2", true);
					
					mPiniyataGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mPiniyataGAFMovieClip.setSequence("kick2", true);

					Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s3_hero_kick);
				}

				ShowONGoingAnimation();

				break;

			case SCREEN_STATE.PiniyataIsBroken:
				mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
				mHeroGAFMovieClip.setSequence("idle3", true);
				
				mUITakeToyPositionImage.SetActive(true);
				Singleton<ScreensManager>.Instance.EnableSelfieImage(true, 0);
				HideOnGoingAnimation();

				break;

			case SCREEN_STATE.TakeToy:
				ShowONGoingAnimation();

				Singleton<ScreensManager>.Instance.EnableSelfieImage(false);

				mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHeroGAFMovieClip.setSequence("takeToy", true);

				// After 2.15 seconds the piñata is switched to idle3, while the hero's takeToy
				// clip is still playing.
				StartCoroutine(HideToyDelayed());

				Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s3_hero_takeToy);

				break;

			// Picking up the toy uses up the broom.
			case SCREEN_STATE.TookToy:
				Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S3_Toy);
				Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S3_Broom);
				
				mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHeroGAFMovieClip.setSequence("idle4", true);
				
				mUIGoRightPositionImage.SetActive(true);
				HideOnGoingAnimation();

				break;

			// Also reached after a try-again reset, so it must only restore what is already true.
			// It removes the hammer and moves the boss to layer 6.
			case SCREEN_STATE.OnBrokeGlass:
				mGlassIsBroken = true;

				Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S3_Hammer);

				mUISwitchPositionImage.SetActive(true);

				mBossGAFMovieClip.settings.spriteLayerValue = 6;
				mBossGAFMovieClip.enabled = false;
				mBossGAFMovieClip.enabled = true;

				HideOnGoingAnimation();

				break;

			// Starts the failure sequence. bossShout ends in OnTryAgain, then the "close" movie,
			// then ShowTryAgainSign, a 2-second delay, ResetAfterTryAgain, the "open" movie and
			// finally OnBrokeGlass. Hint buttons stay hidden until the reset.
			case SCREEN_STATE.OnBossCatchHero:
				mHeroBossGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHeroBossGAFMovieClip.setSequence("bossShout", true);

				mBossGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mBossGAFMovieClip.setSequence("bossShout", true);

				Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s3_hero_boss_bossShout);

				ShowONGoingAnimation();

				SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN3__CATCH_BY_BOSS, 0);
				Singleton<ScreensManager>.Instance.ShowHintButtons(false, false);

				break;

			// The boss leaves the button while the hero is hidden. The exit marker becomes
			// available, and walkToButton then leads to BossFanHair.
			case SCREEN_STATE.BossWalkToButton:
				mBossGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mBossGAFMovieClip.setSequence("walkToButton", true);
				
				mUIExitPositionImage.SetActive(true);
				Singleton<ScreensManager>.Instance.EnableSelfieImage(true, 1);

				Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s3_boss_walkToButton);

				break;

			case SCREEN_STATE.BossFanHair:
				mBossGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
				mBossGAFMovieClip.setSequence("idle2", true);

				Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s3_boss_hair, true, 0f, 1f);

				mUIExitPositionImage.SetActive(true);
				
				break;

			case SCREEN_STATE.OnTryAgain:
				Singleton<ScreensManager>.Instance.mOpeningMovie.setSequence("close", true);
				               
				break;

			// Stops the looping sounds and sends the boss back in, but leaves the glass broken.
			// The player only has to press the button again and hide in time.
			case SCREEN_STATE.ResetAfterTryAgain:
				Singleton<AudioManager>.Instance.StopSound2();
				Singleton<AudioManager>.Instance.StopSound3();

				mBossIsOut = false;
				mCaughtByBossBefore = true;
				mTryAgainText.SetActive(false);

				mBossGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
				mBossGAFMovieClip.setSequence("idle", true);

				mHeroBossGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
				mHeroBossGAFMovieClip.setSequence("idle2", true);

				ShowONGoingAnimation();
				Singleton<ScreensManager>.Instance.mOpeningMovie.setSequence("open", true);

				Singleton<ScreensManager>.Instance.ShowHintButtons(true, true);

				break;

			case SCREEN_STATE.ShowTryAgainSign:

				mTryAgainText.SetActive(true);
				
				StartCoroutine(DelayResetAfterTryAgainSign());

				break;
			}
		
			// Hint availability is checked after every real state change, once mState holds the
			// new state.
			mState = newState;

			CheckPicHintActivation();
			CheckBHintActivation();
			
			if(nextState != SCREEN_STATE.None){
				SetState(nextState);
			}
		}
	}

	/// <summary>
	/// Keeps the try-again text visible for 2 seconds before the view reopens.
	/// </summary>
	IEnumerator DelayResetAfterTryAgainSign(){
		yield return new WaitForSeconds(2.0f);

		SetState(SCREEN_STATE.ResetAfterTryAgain);

	}

	/// <summary>
	/// Moves the hero to layer 7 1.4 seconds into the exit sequence, while "out" is still playing.
	/// </summary>
	IEnumerator MoveHeroLayerForExit(){
		yield return new WaitForSeconds(1.4f);

		mHeroBossGAFMovieClip.settings.spriteLayerValue = 7;
		mHeroBossGAFMovieClip.enabled = false;
		mHeroBossGAFMovieClip.enabled = true;
	}

	IEnumerator HideToyDelayed(){
		yield return new WaitForSeconds(2.15f);

		mPiniyataGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
		mPiniyataGAFMovieClip.setSequence("idle3", true);
	}

	/// <summary>
	/// Restarts the boss idle loop and the worker's loop. Once the hero holds the hammer, the
	/// worker loops on the toy pair instead of the hammer pair. startOnSecondPart begins at the
	/// second sequence of that pair and plays its sound right away. For example, after the switch
	/// the hero holds the hammer, so the worker starts takeToy with its toy sound.
	/// </summary>
	void StartBossAndMachineAnimation(bool startOnSecondPart = false){
		mBossGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
		mBossGAFMovieClip.setSequence("idle", true);

		mManGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;

		if(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S3_Hammer)){
			mManGAFMovieClip.setSequence(startOnSecondPart?"takeToy":"idle2", true);

			if(startOnSecondPart){
				Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s3_man_toy);
			}
		}
		else{
			mManGAFMovieClip.setSequence(startOnSecondPart?"idleHammer":"idle1", true);

			if(startOnSecondPart){
				Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s3_man_hammer);
			}
		}
	}

	public void OnStartAnimationFinished(){
		SetState (SCREEN_STATE.WalkIn);
	}

	/// <summary>
	/// Each marker maps to a state, and several depend on where the hero stands. A switch or broom
	/// tap from the machine or its right side first sets a pending flag and walks the hero back.
	/// OnHeroReadyOnRightScreen then carries out the action.
	/// </summary>
	public override void OnUIPress(GameObject UIObject){
		if (UIObject.Equals (mUIPinyataPositionImage)) {

			if (mState == SCREEN_STATE.WaitingToGoToPiniyataArea) {
				SetState (SCREEN_STATE.WalkToPiniyata);
			} else if (mState == SCREEN_STATE.StandingNearPiniyataRight) {
				SetState (SCREEN_STATE.HitPiniyata);
			}
			else
			{
				SetState (SCREEN_STATE.KickPiniyata);
			}
		}
		else if(UIObject.Equals (mUIGoRightPositionImage)){
			// Going right from the entry spot still walks to and kicks the piñata first. The flag
			// makes StandingNearPiniyata continue to GoToRight.
			if (mState == SCREEN_STATE.WaitingToGoToPiniyataArea) {
				mStateGoingDirectlyToRightScreen = true;
				SetState (SCREEN_STATE.WalkToPiniyata);
			} else {
				SetState (SCREEN_STATE.GoToRight);
			}
		}
		else if(UIObject.Equals(mUISwitchPositionImage)){
			if (mState == SCREEN_STATE.OnMachineRight) {
				mStateWaitingToHandleButton = true;
				SetState (SCREEN_STATE.ReturnToMachineLeft);
			}
			else if (mState == SCREEN_STATE.InMacihne) {
				mStateWaitingToHandleButton = true;
				SetState (SCREEN_STATE.ReturnToMachineLeft);
			}
			else
			{
				SetState (SCREEN_STATE.HandleSwitch);
			}
		}
		else if(UIObject.Equals(mUIBroomPositionImage)){
			if (mState == SCREEN_STATE.OnMachineRight) {
				mStateWaitingToTakeBroom = true;
				SetState (SCREEN_STATE.ReturnToMachineLeft);
			}
			else if (mState == SCREEN_STATE.InMacihne) {
				mStateWaitingToTakeBroom = true;
				SetState (SCREEN_STATE.ReturnToMachineLeft);
			}
			else
			{
				SetState (SCREEN_STATE.TakeBroom);
			}
		}
		else if(UIObject.Equals(mUIMachinePositionImage)){
			SetState (SCREEN_STATE.JumpIntoMachine);
		}
		else if(UIObject.Equals(mUIMachineRightPositionImage)){
			SetState (SCREEN_STATE.GoToMachineRight);
		}
		else if(UIObject.Equals(mUIToolPositionImage)){
			SetState (SCREEN_STATE.TakeTool);
		}
		else if(UIObject.Equals(mUIExitPositionImage)){
			SetState (SCREEN_STATE.TryToExit);
		}
		else if(UIObject.Equals(mUIGoLeftPositionImage)){
			if (mState == SCREEN_STATE.OnMachineRight) {
				SetState (SCREEN_STATE.ReturnToMachineLeft);
			}
			else if (mState == SCREEN_STATE.InMacihne) {
				SetState (SCREEN_STATE.ReturnToMachineLeft);
			}
			else
			{
				SetState (SCREEN_STATE.SwitchToLeftScreen);
			}
		}
		else if(UIObject.Equals(mUITakeToyPositionImage)){
			SetState (SCREEN_STATE.TakeToy);
		}
	}

	/// <summary>
	/// Progress flags are set once a puzzle step has been done, and Start resets them.
	/// GetPicHintIndex reads several of them to pick the next hint.
	/// </summary>
	bool mStateTookBroom;
	bool mStateBreakPiniyata;
	bool mStateHammerSwitched;
	bool mStateBrokeGlass;
	bool mStatePushedButton;
	bool mStateHiddenInMachine;

	/// <summary>
	/// Pending requests from OnUIPress. SetState clears each one when it acts on it.
	/// </summary>
	bool mStateGoingDirectlyToRightScreen;
	bool mStateWaitingToTakeBroom;
	bool mStateWaitingToHandleButton;

	/// <summary>
	/// Returns 0 until the right side has been reached. After that it returns the hint for the
	/// first step not yet done: take the broom, break the piñata, switch for the hammer, then break
	/// the glass or hide. For example, with the broom taken and the piñata broken but no swap yet,
	/// it returns SCREEN3__SWITCH_HAMMER.
	/// </summary>
	public override int GetPicHintIndex(bool activated){
		int newIndex = 0;

		if(!mFirstTimeOnRightScreen){
			if(!mStateTookBroom){
				newIndex = HintsManager.SCREEN3__NINJA_WITH_BROOM;
			}
			else if(!mStateBreakPiniyata){
				newIndex = HintsManager.SCREEN3__HIT_PINIYATA;
			}
			else if(!mStateHammerSwitched){
				newIndex = HintsManager.SCREEN3__SWITCH_HAMMER;
			} 
			else if(!mCaughtByBossBefore){
				newIndex = HintsManager.SCREEN3__NOT_BROKE_GLASS;
			}
			else if(mCaughtByBossBefore){
				newIndex = HintsManager.SCREEN3__NEED_HIDE_BEHIND_MACHINE;
			}
		}

		return newIndex;
	}
}
