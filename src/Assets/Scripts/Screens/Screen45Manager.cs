/*
 * Runs one puzzle screen as a state machine. Taps reach OnUIPress, which calls SetState, and each
 * state starts GAF clips for the hero, two cacti, a boss and a bird. The on_stop_play handlers
 * attached in Start then pick the next state when a clip ends. Progress that must survive leaving
 * the screen is kept in GameManager.screen45State and the inventory in ItemsManager: whether the
 * cactus is drunk or asleep, which balls lie on the floor, which of the boss's three tests are
 * solved, and how the player arrived. OnStartScreen rebuilds the scene from those flags on each
 * entry, and DOTween pans the background between x 0 and x 5.72.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using UnityEngine.Purchasing;
using GAF.Core;


/// <summary>
/// Every field below is filled by GameObject.Find in Start, so the scene must contain objects with
/// exactly these names. GameObject.Find returns null when no such object exists.
/// </summary>
public class Screen45Manager : ScreenBaseScript
{
    /// <summary>
    /// As an enum field that is never given a value before the first SetState, this starts at None,
    /// the first member. Any real state passed to SetState therefore differs from it and goes
    /// through the switch.
    /// </summary>
    private SCREEN_STATE mState;

    //Background
    private GameObject mBackground;

    //Decorations
    private GameObject mCloud;
    /// <summary>
    /// Ball props on the ground. OnStartScreen shows or hides them from cactusBall1OnFloor and
    /// cactusBall2OnFloor, and the hero's takeBall or throwBall clips switch them directly.
    /// </summary>
    private GameObject mCactusBall1;
    private GameObject mCactusBall2;

    //Movie Clip
    private GAFBakedMovieClip mHeroGAFMovieClip;
    /// <summary>
    /// mCactus1 is the cactus that dances, gets drunk and falls asleep. mCactus2 is hidden on any
    /// entry after cactus2HasFallen is set.
    /// </summary>
    private GAFBakedMovieClip mCactus1GAFMovieClip;
    private GAFBakedMovieClip mCactus2GAFMovieClip;
    private GAFBakedMovieClip mBossGAFMovieClip;
    private GAFBakedMovieClip mBirdGAFMovieClip;

    //UI
    private GameObject mUILeftArea;
    /// <summary>
    /// Tap targets compared in OnUIPress. Each resting state switches on the ones that may be used
    /// next and hides the others it controls.
    /// </summary>
    private GameObject mUIBird;
    private GameObject mUIHeroRight;
    private GameObject mUICactus1;
    private GameObject mUICactusSleep;
    private GameObject mUICactusBall1;
    private GameObject mUICactusBall2;
    private GameObject mUICactus2;
    private GameObject mUIRightArea;
    private GameObject mUIBoss;
    private GameObject mUIBossTestFunny;
    private GameObject mUIBossTestStrength;
    private GameObject mUIBossTestBrain;
    private GameObject mUIOutRight;

    //Game Logic
    private int mStateCactusDizzyState;

    /// <summary>
    /// Looks up every scene object once and attaches the clip-end and clip-start handlers.
    /// StartCommon is called only after all fields are set and all handlers are attached.
    /// </summary>
    void Start()
    {
        mScreenIndex = 46;

        //Base Script
        InitBaseScript();

        //Background
        mBackground = GameObject.Find("Background45");

        //Decorations
        mCloud = GameObject.Find("Cloud45");
        mCactusBall1 = GameObject.Find("cactusBall1");
        mCactusBall2 = GameObject.Find("cactusBall2");

        //UI
        mUILeftArea = GameObject.Find("UI_AL45LeftArea");
        mUIBird = GameObject.Find("UI_45Bird");
        mUIHeroRight = GameObject.Find("UI_45HeroRight");
        mUICactus1 = GameObject.Find("UI_45Cactus1");
        mUICactusSleep = GameObject.Find("UI_45CactusSleep");
        mUICactusBall1 = GameObject.Find("UI_45CactusBall1");
        mUICactusBall2 = GameObject.Find("UI_45CactusBall2");
        mUICactus2 = GameObject.Find("UI_45Cactus2");
        mUIRightArea = GameObject.Find("UI_AR45RightArea");
        mUIBoss = GameObject.Find("UI_45Boss");
        mUIBossTestFunny = GameObject.Find("UI_45BossTestFunny");
        mUIBossTestStrength = GameObject.Find("UI_45BossTestStrength");
        mUIBossTestBrain = GameObject.Find("UI_45BossTestBrain");
        mUIOutRight = GameObject.Find("UI_AR45OutRight");

        //Movie Clip
        mHeroGAFMovieClip = GameObject.Find("hero45d_baked").GetComponent<GAFBakedMovieClip>();
        // GetComponent is called directly on the result of Find, so each of these objects must
        // exist and carry a GAFBakedMovieClip, or Start throws here.
        mCactus1GAFMovieClip = GameObject.Find("cactus45a-1_baked").GetComponent<GAFBakedMovieClip>();
        mCactus2GAFMovieClip = GameObject.Find("cactus45a-2_baked").GetComponent<GAFBakedMovieClip>();
        mBossGAFMovieClip = GameObject.Find("boss45b_baked").GetComponent<GAFBakedMovieClip>();
        mBirdGAFMovieClip = GameObject.Find("bird45_baked").GetComponent<GAFBakedMovieClip>();


        //HERO45
        mHeroGAFMovieClip.on_stop_play += delegate (GAFInternal.Core.IGAFMovieClip movieClip)
        {
            // Reads the name of the hero sequence that just ended and chains the follow-up clips
            // and state. Most branches set Loop before setSequence so that the follow-up idle clip
            // keeps repeating until a later state replaces it.
            string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());

            // Ends the walk-in started by the Enter state. Hero and bird both settle into idle,
            // and IdleRight turns on the controls for this side.
            if (sequenceName == "enter")
            {
                mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("idle", true);

                mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mBirdGAFMovieClip.setSequence("idle", true);

                SetState(SCREEN_STATE.IdleRight);
            }
            else if (sequenceName == "stop1")
            {
                // stop1 is what GoLeft plays when the cactus is sober and idle. Hero and cactus go
                // back to idle, and the player stays on this side.
                mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("idle", true);

                mCactus1GAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mCactus1GAFMovieClip.setSequence("idle", true);

                SetState(SCREEN_STATE.IdleRight);
            }
            else if (sequenceName == "takeBottle")
            {
                // No SetState here, so the state remains HandleCactus while the cactus loops
                // music_loop and the background music stays lowered. Once the hero is back in
                // idle, the bird's music_loop handler no longer finds a listed hero sequence, and
                // the song ends on its next pass.
                mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("idle", true);

                mCactus1GAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mCactus1GAFMovieClip.setSequence("music_loop", true);

                Singleton<AudioManager>.Instance.BackgroundMusicVolumeChange(AppConfigurationScript.DesertChapterMusicOffVolume, 2f);
            }
            else if (sequenceName == "putAlcohol")
            {
                // Uses up the bottle and stores cactusDrunk, which decides the cactus clip on
                // every later entry. The bird's song is ended here directly rather than through
                // its music_loop handler, with the same UI hiding and music volume restore.
                // StopSound2 silences the guitar loop that the bird started on channel 2.
                Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S47_Bottle);

                mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("idle", true);
                mCactus1GAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mCactus1GAFMovieClip.setSequence("drunk_idle", true);

                mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                mBirdGAFMovieClip.setSequence("music_finish", true);

                mUICactus1.SetActive(false);
                mUILeftArea.SetActive(false);

                Singleton<AudioManager>.Instance.BackgroundMusicVolumeChange(AppConfigurationScript.DesertChapterMusicOnVolume, 2f);
                Singleton<AudioManager>.Instance.StopSound2();

                Singleton<GameManager>.Instance.screen45State.cactusDrunk = true;

                SetState(Screen45Manager.SCREEN_STATE.IdleRight);
            }
            else if (sequenceName == "dance")
            {

                // The dizzy counter goes dance → 1, toDizzy2 → 2, toDizzy3 → 3, where 3 means
                // asleep. HandleCactus reads it to choose the next step. Each step ends in
                // DancingCactusDrunk so that the cactus tap target comes back for the next tap.
                mCactus1GAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mCactus1GAFMovieClip.setSequence("dizzy1", true);
                mStateCactusDizzyState = 1;

                SetState(SCREEN_STATE.DancingCactusDrunk);
            }
            else if (sequenceName == "toDizzy2")
            {
                mCactus1GAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mCactus1GAFMovieClip.setSequence("dizzy2", true);
                mStateCactusDizzyState = 2;

                SetState(SCREEN_STATE.DancingCactusDrunk);
            }
            else if (sequenceName == "toDizzy3")
            {
                mCactus1GAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mCactus1GAFMovieClip.setSequence("sleep1", true);
                #region Analytics
                SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN45__CACTUS_SLEEP);
                #endregion

                // Falling asleep drops ball 1 on the floor. The flag makes IdleRight show the
                // ball's tap target and makes OnStartScreen show the prop on later entries.
                // cactus1Sleeping hides the bird target and shows the sleep target.
                Singleton<GameManager>.Instance.screen45State.cactusBall1OnFloor = true;
                Singleton<GameManager>.Instance.screen45State.cactus1Sleeping = true;
                mStateCactusDizzyState = 3;

                mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("idle", true);

                mCactusBall1.SetActive(true);

                SetState(Screen45Manager.SCREEN_STATE.IdleRight);
            }
            else if (sequenceName == "takeSabres")
            {
                mCactus1GAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mCactus1GAFMovieClip.setSequence("sleep2", true);

                // Taking the hand switches the cactus to sleep2, which OnStartScreen also picks on
                // later entries. Because tookCactusFromCactus is now set, IdleRight hides the
                // sleep target, so the hand can be taken only once.
                Singleton<GameManager>.Instance.screen45State.tookCactusFromCactus = true;
                Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S45_Hand);

                SetState(Screen45Manager.SCREEN_STATE.IdleRight);
            }
            else if (sequenceName == "danceToIdle")
            {
                mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("idle", true);
            }
            else if (sequenceName == "takeBall1")
            {
                // The flag is cleared before IdleRight runs, so the ball's tap target stays
                // hidden. The prop itself was hidden as soon as TakeCactusBall1 started.
                Singleton<GameManager>.Instance.screen45State.cactusBall1OnFloor = false;
                Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S45_Ball1);

                #region Analytics
                SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN45__TAKE_HAND);
                #endregion

                SetState(Screen45Manager.SCREEN_STATE.IdleRight);
            }
            else if (sequenceName == "takeBall2")
            {
                Singleton<GameManager>.Instance.screen45State.cactusBall2OnFloor = false;
                Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S45_Ball2);

                SetState(Screen45Manager.SCREEN_STATE.IdleRight);
            }
            else if (sequenceName == "idle1ToIdle2")
            {
                SetState(Screen45Manager.SCREEN_STATE.Idle2);
            }
            else if (sequenceName == "throwBall")
            {
                // The thrown ball is removed in RemoveOneBallFromItems's fixed order and lands as
                // ball 2 on the floor. cactusBall2OnFloor makes it collectible again from
                // IdleRight. Example: holding only S44_Ball, the throw removes S44_Ball, and
                // picking ball 2 up later adds S45_Ball2, so the player again holds one ball.
                // cactus2HasFallen makes Idle2 offer the boss instead of cactus 2.
                RemoveOneBallFromItems();

                Singleton<GameManager>.Instance.screen45State.cactusBall2OnFloor = true;

                mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mBossGAFMovieClip.setSequence("idle", true);

                mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("idle2", true);

                mCactusBall2.SetActive(true);

                Singleton<GameManager>.Instance.screen45State.cactus2HasFallen = true;

                SetState(Screen45Manager.SCREEN_STATE.Idle2);
            }
            else if (sequenceName == "look")
            {
                // look is the attempt on cactus 2 with no ball held. Nothing is stored, and Idle2
                // brings the same controls back.
                SetState(Screen45Manager.SCREEN_STATE.Idle2);
            }
            else if (sequenceName == "idle2ToIdle1")
            {
                // idle2ToIdle1 and idle3ToIdle1 are the return clips started by GoRight, which
                // also started the pan back to x 0. Both end in IdleRight.
                mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("idle", true);
                SetState(Screen45Manager.SCREEN_STATE.IdleRight);
            }
            else if (sequenceName == "idle3ToIdle1")
            {
                mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mBossGAFMovieClip.setSequence("idle", true);

                mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("idle", true);

                SetState(Screen45Manager.SCREEN_STATE.IdleRight);
            }
            else if (sequenceName == "talkBoss1")
            {
                // talkBoss1 is the talk when S45_Hand is not held. The hero is left in idle2, so
                // Idle2 offers the same targets again.
                mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mBossGAFMovieClip.setSequence("idle", true);
                mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("idle2", true);

                SetState(Screen45Manager.SCREEN_STATE.Idle2);
            }
            else if (sequenceName == "talkBoss2")
            {
                // No SetState here. The boss transition chosen by ShowBossRiddleClouds ends in the
                // boss handler, and that handler sets BossTest.
                ShowBossRiddleClouds();

                mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("idle3", true);
            }
            else if (sequenceName == "idle1ToOut")
            {
                // Before the handover, stores in screen44State that the player arrives there from
                // the left.
                Singleton<GameManager>.Instance.screen44State.enterFrom = GameManager.Screen44State.EnterFromEnum.Left;
                SendScreenFinishedEvent(false, 45, true);
            }
            else if (sequenceName == "finish")
            {
                #region Analytics
                SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN45__WON_ALL_TESTS);

                #endregion Analytics

                // The timer was set only on the first visit, so this measures from first entry to
                // the end, including any time spent on other screens. The cast to long drops the
                // fraction, for example 125.8 becomes 125. The whole inventory is cleared before
                // leaving.
                float timeOnScreen = Time.time - Singleton<GameManager>.Instance.screenTimeCounter;
                Singleton<AnalyticsUtils>.Instance.SendScreenTiming(this.gameObject.name, (long)timeOnScreen);

                Singleton<ItemsManager>.Instance.ClearItems();

                SendScreenFinishedEvent(false, 49, true);
            }
            else if (sequenceName == "funny" || sequenceName == "funny_bikeBanana" || sequenceName == "funny_bike" || sequenceName == "funny_banana" || sequenceName == "funny_balls" || sequenceName == "funny_bikeBalls")
            {
                // Every partial funny attempt ends the same way: the hero goes back to idle3, the
                // boss to idle, and the state to Idle3, so the test choice can be reopened through
                // HandleBoss.
                mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("idle3", true);

                mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mBossGAFMovieClip.setSequence("idle", true);

                SetState(Screen45Manager.SCREEN_STATE.Idle3);
            }
            else if (sequenceName == "funny_all")
            {
                // Marks the funny test solved and removes the bicycle, the banana and all four
                // ball item kinds. Finish follows only if the brain and strength tests were
                // already solved.
                Singleton<GameManager>.Instance.screen45State.solvedBossFunnyTest = true;

                Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S46_Bycicle);
                Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S47_Banana);
                Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S44_Ball);
                Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S45_Ball1);
                Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S45_Ball2);
                Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S47_Ball);

                if (AllBossRiddlesSolved())
                {
                    SetState(Screen45Manager.SCREEN_STATE.Finish);
                }
                else
                {
                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                    mHeroGAFMovieClip.setSequence("idle3", true);
                    mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                    mBossGAFMovieClip.setSequence("idle", true);
                    SetState(Screen45Manager.SCREEN_STATE.Idle3);
                }
            }
            else if (sequenceName == "strong1")
            {
                // strong1 does not solve the strength test. solvedBossStrengthTest is set only
                // when strong2 ends, and strong2 is started by EnterWithInflatedBird.
                mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("idle3", true);

                mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mBossGAFMovieClip.setSequence("idle", true);

                SetState(Screen45Manager.SCREEN_STATE.Idle3);
            }
            else if (sequenceName == "strong2")
            {
                // Reached after an entry with enterFrom RightWithBirdInflated. Solving the last of
                // the three tests goes straight to Finish.
                Singleton<GameManager>.Instance.screen45State.solvedBossStrengthTest = true;

                #region Analytics
                SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN45__WON_STRENTH_TEST);
                #endregion

                if (AllBossRiddlesSolved())
                {
                    SetState(Screen45Manager.SCREEN_STATE.Finish);
                }
                else
                {
                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                    mHeroGAFMovieClip.setSequence("idle3", true);
                    mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                    mBossGAFMovieClip.setSequence("idle", true);
                    SetState(Screen45Manager.SCREEN_STATE.Idle3);
                }
            }
        };

        //BOSS45
        mBossGAFMovieClip.on_stop_play += delegate (GAFInternal.Core.IGAFMovieClip movieClip)
        {
            // Reads the boss sequence that ended. After open, the boss idles and the background
            // pans back to x 0, and MoveFihishedComplete then starts Enter. Each toClouds
            // transition settles into its looping clouds clip and opens the test choice through
            // BossTest.
            string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());

            if (sequenceName == "open")
            {
                mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mBossGAFMovieClip.setSequence("idle", true);
                MoveBackground(false, 0f, MoveFihishedComplete);
            }
            else if (sequenceName == "toClouds")
            {
                mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mBossGAFMovieClip.setSequence("clouds", true);
                Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s45_Cactus_boss_clouds);

                SetState(SCREEN_STATE.BossTest);
            }
            else if (sequenceName == "toClouds_1")
            {
                mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mBossGAFMovieClip.setSequence("clouds_1", true);

                SetState(SCREEN_STATE.BossTest);
            }
            else if (sequenceName == "toClouds_2")
            {
                mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mBossGAFMovieClip.setSequence("clouds_2", true);

                SetState(SCREEN_STATE.BossTest);
            }
            else if (sequenceName == "toClouds_3")
            {
                mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mBossGAFMovieClip.setSequence("clouds_3", true);

                SetState(SCREEN_STATE.BossTest);
            }
            else if (sequenceName == "toClouds_1_2")
            {
                mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mBossGAFMovieClip.setSequence("clouds_1_2", true);

                SetState(SCREEN_STATE.BossTest);
            }
            else if (sequenceName == "toClouds_1_3")
            {
                mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mBossGAFMovieClip.setSequence("clouds_1_3", true);

                SetState(SCREEN_STATE.BossTest);
            }
            else if (sequenceName == "toClouds_2_3")
            {
                mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mBossGAFMovieClip.setSequence("clouds_2_3", true);

                SetState(SCREEN_STATE.BossTest);
            }
            else if (sequenceName == "loseRiddle")
            {
                // A lost brain test returns to Idle3 with the boss idling. The hero was already
                // put into idle3 by OnStartScreen.
                mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mBossGAFMovieClip.setSequence("idle", true);

                SetState(SCREEN_STATE.Idle3);
            }
            else if (sequenceName == "winRiddle")
            {
                // The winRiddle clips are started by OnStartScreen after a solved brain test. Only
                // the boss clip's end decides whether this was the last open test.
                if (AllBossRiddlesSolved())
                {
                    SetState(Screen45Manager.SCREEN_STATE.Finish);
                }
                else
                {
                    mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                    mBossGAFMovieClip.setSequence("idle", true);

                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                    mHeroGAFMovieClip.setSequence("idle3", true);

                    SetState(SCREEN_STATE.Idle3);
                }
            }
            else if (sequenceName == "to_riddle")
            {
                // The brain test is played elsewhere. OnStartScreen's BrainTest branch later reads
                // solvedBossBrainTest and plays the win or lose clips.
                SendScreenFinishedEvent(false, 43, false);
            }
        };


        mCactus1GAFMovieClip.on_start_play += delegate (GAFInternal.Core.IGAFMovieClip movieClip)
        {
            // Ties the drunk looping sound on channel 3 to drunk_idle. It starts when drunk_idle
            // starts, and the start of any other cactus sequence stops it, so music, dance and
            // sleep clips all silence it.
            string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());

            if (sequenceName == "drunk_idle")
            {
                Singleton<AudioManager>.Instance.PlaySound3(AudioManager.Sound_s45_Cactus_cactus1_drunk_idle_loop, false);
            }
            else
            {
                Singleton<AudioManager>.Instance.StopSound3();
            }
        };

        //CACTUS45
        mCactus1GAFMovieClip.on_stop_play += delegate (GAFInternal.Core.IGAFMovieClip movieClip)
        {
            string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());

            // toIdle1 and toDrunk are started by the bird's handler when the song ends. Both
            // settle the cactus into a looping clip and return control through IdleRight.
            if (sequenceName == "toIdle1")
            {
                mCactus1GAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mCactus1GAFMovieClip.setSequence("idle", true);
                SetState(SCREEN_STATE.IdleRight);
            }
            else if (sequenceName == "music")
            {
                // music and drunk_music are started by HandleBird. They turn into their loops, and
                // the background music is lowered while the bird plays.
                mCactus1GAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mCactus1GAFMovieClip.setSequence("music_loop", true);
                Singleton<AudioManager>.Instance.BackgroundMusicVolumeChange(AppConfigurationScript.DesertChapterMusicOffVolume, 2f);
            }
            else if (sequenceName == "toDrunk")
            {
                mCactus1GAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mCactus1GAFMovieClip.setSequence("drunk_idle", true);
                SetState(SCREEN_STATE.IdleRight);
            }
            else if (sequenceName == "drunk_music")
            {
                mCactus1GAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mCactus1GAFMovieClip.setSequence("drunk_music_loop", true);
                Singleton<AudioManager>.Instance.BackgroundMusicVolumeChange(AppConfigurationScript.DesertChapterMusicOffVolume, 2f);
            }
        };

        //BIRD45
        mBirdGAFMovieClip.on_stop_play += delegate (GAFInternal.Core.IGAFMovieClip movieClip)
        {
            // Reads the bird sequence that ended and drives the song: toMusic starts it,
            // music_loop decides whether to repeat or end it, and music_finish returns the bird to
            // idle.
            string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());

            if (sequenceName == "toMusic")
            {

                // music_loop is set to Once rather than Loop, so every pass ends in the next
                // branch. That branch decides whether to play it again or wrap up. The dancing
                // state depends only on the stored drunk flag.
                mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                mBirdGAFMovieClip.setSequence("music_loop", true);
                SetState(Singleton<GameManager>.Instance.screen45State.cactusDrunk ? SCREEN_STATE.DancingCactusDrunk : SCREEN_STATE.DancingCactusRegular);
                Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s45_Cactus_bird_music_loop_guitar, true);

            }
            else if (sequenceName == "music_loop")
            {
                // The song repeats while the hero is in any of the listed sequences, so it cannot
                // end in the middle of one of them. When the hero is in anything else, such as
                // idle, the song ends.
                bool isDrunk = (mHeroGAFMovieClip.currentSequence.name == "takeBottle" ||
                                 mHeroGAFMovieClip.currentSequence.name == "putAlcohol" ||
                                 mHeroGAFMovieClip.currentSequence.name == "toDrunk" ||
                                 mHeroGAFMovieClip.currentSequence.name == "toDizzy2" ||
                                 mHeroGAFMovieClip.currentSequence.name == "toDizzy3" ||
                                 mHeroGAFMovieClip.currentSequence.name == "danceToIdle" ||
                                 mHeroGAFMovieClip.currentSequence.name == "dance");

                if (isDrunk)
                {
                    mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mBirdGAFMovieClip.setSequence("music_loop", true);
                }
                else
                {
                    // Ends the song: stops the guitar loop, plays music_finish once, hides the
                    // cactus and left-area targets until IdleRight restores the left area, and
                    // raises the background music again.
                    Singleton<AudioManager>.Instance.StopSound2();


                    mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mBirdGAFMovieClip.setSequence("music_finish", true);

                    mUICactus1.SetActive(false);
                    mUILeftArea.SetActive(false);

                    Singleton<AudioManager>.Instance.BackgroundMusicVolumeChange(AppConfigurationScript.DesertChapterMusicOnVolume, 2f);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s45_Cactus_bird_music_finish);

                    // A sleeping cactus keeps its sleep clip. Otherwise the cactus plays back to
                    // drunk_idle or idle, and its own end handler restores IdleRight.
                    if (!Singleton<GameManager>.Instance.screen45State.cactus1Sleeping)
                    {
                        mCactus1GAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mCactus1GAFMovieClip.setSequence(Singleton<GameManager>.Instance.screen45State.cactusDrunk ? "toDrunk" : "toIdle1", true);
                        Singleton<AudioManager>.Instance.PlaySound(Singleton<GameManager>.Instance.screen45State.cactusDrunk ? AudioManager.Sound_s45_Cactus_cactus1_toDrunk : AudioManager.Sound_s45_Cactus_cactus1_toIdle);
                    }
                }
            }
            else if (sequenceName == "music_finish")
            {
                mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mBirdGAFMovieClip.setSequence("idle", true);
            }
        };

        //Start Common
        StartCommon();

    }

    void ShowBossRiddleClouds()
    {
        // Picks the boss transition from the three solved flags. Suffix 1 marks the funny test, 2
        // strength and 3 brain, listing the solved ones. Example: funny and brain solved, strength
        // not → toClouds_1_3, whose end loops clouds_1_3 and opens BossTest with only the strength
        // button. With all three solved no branch matches and no clip is started. Only the no-test
        // case plays a sound here.
        if (Singleton<GameManager>.Instance.screen45State.solvedBossFunnyTest == false &&
            Singleton<GameManager>.Instance.screen45State.solvedBossStrengthTest == false &&
            Singleton<GameManager>.Instance.screen45State.solvedBossBrainTest == false)
        {
            mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
            mBossGAFMovieClip.setSequence("toClouds", true);


            Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s45_Cactus_boss_toClouds);
        }
        else if (Singleton<GameManager>.Instance.screen45State.solvedBossFunnyTest == true &&
                 Singleton<GameManager>.Instance.screen45State.solvedBossStrengthTest == false &&
                 Singleton<GameManager>.Instance.screen45State.solvedBossBrainTest == false)
        {
            mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
            mBossGAFMovieClip.setSequence("toClouds_1", true);
        }
        else if (Singleton<GameManager>.Instance.screen45State.solvedBossFunnyTest == false &&
                 Singleton<GameManager>.Instance.screen45State.solvedBossStrengthTest == true &&
                 Singleton<GameManager>.Instance.screen45State.solvedBossBrainTest == false)
        {
            mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
            mBossGAFMovieClip.setSequence("toClouds_2", true);
        }
        else if (Singleton<GameManager>.Instance.screen45State.solvedBossFunnyTest == false &&
                 Singleton<GameManager>.Instance.screen45State.solvedBossStrengthTest == false &&
                 Singleton<GameManager>.Instance.screen45State.solvedBossBrainTest == true)
        {
            mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
            mBossGAFMovieClip.setSequence("toClouds_3", true);
        }
        else if (Singleton<GameManager>.Instance.screen45State.solvedBossFunnyTest == true &&
                 Singleton<GameManager>.Instance.screen45State.solvedBossStrengthTest == true &&
                 Singleton<GameManager>.Instance.screen45State.solvedBossBrainTest == false)
        {
            mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
            mBossGAFMovieClip.setSequence("toClouds_1_2", true);
        }
        else if (Singleton<GameManager>.Instance.screen45State.solvedBossFunnyTest == true &&
                 Singleton<GameManager>.Instance.screen45State.solvedBossStrengthTest == false &&
                 Singleton<GameManager>.Instance.screen45State.solvedBossBrainTest == true)
        {
            mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
            mBossGAFMovieClip.setSequence("toClouds_1_3", true);
        }
        else if (Singleton<GameManager>.Instance.screen45State.solvedBossFunnyTest == false &&
                 Singleton<GameManager>.Instance.screen45State.solvedBossStrengthTest == true &&
                 Singleton<GameManager>.Instance.screen45State.solvedBossBrainTest == true)
        {
            mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
            mBossGAFMovieClip.setSequence("toClouds_2_3", true);
        }
    }

    /// <summary>
    /// Runs on each entry. Restores the cacti, ball props, hero, bird and boss from screen45State,
    /// then chooses the opening from how the player arrived. A first visit takes priority over any
    /// enterFrom value.
    /// </summary>
    public override void OnStartScreen()
    {
        HandleMarksOnUI();
        TurnOffAllMarks();

        mBackgroundImage.SetActive(true);

        //Cactus1
        if (Singleton<GameManager>.Instance.screen45State.cactus1Sleeping)
        {
            if (Singleton<GameManager>.Instance.screen45State.tookCactusFromCactus)
            {
                mCactus1GAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mCactus1GAFMovieClip.setSequence("sleep2", true);
            }
            else
            {
                mCactus1GAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mCactus1GAFMovieClip.setSequence("sleep1", true);
            }
        }
        else if (Singleton<GameManager>.Instance.screen45State.cactusDrunk)
        {
            mCactus1GAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
            mCactus1GAFMovieClip.setSequence("drunk_idle", true);
        }
        else
        {
            mCactus1GAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
            mCactus1GAFMovieClip.setSequence("idle", true);
        }

        //Obstacles
        if (Singleton<GameManager>.Instance.screen45State.cactus2HasFallen)
        {
            // Once knocked over, cactus 2 stays hidden on every later entry.
            mCactus2GAFMovieClip.gameObject.SetActive(false);
        }

        // Props follow the floor flags, so a ball that was dropped but not picked up is still
        // there on return.
        mCactusBall1.SetActive(Singleton<GameManager>.Instance.screen45State.cactusBall1OnFloor);
        mCactusBall2.SetActive(Singleton<GameManager>.Instance.screen45State.cactusBall2OnFloor);

        //Cactus2
        mCactus2GAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
        mCactus2GAFMovieClip.setSequence("idle", true);

        //Hero
        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
        // setSequence gets false here, unlike the true used wherever a state starts a clip. The
        // opening chosen below sets the clips that actually run.
        mHeroGAFMovieClip.setSequence("enter", false);

        //Bird
        mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
        mBirdGAFMovieClip.setSequence("enter", false);


        //Boss
        mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
        mBossGAFMovieClip.setSequence("idle", true);


        //Music
        if (Singleton<AudioManager>.Instance.IsBackgroundMusicPlaying() == false)
        {
            Singleton<AudioManager>.Instance.PlayBackgroundMusicScreen(43, AppConfigurationScript.DesertChapterMusicOnVolume, true);
        }

        // First visit: sends the screen event, starts the timer that the finish handler reads,
        // places the background at x 0 and plays the Open intro. Clearing firstTimeOnScreen lets
        // enterFrom decide every later entry.
        if (Singleton<GameManager>.Instance.screen45State.firstTimeOnScreen)
        {
            #region Analytics
            Singleton<AnalyticsUtils>.Instance.SendScreenEvent(this.gameObject.name);
            #endregion Analytics

            Singleton<GameManager>.Instance.screenTimeCounter = Time.time;
            Singleton<GameManager>.Instance.screen45State.firstTimeOnScreen = false;
            mBackground.transform.localPosition = new Vector2(0f, mBackground.transform.localPosition.y);
            SetState(SCREEN_STATE.Open);

            SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN45__ENTER);
        }
        else if (Singleton<GameManager>.Instance.screen45State.enterFrom == GameManager.Screen45State.EnterFromEnum.RightWithBirdInflated)
        {
            // Arrival with the inflated bird: the background is placed at the right-side x 5.72
            // without a tween. EnterWithInflatedBird then plays strong2, whose end solves the
            // strength test.
            mBackground.transform.localPosition = new Vector2(5.72f, mBackground.transform.localPosition.y);
            SetState(SCREEN_STATE.EnterWithInflatedBird);
        }
        else if (Singleton<GameManager>.Instance.screen45State.enterFrom == GameManager.Screen45State.EnterFromEnum.Right)
        {
            mBackground.transform.localPosition = new Vector2(0f, mBackground.transform.localPosition.y);
            SetState(SCREEN_STATE.Enter);
        }
        else if (Singleton<GameManager>.Instance.screen45State.enterFrom == GameManager.Screen45State.EnterFromEnum.BrainTest)
        {
            // Return from the brain test. Music is started here without the
            // IsBackgroundMusicPlaying check, and no SetState is made: the end handler of the
            // boss's winRiddle or loseRiddle clip sets the next state.
            Singleton<AudioManager>.Instance.PlayBackgroundMusicScreen(43, AppConfigurationScript.DesertChapterMusicOnVolume, true);

            mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
            mBirdGAFMovieClip.setSequence("idle", false);

            if (Singleton<GameManager>.Instance.screen45State.solvedBossBrainTest)
            {
                #region Analytics
                SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN45__WON_BRAIN_TEST);
                #endregion
            }

            mBackground.transform.localPosition = new Vector2(5.72f, mBackground.transform.localPosition.y);
            if (Singleton<GameManager>.Instance.screen45State.solvedBossBrainTest)
            {
                mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                mBossGAFMovieClip.setSequence("winRiddle", true);

                mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                mHeroGAFMovieClip.setSequence("winRiddle", true);

                Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s45_Cactus_winRiddle);
            }
            else
            {
                mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                mBossGAFMovieClip.setSequence("loseRiddle", true);
                Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s45_Cactus_boss_loseRiddle);

                mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("idle3", true);


            }
        }

        // Starts the endless cloud drift on each entry.
        StartCloudMovement();
    }
    private void StartCloudMovement()
    {
        // Each pass puts the cloud at x 8.5 and tweens it to x -15 over 300 seconds. OnComplete
        // calls this method again, so the drift repeats with no end.
        mCloud.transform.localPosition = new Vector3(8.5f, mCloud.transform.localPosition.y, 1);
        mCloud.transform.DOLocalMoveX(-15f, 300f).OnComplete(StartCloudMovement);
    }


    private void MoveBackground(bool moveLeft, float timeDelay = 0f, TweenCallback backgroundComplete = null)
    {
        // Pans the background with DOMoveX to x 5.72 when moveLeft is true, or to x 0 otherwise.
        // The pan takes 2 seconds with an InOutCubic ease, after the given delay, and the given
        // callback runs at the end.
        mBackground.transform.DOMoveX(moveLeft ? 5.72f : 0f, 2f).SetEase(Ease.InOutCubic).SetDelay(timeDelay).OnComplete(backgroundComplete);
    }

    private void MoveFihishedComplete()
    {
        // Called when the intro's pan back ends. Enter is started only if the state is still Open,
        // so the callback cannot restart Enter after the state has moved on.
        if (mState == SCREEN_STATE.Open)
        {
            SetState(SCREEN_STATE.Enter);
        }
    }

    private bool AllBossRiddlesSolved()
    {
        // True only when all three test flags are set. Each handler that ends a test uses it to
        // choose between Finish and Idle3.
        return (Singleton<GameManager>.Instance.screen45State.solvedBossBrainTest && Singleton<GameManager>.Instance.screen45State.solvedBossFunnyTest && Singleton<GameManager>.Instance.screen45State.solvedBossStrengthTest);
    }

    private void SetState(SCREEN_STATE newState)
    {
        // Changes state only when newState differs, so a repeated tap on the same target during
        // its state does nothing. The switch runs before mState is updated, so HandleCactus,
        // GoRight and HandleBoss, which read mState, see the previous state. The base-class hint
        // checks run after the new state is stored.
        if (mState != newState)
        {
            Debug.Log("Screen state from: " + mState + " to: " + newState);
            SCREEN_STATE mStateTmp = SCREEN_STATE.None;

            switch (newState)
            {
                case SCREEN_STATE.Open:
                    // Open: the boss plays its open clip, and after a 4 second delay the
                    // background pans to x 5.72. The boss's end handler pans it back and moves on
                    // to Enter.
                    ShowONGoingAnimation();
                    mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mBossGAFMovieClip.setSequence("open", true);

                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s45_Cactus_open);
                    MoveBackground(true, 4f);
                    break;
                case SCREEN_STATE.Enter:
                    ShowONGoingAnimation();
                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("enter", true);


                    mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mBirdGAFMovieClip.setSequence("enter", true);

                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s45_Cactus_enter);
                    break;
                case SCREEN_STATE.IdleRight:
                    // IdleRight is the resting state at x 0. It re-enables the controls for this
                    // side from the stored flags and hides the cactus target, which only the
                    // dancing states show. It also resets the dizzy counter, so a dance left
                    // through IdleRight starts again at dance.
                    HideOnGoingAnimation();
                    mUIOutRight.SetActive(true);
                    mUILeftArea.SetActive(true);
                    mUIBird.SetActive(!Singleton<GameManager>.Instance.screen45State.cactus1Sleeping);
                    mUICactus1.SetActive(false);
                    mUICactusBall1.SetActive(Singleton<GameManager>.Instance.screen45State.cactusBall1OnFloor);
                    mUICactusBall2.SetActive(Singleton<GameManager>.Instance.screen45State.cactusBall2OnFloor);
                    // The sleep target is shown only between falling asleep and taking the hand.
                    mUICactusSleep.SetActive(Singleton<GameManager>.Instance.screen45State.cactus1Sleeping && !Singleton<GameManager>.Instance.screen45State.tookCactusFromCactus);
                    mStateCactusDizzyState = 0;
                    break;
                case SCREEN_STATE.GoLeft:
                    ShowONGoingAnimation();
                    // A sober cactus stops the hero: stop1 when the cactus is in idle, stop2 in
                    // any other sequence. A drunk cactus, which includes a sleeping one, lets the
                    // hero through with idle1ToIdle2 and a pan to x 5.72. That clip's end sets
                    // Idle2.
                    if (Singleton<GameManager>.Instance.screen45State.cactusDrunk == false)
                    {
                        string cactusCurrentSequence = mCactus1GAFMovieClip.currentSequence.name;

                        if (cactusCurrentSequence == "idle")
                        {
                            mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                            mHeroGAFMovieClip.setSequence("stop1", true);
                            mCactus1GAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                            mCactus1GAFMovieClip.setSequence("stop1", true);

                            Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s45_Cactus_stop1);
                        }
                        else
                        {
                            mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                            mHeroGAFMovieClip.setSequence("stop2", true);
                            mCactus1GAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                            mCactus1GAFMovieClip.setSequence("stop2", true);

                            Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s45_Cactus_stop2);
                        }
                    }
                    else
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("idle1ToIdle2", true);

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s45_Cactus_hero_idle1ToIdle2);

                        MoveBackground(true);
                    }

                    break;
                case SCREEN_STATE.HandleBird:
                    ShowONGoingAnimation();

                    // Starts the bird's song and the cactus's music intro together, with the drunk
                    // flag choosing drunk_music or music. The bird handler picks the dancing state
                    // when toMusic ends.
                    mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mBirdGAFMovieClip.setSequence("toMusic", true);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s45_Cactus_bird_toMusic);

                    mCactus1GAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mCactus1GAFMovieClip.setSequence(Singleton<GameManager>.Instance.screen45State.cactusDrunk ? "drunk_music" : "music", true);

                    break;
                case SCREEN_STATE.HandleCactus:
                    ShowONGoingAnimation();
                    // Acts only when the previous state was one of the dancing states; from any
                    // other state no clip is started. With a drunk cactus the dizzy counter picks
                    // the step: 0 dance, 1 toDizzy2, 2 toDizzy3. A sober cactus gets putAlcohol if
                    // S47_Bottle is held, otherwise takeBottle.
                    if (mState == SCREEN_STATE.DancingCactusRegular || mState == SCREEN_STATE.DancingCactusDrunk)
                    {
                        if (Singleton<GameManager>.Instance.screen45State.cactusDrunk)
                        {
                            if (mStateCactusDizzyState == 0)
                            {
                                mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                                mHeroGAFMovieClip.setSequence("dance", true);

                                mCactus1GAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                                mCactus1GAFMovieClip.setSequence("dance", true);

                                Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s45_Cactus_dance);
                            }
                            else if (mStateCactusDizzyState == 1)
                            {
                                mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                                mHeroGAFMovieClip.setSequence("toDizzy2", true);

                                mCactus1GAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                                mCactus1GAFMovieClip.setSequence("toDizzy2", true);

                                Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s45_Cactus_toDizzy2);
                            }
                            else if (mStateCactusDizzyState == 2)
                            {
                                mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                                mHeroGAFMovieClip.setSequence("toDizzy3", true);

                                mCactus1GAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                                mCactus1GAFMovieClip.setSequence("toDizzy3", true);

                                Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s45_Cactus_toDizzy3);
                            }
                        }
                        else if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_Bottle))
                        {
                            mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                            mHeroGAFMovieClip.setSequence("putAlcohol", true);

                            mCactus1GAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                            mCactus1GAFMovieClip.setSequence("putAlcohol", true);

                            #region Analytics
                            SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN45__PUT_ALCHOHOL);
                            #endregion

                            Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s45_Cactus_putAlcohol);
                        }
                        else
                        {
                            mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                            mHeroGAFMovieClip.setSequence("takeBottle", true);
                            mCactus1GAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                            mCactus1GAFMovieClip.setSequence("takeBottle", true);

                            Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s45_Cactus_hero_takeBottle);
                        }
                    }
                    break;
                case SCREEN_STATE.DancingCactusRegular:
                    HideOnGoingAnimation();
                    // Both dancing states show the cactus target, which is the only tap that leads
                    // to HandleCactus. Only the regular one also re-enables the left area.
                    mUICactus1.SetActive(true);
                    mUILeftArea.SetActive(true);

                    #region Analytics
                    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN45__CACTUS_DANCING_REGULAR);
                    #endregion
                    break;
                case SCREEN_STATE.DancingCactusDrunk:
                    HideOnGoingAnimation();
                    mUICactus1.SetActive(true);

                    #region Analytics
                    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN45__CACTUS_DANCING_DRUNK);
                    #endregion
                    break;
                case SCREEN_STATE.TakeCactusFromCactus:
                    ShowONGoingAnimation();
                    // takeSabres plays on hero and cactus together. Its end on the hero stores the
                    // hand and switches the cactus to sleep2.
                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("takeSabres", true);

                    mCactus1GAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mCactus1GAFMovieClip.setSequence("takeSabres", true);

                    #region Analytics
                    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN45__TAKE_HAND);
                    #endregion

                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s45_Cactus_takeSabres);
                    break;
                case SCREEN_STATE.TakeCactusBall1:
                    ShowONGoingAnimation();
                    // The prop is hidden as soon as the pick-up starts. The floor flag and the
                    // item change only when takeBall1 ends.
                    mCactusBall1.SetActive(false);
                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("takeBall1", true);

                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s45_Cactus_hero_takeBall1);
                    break;
                case SCREEN_STATE.TakeCactusBall2:
                    ShowONGoingAnimation();
                    mCactusBall2.SetActive(false);
                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("takeBall2", true);

                    #region Analytics
                    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN45__TAKE_BALL2);
                    #endregion

                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s45_Cactus_hero_takeBall2);
                    break;
                case SCREEN_STATE.Idle2:
                    HideOnGoingAnimation();
                    // Resting state on the right side. While cactus 2 stands, only it and the
                    // right area are offered; after it falls, the boss target replaces it.
                    mUIBoss.SetActive(Singleton<GameManager>.Instance.screen45State.cactus2HasFallen);
                    mUIRightArea.SetActive(true);
                    mUICactus2.SetActive(!Singleton<GameManager>.Instance.screen45State.cactus2HasFallen);
                    break;
                case SCREEN_STATE.Idle3:
                    HideOnGoingAnimation();
                    // Resting state after any boss test attempt or after the boss's clouds are
                    // dismissed by a lost riddle. Boss and right area are offered again.
                    mUIBoss.SetActive(true);
                    mUIRightArea.SetActive(true);
                    break;
                case SCREEN_STATE.HandleCactus2:
                    ShowONGoingAnimation();
                    // Any one of the four ball items is enough to throw. Without one, the hero
                    // only plays look.
                    if (HaveAtLeastOneBall())
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("throwBall", true);

                        mCactus2GAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mCactus2GAFMovieClip.setSequence("throwBall", true);

                        mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mBossGAFMovieClip.setSequence("throwBall", true);

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s45_Cactus_throwBall);
                    }
                    else
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("look", true);

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s45_Cactus_hero_look);
                    }
                    break;
                case SCREEN_STATE.GoRight:
                    ShowONGoingAnimation();
                    // The return clip depends on where the hero came from: idle2ToIdle1 from
                    // Idle2, idle3ToIdle1 from any other state. The background pans back to x 0
                    // while it plays.
                    if (mState == SCREEN_STATE.Idle2)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("idle2ToIdle1", true);

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s45_Cactus_hero_idle2ToIdle1);
                    }
                    else
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("idle3ToIdle1", true);

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s45_Cactus_hero_idle3ToIdle1);
                    }

                    MoveBackground(false);
                    break;
                case SCREEN_STATE.HandleBoss:
                    ShowONGoingAnimation();
                    // From Idle2 the hero talks first: talkBoss1 without S45_Hand, which leads
                    // back to Idle2, or talkBoss2 with it, whose end shows the test clouds. From
                    // any other state, such as Idle3, the clouds are shown at once.
                    if (mState == SCREEN_STATE.Idle2)
                    {
                        if (!Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S45_Hand))
                        {
                            mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                            mHeroGAFMovieClip.setSequence("talkBoss1", true);

                            mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                            mBossGAFMovieClip.setSequence("talkBoss1", true);

                            Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s45_Cactus_talkBoss1);
                        }
                        else
                        {
                            mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                            mHeroGAFMovieClip.setSequence("talkBoss2", true);

                            mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                            mBossGAFMovieClip.setSequence("talkBoss2", true);

                            Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s45_Cactus_talkBoss2);
                        }
                    }
                    else
                    {
                        ShowBossRiddleClouds();
                    }
                    break;
                case SCREEN_STATE.BossTest:
                    HideOnGoingAnimation();
                    // Hides the boss target and shows one button for each unsolved test, matching
                    // the clouds the boss is looping.
                    mUIBoss.SetActive(false);
                    mUIBossTestBrain.SetActive(!Singleton<GameManager>.Instance.screen45State.solvedBossBrainTest);
                    mUIBossTestStrength.SetActive(!Singleton<GameManager>.Instance.screen45State.solvedBossStrengthTest);
                    mUIBossTestFunny.SetActive(!Singleton<GameManager>.Instance.screen45State.solvedBossFunnyTest);
                    mUIRightArea.SetActive(true);
                    break;
                case SCREEN_STATE.BossBrainTest:
                    ShowONGoingAnimation();
                    mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    // to_riddle ends in the boss handler, which leaves the screen for the brain
                    // test.
                    mBossGAFMovieClip.setSequence("to_riddle", true);

                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s45_Cactus_Cactus_boss_river_riddle);
                    break;
                case SCREEN_STATE.BossStrengthTest:
                    ShowONGoingAnimation();
                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("strong1", true);

                    mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mBossGAFMovieClip.setSequence("strong1", true);

                    // Only this flag is stored. The test itself is solved through strong2.
                    Singleton<GameManager>.Instance.screen45State.talkedWithBosAboutStrongRiddle = true;

                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s45_Cactus_strong1);
                    break;
                case SCREEN_STATE.BossFunnyTest:
                    ShowONGoingAnimation();

                    // Have3Balls means exactly three of the four ball kinds, so holding all four
                    // does not count. Example: S44_Ball, S45_Ball1 and S47_Ball with banana and
                    // bicycle give funny_all; adding S45_Ball2 makes the count 4, and
                    // funny_bikeBanana plays instead. Three balls with the banana but no bicycle
                    // match no branch and fall to plain funny.
                    if (Have3Balls() && Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_Banana) && Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S46_Bycicle))
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("funny_all", true);

                        mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mBossGAFMovieClip.setSequence("funny_all", true);

                        #region Analytics
                        SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN45__WON_FUNNY_TEST);
                        #endregion

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s45_Cactus_funny_all);
                    }
                    else if (Have3Balls() && !Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_Banana) && !Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S46_Bycicle))
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("funny_balls", true);

                        mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mBossGAFMovieClip.setSequence("funny_balls", true);

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s45_Cactus_funny_balls);
                    }
                    else if (!Have3Balls() && Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_Banana) && !Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S46_Bycicle))
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("funny_banana", true);

                        mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mBossGAFMovieClip.setSequence("funny_banana", true);

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s45_Cactus_funny_banana);
                    }
                    else if (!Have3Balls() && !Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_Banana) && Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S46_Bycicle))
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("funny_bike", true);

                        mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mBossGAFMovieClip.setSequence("funny_bike", true);

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s45_Cactus_funny_bike);
                    }
                    else if (Have3Balls() && !Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_Banana) && Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S46_Bycicle))
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("funny_bikeBalls", true);

                        mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mBossGAFMovieClip.setSequence("funny_bikeBalls", true);

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s45_Cactus_funny_bikeBalls);
                    }
                    else if (!Have3Balls() && Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_Banana) && Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S46_Bycicle))
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("funny_bikeBanana", true);

                        mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mBossGAFMovieClip.setSequence("funny_bikeBanana", true);

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s45_Cactus_funny_bikeBanana);
                    }
                    else
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("funny", true);

                        mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mBossGAFMovieClip.setSequence("funny", true);

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s45_Cactus_funny);
                    }

                    break;
                case SCREEN_STATE.GoOutRight:
                    ShowONGoingAnimation();
                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    // idle1ToOut ends in the hero handler, which hands the player over to another
                    // screen.
                    mHeroGAFMovieClip.setSequence("idle1ToOut", true);

                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s45_Cactus_hero_idle1ToOut);
                    break;
                case SCREEN_STATE.Finish:
                    ShowONGoingAnimation();
                    // Reached only after AllBossRiddlesSolved is true. The hero's finish clip end
                    // reports the screen time, clears the inventory and leaves the screen.
                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("finish", true);

                    mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mBossGAFMovieClip.setSequence("finish", true);

                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s45_Cactus_finish);

                    Singleton<SocialServicesHelper>.Instance.MarkAchievment("YOUR_ACHIEVEMENT_ID", 100);
                    break;
                case SCREEN_STATE.EnterWithInflatedBird:
                    ShowONGoingAnimation();
                    // Entry state for an arrival with the inflated bird. The hero's strong2 end
                    // solves the strength test and picks Finish or Idle3.
                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("strong2", true);

                    mBossGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mBossGAFMovieClip.setSequence("strong2", true);

                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s45_Cactus_strong2);
                    break;
                default:
                    break;
            }
            mState = newState;

            CheckPicHintActivation();
            CheckBHintActivation();

            if (mStateTmp != SCREEN_STATE.None)
                SetState(mStateTmp);
        }
    }

    //Scene logic

    private void RemoveOneBallFromItems()
    {
        // Removes exactly one ball, the first held in the order S45_Ball1, S45_Ball2, S44_Ball,
        // S47_Ball. With none held, nothing is removed. The throw that calls this is only started
        // after HaveAtLeastOneBall returned true.
        if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S45_Ball1))
        {
            Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S45_Ball1);
        }
        else if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S45_Ball2))
        {
            Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S45_Ball2);
        }
        else if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S44_Ball))
        {
            Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S44_Ball);
        }
        else if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_Ball))
        {
            Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S47_Ball);
        }
    }

    private bool HaveAtLeastOneBall()
    {
        bool haveAtLeastOneBall = false;
        // True if any one of the four ball kinds is held.
        haveAtLeastOneBall = Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S45_Ball1) ||
            Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S45_Ball2) || Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S44_Ball) ||
            Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_Ball);

        return haveAtLeastOneBall;
    }

    private bool Have3Balls()
    {

        bool Have3Balls = false;
        int countItems = 0;

        // Each held ball kind adds 1, giving a count from 0 to 4. Only a count of exactly 3 makes
        // the result true.
        countItems += Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S44_Ball) ? 1 : 0;
        countItems += Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S45_Ball1) ? 1 : 0;
        countItems += Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S45_Ball2) ? 1 : 0;
        countItems += Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_Ball) ? 1 : 0;

        Have3Balls = countItems == 3;

        return Have3Balls;
    }

    public override void OnUIPress(GameObject UIObject)
    {
        // Maps each tap target to the state it requests, and any other object is ignored. Taps
        // pass through SetState, so a tap whose state is already current does nothing.
        if (UIObject.Equals(mUILeftArea))
        {
            SetState(SCREEN_STATE.GoLeft);
        }
        else if (UIObject.Equals(mUIBird))
        {
            SetState(SCREEN_STATE.HandleBird);
        }
        else if (UIObject.Equals(mUICactus1))
        {
            SetState(SCREEN_STATE.HandleCactus);
        }
        else if (UIObject.Equals(mUICactusSleep))
        {
            SetState(SCREEN_STATE.TakeCactusFromCactus);
        }
        else if (UIObject.Equals(mUICactusBall1))
        {
            SetState(SCREEN_STATE.TakeCactusBall1);
        }
        else if (UIObject.Equals(mUICactus2))
        {
            SetState(SCREEN_STATE.HandleCactus2);
        }
        else if (UIObject.Equals(mUIRightArea))
        {
            SetState(SCREEN_STATE.GoRight);
        }
        else if (UIObject.Equals(mUIBoss))
        {
            SetState(SCREEN_STATE.HandleBoss);
        }
        else if (UIObject.Equals(mUIBossTestBrain))
        {
            SetState(SCREEN_STATE.BossBrainTest);
        }
        else if (UIObject.Equals(mUIBossTestStrength))
        {
            SetState(SCREEN_STATE.BossStrengthTest);
        }
        else if (UIObject.Equals(mUIBossTestFunny))
        {
            SetState(SCREEN_STATE.BossFunnyTest);
        }
        else if (UIObject.Equals(mUICactusBall2))
        {
            SetState(SCREEN_STATE.TakeCactusBall2);
        }
        else if (UIObject.Equals(mUIOutRight))
        {
            SetState(SCREEN_STATE.GoOutRight);
        }
    }

    public override int GetPicHintIndex(bool activated)
    {
        // Returns the hint for the first unfinished step of the cactus chain: the bottle first,
        // then the drunk dance, then taking the hand. Once the hand is held the result stays 0.
        int toReturn = 0;
        if (Singleton<GameManager>.Instance.screen45State.cactusDrunk == false)
        {
            toReturn = HintsManager.SCREEN_45_PUT_ALCHOHOL;
        }
        else if (Singleton<GameManager>.Instance.screen45State.cactus1Sleeping == false)
        {
            toReturn = HintsManager.SCREEN_45_DRUNK_DANCING;
        }
        else if (!Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S45_Hand))
        {
            toReturn = HintsManager.SCREEN_45_TAKE_HAND;
        }

        return toReturn;
    }

    enum SCREEN_STATE
    {
        /// <summary>
        /// Only the starting value of mState. No case in SetState handles it.
        /// </summary>
        None,
        Open,
        Enter,
        //Left
        IdleRight,
        GoLeft,
        HandleBird,
        HandleCactus,
        DancingCactusRegular,
        DancingCactusDrunk,
        TakeCactusFromCactus,
        TakeCactusBall1,
        //Right
        Idle2,
        HandleCactus2,
        GoRight,
        HandleBoss,
        Idle3,
        BossTest,
        BossBrainTest,
        BossStrengthTest,
        BossFunnyTest,
        TakeCactusBall2,
        GoOutRight,
        Finish,
        EnterWithInflatedBird
    };
}
