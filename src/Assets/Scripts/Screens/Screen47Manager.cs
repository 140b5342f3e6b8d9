/*
 * Runs one adventure screen as a state machine. Taps on hotspots reach OnUIPress, which calls
 * SetState; SetState starts one-shot GAF animations and sounds. The on_stop_play handlers attached
 * in Start read the name of each finished sequence, award or remove items, update the saved flags
 * in GameManager and choose the next state. A memory game, reached through the giraffe, shows
 * animals behind doors over four rounds and asks the player to pick the matching order among four
 * answer cubes before a timer runs out. A monkey game, opened by paying the driver, is a chain of
 * item trades across five monkey doors that ends with a banana.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using GAF.Core;
using GAFInternal.Core;

/// <summary>
/// Screen controller built on ScreenBaseScript. The base class supplies mBackgroundImage, the hint
/// checks, and the analytics and screen-finished helpers used here. This class overrides
/// OnStartScreen, OnUIPress and GetPicHintIndex from it.
/// </summary>
public class Screen47Manager : ScreenBaseScript
{
    public delegate void GameAnswerAnimationDelefate();
    public delegate void GameTimerExpieredDelegate();

    /// <summary>
    /// Number of memory-game doors looked up in Start. StartGameLevel indexes mGameDoors by door
    /// position, so no round in mMemoryGameLevels may ask for more doors than this.
    /// </summary>
    private static int GAME_NUMBER_OF_DOORS = 5;

    /// <summary>
    /// Current state. It starts as None, the enum's zero value, and is written only near the end of
    /// SetState, which ignores a request for the state already held.
    /// </summary>
    private Screen47Manager.SCREEN_STATE mState;

    /// <summary>
    /// Index of the memory round being played; it indexes mMemoryGameLevels. StartMemoryGame resets
    /// it to 0, and it moves up by one after each won round.
    /// </summary>
    private int mCurrentGameLevel;

    /// <summary>
    /// Position, 0 to 3, of the answer cube that holds the true door order for this round. It is
    /// drawn anew in every StartGameLevel.
    /// </summary>
    private int mCurrentLevelAnswerIndex;

    /// <summary>
    /// Animal ids, 0 to 7, shown behind the doors this round, in door order. This order is the
    /// correct answer the player must find.
    /// </summary>
    private List<int> mCurrentLevelAnimalsList;

    /// <summary>
    /// Door scripts for the memory game, found as Door1 to Door5. They are separate from mUIDoors,
    /// which are the monkey-game hotspots.
    /// </summary>
    private Screen47DoorScript[] mGameDoors;

    /// <summary>
    /// The four answer cubes. A cube's position in this array is the answerIndex that
    /// OnGameAnswerSelected compares with mCurrentLevelAnswerIndex.
    /// </summary>
    private Screen47GameResultCubeScript[] mGameAnswers;

    private Screen47TimerBarScript mGameTimerScript;

    /// <summary>
    /// Answer pictures, one per animal clip, loaded in Start so that sprite i pictures clip i. Each
    /// cube receives this whole array plus a list of animal ids to display.
    /// </summary>
    private Sprite[] mGameAnswersPictures;

    private Sprite mResultImageGood;

    private Sprite mResultImageBad;

    /// <summary>
    /// Parent that holds the animal clips while they are not placed behind a door.
    /// </summary>
    private GameObject mGameAnimals;

    private GameObject mGamePanel;

    private Image mGameBackgroundImage;

    private Canvas mMemoryGameCanvas;

    private GameObject mDoors;

    private GameObject mMonkeys;

    private GameObject mBottle;

    private GameObject mBall;

    private GameObject mWheel;

    /// <summary>
    /// The eight memory-game animal clips. A clip's index is the animal id used in every animal
    /// list, in mGameAnswersPictures and in mAnimalsGAFCenter.
    /// </summary>
    private GAFBakedMovieClip[] mGameAnimalsGAFFMovieClip;

    private GAFBakedMovieClip mHeroGAFMovieClip;

    private GAFBakedMovieClip mBirdmanGAFMovieClip;

    private GAFBakedMovieClip mArmadilGAFMovieClip;

    private GAFBakedMovieClip mGiraffeGAFMovieClip;

    private GAFBakedMovieClip mMonkeyDriverMovieClip;

    private GAFBakedMovieClip mMonkeySleepMovieClip;

    private GAFBakedMovieClip mMonkeyMadMovieClip;

    private GAFBakedMovieClip mMonkeyBananaMovieClip;

    private GAFBakedMovieClip mMonkeyBaloonMovieClip;

    private GAFBakedMovieClip mMonkeyCryMovieClip;

    private GameObject mUIGiraffe;

    private GameObject mUIArmadila;

    private GameObject mUIBall;

    private GameObject mUIBottle;

    private GameObject mUIMonkey;

    private GameObject[] mUIDoors;

    private GameObject mUIBackFromMonkeyGame;

    private GameObject mUIBackToMonkeyGame;

    private GameObject mUIExitLeft;

    private GameObject mUIWheel;

    /// <summary>
    /// Local offset for each animal when StartGameLevel parents it under a door, indexed by animal
    /// id. It therefore needs one entry per clip, eight in all.
    /// </summary>
    private Vector2[] mAnimalsGAFCenter = new Vector2[8]
    {
        new Vector2(0f, 0f),
        new Vector2(0.2f, 0f),
        new Vector2(0f, 0f),
        new Vector2(-0.11f, 0.17f),
        new Vector2(0.24f, -0.12f),
        new Vector2(0.13f, -0.05f),
        new Vector2(-0.11f, -0.07f),
        new Vector2(0.1f, 0.3f)
    };

    /// <summary>
    /// Doors shown in each memory round. The array length, four, is the number of rounds, and only
    /// the final round gets a near-miss decoy. Every value must stay within the five doors and the
    /// eight animals.
    /// </summary>
    private int[] mMemoryGameLevels = new int[4] { 3, 4, 4, 5 };

    /// <summary>
    /// States of the screen. The action states start one-shot animations whose ends are handled by
    /// the on_stop_play handlers in Start. Idle1 and MonkeyGame are the resting states that wait
    /// for taps.
    /// </summary>
    private enum SCREEN_STATE
    {
        None = 0,
        PlayMemoryGame = 1,
        Enter = 2,
        Idle1 = 3,
        HandleGiraffe = 4,
        HandleArmadila = 5,
        TakeBall = 6,
        TakeBottle = 7,
        FailedMemoryGame = 8,
        WonMemoryGame = 9,
        HandleMonkey = 10,
        MonkeyGame = 11,
        HandleSleepMonkey = 12,
        HandleMadMonkey = 13,
        HandleBananaMonkey = 14,
        HandleBaloonMonkey = 15,
        HandleCryMonkey = 16,
        BackFromMonkeyGame = 17,
        BackToMonkeyGame = 18,
        ExitLeft = 19,
        TakeWheel = 20
    }

    /// <summary>
    /// Looks up every scene object by name, loads the answer sprites and attaches the clip-finished
    /// handlers that move the state machine forward. GameObject.Find returns only active objects,
    /// so each named object must be active at this point; otherwise the GetComponent call that
    /// follows throws.
    /// </summary>
    private void Start()
    {
        mScreenIndex = 48;
        InitBaseScript();
        mGameAnimals = GameObject.Find("GameAnimals");
        mCurrentLevelAnimalsList = new List<int>();
        mGameDoors = new Screen47DoorScript[GAME_NUMBER_OF_DOORS];
        for (int i = 0; i < GAME_NUMBER_OF_DOORS; i++)
        {
            // Door scripts are found by one-based names, so mGameDoors[0] comes from Door1.
            mGameDoors[i] = GameObject.Find("Door" + (i + 1)).GetComponent<Screen47DoorScript>();
        }
        // Four answer cubes, matching the 0 to 4 exclusive range drawn for
        // mCurrentLevelAnswerIndex.
        mGameAnswers = new Screen47GameResultCubeScript[4];
        for (int j = 0; j < mGameAnswers.Length; j++)
        {
            mGameAnswers[j] = GameObject.Find("GameResultCube" + (j + 1)).GetComponent<Screen47GameResultCubeScript>();
        }
        mGameTimerScript = GameObject.Find("TimerBar").GetComponent<Screen47TimerBarScript>();
        mGameBackgroundImage = GameObject.Find("GameBackgroundImage").GetComponent<Image>();
        mGamePanel = GameObject.Find("GamePanel");
        mMemoryGameCanvas = GameObject.Find("MemoryGameCanvas").GetComponent<Canvas>();
        // Only the Canvas component is switched off here. StartGameLevel and
        // OnMemoryGamePanelIsHidden toggle this same flag to show and hide the popup.
        mMemoryGameCanvas.enabled = false;
        mUIGiraffe = GameObject.Find("UI_47Giraffe");
        mUIArmadila = GameObject.Find("UI_47Armadila");
        mUIBall = GameObject.Find("UI_47Ball");
        mUIBottle = GameObject.Find("UI_47Bottle");
        mUIMonkey = GameObject.Find("UI_47MonkeyDriver");
        mUIBackFromMonkeyGame = GameObject.Find("UI_47BackFromMonkeyGame");
        mUIBackToMonkeyGame = GameObject.Find("UI_47BackToMonkeyGame");
        mUIExitLeft = GameObject.Find("UI_47ExitLeft");
        mUIWheel = GameObject.Find("UI_47Wheel");
        // Five hotspots that OnUIPress maps, in this order, to the sleep, mad, banana, balloon and
        // cry monkeys.
        mUIDoors = new GameObject[5];
        for (int k = 0; k < mUIDoors.Length; k++)
        {
            mUIDoors[k] = GameObject.Find("UI_47Door" + (k + 1));
        }
        mBall = GameObject.Find("ball44");
        mBottle = GameObject.Find("bottle44");
        mDoors = GameObject.Find("Doors");
        mMonkeys = GameObject.Find("Monkeys");
        mWheel = GameObject.Find("wheel47");
        // The order of this array defines the animal ids 0 to 7. It must match mAnimalsGAFCenter
        // and the numbered answer sprites loaded below.
        mGameAnimalsGAFFMovieClip = new GAFBakedMovieClip[8]
        {
            GameObject.Find("fish47_baked").GetComponent<GAFBakedMovieClip>(),
            GameObject.Find("forest_dude47_baked").GetComponent<GAFBakedMovieClip>(),
            GameObject.Find("pig_loop47_baked").GetComponent<GAFBakedMovieClip>(),
            GameObject.Find("pineapple47_baked").GetComponent<GAFBakedMovieClip>(),
            GameObject.Find("bunny2_47_baked").GetComponent<GAFBakedMovieClip>(),
            GameObject.Find("bunny47_baked").GetComponent<GAFBakedMovieClip>(),
            GameObject.Find("egglady47_baked").GetComponent<GAFBakedMovieClip>(),
            GameObject.Find("carrot47_baked").GetComponent<GAFBakedMovieClip>()
        };
        mHeroGAFMovieClip = GameObject.Find("hero47b_baked").GetComponent<GAFBakedMovieClip>();
        mBirdmanGAFMovieClip = GameObject.Find("birdman47_baked").GetComponent<GAFBakedMovieClip>();
        mArmadilGAFMovieClip = GameObject.Find("armadila47_baked").GetComponent<GAFBakedMovieClip>();
        mGiraffeGAFMovieClip = GameObject.Find("giraffe47a_baked").GetComponent<GAFBakedMovieClip>();
        mMonkeyDriverMovieClip = GameObject.Find("monkey_driver47b_baked").GetComponent<GAFBakedMovieClip>();
        mMonkeySleepMovieClip = GameObject.Find("monkey_sleep47a_baked").GetComponent<GAFBakedMovieClip>();
        mMonkeyMadMovieClip = GameObject.Find("monkey_mad47a_baked").GetComponent<GAFBakedMovieClip>();
        mMonkeyBananaMovieClip = GameObject.Find("monkey_banana47a_baked").GetComponent<GAFBakedMovieClip>();
        mMonkeyBaloonMovieClip = GameObject.Find("monkey_balloon47a_baked").GetComponent<GAFBakedMovieClip>();
        mMonkeyCryMovieClip = GameObject.Find("monkey_cry47b_baked").GetComponent<GAFBakedMovieClip>();
        mGameAnswersPictures = new Sprite[mGameAnimalsGAFFMovieClip.Length];
        // Hides every animal clip and loads its picture under a one-based name, so clip 0 pairs
        // with memory_game_character1. Resources.Load returns null for a missing asset, and that
        // null would then reach the cubes.
        for (int l = 0; l < mGameAnimalsGAFFMovieClip.Length; l++)
        {
            mGameAnimalsGAFFMovieClip[l].GetComponent<Renderer>().enabled = false;
            mGameAnswersPictures[l] = Resources.Load<Sprite>("memory_game_character" + (l + 1));
        }
        mResultImageGood = Resources.Load<Sprite>("memory_game_v");
        mResultImageBad = Resources.Load<Sprite>("memory_game_x");
        // Hero handler. It runs when the hero clip stops; SetState plays the hero's sequences with
        // the Once wrap mode, so this is the end of each sequence. It dispatches on the sequence
        // name, and names not listed, such as the monkey trade sequences, are ignored here. Most
        // branches loop the hero back into hero_idle1 and return to Idle1.
        mHeroGAFMovieClip.on_stop_play += delegate(IGAFMovieClip movieClip)
        {
            string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            // End of the entrance. Hero and birdman switch to looping idles, and Idle1 turns the
            // hotspots on.
            if (sequenceName == "enter")
            {
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("hero_idle1", true);
                mBirdmanGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mBirdmanGAFMovieClip.setSequence("birdman_idle", true);
                SetState(Screen47Manager.SCREEN_STATE.Idle1);
            }
            else if (sequenceName == "hero_giraff_talk1")
            {
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("hero_idle1", true);
                SetState(Screen47Manager.SCREEN_STATE.Idle1);
            }
            else if (sequenceName == "hero_giraff_talk2" || sequenceName == "giraff_short")
            {
                SetState(Screen47Manager.SCREEN_STATE.PlayMemoryGame);
            }
            else if (sequenceName == "hero_armadila")
            {
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("hero_idle1", true);
                SetState(Screen47Manager.SCREEN_STATE.Idle1);
            }
            else if (sequenceName == "ball_pick")
            {
                // The ball leaves the car for good, so OnStartScreen and Idle1 stop showing it
                // from now on.
                Singleton<GameManager>.Instance.screen47State.ballOnCar = false;
                Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S47_Ball);
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("hero_idle1", true);
                SetState(Screen47Manager.SCREEN_STATE.Idle1);
            }
            else if (sequenceName == "hero_bottle")
            {
                // tookBottle is set only now, at the end of the sequence; SetState already hid the
                // bottle object when the sequence started.
                Singleton<GameManager>.Instance.screen47State.tookBottle = true;
                Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S47_Bottle);
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("hero_idle1", true);
                mGiraffeGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mGiraffeGAFMovieClip.setSequence("giraff_idle", true);
                SetState(Screen47Manager.SCREEN_STATE.Idle1);
            }
            else if (sequenceName == "memory_fail")
            {
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("hero_idle1", true);
                mGiraffeGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mGiraffeGAFMovieClip.setSequence("giraff_idle", true);
                SetState(Screen47Manager.SCREEN_STATE.Idle1);
            }
            else if (sequenceName == "memory_win")
            {
                // Winning sets wonMemoryGame, which hides the giraffe hotspot in Idle1, and grants
                // the S47_Corc item.
                Singleton<GameManager>.Instance.screen47State.wonMemoryGame = true;
                Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S47_Corc);
                SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN47__GOT_CORC, 0L);
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("hero_idle1", true);
                mGiraffeGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mGiraffeGAFMovieClip.setSequence("giraff_idle", true);
                SetState(Screen47Manager.SCREEN_STATE.Idle1);
            }
            else if (sequenceName == "hero_banana")
            {
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("hero_idle1", true);
                mMonkeyDriverMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mMonkeyDriverMovieClip.setSequence("monkey_driver_idle", true);
                SetState(Screen47Manager.SCREEN_STATE.Idle1);
            }
            else if (sequenceName == "hero_give_money_wrong")
            {
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("hero_idle1", true);
                mMonkeyDriverMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mMonkeyDriverMovieClip.setSequence("monkey_driver_idle", true);
                SetState(Screen47Manager.SCREEN_STATE.Idle1);
            }
            else if (sequenceName == "hero_give_money1")
            {
                Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S44_Bill50);
                SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN47__MONKEY_TO_MONKEY, 0L);
                Singleton<GameManager>.Instance.screen47State.monkeyGotMoney = true;
                SetState(Screen47Manager.SCREEN_STATE.MonkeyGame);
            }
            else if (sequenceName == "back_to_monkey_game")
            {
                SetState(Screen47Manager.SCREEN_STATE.MonkeyGame);
            }
            else if (sequenceName == "monkey_game_idle_to_idle1")
            {
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("hero_idle1", true);
                SetState(Screen47Manager.SCREEN_STATE.Idle1);
            }
            else if (sequenceName == "idle1_to_left")
            {
                Singleton<GameManager>.Instance.screen44State.enterFrom = GameManager.Screen44State.EnterFromEnum.RightLimo;
                SendScreenFinishedEvent(false, 45, false);
            }
            else if (sequenceName == "weel_limo")
            {
                // Taking the wheel gives S46_Bycicle and sets tookWheel, which hides the wheel and
                // its hotspot on later visits.
                Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S46_Bycicle);
                Singleton<GameManager>.Instance.screen47State.tookWheel = true;
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("hero_idle1", true);
                SetState(Screen47Manager.SCREEN_STATE.Idle1);
            }
        };
        // The armadillo clip only returns itself to its idle loop after the talk it shares with
        // the hero; the hero handler restores the screen state.
        mArmadilGAFMovieClip.on_stop_play += delegate(IGAFMovieClip movieClip)
        {
            string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            if (sequenceName == "hero_armadila")
            {
                mArmadilGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mArmadilGAFMovieClip.setSequence("armadila_idle", true);
            }
        };
        // Monkey handlers. Each finished trade sequence updates items and returns to MonkeyGame.
        // The trade chain runs as follows: the balloon monkey gives S47_BallonDog, the cry monkey
        // swaps it for S47_Present, the mad monkey swaps that for S47_Feather, the sleep monkey
        // swaps that for S47_Paper, the balloon monkey swaps that for S47_PaperBird, and the
        // banana monkey swaps that for S47_Banana. Most other items offered to a monkey are simply
        // removed.
        mMonkeySleepMovieClip.on_stop_play += delegate(IGAFMovieClip movieClip)
        {
            string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            // The feather is this monkey's one trade. The other held items listed below are
            // removed with nothing given back, and sleep1 is the empty-handed case.
            if (sequenceName == "sleep_feather")
            {
                Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S47_Feather);
                Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S47_Paper);
                SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN47__MONKEY_GAME_GOT_PAPER, 0L);
                SetState(Screen47Manager.SCREEN_STATE.MonkeyGame);
            }
            else if (sequenceName == "sleep_paper")
            {
                Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S47_Paper);
                SetState(Screen47Manager.SCREEN_STATE.MonkeyGame);
            }
            else if (sequenceName == "sleep1")
            {
                SetState(Screen47Manager.SCREEN_STATE.MonkeyGame);
            }
            else if (sequenceName == "sleep_present")
            {
                Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S47_Present);
                SetState(Screen47Manager.SCREEN_STATE.MonkeyGame);
            }
            else if (sequenceName == "sleep_balloon")
            {
                Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S47_BallonDog);
                SetState(Screen47Manager.SCREEN_STATE.MonkeyGame);
            }
        };
        // The mad monkey trades only the present, giving the feather. The balloon dog, feather and
        // paper are removed without a replacement.
        mMonkeyMadMovieClip.on_stop_play += delegate(IGAFMovieClip movieClip)
        {
            string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            if (sequenceName == "mad1")
            {
                SetState(Screen47Manager.SCREEN_STATE.MonkeyGame);
            }
            else if (sequenceName == "mad_balloon")
            {
                Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S47_BallonDog);
                SetState(Screen47Manager.SCREEN_STATE.MonkeyGame);
            }
            else if (sequenceName == "mad_present")
            {
                Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S47_Present);
                Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S47_Feather);
                SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN47__MONKEY_GAME_GOT_FEATHER, 0L);
                SetState(Screen47Manager.SCREEN_STATE.MonkeyGame);
            }
            else if (sequenceName == "mad_feather")
            {
                Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S47_Feather);
                SetState(Screen47Manager.SCREEN_STATE.MonkeyGame);
            }
            else if (sequenceName == "mad_paper")
            {
                Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S47_Paper);
                SetState(Screen47Manager.SCREEN_STATE.MonkeyGame);
            }
        };
        // banana_bird is the only winning branch. It sets wonMonkeyGame and leaves through
        // BackFromMonkeyGame instead of returning to MonkeyGame.
        mMonkeyBananaMovieClip.on_stop_play += delegate(IGAFMovieClip movieClip)
        {
            string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            if (sequenceName == "banana_bird")
            {
                Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S47_PaperBird);
                Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S47_Banana);
                SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN47__MONKEY_GAME_GOT_BANANA, 0L);
                Singleton<GameManager>.Instance.screen47State.wonMonkeyGame = true;
                SetState(Screen47Manager.SCREEN_STATE.BackFromMonkeyGame);
            }
            else if (sequenceName == "banana_balloon")
            {
                Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S47_BallonDog);
                SetState(Screen47Manager.SCREEN_STATE.MonkeyGame);
            }
            else if (sequenceName == "banana_present")
            {
                Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S47_Present);
                SetState(Screen47Manager.SCREEN_STATE.MonkeyGame);
            }
            else if (sequenceName == "banana_feather")
            {
                Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S47_Feather);
                SetState(Screen47Manager.SCREEN_STATE.MonkeyGame);
            }
            else if (sequenceName == "banana_paper")
            {
                Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S47_Paper);
                SetState(Screen47Manager.SCREEN_STATE.MonkeyGame);
            }
            else if (sequenceName == "banana1")
            {
                SetState(Screen47Manager.SCREEN_STATE.MonkeyGame);
            }
        };
        // Taking a balloon dog sets monkeyBalloonHasBalloon, so the next empty-handed tap plays
        // balloon1_short, which clears the flag. Both empty-handed branches add S47_BallonDog, so
        // this monkey is the source of the balloon dog that the chain starts with.
        mMonkeyBaloonMovieClip.on_stop_play += delegate(IGAFMovieClip movieClip)
        {
            string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            if (sequenceName == "balloon_balloon")
            {
                Singleton<GameManager>.Instance.screen47State.monkeyBalloonHasBalloon = true;
                Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S47_BallonDog);
                SetState(Screen47Manager.SCREEN_STATE.MonkeyGame);
            }
            else if (sequenceName == "balloon_present")
            {
                Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S47_Present);
                SetState(Screen47Manager.SCREEN_STATE.MonkeyGame);
            }
            else if (sequenceName == "balloon_feather")
            {
                Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S47_Feather);
                SetState(Screen47Manager.SCREEN_STATE.MonkeyGame);
            }
            else if (sequenceName == "balloon_paper")
            {
                Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S47_Paper);
                Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S47_PaperBird);
                SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN47__MONKEY_GAME_GOT_PAPER_DOG, 0L);
                SetState(Screen47Manager.SCREEN_STATE.MonkeyGame);
            }
            else if (sequenceName == "balloon1_short")
            {
                Singleton<GameManager>.Instance.screen47State.monkeyBalloonHasBalloon = false;
                Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S47_BallonDog);
                SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN47__MONKEY_GAME_GOT_BALLOON, 0L);
                SetState(Screen47Manager.SCREEN_STATE.MonkeyGame);
            }
            else if (sequenceName == "balloon1")
            {
                Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S47_BallonDog);
                SetState(Screen47Manager.SCREEN_STATE.MonkeyGame);
            }
        };
        // The cry monkey turns the balloon dog into a present, which is its only trade.
        mMonkeyCryMovieClip.on_stop_play += delegate(IGAFMovieClip movieClip)
        {
            string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            if (sequenceName == "cry_balloon")
            {
                Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S47_BallonDog);
                Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S47_Present);
                SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN47__MONKEY_GAME_GOT_PRESENT, 0L);
                SetState(Screen47Manager.SCREEN_STATE.MonkeyGame);
            }
            else if (sequenceName == "cry_present")
            {
                Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S47_Present);
                SetState(Screen47Manager.SCREEN_STATE.MonkeyGame);
            }
            else if (sequenceName == "cry_feather")
            {
                Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S47_Feather);
                SetState(Screen47Manager.SCREEN_STATE.MonkeyGame);
            }
            else if (sequenceName == "cry_paper")
            {
                Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S47_Paper);
                SetState(Screen47Manager.SCREEN_STATE.MonkeyGame);
            }
            else if (sequenceName == "cry1")
            {
                SetState(Screen47Manager.SCREEN_STATE.MonkeyGame);
            }
        };
        StartCommon();
    }

    /// <summary>
    /// Prepares a visit. World objects show or hide from the saved flags: the ball also needs
    /// cactus2HasFallen, and the wheel stays hidden if it was taken on this screen or on the one
    /// whose state is screen46State. The three characters loop their idles, and Enter starts the
    /// entrance. Hotspot visibility is decided later, by Idle1, once the entrance ends.
    /// </summary>
    public override void OnStartScreen()
    {
        HandleMarksOnUI();
        TurnOffAllMarks();
        mBackgroundImage.SetActive(true);
        mBottle.SetActive(!Singleton<GameManager>.Instance.screen47State.tookBottle);
        mBall.SetActive(Singleton<GameManager>.Instance.screen47State.ballOnCar && Singleton<GameManager>.Instance.screen45State.cactus2HasFallen);
        mWheel.SetActive(!Singleton<GameManager>.Instance.screen46State.tookWheel && !Singleton<GameManager>.Instance.screen47State.tookWheel);
        mArmadilGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
        mArmadilGAFMovieClip.setSequence("armadila_idle", true);
        mGiraffeGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
        mGiraffeGAFMovieClip.setSequence("giraff_idle", true);
        mMonkeyDriverMovieClip.settings.wrapMode = GAFWrapMode.Loop;
        mMonkeyDriverMovieClip.setSequence("monkey_driver_idle", true);
        SetState(Screen47Manager.SCREEN_STATE.Enter);
        SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN47__ENTER, 0L);
        Singleton<AudioManager>.Instance.PlayBackgroundMusicScreen(47, AppConfigurationScript.DesertChapterMusicOnVolume, true);
    }

    /// <summary>
    /// Runs the entry work for newState, records it, re-checks both hint kinds, then follows at
    /// most one chained state. A request for the state already held returns at once. Only
    /// HandleMonkey sets nextState: after paying, a tap on the driver runs HandleMonkey and then
    /// BackToMonkeyGame. By the time of that chained call, mState is already HandleMonkey.
    /// </summary>
    private void SetState(Screen47Manager.SCREEN_STATE newState)
    {
        if (mState == newState)
        {
            return;
        }
        Debug.Log("Screen state from: " + mState + " to: " + newState);
        Screen47Manager.SCREEN_STATE nextState = Screen47Manager.SCREEN_STATE.None;
        switch (newState)
        {
            case Screen47Manager.SCREEN_STATE.PlayMemoryGame:
                ShowONGoingAnimation();
                mDoors.SetActive(true);
                mMonkeys.SetActive(false);
                // Music is turned down for the memory game. OnMemoryGamePanelIsHidden turns it
                // back up when the game ends, won or lost.
                Singleton<AudioManager>.Instance.BackgroundMusicVolumeChange(AppConfigurationScript.DesertChapterMusicOffVolume, 2f);
                StartMemoryGame();
                break;
            // Hero and birdman both play the entrance once. The hero handler's enter branch then
            // moves the screen to Idle1.
            case Screen47Manager.SCREEN_STATE.Enter:
                ShowONGoingAnimation();
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mHeroGAFMovieClip.setSequence("enter", true);
                mBirdmanGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mBirdmanGAFMovieClip.setSequence("enter", true);
                Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_enter);
                break;
            // Resting state. Each hotspot is enabled from the saved flags, so finished tasks lose
            // their hotspots: the won memory game, the taken bottle or wheel, the won monkey game.
            // The back-to-monkey-game hotspot appears only between paying and winning.
            case Screen47Manager.SCREEN_STATE.Idle1:
                HideOnGoingAnimation();
                mUIGiraffe.SetActive(!Singleton<GameManager>.Instance.screen47State.wonMemoryGame);
                mUIArmadila.SetActive(true);
                mUIBottle.SetActive(!Singleton<GameManager>.Instance.screen47State.tookBottle);
                mUIBall.SetActive(Singleton<GameManager>.Instance.screen47State.ballOnCar && Singleton<GameManager>.Instance.screen45State.cactus2HasFallen);
                mUIMonkey.SetActive(!Singleton<GameManager>.Instance.screen47State.wonMonkeyGame);
                mUIExitLeft.SetActive(true);
                mUIBackToMonkeyGame.SetActive(Singleton<GameManager>.Instance.screen47State.monkeyGotMoney && !Singleton<GameManager>.Instance.screen47State.wonMonkeyGame);
                mUIWheel.SetActive(!Singleton<GameManager>.Instance.screen46State.tookWheel && !Singleton<GameManager>.Instance.screen47State.tookWheel);
                break;
            case Screen47Manager.SCREEN_STATE.HandleGiraffe:
                ShowONGoingAnimation();
                // Before the bottle is taken, the giraffe only talks and the hero handler returns
                // to Idle1. After it is taken, the first talk is the long one and clears
                // firstTalkWithGiraffe, and later talks use the short one. Both of these start the
                // memory game when they end.
                if (Singleton<GameManager>.Instance.screen47State.tookBottle)
                {
                    if (Singleton<GameManager>.Instance.screen47State.firstTalkWithGiraffe)
                    {
                        Singleton<GameManager>.Instance.screen47State.firstTalkWithGiraffe = false;
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("hero_giraff_talk2", true);
                        mGiraffeGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mGiraffeGAFMovieClip.setSequence("hero_giraff_talk2", true);
                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_hero_giraff_talk2);
                    }
                    else
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("giraff_short", true);
                        mGiraffeGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mGiraffeGAFMovieClip.setSequence("giraff_short", true);
                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_hero_giraff_short);
                    }
                }
                else
                {
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("hero_giraff_talk1", true);
                    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN47__TALK_GIRAFFE, 0L);
                }
                break;
            case Screen47Manager.SCREEN_STATE.HandleArmadila:
                ShowONGoingAnimation();
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mHeroGAFMovieClip.setSequence("hero_armadila", true);
                mArmadilGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mArmadilGAFMovieClip.setSequence("hero_armadila", true);
                Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_hero_armadila);
                SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN47__TALK_ARMADILO, 0L);
                break;
            case Screen47Manager.SCREEN_STATE.TakeBall:
                ShowONGoingAnimation();
                // The world ball is hidden as soon as the pickup starts. ballOnCar and the item
                // are updated only when ball_pick ends.
                mBall.SetActive(value: false);
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mHeroGAFMovieClip.setSequence("ball_pick", true);
                Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_ball_pick);
                SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN47__TAKE_BALL, 0L);
                break;
            case Screen47Manager.SCREEN_STATE.TakeBottle:
                ShowONGoingAnimation();
                mBottle.SetActive(value: false);
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mHeroGAFMovieClip.setSequence("hero_bottle", true);
                mGiraffeGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mGiraffeGAFMovieClip.setSequence("hero_bottle", true);
                Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_hero_bottle);
                SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN47__TAKE_BOTTLE, 0L);
                break;
            // The two result states call neither ShowONGoingAnimation nor HideOnGoingAnimation.
            // They follow PlayMemoryGame, which already called Show, and their sequences end in
            // Idle1 through the hero handler.
            case Screen47Manager.SCREEN_STATE.FailedMemoryGame:
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mHeroGAFMovieClip.setSequence("memory_fail", true);
                mGiraffeGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mGiraffeGAFMovieClip.setSequence("memory_fail", true);
                break;
            case Screen47Manager.SCREEN_STATE.WonMemoryGame:
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mHeroGAFMovieClip.setSequence("memory_win", true);
                mGiraffeGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mGiraffeGAFMovieClip.setSequence("memory_win", true);
                Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_memory_win);
                break;
            // Checks in priority order: already paid, then the 50 bill, then any larger bill, then
            // nothing held. The analytics event after the chain is sent in all four cases,
            // including the one that chains to BackToMonkeyGame.
            case Screen47Manager.SCREEN_STATE.HandleMonkey:
                ShowONGoingAnimation();
                if (Singleton<GameManager>.Instance.screen47State.monkeyGotMoney)
                {
                    nextState = Screen47Manager.SCREEN_STATE.BackToMonkeyGame;
                }
                else if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S44_Bill50))
                {
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("hero_give_money1", true);
                    mMonkeyDriverMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mMonkeyDriverMovieClip.setSequence("hero_give_money1", true);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_hero_give_moeny1);
                }
                else if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S44_Bill100) || Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S44_Bill200) || Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S44_Bill400))
                {
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("hero_give_money_wrong", true);
                    mMonkeyDriverMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mMonkeyDriverMovieClip.setSequence("hero_give_money_wrong", true);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_hero_give_money_wrong);
                }
                else
                {
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("hero_banana", true);
                    mMonkeyDriverMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mMonkeyDriverMovieClip.setSequence("hero_banana", true);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_hero_banana);
                }
                SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN47__TALK_MONKEY, 0L);
                break;
            // Resting state of the monkey game. It swaps the Doors group for the Monkeys group
            // (PlayMemoryGame does the reverse) and shows the back hotspot and the five monkey
            // door hotspots.
            case Screen47Manager.SCREEN_STATE.MonkeyGame:
                HideOnGoingAnimation();
                mDoors.SetActive(false);
                mMonkeys.SetActive(true);
                mUIBackFromMonkeyGame.SetActive(true);
                EnableDoorsUI();
                break;
            // Each monkey state first raises that monkey's clip to the top sprite layer. It then
            // picks a sequence from the first held item in a fixed order: balloon dog, present,
            // feather, paper, else the empty-handed one. If several items are held, only the first
            // match plays. The hero plays the sequence of the same name alongside.
            case Screen47Manager.SCREEN_STATE.HandleSleepMonkey:
                ShowONGoingAnimation();
                SetMonkeyGameLayers(0);
                if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_BallonDog))
                {
                    mMonkeySleepMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mMonkeySleepMovieClip.setSequence("sleep_balloon", true);
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("sleep_balloon", true);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_sleep_balloon);
                }
                else if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_Present))
                {
                    mMonkeySleepMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mMonkeySleepMovieClip.setSequence("sleep_present", true);
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("sleep_present", true);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_sleep_present);
                }
                else if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_Feather))
                {
                    mMonkeySleepMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mMonkeySleepMovieClip.setSequence("sleep_feather", true);
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("sleep_feather", true);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_sleep_feather);
                }
                else if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_Paper))
                {
                    mMonkeySleepMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mMonkeySleepMovieClip.setSequence("sleep_paper", true);
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("sleep_paper", true);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_sleep_paper);
                }
                else
                {
                    mMonkeySleepMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mMonkeySleepMovieClip.setSequence("sleep1", true);
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("sleep1", true);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_sleep1);
                }
                break;
            case Screen47Manager.SCREEN_STATE.HandleMadMonkey:
                SetMonkeyGameLayers(1);
                ShowONGoingAnimation();
                if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_BallonDog))
                {
                    mMonkeyMadMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mMonkeyMadMovieClip.setSequence("mad_balloon", true);
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("mad_balloon", true);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_mad_balloon);
                }
                else if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_Present))
                {
                    mMonkeyMadMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mMonkeyMadMovieClip.setSequence("mad_present", true);
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("mad_present", true);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_mad_present);
                }
                else if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_Feather))
                {
                    mMonkeyMadMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mMonkeyMadMovieClip.setSequence("mad_feather", true);
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("mad_feather", true);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_mad_feather);
                }
                else if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_Paper))
                {
                    mMonkeyMadMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mMonkeyMadMovieClip.setSequence("mad_paper", true);
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("mad_paper", true);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_mad_paper);
                }
                else
                {
                    mMonkeyMadMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mMonkeyMadMovieClip.setSequence("mad1", true);
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("mad1", true);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_mad1);
                }
                break;
            // The banana monkey checks S47_PaperBird before the order shared with the other
            // monkeys, so its winning trade takes priority.
            case Screen47Manager.SCREEN_STATE.HandleBananaMonkey:
                SetMonkeyGameLayers(2);
                ShowONGoingAnimation();
                if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_PaperBird))
                {
                    mMonkeyBananaMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mMonkeyBananaMovieClip.setSequence("banana_bird", true);
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("banana_bird", true);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_banana_paper2);
                }
                else if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_BallonDog))
                {
                    mMonkeyBananaMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mMonkeyBananaMovieClip.setSequence("banana_balloon", true);
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("banana_balloon", true);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_banana_balloon);
                }
                else if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_Present))
                {
                    mMonkeyBananaMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mMonkeyBananaMovieClip.setSequence("banana_present", true);
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("banana_present", true);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_banana_present);
                }
                else if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_Feather))
                {
                    mMonkeyBananaMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mMonkeyBananaMovieClip.setSequence("banana_feather", true);
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("banana_feather", true);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_banana_feather);
                }
                else if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_Paper))
                {
                    mMonkeyBananaMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mMonkeyBananaMovieClip.setSequence("banana_paper", true);
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("banana_paper", true);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_banana_paper);
                }
                else
                {
                    mMonkeyBananaMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mMonkeyBananaMovieClip.setSequence("banana1", true);
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("banana1", true);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_banana1);
                }
                break;
            case Screen47Manager.SCREEN_STATE.HandleBaloonMonkey:
                SetMonkeyGameLayers(3);
                ShowONGoingAnimation();
                if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_BallonDog))
                {
                    mMonkeyBaloonMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mMonkeyBaloonMovieClip.setSequence("balloon_balloon", true);
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("balloon_balloon", true);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_balloon_balloon);
                }
                else if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_Present))
                {
                    mMonkeyBaloonMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mMonkeyBaloonMovieClip.setSequence("balloon_present", true);
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("balloon_present", true);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_balloon_present);
                }
                else if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_Feather))
                {
                    mMonkeyBaloonMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mMonkeyBaloonMovieClip.setSequence("balloon_feather", true);
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("balloon_feather", true);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_balloon_feather);
                }
                else if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_Paper))
                {
                    mMonkeyBaloonMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mMonkeyBaloonMovieClip.setSequence("balloon_paper", true);
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("balloon_paper", true);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_balloon_paper);
                }
                else if (Singleton<GameManager>.Instance.screen47State.monkeyBalloonHasBalloon)
                {
                    mMonkeyBaloonMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mMonkeyBaloonMovieClip.setSequence("balloon1_short", true);
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("balloon1_short", true);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_balloon1_short);
                }
                else
                {
                    mMonkeyBaloonMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mMonkeyBaloonMovieClip.setSequence("balloon1", true);
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("balloon1", true);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_balloon1);
                }
                break;
            case Screen47Manager.SCREEN_STATE.HandleCryMonkey:
                SetMonkeyGameLayers(4);
                ShowONGoingAnimation();
                if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_BallonDog))
                {
                    mMonkeyCryMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mMonkeyCryMovieClip.setSequence("cry_balloon", true);
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("cry_balloon", true);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_cry_balloon);
                }
                else if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_Present))
                {
                    mMonkeyCryMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mMonkeyCryMovieClip.setSequence("cry_present", true);
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("cry_present", true);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_cry_present);
                }
                else if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_Feather))
                {
                    mMonkeyCryMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mMonkeyCryMovieClip.setSequence("cry_feather", true);
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("cry_feather", true);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_cry_feather);
                }
                else if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_Paper))
                {
                    mMonkeyCryMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mMonkeyCryMovieClip.setSequence("cry_paper", true);
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("cry_paper", true);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_cry_paper);
                }
                else
                {
                    mMonkeyCryMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mMonkeyCryMovieClip.setSequence("cry1", true);
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("cry1", true);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_cry1);
                }
                break;
            // Leaving the monkey game discards every trade item still held, so none of them is
            // carried out; S47_Banana is not in the list and is kept. The driver plays the win
            // variant once wonMonkeyGame is set, and the return sound plays only when it is not.
            case Screen47Manager.SCREEN_STATE.BackFromMonkeyGame:
                ShowONGoingAnimation();
                if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_BallonDog))
                {
                    Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S47_BallonDog);
                }
                if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_Feather))
                {
                    Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S47_Feather);
                }
                if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_Paper))
                {
                    Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S47_Paper);
                }
                if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_PaperBird))
                {
                    Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S47_PaperBird);
                }
                if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_Present))
                {
                    Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S47_Present);
                }
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mHeroGAFMovieClip.setSequence("monkey_game_idle_to_idle1", true);
                mMonkeyDriverMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mMonkeyDriverMovieClip.setSequence(Singleton<GameManager>.Instance.screen47State.wonMonkeyGame ? "monkey_game_idle_to_idle1_win" : "monkey_game_idle_to_idle1", true);
                if (!Singleton<GameManager>.Instance.screen47State.wonMonkeyGame)
                {
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_monkey_game_idle_to_idle1);
                }
                break;
            case Screen47Manager.SCREEN_STATE.BackToMonkeyGame:
                ShowONGoingAnimation();
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mHeroGAFMovieClip.setSequence("back_to_monkey_game", true);
                mMonkeyDriverMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mMonkeyDriverMovieClip.setSequence("back_to_monkey_game", true);
                Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_back_to_monkey_game);
                break;
            // The hero handler's idle1_to_left branch ends the screen when this sequence finishes.
            case Screen47Manager.SCREEN_STATE.ExitLeft:
                ShowONGoingAnimation();
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mHeroGAFMovieClip.setSequence("idle1_to_left", true);
                mBirdmanGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mBirdmanGAFMovieClip.setSequence("idle1_to_left", true);
                Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_idle_to_left);
                break;
            case Screen47Manager.SCREEN_STATE.TakeWheel:
                ShowONGoingAnimation();
                // The wheel object is hidden at the start; the item and tookWheel are set only
                // when weel_limo ends.
                mWheel.SetActive(value: false);
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mHeroGAFMovieClip.setSequence("weel_limo", true);
                Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_weel_limo);
                SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN47__TAKE_BIKE, 0L);
                break;
        }
        // mState is written after the entry work, so the hint checks below and any chained
        // SetState see the new state.
        mState = newState;
        CheckPicHintActivation();
        CheckBHintActivation();
        if (nextState != Screen47Manager.SCREEN_STATE.None)
        {
            SetState(nextState);
        }
    }

    /// <summary>
    /// Sets the sprite layer of the five monkey clips so the chosen one draws on top. Row clipIndex
    /// lists layers for sleep, mad, banana, balloon and cry: the chosen clip gets 18, the clips
    /// before it count up from 14, and those after it count down from 17. For clipIndex 2 that
    /// gives sleep 14, mad 15, banana 18, balloon 17, cry 16. clipIndex follows the door order in
    /// OnUIPress and must be 0 to 4.
    /// </summary>
    private void SetMonkeyGameLayers(int clipIndex)
    {
        int[][] monkeyLayers = new int[5][]
        {
            new int[5] { 18, 17, 16, 15, 14 },
            new int[5] { 14, 18, 17, 16, 15 },
            new int[5] { 14, 15, 18, 17, 16 },
            new int[5] { 14, 15, 16, 18, 17 },
            new int[5] { 14, 15, 16, 17, 18 }
        };
        mMonkeySleepMovieClip.settings.spriteLayerValue = monkeyLayers[clipIndex][0];
        // Each clip's GameObject is turned off and on after its layer is set, which runs its
        // disable and enable callbacks with the new value already in place.
        mMonkeySleepMovieClip.gameObject.SetActive(value: false);
        mMonkeySleepMovieClip.gameObject.SetActive(value: true);
        mMonkeyMadMovieClip.settings.spriteLayerValue = monkeyLayers[clipIndex][1];
        mMonkeyMadMovieClip.gameObject.SetActive(value: false);
        mMonkeyMadMovieClip.gameObject.SetActive(value: true);
        mMonkeyBananaMovieClip.settings.spriteLayerValue = monkeyLayers[clipIndex][2];
        mMonkeyBananaMovieClip.gameObject.SetActive(value: false);
        mMonkeyBananaMovieClip.gameObject.SetActive(value: true);
        mMonkeyBaloonMovieClip.settings.spriteLayerValue = monkeyLayers[clipIndex][3];
        mMonkeyBaloonMovieClip.gameObject.SetActive(value: false);
        mMonkeyBaloonMovieClip.gameObject.SetActive(value: true);
        mMonkeyCryMovieClip.settings.spriteLayerValue = monkeyLayers[clipIndex][4];
        mMonkeyCryMovieClip.gameObject.SetActive(value: false);
        mMonkeyCryMovieClip.gameObject.SetActive(value: true);
    }

    private void EnableDoorsUI()
    {
        for (int i = 0; i < mUIDoors.Length; i++)
        {
            mUIDoors[i].SetActive(value: true);
        }
    }

    /// <summary>
    /// Starts the memory game at round 0. Clicks on the cubes stay blocked until
    /// OnMemoryGamePanelIsShown turns the raycaster back on.
    /// </summary>
    private void StartMemoryGame()
    {
        mMemoryGameCanvas.GetComponent<GraphicRaycaster>().enabled = false;
        mCurrentGameLevel = 0;
        StartCoroutine(StartGameLevel());
    }

    /// <summary>
    /// Plays one round: reveal, hide, then ask. Each chosen animal moves under its door and plays
    /// while the doors open 0.1 s apart. After 1 s the doors close 0.1 s apart, and after another 1
    /// s the animals are stopped, hidden and parked under mGameAnimals. For the five doors of the
    /// last round this takes 0.5 + 1 + 0.5 + 1 = 3 s before the question panel appears.
    /// </summary>
    private System.Collections.IEnumerator StartGameLevel()
    {
        // The round index picks the door count: 3, 4, 4, then 5.
        int numberOfDoorsForLevels = mMemoryGameLevels[mCurrentGameLevel];
        Debug.Log("StartGameLevel, current level: " + mCurrentGameLevel + ", number of doors: " + numberOfDoorsForLevels);
        // The animals are distinct, so no animal appears behind two doors in the same round.
        mCurrentLevelAnimalsList = GetRandomAnimalsFromArray(numberOfDoorsForLevels);
        Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s47_Limo_memory_game, false, 0f, 0.5f);
        int doorIndex = 0;
        while (doorIndex < numberOfDoorsForLevels)
        {
            // Door i shows animal mCurrentLevelAnimalsList[i], placed at that animal's offset from
            // mAnimalsGAFCenter.
            mGameAnimalsGAFFMovieClip[mCurrentLevelAnimalsList[doorIndex]].transform.parent = mGameDoors[doorIndex].transform;
            mGameAnimalsGAFFMovieClip[mCurrentLevelAnimalsList[doorIndex]].transform.localPosition = mAnimalsGAFCenter[mCurrentLevelAnimalsList[doorIndex]];
            mGameAnimalsGAFFMovieClip[mCurrentLevelAnimalsList[doorIndex]].GetComponent<Renderer>().enabled = true;
            mGameAnimalsGAFFMovieClip[mCurrentLevelAnimalsList[doorIndex]].play();
            mGameDoors[doorIndex].OpenDoor();
            yield return new WaitForSeconds(0.1f);
            doorIndex++;
        }
        yield return new WaitForSeconds(1f);
        // The sound started with PlaySound2 at the top of the round is stopped here, after the
        // last door has been open for 1 s.
        Singleton<AudioManager>.Instance.StopSound2();
        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_memory_game_door_close);
        doorIndex = 0;
        while (doorIndex < numberOfDoorsForLevels)
        {
            mGameDoors[doorIndex].CloseDoor();
            yield return new WaitForSeconds(0.1f);
            doorIndex++;
        }
        yield return new WaitForSeconds(1f);
        for (int i = 0; i < numberOfDoorsForLevels; i++)
        {
            // Clips go back under mGameAnimals with their renderers off, so the next round can
            // place them under any door.
            mGameAnimalsGAFFMovieClip[mCurrentLevelAnimalsList[i]].transform.parent = mGameAnimals.transform;
            mGameAnimalsGAFFMovieClip[mCurrentLevelAnimalsList[i]].transform.localPosition = new Vector2(-5f, -5f);
            mGameAnimalsGAFFMovieClip[mCurrentLevelAnimalsList[i]].stop();
            mGameAnimalsGAFFMovieClip[mCurrentLevelAnimalsList[i]].GetComponent<Renderer>().enabled = false;
        }
        // The popup fades its background from fully transparent to 0.3 alpha and scales the panel
        // up from zero with an overshoot. Clicks are enabled only when the scale tween completes.
        mMemoryGameCanvas.enabled = true;
        mGameBackgroundImage.color = new Color(0f, 0f, 0f, 0f);
        mGameBackgroundImage.DOFade(0.3f, 0.5f);
        mGamePanel.transform.localScale = Vector2.zero;
        mGamePanel.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBack).OnComplete(OnMemoryGamePanelIsShown);
        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_memory_popup);
        // Random.Range with int arguments excludes its upper bound, so this is a cube index from 0
        // to 3.
        mCurrentLevelAnswerIndex = UnityEngine.Random.Range(0, 4);
        int lastLevelDifficaultLeveIndex = 0;
        // Only the last round (index 3, since 3 + 1 equals the four levels) draws a second cube
        // for a decoy. The loop redraws until that cube differs from the answer cube.
        if (mCurrentGameLevel + 1 == mMemoryGameLevels.Length)
        {
            do
            {
                lastLevelDifficaultLeveIndex = UnityEngine.Random.Range(0, 4);
            }
            while (lastLevelDifficaultLeveIndex == mCurrentLevelAnswerIndex);
        }
        // Fills the four cubes. The answer cube gets the true order. In the last round, the decoy
        // cube gets the true animals with two positions swapped. Every other cube gets a fresh
        // random set of the same size.
        for (int j = 0; j < mGameAnswers.Length; j++)
        {
            if (j == mCurrentLevelAnswerIndex)
            {
                mGameAnswers[j].SetAnswers(mGameAnswersPictures, mCurrentLevelAnimalsList);
            }
            else if (mCurrentGameLevel + 1 == mMemoryGameLevels.Length && lastLevelDifficaultLeveIndex == j)
            {
                List<int> lastLevelAnimals = GetLastLevelAnimalList(mCurrentLevelAnimalsList);
                mGameAnswers[j].SetAnswers(mGameAnswersPictures, lastLevelAnimals);
            }
            else
            {
                List<int> randomAnimals = GetRandomAnimalsFromArray(numberOfDoorsForLevels);
                mGameAnswers[j].SetAnswers(mGameAnswersPictures, randomAnimals);
            }
        }
        // The countdown length comes from the player configuration. If it runs out before a pick,
        // OnGameTimerExpiered ends the round as a loss.
        mGameTimerScript.StartTimerCount(Singleton<GameManager>.Instance.playerData.configuration.desertMemoryGameDelay, OnGameTimerExpiered);
    }

    /// <summary>
    /// Copies the list and swaps two different positions. For example, [2, 7, 0, 5, 1] with
    /// positions 1 and 3 becomes [2, 5, 0, 7, 1]. The second position is redrawn until it differs
    /// from the first, so the list needs at least two entries; the last round passes five.
    /// </summary>
    private List<int> GetLastLevelAnimalList(List<int> animalList)
    {
        List<int> animals = new List<int>();
        for (int i = 0; i < animalList.Count; i++)
        {
            animals.Add(animalList[i]);
        }
        int swapIndex = UnityEngine.Random.Range(0, animalList.Count);
        int index;
        do
        {
            index = UnityEngine.Random.Range(0, animalList.Count);
        }
        while (index == swapIndex);
        int value = animals[swapIndex];
        animals[swapIndex] = animals[index];
        animals[index] = value;
        return animals;
    }

    /// <summary>
    /// Draws numberOfAnimals distinct animal ids by removing each pick from a pool of all eight
    /// clips; asking for 3 might give [4, 0, 6]. The count must not exceed eight, or the pool runs
    /// empty and indexing it throws.
    /// </summary>
    private List<int> GetRandomAnimalsFromArray(int numberOfAnimals)
    {
        List<int> animals = new List<int>();
        List<int> availableAnimals = new List<int>();
        for (int i = 0; i < mGameAnimalsGAFFMovieClip.Length; i++)
        {
            availableAnimals.Add(i);
        }
        for (int j = 0; j < numberOfAnimals; j++)
        {
            int index = UnityEngine.Random.Range(0, availableAnimals.Count);
            int item = availableAnimals[index];
            availableAnimals.RemoveAt(index);
            animals.Add(item);
        }
        return animals;
    }

    /// <summary>
    /// A timeout counts as a loss. Clicks are blocked, the correct cube is revealed and the popup
    /// starts closing at once, without waiting for a cube animation as a wrong pick does.
    /// </summary>
    private void OnGameTimerExpiered()
    {
        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_time_buzzer);
        mMemoryGameCanvas.GetComponent<GraphicRaycaster>().enabled = false;
        Debug.Log("Timer expiered");
        mGameAnswers[mCurrentLevelAnswerIndex].SetRightAnswerForNoWinner();
        OnWrongAnswerAnimationFinished();
    }

    /// <summary>
    /// Takes the clicked cube's index, 0 to 3. Clicks are blocked and the timer is stopped before
    /// the result is shown. A correct pick plays the winner animation on that cube. A wrong pick
    /// marks the clicked cube with the cross image and also reveals the correct cube. In both cases
    /// the popup closes from the callback of the clicked cube's animation.
    /// </summary>
    public void OnGameAnswerSelected(int answerIndex)
    {
        mMemoryGameCanvas.GetComponent<GraphicRaycaster>().enabled = false;
        mGameTimerScript.StopTimerCount();
        if (answerIndex == mCurrentLevelAnswerIndex)
        {
            Debug.Log("Got the right answer!");
            mGameAnswers[answerIndex].SetRightAnswerForWinner(mResultImageGood, OnRightAnswerAnimationFinished);
            Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_memory_v);
        }
        else
        {
            Debug.Log("Got the wrong answer!");
            mGameAnswers[answerIndex].SetWrongAnswer(mResultImageBad, OnWrongAnswerAnimationFinished);
            mGameAnswers[mCurrentLevelAnswerIndex].SetRightAnswerForNoWinner();
            Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_memory_x);
        }
    }

    /// <summary>
    /// Closes the popup and counts the round as won.
    /// </summary>
    private void OnRightAnswerAnimationFinished()
    {
        StartCoroutine(CloseMemoryGamePopup(true));
    }

    /// <summary>
    /// Closes the popup and counts the round as lost; the timeout path calls it directly.
    /// </summary>
    private void OnWrongAnswerAnimationFinished()
    {
        StartCoroutine(CloseMemoryGamePopup(false));
    }

    /// <summary>
    /// Waits 2 s so the result stays visible, then fades the background out and shrinks the panel.
    /// The result is handled only when the shrink tween completes.
    /// </summary>
    private System.Collections.IEnumerator CloseMemoryGamePopup(bool didWin)
    {
        yield return new WaitForSeconds(2f);
        mGameBackgroundImage.DOFade(0f, 0.5f);
        mGamePanel.transform.localScale = Vector2.zero;
        mGamePanel.transform.DOScale(0f, 0.5f).SetEase(Ease.InBack).OnComplete(delegate
        {
            OnMemoryGamePanelIsHidden(didWin);
        });
        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s47_Limo_memory_popup_down);
    }

    /// <summary>
    /// Re-enables clicks on the answer cubes. This is the only place that turns them on, so clicks
    /// stay blocked from an answer or a timeout until the next panel has fully scaled in.
    /// </summary>
    private void OnMemoryGamePanelIsShown()
    {
        mMemoryGameCanvas.GetComponent<GraphicRaycaster>().enabled = true;
    }

    /// <summary>
    /// Hides the popup, reports the round index and the result, then starts the next round or ends
    /// the game. Winning round 3 (five doors) raises mCurrentGameLevel to 4, equal to the four
    /// levels, so WonMemoryGame plays. Any loss goes to FailedMemoryGame, and the next try restarts
    /// at round 0 through StartMemoryGame.
    /// </summary>
    private void OnMemoryGamePanelIsHidden(bool didWin)
    {
        mMemoryGameCanvas.enabled = false;
        Singleton<AnalyticsUtils>.Instance.SendMemoryGameResult(mCurrentGameLevel, didWin);
        if (didWin)
        {
            mCurrentGameLevel++;
            if (mCurrentGameLevel == mMemoryGameLevels.Length)
            {
                Debug.Log("Memory game won!");
                Singleton<AudioManager>.Instance.BackgroundMusicVolumeChange(AppConfigurationScript.DesertChapterMusicOnVolume, 2f);
                SetState(Screen47Manager.SCREEN_STATE.WonMemoryGame);
            }
            else
            {
                StartCoroutine(StartGameLevel());
            }
        }
        else
        {
            Singleton<AudioManager>.Instance.BackgroundMusicVolumeChange(AppConfigurationScript.DesertChapterMusicOnVolume, 2f);
            SetState(Screen47Manager.SCREEN_STATE.FailedMemoryGame);
        }
    }

    /// <summary>
    /// Maps each tapped hotspot to its state. The first match returns, and an object that matches
    /// none is ignored. Every tap goes through SetState, so tapping the hotspot of the state
    /// already running has no effect.
    /// </summary>
    public override void OnUIPress(GameObject UIObject)
    {
        if (UIObject.Equals(mUIGiraffe))
        {
            SetState(Screen47Manager.SCREEN_STATE.HandleGiraffe);
            return;
        }
        if (UIObject.Equals(mUIArmadila))
        {
            SetState(Screen47Manager.SCREEN_STATE.HandleArmadila);
            return;
        }
        if (UIObject.Equals(mUIBall))
        {
            SetState(Screen47Manager.SCREEN_STATE.TakeBall);
            return;
        }
        if (UIObject.Equals(mUIBottle))
        {
            SetState(Screen47Manager.SCREEN_STATE.TakeBottle);
            return;
        }
        if (UIObject.Equals(mUIMonkey))
        {
            SetState(Screen47Manager.SCREEN_STATE.HandleMonkey);
            return;
        }
        // Monkey door hotspots 0 to 4 open the sleep, mad, banana, balloon and cry monkeys, in the
        // same order as the rows in SetMonkeyGameLayers.
        if (UIObject.Equals(mUIDoors[0]))
        {
            SetState(Screen47Manager.SCREEN_STATE.HandleSleepMonkey);
            return;
        }
        if (UIObject.Equals(mUIDoors[1]))
        {
            SetState(Screen47Manager.SCREEN_STATE.HandleMadMonkey);
            return;
        }
        if (UIObject.Equals(mUIDoors[2]))
        {
            SetState(Screen47Manager.SCREEN_STATE.HandleBananaMonkey);
            return;
        }
        if (UIObject.Equals(mUIDoors[3]))
        {
            SetState(Screen47Manager.SCREEN_STATE.HandleBaloonMonkey);
            return;
        }
        if (UIObject.Equals(mUIDoors[4]))
        {
            SetState(Screen47Manager.SCREEN_STATE.HandleCryMonkey);
            return;
        }
        if (UIObject.Equals(mUIBackFromMonkeyGame))
        {
            SetState(Screen47Manager.SCREEN_STATE.BackFromMonkeyGame);
            return;
        }
        if (UIObject.Equals(mUIBackToMonkeyGame))
        {
            SetState(Screen47Manager.SCREEN_STATE.BackToMonkeyGame);
            return;
        }
        if (UIObject.Equals(mUIExitLeft))
        {
            SetState(Screen47Manager.SCREEN_STATE.ExitLeft);
            return;
        }
        if (UIObject.Equals(mUIWheel))
        {
            SetState(Screen47Manager.SCREEN_STATE.TakeWheel);
            return;
        }
    }

    /// <summary>
    /// Returns 0 whatever the value of activated.
    /// </summary>
    public override int GetPicHintIndex(bool activated)
    {
        return 0;
    }
}
