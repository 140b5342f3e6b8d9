/*
 * Runs one puzzle room as a state machine over GAF baked movie clips. A tap on a UI hotspot
 * reaches OnUIPress, which calls SetState. SetState starts animations and updates the shared
 * progress flags in GameManager's screen5State and screen6State and the ItemsManager inventory.
 * The on_stop_play handlers registered in Start fire when a sequence ends, and they move the
 * screen on to its next state. Update moves the fan line through two timed phases and starts the
 * character flights. The hero moves under the desk one step at a time along Out, Right, Center and
 * Left, steered by a stored destination.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GAF.Core;
using GAFInternal.Core;

/// <summary>
/// Screen controller built on ScreenBaseScript. It overrides Update, OnStartScreen, OnUIPress and
/// GetPicHintIndex, and it calls base helpers such as ShowONGoingAnimation, TurnOffAllMarks and
/// SendGameFlowEventWithCheck.
/// </summary>
public class Screen6Manager : ScreenBaseScript
{
	/// <summary>
	/// Current fan speed step. Each FanOperation tap advances it, and Update resets it to Stop when
	/// the close phase ends. In Update it chooses which character flies once the fly is out.
	/// </summary>
	private FAN_STATE mFanState;
	/// <summary>
	/// Last state applied by SetState. It is assigned only after the entry switch runs, so code
	/// inside the switch still reads the previous state. GoBackRightFromUnder and GoUnderLeft
	/// depend on that.
	/// </summary>
	private SCREEN_STATE mState;
	/// <summary>
	/// Clips are looked up by scene object name in Start. Most state changes come from their
	/// on_stop_play handlers, not from SetState itself.
	/// </summary>
	private GAFBakedMovieClip mHeroGAFMovieClip = null;
	private GAFBakedMovieClip mWormGAFMovieClip = null;
	private GAFBakedMovieClip mFlyGAFMovieClip = null;
	private GAFBakedMovieClip mFanGAFMovieClip = null;
	private GAFBakedMovieClip mPigGAFMovieClip = null;
	private GAFBakedMovieClip mPigCoffeeMovieClip = null;
	private GAFBakedMovieClip mBirdHeadMovieClip = null;
	private GAFBakedMovieClip mLightGAFMovieClip = null;
	private GAFBakedMovieClip mBirdGAFMovieClip = null;
	private GAFBakedMovieClip mCarrotGAFMovieClip = null;
	private GAFBakedMovieClip mPenGAFMovieClip = null;
	private GAFBakedMovieClip mPineAppleGAFMovieClip = null;
	private GAFBakedMovieClip mLeafGAFMovieClip = null;
	private GAFBakedMovieClip mBunneGAFMovieClip = null;
	private GAFBakedMovieClip mCandyGAFMovieClip = null;
	private GAFBakedMovieClip mPineAppleCoffeeGAFMovieClip = null;
	private GAFBakedMovieClip mBoardGAFMovieClip = null;
	/// <summary>
	/// Stays null until the pig's "good" sequence ends and the confetti prefab is loaded from
	/// Resources.
	/// </summary>
	private GAFBakedMovieClip mPartyKonfetiGAFMovieClip = null;
	
	/// <summary>
	/// Tappable hotspots. OnUIPress matches the pressed object against these with Equals. Each
	/// resting state enables only the hotspots that make sense at the hero's current position.
	/// </summary>
	private GameObject mUIWormImage;
	private GameObject mUIBookImage;
	private GameObject mUIFanImage;
	private GameObject mUIDeskRightImage;
	private GameObject mUIDeskCenterImage;
	private GameObject mUIDeskLeftImage;
	private GameObject mUILightPositionImage;
	private GameObject mUIGoToRightScreenImage;
	private GameObject mUIPigCoffeeImage;
	private GameObject mUIBackFromUnder;
	private GameObject mUIBirdHeadPositinImage;
	private GameObject mUIPenPositionImage;
	private GameObject mUILeafPositionImage;
	private GameObject mUIExitFanImage;
	private GameObject mUIBunnyImage;
	private GameObject mUICandyImage;
	private GameObject mUIPineappleCupImage;
	private GameObject mUIBoardImage;
	private GameObject mUIExitLeftImage;
	/// <summary>
	/// The "fan_line" object. Update moves it up along Y while the fan runs and snaps it back to
	/// the start Y when the fan stops.
	/// </summary>
	private GameObject mFanLineImage;
	
	/// <summary>
	/// Length in seconds of the first fan phase. The line rises through FAN_ACTION_TIME /
	/// (FAN_ACTION_TIME + FAN_CLOSE_TIME) of its travel, which is 2/7 of it.
	/// </summary>
	private static float FAN_ACTION_TIME = 2f;
	/// <summary>
	/// Length in seconds of the second fan phase. The line rises through the remaining 5/7 of its
	/// travel, so a full run takes 7 seconds.
	/// </summary>
	private static float FAN_CLOSE_TIME = 5f;
	/// <summary>
	/// The line travels from this Y to FAN_Y_END_POSITION. The distance is 0.058 - (-0.109) = 0.167
	/// local units.
	/// </summary>
	private static float FAN_Y_START_POSITION = -0.109f;
	private static float FAN_Y_END_POSITION = 0.058f;
	/// <summary>
	/// Base X of the line. Every frame Update adds a random jitter in [-0.01, 0.01] to it.
	/// </summary>
	private static float FAN_X_POSITION = 0.108f;
	
	/// <summary>
	/// Countdown shared by both fan phases. It is loaded with FAN_ACTION_TIME when a speed starts
	/// and reloaded with FAN_CLOSE_TIME when phase one ends. It can dip below zero on the last
	/// frame of a phase.
	/// </summary>
	private float mFanStartActionTime;
	/// <summary>
	/// Phase flags. SetState sets the start flag and clears the close flag, and Update swaps them
	/// when phase one ends, so at most one is true at a time. Update checks the start flag first.
	/// </summary>
	private bool mFanWaitingForStartAction;
	private bool mFanWaitingForFanClose;
	
	/// <summary>
	/// Set by Update when a bird, carrot or pineapple flight begins. It is cleared when that
	/// flight's clip ends. While it is true, a fan tap sends the screen to ReadyOnRightSide instead
	/// of changing the fan speed.
	/// </summary>
	private bool mWaitingForFanOperationToFinish;
	
	/// <summary>
	/// Set when the bunny is tapped away from the left position. On arrival, AtUnderLeft clears it
	/// and chains into PutWormNearBunney.
	/// </summary>
	private bool mStateWaitingToPutCandyOnBunny;
	
	/// <summary>
	/// Target chosen by the most recent desk or back tap. Each AtUnder* entry compares it with the
	/// current spot to decide whether to keep walking.
	/// </summary>
	private UnderDesk mUnderDeskDestimation;
	/// <summary>
	/// Where the hero is now. It is written on entering ReadyOnRightSide (Out) and each AtUnder*
	/// state. GoUnderRight and GoUnderCenter choose their animation from it.
	/// </summary>
	private UnderDesk mUnderDeskPosition;
	
	/// <summary>
	/// Local position captured in Start. The hero is put back here after the out1, out2 and
	/// outNeedPen exit animations.
	/// </summary>
	private Vector2 mOriginalHeroPosition;
	/// <summary>
	/// Fixed spot the hero is moved to before the exit animations and the no-pen board animation
	/// play.
	/// </summary>
	private Vector2 mHeroOutPosition;
	
	/// <summary>
	/// Callback shape for the book overlay. OnBookClosed is handed to
	/// Screen6BookCanvasScript.SetOnBookClosed.
	/// </summary>
	public delegate void BookClosedDelegate();
	
	/// <summary>
	/// Fan speed cycle is Stop, Fan1, Fan2, Fan3 and back to Stop. Once pineapple_in_love is set,
	/// Fan2 goes straight back to Stop.
	/// </summary>
	private enum FAN_STATE
	{
		Stop = 0,
		Fan1 = 1,
		Fan2 = 2,
		Fan3 = 3,
	}
	
	/// <summary>
	/// States are either resting or transient. Resting states (ReadyOnRightSide, AtUnderRight,
	/// AtUnderCenter, AtUnderLeft, ReadyWithFan) set up hotspots and hide the ongoing-animation
	/// cover. Transient states start animations and wait for a clip end, or chain to another state
	/// at once.
	/// </summary>
	private enum SCREEN_STATE
	{
		None = 0,
		WalkIn = 1,
		ReadyOnRightSide = 2,
		TakeWorm = 3,
		ShowBook = 4,
		BookIsClosed = 5,
		FanOperation = 6,
		GoUnderRight = 7,
		AtUnderRight = 8,
		LightAction = 9,
		ReadyWithFan = 10,
		GoToRightScreen = 11,
		SwitchPigCoffee = 12,
		SwitchPineAppleCoffee = 13,
		GoBackRightFromUnder = 14,
		TakeBirdHead = 15,
		GoUnderCenter = 16,
		AtUnderCenter = 17,
		GoUnderLeft = 18,
		AtUnderLeft = 19,
		TakePen = 20,
		TakeLeaf = 21,
		ExitFan = 22,
		PutWormNearBunney = 23,
		TakeCandy = 24,
		BoardClick = 25,
		HappyEnding = 26,
		ExitLeftClick = 27,
	}
	
	/// <summary>
	/// Positions along the desk, in the order the hero has to pass through them.
	/// </summary>
	private enum UnderDesk
	{
		Out = 0,
		Right = 1,
		Center = 2,
		Left = 3,
	}
	
	// Use this for initialization
	void Start ()
	{	
		// init indexes
		mScreenIndex = 7;
		
		// init common base things
		InitBaseScript();
		
		// GameObject.Find only returns active objects, so every named object must be active when
		// Start runs. Otherwise the field is null and later SetActive calls throw.
		mFanLineImage = GameObject.Find("fan_line");
		
		// init UI
		mUIWormImage = GameObject.Find("UIWormImage");
		// Each hotspot is located by its exact scene name, which must match the scene.
		mUIBookImage = GameObject.Find("UIBookImage");
		mUIFanImage= GameObject.Find("UIFanImage");
		mUIDeskRightImage = GameObject.Find ("UIDeskRightImage");
		mUILightPositionImage = GameObject.Find ("UILightPositionImage");
		mUIGoToRightScreenImage = GameObject.Find ("UI_ARGoToRightScreenImage");
		mUIPigCoffeeImage = GameObject.Find ("UIPigCoffeeImage");
		mUIBackFromUnder = GameObject.Find ("UIBackFromUnder");
		mUIBirdHeadPositinImage = GameObject.Find ("UIBirdHeadPositinImage");
		mUIDeskCenterImage = GameObject.Find ("UIDeskCenterImage");
		mUIDeskLeftImage = GameObject.Find ("UIDeskLeftImage");
		mUIPenPositionImage = GameObject.Find ("UIPenPositionImage");
		mUILeafPositionImage = GameObject.Find ("UILeafPositionImage");
		mUIExitFanImage = GameObject.Find ("UIExitFanImage");
		mUIBunnyImage = GameObject.Find ("UIBunnyImage");
		mUICandyImage = GameObject.Find ("UICandyImage");
		mUIPineappleCupImage = GameObject.Find ("UIPineappleCupImage");
		mUIBoardImage = GameObject.Find ("UIBoardImage");
		mUIExitLeftImage = GameObject.Find ("UI_ALExitLeftImage");

		// init GAF clips
		mHeroGAFMovieClip = GameObject.Find ("hero6g_baked").GetComponent<GAFBakedMovieClip>();
		// If the named object is absent, Find returns null and GetComponent throws here, stopping
		// the rest of Start.
		mWormGAFMovieClip = GameObject.Find ("worm6_baked").GetComponent<GAFBakedMovieClip>();
		mFlyGAFMovieClip = GameObject.Find ("fly6a_baked").GetComponent<GAFBakedMovieClip>();
		mFanGAFMovieClip = GameObject.Find ("fan6_baked").GetComponent<GAFBakedMovieClip>();
		mPigGAFMovieClip = GameObject.Find ("pig3d_baked").GetComponent<GAFBakedMovieClip>();
		mPigCoffeeMovieClip = GameObject.Find ("pig_coffe6a_baked").GetComponent<GAFBakedMovieClip>();
		mBirdHeadMovieClip = GameObject.Find ("bird_head6_baked").GetComponent<GAFBakedMovieClip>();
		mLightGAFMovieClip = GameObject.Find ("light6_baked").GetComponent<GAFBakedMovieClip>();
		mBirdGAFMovieClip = GameObject.Find ("bird6d_baked").GetComponent<GAFBakedMovieClip>();
		mCarrotGAFMovieClip = GameObject.Find ("carrot6c_baked").GetComponent<GAFBakedMovieClip>();
		mPenGAFMovieClip = GameObject.Find ("pen6a_baked").GetComponent<GAFBakedMovieClip>();
		mPineAppleGAFMovieClip = GameObject.Find ("pineApple6b_baked").GetComponent<GAFBakedMovieClip>();
		mLeafGAFMovieClip = GameObject.Find ("leaf6_baked").GetComponent<GAFBakedMovieClip>();
		mBunneGAFMovieClip = GameObject.Find ("bunny6d_baked").GetComponent<GAFBakedMovieClip>();
		mCandyGAFMovieClip = GameObject.Find ("candy6a_baked").GetComponent<GAFBakedMovieClip>();
		mPineAppleCoffeeGAFMovieClip = GameObject.Find ("pineapple_coffee6b_baked").GetComponent<GAFBakedMovieClip>();
		mBoardGAFMovieClip = GameObject.Find ("board6a_baked").GetComponent<GAFBakedMovieClip>();

		// Hidden at first. The fly appears after the hero's "flyOut" ends and after each flight.
		// The leaf appears in HitCarrotLeafWithFire.
		mFlyGAFMovieClip.gameObject.SetActive(false);
		mLeafGAFMovieClip.gameObject.SetActive(false);
		
		// Must be read before any exit animation moves the hero, because the out branches restore
		// this value.
		mOriginalHeroPosition = mHeroGAFMovieClip.gameObject.transform.localPosition;
		
		// Hard-coded offset used by the exit and no-pen board animations.
		mHeroOutPosition = new Vector2(-3f, -1.2f);
		
		// The hero also plays "putLight", but the hero handler has no branch for it, so the end of
		// the light clip's putLight moves the screen back to ReadyOnRightSide.
		mLightGAFMovieClip.on_stop_play += (IGAFMovieClip movieClip) =>
			{
				// Every handler converts the current sequence index to its name and branches on
				// exact names from the clip data. A renamed sequence silently stops matching.
				string seqName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
				if(seqName=="putLight")
				{
					mLightGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mLightGAFMovieClip.setSequence("light_idle2", true);
					SetState(SCREEN_STATE.ReadyOnRightSide);
				}
				return;
			};
		
		// Main dispatcher. Most hero walks, takes and refusals end here, and the branch picks the
		// resting state that follows.
		mHeroGAFMovieClip.on_stop_play += (IGAFMovieClip movieClip) =>
			{
				string seqName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
				if(seqName=="open")
				{
					SetState(SCREEN_STATE.ReadyOnRightSide);
				}
				else if(seqName=="takeWorm")
				{
					// The worm enters the inventory only when the animation finishes, not when the
					// tap happens.
					Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S6_Worm);
					SetState(SCREEN_STATE.ReadyOnRightSide);
				}
				else if(seqName=="fanNo")
				{
					SetState(SCREEN_STATE.ReadyOnRightSide);
				}
				else if(seqName=="under" || seqName=="under2back")
				{
					// Both the walk under from outside and the walk back from the center end at
					// the right-hand spot.
					SetState(SCREEN_STATE.AtUnderRight);
				}
				else if(seqName=="lightNo")
				{
					SetState(SCREEN_STATE.ReadyOnRightSide);
				}
				else if(seqName=="openLight")
				{
					// Opening the light starts the light clip's own open sequence while the hero
					// returns to the room view.
					mLightGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mLightGAFMovieClip.setSequence("light_open", true);
					SetState(SCREEN_STATE.ReadyOnRightSide);
				}
				else if(seqName=="putLightNo")
				{
					SetState(SCREEN_STATE.ReadyOnRightSide);
				}
				else if(seqName=="flyOut")
				{
					// The fly becomes visible and S5_Fly leaves the inventory. idle1 is set with
					// autoplay false, so it is not played here.
					mFlyGAFMovieClip.gameObject.SetActive(true);
					Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S5_Fly);
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("idle1", false);
					SetState(SCREEN_STATE.ReadyOnRightSide);
				}
				else if(seqName=="flyNo")
				{
					SetState(SCREEN_STATE.ReadyOnRightSide);
				}
				else if(seqName=="openFan")
				{
					// From ReadyWithFan the fan and exit-fan hotspots are shown, so the next fan
					// tap reaches the speed-changing branch because HeadOnFan is now true.
					SetState(SCREEN_STATE.ReadyWithFan);
				}
				else if(seqName=="back")
				{
					SetState(SCREEN_STATE.ReadyOnRightSide);
				}
				else if(seqName=="takeBird")
				{
					// Clearing BirdHeadOnFloor hides the bird head hotspot on the following
					// ReadyOnRightSide entry.
					Singleton<GameManager>.Instance.screen6State.BirdHeadOnFloor = false;
					Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S6_Birdhead);
					SetState(SCREEN_STATE.ReadyOnRightSide);
				}
				else if(seqName=="toUnder2")
				{
					SetState(SCREEN_STATE.AtUnderCenter);
				}
				else if(seqName=="toUnder3")
				{
					SetState(SCREEN_STATE.AtUnderLeft);
				}
				else if(seqName=="under3back")
				{
					// under3back is also started after out1, out2 and outNeedPen, so those exits
					// end here as well and enter AtUnderCenter.
					SetState(SCREEN_STATE.AtUnderCenter);
				}
				else if(seqName=="toIdle")
				{
					SetState(SCREEN_STATE.ReadyOnRightSide);
				}
				else if(seqName=="out3")
				{
					// Final exit with the party running: clears the inventory, reports time on
					// screen, marks the achievement, saves progress, fires the chapter events and
					// then finishes the screen.
					Singleton<ItemsManager>.Instance.ClearItems();
					
					// send screen timing
					float startTime = Singleton<GameManager>.Instance.screenTimeCounter;
					float endTime = Time.time;
					float diff = endTime - startTime;
					Singleton<AnalyticsUtils>.Instance.SendScreenTiming(base.gameObject.name, (long)diff);
											
					// mark 100% increment on achivment
 					Singleton<SocialServicesHelper>.Instance.MarkAchievment("ACHIEVEMENT_ID_PLACEHOLDER", 100);
					
 					// The flag is set before SaveData so the completed state is written in this
 					// save.
 					Singleton<GameManager>.Instance.playerData.general.playerFinishedPart1 = true;
					Singleton<GameManager>.Instance.SaveData();
				
					Singleton<FBUtils>.Instance.SendUserFinishedGameSegmentEvent(1);
					Singleton<FirebaseUtils>.Instance.SetRemoteDBUserFinishedChapter1();
					
					// When the rate-us dialog opens, finishing waits for its close event in
					// OnRateUsClosed. Either path calls SendScreenFinishedEvent(true, 8, false)
					// once.
					if(RateUsCanvasScript.ShowRateUsDialogIfNeeded())
					{	
						// register for RateUs close event 
						Singleton<EventManagerScript>.Instance.StartListening("event__wfruclose", OnRateUsClosed);
					}
					else
					{
						SendScreenFinishedEvent(true, 8, false);
					}
				}
				else if(seqName=="out2")
				{
					// After the left exit the hero jumps back from mHeroOutPosition and walks back
					// from the left.
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("under3back", false);
					mHeroGAFMovieClip.gameObject.transform.localPosition = mOriginalHeroPosition;
					SetState(SCREEN_STATE.AtUnderLeft);
				}
				else if(seqName=="out1")
				{
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("under3back", false);
					mHeroGAFMovieClip.gameObject.transform.localPosition = mOriginalHeroPosition;
					SetState(SCREEN_STATE.AtUnderLeft);
				}
				else if(seqName=="outNeedPen")
				{
					// Same return path as out1 and out2, taken when the board was tapped without
					// the pen.
					mHeroGAFMovieClip.gameObject.transform.localPosition = mOriginalHeroPosition;
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("under3back", false);
					SetState(SCREEN_STATE.AtUnderLeft);
				}
				return;
			};
		
		// takeLeaf adds the leaf to the inventory. shot_leaf turns on the leaf hotspot right away
		// only if the hero is already at the left. Otherwise AtUnderLeft shows it later from
		// LeafIsDown && !TookLeaf.
		mLeafGAFMovieClip.on_stop_play += (IGAFMovieClip movieClip) =>
			{
				string seqName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
				if(seqName=="takeLeaf")
				{
					Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S6_Leaf);
					Singleton<GameManager>.Instance.screen6State.TookLeaf = true;
					
					SetState(SCREEN_STATE.AtUnderLeft);
				}	
				else if(seqName=="shot_leaf")
				{
					if(mState==SCREEN_STATE.AtUnderLeft)
					{
						mUILeafPositionImage.SetActive(true);
					}
				}
				return;
			};
		
		// After the fly's fanBack sequence when the fan stops, it returns to its looping idle.
		mFlyGAFMovieClip.on_stop_play += (IGAFMovieClip movieClip) =>
			{
				string seqName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
				if(seqName=="fanBack")
				{
					mFlyGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
					mFlyGAFMovieClip.setSequence("fly_idle", true);
				}
				return;
			};
		
		// Using the pen on the board consumes it and starts the ending.
		mBoardGAFMovieClip.on_stop_play += (IGAFMovieClip movieClip) =>
			{
				string seqName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
				if(seqName=="board_switch")
				{
					Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S6_Pen);
					SetState(SCREEN_STATE.HappyEnding);
				}
				return;
			};
		
		// Two handlers are subscribed to the pen clip, this one and the one for "fly" and
		// "pen_fly" below. Both run on each stop and each reacts only to its own names.
		mPenGAFMovieClip.on_stop_play += (IGAFMovieClip movieClip) =>
			{
				string seqName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
				if(seqName=="takePen")
				{
					Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S6_Pen);
					// Clearing PenIsDown hides the pen hotspot. Together with owning S6_Pen, it
					// also changes which carrot idle and flight variant is chosen later.
					Singleton<GameManager>.Instance.screen6State.PenIsDown = false;
					SetState(SCREEN_STATE.AtUnderCenter);
				}
				return;
			};
		
		// Ends the empty-cup swap started by SwitchPigCoffee. The pig and cup restart their
		// drinking pair and the hero rests at the right.
		mPigCoffeeMovieClip.on_stop_play += (IGAFMovieClip movieClip) =>
			{
				string seqName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
				if(seqName=="cup_empty")
				{
					mPigGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mPigGAFMovieClip.setSequence("drink", true);
					
					mPigCoffeeMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mPigCoffeeMovieClip.setSequence("pig_coffe", true);
					
					SetState(SCREEN_STATE.AtUnderRight);
				}
				return;
			};
		
		mPineAppleCoffeeGAFMovieClip.on_stop_play += (IGAFMovieClip movieClip) =>
			{
				string seqName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
				// The love cup is used up. No state change happens here, because the bunny's
				// "bunny_love" end moves the screen to AtUnderLeft.
				if(seqName=="cup_Love")
				{
					mPineAppleCoffeeGAFMovieClip.gameObject.SetActive(false);
					Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S5_LoveCup);
					Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S5_EmptyCup);
				}
				else if(seqName=="cup_fire")
				{
					// The cup clip is parked on its first sequence without playing and then
					// hidden. The pineapple's "fire" end shows it again.
					mPineAppleCoffeeGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mPineAppleCoffeeGAFMovieClip.setSequence("PineApple_coffee", false);
					
					mPineAppleCoffeeGAFMovieClip.gameObject.SetActive(false);
				}
				else if(seqName=="cup_empty")
				{
					SetState(SCREEN_STATE.AtUnderLeft);
				}
				return;
			};
		
		// The bird's flight is the Fan1 outcome. When it ends, the fly is back in view and the fan
		// hotspot returns so the next speed can be tried.
		mBirdGAFMovieClip.on_stop_play += (IGAFMovieClip movieClip) =>
			{
				string seqName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
				if(seqName=="fly")
				{
					mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
					mBirdGAFMovieClip.setSequence("idle2", true);
					
					mFlyGAFMovieClip.gameObject.SetActive(true);
					mFlyGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
					mFlyGAFMovieClip.setSequence("fly_idle", true);
					
					// Releasing this flag lets the next fan tap change the speed instead of
					// leaving fan mode.
					mWaitingForFanOperationToFinish = false;
					mUIFanImage.SetActive(true);
				}
				else if(seqName=="scared")
				{
					mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
					mBirdGAFMovieClip.setSequence("idle2", true);
				}
				else if(seqName=="good")
				{
					mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
					mBirdGAFMovieClip.setSequence("dance", true);
				}
				return;
			};
		
		// The four flight variants are the Fan2 outcomes. The _leaf variants keep the carrot in
		// its leaf idle, and all four show the fly and release the fan.
		mCarrotGAFMovieClip.on_stop_play += (IGAFMovieClip movieClip) =>
			{
				string seqName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
				if(seqName=="fly")
				{
					mCarrotGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
					mCarrotGAFMovieClip.setSequence("idle2", true);
					
					mFlyGAFMovieClip.gameObject.SetActive(true);
					mFlyGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
					mFlyGAFMovieClip.setSequence("fly_idle", true);
					
					mUIFanImage.SetActive(true);
					mWaitingForFanOperationToFinish = false;
				}
				else if(seqName=="fly_leaf")
				{
					mCarrotGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
					mCarrotGAFMovieClip.setSequence("idle2_leaf", true);
					
					mFlyGAFMovieClip.gameObject.SetActive(true);
					mFlyGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
					mFlyGAFMovieClip.setSequence("fly_idle", true);
					
					mUIFanImage.SetActive(true);
					mWaitingForFanOperationToFinish = false;
				}
				else if(seqName=="fly2")
				{
					mCarrotGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
					mCarrotGAFMovieClip.setSequence("idle2", true);
					
					mFlyGAFMovieClip.gameObject.SetActive(true);
					mFlyGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
					mFlyGAFMovieClip.setSequence("fly_idle", true);
					
					mUIFanImage.SetActive(true);
					mWaitingForFanOperationToFinish = false;
				}
				else if(seqName=="fly2_leaf")
				{
					mCarrotGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
					mCarrotGAFMovieClip.setSequence("idle2_leaf", true);
					
					mFlyGAFMovieClip.gameObject.SetActive(true);
					mFlyGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
					mFlyGAFMovieClip.setSequence("fly_idle", true);
					
					mUIFanImage.SetActive(true);
					mWaitingForFanOperationToFinish = false;
				}
				else if(seqName=="good")
				{
					mCarrotGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
					mCarrotGAFMovieClip.setSequence("dance", true);
				}
				else if(seqName=="scared")
				{
					// Picks the idle from two flags. For example, with the leaf down and no pen in
					// the inventory, the result is carrot_idleLeaf. With neither, the result is
					// carrot_idle.
					if(Singleton<GameManager>.Instance.screen6State.LeafIsDown)
					{
						if(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S6_Pen))
						{
							mCarrotGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
							mCarrotGAFMovieClip.setSequence("idle2_leaf", true);
						}
						else
						{
							mCarrotGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
							mCarrotGAFMovieClip.setSequence("carrot_idleLeaf", true);	
						}
					}
					else
					{
						if(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S6_Pen))
						{
							mCarrotGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
							mCarrotGAFMovieClip.setSequence("idle2", true);
						}
						else
						{
							mCarrotGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
							mCarrotGAFMovieClip.setSequence("carrot_idle", true);
						}
					}	
				}
				else if(seqName=="scared_leaf")
				{
					// Unlike "scared", this branch also counts a pen lying on the floor as the pen
					// being gone from the carrot.
					if(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S6_Pen) || Singleton<GameManager>.Instance.screen6State.PenIsDown)
					{
						mCarrotGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
						mCarrotGAFMovieClip.setSequence("idle2_leaf", true);
					}
					else
					{
						mCarrotGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
						mCarrotGAFMovieClip.setSequence("carrot_idleLeaf", true);	
					}
				}
				return;
			};
		
		// Chains the pen's fall: "fly" leads to "pen_fly", then to "pen".
		mPenGAFMovieClip.on_stop_play += (IGAFMovieClip movieClip) =>
			{
				string seqName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
				if(seqName=="fly")
				{
					mPenGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
					mPenGAFMovieClip.setSequence("pen_fly", true);
				}
				else if(seqName=="pen_fly")
				{
					mPenGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
					mPenGAFMovieClip.setSequence("pen", true);
				}
				return;
			};
		
		// The pineapple's flight is the Fan3 outcome. When it ends, the pig, carrot, bird and
		// bunny all play a scared sequence and the fan is released.
		mPineAppleGAFMovieClip.on_stop_play += (IGAFMovieClip movieClip) =>
			{
				string seqName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
				if(seqName=="fly")
				{
					mPineAppleGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mPineAppleGAFMovieClip.setSequence("scared", true);
					
					mPigGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mPigGAFMovieClip.setSequence("scared", true);
					
					// The carrot's scared variant depends on whether its leaf has already fallen.
					if(!Singleton<GameManager>.Instance.screen6State.LeafIsDown)
					{
						mCarrotGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mCarrotGAFMovieClip.setSequence("scared", true);
					}
					else
					{
						mCarrotGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mCarrotGAFMovieClip.setSequence("scared_leaf", true);
					}
			
					mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mBirdGAFMovieClip.setSequence("scared", true);
					
					mBunneGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mBunneGAFMovieClip.setSequence("bunny_scared", true);
					
					mWaitingForFanOperationToFinish = false;
					
					// The coroutine sets LeafIsDown, so once it has run, later pineapple flights
					// skip it.
					if(!Singleton<GameManager>.Instance.screen6State.LeafIsDown)
					{
						StartCoroutine(HitCarrotLeafWithFire());
					}
				}
				else if(seqName=="lady_idle")
				{
					// lady_idle and coffee_1 form a loop through the final else branch, with the
					// cup animating alongside.
					mPineAppleGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mPineAppleGAFMovieClip.setSequence("coffee_1", true);
					
					// The cup restart is skipped during a cup swap so it does not replace the
					// swap's own cup sequence.
					if(mState!=SCREEN_STATE.SwitchPineAppleCoffee)
					{
						mPineAppleCoffeeGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mPineAppleCoffeeGAFMovieClip.setSequence("PineApple_coffee", true);
					}
				}
				else if(seqName=="fire")
				{
					mPineAppleGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mPineAppleGAFMovieClip.setSequence("lady_idle", true);
					
					// The fire cup was hidden at the end of "cup_fire". It is shown again here
					// before the hero gets control at the left.
					mPineAppleCoffeeGAFMovieClip.gameObject.SetActive(true);
					SetState(SCREEN_STATE.AtUnderLeft);
				}
				else if(seqName=="love")
				{
					
				}
				else if(seqName=="scared")
				{
					// scared is reached only from the flight branch above, so the fly is shown
					// again here.
					mFlyGAFMovieClip.gameObject.SetActive(true);
					mFlyGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
					mFlyGAFMovieClip.setSequence("fly_idle", true);
					
					mPineAppleGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mPineAppleGAFMovieClip.setSequence("lady_idle", true);
				}
				else
				{
					// Any other ended sequence, such as coffee_1, falls back to lady_idle. That
					// keeps the loop going.
					mPineAppleGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mPineAppleGAFMovieClip.setSequence("lady_idle", true);
				}
				
				return;
			};
		
		// After the bird head's fire sequence it settles into its idle.
		mBirdHeadMovieClip.on_stop_play += (IGAFMovieClip movieClip) =>
			{
				string seqName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
				if(seqName=="fire")
				{
					mBirdHeadMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mBirdHeadMovieClip.setSequence("idle_head", true);
				}
				return;
			};
		
		mCandyGAFMovieClip.on_stop_play += (IGAFMovieClip movieClip) =>
			{
				string seqName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
				if(seqName=="takeCandy")
				{
					// The candy enters the inventory only when the pickup animation finishes.
					// TookCandy then keeps its hotspot off.
					Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S6_Candy);
					Singleton<GameManager>.Instance.screen6State.TookCandy = true;
					
					SetState(SCREEN_STATE.AtUnderLeft);
				}	
				return;
			};
		
		// Bunny reactions: bunny_worm and bunny_love return control at the left, and the other
		// branches only choose the next idle or dance.
		mBunneGAFMovieClip.on_stop_play += (IGAFMovieClip movieClip) =>
			{
				string seqName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
				if(seqName=="bunny_worm")
				{
					mBunneGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
					mBunneGAFMovieClip.setSequence("bunny_idle2", true);
					
					SetState(SCREEN_STATE.AtUnderLeft);
				}
				else if(seqName=="bunny_love")
				{
					mBunneGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
					mBunneGAFMovieClip.setSequence("bunny_love_idle", true);
					// pineapple_in_love has several effects elsewhere. It hides the right-screen
					// exit, enables the board hotspot, shortens the fan cycle and selects the out2
					// exit.
					Singleton<GameManager>.Instance.screen6State.pineapple_in_love = true;
					
					SetState(SCREEN_STATE.AtUnderLeft);
				}
				else if(seqName=="bunny_love_angry")
				{
					mBunneGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
					mBunneGAFMovieClip.setSequence("bunny_love_idle", true);
				}
				else if(seqName=="bunny_scared")
				{
					// The idle depends on whether the candy has already been dropped by the worm.
					if(Singleton<GameManager>.Instance.screen6State.CandyIsDown)
					{
						mBunneGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
						mBunneGAFMovieClip.setSequence("bunny_idle2", true);
					}
					else
					{
						mBunneGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
						mBunneGAFMovieClip.setSequence("bunny_idle", true);
					}
				}
				else if(seqName=="good")
				{
					mBunneGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
					mBunneGAFMovieClip.setSequence("dance", true);
				}
				return;
			};
		
		// Pig reactions. The eat and drink loop runs on its own, and fire and love lead into their
		// follow-up sequences.
		mPigGAFMovieClip.on_stop_play += (IGAFMovieClip movieClip) =>
			{
				string seqName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
				if(seqName=="scared")
				{
					mPigGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mPigGAFMovieClip.setSequence("eat", true);
				}
				else if(seqName=="eat")
				{
					// eat then drink and the cup's pig_coffe repeat forever. The drink step is
					// skipped during a cup swap so the swap's cup sequence is not overwritten.
					if(mState!=SCREEN_STATE.SwitchPigCoffee)
					{
						mPigGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mPigGAFMovieClip.setSequence("drink", true);
						
						mPigCoffeeMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mPigCoffeeMovieClip.setSequence("pig_coffe", true);
					}
				}
				else if(seqName=="drink")
				{
					mPigGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mPigGAFMovieClip.setSequence("eat", true);
				}
				else if(seqName=="fire")
				{
					// The fire cup is exchanged for an empty one only when the pig's fire sequence
					// ends, unlike the pineapple swap, which exchanges it at tap time.
					mPigCoffeeMovieClip.gameObject.SetActive(false);
					Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S5_FireCup);
					Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S5_EmptyCup);
					
					mPigGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mPigGAFMovieClip.setSequence("fire_2", true);
					
					Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s6_pig_fire_2);
				}
				else if(seqName=="fire_2")
				{
					// The cup is shown again but parked on cup_empty without playing. The bird
					// head appears, and BirdHeadOnFloor lets ReadyOnRightSide show its hotspot.
					mPigCoffeeMovieClip.gameObject.SetActive(true);
					mPigGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mPigGAFMovieClip.setSequence("eat", true);
					
					mPigCoffeeMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mPigCoffeeMovieClip.setSequence("cup_empty", false);
					
					mBirdHeadMovieClip.gameObject.SetActive(true);
					
					Singleton<GameManager>.Instance.screen6State.BirdHeadOnFloor = true;
					
					SetState(SCREEN_STATE.AtUnderRight);
				}
				else if(seqName=="love")
				{
					// The cup is parked and hidden while love_1 plays, then shown again when
					// love_1 ends.
					mPigGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mPigGAFMovieClip.setSequence("love_1", true);
					
					Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s6_pig_love_1);
				
					mPigCoffeeMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mPigCoffeeMovieClip.setSequence("pig_coffe", false);	
					
					mPigCoffeeMovieClip.gameObject.SetActive(false);	
				}
				else if(seqName=="love_1")
				{
					mPigCoffeeMovieClip.gameObject.SetActive(true);
					mPigGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mPigGAFMovieClip.setSequence("eat", true);
					
					SetState(SCREEN_STATE.AtUnderRight);
				}
				else if(seqName=="good")
				{
					// Only the pig's "good" spawns the confetti prefab. partyIsOn hides the board
					// hotspot, and the pig's dance makes the left exit pick out3.
					mPigGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
					mPigGAFMovieClip.setSequence("dance", true);
					
					GameObject gameObject = (GameObject)Instantiate(Resources.Load("Party_konfeti_baked", typeof(GameObject)) );
					mPartyKonfetiGAFMovieClip = gameObject.GetComponent<GAFBakedMovieClip>();
					
					Singleton<GameManager>.Instance.screen6State.partyIsOn = true;
					SetState(SCREEN_STATE.AtUnderLeft);
				}
				
				return;
			};
		
		// Called only after every handler is subscribed, so the handlers are in place before the
		// base start logic runs.
		StartCommon();
	}
	
	/// <summary>
	/// Unsubscribes before finishing so a later close event cannot finish the screen a second time.
	/// </summary>
	void OnRateUsClosed(object obj)
	{
		// stop listening for RateUs close event 
		Singleton<EventManagerScript>.Instance.StopListening("event__wfruclose", OnRateUsClosed);
		
		SendScreenFinishedEvent(true, 8, false);
	}
	
	/// <summary>
	/// Two-phase fan timer. Phase one uses FAN_ACTION_TIME and phase two uses FAN_CLOSE_TIME, and
	/// the fan line rises linearly over the full 7 seconds. Example: 1 s into phase one, (2 - 1) /
	/// 7 ≈ 0.143, 0.167 × 0.143 ≈ 0.024, so Y ≈ -0.085.
	/// </summary>
	protected override void Update()
	{
		if(mFanWaitingForStartAction)
		{
			mFanStartActionTime-=Time.deltaTime;
			
			// Elapsed phase-one time as a share of the whole run. It goes from 0 to 2/7 as the
			// countdown goes from 2 to 0.
			float currTime = FAN_ACTION_TIME-mFanStartActionTime;
			float allTime = FAN_ACTION_TIME+FAN_CLOSE_TIME;
			float currPercentTime = currTime/allTime;

  			float distance = FAN_Y_END_POSITION-FAN_Y_START_POSITION;
   			float addToY = distance*currPercentTime;
			
			float randFactor = UnityEngine.Random.Range(-0.01f, 0.01f); 
			 	
  			mFanLineImage.transform.localPosition = new Vector2(FAN_X_POSITION+randFactor, FAN_Y_START_POSITION+addToY);
  			
			// End of phase one: hide the fan hotspot and reload the countdown for phase two. Any
			// overshoot below zero is dropped and not carried over.
			if(mFanStartActionTime<=0)
			{
				mFanWaitingForStartAction = false;
				
				Debug.Log("Fan start operation finished");
									
				mUIFanImage.SetActive(false);
				mFanWaitingForFanClose = true;
				mFanStartActionTime = FAN_CLOSE_TIME;
				
				// check if the fly is out
				if(Singleton<GameManager>.Instance.screen6State.FlyIsOut)
				{
					switch(mFanState)
					{
						case FAN_STATE.Fan1:	
								// show fly animations
								mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
								mBirdGAFMovieClip.setSequence("fly", true);
								
								mFlyGAFMovieClip.gameObject.SetActive(false);
								
								mWaitingForFanOperationToFinish = true;
								
								Debug.Log("Fan waiting for close operation finished (bird)");
								break;
						// If the pen is already off the carrot (on the floor or carried), the
						// carrot only does a fly2 variant. Otherwise the flight knocks the pen
						// down, PenIsDown becomes true and the carrot no longer holds it.
						case FAN_STATE.Fan2:
								// check if pen is down or on carrot
								if(Singleton<GameManager>.Instance.screen6State.PenIsDown || Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S6_Pen))
								{
									if(Singleton<GameManager>.Instance.screen6State.LeafIsDown)
									{
										mCarrotGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
										mCarrotGAFMovieClip.setSequence("fly2_leaf", true);
									}
									else
									{
										mCarrotGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
										mCarrotGAFMovieClip.setSequence("fly2", true);
									}
								}
								else
								{
									// show fly site animations
									if(Singleton<GameManager>.Instance.screen6State.LeafIsDown)
									{
										mCarrotGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
										mCarrotGAFMovieClip.setSequence("fly_leaf", true);
									}
									else
									{
										mCarrotGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
										mCarrotGAFMovieClip.setSequence("fly", true);
									}
									
									mPenGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
									mPenGAFMovieClip.setSequence("fly", true);
									
									Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s6_carrot_fly);
									
									Singleton<GameManager>.Instance.screen6State.PenIsDown = true;
									Singleton<GameManager>.Instance.screen6State.CarrotHoldingPen = false;
								}
								
								mWaitingForFanOperationToFinish = true;	
								
								mFlyGAFMovieClip.gameObject.SetActive(false);
								
								Debug.Log("Fan waiting for close operation finished (carrot)");
								break;
						case FAN_STATE.Fan3:
								// show fly pineapple
								mPineAppleGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
								mPineAppleGAFMovieClip.setSequence("fly", true);
								
								mWaitingForFanOperationToFinish = true;	
								
								mFlyGAFMovieClip.gameObject.SetActive(false);
								
								Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s6_pineApple_fly, false , 0.35f, 1f);
								
								Debug.Log("Fan waiting for close operation finished (pineapple)");
								break;
					}
				}
			}
		}
		else if(mFanWaitingForFanClose)
		{
			mFanStartActionTime-=Time.deltaTime;
			
			// Continues the same scale: with 5 s left the share is 2/7, and at 0 it is 7/7, so Y
			// reaches 0.058.
			float currTime = FAN_CLOSE_TIME-mFanStartActionTime+FAN_ACTION_TIME;
			float allTime = FAN_ACTION_TIME+FAN_CLOSE_TIME;
			float currPercentTime = currTime/allTime;

  			float distance = FAN_Y_END_POSITION-FAN_Y_START_POSITION;
   			float addToY = distance*currPercentTime;
			
			float randFactor = UnityEngine.Random.Range(-0.01f, 0.01f); 
			
  			mFanLineImage.transform.localPosition = new Vector2(FAN_X_POSITION+randFactor, FAN_Y_START_POSITION+addToY);
  			
			
  			if(mFanStartActionTime<=0)
			{
				mFanWaitingForFanClose = false;
				
				Debug.Log("Fan operation finished");
				
				// Y snaps back to the start while the last jittered X is kept.
				mFanLineImage.transform.localPosition = new Vector2(mFanLineImage.transform.localPosition.x, FAN_Y_START_POSITION);
				
				mFanGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mFanGAFMovieClip.setSequence("fan_stop", true);
				
				// The next fan tap starts again from Fan1.
				mFanState = FAN_STATE.Stop;	
				
				// With the fly out, the flight-end handlers show the hotspot instead, so it does
				// not return here before the flight finishes.
				if(!Singleton<GameManager>.Instance.screen6State.FlyIsOut)
				{
					mUIFanImage.SetActive(true);
				}			
				
				// Hints are rechecked because fan progress affects which hint applies.
				CheckPicHintActivation();
				CheckBHintActivation();
			}
		}
		
		// The base Update runs after the fan logic on every frame.
		base.Update();
	}
	
	/// <summary>
	/// Entering the screen plays the hero's "open" walk-in. Its end leads to ReadyOnRightSide.
	/// </summary>
	public override void OnStartScreen()
	{
		// handle marks on UI
		HandleMarksOnUI();
		
		TurnOffAllMarks();
		
		mBackgroundImage.SetActive(true);
		
		SetState(SCREEN_STATE.WalkIn);
		
		Singleton<AudioManager>.Instance.PlayBackgroundMusicScreen();
	}
	
	public override void OnPrepareToCloseScreen()
	{
		base.OnPrepareToCloseScreen();
	}
	
	/// <summary>
	/// Applies a state once, returning early if it is already current, so repeated taps in one
	/// state do nothing. The switch runs the entry work, then mState is updated and the hints
	/// rechecked. If the entry chose a follow-up, it is applied next through a recursive call.
	/// </summary>
	private void SetState(SCREEN_STATE newState)
	{
		if(mState!=newState)
		{
			Debug.Log("Screen state from: " + mState + " to: " + newState);

			// None means stay in newState. Any other value is entered immediately after this one.
			SCREEN_STATE nextState = SCREEN_STATE.None;
			switch(newState)
			{
				case SCREEN_STATE.WalkIn:
						// Every transient state shows the ongoing-animation cover, and each
						// resting state hides it again.
						ShowONGoingAnimation();
					
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("open", true);
						break;
				case SCREEN_STATE.ReadyOnRightSide:
						TurnOffAllMarks();
						// Resetting the position to Out is what GoUnderRight and GoUnderCenter
						// read to choose the path from the room.
						mUnderDeskPosition = UnderDesk.Out;

						// The worm hotspot reads screen5State.TookWorm, which TakeWorm sets.
						mUIWormImage.SetActive(!Singleton<GameManager>.Instance.screen5State.TookWorm);
						mUIBookImage.SetActive(true);
						mUIFanImage.SetActive(true);
						
						mUIDeskRightImage.SetActive(true);
						mUIDeskCenterImage.SetActive(true);
						mUIDeskLeftImage.SetActive(true);
						
						mUILightPositionImage.SetActive(true);
						mUIGoToRightScreenImage.SetActive(!Singleton<GameManager>.Instance.screen6State.pineapple_in_love);
						mUIBirdHeadPositinImage.SetActive(Singleton<GameManager>.Instance.screen6State.BirdHeadOnFloor);
						
						// The bunny hotspot is offered from any position while the worm is held
						// and the candy has not dropped yet. OnUIPress walks the hero left first
						// if needed.
						mUIBunnyImage.SetActive(!Singleton<GameManager>.Instance.screen6State.CandyIsDown && Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S6_Worm));
					
					
						HideOnGoingAnimation();
						
						if(Singleton<GameManager>.Instance.screen6State.FirstTimeOnRoom)
						{
							Singleton<GameManager>.Instance.screen6State.FirstTimeOnRoom = false;
						}
						break;
				case SCREEN_STATE.TakeWorm:
						ShowONGoingAnimation();
					
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("takeWorm", true);
					
						mWormGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						// Hero and worm play matching takeWorm sequences. The hero's end adds the
						// item.
						mWormGAFMovieClip.setSequence("takeWorm", true);
						
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s6_hero_takeWorm);
						
						Singleton<GameManager>.Instance.screen5State.TookWorm = true;
					
						SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN6__TAKE_WORM, 0);
						break;
				case SCREEN_STATE.ShowBook:
						TurnOffAllMarks();
					
						// The book canvas is created from Resources on each open and gets
						// OnBookClosed as its close callback. No ongoing-animation cover is used,
						// so the book owns the input.
						GameObject bookCanvasAsGameObject = (GameObject) Instantiate (Resources.Load("BookCanvas"));	
						Screen6BookCanvasScript bookCanvas = bookCanvasAsGameObject.GetComponent<Screen6BookCanvasScript>();
						bookCanvas.SetOnBookClosed(this.OnBookClosed);
					
						SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN6__OPEN_BOOK, 0);
					
					
						SetBinocularHintActive(false);
						SetPicHintActive(false);
					
						// disable ui for book to be on top
						Singleton<ScreensManager>.Instance.ShowHintButtons(false, false);
						break;
				case SCREEN_STATE.BookIsClosed:
						TurnOffAllMarks();
					
						// enble ui
						Singleton<ScreensManager>.Instance.ShowHintButtons(true, true);
					
						// BookIsClosed is only a pass-through that restores the hint buttons.
						nextState = SCREEN_STATE.ReadyOnRightSide;
						break;
				// The branches are checked in order. Without the bird head the hero refuses. The
				// first tap with the head fits it to the fan. Later taps change the speed. A tap
				// during a flight just returns to ReadyOnRightSide.
				case SCREEN_STATE.FanOperation:
						ShowONGoingAnimation();
					
						if(!Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S6_Birdhead))
						{
							mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
							mHeroGAFMovieClip.setSequence("fanNo", true);
							
							Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s6_hero_fanNo);
						}
						else if(!Singleton<GameManager>.Instance.screen6State.HeadOnFan)
						{
							Singleton<GameManager>.Instance.screen6State.HeadOnFan = true;
							
							mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
							mHeroGAFMovieClip.setSequence("openFan", true);
							
							mFanState = FAN_STATE.Stop;
							
							Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s6_hero_openFan);
						}
						else if(!mWaitingForFanOperationToFinish)
						{
							// mark that operation has been alread done - to stop hint animations
							Singleton<GameManager>.Instance.screen6State.UsedFanForFirstTime = true;
							
							// continue action
							string fanSeqName  = string.Empty;
							// Running speeds loop. The fan_stop branches switch to Once.
							GAFWrapMode wrapMode = GAFWrapMode.Loop;
							string flySeqName = string.Empty;
							
							switch(mFanState)
							{
								case FAN_STATE.Stop:
										mFanState = FAN_STATE.Fan1;
										fanSeqName = "fan_1";
										flySeqName = "go_fan1";
									
										// set fan on operating mode
										mFanWaitingForStartAction = true;
										mFanWaitingForFanClose = false;
									
										mFanStartActionTime = FAN_ACTION_TIME;
									
										Debug.Log("Starting fan action time 1");	
										
										// The previous fan sound is stopped first so two speeds
										// never overlap.
										Singleton<AudioManager>.Instance.StopSound2();
										Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s6_fan_fan_1, false, 0, 1f);
										break;
								case FAN_STATE.Fan1:
										mFanState = FAN_STATE.Fan2;
										fanSeqName = "fan_2";
										flySeqName = "go_fan2";
									
										// set fan on operating mode
										mFanWaitingForStartAction = true;
										mFanWaitingForFanClose = false;
									
										mFanStartActionTime = FAN_ACTION_TIME;
									
										Debug.Log("Starting fan action time 2");	
										
										Singleton<AudioManager>.Instance.StopSound2();
										Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s6_fan_fan_2, false, 0, 1f);
										break;
								// After the pineapple falls in love, Fan2 goes straight to Stop,
								// so the Fan3 pineapple flight cannot happen again.
								case FAN_STATE.Fan2:
										// check if last fan step
										if(Singleton<GameManager>.Instance.screen6State.pineapple_in_love)
										{
											// The stop branches set no timer flags, so Update does
											// not run a phase or a flight for them.
											mFanState = FAN_STATE.Stop;
											fanSeqName = "fan_stop";
											flySeqName = "fanBack";
											wrapMode = GAFWrapMode.Once;
										
											Singleton<AudioManager>.Instance.StopSound2();
											Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s6_fan_fan_stop, false, 0, 1f);
										}
										else
										{
											mFanState = FAN_STATE.Fan3;
											fanSeqName = "fan_3";
											flySeqName = "go_fan3";
											
											// set fan on operating mode
											mFanWaitingForStartAction = true;
											mFanWaitingForFanClose = false;
										
											mFanStartActionTime = FAN_ACTION_TIME;
										
											Debug.Log("Starting fan action time 3");	

											Singleton<AudioManager>.Instance.StopSound2();
											Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s6_fan_fan_3, false, 0, 1f);
										}
										
										
										break;
								case FAN_STATE.Fan3:
										mFanState = FAN_STATE.Stop;
										fanSeqName = "fan_stop";
										flySeqName = "fanBack";
										wrapMode = GAFWrapMode.Once;
									
										Singleton<AudioManager>.Instance.StopSound2();
										Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s6_fan_fan_stop, false, 0, 1f);
										break;
							}
							
							
							// The hero handler has no "startFan" branch, so the end of this
							// animation does not change state.
							mHeroGAFMovieClip.stop();
							mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
							mHeroGAFMovieClip.setSequence("startFan", true);
							
							mFanGAFMovieClip.settings.wrapMode = wrapMode;
							mFanGAFMovieClip.setSequence(fanSeqName, true);
							
							// The fly mirrors the fan only while it is visible. It is hidden while
							// a flight is playing.
							if(mFlyGAFMovieClip.gameObject.activeSelf)
							{
								mFlyGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
								mFlyGAFMovieClip.setSequence(flySeqName, true);
							}
							
							// ReadyWithFan shows the fan and exit hotspots at once so speeds can
							// be stepped quickly. Update hides the fan hotspot at the end of phase
							// one.
							nextState = SCREEN_STATE.ReadyWithFan;	
						}
						else
						{
							nextState = SCREEN_STATE.ReadyOnRightSide;	
						}
						break;
				// Steps one position toward Right. From Center it walks back, from Out it walks
				// under, and from Left it first goes through the center. Already at Right, nothing
				// starts.
				case SCREEN_STATE.GoUnderRight:
						ShowONGoingAnimation();
					
						if(mUnderDeskPosition==UnderDesk.Center)
						{
							mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
							mHeroGAFMovieClip.setSequence("under2back", true);
							
							Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s6_hero_under);
						}
						else if(mUnderDeskPosition==UnderDesk.Out)
						{
							mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
							mHeroGAFMovieClip.setSequence("under", true);
							
							Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s6_hero_under);
						}
						else if(mUnderDeskPosition==UnderDesk.Left)
						{
							nextState = SCREEN_STATE.GoUnderCenter;	
						}
						break;
				// The pig cup hotspot appears while any of the three cups is carried. The
				// destination then decides the next step. For example, a Left target from Out runs
				// under, AtUnderRight, toUnder2, AtUnderCenter, toUnder3 and then AtUnderLeft.
				case SCREEN_STATE.AtUnderRight:
						TurnOffAllMarks();
						
						mUnderDeskPosition = UnderDesk.Right;
				
						mUIPigCoffeeImage.SetActive( Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_EmptyCup) || Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_FireCup) ||
						                             Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_LoveCup));
					
						mUIBackFromUnder.SetActive(true);
					
						mUIDeskCenterImage.SetActive(true);
						mUIDeskLeftImage.SetActive(true);
					
						mUIBunnyImage.SetActive(!Singleton<GameManager>.Instance.screen6State.CandyIsDown && Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S6_Worm));
					
						if(mUnderDeskDestimation==UnderDesk.Center)
						{
							nextState = SCREEN_STATE.GoUnderCenter;
						}
						else if(mUnderDeskDestimation==UnderDesk.Left)
						{
							nextState = SCREEN_STATE.GoUnderCenter;
						}
						else if(mUnderDeskDestimation==UnderDesk.Out)
						{
							nextState = SCREEN_STATE.GoBackRightFromUnder;	
						}
						else
						{
							// Only when the hero is already at the destination does the cover come
							// down here.
							HideOnGoingAnimation();
						}
						break;
				case SCREEN_STATE.ReadyWithFan:
						mUIFanImage.SetActive(true);
						mUIExitFanImage.SetActive(true);
					
						HideOnGoingAnimation();
						break;
				// Order matters. Without the bird head the hero refuses. Next the light is opened.
				// With the light open and no bulb fitted, the bulb is placed if carried, and
				// without the fly flyNo plays. With the bulb fitted and the fly carried, the fly
				// is let out. Anything else, such as the fly carried but no bulb, ends in lightNo.
				case SCREEN_STATE.LightAction:
						ShowONGoingAnimation();
					
						if(!Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S6_Birdhead))
						{
							mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
							mHeroGAFMovieClip.setSequence("lightNo", true);
							
							Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s6_hero_lightNo);
						}
						else if(!Singleton<GameManager>.Instance.screen6State.LightWasOpen)
						{
							mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
							mHeroGAFMovieClip.setSequence("openLight", true);
							
							Singleton<GameManager>.Instance.screen6State.LightWasOpen = true;
							
							Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s6_hero_openLight);
							
							SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN6__OPEN_LIGHT, 0);
						}
						else if(Singleton<GameManager>.Instance.screen6State.LightWasOpen && !Singleton<GameManager>.Instance.screen6State.PutLightBolb && Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_LightBolb))
						{
							mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
							mHeroGAFMovieClip.setSequence("putLight", true);
						
							mLightGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
							mLightGAFMovieClip.setSequence("putLight", true);
							
							// The bulb leaves the inventory and PutLightBolb is set when the
							// animation starts, not when it ends.
							Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S5_LightBolb);
							Singleton<GameManager>.Instance.screen6State.PutLightBolb = true;
							
							Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s6_hero_putLight);
							
							SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN6__PUT_LIGHT_BOLB, 0);
						}
						else if(Singleton<GameManager>.Instance.screen6State.LightWasOpen && !Singleton<GameManager>.Instance.screen6State.PutLightBolb && !Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_Fly))
						{
							mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
							mHeroGAFMovieClip.setSequence("flyNo", true);
							
							Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s6_hero_fanNo);
						}
						else if(Singleton<GameManager>.Instance.screen6State.PutLightBolb && Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_Fly))
						{
							mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
							mHeroGAFMovieClip.setSequence("flyOut", true);
						
							// FlyIsOut is set now, so Update's flights are allowed from the next
							// fan run on.
							Singleton<GameManager>.Instance.screen6State.FlyIsOut = true;
							
							Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s6_hero_flyOut);
							
							SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN6__FLY_OUT, 0);
						}
						else
						{
							mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
							mHeroGAFMovieClip.setSequence("lightNo", true);	
							
							Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s6_hero_lightNo);
						}
						break;
				case SCREEN_STATE.GoToRightScreen:
						ShowONGoingAnimation();	
					
						// Leaving to the neighbouring screen is handed to the base class. The
						// hotspot is offered only until the pineapple falls in love.
						SendScreenFinishedEvent(false, 6, false);
						break;
				case SCREEN_STATE.SwitchPigCoffee:
						// A cup swap only starts while the pig is on "eat". Otherwise the tap just
						// returns the hero to AtUnderRight.
						if(mPigGAFMovieClip.currentSequence.name=="eat")
						{
							if(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_FireCup))
							{
								// The fire cup can be used on the pig only once. UsedFireCupOnPig
								// makes later tries a no-op return to AtUnderRight.
								if(!Singleton<GameManager>.Instance.screen6State.UsedFireCupOnPig)
								{
									ShowONGoingAnimation();
									
									Singleton<GameManager>.Instance.screen6State.UsedFireCupOnPig = true;
									
									mPigCoffeeMovieClip.settings.wrapMode = GAFWrapMode.Once;
									mPigCoffeeMovieClip.setSequence("cup_fire", true);
									
									mPigGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
									mPigGAFMovieClip.setSequence("fire", true);
									
									mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
								    mBirdGAFMovieClip.setSequence("fire", true);
								
									mBirdHeadMovieClip.settings.wrapMode = GAFWrapMode.Once;
									mBirdHeadMovieClip.setSequence("fire", true);
									
									SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN6__SWITCH_PIG_COFFEE_FIRE, 0);
								}
								else
								{
									nextState = SCREEN_STATE.AtUnderRight;	
								}
							}
							else if(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_LoveCup))
							{
								ShowONGoingAnimation();
							
								mPigCoffeeMovieClip.settings.wrapMode = GAFWrapMode.Once;
								mPigCoffeeMovieClip.setSequence("cup_Love", true);
								
								mPigGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
								mPigGAFMovieClip.setSequence("love", true);
							
								SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN6__SWITCH_PIG_COFFEE_LOVE, 0);
							}
							else
							{
								// With only the empty cup, cup_empty plays. Its end restarts the
								// pig's drinking and returns to AtUnderRight.
								ShowONGoingAnimation();
							
								mPigCoffeeMovieClip.settings.wrapMode = GAFWrapMode.Once;
								mPigCoffeeMovieClip.setSequence("cup_empty", true);
							}
						}
						else
						{
							nextState = SCREEN_STATE.AtUnderRight;	
						}
						break;
				case SCREEN_STATE.SwitchPineAppleCoffee:
						// Swaps only start while the pineapple is on lady_idle. Otherwise the hero
						// rests at the left again.
						if(mPineAppleGAFMovieClip.currentSequence.name=="lady_idle")
						{
							ShowONGoingAnimation();
						
							if(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_FireCup))
							{
								mPineAppleCoffeeGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
								mPineAppleCoffeeGAFMovieClip.setSequence("cup_fire", true);
								
								mPineAppleGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
								mPineAppleGAFMovieClip.setSequence("fire", true);	
								
								// Unlike the pig swap, the fire cup is exchanged for the empty cup
								// right away.
								Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S5_FireCup);
								Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S5_EmptyCup);									
							
								Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s6_pineApple_fire);
								
								SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN6__SWITCH_PINEAPPLE_COFFEE_FIRE, 0);
							}
							else if(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_LoveCup))
							{
								mPineAppleCoffeeGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
								mPineAppleCoffeeGAFMovieClip.setSequence("cup_Love", true);
								
								mPineAppleGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
								mPineAppleGAFMovieClip.setSequence("love", true);
								
								mBunneGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
								mBunneGAFMovieClip.setSequence("bunny_love", true);
							
								Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s6_pineApple_love);
							
								SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN6__SWITCH_PINEAPPLE_COFFEE_LOVE, 0);
							}
							else
							{
								mPineAppleCoffeeGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
								mPineAppleCoffeeGAFMovieClip.setSequence("cup_empty", true);
							}	
						}
						else
						{
							nextState = SCREEN_STATE.AtUnderLeft;		
						}
						break;
				// Steps one position back toward the room, using the state being left. From the
				// center or left it chains into the walk toward the right, and AtUnderRight then
				// continues out because the destination is Out.
				case SCREEN_STATE.GoBackRightFromUnder:
					ShowONGoingAnimation();
					
					if(mState==SCREEN_STATE.AtUnderRight)
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("back", true);	
						
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s6_hero_back);
					}
					else if(mState==SCREEN_STATE.AtUnderCenter)
					{
						nextState = SCREEN_STATE.GoUnderRight;	
					}
					else if(mState==SCREEN_STATE.AtUnderLeft)
					{
						nextState = SCREEN_STATE.GoUnderCenter;	
					}
					break;
				case SCREEN_STATE.TakeBirdHead:
						ShowONGoingAnimation();
					
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("takeBird", true);
					
						// The head is hidden at once. BirdHeadOnFloor is cleared when the hero's
						// takeBird ends.
						mBirdHeadMovieClip.gameObject.SetActive(false);
					
						Singleton<GameManager>.Instance.screen6State.TookBirdHead = true;
					
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s6_hero_takeBird);
					
						SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN6__TAKE_BIRD_HEAD, 0);
						break;
				// From Right it walks to the center, and from Left it walks back. From Out it goes
				// under first and AtUnderRight continues, because the destination is Center or
				// Left.
				case SCREEN_STATE.GoUnderCenter:
						ShowONGoingAnimation();
					
						if(mUnderDeskPosition==UnderDesk.Right)
						{
							mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
							mHeroGAFMovieClip.setSequence("toUnder2", true);
						}
						else if(mUnderDeskPosition==UnderDesk.Left)
						{
							mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
							mHeroGAFMovieClip.setSequence("under3back", true);
							
							Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s6_hero_under);
						}
						else if(mUnderDeskPosition==UnderDesk.Out)
						{
							nextState = SCREEN_STATE.GoUnderRight;	
						}
						break;
				case SCREEN_STATE.AtUnderCenter:
						TurnOffAllMarks();
						
						mUnderDeskPosition = UnderDesk.Center;
						
						mUIDeskLeftImage.SetActive(true);
						mUIDeskRightImage.SetActive(true);
						mUIBackFromUnder.SetActive(true);
						
						// The pen hotspot is shown only while the pen lies on the floor and is not
						// yet carried.
						mUIPenPositionImage.SetActive(Singleton<GameManager>.Instance.screen6State.PenIsDown && !Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S6_Pen));
					
						mUIBunnyImage.SetActive(!Singleton<GameManager>.Instance.screen6State.CandyIsDown && Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S6_Worm));
					
						if(mUnderDeskDestimation==UnderDesk.Left)
						{
							nextState = SCREEN_STATE.GoUnderLeft;	
						}
						else if(mUnderDeskDestimation==UnderDesk.Right)
						{
							nextState = SCREEN_STATE.GoUnderRight;	
						}
						else if(mUnderDeskDestimation==UnderDesk.Out)
						{
							nextState = SCREEN_STATE.GoUnderRight;	
						}
						else
						{
							HideOnGoingAnimation();
						}
						break;
				case SCREEN_STATE.AtUnderLeft:
						TurnOffAllMarks();
						
						mUnderDeskPosition = UnderDesk.Left;
						
						// The board is offered after the pineapple falls in love and until the
						// party starts.
						mUIBoardImage.SetActive(Singleton<GameManager>.Instance.screen6State.pineapple_in_love && !Singleton<GameManager>.Instance.screen6State.partyIsOn);
						mUIBackFromUnder.SetActive(true);
						mUIDeskRightImage.SetActive(true);
						mUIDeskCenterImage.SetActive(true);
						mUIExitLeftImage.SetActive(true);
					
						mUIPineappleCupImage.SetActive(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_EmptyCup) || Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_FireCup) ||
						                             Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_LoveCup));
					
						mUICandyImage.SetActive(Singleton<GameManager>.Instance.screen6State.CandyIsDown && !Singleton<GameManager>.Instance.screen6State.TookCandy);
						
						mUIBunnyImage.SetActive(!Singleton<GameManager>.Instance.screen6State.CandyIsDown && Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S6_Worm));
					
						mUILeafPositionImage.SetActive(Singleton<GameManager>.Instance.screen6State.LeafIsDown && !Singleton<GameManager>.Instance.screen6State.TookLeaf);
					
						HideOnGoingAnimation();
						
						// A pending bunny tap from another position is carried out now that the
						// hero is at the left.
						if(mStateWaitingToPutCandyOnBunny)
						{
							mStateWaitingToPutCandyOnBunny = false;
							nextState = SCREEN_STATE.PutWormNearBunney;	
						}
						break;
				// Unlike its neighbours, it steps by the previous state rather than
				// mUnderDeskPosition. Only AtUnderCenter plays the final walk, and other states
				// not listed start nothing.
				case SCREEN_STATE.GoUnderLeft:
						ShowONGoingAnimation();
					
						if(mState==SCREEN_STATE.ReadyOnRightSide)
						{
							nextState = SCREEN_STATE.GoUnderRight;	
						}
						else if(mState==SCREEN_STATE.AtUnderRight)
						{
							nextState = SCREEN_STATE.GoUnderCenter;	
						}
						else if(mState==SCREEN_STATE.AtUnderCenter)
						{
							mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
							mHeroGAFMovieClip.setSequence("toUnder3", true);
							
							Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s6_hero_under);
						}
						break;
				case SCREEN_STATE.TakePen:
						ShowONGoingAnimation();
					
						mPenGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						// The pen clip's takePen end adds the pen and returns to AtUnderCenter.
						mPenGAFMovieClip.setSequence("takePen", true);
					
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s6_pan_takePen);
						
						SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN6__TAKE_PEN, 0);
						break;
				case SCREEN_STATE.TakeLeaf:
						ShowONGoingAnimation();
					
						mLeafGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mLeafGAFMovieClip.setSequence("takeLeaf", true);
					
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s6_leaf_takeLeaf);
					
						SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN6__TOOK_LEAF, 0);
						break;
				case SCREEN_STATE.ExitFan:
						ShowONGoingAnimation();
					
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						// toIdle ends in ReadyOnRightSide. The fan speed and timers are left as
						// they are.
						mHeroGAFMovieClip.setSequence("toIdle", true);
						break;
				case SCREEN_STATE.PutWormNearBunney:
						ShowONGoingAnimation();
					
						mBunneGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mBunneGAFMovieClip.setSequence("bunny_worm", true);
					
						mCandyGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mCandyGAFMovieClip.setSequence("bunny_worm", true);
					
						// These run at tap time. The worm is used up and CandyIsDown hides the
						// bunny hotspot and enables the candy hotspot.
						Singleton<GameManager>.Instance.screen6State.CandyIsDown = true;
						Singleton<GameManager>.Instance.screen6State.WormUsedOnBunny = true;
						Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S6_Worm);
					
						Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s6_bunny_bunny_worm, false, 0.5f, 1f);
					
						SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN6__WORM_NEAR_BUNNY, 0);
						break;
				case SCREEN_STATE.TakeCandy:
						ShowONGoingAnimation();
					
						mCandyGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mCandyGAFMovieClip.setSequence("takeCandy", true);
					
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s6_candy_takeCandy);
					
						SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN6__TAKE_CANDY, 0);
						break;
				case SCREEN_STATE.BoardClick:
						ShowONGoingAnimation();
					
						// With the pen, the board switches and its end starts HappyEnding. Without
						// it, the hero jumps to the out position and plays outNeedPen, whose end
						// brings him back.
						if(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S6_Pen))
						{
							mBoardGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
							mBoardGAFMovieClip.setSequence("board_switch", true);	
						
							Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s6_board_boardSwitch);
						
							SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN6__BOARD_SWITCH, 0);
						}
						else
						{
							mHeroGAFMovieClip.gameObject.transform.localPosition = mHeroOutPosition;
						
							mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
							mHeroGAFMovieClip.setSequence("outNeedPen", true);	
						}
						break;
				// Four characters play "good", and each switches to a dance loop when it ends. The
				// pig's end also spawns confetti and returns control at the left.
				case SCREEN_STATE.HappyEnding:
						ShowONGoingAnimation();
					
						mBunneGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mBunneGAFMovieClip.setSequence("good", true);
					
						mPigGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mPigGAFMovieClip.setSequence("good", true);
					
						mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mBirdGAFMovieClip.setSequence("good", true);
					
						mCarrotGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mCarrotGAFMovieClip.setSequence("good", true);
					
						Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S6_Birdhead);
					
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s6_party_music_start);			

						Singleton<ScreensManager>.Instance.EnableSelfieImage(true, 3);
					
						// The party music starts 0.9 s after the start jingle.
						StartCoroutine(StartPartyMusicDelayed());		
					
						ShowHintsBlinkIn(10);
						break;
				case SCREEN_STATE.ExitLeftClick:
						ShowONGoingAnimation();
					
						// A dancing pig means the party is on, so the hero takes the final exit,
						// out3.
						bool extraDanceing = (mPigGAFMovieClip.currentSequence.name=="dance");
						if(extraDanceing)
						{
							Singleton<ScreensManager>.Instance.EnableSelfieImage(false);
						
							mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
							mHeroGAFMovieClip.setSequence("out3", true);
						}
						else if(Singleton<GameManager>.Instance.screen6State.pineapple_in_love)
						{
							mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
							mHeroGAFMovieClip.setSequence("out2", true);
						
							mBunneGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
							mBunneGAFMovieClip.setSequence("bunny_love_angry", true);
						
							Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s6_hero_out_out2);
						}
						else
						{
							mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
							mHeroGAFMovieClip.setSequence("out1", true);
						}
					
						// Applied after the branch, so every exit starts from the same offset
						// point.
						mHeroGAFMovieClip.gameObject.transform.localPosition = mHeroOutPosition;
						
						break;
			}
			
			
			// Assigned before the chained call, so the follow-up state sees newState as the
			// previous state.
			mState = newState;
			
			// Rechecked on every change, including the in-between states of a chain.
			CheckPicHintActivation();
			CheckBHintActivation();
			
			// Chains are short because each step either starts an animation or moves one position
			// toward the target.
			if(nextState!=SCREEN_STATE.None)
			{
				SetState(nextState);
			}
		}
	}
	
	/// <summary>
	/// Waits 0.9 s so the party loop starts after the start jingle played in HappyEnding.
	/// </summary>
	IEnumerator StartPartyMusicDelayed()
	{
		yield return new WaitForSeconds(0.9f);
		
		Singleton<AudioManager>.Instance.PlayPartyMusicScreen(1f);
	}
	
	/// <summary>
	/// Routes a tapped hotspot to a state change. Objects are compared with Equals and the first
	/// match wins. Desk and back taps store the destination before the state change, because the
	/// AtUnder* entries read it to keep walking.
	/// </summary>
	public override void OnUIPress(GameObject UIObject) 
	{
		if(UIObject.Equals(mUIWormImage))
		{
			SetState(SCREEN_STATE.TakeWorm);
		}
		else if(UIObject.Equals(mUIBookImage))
		{
			SetState(SCREEN_STATE.ShowBook);
		}
		else if(UIObject.Equals(mUIFanImage))
		{
			SetState(SCREEN_STATE.FanOperation);
		}
		else if(UIObject.Equals(mUIBackFromUnder))
		{
			mUnderDeskDestimation = UnderDesk.Out;
			SetState(SCREEN_STATE.GoBackRightFromUnder);
		}
		else if(UIObject.Equals(mUIDeskRightImage))
		{
			mUnderDeskDestimation = UnderDesk.Right;
			SetState(SCREEN_STATE.GoUnderRight);
		}
		else if(UIObject.Equals(mUIDeskCenterImage))
		{
			mUnderDeskDestimation = UnderDesk.Center;
			SetState(SCREEN_STATE.GoUnderCenter);
		}
		else if(UIObject.Equals(mUIDeskLeftImage))
		{
			mUnderDeskDestimation = UnderDesk.Left;
			SetState(SCREEN_STATE.GoUnderLeft);
		}
		else if(UIObject.Equals(mUILightPositionImage))
		{
			SetState(SCREEN_STATE.LightAction);
		}
		else if(UIObject.Equals(mUIGoToRightScreenImage))
		{
			SetState(SCREEN_STATE.GoToRightScreen);
		}
		else if(UIObject.Equals(mUIPigCoffeeImage))
		{
			SetState(SCREEN_STATE.SwitchPigCoffee);
		}
		else if(UIObject.Equals(mUIBirdHeadPositinImage))
		{
			SetState(SCREEN_STATE.TakeBirdHead);
		}
		else if(UIObject.Equals(mUIPenPositionImage))
		{
			SetState(SCREEN_STATE.TakePen);
		}
		else if(UIObject.Equals(mUILeafPositionImage))
		{
			SetState(SCREEN_STATE.TakeLeaf);
		}
		else if(UIObject.Equals(mUIExitFanImage))
		{
			SetState(SCREEN_STATE.ExitFan);
		}
		else if(UIObject.Equals(mUIBunnyImage))
		{
			// From the room, the right or the center, the hero is sent left with the worm drop
			// queued. At the left the drop happens at once, and in other states the tap is
			// ignored.
			if(mState==SCREEN_STATE.AtUnderRight || mState==SCREEN_STATE.AtUnderCenter || mState==SCREEN_STATE.ReadyOnRightSide)
			{
				mUnderDeskDestimation = UnderDesk.Left;
				mStateWaitingToPutCandyOnBunny = true;
				SetState(SCREEN_STATE.GoUnderLeft);
			}
			else if(mState==SCREEN_STATE.AtUnderLeft)
			{
				SetState(SCREEN_STATE.PutWormNearBunney);	
			}
		}
		else if(UIObject.Equals(mUICandyImage))
		{
			SetState(SCREEN_STATE.TakeCandy);
		}
		else if(UIObject.Equals(mUIPineappleCupImage))
		{
			SetState(SCREEN_STATE.SwitchPineAppleCoffee);
		}
		else if(UIObject.Equals(mUIBoardImage))
		{
			SetState(SCREEN_STATE.BoardClick);
		}
		else if(UIObject.Equals(mUIExitLeftImage))
		{
			SetState(SCREEN_STATE.ExitLeftClick);
		}
	}
	
	/// <summary>
	/// Starts when the pineapple's flight ends with the leaf still up. After 2 s the leaf is shot
	/// off and the carrot switches to its leaf-scared sequence.
	/// </summary>
	IEnumerator HitCarrotLeafWithFire()
	{
		yield return new WaitForSeconds(2f);
		
		mLeafGAFMovieClip.gameObject.SetActive(true);
		
		mLeafGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
		mLeafGAFMovieClip.setSequence("shot_leaf", true);
		
		mCarrotGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
		mCarrotGAFMovieClip.setSequence("scared_leaf", true);
		
		// Setting this flag stops later pineapple flights from starting the coroutine again. It
		// also switches the carrot to its leaf variants.
		Singleton<GameManager>.Instance.screen6State.LeafIsDown = true;
		
		SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN6__CARROT_JUMP_DURING_FIRE, 0);
	}	
	
	/// <summary>
	/// Book canvas callback. BookIsClosed restores the hint buttons and returns to
	/// ReadyOnRightSide.
	/// </summary>
	private void OnBookClosed()
	{
		SetState(SCREEN_STATE.BookIsClosed);
	}
	
	/// <summary>
	/// Returns the first hint whose condition matches, in puzzle order, or 0 if none does. For
	/// example, holding the bird head with the light closed gives NEED_OPEN_LIGHT, unless the pig
	/// fire step still applies first.
	/// </summary>
	public override int GetPicHintIndex(bool activated)
	{
		int hintPicId = 0;
		if(Singleton<GameManager>.Instance.screen5State.FireIsActivatedInMachine &&
		   !Singleton<GameManager>.Instance.screen6State.TookBirdHead &&
		   !Singleton<GameManager>.Instance.screen6State.UsedFireCupOnPig)
		{
			hintPicId = HintsManager.SCREEN6__SWITCH_PIG_COFFEE;
		}
		else if( Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S6_Birdhead) &&
		   !Singleton<GameManager>.Instance.screen6State.LightWasOpen)
		{
			hintPicId = HintsManager.SCREEN6__NEED_OPEN_LIGHT;
		}
		else if(Singleton<GameManager>.Instance.screen6State.LightWasOpen &&
		   !Singleton<GameManager>.Instance.screen6State.PutLightBolb)
		{
			hintPicId = HintsManager.SCREEN6__NEED_PUT_LIGHT_BULB;
		}
		else if(Singleton<GameManager>.Instance.screen6State.PutLightBolb && 
		   !Singleton<GameManager>.Instance.screen6State.FlyIsOut)
		{
			hintPicId = HintsManager.SCREEN6__FLY_TO_LIGHT;
		}
		else if(!Singleton<GameManager>.Instance.screen6State.WormUsedOnBunny)
		{
			hintPicId = HintsManager.SCREEN6__BUNNEY_NEED_WORM;
		}
		else if(Singleton<GameManager>.Instance.screen6State.UsedFanForFirstTime &&
		   Singleton<GameManager>.Instance.screen6State.CarrotHoldingPen)
		{
			hintPicId = HintsManager.SCREEN6__MAKE_FLY_GO_TO_CARROT;
		}
		else if(Singleton<GameManager>.Instance.screen5State.LoveIsActivatedInMachine &&
		   !Singleton<GameManager>.Instance.screen6State.pineapple_in_love)
		{
			hintPicId = HintsManager.SCREEN6__SWITCH_PINEAPPLE_COFFEE;
		}
		else if(Singleton<GameManager>.Instance.screen6State.pineapple_in_love && 
				Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S6_Pen))
		{
			hintPicId = HintsManager.SCREEN6__SWITCH_BOARD;
		}
		
		return hintPicId;
	}
}
