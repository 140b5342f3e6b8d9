/*
 * Runs one game screen as a state machine. Button presses and the end of each hero animation
 * sequence call SetState, which starts the matching hero and tree sequences, sounds and UI, then
 * stores the new state in mState. Entering ends in a wait state. From there the hero can walk out
 * left or right, walk to the tree, or open the tree, which loads a pattern mini-game. The
 * mini-game reports back through the lights-game progress event, which leads to a close or win
 * sequence. A looping coroutine plays idle sequences chosen by mState, and GetPicHintIndex picks a
 * hint from progress flags kept for several screens.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System.Collections;
using DG.Tweening;
using GAF.Core;
using GAF.Assets;
using GAFInternal.Core;
using System.Collections.Generic;

public class Screen29Manager : ScreenBaseScript
{
	/// <summary>
	/// Each value is handled by one case in SetState. WaitRight means the hero stands at the tree
	/// and WaitLeft means the hero stands at the left spot, as the sequence names used with each
	/// show.
	/// </summary>
	private enum SCREEN_STATE
	{
		None,
		EnterFromRight,
		EnterFromLeft,
		WaitLeft,
		WaitRight,
		GoOutLeft,
		GoOutRight,
        GoToTree,
        PlayGame,
        WinGame,
        HandleTree,
        GameClose,
	};

	/// <summary>
	/// Starts as None, so the first SetState call from OnStartScreen always differs from it and is
	/// carried out.
	/// </summary>
	private SCREEN_STATE mState = SCREEN_STATE.None;

    /// <summary>
    /// The hero clip's stop callback drives every automatic state change. The tree clip is only
    /// ever told what to play.
    /// </summary>
    private GAFBakedMovieClip mHeroGAFMovieClip = null;
    private GAFBakedMovieClip mTreeGAFMovieClip = null;

    /// <summary>
    /// These three objects are looked up by name in Start and matched by reference against the
    /// pressed object in OnUIPress.
    /// </summary>
    private GameObject mUIGoLeftImage = null;
	private GameObject mUIGoRightImage = null;
	private GameObject mUITreeImage = null;

    /// <summary>
    /// Holds the mini-game instance created in PlayGame, so GameClose and WinGame can destroy it.
    /// </summary>
    private GameObject mPatternGameCanvas = null;

    /// <summary>
    /// Kept so OnPrepareToCloseScreen can stop this exact coroutine.
    /// </summary>
    private Coroutine mIdleGraphicCoroutine = null;

    // Use this for initialization
    void Start()
	{
		mScreenIndex = 30;

		InitBaseScript();

        mUIGoLeftImage = GameObject.Find("UI_AL29GoLeftImage");
        mUIGoRightImage = GameObject.Find("UI_AR29GoRightImage");
        mUITreeImage = GameObject.Find("UI29TreeImage");

        // GameObject.Find returns null when no active object has the name, so these lines throw if
        // either baked clip object is missing or inactive.
        mHeroGAFMovieClip = GameObject.Find("hero29a_baked").GetComponent<GAFBakedMovieClip>();
        mTreeGAFMovieClip = GameObject.Find("tree29_baked").GetComponent<GAFBakedMovieClip>();
        // Every hero sequence in this class is played with wrap mode Once. This handler reads the
        // name of the sequence that just stopped and picks the next state from it. Names not
        // listed here, such as idle_tree and idle_L, leave the state as it is.
        mHeroGAFMovieClip.on_stop_play += delegate (IGAFMovieClip movieClip) {
            string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());

            if (sequenceName == "enter_R")
            {
                SetState(SCREEN_STATE.WaitRight);
            }
            else if (sequenceName == "enter_L")
            {
                SetState(SCREEN_STATE.WaitLeft);
            }
            else if (sequenceName == "win")
            {
                // The owl item and the analytics event are recorded before the state change. The
                // tree is switched to its won idle at once instead of waiting for the idle
                // coroutine.
                Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S29_Owl);
                SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN29__GOT_OWL);

                mTreeGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mTreeGAFMovieClip.setSequence("win_idle", true);

                SetState(SCREEN_STATE.WaitRight);
            }
            else if (sequenceName == "idle_L_to_idle_tree")
            { // end go to tree motion
                // The walk ends with the hero at the tree, which this class calls WaitRight. A
                // later tree press in that state opens the tree instead of walking again.
                SetState(SCREEN_STATE.WaitRight);
            }
            else if (sequenceName == "game_start")
            {
                // launch the game
                SetState(SCREEN_STATE.PlayGame);
            }
            else if (sequenceName == "close")
            {
                SetState(SCREEN_STATE.WaitRight);
            } 
			else if (sequenceName == "idle_tree_to_outR" || sequenceName == "idle_L_to_outR")
			{ // end go out right motion
                // Tells the neighbouring screen which side the hero will come in from, because
                // that screen reads EnterFrom the same way OnStartScreen reads it below.
                Singleton<GameManager>.Instance.screen28State.EnterFrom = GameManager.Screen28State.EnterFromEnum.Left;
                SendScreenFinishedEvent(false, 29);
            }
			else if (sequenceName == "idle_tree_to_outL" || sequenceName == "idle_L_to_outL")
			{ // end go out left motion
                // Leaving left sets the entry side of the other neighbouring screen, so each exit
                // writes only the state of the screen it leads to.
                Singleton<GameManager>.Instance.screen30State.EnterFrom = GameManager.Screen30State.EnterFromEnum.Right;
                SendScreenFinishedEvent(false);
            }
        };

        StartCommon();
	}

	public override void OnStartScreen()
	{
        // Resets the hint marks before the entry state runs, so the hint checks made inside
        // SetState start from a clean UI.
        HandleMarksOnUI();
        TurnOffAllMarks();

        mBackgroundImage.SetActive(true);

        // The entry side was written by whichever neighbour the hero came from. The flow analytics
        // event is sent only on entry from the right.
        if (Singleton<GameManager>.Instance.screen29State.EnterFrom == GameManager.Screen29State.EnterFromEnum.Right)
        {
            SetState(SCREEN_STATE.EnterFromRight);
            SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN29__ENTER);
        }
        else
        {
            SetState(SCREEN_STATE.EnterFromLeft);
        }
        
        // The first idle change happens 3 to 5 seconds after this call, so it does not cut into
        // the enter sequence that has just started.
        mIdleGraphicCoroutine = StartCoroutine(IdleGraphic());

        // Listening starts on every screen start and is undone in OnPrepareToCloseScreen, so the
        // handler is registered once per visit.
        Singleton<EventManagerScript>.Instance.StartListening("event__lightsGameProgress", OnLightsGameProgress);
    }

    public override void OnPrepareToCloseScreen()
    {
        Singleton<EventManagerScript>.Instance.StopListening("event__lightsGameProgress", OnLightsGameProgress); // just in case

        Singleton<AudioManager>.Instance.StopSound2();
        // Stops the idle loop so it cannot set sequences on clips after the screen has begun
        // closing.
        StopCoroutine(mIdleGraphicCoroutine);

        base.OnPrepareToCloseScreen();
    }

    void OnLightsGameProgress(System.Object obj)
    {
        // The event payload must be a boxed int or this cast throws. Values other than the two
        // handled here are ignored.
        int param = (int)obj;

        if (param == 7)
        { // close message
            SetState(SCREEN_STATE.GameClose);
        }
        else if (param == 8)
        { //  success
            // The flag is set before the state change because the win path reads it later.
            // WaitRight uses it to hide the tree button, and IdleGraphic uses it to choose
            // win_idle.
            Singleton<GameManager>.Instance.screen29State.wonTreeGame = true;
            SetState(SCREEN_STATE.WinGame);
        }
    }

    IEnumerator IdleGraphic()
    { // handle the screen idle graphics
        while (true)
        {
            // The integer overload of Random.Range excludes its maximum, so each wait is 3, 4 or 5
            // seconds and a full loop takes 6 to 10 seconds.
            yield return new WaitForSeconds(Random.Range(3, 6));

            // The hero idles only in the two wait states, so walking, entry and game sequences are
            // never cut short.
            if (mState == SCREEN_STATE.WaitRight)
            {
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mHeroGAFMovieClip.setSequence("idle_tree", true);
            }
            else if (mState == SCREEN_STATE.WaitLeft)
            {
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mHeroGAFMovieClip.setSequence("idle_L", true);
            }

            yield return new WaitForSeconds(Random.Range(3, 6));

            // Until the game is won, the tree idles only around entry and wait states. After a
            // win, win_idle plays on every loop whatever the state.
            if (Singleton<GameManager>.Instance.screen29State.wonTreeGame == false)
            {
                if(mState == SCREEN_STATE.WaitRight || mState == SCREEN_STATE.WaitLeft || mState == SCREEN_STATE.EnterFromLeft 
					|| mState == SCREEN_STATE.EnterFromRight || mState == SCREEN_STATE.EnterFromLeft)
				{
                    mTreeGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mTreeGAFMovieClip.setSequence("tree_idle", true);
                }
            }
            else
            {
                mTreeGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mTreeGAFMovieClip.setSequence("win_idle", true);
            }
        }
    }

    /// <summary>
    /// Requests for the current state do nothing. Each case runs while mState still holds the
    /// previous state, which the walk-out cases use to choose their sequence. Only after the switch
    /// is the new state stored and the hints rechecked.
    /// </summary>
    void SetState(SCREEN_STATE newState)
	{
		if (mState != newState)
		{
			Debug.Log("Screen state from: " + mState + " to: " + newState);

			SCREEN_STATE nextToActivateState = SCREEN_STATE.None; // some state require to set other state at the end

			switch (newState)
			{
			case SCREEN_STATE.EnterFromRight:
                {
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("enter_R", true);

                    mTreeGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mTreeGAFMovieClip.setSequence("tree_idle", true);

                    Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s29_hero_walk, true);
                    ShowONGoingAnimation();
                }
				break;

			case SCREEN_STATE.EnterFromLeft:
                {
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("enter_L", true);

                    Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s29_hero_walk, true);
                    ShowONGoingAnimation();
                }
                break;

			// Both wait states show the navigation arrows and stop the looping walk sound. The
			// tree button stays visible only until the tree game is won.
			case SCREEN_STATE.WaitLeft:
            case SCREEN_STATE.WaitRight:
                {
                    mUIGoLeftImage.SetActive(true);
                    mUIGoRightImage.SetActive(true);
					
					if(Singleton<GameManager>.Instance.screen29State.wonTreeGame == false)
					{
                        mUITreeImage.SetActive(true);
                    }
                    else
                    {
                        mUITreeImage.SetActive(false);
                    }

                    Singleton<AudioManager>.Instance.StopSound2();
                    HideOnGoingAnimation();

                    if (Singleton<GameManager>.Instance.screen29State.FirstTimeOnScreen)
                    {
                        Singleton<GameManager>.Instance.screen29State.FirstTimeOnScreen = false;
                    }
                }
				break;

			case SCREEN_STATE.GoOutRight:
				// The walk-out sequence depends on where the hero stands. The sequence ending
				// handler maps both possible names to the same screen exit.
				if (mState == SCREEN_STATE.WaitRight)
				{
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("idle_tree_to_outR", true);
				}
                else if (mState == SCREEN_STATE.WaitLeft)
                {
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("idle_L_to_outR", true);
                }

                Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s29_hero_walk, true);
                ShowONGoingAnimation();
                break;

			case SCREEN_STATE.GoOutLeft:
                if (mState == SCREEN_STATE.WaitRight)
                {
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("idle_tree_to_outL", true);
                }
                else if (mState == SCREEN_STATE.WaitLeft)
                {
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("idle_L_to_outL", true);
                }

                Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s29_hero_walk, true);
                ShowONGoingAnimation();
                break;

            // Reached from a tree press in any state other than WaitRight. The sequence used
            // assumes the hero starts from the left spot.
            case SCREEN_STATE.GoToTree:
				// hero movement to tree
				mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHeroGAFMovieClip.setSequence("idle_L_to_idle_tree", true);

                Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s29_hero_walk, true);
                ShowONGoingAnimation();
                break;

            case SCREEN_STATE.HandleTree:
                // Hint buttons stay hidden for the whole mini-game and come back in GameClose or
                // WinGame.
                Singleton<ScreensManager>.Instance.ShowHintButtons(false, false);
                // hero starts the game
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mHeroGAFMovieClip.setSequence("game_start", true);

                // tree open
                mTreeGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                // Both clips open together, but only the hero's game_start ending moves the screen
                // on to PlayGame.
                mTreeGAFMovieClip.setSequence("open", true);

                Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s29_game_pop);
                ShowONGoingAnimation();
                break;

            case SCREEN_STATE.PlayGame:
                // The prefab is loaded from Resources by path. Passing true to SetParent keeps its
                // world position when it is attached under this screen.
                mPatternGameCanvas = Instantiate(Resources.Load("PatternGame/PatternGameCanvas")) as GameObject;
                mPatternGameCanvas.transform.SetParent(this.transform, true);

                // PrepareGame is called only after the canvas is parented to this screen.
                mPatternGameCanvas.GetComponent<PatternGameControllerScript>().PrepareGame();
                break;

            case SCREEN_STATE.GameClose:
                // destroy the game
                Destroy(mPatternGameCanvas);

                // hero close scroll
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                // The hero's close sequence ends in the handler in Start, which returns the screen
                // to WaitRight.
                mHeroGAFMovieClip.setSequence("close", true);

                // tree close
                mTreeGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mTreeGAFMovieClip.setSequence("close", true);

                Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s29_pop_down);
                ShowONGoingAnimation();
                Singleton<ScreensManager>.Instance.ShowHintButtons(true, true);
                break;

            case SCREEN_STATE.WinGame:
                // destroy the game
                Destroy(mPatternGameCanvas);

                // hero win scroll
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                // The hero's win sequence ending is what awards the owl, so the item is added only
                // after this animation finishes.
                mHeroGAFMovieClip.setSequence("win", true);

                // tree win
                mTreeGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mTreeGAFMovieClip.setSequence("win", true);

                Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s29_win);
                ShowONGoingAnimation();
                Singleton<ScreensManager>.Instance.ShowHintButtons(true, true);
                break;
            }

            // Stored before the hint checks because GetPicHintIndex reads mState to tell whether
            // the game is running.
            mState = newState;
            CheckPicHintActivation();
            CheckBHintActivation();

            // some state require setting other state at the end
            if (nextToActivateState != SCREEN_STATE.None)
            {
                // Recursion runs only when a case has set a follow-up state. The change check at
                // the top stops a state from repeating itself.
                SetState(nextToActivateState);
            }
        }
	}

	public override void OnUIPress( GameObject UIObject)
	{
		// For GameObject, Equals compares references, so only the exact objects found in Start
		// match.
		if (UIObject.Equals(mUIGoLeftImage) == true)
		{
			SetState(SCREEN_STATE.GoOutLeft);
		}
		else if (UIObject.Equals(mUIGoRightImage) == true)
		{
			SetState(SCREEN_STATE.GoOutRight);
		}
		else if (UIObject.Equals(mUITreeImage) == true)
		{
            // At the tree the press opens it. Anywhere else the hero walks there first, and that
            // walk ends in WaitRight, so a second press opens the tree.
            if (mState == SCREEN_STATE.WaitRight)
            {
                SetState(SCREEN_STATE.HandleTree);
            }
            else
            {
                SetState(SCREEN_STATE.GoToTree);
            }
        }
	}


	/////////////////////

	public override int GetPicHintIndex(bool activated)
	{
		// Stays 0 when none of the progress checks below match.
		int hintIndex = 0;

        // During the mini-game the hint follows the current level. For example, level 2 gives
        // SCREEN_29_GAME_LEVEL1 + 2.
        if (mState == SCREEN_STATE.PlayGame)
        {
            hintIndex = HintsManager.SCREEN_29_GAME_LEVEL1 + Singleton<GameManager>.Instance.screen29State.treeGameLevel;
        }
        else if (Singleton<GameManager>.Instance.screen28State.stringInPlace == false )
        {
            hintIndex = HintsManager.SCREEN_28_ATTACH_STRING;
        }
        else if (Singleton<GameManager>.Instance.screen28State.stringInPlace == true &&
			Singleton<GameManager>.Instance.screen28State.owlOnSwing == false)
		{
			hintIndex = HintsManager.SCREEN_28_OWL_ON_SWING;
		}
		else if (Singleton<GameManager>.Instance.screen28State.owlOnSwing == true && 
			Singleton<GameManager>.Instance.screen27State.owlState == GameManager.Screen27State.OwlStateEnum.Regular)
		{
			hintIndex = HintsManager.SCREEN_28_OWL_ON_GROUND1;
		}
		else if (Singleton<GameManager>.Instance.screen27State.owlState == GameManager.Screen27State.OwlStateEnum.Turned)
		{
			hintIndex = HintsManager.SCREEN_28_OWL_ON_GROUND2;
		}
		else if (Singleton<GameManager>.Instance.screen30State.FirstTimeOnScreen == false &&
			Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S30_Remote) == false &&
			Singleton<GameManager>.Instance.screen30State.remoteOnFloor == false)
		{
			hintIndex = HintsManager.SCREEN_30_CATCH_MAN;
		}
        else if (Singleton<GameManager>.Instance.screen30State.FirstTimeOnScreen == false &&
            Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S30_Remote) == true &&
            Singleton<GameManager>.Instance.screen28State.tvWasOn == false)
        {
            hintIndex = HintsManager.SCREEN_28_WATCH_TV;
        }
        else if (Singleton<GameManager>.Instance.screen30State.FirstTimeOnScreen == false &&
            Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S30_Remote) == true &&
            Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S28_Spoon) == true &&
            Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S31_Coin2) == false)
        {
            hintIndex = HintsManager.SCREEN_31_REMEMBER_TV;
        }

        return hintIndex;
	}
}
