/*
 * Runs one game screen as a state machine and hosts a picture-pairing TV minigame on it. Hotspot
 * presses in OnUIPress pick a SCREEN_STATE, and SetState starts the matching hero and prop GAF
 * animations. The on_stop_play callbacks registered in Start then update the shared GameManager
 * screen state and return the hero to one of the Idle states when a sequence finishes.
 * OnStartScreen rebuilds the props' poses from that persisted state each time the screen is shown.
 * The minigame runs as chained coroutines: StartTVGame picks four riddles,
 * ShowTVGameRiddleSequence reveals them, PlayTVGame judges a pair of picks, and
 * ShowWinLoseSequence advances a round or restarts the game.
 */
using System.Collections;
using UnityEngine;

public class Screen38Manager : ScreenBaseScript
{
	/// <summary>
	/// Count of picture sprites loaded in Start. Riddle values are 1-based picture numbers in the
	/// range 1 to 54, so every lookup subtracts one.
	/// </summary>
	private static int NUMBER_OF_PIC_TYPES_IN_TV_GAME = 54;
	/// <summary>
	/// TVs 0 and 1 show the clue pair, and TVs 2 to 7 are the selectable ones that get press
	/// buttons.
	/// </summary>
	private static int NUMBER_OF_TVS_IN_GAME = 8;

	/// <summary>
	/// Idle, Idle2 and Idle3 are the resting positions that wait for input. Every other state plays
	/// a one-shot animation and is left through the hero or hook on_stop_play callback. SetState
	/// ignores a request for the state it is already in.
	/// </summary>
	private enum SCREEN_STATE
	{
		None,
		OpenAnimation,
		Idle,
		TakeFish,
		HookAction,
		AnchorAction,
		ButtonAction,
		Idle2,
		DoorAction,
		GoIdle1,
		PushTV,
		Idle3,
		EnterFromCave,
		GoTop,
		LeftButtonPress
	}

	// Screen State
	private SCREEN_STATE mState;

	// Animations
	private GAF.Core.GAFBakedMovieClip mHeroGAFMovieClip;
	private GAF.Core.GAFBakedMovieClip mDoorGAFMovieClip;
	private GAF.Core.GAFBakedMovieClip mFishGAFMovieClip;
	private GAF.Core.GAFBakedMovieClip mHookGAFMovieClip;
	private GAF.Core.GAFBakedMovieClip mBubblesGAFMovieClip;
	private GAF.Core.GAFBakedMovieClip mAnchorGAFMovieClip;

	// TV Game
	private readonly int[][] mTVRiddles = {
		new[] {  1,  3, 17, 18, 19, 16, 14, 15, 14, 15 },
		new[] {  5,  4,  9, 10, 11, 13, 12, 41, 12, 41 },
		new[] {  1,  2, 18,  8, 17, 19,  6,  7,  6,  7 },
		new[] { 21, 22, 23, 24, 25, 26, 27, 28, 27, 28 },
		new[] { 11, 21, 12, 25, 34, 33, 27, 20, 27, 20 },
		new[] { 29, 30, 32, 33, 43, 44,  1, 31,  1, 31 },
		new[] { 37, 38, 41, 12, 28, 42, 39, 40, 39, 40 },
		new[] { 35, 36, 12, 26, 45, 46, 34, 33, 34, 33 },
		new[] { 47, 48, 53, 54, 51, 52, 49, 50, 49, 50 },
	};
	/// <summary>
	/// Holds picture sprites by riddle value minus one. Each mTVRiddles row holds ten picture
	/// numbers: slots 0 and 1 go on the two clue TVs, slots 2 to 7 go on the six selectable TVs,
	/// and slots 8 and 9 repeat the two pictures that form the correct answer. Rows 0 to 2 are the
	/// easy first-round pool and rows 3 to 8 the later-round pool.
	/// </summary>
	private static Sprite[] mTVGameSprites;
	private static Sprite mTVGameXBig;
	private static Sprite mTVGameVBig;
	private static Sprite mTVGameVSmallWhite;
	private static Sprite mTVGameVSmallBlack;
	public static Sprite mTVBKWhite;
	public static Sprite mTVBKBlack;
	private Screen38TVScript[] mTVGameScripts;
	private GameObject[] mTVGameButtons;
	/// <summary>
	/// Current round, 0 to 3. It indexes both mTVGameCurrentRiddels and the mTVGameVs progress
	/// marks.
	/// </summary>
	private int mTVGameCurrentStep;
	/// <summary>
	/// The four riddles of the current game. These reference rows of mTVRiddles directly, so the
	/// in-place shuffle in StartTVGame reorders the stored rows too.
	/// </summary>
	private int[][] mTVGameCurrentRiddels;
	/// <summary>
	/// -1 means no TV is picked yet; otherwise this holds the TV index of the first pick of a pair.
	/// </summary>
	private int mTVGameFirstSelectedIndex;
	/// <summary>
	/// Four small progress marks, one per round. They are set to black when a game starts and turn
	/// white as each round is won.
	/// </summary>
	private SpriteRenderer[] mTVGameVs;

	// UI
	private GameObject mUIFishImage;
	private GameObject mUIHookImage;
	private GameObject mUIAnchoreImage;
	private GameObject mUIButtonImage;
	private GameObject mUIDoorImage;
	/// <summary>
	/// Visible while the hero holds the hook in Idle, and in Idle2 and Idle3. OnUIPress maps it to
	/// dropping the hook or to walking back to Idle.
	/// </summary>
	private GameObject mUIHeroFirstPlace;
	private GameObject mUITVOnFloor;
	private GameObject mUITop;
	private GameObject mUILeftButton;

	// State vars
	private bool mStateHoldingHook;
	/// <summary>
	/// Set when the left button is pressed while the hero first has to drop the hook or walk back.
	/// It is consumed when Idle is next entered, which then chains into LeftButtonPress.
	/// </summary>
	private bool mStatePendingLeftButtonPress;
	/// <summary>
	/// Not stored in GameManager, so it starts false on every Start. The wonTVGame flag is what
	/// keeps the left button hidden across visits.
	/// </summary>
	private bool mStateScreensTurnedOn;

	private void Start()
	{
		mScreenIndex = 39;
		InitBaseScript();

		// Hotspots are looked up by scene object name. OnUIPress compares the pressed object
		// against these references, so the scene names must match exactly.
		mUIFishImage = GameObject.Find("UI_38FishImage");
		mUIHookImage = GameObject.Find("UI_38HookImage");
		mUIAnchoreImage = GameObject.Find("UI_38AnchoreImage");
		mUIButtonImage = GameObject.Find("UI_38ButtonImage");
		mUIDoorImage = GameObject.Find("UI_38DoorImage");
		mUIHeroFirstPlace = GameObject.Find("UI_38HeroFirstPlaceImage");
		mUITVOnFloor = GameObject.Find("UI_38TVOnFloor");
		mUITop = GameObject.Find("UI_38TopImage");
		mUILeftButton = GameObject.Find("UI_38LeftButtonImage");

		// TV Game
		mTVGameSprites = new Sprite[NUMBER_OF_PIC_TYPES_IN_TV_GAME + 2];
		for (int i = 0; i < NUMBER_OF_PIC_TYPES_IN_TV_GAME; i++)
		{
			// D4 pads the number to four digits, giving icon_0001 to icon_0054. Slot i holds
			// picture number i + 1.
			mTVGameSprites[i] = Resources.Load<Sprite>("TVGame/icon_" + (i + 1).ToString("D4"));
		}
		mTVBKWhite = Resources.Load<Sprite>("TVGame/icon_BG");
		mTVBKBlack = Resources.Load<Sprite>("TVGame/icon_BG2");
		mTVGameVBig = Resources.Load<Sprite>("TVGame/v_x_0001");
		mTVGameXBig = Resources.Load<Sprite>("TVGame/v_x_0002");
		mTVGameVSmallBlack = Resources.Load<Sprite>("TVGame/v_0001");
		mTVGameVSmallWhite = Resources.Load<Sprite>("TVGame/v_0002");
		mTVGameVs = new SpriteRenderer[4];
		for (int i = 0; i < mTVGameVs.Length; i++)
		{
			// Looks up the four round markers TVGameV1 to TVGameV4 in the scene.
			mTVGameVs[i] = GameObject.Find("TVGameV" + (i + 1).ToString()).GetComponent<SpriteRenderer>();
		}
		mTVGameScripts = new Screen38TVScript[NUMBER_OF_TVS_IN_GAME];
		mTVGameButtons = new GameObject[NUMBER_OF_TVS_IN_GAME];
		for (int i = 0; i < NUMBER_OF_TVS_IN_GAME; i++)
		{
			var tvGameGO = GameObject.Find("TV" + (i + 1).ToString() + "Pic");
			mTVGameScripts[i] = tvGameGO.GetComponent<Screen38TVScript>();
			// Every TV starts closed; ShowTVGameRiddleSequence opens them when a riddle is
			// revealed.
			mTVGameScripts[i].CloseTV();
			// Only TVs 3 to 8 have button objects, so entries 0 and 1 of mTVGameButtons stay null.
			// This is why every button loop starts at index 2. The buttons start hidden until a
			// riddle has been fully revealed.
			if (i > 1)
			{
				mTVGameButtons[i] = GameObject.Find("DT_ns38_TV" + (i + 1).ToString() + "Image");
				mTVGameButtons[i].SetActive(false);
			}
		}

		// Animations
		mHeroGAFMovieClip = GameObject.Find("hero38c_baked").GetComponent<GAF.Core.GAFBakedMovieClip>();
		mDoorGAFMovieClip = GameObject.Find("door38_baked").GetComponent<GAF.Core.GAFBakedMovieClip>();
		mFishGAFMovieClip = GameObject.Find("fish38_baked").GetComponent<GAF.Core.GAFBakedMovieClip>();
		mHookGAFMovieClip = GameObject.Find("hook38a_baked").GetComponent<GAF.Core.GAFBakedMovieClip>();
		mBubblesGAFMovieClip = GameObject.Find("bubbles38_baked").GetComponent<GAF.Core.GAFBakedMovieClip>();
		mAnchorGAFMovieClip = GameObject.Find("anchor38_baked").GetComponent<GAF.Core.GAFBakedMovieClip>();

		// Only the end of the hook's fish3 sequence is handled here. It puts both hero and hook
		// back into looping idles and returns to Idle.
		mHookGAFMovieClip.on_stop_play += (GAFInternal.Core.IGAFMovieClip movieClip) =>
		{
			// The name of the sequence that just stopped decides which branch below runs.
			string justFinishedSequence = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());

			if (justFinishedSequence == "fish3")
			{
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mHeroGAFMovieClip.setSequence("idle", true);
				mHookGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mHookGAFMovieClip.setSequence("idle_fish", true);
				SetState(SCREEN_STATE.Idle);
			}
		};

		mHeroGAFMovieClip.on_stop_play += (GAFInternal.Core.IGAFMovieClip movieClip) =>
		{
			string justFinishedSequence = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
			// The entry animation and both walk-backs, from Idle2 and from Idle3, all settle the
			// hero into Idle.
			if (justFinishedSequence == "open" || justFinishedSequence == "idle2_idle1" || justFinishedSequence == "idle3_idle1")
			{
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mHeroGAFMovieClip.setSequence("idle", true);
				SetState(SCREEN_STATE.Idle);
			}
			else if (justFinishedSequence == "take_tape")
			{
				// The tape is granted only when take_tape finishes. The hook renderer, hidden in
				// HookAction while the hero animation carries it, is re-shown here.
				Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S38_Tape);
				Singleton<GameManager>.Instance.screen38State.tookTape = true;

				mHookGAFMovieClip.GetComponent<Renderer>().enabled = true;
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mHeroGAFMovieClip.setSequence("idle", true);
				mHookGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				mHookGAFMovieClip.setSequence("idle2", false);
				SetState(SCREEN_STATE.Idle);
			}
			else if (justFinishedSequence == "fish1" || justFinishedSequence == "fish2")
			{
				// fish1 started from Idle and returns to Idle, while fish2 started from Idle2
				// returns to Idle2. In the Idle2 case SetState then replaces the idle loop set
				// here with idle2.
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mHeroGAFMovieClip.setSequence("idle", true);
				mFishGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mFishGAFMovieClip.setSequence("idle1", true);
				SetState(justFinishedSequence == "fish1" ? SCREEN_STATE.Idle : SCREEN_STATE.Idle2);
			}
			else if (justFinishedSequence == "take_hook")
			{
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mHeroGAFMovieClip.setSequence("idle_hook", true);
				// Holding the hook changes the Idle hotspots: the anchor and hero-first-place
				// hotspots appear, and the top, button and fish hotspots hide.
				mStateHoldingHook = true;
				SetState(SCREEN_STATE.Idle);
			}
			else if (justFinishedSequence == "leave_hook")
			{
				mStateHoldingHook = false;
				// Dropping the hook also clears the fishermanIsStuck flag on the shared
				// screen35State.
				Singleton<GameManager>.Instance.screen35State.fishermanIsStuck = false;
				mHookGAFMovieClip.GetComponent<Renderer>().enabled = true;
				mHookGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				mHookGAFMovieClip.setSequence("idle2", false);
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mHeroGAFMovieClip.setSequence("idle", true);
				SetState(SCREEN_STATE.Idle);
			}
			else if (justFinishedSequence == "hook_anchor")
			{
				mStateHoldingHook = false;
				// anchorHooked_ForHints is only ever set here, while anchorHooked is cleared again
				// by leave_anchor. GetPicHintIndex reads the former, so the connect-hook hint
				// stops for good after the first hooking.
				Singleton<GameManager>.Instance.screen38State.anchorHooked = true;
				Singleton<GameManager>.Instance.screen38State.anchorHooked_ForHints = true;
				mHookGAFMovieClip.GetComponent<Renderer>().enabled = true;
				// This choice of hook loop is repeated in OnStartScreen, so the pose matches when
				// the screen is shown again.
				if (Singleton<GameManager>.Instance.screen35State.fishermanIsStuck)
				{
					mHookGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
					mHookGAFMovieClip.setSequence("idle4", true);
				}
				else
				{
					mHookGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
					mHookGAFMovieClip.setSequence("idle3", false);
				}
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mHeroGAFMovieClip.setSequence("idle", true);
				SetState(SCREEN_STATE.Idle);
			}
			else if (justFinishedSequence == "leave_anchor")
			{
				Singleton<GameManager>.Instance.screen38State.anchorHooked = false;
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mHeroGAFMovieClip.setSequence("idle_hook", true);
				mStateHoldingHook = true;
				SetState(SCREEN_STATE.Idle);
			}
			else if (justFinishedSequence == "open_door1")
			{
				// The door opened by the button leaves the hero in the Idle2 position.
				SetState(SCREEN_STATE.Idle2);
			}
			else if (justFinishedSequence == "idle2_door")
			{
				// idle2_door closes the door and returns the hero to Idle.
				SetState(SCREEN_STATE.Idle);
			}
			else if (justFinishedSequence == "worm")
			{
				// Putting the worm on the hook sets fishOnHook and moves TVState to OnFloor
				// together, and the worm is taken from the inventory.
				Singleton<GameManager>.Instance.screen38State.fishOnHook = true;
				Singleton<GameManager>.Instance.screen38State.TVState = GameManager.Screen38State.TVStateEnum.OnFloor;
				Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S36_Worm);
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mHeroGAFMovieClip.setSequence("idle", true);
				mHookGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mHookGAFMovieClip.setSequence("idle_fish", true);
				SetState(SCREEN_STATE.Idle);
			}
			else if (justFinishedSequence == "open_door2")
			{
				// Pushing the TV onto the button sets TVState to OnButton and leaves the hero in
				// Idle3.
				Singleton<GameManager>.Instance.screen38State.TVState = GameManager.Screen38State.TVStateEnum.OnButton;
				SetState(SCREEN_STATE.Idle3);
			}
			else if (justFinishedSequence == "idle3_cave" || justFinishedSequence == "idle1_cave")
			{
				// Both cave entries clear screen39State.needToShowEyeEntrence before this screen
				// reports that it has finished.
				Singleton<GameManager>.Instance.screen39State.needToShowEyeEntrence = false;

				SendScreenFinishedEvent(false);
			}
			else if (justFinishedSequence == "cave_idle1" || justFinishedSequence == "press_button")
			{
				// SetState(Idle) runs before mStateScreensTurnedOn becomes true, so Idle still
				// shows the left button. The explicit hide two lines below corrects that.
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mHeroGAFMovieClip.setSequence("idle", true);
				SetState(SCREEN_STATE.Idle);
				mStateScreensTurnedOn = true;
				mUILeftButton.SetActive(false);
			}
			else if (justFinishedSequence == "idle1_out")
			{
				// Leaving from the top sets screen35State.enterFrom before the finished event is
				// sent with 36.
				Singleton<GameManager>.Instance.screen35State.enterFrom = GameManager.Screen35State.EnterFromEnum.Bottom;
				SendScreenFinishedEvent(false, 36);
			}
		};

		// The hotspot flags are reset before StartCommon runs.
		mStateHoldingHook = false;
		mStatePendingLeftButtonPress = false;
		mStateScreensTurnedOn = false;
		StartCommon();
	}

	// called when screen window is shown
	public override void OnStartScreen()
	{
		// Marks are handled first and then all turned off.
		HandleMarksOnUI();
		TurnOffAllMarks();
		mBackgroundImage.SetActive(true);

		// Restores the hook pose from persisted flags. Before the tape is taken the hook shows
		// idle1. After that, a fish on the hook takes priority over a hooked anchor, and otherwise
		// the hook loops idle2.
		if (Singleton<GameManager>.Instance.screen38State.tookTape)
		{
			if (Singleton<GameManager>.Instance.screen38State.fishOnHook)
			{
				mHookGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mHookGAFMovieClip.setSequence("idle_fish", true);
			}
			else if (Singleton<GameManager>.Instance.screen38State.anchorHooked)
			{
				if (Singleton<GameManager>.Instance.screen35State.fishermanIsStuck)
				{
					mHookGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
					mHookGAFMovieClip.setSequence("idle4", true);
				}
				else
				{
					mHookGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
					mHookGAFMovieClip.setSequence("idle3", false);
				}
			}
			else
			{
				mHookGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mHookGAFMovieClip.setSequence("idle2", true);
			}

			// The fish clip also shows where the TV is: Floating gives idle1, OnFloor gives idle2,
			// and any other value gives idle3 with the door clip posed at idle2.
			if (Singleton<GameManager>.Instance.screen38State.TVState == GameManager.Screen38State.TVStateEnum.Floating)
			{
				mFishGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mFishGAFMovieClip.setSequence("idle1", true);
			}
			else if (Singleton<GameManager>.Instance.screen38State.TVState == GameManager.Screen38State.TVStateEnum.OnFloor)
			{
				mFishGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mFishGAFMovieClip.setSequence("idle2", true);
			}
			else
			{
				mFishGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				mFishGAFMovieClip.setSequence("idle3", true);
				mDoorGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				mDoorGAFMovieClip.setSequence("idle2", true);
			}
		}
		else
		{
			mHookGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
			mHookGAFMovieClip.setSequence("idle1", true);
		}

		mAnchorGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
		// The anchor clip is frozen on idle2 when hooked and idle1 otherwise.
		mAnchorGAFMovieClip.setSequence(Singleton<GameManager>.Instance.screen38State.anchorHooked ? "idle2" : "idle1", false);

		// A game already won is redrawn with no waits between the revealed solutions.
		if (Singleton<GameManager>.Instance.screen38State.wonTVGame)
		{
			StartCoroutine(ShowTVGameFinalWinSequence(true));
		}

		// Chooses the entry animation. The first visit plays the open animation and sends the
		// enter event. Arrival from the cave plays cave_idle1, and arrival from the top plays the
		// open animation again. Any other enterFrom value leaves mState as it was.
		if (Singleton<GameManager>.Instance.screen38State.firstTimeOnScreen)
		{
			SetState(SCREEN_STATE.OpenAnimation);
			Singleton<GameManager>.Instance.screen38State.firstTimeOnScreen = false;

			SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN38__ENTER);
		}
		else if (Singleton<GameManager>.Instance.screen38State.enterFrom == GameManager.Screen38State.EnterFromEnum.Cave)
		{
			SetState(SCREEN_STATE.EnterFromCave);
		}
		else if (Singleton<GameManager>.Instance.screen38State.enterFrom == GameManager.Screen38State.EnterFromEnum.Top)
		{
			SetState(SCREEN_STATE.OpenAnimation);
		}

		Singleton<AudioManager>.Instance.PlayBackgroundMusicScreen();
	}

	/// <summary>
	/// Runs the entry actions of newState while mState still holds the previous state, since
	/// several cases pick their animation from where the hero is coming from. It then stores the
	/// new state, rechecks hint availability, and finally follows any chained state with a
	/// recursive call.
	/// </summary>
	private void SetState(SCREEN_STATE newState)
	{
		if (mState != newState)
		{
			Debug.Log("Screen state from: " + mState + " to: " + newState);

			// Filled only by the Idle case. It is applied after mState becomes Idle, so the
			// recursive call is a real change.
			var pendingState = SCREEN_STATE.None;

			switch (newState)
			{
				case SCREEN_STATE.OpenAnimation:
				{
					ShowONGoingAnimation();
					mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("open", true);
					Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s38_open);
				}
				break;

				case SCREEN_STATE.Idle:
				{
					HideOnGoingAnimation();

					// Show relevant UI objects
					mUIAnchoreImage.SetActive(mStateHoldingHook || Singleton<GameManager>.Instance.screen38State.anchorHooked);
					// Example: while the hook is held, the anchor and hero-first-place hotspots
					// show, and the top, button and fish hotspots hide. The hook hotspot stays
					// visible unless the anchor is hooked.
					mUIHeroFirstPlace.SetActive(mStateHoldingHook);
					mUIHookImage.SetActive(!Singleton<GameManager>.Instance.screen38State.anchorHooked);
					// The fish hotspot is hidden once the fish is on the hook, when fishGone is
					// set, or while the hook is held.
					mUIFishImage.SetActive(!Singleton<GameManager>.Instance.screen38State.fishOnHook && !mStateHoldingHook && !Singleton<GameManager>.Instance.screen38State.fishGone);
					mUIButtonImage.SetActive(Singleton<GameManager>.Instance.screen38State.TVState != GameManager.Screen38State.TVStateEnum.OnButton && !mStateHoldingHook);
					mUITVOnFloor.SetActive(Singleton<GameManager>.Instance.screen38State.TVState == GameManager.Screen38State.TVStateEnum.OnFloor);
					mUIDoorImage.SetActive(Singleton<GameManager>.Instance.screen38State.TVState == GameManager.Screen38State.TVStateEnum.OnButton);
					mUITop.SetActive(!mStateHoldingHook);
					// The left button stays hidden after the screens are turned on or the TV game
					// is won.
					mUILeftButton.SetActive(!mStateScreensTurnedOn && !Singleton<GameManager>.Instance.screen38State.wonTVGame);

					// Handle pending button press
					if (mStatePendingLeftButtonPress)
					{
						// The flag is cleared before chaining, so the chained LeftButtonPress
						// cannot request itself again.
						mStatePendingLeftButtonPress = false;
						pendingState = SCREEN_STATE.LeftButtonPress;
					}
				}
				break;

				case SCREEN_STATE.TakeFish:
				{
					ShowONGoingAnimation();
					// fish1 plays from Idle and fish2 from Idle2. The hero callback returns to the
					// state the fish action started from.
					if (mState == SCREEN_STATE.Idle)
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("fish1", true);
						mFishGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mFishGAFMovieClip.setSequence("fish1", true);
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s38_fish1);
					}
					if (mState == SCREEN_STATE.Idle2)
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("fish2", true);
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s38_fish2);
						mFishGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mFishGAFMovieClip.setSequence("fish2", true);
					}
				}
				break;

				case SCREEN_STATE.HookAction:
				{
					ShowONGoingAnimation();
					// Tries the hook actions in a fixed order: take the tape, pull up the fish,
					// drop a held hook, bait with a worm if one is carried, else pick up the hook.
					// Example: with the tape taken, no fish on the hook, the hook not held and a
					// worm in the inventory, the worm sequence plays.
					if (!Singleton<GameManager>.Instance.screen38State.tookTape)
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("take_tape", true);
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s38_take_tape);
						// The hook is hidden while the hero animation shows it, and the take_tape
						// callback shows it again.
						mHookGAFMovieClip.GetComponent<Renderer>().enabled = false;

						SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN38__TOOK_TAPE);
					}
					else if (Singleton<GameManager>.Instance.screen38State.fishOnHook)
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("fish3", true);
						mHookGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mHookGAFMovieClip.setSequence("fish3", true);
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s38_fish3);
					}
					else if (mStateHoldingHook)
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("leave_hook", true);
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s38_leave_hook);
						mHookGAFMovieClip.GetComponent<Renderer>().enabled = false;
					}
					else if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S36_Worm))
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("worm", true);
						mHookGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mHookGAFMovieClip.setSequence("worm", true);
						mFishGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mFishGAFMovieClip.setSequence("worm", true);
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s38_worm);

						SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN38__PUT_WORM);
					}
					else
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("take_hook", true);
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s38_take_hook);
						mHookGAFMovieClip.GetComponent<Renderer>().enabled = false;
					}
				}
				break;

				case SCREEN_STATE.AnchorAction:
				{
					ShowONGoingAnimation();
					// Toggles on anchorHooked, unhooking when it is set and hooking otherwise. The
					// leave_anchor and hook_anchor callbacks flip the flag and the held-hook
					// state.
					if (Singleton<GameManager>.Instance.screen38State.anchorHooked)
					{
						mHookGAFMovieClip.GetComponent<Renderer>().enabled = false;
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("leave_anchor", true);
						mAnchorGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mAnchorGAFMovieClip.setSequence("leave_anchor", true);
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s38_leave_anchor);
					}
					else
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("hook_anchor", true);
						mAnchorGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mAnchorGAFMovieClip.setSequence("hook_anchor", true);
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s38_hook_anchor);

						SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN38__CONNECT_HOOK);
					}
				}
				break;

				case SCREEN_STATE.ButtonAction:
				{
					ShowONGoingAnimation();
					mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					// The hero and door clips both play open_door1, and the hero callback then
					// moves to Idle2.
					mHeroGAFMovieClip.setSequence("open_door1", true);
					mDoorGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					mDoorGAFMovieClip.setSequence("open_door1", true);
					Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s38_open_door1);
				}
				break;

				case SCREEN_STATE.Idle2:
				{
					HideOnGoingAnimation();
					// Idle2 always offers the door and hero-first-place hotspots. Other hotspots
					// keep whatever Idle last set.
					mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
					mHeroGAFMovieClip.setSequence("idle2", true);
					mUIDoorImage.SetActive(true);
					mUIHeroFirstPlace.SetActive(true);
					mUILeftButton.SetActive(!mStateScreensTurnedOn && !Singleton<GameManager>.Instance.screen38State.wonTVGame);
					mUIFishImage.SetActive(!Singleton<GameManager>.Instance.screen38State.fishGone && !Singleton<GameManager>.Instance.screen38State.fishOnHook);
				}
				break;

				case SCREEN_STATE.DoorAction:
				{
					ShowONGoingAnimation();
					// From Idle3 or Idle the door leads into the cave and sends the enter-cave
					// event. From Idle2 it closes the door, and the callback returns to Idle.
					if (mState == SCREEN_STATE.Idle3)
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("idle3_cave", true);
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s38_idle3_cave);

						SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN38__ENTER_CAVE);
					}
					else if (mState == SCREEN_STATE.Idle)
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("idle1_cave", true);
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s38_idle1_cave);

						SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN38__ENTER_CAVE);
					}
					else if (mState == SCREEN_STATE.Idle2)
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("idle2_door", true);
						mDoorGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mDoorGAFMovieClip.setSequence("close", true);
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s38_idle2_door);
					}
				}
				break;

				case SCREEN_STATE.GoIdle1:
				{
					ShowONGoingAnimation();
					// Walks the hero back from Idle2, closing the door, or from Idle3. The
					// callback then enters Idle.
					if (mState == SCREEN_STATE.Idle2)
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("idle2_idle1", true);
						mDoorGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mDoorGAFMovieClip.setSequence("close", true);
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s38_idle2_idle1);
					}
					else if (mState == SCREEN_STATE.Idle3)
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("idle3_idle1", true);
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s38_idle3_idle1);
					}
				}
				break;

				case SCREEN_STATE.PushTV:
				{
					ShowONGoingAnimation();
					// The door clip reuses open_door1 while the hero and fish clips play
					// open_door2.
					mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("open_door2", true);
					mFishGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					mFishGAFMovieClip.setSequence("open_door2", true);
					mDoorGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					mDoorGAFMovieClip.setSequence("open_door1", true);
					Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s38_open_door2);

					SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN38__PUSH_TV_TO_BUTTON);
				}
				break;

				case SCREEN_STATE.Idle3:
				{
					HideOnGoingAnimation();
					// Idle3 is the hero's position after pushing the TV onto the button.
					mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
					mHeroGAFMovieClip.setSequence("idle3", true);
					mUIDoorImage.SetActive(true);
					mUIHeroFirstPlace.SetActive(true);
					mUIHeroFirstPlace.SetActive(true);
					mUILeftButton.SetActive(!mStateScreensTurnedOn && !Singleton<GameManager>.Instance.screen38State.wonTVGame);
				}
				break;

				case SCREEN_STATE.EnterFromCave:
				{
					ShowONGoingAnimation();
					// Played on arrival from the cave. Its callback turns the screens on, as after
					// press_button.
					mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("cave_idle1", true);
					Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s38_cave_idle1);
				}
				break;

				case SCREEN_STATE.GoTop:
				{
					ShowONGoingAnimation();
					// Its callback hands over to screen 36.
					mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("idle1_out", true);
					Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s38_idle1_out);
				}
				break;

				case SCREEN_STATE.LeftButtonPress:
				{
					ShowONGoingAnimation();
					mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					// The press animation and the game start run in parallel. StartTVGame waits
					// 0.45 s before revealing the first riddle.
					mHeroGAFMovieClip.setSequence("press_button", true);
					Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s38_ref_game_open);

					SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN38__START_TV_GAME);
					StartCoroutine(StartTVGame(true));
				}
				break;
			}

			// Assigned only after the switch, so the cases above can compare against the previous
			// state.
			mState = newState;

			// Hint availability is rechecked after every real state change, using the new state.
			CheckPicHintActivation();
			CheckBHintActivation();

			if (pendingState != SCREEN_STATE.None)
			{
				SetState(pendingState);
			}
		}
	}

	/// <summary>
	/// Maps each hotspot to a state request. Presses on other objects are ignored.
	/// </summary>
	public override void OnUIPress(GameObject UIObject)
	{
		if (UIObject.Equals(mUIFishImage))
		{
			SetState(SCREEN_STATE.TakeFish);
		}
		else if (UIObject.Equals(mUIHookImage))
		{
			SetState(SCREEN_STATE.HookAction);
		}
		else if (UIObject.Equals(mUIAnchoreImage))
		{
			SetState(SCREEN_STATE.AnchorAction);
		}
		else if (UIObject.Equals(mUIButtonImage))
		{
			SetState(SCREEN_STATE.ButtonAction);
		}
		else if (UIObject.Equals(mUIDoorImage))
		{
			SetState(SCREEN_STATE.DoorAction);
		}
		else if (UIObject.Equals(mUIHeroFirstPlace))
		{
			// In Idle this hotspot is shown only while the hook is held, so HookAction drops the
			// hook. In Idle2 or Idle3 the hero walks back to Idle instead.
			if (mState == SCREEN_STATE.Idle)
			{
				SetState(SCREEN_STATE.HookAction);
			}
			else
			{
				SetState(SCREEN_STATE.GoIdle1);
			}
		}
		else if (UIObject.Equals(mUITVOnFloor))
		{
			SetState(SCREEN_STATE.PushTV);
		}
		else if (UIObject.Equals(mUITop))
		{
			SetState(SCREEN_STATE.GoTop);
		}
		else if (UIObject.Equals(mUILeftButton))
		{
			// The button press is deferred when the hero must first drop the hook or walk back.
			// The animations started here end in Idle, and Idle then consumes
			// mStatePendingLeftButtonPress.
			if (mStateHoldingHook)
			{
				mStatePendingLeftButtonPress = true;
				SetState(SCREEN_STATE.HookAction);
			}
			else if (mState == SCREEN_STATE.Idle2 || mState == SCREEN_STATE.Idle3)
			{
				mStatePendingLeftButtonPress = true;
				SetState(SCREEN_STATE.GoIdle1);
			}
			else
			{
				SetState(SCREEN_STATE.LeftButtonPress);
			}
		}
	}

	/// <summary>
	/// Entry point for the TV buttons. The index is used both as the TV slot and as the riddle
	/// slot.
	/// </summary>
	public void OnUITVGamePress(int index)
	{
		PlayTVGame(index);
	}

	/// <summary>
	/// Builds a fresh game of four rounds. It runs on the first press and again after any lost
	/// round, so losing restarts from round 0 with new riddles.
	/// </summary>
	private IEnumerator StartTVGame(bool withDelay)
	{
		if (withDelay)
		{
			yield return new WaitForSeconds(0.45f);
		}

		mTVGameCurrentStep = 0;
		mTVGameCurrentRiddels = new int[4][];

		// The integer Random.Range excludes its upper bound, so one of the easy rows 0 to 2 is
		// chosen.
		int easySequenceIndex = Random.Range(0, 3);
		mTVGameCurrentRiddels[0] = mTVRiddles[easySequenceIndex];

		var mediumRiddlesIndexes = new[] { 3, 4, 5, 6, 7, 8 };
		// Nineteen random swaps shuffle the six later-round row numbers. Positions 1 to 3 are then
		// used, giving three distinct rows for rounds 1 to 3.
		for (int i = 1; i < 20; i++)
		{
			int rndIndex0 = Random.Range(0, mediumRiddlesIndexes.Length);
			int rndIndex1 = Random.Range(0, mediumRiddlesIndexes.Length);
			int ri = mediumRiddlesIndexes[rndIndex0];
			mediumRiddlesIndexes[rndIndex0] = mediumRiddlesIndexes[rndIndex1];
			mediumRiddlesIndexes[rndIndex1] = ri;
		}
		for (int i = 1; i < mTVGameCurrentRiddels.Length; i++)
		{
			mTVGameCurrentRiddels[i] = mTVRiddles[mediumRiddlesIndexes[i]];
		}

		for (int i = 0; i < mTVGameCurrentRiddels.Length; i++)
		{
			// Nineteen swaps with Random.Range(2, 8) shuffle only slots 2 to 7. The clue pair and
			// the answer slots 8 and 9 stay in place, so the answer values still match after the
			// shuffle.
			for (int j = 1; j < 20; j++)
			{
				int rnd0 = Random.Range(2, 8);
				int rnd1 = Random.Range(2, 8);
				int ri = mTVGameCurrentRiddels[i][rnd0];
				mTVGameCurrentRiddels[i][rnd0] = mTVGameCurrentRiddels[i][rnd1];
				mTVGameCurrentRiddels[i][rnd1] = ri;
			}
		}

		for (int i = 0; i < mTVGameVs.Length; i++)
		{
			// Every round marker is reset to black at the start of a game.
			mTVGameVs[i].sprite = mTVGameVSmallBlack;
		}

		StartCoroutine(ShowTVGameRiddleSequence());
	}

	/// <summary>
	/// Buttons stay disabled while the riddle is revealed: TV 0, then TV 1 after 0.05 s, a 0.5 s
	/// pause, then TVs 2 to 7 at 0.05 s intervals. Example: a value of 17 loads sprite slot 16,
	/// which is icon_0017.
	/// </summary>
	private IEnumerator ShowTVGameRiddleSequence()
	{
		Debug.Log("Starting game sequence " + mTVGameCurrentStep);
		TVGameSetButtonsEnable(false);
		int[] currentGameSqeuence = mTVGameCurrentRiddels[mTVGameCurrentStep];
		Sprite tvSprite = mTVGameSprites[currentGameSqeuence[0] - 1];
		mTVGameScripts[0].OpenTV();
		mTVGameScripts[0].SetPicSprite(tvSprite);
		yield return new WaitForSeconds(0.05f);
		tvSprite = mTVGameSprites[currentGameSqeuence[1] - 1];
		mTVGameScripts[1].OpenTV();
		mTVGameScripts[1].SetPicSprite(tvSprite);

		yield return new WaitForSeconds(0.5f);

		for (int i = 2; i < NUMBER_OF_TVS_IN_GAME; i++)
		{
			tvSprite = mTVGameSprites[currentGameSqeuence[i] - 1];
			mTVGameScripts[i].OpenTV();
			mTVGameScripts[i].SetPicSprite(tvSprite);

			yield return new WaitForSeconds(0.05f);
		}

		// Clears any earlier pick before a new round can be played.
		mTVGameFirstSelectedIndex = -1;

		TVGameSetButtonsEnable(true);
	}

	private void TVGameSetButtonsEnable(bool bEnable)
	{
		// Starts at 2 because TVs 0 and 1 have no button objects.
		for (int j = 2; j < NUMBER_OF_TVS_IN_GAME; j++)
		{
			mTVGameButtons[j].SetActive(bEnable);
		}
	}

	private void PlayTVGame(int index)
	{
		// The first press highlights a TV and remembers it. A second press on the same TV cancels
		// the pick. A press on a different TV disables the buttons and judges the pair.
		bool seconetOne = (mTVGameFirstSelectedIndex != -1);
		if (seconetOne)
		{
			if (mTVGameFirstSelectedIndex == index)
			{
				mTVGameScripts[index].SetSelectedBackground(false);
				mTVGameFirstSelectedIndex = -1;
				Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s38_ref_game_one);
				return;
			}
			Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s38_ref_game_two);
			TVGameSetButtonsEnable(false);
			mTVGameScripts[index].SetSelectedBackground(true);
			// Wins when the two picked TVs hold the values in slots 8 and 9, in either order.
			// Example: row 0 wins when the TVs showing pictures 14 and 15 are picked, wherever the
			// shuffle placed them.
			if ((mTVGameCurrentRiddels[mTVGameCurrentStep][index] == mTVGameCurrentRiddels[mTVGameCurrentStep][8] && mTVGameCurrentRiddels[mTVGameCurrentStep][mTVGameFirstSelectedIndex] == mTVGameCurrentRiddels[mTVGameCurrentStep][9]) || (mTVGameCurrentRiddels[mTVGameCurrentStep][index] == mTVGameCurrentRiddels[mTVGameCurrentStep][9] && mTVGameCurrentRiddels[mTVGameCurrentStep][mTVGameFirstSelectedIndex] == mTVGameCurrentRiddels[mTVGameCurrentStep][8]))
			{
				Debug.Log("Game step " + mTVGameCurrentStep + " won!");

				SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN38__WON_TV_GAME);

				StartCoroutine(ShowWinLoseSequence(true));
				Singleton<AnalyticsUtils>.Instance.SendAnalogGameResult(mTVGameCurrentStep, true);
				return;
			}
			Debug.Log("TV game lose!");
			StartCoroutine(ShowWinLoseSequence(false));
			Singleton<AnalyticsUtils>.Instance.SendAnalogGameResult(mTVGameCurrentStep, false);
			return;
		}
		else
		{
			mTVGameScripts[index].SetSelectedBackground(true);
			mTVGameFirstSelectedIndex = index;
			Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s38_ref_game_one);
		}
	}

	private IEnumerator ShowWinLoseSequence(bool bWinRound)
	{
		// Buttons are disabled again, since this also runs after a pick.
		TVGameSetButtonsEnable(false);
		yield return new WaitForSeconds(1f);
		if (bWinRound)
		{
			Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s38_ref_game_right);
		}
		else
		{
			Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s38_ref_game_wrong);
		}
		for (int j = 0; j < mTVGameScripts.Length; j++)
		{
			// All eight TVs show the big V on a win or the big X on a loss.
			mTVGameScripts[j].SetPicSprite(bWinRound ? mTVGameVBig : mTVGameXBig);
			mTVGameScripts[j].SetBackgroundAndNoiseEnabled(false);
		}
		// Ten 0.08 s steps toggle the icon colour, enabled on even steps. This gives five blinks
		// over about 0.8 s.
		for (int blinkCount = 0; blinkCount < 10; blinkCount++)
		{
			for (int i = 0; i < mTVGameScripts.Length; i++)
			{
				mTVGameScripts[i].SetIconColorEnabled(blinkCount % 2 == 0);
			}

			yield return new WaitForSeconds(0.08f);
		}

		for (int i = 0; i < mTVGameScripts.Length; i++)
		{
			mTVGameScripts[i].SetBackgroundAndNoiseEnabled(true);
			mTVGameScripts[i].SetIconColorEnabled(true);
			mTVGameScripts[i].CloseTV();
		}

		// Selection highlights are cleared only on TVs 2 to 7, the only ones PlayTVGame
		// highlights.
		for (int i = 2; i < mTVGameScripts.Length; i++)
		{
			mTVGameScripts[i].SetSelectedBackground(false);
		}

		if (bWinRound)
		{
			mTVGameVs[mTVGameCurrentStep].sprite = mTVGameVSmallWhite;
			// With four riddles, winning round 3 ends the game: wonTVGame is set and the solution
			// is revealed. Any earlier win moves to the next riddle.
			if (mTVGameCurrentStep == (mTVGameCurrentRiddels.Length - 1))
			{
				Debug.Log("TV game won!");
				Singleton<GameManager>.Instance.screen38State.wonTVGame = true;
				StartCoroutine(ShowTVGameFinalWinSequence(false));
				Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s38_ref_game_win);
			}
			else
			{
				mTVGameCurrentStep++;
				StartCoroutine(ShowTVGameRiddleSequence());
			}
		}
		else
		{
			// A lost round restarts the whole game immediately with no delay.
			StartCoroutine(StartTVGame(false));
		}
	}

	/// <summary>
	/// Highlights TVs 2 to 7, then shows the solution on TVs 2, 4, 5 and 7. Each reveal is 0.3 s
	/// after the previous one, or with no wait when bShowFast is set, which OnStartScreen uses for
	/// a game already won.
	/// </summary>
	private IEnumerator ShowTVGameFinalWinSequence(bool bShowFast)
	{
		for (int j = 2; j < mTVGameScripts.Length; j++)
		{
			mTVGameScripts[j].SetSelectedBackground(true);
		}
		mTVGameScripts[2].ShowSolution();

		yield return new WaitForSeconds(bShowFast ? 0 : 0.3f);

		mTVGameScripts[4].ShowSolution();

		yield return new WaitForSeconds(bShowFast ? 0 : 0.3f);

		mTVGameScripts[5].ShowSolution();

		yield return new WaitForSeconds(bShowFast ? 0 : 0.3f);

		mTVGameScripts[7].ShowSolution();
	}

	//! HINTS !
	public override int GetPicHintIndex(bool activated)
	{
		// 0 is returned once the anchor has been hooked at least once.
		int picHint = 0;

		if (!Singleton<GameManager>.Instance.screen38State.anchorHooked_ForHints)
		{
			picHint = HintsManager.SCREEN_38_CONNECT_HOOK;
		}

		return picHint;
	}
}
