/*
 * Runs one game screen as a state machine driven by taps and by animation end events. SetState
 * plays the entry animations, sounds and UI changes for each state. The on_stop_play handlers
 * registered in Start move to the next state when a sequence finishes, and OnUIPress maps taps on
 * the door, exit and screwdriver images to transitions. A picture-riddle minigame shuffles the
 * riddles table, picks riddles by difficulty from how many have been solved in a row, and loops
 * through the bubbles and X/V animation handlers until the player wins or misses. Progress flags
 * live in the GameManager singleton's screen7State and screen8State, so they last beyond this
 * screen.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GAF.Core;
using GAFInternal.Core;

public class Screen7Manager : ScreenBaseScript 
{
	/// <summary>
	/// One riddle entry. The type picks the image layout and resource folder, folderIndex picks the
	/// images inside that folder, and solutionIndex is the correct answer.
	/// </summary>
	public class RiddleClass
	{
		/// <summary>
		/// Selection only compares difficulties for equality. Easy starts at 1, so Medium is 2 and
		/// Hard is 3.
		/// </summary>
		public enum DifficaultyEnum
		{
			Easy = 1,
			Medium,
			Hard,
		}


		/// <summary>
		/// Forth riddles use three clue images from Riddles/TypeForth. Coupls riddles use two clue
		/// images from Riddles/TypeCouples.
		/// </summary>
		public enum TypeRiddle
		{
			Forth,
			Coupls,
		}

		/// <summary>
		/// 1-based number of the correct option. It is compared with the digit in the tapped
		/// option's object name and used as a 1-based row into the 50/50 table, so it must stay
		/// within 1..4.
		/// </summary>
		public int solutionIndex;
		public DifficaultyEnum difficaulty;
		public TypeRiddle type;
		/// <summary>
		/// Number put into the sprite paths. Numbering restarts for each type, so only the type and
		/// folderIndex together identify one set of images.
		/// </summary>
		public int folderIndex;
	};


	/// <summary>
	/// None is the default value of mState before the first SetState, so the first real state
	/// always counts as a change.
	/// </summary>
	private enum SCREEN_STATE
	{
		None = 0,

		ShowRedLight,
		WalkIn,
		ReadyOnScreen,
		WalkToiletA,
		ReadyNearRightDoor,
		KnockOnToilet,
		WalkToiletB,
		ReadyNearLeftDoor,
		TryOpenOOO,
		OpenLeftDoor,
		FacingToiletB,
		FlushEmpty,
		ExitLeft,
		ThrowToiletPaper,
		WaitForRiddle,
		FlushWater,
		InToilet,
		TakeScrewDriver,
		WonRiddleGame,
		GetOutOfLeftToilet,
		WalkInFromPipeRoom,
		WaitingForPayment,
		ShowRiddleTutorial,
		StartRiddle,

	};
	/// <summary>
	/// Shuffled in place each time StartRiddle is entered, so an index into it is only valid until
	/// the next shuffle.
	/// </summary>
	private RiddleClass[] riddles;
	/// <summary>
	/// Inside SetState's switch this still holds the previous state, and several cases choose their
	/// animation from it.
	/// </summary>
	private SCREEN_STATE mState;

	// Gaf Stuff
	GAFBakedMovieClip mRedGAFMovieClip;
	GAFBakedMovieClip mHeroGAFMovieClip;
	GAFBakedMovieClip mToiletBGAFMovieClip;
	GAFBakedMovieClip mThreeGAFMovieClip;
	GAFBakedMovieClip mDoorBGAFMovieClip;
	GAFBakedMovieClip mBubblesBGAFMovieClip;
	GAFBakedMovieClip mXVGAFMovieClip;

	// UI
	private GameObject mUIDoorRightImage;
	private GameObject mUIDoorLeftImage;
	private GameObject mUIDoorOOOImage;
	private GameObject mUIExitLeftImage;
	private GameObject mUIScrewDriverImage;
	private GameObject mEnterDoor;
	// Riddles
	Image[] mRiddleForthImages;
	Image[] mRiddleCouplesImages;
	Image mRiddleBigImage;
	GameObject mRiddleCanvas;
	GameObject mRiddleOptionsGroup;
	Image[] mRiddleOptions;

	/// <summary>
	/// Set as a side effect of RiddleHelperGetNextIndex and read by the layout, coroutine and X/V
	/// code, so it always describes the riddle at mCurrentRiddleIndex.
	/// </summary>
	RiddleClass.TypeRiddle mCurrentRiddleType;
	int mCurrentRiddleIndex;
	/// <summary>
	/// Consecutive correct answers in the current run. A wrong answer resets it to 0, and it
	/// selects the difficulty of the next riddle.
	/// </summary>
	int mNumOfRiddlesSolved;

	// Use this for initialization
	void Start () 
	{
		mScreenIndex = 8;

		// 30 entries: 14 Forth and 16 Coupls. By their difficaulty field there are 13 Easy, 12
		// Medium and 5 Hard entries, and all 5 Hard entries are Forth. Selection uses that field,
		// not an entry's place in this list, because StartRiddle shuffles the array.
		riddles = new RiddleClass[] 
		{
			// Easy 
			new RiddleClass()
			{
				type = Screen7Manager.RiddleClass.TypeRiddle.Forth,
				solutionIndex = 1,
				difficaulty = RiddleClass.DifficaultyEnum.Easy,
				folderIndex = 1
			},
			new RiddleClass()
			{
				type = Screen7Manager.RiddleClass.TypeRiddle.Forth,
				solutionIndex = 2,
				difficaulty = RiddleClass.DifficaultyEnum.Easy,
				folderIndex = 2
			},

			new RiddleClass()
			{
				type = Screen7Manager.RiddleClass.TypeRiddle.Forth,
				solutionIndex = 3,
				difficaulty = RiddleClass.DifficaultyEnum.Easy,
				folderIndex = 3
			},

			// Medium
			new RiddleClass()
			{
				type = Screen7Manager.RiddleClass.TypeRiddle.Forth,
				solutionIndex = 1,
				difficaulty = RiddleClass.DifficaultyEnum.Medium,
				folderIndex = 4
			},

			new RiddleClass()
			{
				type = Screen7Manager.RiddleClass.TypeRiddle.Forth,
				solutionIndex = 1,
				difficaulty = RiddleClass.DifficaultyEnum.Medium,
				folderIndex = 5
			},

			new RiddleClass()
			{
				type = Screen7Manager.RiddleClass.TypeRiddle.Forth,
				solutionIndex = 3,
				difficaulty = RiddleClass.DifficaultyEnum.Easy,
				folderIndex = 6
			},

			new RiddleClass()
			{
				type = Screen7Manager.RiddleClass.TypeRiddle.Forth,
				solutionIndex = 1,
				difficaulty = RiddleClass.DifficaultyEnum.Medium,
				folderIndex = 7
			},

			new RiddleClass()
			{
				type = Screen7Manager.RiddleClass.TypeRiddle.Forth,
				solutionIndex = 4,
				difficaulty = RiddleClass.DifficaultyEnum.Medium,
				folderIndex = 8
			},

			new RiddleClass()
			{
				type = Screen7Manager.RiddleClass.TypeRiddle.Forth,
				solutionIndex = 1,
				difficaulty = RiddleClass.DifficaultyEnum.Easy,
				folderIndex = 9
			},

			// Hard
			new RiddleClass()
			{
				type = Screen7Manager.RiddleClass.TypeRiddle.Forth,
				solutionIndex = 3,
				difficaulty = RiddleClass.DifficaultyEnum.Hard,
				folderIndex = 10
			},

			new RiddleClass()
			{
				type = Screen7Manager.RiddleClass.TypeRiddle.Forth,
				solutionIndex = 1,
				difficaulty = RiddleClass.DifficaultyEnum.Hard,
				folderIndex = 11
			},

			new RiddleClass()
			{
				type = Screen7Manager.RiddleClass.TypeRiddle.Forth,
				solutionIndex = 3,
				difficaulty = RiddleClass.DifficaultyEnum.Hard,
				folderIndex = 12
			},

			new RiddleClass()
			{
				type = Screen7Manager.RiddleClass.TypeRiddle.Forth,
				solutionIndex = 4,
				difficaulty = RiddleClass.DifficaultyEnum.Hard,
				folderIndex = 13
			},

			new RiddleClass()
			{
				type = Screen7Manager.RiddleClass.TypeRiddle.Forth,
				solutionIndex = 2,
				difficaulty = RiddleClass.DifficaultyEnum.Hard,
				folderIndex = 14
			},

			// Couples
			
			// Easy
			new RiddleClass()
			{
				type = Screen7Manager.RiddleClass.TypeRiddle.Coupls,
				solutionIndex = 2,
				difficaulty = RiddleClass.DifficaultyEnum.Easy,
				folderIndex = 1
			},

			new RiddleClass()
			{
				type = Screen7Manager.RiddleClass.TypeRiddle.Coupls,
				solutionIndex = 3,
				difficaulty = RiddleClass.DifficaultyEnum.Medium,
				folderIndex = 2
			},

			new RiddleClass()
			{
				type = Screen7Manager.RiddleClass.TypeRiddle.Coupls,
				solutionIndex = 3,
				difficaulty = RiddleClass.DifficaultyEnum.Medium,
				folderIndex = 3
			},

			new RiddleClass()
			{
				type = Screen7Manager.RiddleClass.TypeRiddle.Coupls,
				solutionIndex = 2,
				difficaulty = RiddleClass.DifficaultyEnum.Easy,
				folderIndex = 4
			},

			new RiddleClass()
			{
				type = Screen7Manager.RiddleClass.TypeRiddle.Coupls,
				solutionIndex = 3,
				difficaulty = RiddleClass.DifficaultyEnum.Easy,
				folderIndex = 5
			},

			// Medium
			new RiddleClass()
			{
				type = Screen7Manager.RiddleClass.TypeRiddle.Coupls,
				solutionIndex = 1,
				difficaulty = RiddleClass.DifficaultyEnum.Medium,
				folderIndex = 6
			},

			new RiddleClass()
			{
				type = Screen7Manager.RiddleClass.TypeRiddle.Coupls,
				solutionIndex = 3,
				difficaulty = RiddleClass.DifficaultyEnum.Medium,
				folderIndex = 7
			},

			new RiddleClass()
			{
				type = Screen7Manager.RiddleClass.TypeRiddle.Coupls,
				solutionIndex = 2,
				difficaulty = RiddleClass.DifficaultyEnum.Easy,
				folderIndex = 8
			},

			new RiddleClass()
			{
				type = Screen7Manager.RiddleClass.TypeRiddle.Coupls,
				solutionIndex = 3,
				difficaulty = RiddleClass.DifficaultyEnum.Easy,
				folderIndex = 9
			},

			new RiddleClass()
			{
				type = Screen7Manager.RiddleClass.TypeRiddle.Coupls,
				solutionIndex = 2,
				difficaulty = RiddleClass.DifficaultyEnum.Medium,
				folderIndex = 10
			},

			new RiddleClass()
			{
				type = Screen7Manager.RiddleClass.TypeRiddle.Coupls,
				solutionIndex = 2,
				difficaulty = RiddleClass.DifficaultyEnum.Medium,
				folderIndex = 11
			},

			new RiddleClass()
			{
				type = Screen7Manager.RiddleClass.TypeRiddle.Coupls,
				solutionIndex = 1,
				difficaulty = RiddleClass.DifficaultyEnum.Easy,
				folderIndex = 12
			},

			new RiddleClass()
			{
				type = Screen7Manager.RiddleClass.TypeRiddle.Coupls,
				solutionIndex = 2,
				difficaulty = RiddleClass.DifficaultyEnum.Easy,
				folderIndex = 13
			},

			new RiddleClass()
			{
				type = Screen7Manager.RiddleClass.TypeRiddle.Coupls,
				solutionIndex = 1,
				difficaulty = RiddleClass.DifficaultyEnum.Medium,
				folderIndex = 14
			},

			new RiddleClass()
			{
				type = Screen7Manager.RiddleClass.TypeRiddle.Coupls,
				solutionIndex = 3,
				difficaulty = RiddleClass.DifficaultyEnum.Easy,
				folderIndex = 15
			},

			new RiddleClass()
			{
				type = Screen7Manager.RiddleClass.TypeRiddle.Coupls,
				solutionIndex = 2,
				difficaulty = RiddleClass.DifficaultyEnum.Medium,
				folderIndex = 16
			},
		};
	
		InitBaseScript();

		mUIDoorRightImage = GameObject.Find ("UIDoorRightImage");
		mUIDoorLeftImage = GameObject.Find ("UIDoorLeftImage");
		mUIDoorOOOImage 	= GameObject.Find ("UIDoorOOOImage");
		mUIExitLeftImage    = GameObject.Find ("UI_ALExitLeftImage");
		mUIScrewDriverImage = GameObject.Find ("UIScrewDriverImage");
		mEnterDoor 			= GameObject.Find ("enter_door");
		// The door is looked up while active, because GameObject.Find skips inactive objects. It
		// stays hidden until the ReadyOnScreen state turns it on.
		mEnterDoor.SetActive (false);

		mRiddleForthImages = new Image[3];
		for (int i = 0; i < mRiddleForthImages.Length; i++)
		{
			// Finds the objects named Riddle1Image1 to Riddle1Image3, the three Forth clue slots.
			mRiddleForthImages[i] = GameObject.Find ("Riddle1Image" + (i+1)).GetComponent<Image>();
		}

		mRiddleCouplesImages = new Image[2];
		for (int i = 0; i < mRiddleCouplesImages.Length; i++)
		{
			// Finds Riddle2Image1 and Riddle2Image2, the two Coupls clue slots.
			mRiddleCouplesImages[i] = GameObject.Find ("Riddle2Image" + (i+1)).GetComponent<Image>();
		}

		mRiddleBigImage = GameObject.Find ("RiddleBigImage").GetComponent<Image>();

		mRiddleOptions = new Image[4];
		for (int i = 0; i < 4; i++)
		{
			// The option objects are named RiddleOption1Image to RiddleOption4Image.
			// OnPointerDownDelegate reads the digit back out of these names, so renaming them
			// breaks answer checking.
			GameObject optionGameObject = GameObject.Find ("RiddleOption" + (i + 1) + "Image");

			mRiddleOptions[i] = optionGameObject.GetComponent<Image>();

			// Each option needs an existing EventTrigger component, and a PointerDown entry is
			// added to its trigger list.
			EventTrigger trigger = optionGameObject.GetComponent<EventTrigger>();
			EventTrigger.Entry entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerDown;
			// The EventTrigger callback receives BaseEventData, so the lambda casts it to
			// PointerEventData for the handler.
			entry.callback.AddListener((data) => { OnPointerDownDelegate((PointerEventData)data); });
			trigger.triggers.Add(entry);
		}
		mRiddleOptionsGroup = GameObject.Find ("RiddleOptions");

		// The canvas is found before it is deactivated, because GameObject.Find cannot find it
		// once it is inactive. The option images were already looked up above for the same reason.
		mRiddleCanvas = GameObject.Find ("RiddleCanvas");
		mRiddleCanvas.SetActive (false);

		mRedGAFMovieClip 	= GameObject.Find ("red7_baked").GetComponent<GAFBakedMovieClip>();
		mHeroGAFMovieClip 	= GameObject.Find ("hero7b_baked").GetComponent<GAFBakedMovieClip>();
		mToiletBGAFMovieClip = GameObject.Find ("toilet_B7_baked").GetComponent<GAFBakedMovieClip>();
		mThreeGAFMovieClip = GameObject.Find ("three7c_baked").GetComponent<GAFBakedMovieClip>();
		mDoorBGAFMovieClip = GameObject.Find ("door_B7_baked").GetComponent<GAFBakedMovieClip>();
		mBubblesBGAFMovieClip = GameObject.Find ("bubbles7c_baked").GetComponent<GAFBakedMovieClip>();
		mXVGAFMovieClip = GameObject.Find ("X_V7a_baked").GetComponent<GAFBakedMovieClip>();
		// The X/V clip stays invisible until an answer is tapped, and each of its own end events
		// hides it again.
		mXVGAFMovieClip.GetComponent<MeshRenderer>().enabled = false;

		// When a bubbles sequence ends, the handler decides what follows: the next riddle, the
		// win, or the way back after a miss.
		mBubblesBGAFMovieClip.on_stop_play += (GAFInternal.Core.IGAFMovieClip movieClip) => {
			
			string sequenceName = movieClip.sequenceIndexToName (movieClip.getCurrentSequenceIndex ()); 

			mXVGAFMovieClip.GetComponent<MeshRenderer>().enabled = false;

			// These are the out sequences that close a riddle after its X or V. The count was
			// already updated when the answer was tapped.
			if (sequenceName == "riddle_out" || sequenceName == "riddle2_out")
			{
				// The count is 0 only after a miss, because a correct answer always increments it
				// first.
				if (mNumOfRiddlesSolved > 0)
				{
					// Example: once the count reaches the configured total, the win state starts.
					// Below it, the next harder riddle is loaded.
					if (mNumOfRiddlesSolved == AppConfigurationScript.NUM_OF_RIDDLES_TO_PASS_IN_SCREEN7)
					{
						Debug.Log ("Won all riddle games");
						Singleton<SocialServicesHelper>.Instance.MarkAchievment ("ACHIEVEMENT_ID_PLACEHOLDER", 100);

						SetState (SCREEN_STATE.WonRiddleGame);
					}
					else
					{
						// Next game/riddle...
						ContinueRiddlesGame ();
					}
					
				}
				else
				{
					// The miss path plays the bubbles "wrong" sequence, and its end event below
					// returns the hero to the right door.
					mBubblesBGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mBubblesBGAFMovieClip.setSequence ("wrong", true);
				}
			}
			else if (sequenceName == "wrong")
			{
				SetState (SCREEN_STATE.ReadyNearRightDoor);
			}
			else if (sequenceName == "Vx4")
			{
				// The tutorial sequence started by ShowRiddleTutorial has ended, so the riddle run
				// starts.
				SetState (SCREEN_STATE.StartRiddle);
			}

		};	

		// When the X or V sequence ends, the riddle canvas closes and a bubbles out sequence
		// starts. The end of that out sequence drives the next step through the handler above.
		mXVGAFMovieClip.on_stop_play += (GAFInternal.Core.IGAFMovieClip movieClip) => {

			string sequenceName = movieClip.sequenceIndexToName (movieClip.getCurrentSequenceIndex ()); 

			mXVGAFMovieClip.GetComponent<MeshRenderer>().enabled = false;
			mRiddleCanvas.SetActive (false);

			// X means a miss: the occupant plays "wrong" once, and a bubbles out sequence chosen
			// by riddle type follows.
			if (sequenceName == "X")
			{
				mThreeGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mThreeGAFMovieClip.setSequence ("wrong", true);
				mBubblesBGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				if (mCurrentRiddleType == RiddleClass.TypeRiddle.Coupls)
				{
					mBubblesBGAFMovieClip.setSequence ("riddle_out", true);
				}
				else
				{
					mBubblesBGAFMovieClip.setSequence ("riddle2_out", true);
				}
				

			}
			else if (sequenceName == "V")
			{
				// V means a correct answer. Only the bubbles out sequence runs, and its end event
				// either loads the next riddle or triggers the win.
				mBubblesBGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				if (mCurrentRiddleType == RiddleClass.TypeRiddle.Forth)
				{
					mBubblesBGAFMovieClip.setSequence ("riddle_out", true);
				}
				else
				{
					mBubblesBGAFMovieClip.setSequence ("riddle2_out", true);
				}
				
			}



		};	

		mRedGAFMovieClip.on_stop_play += (GAFInternal.Core.IGAFMovieClip movieClip) => {

			string sequenceName = movieClip.sequenceIndexToName (movieClip.getCurrentSequenceIndex ()); 

			// The red light at the start of the first visit leads straight into the hero's
			// entrance.
			if (sequenceName == "red_toilet")
			{
				SetState (SCREEN_STATE.WalkIn);
			}



		};	

		mToiletBGAFMovieClip.on_stop_play += (GAFInternal.Core.IGAFMovieClip movieClip) => {

			string sequenceName = movieClip.sequenceIndexToName (movieClip.getCurrentSequenceIndex ()); 

			// FlushWater plays "walk_flash" on the toilet clip in both of its branches, so this
			// clip's end event is what moves into InToilet.
			if (sequenceName == "walk_flash")
			{
				SetState (SCREEN_STATE.InToilet);
			}
			else if (sequenceName == "flash_again")
			{
				SetState (SCREEN_STATE.InToilet);
			}
		};

		// Maps the end of each hero sequence to the next state. Some sequences also grant items or
		// leave the screen.
		mHeroGAFMovieClip.on_stop_play += (GAFInternal.Core.IGAFMovieClip movieClip) => {

			string sequenceName = movieClip.sequenceIndexToName (movieClip.getCurrentSequenceIndex ()); 

			if (sequenceName == "enter")
			{
				SetState (SCREEN_STATE.ReadyOnScreen);
			}

			if (sequenceName == "walk_toiletA")
			{
				SetState (SCREEN_STATE.ReadyNearRightDoor);
			}


			if (sequenceName == "start_to_toilet_B")
			{
				SetState (SCREEN_STATE.ReadyNearLeftDoor);
			}

			if (sequenceName == "idleB_idleA")
			{
				SetState (SCREEN_STATE.ReadyNearRightDoor);
			}

			if (sequenceName == "knock")
			{
				// After the paper has been given, knocking leads to WaitForRiddle, where tapping
				// the right door starts the tutorial. Before that, knocking just returns to the
				// idle pose.
				if (Singleton<GameManager>.Instance.screen7State.AlreadyGaveToiletPaper == true)
				{
					SetState (SCREEN_STATE.WaitForRiddle);
				}
				else
				{
					SetState (SCREEN_STATE.ReadyNearRightDoor);
				}
				
			}

			if (sequenceName == "walk_toilet_B")
			{
				SetState (SCREEN_STATE.ReadyNearLeftDoor);
			}

			if (sequenceName == "no")
			{
				SetState (SCREEN_STATE.ReadyOnScreen);
			}

			if (sequenceName == "toliet_B_open")
			{
				SetState (SCREEN_STATE.FacingToiletB);
			}

		

			if (sequenceName == "flash_empty")
			{
				SetState (SCREEN_STATE.FacingToiletB);
			}




			if (sequenceName == "paper")
			{
				SetState (SCREEN_STATE.WaitForRiddle);
			}

			if (sequenceName == "take_2")
			{
				// The item and the persistent flag are both set here, and ReadyNearLeftDoor reads
				// both when deciding whether the left door stays tappable.
				Singleton<ItemsManager>.Instance.AddItem (ItemsManager.GAME_ITEMS.S7_ScrewDriver);
				Singleton<GameManager>.Instance.screen7State.AlreadyGotScrewDriver = true;
				SetState (SCREEN_STATE.ReadyNearLeftDoor);
			}

			if (sequenceName == "win")
			{
				// The wheel reward is granted when the win animation ends. GotWheel then hides the
				// right door button in every later idle state.
				Singleton<ItemsManager>.Instance.AddItem (ItemsManager.GAME_ITEMS.S7_Wheel);
				Singleton<GameManager>.Instance.screen7State.GotWheel = true;
				mThreeGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
				mThreeGAFMovieClip.setSequence ("idle_win", true);

				Singleton<ScreensManager>.Instance.EnableSelfieImage (true, 4);

				SetState (SCREEN_STATE.ReadyNearRightDoor);
			}


			// Any of the three walk-out sequences stops the looping walk sound and reports that
			// the screen is finished.
			if (sequenceName == "idleA_out" || sequenceName == "idleB_out" || sequenceName == "start_to_exit")
			{
				Singleton<AudioManager>.Instance.StopSound2 ();

				SendScreenFinishedEvent (false, 9, true);
			}



			if (sequenceName == "idleWater_idleB")
			{
				SetState (SCREEN_STATE.ReadyNearLeftDoor);
			}

			if (sequenceName == "in_from_pipeRoom")
			{
				SetState (SCREEN_STATE.ReadyNearLeftDoor);
			}




		};	

		mThreeGAFMovieClip.on_stop_play += (GAFInternal.Core.IGAFMovieClip movieClip) => {

			string sequenceName = movieClip.sequenceIndexToName (movieClip.getCurrentSequenceIndex ()); 

			if (sequenceName == "paper")
			{
				// After the paper throw or paper knock, the occupant switches to a looping idle so
				// it keeps moving while the player decides.
				mThreeGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
				mThreeGAFMovieClip.setSequence ("idle", true);
			}


		};	

		StartCommon ();
	}

	/// <summary>
	/// Called on each visit. The first visit plays the red light intro and records analytics. Later
	/// visits skip the intro and walk in from the pipe room.
	/// </summary>
	override public void OnStartScreen()
	{
		HandleMarksOnUI ();
		TurnOffAllMarks ();
		mBackgroundImage.SetActive (true);

		// The flag is cleared at once, so the intro, screen analytics event and timer start happen
		// only on the first visit.
		if (Singleton<GameManager>.Instance.screen7State.FirstTimeOnScreen == true)
		{
			Singleton<AnalyticsUtils>.Instance.SendScreenEvent (gameObject.name);
			Singleton<GameManager>.Instance.screenTimeCounter = Time.time;
			Singleton<GameManager>.Instance.screen7State.FirstTimeOnScreen = false;
			SetState (SCREEN_STATE.ShowRedLight);
			Singleton<AudioManager>.Instance.PlayBackgroundMusicScreen (-1, 1.0f, true);
		}
		else
		{
			mRedGAFMovieClip.gameObject.SetActive (false);
			if (Singleton<GameManager>.Instance.screen7State.IsLeftDoorOpen == true)
			{
				mDoorBGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				// Runs the door-open sequence at 500 fps instead of the 25 used in OpenLeftDoor,
				// so a door opened on an earlier visit reaches its open pose almost at once.
				mDoorBGAFMovieClip.settings.targetFPS = 500;
				mDoorBGAFMovieClip.setSequence ("toliet_B_open", true);

				SetState (SCREEN_STATE.WalkInFromPipeRoom);
			}
			else
			{
				SetState (SCREEN_STATE.WalkInFromPipeRoom);
			}
		}
	}

	/// <summary>
	/// Called by the purchase event. It unsubscribes first so it runs only once, then re-enters
	/// ReadyOnScreen, which repeats the payment check.
	/// </summary>
	private void OnUserCompletedPart2Purchuase(object obj)
	{
		Singleton<EventManagerScript>.Instance.StopListening ("event__ucPart2P", OnUserCompletedPart2Purchuase);

		SendGameFlowEventWithCheck (AnalyticsUtils.FLOW__SCREEN7__AFTER_PURCHASE);
		SetState (SCREEN_STATE.ReadyOnScreen);
 	}

	/// <summary>
	/// Ignores requests for the current state. The switch runs the entry actions for newState while
	/// mState still names the old state, then mState is updated, the hint buttons are rechecked,
	/// and a follow-up state is applied if a case asked for one.
	/// </summary>
	private void SetState(SCREEN_STATE newState)
	{
		if (mState != newState)
		{
			Debug.Log ("Screen state from: " + mState + " to: " + newState);

			// PLAYER STATE, HANDLE LOCKS
			SCREEN_STATE stateToSetAfter = SCREEN_STATE.None;
			switch (newState) 
			{
				case SCREEN_STATE.ShowRedLight:
					ShowONGoingAnimation();
					mRedGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mRedGAFMovieClip.setSequence ("red_toilet", true);

					Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_s7_red);

					break;

				case SCREEN_STATE.WalkIn:
					ShowONGoingAnimation();
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence ("enter", true);
					break;

				case SCREEN_STATE.WaitingForPayment:
					ShowONGoingAnimation();
					break;

				case SCREEN_STATE.ReadyOnScreen:
					// If chapter 2 has not been bought, the screen opens the purchase canvas and
					// waits instead of enabling the door buttons.
					if (Singleton<GameManager>.Instance.playerData.payment.part2Open == false)
					{
						Singleton<EventManagerScript>.Instance.StartListening ("event__ucPart2P", OnUserCompletedPart2Purchuase);

						GameObject moreContentCanvas = Instantiate (Resources.Load ("BuyMoreContentCanvas", typeof(GameObject))) as GameObject;
						BuyMoreContentCanvasScript buyMoreContentCanvasScript = moreContentCanvas.GetComponent<BuyMoreContentCanvasScript> ();
						buyMoreContentCanvasScript.mChapter = BuyMoreContentCanvasScript.ChapterTypeEnum.Chapter2;
						
						// The follow-up is applied only after mState becomes ReadyOnScreen.
						// Setting it inside the switch would let the later assignment overwrite
						// WaitingForPayment.
						stateToSetAfter = SCREEN_STATE.WaitingForPayment;
					}
					else
					{
						mUIDoorOOOImage.SetActive (true);
						mUIDoorRightImage.SetActive (true);
						mUIDoorLeftImage.SetActive (true);
						mUIExitLeftImage.SetActive (true);
						mEnterDoor.SetActive (true);
						HideOnGoingAnimation();
					}
					
					break;

				case SCREEN_STATE.WalkToiletA:
					ShowONGoingAnimation();
					Singleton<AudioManager>.Instance.PlaySound2 (AudioManager.Sound_s7_hero_walk, true);

					// The walk sequence depends on where the hero stands. Either sequence ends in
					// ReadyNearRightDoor through the hero handler.
					if (mState == SCREEN_STATE.ReadyOnScreen)
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence ("walk_toiletA", true);
					}
					else if (mState == SCREEN_STATE.ReadyNearLeftDoor || mState == SCREEN_STATE.FacingToiletB)
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence ("idleB_idleA", true);
						
					}

					break;

				case SCREEN_STATE.ReadyNearRightDoor:
					Singleton<AudioManager>.Instance.StopSound2 ();
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
					mHeroGAFMovieClip.setSequence ("idle_A", true);
					// The right door button disappears for good once the wheel is won.
					mUIDoorRightImage.SetActive (!Singleton<GameManager>.Instance.screen7State.GotWheel);
					mUIDoorLeftImage.SetActive (true);
					mUIExitLeftImage.SetActive (true);
					HideOnGoingAnimation();
					break;

				case SCREEN_STATE.KnockOnToilet:
					ShowONGoingAnimation();

					// With the paper already given, the knock shows the occupant's paper reaction.
					// Without it, knocking plays the plain knock on the hero, the occupant and the
					// bubbles.
					if (Singleton<GameManager>.Instance.screen7State.AlreadyGaveToiletPaper == true)
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence ("knock", true);

						mThreeGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mThreeGAFMovieClip.setSequence ("paper", true);

						SendGameFlowEventWithCheck (AnalyticsUtils.FLOW__SCREEN7__KNOCK_ON_RIGHT_DOOR_NEED_PAPER);

						Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_s7_knock_and_open);

					}
					else
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence ("knock", true);

						mThreeGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mThreeGAFMovieClip.setSequence ("knock", true);

						mBubblesBGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mBubblesBGAFMovieClip.setSequence ("knock", true);

						SendGameFlowEventWithCheck (AnalyticsUtils.FLOW__SCREEN7__KNOCK_ON_RIGHT_DOOR);

						Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_s7_knock);
					}


					break;

				case SCREEN_STATE.WalkToiletB:
					ShowONGoingAnimation();
					Singleton<AudioManager>.Instance.PlaySound2 (AudioManager.Sound_s7_hero_walk, true);

					if (mState == SCREEN_STATE.ReadyNearRightDoor)
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence ("walk_toilet_B", true);
					}
					else if (mState == SCREEN_STATE.ReadyOnScreen)
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence ("start_to_toilet_B", true);
						
					}

					break;

				case SCREEN_STATE.ReadyNearLeftDoor:
					Singleton<AudioManager>.Instance.StopSound2 ();
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
					mHeroGAFMovieClip.setSequence ("idle_toilet_B", true);
					mUIDoorRightImage.SetActive (!Singleton<GameManager>.Instance.screen7State.GotWheel);
					// The left door stays tappable only until the screwdriver has been taken,
					// judged both by the inventory and by the persistent flag.
					mUIDoorLeftImage.SetActive (!Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S7_ScrewDriver) && !Singleton<GameManager>.Instance.screen7State.AlreadyGotScrewDriver);
					mUIExitLeftImage.SetActive (true);
					HideOnGoingAnimation();
					break;

				case SCREEN_STATE.TryOpenOOO:
					ShowONGoingAnimation();
					
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence ("no", true);
				
					

					break;

				case SCREEN_STATE.OpenLeftDoor:
					ShowONGoingAnimation();
					
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence ("toliet_B_open", true);
					
					// 25 fps is the normal playback rate for this opening. OnStartScreen uses 500
					// to jump to the open pose.
					mDoorBGAFMovieClip.settings.targetFPS = 25;
					mDoorBGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mDoorBGAFMovieClip.setSequence ("toliet_B_open", true);
					// Set when the opening starts, so later taps on the left door flush instead of
					// opening it again.
					Singleton<GameManager>.Instance.screen7State.IsLeftDoorOpen = true;

					SendGameFlowEventWithCheck (AnalyticsUtils.FLOW__SCREEN7__OPEN_LEFT_DOOR);

					Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_s7_open_toilet_b);
					break;

				case SCREEN_STATE.FacingToiletB:
					mUIDoorLeftImage.SetActive (true);
					mUIDoorRightImage.SetActive (!Singleton<GameManager>.Instance.screen7State.GotWheel);
					mUIExitLeftImage.SetActive (true);
					HideOnGoingAnimation();
					break;

				case SCREEN_STATE.FlushEmpty:
					ShowONGoingAnimation();
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence ("flash_empty", true);
					mToiletBGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mToiletBGAFMovieClip.setSequence ("flash_empty", true);

					SendGameFlowEventWithCheck (AnalyticsUtils.FLOW__SCREEN7__FLUSH_EMPTY);

					Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_s7_toilet_flush_empty);
					break;

				case SCREEN_STATE.ExitLeft:
					ShowONGoingAnimation();
					Singleton<ScreensManager>.Instance.EnableSelfieImage (false, -1);

					Singleton<AudioManager>.Instance.PlaySound2 (AudioManager.Sound_s7_hero_walk, true);

					// The walk-out sequence is chosen by the state being left. Its end event in
					// the hero handler leaves the screen.
					if (mState == SCREEN_STATE.ReadyNearLeftDoor || mState == SCREEN_STATE.FacingToiletB)
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence ("idleB_out", true);
					}
					else if (mState == SCREEN_STATE.ReadyNearRightDoor || mState == SCREEN_STATE.WaitForRiddle)
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence ("idleA_out", true);
					}
					else if (mState == SCREEN_STATE.ReadyOnScreen)
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence ("start_to_exit", true);
					}

					
					break;

				case SCREEN_STATE.ThrowToiletPaper:
					ShowONGoingAnimation();
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence ("paper", true);

					mThreeGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mThreeGAFMovieClip.setSequence ("paper", true);

					// Marks the paper as given and removes it from the inventory. The next knock
					// then leads on to the riddle.
					Singleton<GameManager>.Instance.screen7State.AlreadyGaveToiletPaper = true;
					Singleton<ItemsManager>.Instance.RemoveItem (ItemsManager.GAME_ITEMS.S7_ToiletPaper);

					Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_s7_throw_paper);

					break;

				case SCREEN_STATE.WaitForRiddle:
					mUIDoorRightImage.SetActive (true);
					mUIExitLeftImage.SetActive (true);
					HideOnGoingAnimation();
					break;

				case SCREEN_STATE.ShowRiddleTutorial:
					ShowONGoingAnimation();
					mBubblesBGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mBubblesBGAFMovieClip.setSequence ("Vx4", true);

					mThreeGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mThreeGAFMovieClip.setSequence ("Vx4", true);

					Singleton<AudioManager>.Instance.PlaySound2 (AudioManager.Sound_s7_vx4,false, 0.5f);

					break;

				case SCREEN_STATE.StartRiddle:
					
					// Shuffles with length × 2 random swaps, so 60 swaps for the 30 entries. The
					// same index may be picked twice, which leaves that swap with no effect.
					for (int i = 0; i < riddles.Length * 2; i++)
					{
						int index1 = Random.Range (0, riddles.Length);
						int index2 = Random.Range (0, riddles.Length);

						RiddleClass tempRiddle = riddles[index1];
						riddles[index1] = riddles[index2];
						riddles[index2] = tempRiddle;
					}

					// A new run always starts from the first Easy riddle.
					mNumOfRiddlesSolved = 0;

					TurnOffAllMarks();
					ContinueRiddlesGame ();
					// ContinueRiddlesGame turns the picture hint off. ShowRiddleImages turns it
					// back on once the options appear, and mState stays StartRiddle, so the hint
					// then offers the 50/50.
					SetPicHintActive (false);
					SetBinocularHintActive (false);

					SendGameFlowEventWithCheck (AnalyticsUtils.FLOW__SCREEN7__START_RIDDLE_GAME);

					break;

				case SCREEN_STATE.FlushWater:
					ShowONGoingAnimation();
					mUIScrewDriverImage.SetActive (true);

					// Coming from InToilet the hero plays "flash_again". Otherwise the hero walks
					// to the toilet first. The screwdriver button is shown on entry and hidden
					// again in InToilet.
					if (mState == SCREEN_STATE.InToilet)
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence ("flash_again", true);
						mToiletBGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mToiletBGAFMovieClip.setSequence ("walk_flash", true);

						Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_s7_flush_water);
					}
					else
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence ("walk_flash", true);
						mToiletBGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mToiletBGAFMovieClip.setSequence ("walk_flash", true);

						Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_s7_walk_and_flush);
					}

					break;

				case SCREEN_STATE.InToilet:
					mUIScrewDriverImage.SetActive (false);
					mUIDoorLeftImage.SetActive (true);
					mUIDoorRightImage.SetActive (!Singleton<GameManager>.Instance.screen7State.GotWheel);
					mUIExitLeftImage.SetActive (true);
					HideOnGoingAnimation();
					break;

				case SCREEN_STATE.TakeScrewDriver:
					ShowONGoingAnimation();
					mUIScrewDriverImage.SetActive (false);
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence ("take_2", true);
					mToiletBGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mToiletBGAFMovieClip.setSequence ("take_2", true);

					SendGameFlowEventWithCheck (AnalyticsUtils.FLOW__SCREEN7__TOOK_SCREWSRIVER);

					Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_s7_take_screw);

					break;

				case SCREEN_STATE.WonRiddleGame:
					ShowONGoingAnimation();
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence ("win", true);
					mThreeGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mThreeGAFMovieClip.setSequence ("win", true);

					SendGameFlowEventWithCheck (AnalyticsUtils.FLOW__SCREEN7__WON_RIDDLE_GAME);

					Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_s7_riddle_win);

					break;		

				case SCREEN_STATE.GetOutOfLeftToilet:
					ShowONGoingAnimation();
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence ("idleWater_idleB", true);
					break;

				case SCREEN_STATE.WalkInFromPipeRoom:
					ShowONGoingAnimation();
					Singleton<AudioManager>.Instance.PlaySound2 (AudioManager.Sound_s7_hero_walk, true);
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence ("in_from_pipeRoom", true);

					break;
			}



			// Set new state
			mState = newState;

			// Both checks run after mState is updated, so they see the new state. The riddle 50/50
			// hint depends on that.
			CheckPicHintActivation();
			CheckBHintActivation();

			// This chains only one extra state. The recursive call starts from the state just set.
			if (stateToSetAfter != SCREEN_STATE.None)
			{
				SetState (stateToSetAfter);
			}

		}
	}





	/// <summary>
	/// Routes each tap by the UI object and the current state. Taps in states not listed here do
	/// nothing.
	/// </summary>
	public override void OnUIPress(GameObject UIObject)
	{
		if (UIObject.Equals (mUIDoorOOOImage))
		{
			SetState (SCREEN_STATE.TryOpenOOO);
		}
		else if (UIObject.Equals (mUIDoorRightImage))
		{
			// This check is not chained to the ones below. After SetState mState is WalkToiletA,
			// so none of the following checks match on the same tap.
			if (mState == SCREEN_STATE.ReadyOnScreen)
			{
				SetState (SCREEN_STATE.WalkToiletA);
			}


			if (mState == SCREEN_STATE.WaitForRiddle)
			{
				SetState (SCREEN_STATE.ShowRiddleTutorial);
			}
			else if (mState == SCREEN_STATE.ReadyNearRightDoor)
			{
				// Mechanic of unlock by item
				// Throw paper...
				if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S7_ToiletPaper))
				{
					// Having the toilet paper in the inventory turns the knock into a throw.
					SetState (SCREEN_STATE.ThrowToiletPaper);
				}
				else
				{
					SetState (SCREEN_STATE.KnockOnToilet);
				}

			}
			else if (mState == SCREEN_STATE.ReadyNearLeftDoor || mState == SCREEN_STATE.FacingToiletB)
			{
				SetState (SCREEN_STATE.WalkToiletA);
			}
			else if (mState == SCREEN_STATE.InToilet)
			{
				SetState (SCREEN_STATE.GetOutOfLeftToilet);
			}
			

		}
		else if (UIObject.Equals (mUIDoorLeftImage))
		{
			if (mState == SCREEN_STATE.ReadyOnScreen)
			{
				SetState (SCREEN_STATE.WalkToiletB);
			}
			else if (mState == SCREEN_STATE.ReadyNearRightDoor)
			{
				SetState (SCREEN_STATE.WalkToiletB);
			}
			else if (mState == SCREEN_STATE.ReadyNearLeftDoor)
			{
				// First tap opens the door. After that, the flush result depends on whether water
				// was opened on the other screen.
				if (Singleton<GameManager>.Instance.screen7State.IsLeftDoorOpen == true)
				{
					// Mechanic of water filled...
					if (Singleton<GameManager>.Instance.screen8State.WaterIsOpen == true)
					{
						SetState (SCREEN_STATE.FlushWater);
					}
					else
					{
						SetState (SCREEN_STATE.FlushEmpty);
					}
				}
				else
				{
					SetState (SCREEN_STATE.OpenLeftDoor);
				}


			}
			else if (mState == SCREEN_STATE.FacingToiletB)
			{
				// Mechanic of water filled...
				if (Singleton<GameManager>.Instance.screen8State.WaterIsOpen == true)
				{
					SetState (SCREEN_STATE.FlushWater);
				}
				else
				{
					SetState (SCREEN_STATE.FlushEmpty);
				}
				
			}
			else if (mState == SCREEN_STATE.InToilet)
			{
				// From inside the toilet, tapping the left door flushes again through the
				// "flash_again" branch of FlushWater.
				SetState (SCREEN_STATE.FlushWater);
			}
			
		}
		else if (UIObject.Equals (mUIExitLeftImage))
		{
			// Exiting from inside the toilet only steps back out to the left door. Every other
			// state leaves the screen.
			if (mState == SCREEN_STATE.InToilet)
			{
				SetState (SCREEN_STATE.GetOutOfLeftToilet);
			}
			else
			{
				SetState (SCREEN_STATE.ExitLeft);
			}
			
		}
		else if (UIObject.Equals (mUIScrewDriverImage))
		{
			SetState (SCREEN_STATE.TakeScrewDriver);
		}
	}

	// Riddles
	void ContinueRiddlesGame()
	{
		// Loads the next riddle into the canvas and starts the reveal coroutine. The options are
		// cleared and made tappable again, because the previous answer left them disabled.
		SetPicHintActive (false);
		for (int i = 0; i < 4; i++)
		{
			mRiddleOptions[i].color = new Color (0,0,0,0);
			mRiddleOptions[i].raycastTarget = true;
		}

		RiddleClass.DifficaultyEnum riddleDifficultyToStartWith;
		// Example: counts 0 and 1 pick the first and second Easy riddle in shuffled order, 2 picks
		// the first Medium and 3 the first Hard. Any other count picks the Easy riddle at that
		// position.
		if (mNumOfRiddlesSolved == 2)
		{
			riddleDifficultyToStartWith = RiddleClass.DifficaultyEnum.Medium;
			mCurrentRiddleIndex = RiddleHelperGetNextIndex (riddleDifficultyToStartWith, 0);
		}
		else if(mNumOfRiddlesSolved == 3)
		{
			riddleDifficultyToStartWith = RiddleClass.DifficaultyEnum.Hard;
			mCurrentRiddleIndex = RiddleHelperGetNextIndex (riddleDifficultyToStartWith, 0);
		}
		else
		{
			riddleDifficultyToStartWith = RiddleClass.DifficaultyEnum.Easy;
			mCurrentRiddleIndex = RiddleHelperGetNextIndex (riddleDifficultyToStartWith, mNumOfRiddlesSolved);
		}

		// Besides the index, RiddleHelperGetNextIndex has also set mCurrentRiddleType, and the
		// layout branch below depends on it.
		Debug.Log ("Current game: " + mNumOfRiddlesSolved + ", Difficaulty: " + riddleDifficultyToStartWith + ", Starting Couple riddle type, riddle index: " + mCurrentRiddleIndex + ", folder index: " + riddles[mCurrentRiddleIndex].folderIndex);

		if (mCurrentRiddleType == RiddleClass.TypeRiddle.Forth)
		{			
			for (int i = 0; i < mRiddleForthImages.Length; i++)
			{
				// Example: folderIndex 7 with i = 0 gives "riddle_7_i1". The big image uses the
				// suffix "_bi" in the same folder.
				string imageName = "riddle_" + riddles[mCurrentRiddleIndex].folderIndex + "_i" + (i+1);

				// Images are loaded hidden. The coroutine reveals them one by one in time with the
				// animation.
				mRiddleForthImages[i].enabled = false;
				mRiddleForthImages[i].sprite = Resources.Load<Sprite>("Riddles/TypeForth/" + imageName);

			}

			for (int i = 0; i < mRiddleCouplesImages.Length; i++)
			{
				mRiddleCouplesImages[i].enabled = false;
			}

			mRiddleBigImage.sprite = Resources.Load<Sprite>("Riddles/TypeForth/riddle_" + riddles[mCurrentRiddleIndex].folderIndex + "_bi");


			mThreeGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
			mThreeGAFMovieClip.setSequence ("riddle", true);
			mBubblesBGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
			mBubblesBGAFMovieClip.setSequence ("riddle", true);

			Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_s7_riddle1);
		}
		else if (mCurrentRiddleType == RiddleClass.TypeRiddle.Coupls)
		{
			for (int i = 0; i < mRiddleCouplesImages.Length; i++)
			{
				string imageName = "riddle_" + riddles[mCurrentRiddleIndex].folderIndex + "_i" + (i+1);

				mRiddleCouplesImages[i].enabled = false;
				mRiddleCouplesImages[i].sprite = Resources.Load<Sprite>("Riddles/TypeCouples/" + imageName);

			}

			for (int i = 0; i < mRiddleForthImages.Length; i++)
			{
				mRiddleForthImages[i].enabled = false;

			}

			mRiddleBigImage.sprite = Resources.Load<Sprite>("Riddles/TypeCouples/riddle_" + riddles[mCurrentRiddleIndex].folderIndex + "_bi");


			mThreeGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
			mThreeGAFMovieClip.setSequence ("riddle_2", true);
			mBubblesBGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
			mBubblesBGAFMovieClip.setSequence ("riddle_2", true);

			Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_s7_riddle2);
		}

		// The big image and the options stay hidden until the coroutine finishes, so an answer
		// cannot be tapped before the riddle is fully shown.
		mRiddleBigImage.enabled = false;
		mRiddleCanvas.SetActive (true);
		mRiddleOptionsGroup.SetActive (false);
		StartCoroutine (ShowRiddleImages ());
	}

	/// <summary>
	/// Reveals the clue images on fixed delays. A Forth riddle reveals its big image after 0.56 +
	/// 0.60 + 0.80 + 1.30 = 3.26 seconds, and a Coupls riddle after 0.6 + 0.95 + 1.88 = 3.43
	/// seconds. After the big image, it shows the options and turns the picture hint on.
	/// </summary>
	IEnumerator ShowRiddleImages()
	{
		if (mCurrentRiddleType == RiddleClass.TypeRiddle.Forth)
		{			
			yield return new WaitForSeconds (0.56f);
			mRiddleForthImages[0].enabled = true;

			yield return new WaitForSeconds (0.60f);
			mRiddleForthImages[1].enabled = true;

			yield return new WaitForSeconds (0.80f);
			mRiddleForthImages[2].enabled = true;

			yield return new WaitForSeconds (1.30f);
			mRiddleBigImage.enabled = true;


		}
		else if (mCurrentRiddleType == RiddleClass.TypeRiddle.Coupls)
		{
			yield return new WaitForSeconds (0.6f);
			mRiddleCouplesImages[0].enabled = true;

			yield return new WaitForSeconds (0.95f);
			mRiddleCouplesImages[1].enabled = true;

			yield return new WaitForSeconds (1.88f);
			mRiddleBigImage.enabled = true;
		}

		mRiddleOptionsGroup.SetActive (true);
		SetPicHintActive (true);
	}

	/// <summary>
	/// Dims two of the three wrong options and makes them untappable, leaving the answer and one
	/// wrong option.
	/// </summary>
	void RiddleGamesMake5050()
	{
		// Row n−1 lists the three wrong option numbers when option n is correct.
		int[][] DataOfLinesToIgnore = new int[][]
		{
			new int[]{2,3,4},
			new int[]{1,3,4},
			new int[]{1,2,4},
			new int[]{1,2,3},
		};


		// The three ways to choose two of the three wrong options, as positions within a row
		// above.
		int[][] DataOfPostionsToIgnore = new int[][]
		{
			new int[]{0,1},
			new int[]{0,2},
			new int[]{1,2},
		};

		int index = riddles[mCurrentRiddleIndex].solutionIndex;
		int[] linesToIgnore = DataOfLinesToIgnore[index-1];
		// Example: solutionIndex 3 selects row {1,2,4}. The random pair {0,2} picks options 1 and
		// 4, so mRiddleOptions[0] and [3] are dimmed.
		int[] itemsPositions = DataOfPostionsToIgnore[Random.Range(0,3)];
		for (int i = 0; i < 2; i++)
		{
			int lineToIgnore = linesToIgnore[itemsPositions[i]];

			// Hide this line
			mRiddleOptions[lineToIgnore-1].color = new Color (0,0,0,0.5f);
			// Half alpha marks the removed option, and turning off raycastTarget stops it from
			// receiving taps.
			mRiddleOptions[lineToIgnore-1].raycastTarget = false;
		}

	}


	/// <summary>
	/// Returns the array index of the riddleIndex-th riddle (0-based) with the given difficulty, in
	/// the current order, and sets mCurrentRiddleType to that riddle's type. If there is no such
	/// riddle it returns 0 and leaves the type unchanged.
	/// </summary>
	public int RiddleHelperGetNextIndex(RiddleClass.DifficaultyEnum riddleDifficaulty, int riddleIndex)
	{
		int returnValue = 0;

		int index=0;
		for (int i = 0; i < riddles.Length; i++) 
		{
			if (riddles [i].difficaulty == riddleDifficaulty) 
			{
				// The counter rises only on matching entries. Example: with Hard entries at 4 and
				// 9, riddleIndex 1 returns 9.
				if (index == riddleIndex)
				{
					mCurrentRiddleType = riddles [i].type;
					returnValue = i;
					break;
				}

				index++;
			}
		}

		return returnValue;
	}

	/// <summary>
	/// Handles a tap on an answer option. It checks the answer, locks all options and starts the X
	/// or V animation, whose end event continues the game.
	/// </summary>
	void OnPointerDownDelegate(PointerEventData data)
	{
		if (data.pointerEnter != null)
		{
			Debug.Log("OnPointerDownDelegate called. " + data.pointerEnter.gameObject.name);

			string objectName = data.pointerEnter.gameObject.name;

			// "RiddleOption" is 12 characters long, so character 12 of "RiddleOption3Image" is the
			// option digit, here 3.
			int objectIndex = int.Parse (objectName[12].ToString ());

			Debug.Log ("Object index: " + objectIndex + ", solution index: " + riddles[mCurrentRiddleIndex].solutionIndex);

			// Play X & V
			mXVGAFMovieClip.GetComponent<MeshRenderer>().enabled = true;
			mXVGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;

			mRiddleBigImage.enabled = false;

			// The round number is sent as the count plus 1, before the count is changed below.
			Singleton<AnalyticsUtils>.Instance.SendRiddleGameProgress ((mNumOfRiddlesSolved+1).ToString (), riddles [mCurrentRiddleIndex].difficaulty.ToString (), objectIndex == riddles [mCurrentRiddleIndex].solutionIndex);

			// clear other options
			for (int i = 0; i < 4; i++)
			{
				// All options are cleared and locked, so no second tap lands during the X/V
				// animation. ContinueRiddlesGame unlocks them.
				mRiddleOptions[i].color = new Color (0,0,0,0);
				mRiddleOptions[i].raycastTarget = false;
			}

			// is result true?
			if (objectIndex == riddles[mCurrentRiddleIndex].solutionIndex)
			{
				Debug.Log ("Won riddle");
				// The count is updated before the V plays. The bubbles handler reads it when the
				// out sequence ends.
				mNumOfRiddlesSolved++;
				mXVGAFMovieClip.setSequence ("V", true);

			}
			else
			{
				Debug.Log ("Lose riddle");
				// Any miss resets the run. The bubbles handler then sees 0 and sends the hero back
				// to the right door, so a new run starts over with an Easy riddle.
				mNumOfRiddlesSolved = 0;
				mXVGAFMovieClip.setSequence ("X", true);

				Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_s7_riddle_wrong);
			}
		}



	}






	/// <summary>
	/// While the riddle run is active the hint is the 50/50. Otherwise the first matching progress
	/// condition, checked in order, gives the hint, and 0 means none applies.
	/// </summary>
	public override int GetPicHintIndex(bool activated)
	{
		int hintIndex = 0;

		if (mState == SCREEN_STATE.StartRiddle)
		{
			hintIndex = HintsManager.SCREEN7_RIDDLE_50_50;
		}
		else
		{
			// The water being open on the other screen while the screwdriver is not yet taken
			// outranks every other hint.
			if (Singleton<GameManager>.Instance.screen8State.WaterIsOpen == true && Singleton<GameManager>.Instance.screen7State.AlreadyGotScrewDriver == false)
			{
				hintIndex = HintsManager.SCREEN7__NEED_TAKE_SCREWDRIVER;
			}
			else if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S7_ToiletPaper))
			{
				hintIndex = HintsManager.SCREEN7__NEED_TOILET_PAPER;
			}
			else if (Singleton<GameManager>.Instance.screen8State.WaterIsOpen == false && Singleton<GameManager>.Instance.screen8State.FirstTimeOnScreen == false)
			{
				hintIndex = HintsManager.SCREEN7__DROP_OF_WATER;
			}
			else if (Singleton<GameManager>.Instance.screen7State.AlreadyGotScrewDriver == true && Singleton<GameManager>.Instance.screen8State.HatchIsOpen == false)
			{
				hintIndex = HintsManager.SCREEN7__NEED_OPEN_HATCH;
			}
			else if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S7_Wheel))
			{
				hintIndex = HintsManager.SCREEN7__MAZE_TO_WHEEL;
			}
		}

		return hintIndex;

	}

	/// <summary>
	/// Turns the hint off before applying the 50/50, so it can be used only once per riddle until
	/// ShowRiddleImages turns it on again.
	/// </summary>
	public override void HandleSelfPicHint(int picHintIndex)
	{
		if (picHintIndex == HintsManager.SCREEN7_RIDDLE_50_50)
		{
			SetPicHintActive (false);
			RiddleGamesMake5050 ();
		}
	}
}
