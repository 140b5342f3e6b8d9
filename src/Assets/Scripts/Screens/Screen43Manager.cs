/*
 * Runs one interactive scene in which a hero, a bird-man, an elephant, a horse, a lizard and a
 * light are animated through GAF baked movie clips, and the player acts through clickable UI
 * hotspots. Presses arrive in OnUIPress, which either calls SetState or starts a clip directly.
 * When an action needs a character to walk or stand up first, SetState or OnUIPress raises a
 * pending flag and starts that transition clip. The on_stop_play handlers registered in Start read
 * the name of the clip that just ended, consume the matching pending flag to resume the action,
 * chain follow-up clips, and return to Idle. Idle recomputes which hotspots are active from the
 * hero and bird positions, the bird-sitting flag and GameManager.Instance.screen43State. That
 * shared state, together with ItemsManager, keeps the key, battery, horse and pool-door progress
 * when the screen is left and re-entered.
 */
using DG.Tweening;
using GAF.Core;
using GAFInternal.Core;
using UnityEngine;

public class Screen43Manager : ScreenBaseScript
{
    /// <summary>
    /// Enter and EnterFromNumberGame are the two entry paths, and Idle is where the hotspots are
    /// rebuilt. CharactersAreMoving covers a walk or stand-up clip. The actor-plus-target states
    /// run one interaction each, and WaitingForPayment holds while the purchase canvas is open.
    /// </summary>
    private enum SCREEN_STATE
    {
        None,
        Enter,
        Idle,
        CharactersAreMoving,
        HeroElephant,
        BirdElephant,
        HeroHorse,
        BirdHorse,
        HeroLizard,
        BirdLizard,
        TakeKey,
        HandlePool,
        PickLizardTail,
        EnterFromNumberGame,
        PickBattery,
        WaitingForPayment
    }

    /// <summary>
    /// The digit in the sequence names follows these values: the "1" clips leave the hero at Right,
    /// "2" at Center and "3" at Left. For example, when hero_idle2_to_idle1 stops, the handler
    /// records Right. The bird only ever takes Right or Left.
    /// </summary>
    private enum CHARACTER_POSITION_ENUM
    {
        Right,
        Center,
        Left
    }

    /// <summary>
    /// SetState compares against this value and skips the whole transition when asked for the
    /// current state. The clip handlers and OnUIPress also branch on it, for example BirdLizard,
    /// HeroHorse and PickLizardTail.
    /// </summary>
    private SCREEN_STATE mState;
    private GameObject mCloud;
    private GameObject mPoolDoor;
    private GameObject mKey;
    private GameObject mBattery;
    private GAFBakedMovieClip mHeroGAFMovieClip;
    private GAFBakedMovieClip mBirdGAFMovieClip;
    private GAFBakedMovieClip mElephantGAFMovieClip;
    private GAFBakedMovieClip mHorseGAFMovieClip;
    private GAFBakedMovieClip mLizardGAFMovieClip;
    private GAFBakedMovieClip mLightGAFMovieClip;

    /// <summary>
    /// These are click targets. SetState(Idle) switches them on or off, and OnUIPress identifies
    /// the one pressed by comparing it with Equals against each field in turn.
    /// </summary>
    private GameObject mUIHeroIdleRight;
    private GameObject mUIHeroIdleCenter;
    private GameObject mUIHeroIdleLeft;
    private GameObject mUIBirdIdleRight;
    private GameObject mUIBirdIdleLeft;
    private GameObject mUIElephent;
    private GameObject mUIElephantRodeo;
    private GameObject mUIHorse;
    private GameObject mUILizard;
    private GameObject mUIHorseDance;
    private GameObject mUIKey;
    private GameObject mUIPool;
    private GameObject mUIBattery;

    /// <summary>
    /// These pick which transition clip to play: a walk is chosen from the current position, and
    /// each arrival handler overwrites the position once the walk clip stops.
    /// </summary>
    private CHARACTER_POSITION_ENUM mStateHeroScreenPosition;
    private CHARACTER_POSITION_ENUM mStateBirdScreenPosition;

    /// <summary>
    /// Decides which character the player controls. While it is true the bird is seated and the
    /// hero acts; while it is false the hero sits and the bird acts. The elephant, horse, lizard,
    /// key and battery presses branch on it.
    /// </summary>
    private bool mStateIsBirdSitting;
    /// <summary>
    /// These two are kept on the instance only and are reset in Start, unlike the progress stored
    /// in screen43State. Together they control the key hotspot and hide the lizard hotspot after
    /// the key falls.
    /// </summary>
    private bool mStateKeyIsOnFloor;
    private bool mStateLizardThrewKey;
    /// <summary>
    /// Each flag is set when an action first needs a walk or stand-up clip. The stop handler for
    /// that clip clears it and enters the waiting state. A flag stays raised until a matching
    /// handler consumes it.
    /// </summary>
    private bool mStatePendingHeroElephant;
    private bool mStatePendingBirdElephant;
    private bool mStatePendingHeroHorse;
    private bool mStatePendingHeroLizard;
    private bool mStatePendingBirdLizard;
    private bool mStatePendingTakeKey;
    private bool mStatePendingPickLizardTail;
    private bool mStatePendingHandlePool;
    private bool mStatePendingPickBattery;
    /// <summary>
    /// Counts how many more times the horse's rodeo_loop clip may stop before the rodeo ends. It is
    /// set to 5 when the rodeo starts, 20 when the elephant is hit, and 1 after the guitar clip, so
    /// the next stop ends the rodeo.
    /// </summary>
    private int mStateRodeoLoopCouter;
    /// <summary>
    /// mStatePendingBirdRodeo makes the bird's stand-up or walk-right handlers start the guitar
    /// clip instead of going Idle. mStatePendingHorseAction makes the hero's stand-up handlers
    /// enter HeroHorse.
    /// </summary>
    private bool mStatePendingBirdRodeo;
    private bool mStatePendingHorseAction;

    void Start()
    {
        // The index is assigned before InitBaseScript runs.
        mScreenIndex = 44;
        InitBaseScript();

        // GameObject.Find returns only active objects, so these scene objects must be active when
        // Start runs; deactivating them first would leave the fields null.
        mCloud = GameObject.Find("Cloud43");
        mPoolDoor = GameObject.Find("PollDoorOpen");
        mKey = GameObject.Find("key");
        mBattery = GameObject.Find("battrey");
        // Both start hidden. OnStartScreen later shows the pool door from saved state, and the key
        // only appears when the lizard's tail clip ends.
        mPoolDoor.SetActive(false);
        mKey.SetActive(false);

        mUIHeroIdleRight = GameObject.Find("UI_43HeroIdleRight");
        mUIHeroIdleCenter = GameObject.Find("UI_43HeroIdleCenter");
        mUIHeroIdleLeft = GameObject.Find("UI_43HeroIdleLeft");
        mUIBirdIdleRight = GameObject.Find("UI_43BirdIdleRight");
        mUIBirdIdleLeft = GameObject.Find("UI_43BirdIdleLeft");
        mUIElephent = GameObject.Find("UI_43Elephent");
        mUIElephantRodeo = GameObject.Find("UI_43ElephentRodeo");
        mUIHorse = GameObject.Find("UI_43Horse");
        mUILizard = GameObject.Find("UI_43Lizard");
        mUIHorseDance = GameObject.Find("UI_43HorseDance");
        mUIKey = GameObject.Find("UI_43Key");
        mUIPool = GameObject.Find("UI_43Pool");
        mUIBattery = GameObject.Find("UI_43Battery");
        // The clip components are fetched once here, and every handler and state below drives
        // these six references.
        mHeroGAFMovieClip = GameObject.Find("hero43b_baked").GetComponent<GAFBakedMovieClip>();
        mBirdGAFMovieClip = GameObject.Find("birdMan43d_baked").GetComponent<GAFBakedMovieClip>();
        mElephantGAFMovieClip = GameObject.Find("elephant43b_baked").GetComponent<GAFBakedMovieClip>();
        mLizardGAFMovieClip = GameObject.Find("lizard43a_baked").GetComponent<GAFBakedMovieClip>();
        mHorseGAFMovieClip = GameObject.Find("horse43a_baked").GetComponent<GAFBakedMovieClip>();
        mLightGAFMovieClip = GameObject.Find("light43_baked").GetComponent<GAFBakedMovieClip>();

        // Each branch is keyed on the name of the hero clip that just stopped. Clips started with
        // wrap mode None end here and get chained onward; looping clips are set with Loop and are
        // not expected to reach a branch.
        mHeroGAFMovieClip.on_stop_play += movieClip =>
        {
            string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            // After the entry clip the hero loops at Right and the bird plays its one-shot sit
            // clip. The bird-sitting flag is set before SetState(Idle), so Idle shows the hero's
            // walk targets rather than the bird's.
            if (sequenceName == "enter")
            {
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("hero_idle1");
                mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                mBirdGAFMovieClip.setSequence("BM_idle_1_sit");
                mStateHeroScreenPosition = CHARACTER_POSITION_ENUM.Right;
                mStateHeroScreenPosition = CHARACTER_POSITION_ENUM.Right;
                mStateIsBirdSitting = true;

                SetState(SCREEN_STATE.Idle);
            }
            else if (sequenceName == "idle_1_sit")
            {
                // The sit clips play once, and their end swaps in the matching looping seated
                // pose; the same pattern repeats in the next two branches.
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("idle1_sit_idle");
            }
            else if (sequenceName == "hero_idle2_sit")
            {
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("hero_idle2_sit_idle");
            }
            else if (sequenceName == "hero_idle3_sit")
            {
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("hero_idle3_sit_idle");
            }
            else if (sequenceName == "hero_idle2_to_idle1" || sequenceName == "hero_idle3_to_idle1")
            {
                // The hero has arrived at Right, so the walk sound stops. A pending battery pick
                // wins over a pending elephant action; with neither pending, the hero loops idle1
                // and the screen returns to Idle.
                AudioManager.Instance.StopGeneralSound();
                mStateHeroScreenPosition = CHARACTER_POSITION_ENUM.Right;

                if (mStatePendingPickBattery)
                {
                    mStatePendingPickBattery = false;
                    SetState(SCREEN_STATE.PickBattery);
                }
                else if (mStatePendingHeroElephant)
                {
                    mStatePendingHeroElephant = false;
                    SetState(SCREEN_STATE.HeroElephant);
                }
                else
                {
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                    mHeroGAFMovieClip.setSequence("hero_idle1");

                    SetState(SCREEN_STATE.Idle);
                }
            }
            else if (sequenceName == "idle_1_up")
            {
                // The hero has stood up at Right after a control swap. The pending actions are
                // tried in this order: horse, battery, key.
                if (mStatePendingHorseAction)
                {
                    mStatePendingHorseAction = false;
                    SetState(SCREEN_STATE.HeroHorse);
                }
                else if (mStatePendingPickBattery)
                {
                    mStatePendingPickBattery = false;
                    SetState(SCREEN_STATE.PickBattery);
                }
                else if (mStatePendingTakeKey)
                {
                    mStatePendingTakeKey = false;
                    SetState(SCREEN_STATE.TakeKey);
                }
                else
                {
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                    mHeroGAFMovieClip.setSequence("hero_idle1");

                    // While the bird and lizard duet is running, the state stays BirdLizard
                    // instead of going Idle. The hero hotspot is swapped for the lizard one so
                    // that the next lizard press becomes PickLizardTail.
                    if (mState == SCREEN_STATE.BirdLizard)
                    {
                        mUIHeroIdleRight.SetActive(false);
                        mUILizard.SetActive(true);
                    }
                    else
                    {
                        SetState(SCREEN_STATE.Idle);
                    }
                }
            }
            else if (sequenceName == "hero_idle2_up")
            {
                if (mStatePendingHorseAction)
                {
                    mStatePendingHorseAction = false;
                    SetState(SCREEN_STATE.HeroHorse);
                }
                else if (mStatePendingPickBattery)
                {
                    mStatePendingPickBattery = false;
                    SetState(SCREEN_STATE.PickBattery);
                }
                else if (mStatePendingTakeKey)
                {
                    mStatePendingTakeKey = false;
                    SetState(SCREEN_STATE.TakeKey);
                }
                else
                {
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                    mHeroGAFMovieClip.setSequence("hero_idle2");

                    if (mState == SCREEN_STATE.BirdLizard)
                    {
                        mUIHeroIdleCenter.SetActive(false);
                        mUILizard.SetActive(true);
                    }
                    else
                    {
                        SetState(SCREEN_STATE.Idle);
                    }
                }
            }
            else if (sequenceName == "hero_idle3_to_idle2" || sequenceName == "hero_idle1_to_idle2")
            {
                AudioManager.Instance.StopGeneralSound();
                mStateHeroScreenPosition = CHARACTER_POSITION_ENUM.Center;

                // On arrival at Center for a tail pull, keyIsOut is saved and the tail clips start
                // directly without SetState. mState therefore stays PickLizardTail, which the
                // bird's lizard handlers test.
                if (mStatePendingPickLizardTail)
                {
                    mStatePendingPickLizardTail = false;

                    GameManager.Instance.screen43State.keyIsOut = true;

                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                    mHeroGAFMovieClip.setSequence("hero_tail2_idle2");

                    mLizardGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                    mLizardGAFMovieClip.setSequence("hero_tail2_idle2");

                    AudioManager.Instance.PlaySound(AudioManager.Sound_s43_traffic_p1_hero_tail2);
                }
                else if (mStatePendingHeroLizard)
                {
                    mStatePendingHeroLizard = false;
                    SetState(SCREEN_STATE.HeroLizard);
                }
                else if (mStatePendingHeroHorse)
                {
                    mStatePendingHeroHorse = false;
                    SetState(SCREEN_STATE.HeroHorse);
                }
                else
                {
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                    mHeroGAFMovieClip.setSequence("hero_idle2");

                    SetState(SCREEN_STATE.Idle);
                }
            }
            else if (sequenceName == "hero_idle3_up")
            {
                if (mStatePendingHorseAction)
                {
                    mStatePendingHorseAction = false;
                    SetState(SCREEN_STATE.HeroHorse);
                }
                else if (mStatePendingPickBattery)
                {
                    mStatePendingPickBattery = false;
                    SetState(SCREEN_STATE.PickBattery);
                }
                else if (mStatePendingTakeKey)
                {
                    mStatePendingTakeKey = false;
                    SetState(SCREEN_STATE.TakeKey);
                }
                else
                {
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                    mHeroGAFMovieClip.setSequence("hero_idle3");

                    if (mState == SCREEN_STATE.BirdLizard)
                    {
                        mUIHeroIdleLeft.SetActive(false);
                        mUILizard.SetActive(true);
                    }
                    else
                    {
                        SetState(SCREEN_STATE.Idle);
                    }
                }
            }
            else if (sequenceName == "hero_idle2_to_idle3" || sequenceName == "hero_idle1_to_idle3")
            {
                AudioManager.Instance.StopGeneralSound();
                mStateHeroScreenPosition = CHARACTER_POSITION_ENUM.Left;

                // On arrival at Left, a pending pool action takes precedence over a pending key
                // pickup.
                if (mStatePendingHandlePool)
                {
                    mStatePendingHandlePool = false;
                    SetState(SCREEN_STATE.HandlePool);
                }
                else if (mStatePendingTakeKey)
                {
                    mStatePendingTakeKey = false;
                    SetState(SCREEN_STATE.TakeKey);
                }
                else
                {
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                    mHeroGAFMovieClip.setSequence("hero_idle3");

                    SetState(SCREEN_STATE.Idle);
                }
            }
            else if (sequenceName == "hero_elephant")
            {
                // The hero-and-elephant interaction leaves the hero idle at Right and the elephant
                // back in its idle loop.
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("hero_idle1");

                mElephantGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mElephantGAFMovieClip.setSequence("elephant_idle");

                SetState(SCREEN_STATE.Idle);
            }
            else if (sequenceName == "hero_horse")
            {
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("hero_idle2");

                mHorseGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mHorseGAFMovieClip.setSequence("horse_idle1");

                SetState(SCREEN_STATE.Idle);
            }
            else if (sequenceName == "hero_tail_no_idle2" || sequenceName == "hero_tail_no_idle3")
            {
                // Both refusal variants record the hero at Center and restart the Center idle,
                // whichever side the refusal began from.
                mStateHeroScreenPosition = CHARACTER_POSITION_ENUM.Center;

                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("hero_idle2");

                mLizardGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mLizardGAFMovieClip.setSequence("idle");

                SetState(SCREEN_STATE.Idle);
            }
            else if (sequenceName == "rodeo")
            {
                // The rodeo keeps running without SetState. Five horse loop stops are allowed, a
                // looping sound runs through the secondary sound channel, and the elephant-rodeo
                // hotspot is shown so the player can interrupt it.
                mStateRodeoLoopCouter = 5;

                mHorseGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mHorseGAFMovieClip.setSequence("rodeo_loop");


                AudioManager.Instance.PlaySound2(AudioManager.Sound_s43_traffic_p1_rodeo_loop, true, 0, 1);

                HideOnGoingAnimation();

                mUIElephantRodeo.SetActive(true);
            }
            else if (sequenceName == "hero_tail2_idle2" || sequenceName == "hero_tail2_idle3")
            {
                // The lizard drops the key. The first flag enables the key hotspot and the second
                // hides the lizard hotspot in Idle. The hero sits at Center, giving control back
                // to the bird, and the lizard loop sound is stopped.
                mKey.SetActive(true);
                mStateKeyIsOnFloor = true;
                mStateLizardThrewKey = true;

                mStateHeroScreenPosition = CHARACTER_POSITION_ENUM.Center;

                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                mHeroGAFMovieClip.setSequence("hero_idle2_sit");

                mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                mBirdGAFMovieClip.setSequence("birdMan_lizard_end");

                AudioManager.Instance.StopSound2();
                AudioManager.Instance.BackgroundMusicVolumeChange(AppConfigurationScript.DesertChapterMusicOnVolume, 2);
                AudioManager.Instance.PlaySound(AudioManager.Sound_s43_traffic_p1_birdMan_lizard_end);
                SetState(SCREEN_STATE.Idle);
            }
            else if (sequenceName == "hero_pickKey")
            {
                // The key moves into the inventory, and clearing the floor flag hides its hotspot
                // on the next Idle.
                ItemsManager.Instance.AddItem(ItemsManager.GAME_ITEMS.S43_Key);
                mStateKeyIsOnFloor = false;

                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("hero_idle3");

                mLizardGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mLizardGAFMovieClip.setSequence("idle");

                SetState(SCREEN_STATE.Idle);
            }
            else if (sequenceName == "door_no")
            {
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("hero_idle3");

                SetState(SCREEN_STATE.Idle);
            }
            else if (sequenceName == "mini_game")
            {
                // The door is already open, so the screen finishes straight into the mini game
                // without consuming anything.
                SendScreenFinishedEvent(false, 42, false);
            }
            else if (sequenceName == "door_key")
            {
                // The key is spent and poolDoorOpen is saved before finishing, so later visits
                // reach the mini_game branch in HandlePool.
                ItemsManager.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S43_Key);
                GameManager.Instance.screen43State.poolDoorOpen = true;
                SendScreenFinishedEvent(false, 42, false);
            }
            else if (sequenceName == "pick_battery")
            {
                ItemsManager.Instance.AddItem(ItemsManager.GAME_ITEMS.S43_Battery);
                GameManager.Instance.screen43State.batteryOnFloor = false;

                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("hero_idle1");
                SetState(SCREEN_STATE.Idle);
            }
            else if (sequenceName == "mini_game_close")
            {
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("hero_idle3");

                mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mBirdGAFMovieClip.setSequence("Bm_idle_1_sit_idle");

                SetState(SCREEN_STATE.Idle);
            }
            else if (sequenceName == "mini_game_finish")
            {
                // This is the time since OnStartScreen stored screenTimeCounter, truncated to
                // whole seconds; for example, 163.7 - 100.0 = 63.7 gives 63. The next screen's
                // entry side is set before the finish event is sent.
                float time = Time.time - GameManager.Instance.screenTimeCounter;
                AnalyticsUtils.Instance.SendScreenTiming(gameObject.name, (long)time);
                GameManager.Instance.screen44State.enterFrom = GameManager.Screen44State.EnterFromEnum.RightTraffic1;
                SendScreenFinishedEvent(true, 45, true);
            }
            else if (sequenceName == "rodeo_end")
            {
                // After the rodeo the horse stays closed and the hero is left at Center.
                mHorseGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mHorseGAFMovieClip.setSequence("horse_close_idle");

                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                mHeroGAFMovieClip.setSequence("hero_idle2");

                SetState(SCREEN_STATE.Idle);
            }
        };

        // Handles the ends of bird clips the same way, by sequence name. The bird's clips also
        // drive the elephant, horse and lizard duets.
        mBirdGAFMovieClip.on_stop_play += movieClip =>
        {
            string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            if (sequenceName == "BM_idle_1_sit")
            {
                mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mBirdGAFMovieClip.setSequence("BM_idle_1_sit_idle");
            }
            else if (sequenceName == "BM_Idle3_sit")
            {
                mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mBirdGAFMovieClip.setSequence("BM_Idle3_sit_idle");
            }
            else if (sequenceName == "BM_idle_1_Up")
            {
                // If the elephant was hit during a rodeo, the bird standing up at Right starts the
                // guitar duet with the elephant and takes the rodeo hotspot away.
                if (mStatePendingBirdRodeo)
                {
                    mStatePendingBirdRodeo = false;
                    mUIElephantRodeo.SetActive(false);

                    mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                    mBirdGAFMovieClip.setSequence("rodeo_guitar_play");

                    mElephantGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                    mElephantGAFMovieClip.setSequence("rodeo_guitar_play");

                    AudioManager.Instance.BackgroundMusicVolumeChange(AppConfigurationScript.DesertChapterMusicOnVolume, 2);
                    AudioManager.Instance.PlaySound(AudioManager.Sound_s43_traffic_p1_rodeo_guitar_play);
                }
                else
                {
                    // The bird now controls play. While the hero is still in its rodeo clip, Idle
                    // is skipped and the rodeo hotspot stays up in place of the bird hotspot.
                    mStateIsBirdSitting = false;
                    if (mHeroGAFMovieClip.currentSequence.name == "rodeo")
                    {
                        mUIBirdIdleRight.SetActive(false);
                        mUIElephantRodeo.SetActive(true);
                    }
                    else
                    {
                        mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                        mBirdGAFMovieClip.setSequence("BM_idle_1");

                        SetState(SCREEN_STATE.Idle);
                    }
                }
            }
            else if (sequenceName == "birdMan_idle3_to_idle1")
            {
                // The bird has arrived at Right. A pending guitar duet wins over a pending
                // elephant play; otherwise the bird loops idle1 and the screen goes Idle.
                mStateBirdScreenPosition = CHARACTER_POSITION_ENUM.Right;

                if (mStatePendingBirdRodeo)
                {
                    mStatePendingBirdRodeo = false;
                    mUIElephantRodeo.SetActive(false);

                    mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                    mBirdGAFMovieClip.setSequence("rodeo_guitar_play");

                    mElephantGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                    mElephantGAFMovieClip.setSequence("rodeo_guitar_play");

                    AudioManager.Instance.BackgroundMusicVolumeChange(AppConfigurationScript.DesertChapterMusicOffVolume, 2);
                    AudioManager.Instance.PlaySound(AudioManager.Sound_s43_traffic_p1_rodeo_guitar_play);
                }
                else if (mStatePendingBirdElephant)
                {
                    mStatePendingBirdElephant = false;
                    SetState(SCREEN_STATE.BirdElephant);
                }
                else
                {
                    mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                    mBirdGAFMovieClip.setSequence("BM_idle_1");

                    SetState(SCREEN_STATE.Idle);
                }
            }
            else if (sequenceName == "BM_Idle3_Up")
            {
                // A bird standing up at Left during a pending rodeo first walks Right. The flag is
                // left set so the walk-end branch above starts the guitar clip.
                if (mStatePendingBirdRodeo)
                {
                    mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                    mBirdGAFMovieClip.setSequence("birdMan_idle3_to_idle1");
                    AudioManager.Instance.PlaySound(AudioManager.Sound_s43_traffic_p1_birdMan_idle3_to_idle1);
                }
                else
                {
                    mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                    mBirdGAFMovieClip.setSequence("BM_idle3");

                    SetState(SCREEN_STATE.Idle);
                }
            }
            else if (sequenceName == "BM_Idle1_to_idle3")
            {
                // The bird has arrived at Left, which BirdLizard requires.
                mStateBirdScreenPosition = CHARACTER_POSITION_ENUM.Left;

                if (mStatePendingBirdLizard)
                {
                    mStatePendingBirdLizard = false;
                    SetState(SCREEN_STATE.BirdLizard);
                }
                else
                {
                    mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                    mBirdGAFMovieClip.setSequence("BM_idle3");

                    SetState(SCREEN_STATE.Idle);
                }
            }
            else if (sequenceName == "elephant_play")
            {
                // The elephant play is two clips, play and then play_end, before both characters
                // return to their idle loops.
                mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                mBirdGAFMovieClip.setSequence("elephant_play_end");

                mElephantGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                mElephantGAFMovieClip.setSequence("elephant_play_end");

                AudioManager.Instance.BackgroundMusicVolumeChange(AppConfigurationScript.DesertChapterMusicOnVolume, 4);
            }
            else if (sequenceName == "elephant_play_end")
            {
                mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mBirdGAFMovieClip.setSequence("BM_idle_1");

                mElephantGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mElephantGAFMovieClip.setSequence("elephant_idle");

                SetState(SCREEN_STATE.Idle);
            }
            else if (sequenceName == "birdMan_idle3_horse" || sequenceName == "birdMan_idle1_to_horse")
            {
                // Both ways into the horse play start the same three synchronized clips, on the
                // horse, elephant and bird.
                mHorseGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                mHorseGAFMovieClip.setSequence("birdMan_horse_play");

                mElephantGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                mElephantGAFMovieClip.setSequence("birdMan_horse_play");

                mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                mBirdGAFMovieClip.setSequence("birdMan_horse_play");

                AudioManager.Instance.BackgroundMusicVolumeChange(AppConfigurationScript.DesertChapterMusicOffVolume, 4);
                AudioManager.Instance.PlaySound(AudioManager.Sound_s43_traffic_p1_birdMan_horse_play);
            }
            else if (sequenceName == "birdMan_horse_play")
            {
                // The horse's current dance clip, stepped by hotspot presses, picks its closing
                // clip. Only jump4 leads to close_4, the single close that marks the horse closed.
                // For example, three presses from loop1 reach jump4.
                mUIHorseDance.SetActive(false);

                mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                mBirdGAFMovieClip.setSequence("birdMan_horse_end");

                mElephantGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                mElephantGAFMovieClip.setSequence("birdMan_horse_end");

                AudioManager.Instance.PlaySound(AudioManager.Sound_s43_traffic_p1_birdMan_horse_end);

                string currSequenceName = mHorseGAFMovieClip.currentSequence.name;
                string nextSequenceName = string.Empty;

                switch (currSequenceName)
                {
                    case "loop1":
                        nextSequenceName = "close_1";
                        break;
                    case "jump2":
                        nextSequenceName = "close_2";
                        break;
                    case "jump3":
                        nextSequenceName = "close_3";
                        break;
                    case "jump4":
                        nextSequenceName = "close_4";
                        break;
                    case "jump5":
                        nextSequenceName = "close_1";
                        break;
                }

                mHorseGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                mHorseGAFMovieClip.setSequence(nextSequenceName);
            }
            else if (sequenceName == "birdMan_horse_end")
            {
                // The bird's horse sequence is end, then horse_close, then a return to idle at
                // Left.
                mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                mBirdGAFMovieClip.setSequence("horse_close");
                AudioManager.Instance.PlaySound(AudioManager.Sound_s43_traffic_p1_horse_close);
            }
            else if (sequenceName == "horse_close")
            {
                // The horse-close clip leaves the bird at Left whichever side it started from.
                mStateBirdScreenPosition = CHARACTER_POSITION_ENUM.Left;

                mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                mBirdGAFMovieClip.setSequence("BM_idle3");

                mElephantGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mElephantGAFMovieClip.setSequence("elephant_idle");

                SetState(SCREEN_STATE.Idle);
            }
            else if (sequenceName == "birdMan_lizard_start")
            {
                // The duet turns into looping clips with a looping secondary sound, and the lizard
                // hotspot becomes pressable so the tail can be pulled.
                mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mBirdGAFMovieClip.setSequence("birdMan_lizard_loop");

                mLizardGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mLizardGAFMovieClip.setSequence("birdMan_lizard_loop");

                mUILizard.SetActive(true);

                AudioManager.Instance.PlaySound2(AudioManager.Sound_s43_traffic_p1_birdMan_lizard_loop, true, 0, 1);
            }
            else if (sequenceName == "birdMan_lizard_loop")
            {
                // During a tail pull this stop is ignored, so the lizard's own tail clip finishes
                // the sequence.
                if (mState == SCREEN_STATE.PickLizardTail)
                {
                    return;
                }

                mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                mBirdGAFMovieClip.setSequence("birdMan_lizard_end");

                mLizardGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                mLizardGAFMovieClip.setSequence("birdMan_lizard_end");

                AudioManager.Instance.StopSound2();
                AudioManager.Instance.BackgroundMusicVolumeChange(AppConfigurationScript.DesertChapterMusicOnVolume, 2);
                AudioManager.Instance.PlaySound(AudioManager.Sound_s43_traffic_p1_birdMan_lizard_end);

                // A hero standing at Center or Right is sat down again so control returns to the
                // bird; the hero's sit-clip handlers then switch in the seated loop.
                if (mHeroGAFMovieClip.currentSequence.name == "hero_idle2")
                {
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                    mHeroGAFMovieClip.setSequence("hero_idle2_sit");
                }
                else if (mHeroGAFMovieClip.currentSequence.name == "hero_idle1")
                {
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                    mHeroGAFMovieClip.setSequence("idle_1_sit");
                }

                SetState(SCREEN_STATE.Idle);
            }
            else if (sequenceName == "birdMan_lizard_end")
            {
                // After a tail pull only the bird returns to its Left idle, because the hero's
                // tail clip handles the rest.
                if (mState == SCREEN_STATE.PickLizardTail)
                {
                    mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                    mBirdGAFMovieClip.setSequence("BM_idle3");
                }
                else
                {
                    // Sits the hero only when the recorded position and the playing idle clip
                    // agree, so a hero who is already seated or mid-walk is left alone.
                    if (mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Left && mHeroGAFMovieClip.currentSequence.name == "hero_idle3")
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mHeroGAFMovieClip.setSequence("hero_idle3_sit");
                    }
                    else if (mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Center && mHeroGAFMovieClip.currentSequence.name == "hero_idle2")
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mHeroGAFMovieClip.setSequence("hero_idle2_sit");
                    }
                    else if (mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Left && mHeroGAFMovieClip.currentSequence.name == "hero_idle1")
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mHeroGAFMovieClip.setSequence("idle_1_sit");
                    }

                    mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                    mBirdGAFMovieClip.setSequence("BM_idle3");

                    mLizardGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                    mLizardGAFMovieClip.setSequence("idle");
                }
            }
            else if (sequenceName == "rodeo_guitar_play")
            {
                // The guitar duet ends with the bird seated at Right and the elephant turned into
                // its wheel loop. The battery is shown and saved as on the floor.
                mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                mBirdGAFMovieClip.setSequence("BM_idle_1_sit");

                mElephantGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mElephantGAFMovieClip.setSequence("wheel_idle");

                AudioManager.Instance.BackgroundMusicVolumeChange(AppConfigurationScript.DesertChapterMusicOnVolume, 2);
                GameManager.Instance.screen43State.batteryOnFloor = true;
                mBattery.SetActive(true);
                mStateIsBirdSitting = true;

                // With the counter at 1, the next rodeo_loop stop on the horse ends the rodeo.
                mStateRodeoLoopCouter = 1;

            }
            return;
        };

        // Horse clip ends drive the dance, the horse-close outcomes and the rodeo loop counting.
        mHorseGAFMovieClip.on_stop_play += movieClip =>
        {
            string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            // When the synchronized horse play ends, the dance clip starts and its hotspot
            // appears. The early return skips the other branches.
            if (sequenceName == "birdMan_horse_play")
            {
                mHorseGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                mHorseGAFMovieClip.setSequence("loop1");

                mUIHorseDance.SetActive(true);

                return;
            }

            // These three closes fail to close the horse: it returns to its open idle and the
            // music comes back up.
            if (sequenceName == "close_1" || sequenceName == "close_2" || sequenceName == "close_3")
            {
                mHorseGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mHorseGAFMovieClip.setSequence("horse_idle1");

                AudioManager.Instance.BackgroundMusicVolumeChange(AppConfigurationScript.DesertChapterMusicOnVolume, 4);
            }
            else if (sequenceName == "close_4")
            {
                // Saving horseIsClosed makes OnStartScreen restore the closed idle, enables the
                // rodeo in HeroHorse, and moves the hint on.
                GameManager.Instance.screen43State.horseIsClosed = true;

                SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN43__HORSE_CLOSED, 0);

                mHorseGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mHorseGAFMovieClip.setSequence("horse_close_idle");

                AudioManager.Instance.BackgroundMusicVolumeChange(AppConfigurationScript.DesertChapterMusicOnVolume, 4);
            }
            else if (sequenceName == "rodeo_loop")
            {
                // The counter drops on each stop and the rodeo ends at zero. For example, starting
                // at 5, the fifth stop reaches 0 and plays rodeo_end.
                mStateRodeoLoopCouter--;

                if (mStateRodeoLoopCouter == 0)
                {
                    mUIElephantRodeo.SetActive(false);
                   
                    mHorseGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                    mHorseGAFMovieClip.setSequence("rodeo_end");

                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                    mHeroGAFMovieClip.setSequence("rodeo_end");

                    mUIBirdIdleLeft.SetActive(false);
                    mUIBirdIdleRight.SetActive(false);

                    AudioManager.Instance.StopSound2();
                    AudioManager.Instance.PlaySound(AudioManager.Sound_s43_traffic_p1_rodeo_end);

                    // A hit elephant has become the wheel, so only an unhit elephant plays its
                    // return-from-rodeo clip.
                    if (!GameManager.Instance.screen43State.elephantGotHit)
                    {
                        mElephantGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mElephantGAFMovieClip.setSequence("elephant_rodeo_back");
                    }
                }
            }
        };

        // The elephant's only chained clip goes back to its idle after the rodeo.
        mElephantGAFMovieClip.on_stop_play += movieClip =>
        {
            string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            if (sequenceName == "elephant_rodeo_back")
            {
                mElephantGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                mElephantGAFMovieClip.setSequence("elephant_idle");
            }
        };

        // Pending flags are cleared on every load, so none carries over from an earlier visit.
        // StartCommon runs after all handlers are attached.
        mStatePendingHeroElephant = false;
        mStatePendingBirdElephant = false;
        mStatePendingHeroHorse = false;
        mStatePendingHeroLizard = false;
        mStatePendingBirdLizard = false;
        mStateKeyIsOnFloor = false;
        mStateLizardThrewKey = false;
        mStatePendingTakeKey = false;
        mStatePendingPickLizardTail = false;
        mStatePendingHandlePool = false;
        mStatePendingPickBattery = false;
        mStatePendingBirdRodeo = false;
        mStatePendingHorseAction = false;
        StartCommon();
    }

    /// <summary>
    /// Sets up the screen on entry. It stores the entry time later read by mini_game_finish,
    /// restores the elephant, horse, lizard, battery and pool door from saved state, then branches
    /// on how the screen was entered.
    /// </summary>
    public override void OnStartScreen()
    {
        AnalyticsUtils.Instance.SendScreenEvent(gameObject.name);
        GameManager.Instance.screenTimeCounter = Time.time;

        HandleMarksOnUI();

        TurnOffAllMarks();

        mBackgroundImage.SetActive(true);

        mElephantGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
        // A hit elephant is shown as the wheel and a closed horse in its closed idle, so saved
        // progress survives re-entry.
        mElephantGAFMovieClip.setSequence(GameManager.Instance.screen43State.elephantGotHit ? "wheel_idle" : "elephant_idle");

        mHorseGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
        mHorseGAFMovieClip.setSequence(GameManager.Instance.screen43State.horseIsClosed ? "horse_close_idle" : "horse_idle1");

        mLizardGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
        mLizardGAFMovieClip.setSequence("idle");

        mBattery.SetActive(GameManager.Instance.screen43State.batteryOnFloor);
        // The pool door appears only when it was opened and the numbers game is not yet won.
        mPoolDoor.SetActive(GameManager.Instance.screen43State.poolDoorOpen && !GameManager.Instance.screen41State.numbersGameWon);

        // Entering from the right plays the intro; any other entry is taken as a return from the
        // mini game.
        if (GameManager.Instance.screen43State.enterFrom == GameManager.Screen43State.EnterFromEnum.Right)
        {
            SetState(SCREEN_STATE.Enter);
            SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN43__ENTER, 0);
        }
        else
        {
            // After the mini game the bird sits at Right and the hero stands at Left by the pool.
            // The door is shown here without checking the saved flags.
            mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
            mBirdGAFMovieClip.setSequence("BM_idle_1_sit_idle");

            mStateIsBirdSitting = true;
            mStateHeroScreenPosition = CHARACTER_POSITION_ENUM.Left;
            mStateBirdScreenPosition = CHARACTER_POSITION_ENUM.Right;
            mPoolDoor.SetActive(true);

            SetState(SCREEN_STATE.EnterFromNumberGame);
        }

        AudioManager.Instance.PlayBackgroundMusicScreen(43, AppConfigurationScript.DesertChapterMusicOnVolume, true);

        StartCloudMovement();
    }

    /// <summary>
    /// Jumps the cloud to x 8.5, keeping its y and setting z to 1, then tweens it to x -15 over 300
    /// seconds. The completion callback calls this method again, so the drift repeats endlessly.
    /// </summary>
    private void StartCloudMovement()
    {
        mCloud.transform.localPosition = new Vector3(8.5f, mCloud.transform.localPosition.y, 1);
        mCloud.transform.DOLocalMoveX(-15, 300).OnComplete(StartCloudMovement);
    }

    /// <summary>
    /// Runs the entry work for a new state. A request for the current state does nothing, not even
    /// the Idle hotspot refresh. A case can set nextState to chain a second transition once mState
    /// is updated.
    /// </summary>
    private void SetState(SCREEN_STATE newState)
    {
        if (mState != newState)
        {
            Debug.Log("Screen state from: " + mState + " to: " + newState);

            // None here means no follow-up state. Walk branches set CharactersAreMoving so that
            // the action state is left at once while its pending flag waits.
            SCREEN_STATE nextState = SCREEN_STATE.None;

            // Leaving the walking state stops the looping walk sound that CharactersAreMoving
            // started.
            if (mState == SCREEN_STATE.CharactersAreMoving)
            {
                AudioManager.Instance.StopGeneralSound();
            }

            switch (newState)
            {
                // All three entry clips play once; the end of the hero's clip drives the move to
                // Idle.
                case SCREEN_STATE.Enter:
                    ShowONGoingAnimation();

                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                    mHeroGAFMovieClip.setSequence("enter");

                    mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                    mBirdGAFMovieClip.setSequence("enter");

                    mLightGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                    mLightGAFMovieClip.setSequence("enter");

                    AudioManager.Instance.PlaySound(AudioManager.Sound_s43_traffic_p1_enter);
                    break;
                case SCREEN_STATE.EnterFromNumberGame:
                    ShowONGoingAnimation();
                    // A won numbers game plays the finish clip on every character and leaves the
                    // screen when the hero's clip ends. Otherwise only the hero plays the close
                    // clip and returns to Idle.
                    if (GameManager.Instance.screen41State.numbersGameWon)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mHeroGAFMovieClip.setSequence("mini_game_finish");

                        mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mBirdGAFMovieClip.setSequence("mini_game_finish");

                        mElephantGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mElephantGAFMovieClip.setSequence("mini_game_finish");

                        mHorseGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mHorseGAFMovieClip.setSequence("mini_game_finish");

                        mLizardGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mLizardGAFMovieClip.setSequence("mini_game_finish");

                        mLightGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mLightGAFMovieClip.setSequence("mini_game_finish");

                        AudioManager.Instance.PlaySound(AudioManager.Sound_s43_traffic_p1_mini_game_finish);
                        SocialServicesHelper.Instance.MarkAchievment("YOUR_ACHIEVEMENT_ID", 100d);
                    }
                    else
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mHeroGAFMovieClip.setSequence("mini_game_close");

                        AudioManager.Instance.PlaySound(AudioManager.Sound_s43_traffic_p1_mini_game_close);
                    }
                    break;

                case SCREEN_STATE.Idle:
                    // Without the part 3 purchase, Idle opens the purchase canvas and moves to
                    // WaitingForPayment without building hotspots. The purchase event listener
                    // calls SetState(Idle) again.
                    if (GameManager.Instance.playerData.payment.part3Open == false)
                    {
                        EventManagerScript.Instance.StartListening("event__ucPart3P", OnUserCompletedPart3Purchuase);
                        GameObject go = Instantiate(Resources.Load("BuyMoreContentCanvas", typeof(GameObject))) as GameObject;
                        BuyMoreContentCanvasScript mc = go.GetComponent<BuyMoreContentCanvasScript>();
                        mc.mChapter = BuyMoreContentCanvasScript.ChapterTypeEnum.Chapter3;

                        nextState = SCREEN_STATE.WaitingForPayment;
                    } else { 
                        HideOnGoingAnimation();

                        // The hero hotspots follow this rule. While the bird sits, the two
                        // positions other than the hero's are shown as walk targets. While the
                        // bird stands, only the hero's own spot is shown, to stand the hero up.
                        // Example: the hero at Right with the bird sitting shows Center and Left.
                        mUIHeroIdleRight.SetActive((mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Right && !mStateIsBirdSitting) ||
                                                   (mStateHeroScreenPosition != CHARACTER_POSITION_ENUM.Right && mStateIsBirdSitting));

                        mUIHeroIdleCenter.SetActive((mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Center && !mStateIsBirdSitting) ||
                                                    (mStateHeroScreenPosition != CHARACTER_POSITION_ENUM.Center && mStateIsBirdSitting));

                        mUIHeroIdleLeft.SetActive((mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Left && !mStateIsBirdSitting) ||
                                                  (mStateHeroScreenPosition != CHARACTER_POSITION_ENUM.Left && mStateIsBirdSitting));

                        // The bird rule is the reverse. A sitting bird shows its own spot to stand
                        // up; a standing bird shows the other side as its walk target.
                        mUIBirdIdleRight.SetActive((mStateBirdScreenPosition == CHARACTER_POSITION_ENUM.Right && mStateIsBirdSitting) ||
                                                   (mStateBirdScreenPosition != CHARACTER_POSITION_ENUM.Right && !mStateIsBirdSitting));

                        mUIBirdIdleLeft.SetActive((mStateBirdScreenPosition == CHARACTER_POSITION_ENUM.Left && mStateIsBirdSitting) ||
                                                  (mStateBirdScreenPosition != CHARACTER_POSITION_ENUM.Left && !mStateIsBirdSitting));



                        // Both the elephant and the horse hotspots go once the elephant has been
                        // hit.
                        mUIElephent.SetActive(!GameManager.Instance.screen43State.elephantGotHit);
                        mUIHorse.SetActive(!GameManager.Instance.screen43State.elephantGotHit);
                        // The lizard hotspot is hidden once the key has been thrown in this visit
                        // or the pool door is open.
                        mUILizard.SetActive(!mStateLizardThrewKey && !GameManager.Instance.screen43State.poolDoorOpen);
                        mUIKey.SetActive(mStateKeyIsOnFloor);
                        // The pool hotspot is shown only while the hero is the active character.
                        mUIPool.SetActive(mStateIsBirdSitting);
                        mUIBattery.SetActive(GameManager.Instance.screen43State.batteryOnFloor);
                    }

                    break;

                case SCREEN_STATE.WaitingForPayment:
                    ShowONGoingAnimation();
                    break;

                case SCREEN_STATE.CharactersAreMoving:
                    ShowONGoingAnimation();
                    AudioManager.Instance.PlayGeneralSound(AudioManager.Sound_general_hero_walk, true);
                    break;

                case SCREEN_STATE.HeroElephant:
                    // The hero must be at Right. From Center or Left the walk clip plays, and the
                    // pending flag brings the hero back into this state on arrival.
                    if (mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Right)
                    {
                        ShowONGoingAnimation();

                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mHeroGAFMovieClip.setSequence("hero_elephant");

                        mElephantGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mElephantGAFMovieClip.setSequence("hero_elephant");

                        AudioManager.Instance.PlaySound(AudioManager.Sound_s43_traffic_p1_hero_elephant);
                    }
                    else if (mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Center)
                    {
                        nextState = SCREEN_STATE.CharactersAreMoving;
                        mStatePendingHeroElephant = true;

                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mHeroGAFMovieClip.setSequence("hero_idle2_to_idle1");

                        AudioManager.Instance.PlayGeneralSound(AudioManager.Sound_general_hero_walk, true);
                    }
                    else if (mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Left)
                    {
                        nextState = SCREEN_STATE.CharactersAreMoving;
                        mStatePendingHeroElephant = true;

                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mHeroGAFMovieClip.setSequence("hero_idle3_to_idle1");

                        AudioManager.Instance.PlayGeneralSound(AudioManager.Sound_general_hero_walk, true);
                    }
                    break;

                case SCREEN_STATE.BirdElephant:
                    // The bird must be at Right. From Left it walks there, and its walk-end
                    // handler re-enters this state.
                    if (mStateBirdScreenPosition == CHARACTER_POSITION_ENUM.Right)
                    {
                        ShowONGoingAnimation();

                        mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mBirdGAFMovieClip.setSequence("elephant_play");

                        mElephantGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mElephantGAFMovieClip.setSequence("elephant_play");

                        AudioManager.Instance.BackgroundMusicVolumeChange(AppConfigurationScript.DesertChapterMusicOffVolume, 4);
                        AudioManager.Instance.PlaySound(AudioManager.Sound_s43_traffic_p1_elephant_play);
                    }
                    else
                    {
                        nextState = SCREEN_STATE.CharactersAreMoving;
                        mStatePendingBirdElephant = true;

                        mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mBirdGAFMovieClip.setSequence("birdMan_idle3_to_idle1");

                        AudioManager.Instance.PlaySound(AudioManager.Sound_s43_traffic_p1_birdMan_idle3_to_idle1);
                    }
                    break;

                case SCREEN_STATE.HeroHorse:
                    if (mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Center)
                    {
                        ShowONGoingAnimation();

                        // With the horse closed this is the rodeo: three synchronized clips start,
                        // heroRodeoAtLeastOnce is saved for the hints, and ActiveBird shows the
                        // bird hotspot so the bird can be pressed while the state is HeroHorse.
                        if (GameManager.Instance.screen43State.horseIsClosed)
                        {
                            mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                            mHeroGAFMovieClip.setSequence("rodeo");

                            mHorseGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                            mHorseGAFMovieClip.setSequence("rodeo");

                            mElephantGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                            mElephantGAFMovieClip.setSequence("rodeo");

                            GameManager.Instance.screen43State.heroRodeoAtLeastOnce = true;

                            AudioManager.Instance.PlaySound(AudioManager.Sound_s43_traffic_p1_rodeo);
                            SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN43__RODEO, 0);
                            ActiveBird();
                        }
                        else
                        {
                            mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                            mHeroGAFMovieClip.setSequence("hero_horse");

                            mHorseGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                            mHorseGAFMovieClip.setSequence("hero_horse");

                            AudioManager.Instance.PlaySound(AudioManager.Sound_s43_traffic_p1_hero_horse);
                        }
                    }
                    else if (mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Right)
                    {
                        nextState = SCREEN_STATE.CharactersAreMoving;
                        mStatePendingHeroHorse = true;

                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mHeroGAFMovieClip.setSequence("hero_idle1_to_idle2");

                        AudioManager.Instance.PlayGeneralSound(AudioManager.Sound_general_hero_walk, true);
                    }
                    else if (mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Left)
                    {
                        nextState = SCREEN_STATE.CharactersAreMoving;
                        mStatePendingHeroHorse = true;
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mHeroGAFMovieClip.setSequence("hero_idle3_to_idle2");
                        AudioManager.Instance.PlaySound(AudioManager.Sound_s43_traffic_p1_hero_idle3_to_idle2);
                    }
                    break;

                case SCREEN_STATE.BirdHorse:
                    ShowONGoingAnimation();

                    // No walk is needed: the bird goes to the horse from either side using a
                    // different clip.
                    if (mStateBirdScreenPosition == CHARACTER_POSITION_ENUM.Right)
                    {
                        mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mBirdGAFMovieClip.setSequence("birdMan_idle1_to_horse");

                        AudioManager.Instance.PlaySound(AudioManager.Sound_s43_traffic_p1_birdMan_idle1_to_horse);
                    }
                    else
                    {
                        mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mBirdGAFMovieClip.setSequence("birdMan_idle3_horse");

                        AudioManager.Instance.PlaySound(AudioManager.Sound_s43_traffic_p1_birdMan_idle3_horse);
                    }
                    break;

                case SCREEN_STATE.HeroLizard:
                    // The refusal plays at Center or Left; from Right the hero first walks to
                    // Center.
                    if (mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Center)
                    {
                        ShowONGoingAnimation();

                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mHeroGAFMovieClip.setSequence("hero_tail_no_idle2");

                        mLizardGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mLizardGAFMovieClip.setSequence("hero_tail_no_idle2");

                        AudioManager.Instance.PlaySound(AudioManager.Sound_s43_traffic_p1_hero_tail_no);
                    }
                    else if (mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Left)
                    {
                        ShowONGoingAnimation();

                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mHeroGAFMovieClip.setSequence("hero_tail_no_idle3");

                        mLizardGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mLizardGAFMovieClip.setSequence("hero_tail_no_idle3");

                        AudioManager.Instance.PlaySound(AudioManager.Sound_s43_traffic_p1_hero_tail_no);
                    }
                    else
                    {
                        nextState = SCREEN_STATE.CharactersAreMoving;
                        mStatePendingHeroLizard = true;

                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mHeroGAFMovieClip.setSequence("hero_idle1_to_idle2");

                        AudioManager.Instance.PlayGeneralSound(AudioManager.Sound_general_hero_walk, true);
                    }
                    break;

                case SCREEN_STATE.BirdLizard:
                    // The lizard duet needs the bird at Left; from Right the bird walks there
                    // first.
                    if (mStateBirdScreenPosition == CHARACTER_POSITION_ENUM.Left)
                    {
                        ShowONGoingAnimation();

                        mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mBirdGAFMovieClip.setSequence("birdMan_lizard_start");

                        mLizardGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mLizardGAFMovieClip.setSequence("birdMan_lizard_start");

                        AudioManager.Instance.BackgroundMusicVolumeChange(AppConfigurationScript.DesertChapterMusicOffVolume, 2);
                        AudioManager.Instance.PlaySound(AudioManager.Sound_s43_traffic_p1_birdMan_lizard_start);
                    }
                    else
                    {
                        nextState = SCREEN_STATE.CharactersAreMoving;
                        mStatePendingBirdLizard = true;

                        mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mBirdGAFMovieClip.setSequence("BM_Idle1_to_idle3");
                    }
                    break;

                case SCREEN_STATE.TakeKey:
                    // The key is picked up at Left only; the floor key is hidden at once and the
                    // hero's pick clip ends the action.
                    if (mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Left)
                    {
                        ShowONGoingAnimation();

                        mKey.SetActive(false);

                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mHeroGAFMovieClip.setSequence("hero_pickKey");

                        AudioManager.Instance.PlaySound(AudioManager.Sound_s43_traffic_p1_hero_pickKey);
                        SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN43__TAKE_KEY, 0);
                    }
                    else if (mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Center)
                    {
                        nextState = SCREEN_STATE.CharactersAreMoving;
                        mStatePendingTakeKey = true;

                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mHeroGAFMovieClip.setSequence("hero_idle2_to_idle3");

                        AudioManager.Instance.PlayGeneralSound(AudioManager.Sound_general_hero_walk, true);
                    }
                    else
                    {
                        nextState = SCREEN_STATE.CharactersAreMoving;
                        mStatePendingTakeKey = true;

                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mHeroGAFMovieClip.setSequence("hero_idle1_to_idle3");

                        AudioManager.Instance.PlaySound(AudioManager.Sound_s43_traffic_p1_hero_idle1_to_idle3);
                    }
                    break;

                case SCREEN_STATE.HandlePool:
                    ShowONGoingAnimation();

                    // The checks run in order: holding the key opens the door, an already open
                    // door starts the mini game, and otherwise the refusal plays.
                    if (ItemsManager.Instance.HaveItem(ItemsManager.GAME_ITEMS.S43_Key))
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mHeroGAFMovieClip.setSequence("door_key");
                        AudioManager.Instance.PlaySound(AudioManager.Sound_s43_traffic_p1_door_key);
                        SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN43__OPEN_POLE_DOOR, 0);
                    }
                    else if (GameManager.Instance.screen43State.poolDoorOpen)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mHeroGAFMovieClip.setSequence("mini_game");
                    }
                    else
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mHeroGAFMovieClip.setSequence("door_no");
                    }
                    break;

                case SCREEN_STATE.PickLizardTail:
                    ShowONGoingAnimation();

                    // The lizard hotspot is hidden so the tail cannot be pressed twice while the
                    // pull runs.
                    mUILizard.SetActive(false);

                    // From Right the hero walks to Center under a pending flag without chaining to
                    // CharactersAreMoving, so mState stays PickLizardTail during the walk.
                    if (mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Right)
                    {
                        mStatePendingPickLizardTail = true;
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mHeroGAFMovieClip.setSequence("hero_idle1_to_idle2");

                        AudioManager.Instance.PlayGeneralSound(AudioManager.Sound_general_hero_walk, true);
                    }
                    else
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mLizardGAFMovieClip.settings.wrapMode = GAFWrapMode.None;

                        GameManager.Instance.screen43State.keyIsOut = true;

                        if (mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Left)
                        {
                            mHeroGAFMovieClip.setSequence("hero_tail2_idle3");
                            mLizardGAFMovieClip.setSequence("hero_tail2_idle3");

                            AudioManager.Instance.PlaySound(AudioManager.Sound_s43_traffic_p1_hero_tail3);
                        }
                        else
                        {
                            mHeroGAFMovieClip.setSequence("hero_tail2_idle2");
                            mLizardGAFMovieClip.setSequence("hero_tail2_idle2");

                            AudioManager.Instance.PlaySound(AudioManager.Sound_s43_traffic_p1_hero_tail2);
                        }
                    }
                    break;
                case SCREEN_STATE.PickBattery:
                    ShowONGoingAnimation();
                    // The battery is picked up at Right only; from Center or Left the hero walks
                    // there first.
                    if (mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Right)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mHeroGAFMovieClip.setSequence("pick_battery");
                        AudioManager.Instance.PlaySound(AudioManager.Sound_s43_traffic_p1_pick_battery);
                        mBattery.SetActive(false);
                    }else if (mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Center)
                    {
                        nextState = SCREEN_STATE.CharactersAreMoving;
                        mStatePendingPickBattery = true;

                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mHeroGAFMovieClip.setSequence("hero_idle2_to_idle1");
                        AudioManager.Instance.PlaySound(AudioManager.Sound_s43_traffic_p1_hero_idle2_to_idle1);
                    }
                    else
                    {
                        nextState = SCREEN_STATE.CharactersAreMoving;
                        mStatePendingPickBattery = true;

                        mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                        mHeroGAFMovieClip.setSequence("hero_idle3_to_idle1");
                        AudioManager.Instance.PlayGeneralSound(AudioManager.Sound_general_hero_walk, true);
                    }
                    break;
            }

            // mState is updated before the hint checks and before any chained call, so the
            // follow-up transition logs this state as its origin.
            mState = newState;

            CheckPicHintActivation();
            CheckBHintActivation();

            // The chained call runs through the same-state check, so a case cannot chain into
            // itself.
            if (nextState != SCREEN_STATE.None)
            {
                SetState(nextState);
            }
        }
    }

    /// <summary>
    /// Unsubscribes first so a repeated event cannot trigger a second time, then re-enters Idle
    /// from WaitingForPayment.
    /// </summary>
    private void OnUserCompletedPart3Purchuase(object obj)
    {
        EventManagerScript.Instance.StopListening("event__ucPart3P", OnUserCompletedPart3Purchuase);

        SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN43__AFTER_PURCHASE, 0);
        SetState(SCREEN_STATE.Idle);
    }

    /// <summary>
    /// Maps a hotspot press to an action. Many branches call SetState. Others start a clip or raise
    /// a pending flag directly and let the clip handlers finish the job.
    /// </summary>
    public override void OnUIPress(GameObject UIObject)
    {
      
        if (UIObject.Equals(mUIBirdIdleRight))
        {
            // A bird press during a rodeo hits the elephant. The rodeo is stretched to 20 loops,
            // the guitar clip is queued through the pending flag, the hit is saved, and the bird
            // is stood up.
            if (mState == SCREEN_STATE.HeroHorse)
            {
                ShowONGoingAnimation();
                mStateRodeoLoopCouter = 20;

                mStatePendingBirdRodeo = true;

                GameManager.Instance.screen43State.elephantGotHit = true;
                SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN43__ELEPHANT_GOT_HIT, 0);
                MakeBirdStand();
            }
            else
            {
                ShowONGoingAnimation();
                SetState(SCREEN_STATE.CharactersAreMoving);

                // At Right the bird stands and the hero sits, swapping control; the sitting flag
                // is cleared when BM_idle_1_Up ends. From Left the bird walks to Right.
                if (mStateBirdScreenPosition == CHARACTER_POSITION_ENUM.Right)
                {
                    mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                    mBirdGAFMovieClip.setSequence("BM_idle_1_Up");

                    MakeHeroSit();
                }
                else
                {
                    mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                    mBirdGAFMovieClip.setSequence("birdMan_idle3_to_idle1");

                    AudioManager.Instance.PlaySound(AudioManager.Sound_s43_traffic_p1_birdMan_idle3_to_idle1);
                }
            }
        }
        else if (UIObject.Equals(mUIBirdIdleLeft))
        {
            if (mState == SCREEN_STATE.HeroHorse)
            {
                ShowONGoingAnimation();
                mStateRodeoLoopCouter = 20;

                mStatePendingBirdRodeo = true;

                GameManager.Instance.screen43State.elephantGotHit = true;
                mUIBirdIdleLeft.SetActive(false);
                SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN43__ELEPHANT_GOT_HIT, 0);
                MakeBirdStand();
            }
            else
            {
                ShowONGoingAnimation();
                SetState(SCREEN_STATE.CharactersAreMoving);

                if (mStateBirdScreenPosition == CHARACTER_POSITION_ENUM.Left)
                {
                    mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                    mBirdGAFMovieClip.setSequence("BM_Idle3_Up");

                    MakeHeroSit();
                    mStateIsBirdSitting = false;
                }
                else
                {
                    mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                    mBirdGAFMovieClip.setSequence("BM_Idle1_to_idle3");
                }
            }

        }
        else if (UIObject.Equals(mUIHeroIdleRight))
        {
            // During the lizard duet the hero only stands up, and the stand-up handler then offers
            // the lizard hotspot instead of going Idle.
            if (mState == SCREEN_STATE.BirdLizard)
            {
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                mHeroGAFMovieClip.setSequence("idle_1_up");
            }
            else
            {
                // Pressing the hero's own spot stands the hero and sits the bird, swapping
                // control. Pressing another spot walks the hero there, and the arrival handler
                // goes Idle.
                SetState(SCREEN_STATE.CharactersAreMoving);

                if (mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Right)
                {
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                    mHeroGAFMovieClip.setSequence("idle_1_up");

                    MakeBirdSit();
                    mStateIsBirdSitting = true;
                    
                }
                else if (mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Left)
                {
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                    mHeroGAFMovieClip.setSequence("hero_idle3_to_idle1");
                    AudioManager.Instance.PlayGeneralSound(AudioManager.Sound_general_hero_walk, true);
                }
                else if (mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Center)
                {
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                    mHeroGAFMovieClip.setSequence("hero_idle2_to_idle1");
                    AudioManager.Instance.PlayGeneralSound(AudioManager.Sound_general_hero_walk, true);
                }

            }
        }
        else if (UIObject.Equals(mUIHeroIdleCenter))
        {
            if (mState == SCREEN_STATE.BirdLizard)
            {
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                mHeroGAFMovieClip.setSequence("hero_idle2_up");
            }
            else
            {
                SetState(SCREEN_STATE.CharactersAreMoving);

                if (mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Center)
                {
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                    mHeroGAFMovieClip.setSequence("hero_idle2_up");

                    MakeBirdSit();
                    mStateIsBirdSitting = true;
                }
                else if (mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Left)
                {
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                    mHeroGAFMovieClip.setSequence("hero_idle3_to_idle2");
                    AudioManager.Instance.PlayGeneralSound(AudioManager.Sound_general_hero_walk, true);
                }
                else if (mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Right)
                {
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                    mHeroGAFMovieClip.setSequence("hero_idle1_to_idle2");
                    AudioManager.Instance.PlayGeneralSound(AudioManager.Sound_general_hero_walk, true);
                }

            }
        }
        else if (UIObject.Equals(mUIHeroIdleLeft))
        {
            if (mState == SCREEN_STATE.BirdLizard)
            {
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                mHeroGAFMovieClip.setSequence("hero_idle3_up");
            }
            else
            {
                SetState(SCREEN_STATE.CharactersAreMoving);

                if (mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Left)
                {
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                    mHeroGAFMovieClip.setSequence("hero_idle3_up");

                    MakeBirdSit();
                    mStateIsBirdSitting = true;
                }
                else if (mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Center)
                {
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                    mHeroGAFMovieClip.setSequence("hero_idle2_to_idle3");
                    AudioManager.Instance.PlaySound(AudioManager.Sound_s43_traffic_p1_hero_idle2_to_idle3);
                }
                else if (mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Right)
                {
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                    mHeroGAFMovieClip.setSequence("hero_idle1_to_idle3");
                    AudioManager.Instance.PlayGeneralSound(AudioManager.Sound_general_hero_walk, true);
                }

            }
        }
        else if (UIObject.Equals(mUIElephent))
        {
            // The sitting flag picks the actor: a seated bird means the hero uses the elephant,
            // otherwise the bird does.
            if (mStateIsBirdSitting)
            {
                SetState(SCREEN_STATE.HeroElephant);
            }
            else
            {
                SetState(SCREEN_STATE.BirdElephant);
            }
        }
        else if (UIObject.Equals(mUIHorse))
        {
            // A standing bird cannot use a closed horse. Control passes to the hero instead, and
            // the pending horse action enters HeroHorse once the hero's stand-up clip ends.
            if (!mStateIsBirdSitting && GameManager.Instance.screen43State.horseIsClosed)
            {
                ShowONGoingAnimation();

                mStateIsBirdSitting = true;

                MakeBirdSit();
                MakeHeroStand();

                mStatePendingHorseAction = true;
            }
            else if (mStateIsBirdSitting)
            {
                SetState(SCREEN_STATE.HeroHorse);
            }
            else if (!GameManager.Instance.screen43State.horseIsClosed)
            {
                SetState(SCREEN_STATE.BirdHorse);
            }
        }
        else if (UIObject.Equals(mUILizard))
        {
            if (mState == SCREEN_STATE.BirdLizard)
            {
                SetState(SCREEN_STATE.PickLizardTail);
            }
            else if (mStateIsBirdSitting)
            {
                SetState(SCREEN_STATE.HeroLizard);
            }
            else
            {
                SetState(SCREEN_STATE.BirdLizard);
            }
        }
        else if (UIObject.Equals(mUIHorseDance))
        {
            // Each press advances the horse dance one step, loop1 through jump5 and back to loop1.
            // The clip reached when the bird's horse play ends picks the closing clip.
            string sequenceName = mHorseGAFMovieClip.currentSequence.name;

            if (sequenceName == "loop1")
            {
                mHorseGAFMovieClip.setSequence("jump2");
            }
            else if (sequenceName == "jump2")
            {
                mHorseGAFMovieClip.setSequence("jump3");
            }
            else if (sequenceName == "jump3")
            {
                mHorseGAFMovieClip.setSequence("jump4");
            }
            else if (sequenceName == "jump4")
            {
                mHorseGAFMovieClip.setSequence("jump5");
            }
            else if (sequenceName == "jump5")
            {
                mHorseGAFMovieClip.setSequence("loop1");
            }

            AudioManager.Instance.PlaySound(AudioManager.Sound_s43_traffic_p1_horse_part_jump);
        }
        else if (UIObject.Equals(mUIElephantRodeo))
        {
            // Same elephant hit as the bird press during a rodeo: 20 loops, queued guitar, hit
            // saved, bird stood up.
            ShowONGoingAnimation();

            mStateRodeoLoopCouter = 20;

            mStatePendingBirdRodeo = true;

            GameManager.Instance.screen43State.elephantGotHit = true;
            SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN43__ELEPHANT_GOT_HIT, 0);
            MakeBirdStand();
        }
        else if (UIObject.Equals(mUIKey))
        {
            // If the hero is already active the pickup starts now. Otherwise control swaps and the
            // pending flag runs TakeKey when the hero finishes standing.
            if (mStateIsBirdSitting)
            {
                SetState(SCREEN_STATE.TakeKey);
            }
            else
            {
                mStatePendingTakeKey = true;

                MakeBirdSit();
                mStateIsBirdSitting = true;
                
                MakeHeroStand();
            }
        }
        else if (UIObject.Equals(mUIPool))
        {
            // Only the hero can use the pool. At Left it starts at once; otherwise the walk clip
            // plays directly, and the arrival handler at Left consumes the pending flag.
            if (mStateIsBirdSitting)
            {
                if (mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Left)
                {
                    SetState(SCREEN_STATE.HandlePool);
                }
                else if (mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Center)
                {
                    mStatePendingHandlePool = true;

                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                    mHeroGAFMovieClip.setSequence("hero_idle2_to_idle3");
                }
                else
                {
                    mStatePendingHandlePool = true;

                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
                    mHeroGAFMovieClip.setSequence("hero_idle1_to_idle3");
                }
            }
        }
        else if (UIObject.Equals(mUIBattery))
        {
            // Same pattern as the key: pick up now if the hero is active, or swap control and
            // queue the pickup.
            if (mStateIsBirdSitting)
            {
                SetState(SCREEN_STATE.PickBattery);
            }
            else
            {
                mStatePendingPickBattery = true;

                MakeBirdSit();
                mStateIsBirdSitting = true;
                
                MakeHeroStand();
            }
        }
    }

    /// <summary>
    /// Plays the one-shot sit clip for the bird's side, and the bird's stop handler swaps in the
    /// seated loop. The caller sets mStateIsBirdSitting.
    /// </summary>
    private void MakeBirdSit()
    {
        if (mStateBirdScreenPosition == CHARACTER_POSITION_ENUM.Right)
        {
            mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
            mBirdGAFMovieClip.setSequence("BM_idle_1_sit");
        }
        else if (mStateBirdScreenPosition == CHARACTER_POSITION_ENUM.Left)
        {
            mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
            mBirdGAFMovieClip.setSequence("BM_Idle3_sit");
        }
    }

    /// <summary>
    /// Plays the sit clip for the hero's position; its stop handler switches in the matching seated
    /// loop.
    /// </summary>
    private void MakeHeroSit()
    {
        if (mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Right)
        {
            mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
            mHeroGAFMovieClip.setSequence("idle_1_sit");
        }
        else if (mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Center)
        {
            mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
            mHeroGAFMovieClip.setSequence("hero_idle2_sit");
        }
        else if (mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Left)
        {
            mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
            mHeroGAFMovieClip.setSequence("hero_idle3_sit");
        }
    }

    /// <summary>
    /// Any position other than Right uses the Left stand-up clip.
    /// </summary>
    private void MakeBirdStand()
    {
        if (mStateBirdScreenPosition == CHARACTER_POSITION_ENUM.Right)
        {
            mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
            mBirdGAFMovieClip.setSequence("BM_idle_1_Up");
        }
        else
        {
            mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
            mBirdGAFMovieClip.setSequence("BM_Idle3_Up");
        }
    }

    /// <summary>
    /// Any position other than Left or Center uses the Right stand-up clip. The hero's stand-up
    /// handlers consume the pending flags.
    /// </summary>
    private void MakeHeroStand()
    {
        if (mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Left)
        {
            mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
            mHeroGAFMovieClip.setSequence("hero_idle3_up");
        }
        else if (mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Center)
        {
            mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
            mHeroGAFMovieClip.setSequence("hero_idle2_up");
        }
        else
        {
            mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.None;
            mHeroGAFMovieClip.setSequence("idle_1_up");
        }
    }

    /// <summary>
    /// Shows the bird hotspot for the bird's side without a full Idle refresh; a position other
    /// than Left shows the Right hotspot.
    /// </summary>
    private void ActiveBird()
    {
        if (mStateBirdScreenPosition == CHARACTER_POSITION_ENUM.Left)
        {
            mUIBirdIdleLeft.SetActive(true);
        }
        else
        {
            mUIBirdIdleRight.SetActive(true);
        }
    }

    /// <summary>
    /// Shows only the hotspot at the hero's current position.
    /// </summary>
    private void ActiveHero()
    {
        if (mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Left)
        {
            mUIHeroIdleLeft.SetActive(true);
        }
        else if (mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Center)
        {
            mUIHeroIdleCenter.SetActive(true);
        }
        else if (mStateHeroScreenPosition == CHARACTER_POSITION_ENUM.Right)
        {
            mUIHeroIdleRight.SetActive(true);
        }

    }

    /// <summary>
    /// Returns the first unfinished goal in order: take the key, close the horse, ride the rodeo.
    /// For example, with the key out and the horse still open it returns SCREEN_43_HORSE_CLOSED;
    /// once all three are done it returns 0.
    /// </summary>
    public override int GetPicHintIndex(bool activated)
    {
        int hintIndex = 0;
        if (!GameManager.Instance.screen43State.keyIsOut)
        {
            hintIndex = HintsManager.SCREEN_43_TAKE_KEY;
        }
        else if (!GameManager.Instance.screen43State.horseIsClosed)
        {
            hintIndex = HintsManager.SCREEN_43_HORSE_CLOSED;
        }
        else if (!GameManager.Instance.screen43State.heroRodeoAtLeastOnce)
        {
            hintIndex = HintsManager.SCREEN_43_HERO_RODEO;
        }
        return hintIndex;
    }
}
