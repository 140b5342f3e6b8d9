/*
 * Runs this screen's hero, boss and minigame flow as a state machine. UI presses and the end of
 * each GAF animation sequence call SetState, and each state starts its own animations, sounds and
 * UI images. The hero, red and game clips report finished sequences through on_stop_play handlers
 * registered in Start, and those handlers choose the next state by sequence name. A minigame round
 * runs from the game clip's "game_in" and "game_tut" sequences to its "game_out" sequence.
 * BossGameScript reports the result through OnGameFinished, or the player leaves through
 * GameCloseButtonPressed, and each loss makes the next round easier.
 */
using UnityEngine;
using System.Collections;
using GAF.Core;
using GAF.Assets;

public class Screen32Manager : ScreenBaseScript
{
	// Screen State
	enum SCREEN_STATE
	{
		None = 0,
		RedIn,
		Enter,
		WaitRight,
		GoOutRight,

		HandleGame,
		PlayGame,
		WinGame,
		LoseGame,

		WaitAfterWin,
		GoOutLeft
	}
	private SCREEN_STATE mState;

	/// <summary>
	/// Counts losses since OnStartScreen reset it to 0; it indexes mGameDifficaultyProgress and is
	/// sent with each game result to analytics.
	/// </summary>
	private int mGameDifficaultyProgressInedx;
	private int mCurrentGameDifficaulty;
	/// <summary>
	/// Difficulty passed to InitializeGame for each attempt: 4 on the first try, 3 after one or two
	/// losses, and 2 after three or more, because past the end of the table the last value is
	/// reused.
	/// </summary>
	private int[] mGameDifficaultyProgress = new int[] {4, 3, 3, 2, 2};

	// Resources
	private GAFBakedMovieClip mHeroGAFMovieClip;
	private GAFBakedMovieClip mBossGAFMovieClip;
	private GAFBakedMovieClip mRedGAFMovieClip;
	private GAFBakedMovieClip mGameGAFMovieClip;

	private GameObject mUIGoRightImage;
	private GameObject mUIGoLeftImage;

	private GameObject mUIGameImage;

	private GameObject mCoinsOnTableImage;

	private BossGameScript mBossGameScript;
	private GameObject mGameCanvas;

	/// <summary>
	/// Kept so OnPrepareToCloseScreen can stop the idle loop that OnStartScreen starts.
	/// </summary>
	private Coroutine mIdleGraphicCoroutine;

	enum CloseGameReasonEnum
	{
		Win = 0,
		Lose,
		Clsoe
	}
	/// <summary>
	/// Set by OnGameFinished or GameCloseButtonPressed before "game_out" plays, and read when that
	/// sequence ends to choose the next state.
	/// </summary>
	private CloseGameReasonEnum mLastGameCloseReason;

	// Use this for initialization
	void Start()
	{
		mScreenIndex = 33;
		InitBaseScript();

		mHeroGAFMovieClip = GameObject.Find("hero32_baked").GetComponent<GAFBakedMovieClip>();
		mBossGAFMovieClip = GameObject.Find("boss32_baked").GetComponent<GAFBakedMovieClip>();
		mRedGAFMovieClip = GameObject.Find("red32_baked").GetComponent<GAFBakedMovieClip>();
		mGameGAFMovieClip = GameObject.Find("game32_baked").GetComponent<GAFBakedMovieClip>();

		// The game and hero clips stay hidden until StartGame and the Enter state turn their
		// renderers on.
		mGameGAFMovieClip.GetComponent<Renderer>().enabled = false;
		mHeroGAFMovieClip.GetComponent<Renderer>().enabled = false;

		mUIGoRightImage = GameObject.Find("UI_AR32GoRightImage");
		mUIGoLeftImage = GameObject.Find("UI_AL32GoLeftImage");

		mUIGameImage = GameObject.Find("UI32GameImage");

		mCoinsOnTableImage = GameObject.Find("CoinsOnTable32");

		mGameCanvas = GameObject.Find("GameCanvas");

		mBossGameScript = this.GetComponent<BossGameScript>();

		// Ends of hero sequences drive most transitions; sequence names not listed here, such as
		// "idle", change nothing.
		mHeroGAFMovieClip.on_stop_play += delegate(GAFInternal.Core.IGAFMovieClip movieClip)
		{
			string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
			if (sequenceName == "enter")
			{
				SetState(SCREEN_STATE.WaitRight);
			}
			else if (sequenceName == "back")
			{
				// Records for screen 31 that it is entered from the left, then finishes this
				// screen with 32 as the second argument.
				GameManager.Instance.screen31State.EnterFrom = GameManager.Screen31State.EnterFromEnum.Left;
				SendScreenFinishedEvent(false, 32);
			}
			else if (sequenceName == "ask_red")
			{
				SetState(SCREEN_STATE.WaitRight);
			}
			else if (sequenceName == "win")
			{
				SetState(SCREEN_STATE.WaitAfterWin);
			}
			else if (sequenceName == "lose")
			{
				SetState(SCREEN_STATE.WaitRight);
			}
			else if (sequenceName == "out")
			{
				// Seconds since screenTimeCounter was set, cut to whole seconds by the cast, e.g.
				// 12.8 becomes 12.
				float screenDurationInSecs = Time.time - GameManager.Instance.screenTimeCounter;
				AnalyticsUtils.Instance.SendScreenTiming(this.gameObject.name, (long)(screenDurationInSecs));
				SendScreenFinishedEvent(true);
			}
			else if (sequenceName == "give")
			{
				// Consumes the three coins that HandleGame checked and remembers that the boss
				// holds them, so later game presses skip the give animation and go straight to
				// PlayGame.
				ItemsManager.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S27_Coin);
				ItemsManager.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S31_Coin);
				ItemsManager.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S31_Coin2);
				GameManager.Instance.screen32State.bossHaveCoins = true;

				mCoinsOnTableImage.SetActive(true);

				SetState(SCREEN_STATE.PlayGame);
			}
		};

		// Ends of game clip sequences drive the minigame: "game_in" sets up and plays the
		// tutorial, "game_tut" starts play, and "game_out" acts on the stored close reason.
		mGameGAFMovieClip.on_stop_play += delegate(GAFInternal.Core.IGAFMovieClip movieClip)
		{
			string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
			if (sequenceName == "game_in")
			{
				// Clamps to the last entry once the losses outrun the table, so the index can keep
				// growing without reading out of range.
				if (mGameDifficaultyProgressInedx >= mGameDifficaultyProgress.Length)
				{
					mCurrentGameDifficaulty = mGameDifficaultyProgress[mGameDifficaultyProgress.Length - 1];
				}
				else
				{
					mCurrentGameDifficaulty = mGameDifficaultyProgress[mGameDifficaultyProgressInedx];
				}
				mGameCanvas.SetActive(true);

				// Added for each round and removed in OnGameFinished or GameCloseButtonPressed, so
				// rounds that end through either path do not stack duplicate handlers.
				mBossGameScript.on_game_finished += OnGameFinished;
				mBossGameScript.InitializeGame(mCurrentGameDifficaulty);

				mGameGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				mGameGAFMovieClip.setSequence("game_tut", true);
			}
			else if (sequenceName == "game_tut")
			{
				mBossGameScript.StartGame();
			}
			else if (sequenceName == "game_out")
			{
				if (mLastGameCloseReason == CloseGameReasonEnum.Win)
				{
					// Analytics gets the loss count before this result together with the
					// difficulty just played.
					AnalyticsUtils.Instance.SendBossGameStat(mGameDifficaultyProgressInedx, mCurrentGameDifficaulty, true);
					SetState(SCREEN_STATE.WinGame);
				}
				else if (mLastGameCloseReason == CloseGameReasonEnum.Lose)
				{
					AnalyticsUtils.Instance.SendBossGameStat(mGameDifficaultyProgressInedx, mCurrentGameDifficaulty, false);
					// Only a loss raises the index; closing the game leaves the difficulty
					// unchanged.
					mGameDifficaultyProgressInedx++;
					SetState(SCREEN_STATE.LoseGame);
				}
				else if (mLastGameCloseReason == CloseGameReasonEnum.Clsoe)
				{
					// Closing goes back to waiting without the lose animation or any analytics.
					SetState(SCREEN_STATE.WaitRight);
				}
			}
		};

		// Red's entrance ends in a looping idle and hands over to the hero's Enter state.
		mRedGAFMovieClip.on_stop_play += delegate(GAFInternal.Core.IGAFMovieClip movieClip)
		{
			string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
			if (sequenceName == "red_enter")
			{
				mRedGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mRedGAFMovieClip.setSequence("red_idle", true);
				SetState(SCREEN_STATE.Enter);
			}
		};

		StartCommon();
	}

	public override void OnStartScreen()
	{
		HandleMarksOnUI();
		TurnOffAllMarks();
		mBackgroundImage.SetActive(true);

		// Restores the coins shown on the table from saved state when the screen is entered again.
		mCoinsOnTableImage.SetActive(GameManager.Instance.screen32State.bossHaveCoins);

		// On the first visit red's entrance (RedIn) plays before Enter; on later visits red starts
		// idling and the screen goes straight to Enter.
		if (GameManager.Instance.screen32State.firstTimeOnScreen)
		{
			GameManager.Instance.screen32State.firstTimeOnScreen = false;
			SetState(SCREEN_STATE.RedIn);
			SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN32__ENTER);
		}
		else
		{
			mRedGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
			mRedGAFMovieClip.setSequence("red_idle", true);
			SetState(SCREEN_STATE.Enter);
		}

		mIdleGraphicCoroutine = this.StartCoroutine(IdleGraphic());

		// Difficulty restarts from the first entry on each visit; resetting it after SetState is
		// harmless because a round only begins on a later press.
		mGameDifficaultyProgressInedx = 0;
	}

	/// <summary>
	/// BossGameScript calls this when a round ends; it hides the game UI, unsubscribes and plays
	/// "game_out", and that sequence's end handler then acts on the stored result.
	/// </summary>
	void OnGameFinished(bool didWin)
	{
		mGameCanvas.SetActive(false);
		mBossGameScript.on_game_finished -= OnGameFinished;

		mLastGameCloseReason = didWin ? CloseGameReasonEnum.Win : CloseGameReasonEnum.Lose;

		mGameGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
		mGameGAFMovieClip.setSequence("game_out", true);
	}

	public override void OnPrepareToCloseScreen()
	{
		AudioManager.Instance.StopSound2();

		this.StopCoroutine(mIdleGraphicCoroutine);

		base.OnPrepareToCloseScreen();
	}

	/// <summary>
	/// Loops until it is stopped in OnPrepareToCloseScreen. Random.Range with ints excludes the
	/// max, so each wait is 1 or 2 seconds, and each pass tries a hero idle and then a boss idle.
	/// </summary>
	IEnumerator IdleGraphic()
	{
		while (true)
		{
			yield return new WaitForSeconds(Random.Range(1, 3));

			if (mState == SCREEN_STATE.WaitRight)
			{
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				mHeroGAFMovieClip.setSequence("idle", true);
			}

			yield return new WaitForSeconds(Random.Range(1, 3));

			// The boss may also idle during red's entrance and the hero's walk-in.
			if (mState == SCREEN_STATE.WaitRight || mState == SCREEN_STATE.RedIn || mState == SCREEN_STATE.Enter)
			{
				mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				mBossGAFMovieClip.setSequence("idle", true);
			}
		}
	}

	/// <summary>
	/// A request for the current state is ignored. The switch runs before mState is updated, so
	/// while a case runs, mState still holds the previous state.
	/// </summary>
	void SetState(SCREEN_STATE newState)
	{
		if (mState != newState)
		{
			Debug.Log("Screen state from: " + mState + " to: " + newState);

			// Lets a case chain into another state once this one is committed; only HandleGame
			// sets it.
			SCREEN_STATE pendingState = SCREEN_STATE.None;

			switch (newState)
			{
				case SCREEN_STATE.RedIn:
					mRedGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					mRedGAFMovieClip.setSequence("red_enter", true);

					AudioManager.Instance.PlaySound(AudioManager.Sound_s32_red_enter);

					ShowONGoingAnimation();

					break;

				case SCREEN_STATE.Enter:
					mHeroGAFMovieClip.GetComponent<Renderer>().enabled = true;

					mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("enter", true);

					AudioManager.Instance.PlaySound2(AudioManager.Sound_s32_hero_walk, true, 0.0f, 1.0f);

					ShowONGoingAnimation();
					break;

				case SCREEN_STATE.WaitRight:
					AudioManager.Instance.StopSound2();
					// The exit to the right is offered only while the boss has not yet received
					// the coins.
					mUIGoRightImage.SetActive(GameManager.Instance.screen32State.bossHaveCoins == false);
					mUIGameImage.SetActive(true);

					HideOnGoingAnimation();
					break;

				case SCREEN_STATE.GoOutRight:
					mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("back", true);

					ShowONGoingAnimation();
					break;

				case SCREEN_STATE.HandleGame:
					// There are three outcomes. If the hero holds all three coins, the give
					// animation plays and its end starts PlayGame. If the coins were already
					// given, PlayGame follows at once. Otherwise the ask animation plays and ends
					// back in WaitRight.
					if (ItemsManager.Instance.HaveItem(ItemsManager.GAME_ITEMS.S27_Coin) && ItemsManager.Instance.HaveItem(ItemsManager.GAME_ITEMS.S31_Coin) && ItemsManager.Instance.HaveItem(ItemsManager.GAME_ITEMS.S31_Coin2))
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("give", true);

						mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mBossGAFMovieClip.setSequence("give", true);

						AudioManager.Instance.PlaySound(AudioManager.Sound_s32_give);
					}
					else if (GameManager.Instance.screen32State.bossHaveCoins)
					{
						// Deferred so that mState becomes HandleGame first; the recursive SetState
						// then sees a different state and enters PlayGame.
						pendingState = SCREEN_STATE.PlayGame;
					}
					else
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("ask_red", true);

						mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mBossGAFMovieClip.setSequence("ask_red", true);

						AudioManager.Instance.PlaySound(AudioManager.Sound_s32_ask_red);
					}

					break;

				case SCREEN_STATE.PlayGame:
					StartGame();

					ShowONGoingAnimation();
					SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN32__START_GAME);

					AudioManager.Instance.PlaySound(AudioManager.Sound_s32_game_start);
					break;

				case SCREEN_STATE.WinGame:
					mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("win", true);
					mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					mBossGAFMovieClip.setSequence("win", true);
					mRedGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					mRedGAFMovieClip.setSequence("win", true);

					AudioManager.Instance.PlaySound(AudioManager.Sound_s32_win);

					ShowONGoingAnimation();
					SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN32__WIN_GAME);
	
					SocialServicesHelper.Instance.MarkAchievment("ACHIEVEMENT_ID_PLACEHOLDER", 100.0);

					break;

				case SCREEN_STATE.LoseGame:
					mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("lose", true);

					mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					mBossGAFMovieClip.setSequence("lose", true);

					AudioManager.Instance.PlaySound(AudioManager.Sound_s32_lose);

					ShowONGoingAnimation();
					break;

				case SCREEN_STATE.WaitAfterWin:
					mUIGoLeftImage.SetActive(true);

					//Show selfie
					ScreensManager.Instance.EnableSelfieImage(true, 6);


					HideOnGoingAnimation();
					break;

				case SCREEN_STATE.GoOutLeft:
					//Hide selfie
					ScreensManager.Instance.EnableSelfieImage(false);

					mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("out", true);

					AudioManager.Instance.PlaySound(AudioManager.Sound_s32_out);

					ShowONGoingAnimation();
					break;
			}

			mState = newState;

			// The hint checks run after every state change, once mState holds the new value.
			CheckPicHintActivation();
			CheckBHintActivation();

			if (pendingState != SCREEN_STATE.None)
			{
				SetState(pendingState);
			}
		}
	}

	/// <summary>
	/// Shows the game clip and plays "game_in"; the rest of the setup happens when that sequence
	/// ends.
	/// </summary>
	void StartGame()
	{
		mGameGAFMovieClip.GetComponent<Renderer>().enabled = true;
		mGameGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
		mGameGAFMovieClip.setSequence("game_in", true);
	}

	/// <summary>
	/// Maps the three tappable images to states; SetState drops a press for the state that is
	/// already active.
	/// </summary>
	public override void OnUIPress(GameObject UIObject)
	{
		if (UIObject.Equals(mUIGoRightImage))
		{
			SetState(SCREEN_STATE.GoOutRight);
		}
		else if (UIObject.Equals(mUIGameImage))
		{
			SetState(SCREEN_STATE.HandleGame);
		}
		else if (UIObject.Equals(mUIGoLeftImage))
		{
			SetState(SCREEN_STATE.GoOutLeft);
		}
	}

	/// <summary>
	/// Called by the game's close button. It mirrors OnGameFinished but records Clsoe, so
	/// "game_out" leads back to WaitRight with no analytics and no change in difficulty.
	/// </summary>
	public void GameCloseButtonPressed()
	{
		mGameCanvas.SetActive(false);
		mBossGameScript.on_game_finished -= OnGameFinished;

		mLastGameCloseReason = CloseGameReasonEnum.Clsoe;

		mGameGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
		mGameGAFMovieClip.setSequence("game_out", true);

		AudioManager.Instance.PlaySound(AudioManager.Sound_s32_game_close);
	}
}
