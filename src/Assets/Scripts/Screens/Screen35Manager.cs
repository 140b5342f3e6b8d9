/*
 * Runs one interactive scene: a hero, a fisherman, a fish clip, a fishing rope and a cable, all
 * animated with GAF baked clips, plus a sixteen-TV memory game that starts once the cable is
 * connected. Start caches the scene objects and subscribes to the stop events of the hero and
 * fisherman clips. Those handlers move the SetState machine forward, because each non-idle state
 * only starts a one-shot sequence and waits for it to end. Clicks arrive through OnUIPress, which
 * either enters a state directly or first walks the hero to the right idle spot and sets a pending
 * flag that the idle state then consumes. Progress is kept in GameManager's per-screen state
 * objects, so OnStartScreen rebuilds the scene from them on each entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GAF.Core;

/// <summary>
/// Screen script derived from ScreenBaseScript. mBackgroundImage and the hint, ongoing-animation
/// and screen-finished calls used below are not declared in this class, so they come from the base.
/// </summary>
public class Screen35Manager : ScreenBaseScript
{
    //
    // Class methods
    //
    private void Start()
    {
        mScreenIndex = 36;

        InitBaseScript();

        // Every lookup here uses GameObject.Find with an exact scene name. If an object is renamed
        // or inactive, Find returns null and the first SetActive or GetComponent call on that
        // field throws.
        mUICableImage = GameObject.Find("UI_35CableImage");
        mUIGoWaterImage = GameObject.Find("UI_35GoWaterImage");
        mUIFishermanImage = GameObject.Find("UI_35FishermanImage");
        mUIIdle1Image = GameObject.Find("UI_35Idle1Image");
        mUIIdle2Image = GameObject.Find("UI_35Idle2Image");
        mUIOutLeftImage = GameObject.Find("UI_AL35OutLeftImage");
        mUIOutLeftAfterWinGame = GameObject.Find("UI_AL35OutLeftAfterWinGameImage");
        mUIConnectCableImage = GameObject.Find("UI_35ConnectCableImage");
        mUIFishImage = GameObject.Find("UI_35FishImage");
        mCableOffImage = GameObject.Find("CableOff");
        mCableOnImage = GameObject.Find("CableOn");
        // The floating TVs carry the failure marks that CloseCards lights up, one mark per failed
        // pair.
        mFlotingTV1Script = GameObject.Find("FloatingTV1").GetComponent<Screen35FloatingTVScript>();
        mFlotingTV2Script = GameObject.Find("FloatingTV2").GetComponent<Screen35FloatingTVScript>();
        mFlotingTV3Script = GameObject.Find("FloatingTV3").GetComponent<Screen35FloatingTVScript>();
        mFlotingTV4Script = GameObject.Find("FloatingTV4").GetComponent<Screen35FloatingTVScript>();

        // Index i is loaded from "TVGame/tv_pic_000" + i. With NUMBER_OF_PIC_TYPES_IN_TV_GAME = 9
        // that gives ten sprites, indices 0 to 9. Card values from StartTVPicGame run from 2 to 9,
        // so they stay inside this array.
        mTVGameSprites = new Sprite[NUMBER_OF_PIC_TYPES_IN_TV_GAME + 1];
        for (int i = 0; i < NUMBER_OF_PIC_TYPES_IN_TV_GAME + 1; i++)
        {
            mTVGameSprites[i] = Resources.Load<Sprite>("TVGame/tv_pic_000" + i);
        }
        mTVGameXBlack = Resources.Load<Sprite>("TVGame/tv_x_0001");
        mTVGameXWhite = Resources.Load<Sprite>("TVGame/tv_x_0002");
        mTVGameScripts = new Screen35TVScript[NUMBER_OF_TVS_IN_GAME];
        mTVGameButtons = new GameObject[NUMBER_OF_TVS_IN_GAME];
        // Every TV starts closed and every TV button starts hidden, so nothing in the memory game
        // can be pressed until StartTVPicGame enables the buttons.
        for (int i = 0; i < NUMBER_OF_TVS_IN_GAME; i++)
        {
            // Scene objects are numbered from one: "TV1Pic" and "DT_ns35_TV1Image" go to array
            // slot 0, and "TV16Pic" goes to slot 15.
            mTVGameScripts[i] = GameObject.Find("TV" + (i + 1) + "Pic").GetComponent<Screen35TVScript>();
            mTVGameScripts[i].CloseTV();
            mTVGameButtons[i] = GameObject.Find("DT_ns35_TV" + (i + 1) + "Image");
            mTVGameButtons[i].SetActive(false);
        }

        mHeroGAFMovieClip = GameObject.Find("hero35_baked").GetComponent<GAFBakedMovieClip>();
        mFishermanGAFMovieClip = GameObject.Find("fisherman35a_baked").GetComponent<GAFBakedMovieClip>();
        mFishGAFMovieClip = GameObject.Find("fish35a_baked").GetComponent<GAFBakedMovieClip>();
        mFishingpopGAFMovieClip = GameObject.Find("fishingRop35_baked").GetComponent<GAFBakedMovieClip>();
        mCableGAFMovieClip = GameObject.Find("cable35_baked").GetComponent<GAFBakedMovieClip>();

        // The fisherman's one-shot sequences drive the fish-catching part of the flow, and the
        // handler reads which sequence just ended. Looping sequences set with Loop are not
        // expected to raise this event.
        mFishermanGAFMovieClip.on_stop_play += (GAFInternal.Core.IGAFMovieClip movieClip) => {
            string lSequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            // A catch has finished. The hooked fish is consumed in screen38's state, and the local
            // count of fish on the pile goes up by one.
            if (lSequenceName == "fishing1" || lSequenceName == "fishing2")
            {
                Singleton<GameManager>.Instance.screen38State.fishOnHook = false;
                Singleton<GameManager>.Instance.screen38State.fishGone = true;

                // The count and the fish clip move together. "fishing2" is chosen only when the
                // count was 0, so it goes 0→1 and shows "fish". "fishing1" is chosen when the
                // count was 1, so it goes 1→2 and shows "2fish".
                Singleton<GameManager>.Instance.screen35State.fishTVCount++;
                mFishingpopGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                mFishingpopGAFMovieClip.setSequence("idle1", false);
                mFishingpopGAFMovieClip.GetComponent<Renderer>().enabled = true;
                mFishGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mFishGAFMovieClip.setSequence(lSequenceName == "fishing1" ? "2fish" : "fish", true);
                mFishermanGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                mFishermanGAFMovieClip.setSequence("idle", false);
                // Returns to the idle spot that was stored when the talk sequence ended. During
                // the catch the state stayed TalkFisherman, so no hotspot could start another
                // action.
                SetState(mStateNextStateAfterFishermanGotFish);
            }
            else if (lSequenceName == "talk1_fish" || lSequenceName == "talk2_fish")
            {
                // A talk sequence with the line out has finished, so the rope clip is hidden. The
                // anchor check comes first and wins when both screen38 flags are set.
                mFishingpopGAFMovieClip.GetComponent<Renderer>().enabled = false;
                if (Singleton<GameManager>.Instance.screen38State.anchorHooked)
                {
                    // Once stuck, the fisherman loops "idle_fishing" on this entry and on every
                    // later one, his hotspot stays hidden, and HandleFish switches from "go_fish1"
                    // to taking fish from the pile.
                    Singleton<GameManager>.Instance.screen35State.fishermanIsStuck = true;
                    mFishermanGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                    mFishermanGAFMovieClip.setSequence("idle_fishing", true);
                    // "talk1_fish" is only started from IdleRight and "talk2_fish" from any other
                    // state, so the hero goes back to where the talk began.
                    SetState(lSequenceName == "talk1_fish" ? SCREEN_STATE.IdleRight : SCREEN_STATE.IdleCenter);
                }
                else if (Singleton<GameManager>.Instance.screen38State.fishOnHook)
                {
                    // The catch animation depends on how many fish are already on the pile. The
                    // fishing1/fishing2 handler above then raises the count.
                    if (Singleton<GameManager>.Instance.screen35State.fishTVCount == 0)
                    {
                        mFishermanGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mFishermanGAFMovieClip.setSequence("fishing2", true);
                    }
                    else if (Singleton<GameManager>.Instance.screen35State.fishTVCount == 1)
                    {
                        mFishermanGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mFishermanGAFMovieClip.setSequence("fishing1", true);
                    }

                    Singleton<AudioManager>.Instance.PlaySound(Singleton<GameManager>.Instance.screen35State.fishTVCount == 0 ?
                        AudioManager.Sound_s35_fishing2 : AudioManager.Sound_s35_fishing1);

                    // No SetState here: the screen stays in TalkFisherman until "fishing1" or
                    // "fishing2" ends, and that handler reads this field to pick the idle state.
                    mStateNextStateAfterFishermanGotFish = (lSequenceName == "talk1_fish") ? SCREEN_STATE.IdleRight : SCREEN_STATE.IdleCenter;
                }
            }
        };

        // Almost every hero sequence is one-shot, and its end moves the screen to the next state
        // or finishes the screen. Sequences that are not listed here, such as the looping idles,
        // change nothing when they stop.
        mHeroGAFMovieClip.on_stop_play += (GAFInternal.Core.IGAFMovieClip movieClip) => {
            string lSequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            // Start the fisherman's idle loop here because on the entry from Top his "open"
            // sequence was one-shot.
            if (lSequenceName == "open")
            {
                mFishermanGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                mFishermanGAFMovieClip.setSequence("idle", true);

                SetState(SCREEN_STATE.IdleRight);
            }
            else if (lSequenceName == "water_idle1")
            {
                SetState(SCREEN_STATE.IdleRight);
            }
            else if (lSequenceName == "out_idle2")
            {
                // Ends the looping walk sound that OpenAnimation starts when entering from Left.
                Singleton<AudioManager>.Instance.StopGeneralSound();
                SetState(SCREEN_STATE.IdleCenter);
            }
            else if (lSequenceName == "go_fish1")
            {
                SetState(SCREEN_STATE.IdleCenter);
            }
            else if (lSequenceName == "take_fish1" || lSequenceName == "take_fish2")
            {
                // The first fish taken gives S35_Fish1 and any later one gives S35_Fish2. This
                // depends only on whether S35_Fish1 is held, not on the pile count.
                if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S35_Fish1))
                {
                    Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S35_Fish2);
                }
                else
                {
                    Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S35_Fish1);
                }

                // The pile shrinks by one. IdleCenter calls HandleFishState, which then shows
                // "fish" or "no_fish" for the new count.
                Singleton<GameManager>.Instance.screen35State.fishTVCount--;
                SetState(SCREEN_STATE.IdleCenter);
            }
            else if (lSequenceName == "take_cable")
            {
                // tookCable hides the cable hotspot in both idle states and the cable clip on
                // later entries. It also moves GetPicHintIndex on to the connect-cable hint.
                Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S35_Cable);
                Singleton<GameManager>.Instance.screen35State.tookCable = true;

                SetState(SCREEN_STATE.IdleRight);
            }
            else if (lSequenceName == "go_water1")
            {
                SetState(SCREEN_STATE.IdleRight);
            }
            else if (lSequenceName == "go_water2")
            {
                // The diving exit (only reached with screen37State.tookMask). Screen 38 is told
                // the hero arrives from the top.
                Singleton<GameManager>.Instance.screen38State.enterFrom = GameManager.Screen38State.EnterFromEnum.Top;

                // On the first dive only, this screen's and screen 36's cable and mini-game flags
                // are copied into savingPointInfo before the screen-finished event is sent with
                // true.
                if (Singleton<GameManager>.Instance.screen38State.firstTimeOnScreen)
                {
                    Singleton<GameManager>.Instance.playerData.savingPointInfo.screen35CableIsConnected = Singleton<GameManager>.Instance.screen35State.cableIsConnected;
                    Singleton<GameManager>.Instance.playerData.savingPointInfo.screen35TookCable = Singleton<GameManager>.Instance.screen35State.tookCable;
                    Singleton<GameManager>.Instance.playerData.savingPointInfo.screen35WonMemoryGame = Singleton<GameManager>.Instance.screen35State.wonTVGame;
                    Singleton<GameManager>.Instance.playerData.savingPointInfo.screen36CableIsConnected = Singleton<GameManager>.Instance.screen36State.cableIsConnected;
                    Singleton<GameManager>.Instance.playerData.savingPointInfo.screen36WonSimonGame = Singleton<GameManager>.Instance.screen36State.wonSimonGame;

                    SendScreenFinishedEvent(true, 39, false);
                }
                else
                {
                    SendScreenFinishedEvent(false, 39, false);
                }
            }
            else if (lSequenceName == "talk1")
            {
                SetState(SCREEN_STATE.IdleRight);
            }
            else if (lSequenceName == "talk2")
            {
                SetState(SCREEN_STATE.IdleCenter);
            }
            else if (lSequenceName == "idle2_idle1")
            {
                SetState(SCREEN_STATE.IdleRight);
            }
            else if (lSequenceName == "idle1_idle2")
            {
                SetState(SCREEN_STATE.IdleCenter);
            }
            else if (lSequenceName == "idle1_out" || lSequenceName == "idle2_out")
            {
                Singleton<AudioManager>.Instance.StopGeneralSound();
                // Leaving to the left. Screen 36 is told the hero enters from its right side, and
                // the event passes -1 and true in place of a screen number.
                Singleton<GameManager>.Instance.screen36State.enterFrom = GameManager.Screen36State.EnterFromEnum.Right;
                SendScreenFinishedEvent(false, -1, true);
            }
            else if (lSequenceName == "cable")
            {
                // cableIsConnected is set only when the hero's "cable" sequence ends. The TV
                // cascade was already started from the ConnectCable state, so the TVs begin
                // opening before this flag is set.
                Singleton<GameManager>.Instance.screen35State.cableIsConnected = true;
                mCableOnImage.SetActive(true);
                SetState(SCREEN_STATE.IdleCenter);
            }
        };

        // Both arrays are indexed by TV slot: the card value of each TV, and whether it is
        // currently face-up.
        mTVGameCards = new int[NUMBER_OF_TVS_IN_GAME];
        mTVGameOpenTV = new bool[NUMBER_OF_TVS_IN_GAME];

        // Pending flags start cleared so the first idle state does not chain into a stale action.
        mPendingTakeCable = false;
        mStatePendingHandleFish = false;
        mStatePendingConnectCable = false;
        mStatePendingGoWater = false;

        StartCommon();
    }

    /// <summary>
    /// Called each time the screen is entered. It rebuilds visuals from the persisted
    /// screen35/36/38 state and then starts OpenAnimation, whose end puts the hero into an idle
    /// state.
    /// </summary>
    public override void OnStartScreen()
    {
        HandleMarksOnUI();
        TurnOffAllMarks();
        mBackgroundImage.SetActive(true);

        // Exactly one of the two cable images is active, chosen by the persisted connection flag.
        mCableOffImage.SetActive(!Singleton<GameManager>.Instance.screen35State.cableIsConnected);
        mCableOnImage.SetActive(Singleton<GameManager>.Instance.screen35State.cableIsConnected);
        // Each of the three floating TVs gets its own offset (0, 0.3 and 0.7), and their X marks
        // are turned off.
        mFlotingTV1Script.SetMoveOffset(0);
        mFlotingTV2Script.SetMoveOffset(0.3f);
        mFlotingTV3Script.SetMoveOffset(0.7f);
        mFlotingTV1Script.SetXEnabled(false);
        mFlotingTV2Script.SetXEnabled(false);
        mFlotingTV3Script.SetXEnabled(false);
        // Sets the fish clip from fishTVCount before the hero appears.
        HandleFishState();
        if (Singleton<GameManager>.Instance.screen35State.tookCable)
        {
            // Once the cable is taken, its clip stays hidden on every later entry.
            mCableGAFMovieClip.GetComponent<Renderer>().enabled = false;
        }

        if (Singleton<GameManager>.Instance.screen35State.fishermanIsStuck)
        {
            mFishermanGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
            mFishermanGAFMovieClip.setSequence("idle_fishing", true);
            mFishingpopGAFMovieClip.GetComponent<Renderer>().enabled = false;
        }
        else
        {
            mFishermanGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
            mFishermanGAFMovieClip.setSequence("idle", true);
        }

        // The rope shows "idle2" while anything is hooked on screen 38 and "idle1" otherwise. The
        // talk handler checks the same two flags when it picks the fishing branch.
        if (Singleton<GameManager>.Instance.screen38State.anchorHooked ||
            Singleton<GameManager>.Instance.screen38State.fishOnHook)
        {
            mFishingpopGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
            mFishingpopGAFMovieClip.setSequence("idle2", false);
        }
        else
        {
            mFishingpopGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
            mFishingpopGAFMovieClip.setSequence("idle1", false);
        }

        // Analytics, the screen timer and the enter flow event run only on the first entry,
        // because the flag is cleared first.
        if (Singleton<GameManager>.Instance.screen35State.firstTimeOnScreen)
        {
            Singleton<GameManager>.Instance.screen35State.firstTimeOnScreen = false;

            Singleton<AnalyticsUtils>.Instance.SendScreenEvent(this.gameObject.name);

            Singleton<GameManager>.Instance.screenTimeCounter = Time.time;

            SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN35__ENTER, 0L);
        }

        // A won game is shown as its solution on TVs 5, 7, 9 and 11, the same four that
        // ShowTVGameWinSequence reveals. An unfinished game is not resumed: its cards are dealt
        // again.
        if (Singleton<GameManager>.Instance.screen35State.cableIsConnected)
        {
            if (Singleton<GameManager>.Instance.screen35State.wonTVGame)
            {
                mTVGameScripts[5].ShowSlution();
                mTVGameScripts[7].ShowSlution();
                mTVGameScripts[9].ShowSlution();
                mTVGameScripts[11].ShowSlution();
            }
            else
            {
                // Fast re-open with 0.01 s steps and no initial wait. It ends in StartTVPicGame,
                // so the fails, successes and card layout from any earlier visit are reset.
                StartCoroutine(CableConnected(true, false));
            }
        }

        // Background music is (re)started only for entries from Bottom or Top. An entry from Left
        // keeps whatever is playing.
        if (Singleton<GameManager>.Instance.screen35State.enterFrom == GameManager.Screen35State.EnterFromEnum.Bottom ||
            Singleton<GameManager>.Instance.screen35State.enterFrom == GameManager.Screen35State.EnterFromEnum.Top)
        {
            Singleton<AudioManager>.Instance.PlayBackgroundMusicScreen(-1, 1f, true);
        }

        // Every entry path goes through OpenAnimation. The handler for its hero sequence then sets
        // IdleRight or IdleCenter.
        SetState(SCREEN_STATE.OpenAnimation);
    }

    public override void OnPrepareToCloseScreen()
    {
        base.OnPrepareToCloseScreen();
    }

    /// <summary>
    /// Maps the pile count to a looping clip: 0 "no_fish", 1 "fish", 2 "2fish". Any other count
    /// leaves the clip unchanged.
    /// </summary>
    private void HandleFishState()
    {
        if (Singleton<GameManager>.Instance.screen35State.fishTVCount == 0)
        {
            mFishGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
            mFishGAFMovieClip.setSequence("no_fish", true);
        }
        else if (Singleton<GameManager>.Instance.screen35State.fishTVCount == 1)
        {
            mFishGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
            mFishGAFMovieClip.setSequence("fish", true);
        }
        else if(Singleton<GameManager>.Instance.screen35State.fishTVCount == 2)
        {
            mFishGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
            mFishGAFMovieClip.setSequence("2fish", true);
        }
    }

    /// <summary>
    /// Turns the TVs on in overlapping waves and then deals a new game. With firstTime true there
    /// is an initial wait first (4.5 s, or 0.01 s when turnOnFast). Then come nine waits of
    /// TVS_OPEN_DELAY (0.05 s) or 0.01 s each. The slow first-time run therefore takes about 4.5 +
    /// 9 × 0.05 = 4.95 s before StartTVPicGame.
    /// </summary>
    IEnumerator CableConnected(bool turnOnFast, bool firstTime)
    {
        if (firstTime)
        {
            yield return new WaitForSeconds(turnOnFast ? 0.01f : 4.5f);
        }
        // In each wave the next TVs open on picture 0, and the TVs opened in the wave before are
        // switched to picture 1, the face-down look used between turns.
        mTVGameScripts[0].OpenTVAndSetPicIndexZero();
        mTVGameScripts[1].OpenTVAndSetPicIndexZero();
        mTVGameScripts[2].OpenTVAndSetPicIndexZero();
        yield return new WaitForSeconds(turnOnFast ? 0.01f : TVS_OPEN_DELAY);
        mTVGameScripts[3].OpenTVAndSetPicIndexZero();
        mTVGameScripts[4].OpenTVAndSetPicIndexZero();
        mTVGameScripts[5].OpenTVAndSetPicIndexZero();

        mTVGameScripts[0].SetPicIndex(1, true);
        mTVGameScripts[1].SetPicIndex(1, true);
        mTVGameScripts[2].SetPicIndex(1, true);
        yield return new WaitForSeconds(turnOnFast ? 0.01f : TVS_OPEN_DELAY);
        mTVGameScripts[6].OpenTVAndSetPicIndexZero();
        mTVGameScripts[7].OpenTVAndSetPicIndexZero();

        mTVGameScripts[3].SetPicIndex(1, true);
        mTVGameScripts[4].SetPicIndex(1, true);
        mTVGameScripts[5].SetPicIndex(1, true);
        yield return new WaitForSeconds(turnOnFast ? 0.01f : TVS_OPEN_DELAY);
        mTVGameScripts[8].OpenTVAndSetPicIndexZero();
        mTVGameScripts[9].OpenTVAndSetPicIndexZero();

        mTVGameScripts[6].SetPicIndex(1, true);
        mTVGameScripts[7].SetPicIndex(1, true);
        yield return new WaitForSeconds(turnOnFast ? 0.01f : TVS_OPEN_DELAY);
        mTVGameScripts[10].OpenTVAndSetPicIndexZero();
        mTVGameScripts[11].OpenTVAndSetPicIndexZero();

        mTVGameScripts[8].SetPicIndex(1, true);
        mTVGameScripts[9].SetPicIndex(1, true);
        yield return new WaitForSeconds(turnOnFast ? 0.01f : TVS_OPEN_DELAY);
        mTVGameScripts[12].OpenTVAndSetPicIndexZero();

        mTVGameScripts[10].SetPicIndex(1, true);
        mTVGameScripts[11].SetPicIndex(1, true);
        yield return new WaitForSeconds(turnOnFast ? 0.01f : TVS_OPEN_DELAY);
        mTVGameScripts[13].OpenTVAndSetPicIndexZero();

        mTVGameScripts[12].SetPicIndex(1, true);
        yield return new WaitForSeconds(turnOnFast ? 0.01f : TVS_OPEN_DELAY);
        mTVGameScripts[14].OpenTVAndSetPicIndexZero();

        mTVGameScripts[13].SetPicIndex(1, true);
        yield return new WaitForSeconds(turnOnFast ? 0.01f : TVS_OPEN_DELAY);
        mTVGameScripts[15].OpenTVAndSetPicIndexZero();

        mTVGameScripts[14].SetPicIndex(1, true);
        yield return new WaitForSeconds(turnOnFast ? 0.01f : TVS_OPEN_DELAY);
        mTVGameScripts[15].SetPicIndex(1, true);
        // Buttons become pressable only here, after all sixteen TVs show picture 1.
        StartTVPicGame();
    }

    /// <summary>
    /// The single place that changes mState. Each case starts the visuals for the new state. mState
    /// still holds the old state inside the switch, so cases can branch on where the hero came
    /// from.
    /// </summary>
    private void SetState(SCREEN_STATE newState)
    {
        // Asking for the current state again does nothing, so no animation restarts and no pending
        // state chains.
        if (mState != newState)
        {
            Debug.Log("Screen state from: " + mState + " to: " + newState);
            // Idle states may choose a follow-up action here. It runs only after mState has been
            // updated, so the follow-up sees the idle state as its origin.
            SCREEN_STATE lPendingNextState = SCREEN_STATE.None;
            switch (newState)
            {
                // Each entry side has its own hero sequence. On the Top entry the fisherman also
                // plays "open", and the hero's "open" end later puts him back on his idle loop.
                case SCREEN_STATE.OpenAnimation:
                    ShowONGoingAnimation();
                    if (Singleton<GameManager>.Instance.screen35State.enterFrom == GameManager.Screen35State.EnterFromEnum.Top)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("open", true);
                        mFishermanGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mFishermanGAFMovieClip.setSequence("open", true);

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s35_open);

                    }
                    else if (Singleton<GameManager>.Instance.screen35State.enterFrom == GameManager.Screen35State.EnterFromEnum.Left)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("out_idle2", true);

                        Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_hero_walk, true);
                    }
                    else if (Singleton<GameManager>.Instance.screen35State.enterFrom == GameManager.Screen35State.EnterFromEnum.Bottom)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("water_idle1", true);

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s35_waterIdle);
                    }
                    break;
                // Right-hand idle spot. Hotspots are enabled to match progress, and the
                // move-to-center hotspot (mUIIdle2Image) is offered here.
                case SCREEN_STATE.IdleRight:
                    HideOnGoingAnimation();
                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                    mHeroGAFMovieClip.setSequence("idle1", true);

                    // The two leave-left hotspots are mutually exclusive, chosen by wonTVGame, and
                    // both lead to GoOutLet. The fish hotspot appears only while the pile has at
                    // least one fish.
                    mUICableImage.SetActive(!Singleton<GameManager>.Instance.screen35State.tookCable);
                    mUIGoWaterImage.SetActive(true);
                    mUIFishermanImage.SetActive(!Singleton<GameManager>.Instance.screen35State.fishermanIsStuck);
                    mUIIdle2Image.SetActive(true);
                    mUIOutLeftImage.SetActive(!Singleton<GameManager>.Instance.screen35State.wonTVGame);
                    mUIOutLeftAfterWinGame.SetActive(Singleton<GameManager>.Instance.screen35State.wonTVGame);
                    mUIFishImage.SetActive(Singleton<GameManager>.Instance.screen35State.fishTVCount > 0);
                    mUIConnectCableImage.SetActive(!Singleton<GameManager>.Instance.screen35State.cableIsConnected);
                    // Both flags are checked. If both are set, GoWater overwrites TakeCable, and
                    // the cable flag is still cleared.
                    if (mPendingTakeCable)
                    {
                        mPendingTakeCable = false;
                        lPendingNextState = SCREEN_STATE.TakeCable;
                    }
                    if (mStatePendingGoWater)
                    {
                        mStatePendingGoWater = false;
                        lPendingNextState = SCREEN_STATE.GoWater;
                    }
                    break;
                // Center idle spot. The fish clip and the fisherman are refreshed because a catch
                // or a take may have just changed the count or the stuck flag.
                case SCREEN_STATE.IdleCenter:
                    HideOnGoingAnimation();
                    HandleFishState();
                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                    mHeroGAFMovieClip.setSequence("idle2", true);

                    if (Singleton<GameManager>.Instance.screen35State.fishermanIsStuck)
                    {
                        mFishermanGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                        mFishermanGAFMovieClip.setSequence("idle_fishing", true);
                        mFishingpopGAFMovieClip.GetComponent<Renderer>().enabled = false;
                    }
                    else
                    {
                        mFishermanGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                        mFishermanGAFMovieClip.setSequence("idle", true);
                    }
                    mUICableImage.SetActive(!Singleton<GameManager>.Instance.screen35State.tookCable);
                    mUIConnectCableImage.SetActive(!Singleton<GameManager>.Instance.screen35State.cableIsConnected);
                    mUIFishermanImage.SetActive(!Singleton<GameManager>.Instance.screen35State.fishermanIsStuck);
                    mUIIdle1Image.SetActive(true);
                    mUIOutLeftImage.SetActive(!Singleton<GameManager>.Instance.screen35State.wonTVGame);
                    mUIOutLeftAfterWinGame.SetActive(Singleton<GameManager>.Instance.screen35State.wonTVGame);
                    mUIFishImage.SetActive(Singleton<GameManager>.Instance.screen35State.fishTVCount > 0);
                    mUIGoWaterImage.SetActive(true);
                    // Same rule as IdleRight: if both flags are set, ConnectCable wins and
                    // HandleFish is dropped.
                    if (mStatePendingHandleFish)
                    {
                        mStatePendingHandleFish = false;
                        lPendingNextState = SCREEN_STATE.HandleFish;
                    }
                    if (mStatePendingConnectCable)
                    {
                        mStatePendingConnectCable = false;
                        lPendingNextState = SCREEN_STATE.ConnectCable;
                    }
                    break;
                // The hero and cable clips play "take_cable" together. The hero's end event adds
                // the item and returns to IdleRight.
                case SCREEN_STATE.TakeCable:
                    ShowONGoingAnimation();

                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("take_cable", true);

                    mCableGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mCableGAFMovieClip.setSequence("take_cable", true);

                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s35_takeCable);
                    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN35__TAKE_CABLE, 0L);
                    break;

                // With screen37's mask the hero plays "go_water2", whose end leaves the screen.
                // Without it, "go_water1" ends back in IdleRight.
                case SCREEN_STATE.GoWater:
                    ShowONGoingAnimation();
                    if (Singleton<GameManager>.Instance.screen37State.tookMask)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("go_water2", true);
                    }
                    else
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("go_water1", true);
                    }
                    Singleton<AudioManager>.Instance.PlaySound(Singleton<GameManager>.Instance.screen37State.tookMask ?
                        AudioManager.Sound_s35_goWater2 : AudioManager.Sound_s35_goWater1);
                    break;

                // mState is still the previous state here. Only an IdleRight origin plays the
                // "talk1" variants and every other origin plays "talk2". The "_fish" variants are
                // used while anything is hooked on screen 38.
                case SCREEN_STATE.TalkFisherman:
                    ShowONGoingAnimation();
                    if (mState == SCREEN_STATE.IdleRight)
                    {
                        if (Singleton<GameManager>.Instance.screen38State.anchorHooked ||
                       Singleton<GameManager>.Instance.screen38State.fishOnHook)
                        {
                            mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                            mHeroGAFMovieClip.setSequence("talk1_fish", true);
                            mFishermanGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                            mFishermanGAFMovieClip.setSequence("talk1_fish", true);
                            Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s35_take_1_fish);
                        }
                        else
                        {
                            mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                            mHeroGAFMovieClip.setSequence("talk1", true);
                            mFishermanGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                            mFishermanGAFMovieClip.setSequence("talk1", true);
                        }
                    }
                    else
                    {
                        if (Singleton<GameManager>.Instance.screen38State.anchorHooked ||
                Singleton<GameManager>.Instance.screen38State.fishOnHook)
                        {
                            mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                            mHeroGAFMovieClip.setSequence("talk2_fish", true);
                            mFishermanGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                            mFishermanGAFMovieClip.setSequence("talk2_fish", true);

                            Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s35_take_2_fish);
                        }
                        else
                        {
                            mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                            mHeroGAFMovieClip.setSequence("talk2", true);
                            mFishermanGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                            mFishermanGAFMovieClip.setSequence("talk2", true);
                        }
                    }
                    break;
                // Walk from center to right. The hero's "idle2_idle1" end sets IdleRight, and that
                // may then run a pending action.
                case SCREEN_STATE.GoToIdle1:
                    ShowONGoingAnimation();

                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("idle2_idle1", true);

                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s35_idle2_idle1);
                    break;
                case SCREEN_STATE.GoToIdle2:
                    ShowONGoingAnimation();

                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("idle1_idle2", true);

                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s35_idle1_idle2);
                    break;
                // Exit walk chosen by origin. From a state that is neither idle spot, no sequence
                // starts, so no end event arrives to finish the screen.
                case SCREEN_STATE.GoOutLet:
                    ShowONGoingAnimation();
                    if (mState == SCREEN_STATE.IdleRight)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("idle1_out", true);

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s35_idle1_out);
                    }
                    else
                    {
                        if (mState == SCREEN_STATE.IdleCenter)
                        {
                            mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                            mHeroGAFMovieClip.setSequence("idle2_out", true);

                            Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_hero_walk, true);
                        }
                    }
                    break;
                // The TV cascade starts now with its 4.5 s lead-in, while the hero's "cable"
                // sequence plays. The connected flag is set when that sequence ends.
                case SCREEN_STATE.ConnectCable:
                    ShowONGoingAnimation();
                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("cable", true);

                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s35_cable);
                    mCableOffImage.SetActive(false);

                    StartCoroutine(CableConnected(false, true));
                    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN35__CONNECT_CABLE, 0L);
                    break;
                // If the fisherman is stuck, the hero takes a fish from the pile: "take_fish2"
                // when two are there, else "take_fish1". The analytics event is chosen by the same
                // count. Otherwise the hero and fisherman play "go_fish1", which ends back in
                // IdleCenter.
                case SCREEN_STATE.HandleFish:
                    ShowONGoingAnimation();
                    if (Singleton<GameManager>.Instance.screen35State.fishermanIsStuck)
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence(Singleton<GameManager>.Instance.screen35State.fishTVCount == 2 ? "take_fish2" : "take_fish1", true);

                        mFishGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mFishGAFMovieClip.setSequence(Singleton<GameManager>.Instance.screen35State.fishTVCount == 2 ? "take_fish2" : "take_fish1", true);

                        Singleton<AudioManager>.Instance.PlaySound(Singleton<GameManager>.Instance.screen35State.fishTVCount == 2 ?
                            AudioManager.Sound_s35_takeFish2 : AudioManager.Sound_s35_takeFish1);

                        SendGameFlowEventWithCheck(Singleton<GameManager>.Instance.screen35State.fishTVCount == 2 ?
                            AnalyticsUtils.FLOW__SCREEN35__TAKE_TV1 : AnalyticsUtils.FLOW__SCREEN35__TAKE_TV2, 0L);
                    }
                    else
                    {
                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mHeroGAFMovieClip.setSequence("go_fish1", true);

                        mFishermanGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
                        mFishermanGAFMovieClip.setSequence("go_fish1", true);

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s35_goFish1);
                    }
                    break;
            }
            // Updated after the switch so cases can read the old state. It is set before the hint
            // checks and before the pending recursion, so both see the new state.
            mState = newState;

            CheckPicHintActivation();
            CheckBHintActivation();

            // The recursive call runs through the same equality guard. A pending action always
            // differs from the idle state it comes from, so it is never ignored.
            if (lPendingNextState != SCREEN_STATE.None)
            {
                SetState(lPendingNextState);
            }
        }
    }


    /// <summary>
    /// Hotspot dispatch. Actions tied to one idle spot are started directly when the hero is there.
    /// Otherwise a pending flag is set and the hero walks over first; the destination idle case
    /// consumes the flag.
    /// </summary>
    public override void OnUIPress(GameObject UIObject)
    {
        // Taking the cable belongs to the right spot: from center, walk with GoToIdle1 and take it
        // on arrival. From any other state TakeCable starts directly.
        if (UIObject.Equals(mUICableImage))
        {
            if (mState == SCREEN_STATE.IdleCenter)
            {
                mPendingTakeCable = true;
                SetState(SCREEN_STATE.GoToIdle1);
            }
            else
            {
                SetState(SCREEN_STATE.TakeCable);
            }
        }
        else if (UIObject.Equals(mUIGoWaterImage))
        {
            // Going into the water also starts from the right spot, so from any other state the
            // hero first walks there.
            if (mState == SCREEN_STATE.IdleRight)
            {
                SetState(SCREEN_STATE.GoWater);
            }
            else
            {
                mStatePendingGoWater = true;
                SetState(SCREEN_STATE.GoToIdle1);
            }
        }
        else if (UIObject.Equals(mUIFishermanImage))
        {
            SetState(SCREEN_STATE.TalkFisherman);
        }
        else if (UIObject.Equals(mUIIdle1Image))
        {
            SetState(SCREEN_STATE.GoToIdle1);
        }
        else if (UIObject.Equals(mUIIdle2Image))
        {
            SetState(SCREEN_STATE.GoToIdle2);
        }
        else if (UIObject.Equals(mUIOutLeftImage) || UIObject.Equals(mUIOutLeftAfterWinGame))
        {
            SetState(SCREEN_STATE.GoOutLet);
        }
        else if (UIObject.Equals(mUIConnectCableImage))
        {
            // Connecting the cable and handling fish belong to the center spot, so from elsewhere
            // the hero first walks there with GoToIdle2.
            if (mState == SCREEN_STATE.IdleCenter)
            {
                SetState(SCREEN_STATE.ConnectCable);
            }
            else
            {
                mStatePendingConnectCable = true;
                SetState(SCREEN_STATE.GoToIdle2);
            }
        }
        else if (UIObject.Equals(mUIFishImage))
        {
            if (mState == SCREEN_STATE.IdleCenter)
            {
                SetState(SCREEN_STATE.HandleFish);
            }
            else
            {
                mStatePendingHandleFish = true;
                SetState(SCREEN_STATE.GoToIdle2);
            }
        }
    }
    /// <summary>
    /// Entry point for the TV buttons. It passes the slot index 0–15 straight to the game logic.
    /// </summary>
    public void OnUITVGamePress(int index)
    {
        PlayTVGame(index);
    }

    /// <summary>
    /// Deals a fresh layout and resets all counters and the floating TVs' failure marks. It is only
    /// reached at the end of CableConnected, after every TV is on and face-down.
    /// </summary>
    private void StartTVPicGame()
    {
        mTVGameLastCardOpeded = -1;
        mTVGameNunOfFails = 0;
        mTVGameNumOfSuccess = 0;
        mFlotingTV1Script.ResetFail();
        mFlotingTV2Script.ResetFail();
        mFlotingTV3Script.ResetFail();

        // Builds the deck by inserting each card at a random position. Slot i gets value i / 2, so
        // i = 0,1 give 0 and i = 14,15 give 7: eight values, each exactly twice.
        List<int> lTVPicIndexes = new List<int>();
        for (int i = 0; i < NUMBER_OF_TVS_IN_GAME; i++)
        {
            if (i == 0)
            {
                lTVPicIndexes.Add(0);
            }
            else
            {
                // Unity's integer Random.Range excludes the max, so lSpot runs from 0 to Count and
                // a card can also be appended at the end.
                int lSpot = UnityEngine.Random.Range(0, lTVPicIndexes.Count + 1);
                lTVPicIndexes.Insert(lSpot, (i) / 2);
            }
        }
        for (int i = 0; i < NUMBER_OF_TVS_IN_GAME; i++)
        {
            // Values are offset by 2 so cards use sprite indices 2–9, which leaves 0 and 1 for the
            // flash and face-down pictures.
            mTVGameCards[i] = lTVPicIndexes[i] + 2;
            mTVGameOpenTV[i] = false;
        }
        TVGameSetButtonsEnable(true);
    }

    /// <summary>
    /// Memory-game turn logic. The first press of a pair is remembered in mTVGameLastCardOpeded (-1
    /// means none). The second press is compared by card value. Presses on TVs that are already
    /// face-up are ignored.
    /// </summary>
    private void PlayTVGame(int TVIndexPressed)
    {
        if (mTVGameOpenTV[TVIndexPressed] == false)
        {
            // The card is revealed on every accepted press, before the match check, so the second
            // card of a wrong pair is also shown before it is flipped back.
            mTVGameScripts[TVIndexPressed].SetPicDelayIndex(mTVGameCards[TVIndexPressed]);
            if (mTVGameLastCardOpeded == -1)
            {
                mTVGameLastCardOpeded = TVIndexPressed;
                mTVGameOpenTV[TVIndexPressed] = true;
            }
            else
            {
                mTVGameOpenTV[TVIndexPressed] = true;
                // Matched TVs keep mTVGameOpenTV true for the rest of the game, so they can never
                // be chosen again.
                if (mTVGameCards[TVIndexPressed] == mTVGameCards[mTVGameLastCardOpeded])
                {
                    mTVGameNumOfSuccess++;
                    // Eight matched pairs (16 / 2) win. The buttons are disabled, and SuccessCards
                    // chains into the win sequence.
                    if (mTVGameNumOfSuccess == NUMBER_OF_TVS_IN_GAME / 2)
                    {
                        Debug.Log("TV game won!!");
                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s35_memoryGameWon);
                        Singleton<GameManager>.Instance.screen35State.wonTVGame = true;
                        TVGameSetButtonsEnable(false);
                        StartCoroutine(SuccessCards(TVIndexPressed, mTVGameLastCardOpeded, true));
                        SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN35__WIN_TV_GAME, 0L);

                        Singleton<AnalyticsUtils>.Instance.SendTVMatchGameResult(mTVGameNumOfSuccess, true);
                    }
                    else
                    {
                        StartCoroutine(SuccessCards(TVIndexPressed, mTVGameLastCardOpeded, false));
                    }
                    // Cleared at once on a match, with the partner index handed to SuccessCards as
                    // a parameter, because the buttons stay enabled and the next press may start a
                    // new pair before that coroutine ends.
                    mTVGameLastCardOpeded = -1;
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s35_memoryGameWonPair);
                }
                else
                {
                    // On a mismatch the buttons are disabled and the remembered index is left set.
                    // CloseCards still needs it to flip the partner back and clears it at the end.
                    mTVGameNunOfFails++;
                    TVGameSetButtonsEnable(false);
                    StartCoroutine(CloseCards(TVIndexPressed));
                }

            }

        }
        else
        {
            Debug.Log("TV index " + TVIndexPressed + " is already open");
        }
    }

    /// <summary>
    /// Shows or hides all sixteen TV buttons together. It is the only gate against presses while
    /// cards are animating.
    /// </summary>
    private void TVGameSetButtonsEnable(bool bEnable)
    {
        for (int i = 0; i < NUMBER_OF_TVS_IN_GAME; i++)
        {
            mTVGameButtons[i].SetActive(bEnable);
        }
    }

    /// <summary>
    /// Win effect: all TVs flash between picture 0 and their current pictures, then go blank and
    /// close one by one 0.1 s apart. Finally TVs 5, 7, 9 and 11 show their solution 0.3 s apart.
    /// </summary>
    IEnumerator ShowTVGameWinSequence()
    {
        // The current pictures are saved first because the flashing overwrites them with picture
        // 0.
        int[] lPrevIndexes = new int[mTVGameScripts.Length];
        for (int i = 0; i < mTVGameScripts.Length; i++)
        {
            lPrevIndexes[i] = mTVGameScripts[i].GetCurrentIndex();
            mTVGameScripts[i].SetPicIndex(0, true);
        }
        yield return new WaitForSeconds(1.0f);
        for (int i = 0; i < mTVGameScripts.Length; i++)
        {
            mTVGameScripts[i].SetPicIndex(lPrevIndexes[i], true);
        }
        yield return new WaitForSeconds(0.1f);
        for (int i = 0; i < mTVGameScripts.Length; i++)
        {
            mTVGameScripts[i].SetPicIndex(0, true);
        }
        yield return new WaitForSeconds(0.1f);
        for (int i = 0; i < mTVGameScripts.Length; i++)
        {
            mTVGameScripts[i].SetPicIndex(lPrevIndexes[i], true);
        }
        yield return new WaitForSeconds(0.1f);
        for (int i = 0; i < mTVGameScripts.Length; i++)
        {
            mTVGameScripts[i].SetPicIndex(0, true);
        }
        yield return new WaitForSeconds(0.1f);
        for (int i = 0; i < mTVGameScripts.Length; i++)
        {
            mTVGameScripts[i].SetPicIndex(lPrevIndexes[i], true);
        }
        yield return new WaitForSeconds(0.1f);
        // Here the last blanking passes false as the second argument, unlike the flashing calls
        // above.
        for (int i = 0; i < mTVGameScripts.Length; i++)
        {
            mTVGameScripts[i].SetPicIndex(0, false);
        }
        for (int i = 0; i < mTVGameScripts.Length; i++)
        {
            mTVGameScripts[i].CloseTV();
            yield return new WaitForSeconds(0.1f);
        }
        yield return new WaitForSeconds(0.3f);

        mTVGameScripts[5].ShowSlution();
        yield return new WaitForSeconds(0.3f);
        mTVGameScripts[7].ShowSlution();
        yield return new WaitForSeconds(0.3f);
        mTVGameScripts[9].ShowSlution();
        yield return new WaitForSeconds(0.3f);
        mTVGameScripts[11].ShowSlution();
    }


    /// <summary>
    /// Mismatch handling: both TVs flash and return to face-down picture 1 and become pickable
    /// again. Then one more failure mark lights up, and after the sixth failure the whole game is
    /// dealt again.
    /// </summary>
    IEnumerator CloseCards(int TVIndexPressed)
    {
        // The sixth failure plays the game-failed sound and earlier ones play the pair-failed
        // sound. The counter was already raised in PlayTVGame, so the counts are 1–6 here.
        Singleton<AudioManager>.Instance.PlaySound(mTVGameNunOfFails == 6 ? AudioManager.Sound_s35_memoryGameFailed : AudioManager.Sound_s35_memoryGameFailedPair);

        int lpreviousIndex1 = mTVGameScripts[TVIndexPressed].GetCurrentIndex();
        int lpreviousIndex2 = mTVGameScripts[mTVGameLastCardOpeded].GetCurrentIndex();
        yield return new WaitForSeconds(0.3f);
        mTVGameScripts[TVIndexPressed].SetPicIndex(0, true);
        mTVGameScripts[mTVGameLastCardOpeded].SetPicIndex(0, true);
        yield return new WaitForSeconds(0.1f);
        mTVGameScripts[TVIndexPressed].SetPicIndex(lpreviousIndex1, true);
        mTVGameScripts[mTVGameLastCardOpeded].SetPicIndex(lpreviousIndex2, true);
        yield return new WaitForSeconds(0.1f);
        mTVGameScripts[TVIndexPressed].SetPicIndex(0, true);
        mTVGameScripts[mTVGameLastCardOpeded].SetPicIndex(0, true);
        yield return new WaitForSeconds(0.1f);
        mTVGameScripts[TVIndexPressed].SetPicIndex(lpreviousIndex1, true);
        mTVGameScripts[mTVGameLastCardOpeded].SetPicIndex(lpreviousIndex2, true);
        yield return new WaitForSeconds(0.1f);
        mTVGameScripts[TVIndexPressed].SetPicIndex(1, true);
        mTVGameScripts[mTVGameLastCardOpeded].SetPicIndex(1, true);
        // Both TVs are unlocked and the pair memory is cleared only after the flip-back, while the
        // buttons are still disabled.
        mTVGameOpenTV[TVIndexPressed] = false;
        mTVGameOpenTV[mTVGameLastCardOpeded] = false;
        mTVGameLastCardOpeded = -1;

        // Failure number to mark: 1 and 2 → TV1 marks 0 and 1; 3 and 4 → TV2 marks 0 and 1; 5 →
        // TV3 mark 1; 6 → TV3 mark 0.
        Screen35FloatingTVScript lTV = null;
        int lIndex = 0;
        if (mTVGameNunOfFails == 1)
        {
            lTV = mFlotingTV1Script;
            lIndex = 0;
        }
        else if (mTVGameNunOfFails == 2)
        {
            lTV = mFlotingTV1Script;
            lIndex = 1;
        }
        else if (mTVGameNunOfFails == 3)
        {
            lTV = mFlotingTV2Script;
            lIndex = 0;
        }
        else if (mTVGameNunOfFails == 4)
        {
            lTV = mFlotingTV2Script;
            lIndex = 1;
        }
        else if (mTVGameNunOfFails == 5)
        {
            lTV = mFlotingTV3Script;
            lIndex = 1;
        }
        else if (mTVGameNunOfFails == 6)
        {
            lTV = mFlotingTV3Script;
            lIndex = 0;
        }
        // The mark blinks fail/good twice and then stays on fail.
        yield return new WaitForSeconds(0.5f);
        lTV.SetFail(lIndex);
        yield return new WaitForSeconds(0.1f);
        lTV.SetGood(lIndex);
        yield return new WaitForSeconds(0.1f);
        lTV.SetFail(lIndex);
        yield return new WaitForSeconds(0.1f);
        lTV.SetGood(lIndex);
        yield return new WaitForSeconds(0.1f);
        lTV.SetFail(lIndex);

        // After six failures the cards are dealt again through CableConnected(false, false). That
        // skips the initial wait, uses 0.05 s steps, and ends in StartTVPicGame, which clears the
        // marks and counters. The buttons are re-enabled only at that point.
        if (mTVGameNunOfFails == 6)
        {
            Debug.Log("Reset TV game");
            Singleton<AnalyticsUtils>.Instance.SendTVMatchGameResult(mTVGameNumOfSuccess, false);
            StartCoroutine(CableConnected(false, false));
        }
        else
        {
            TVGameSetButtonsEnable(true);
        }
    }

    /// <summary>
    /// Match effect: the pair flashes twice and then shows its cards again. The partner index is
    /// passed in because PlayTVGame has already cleared mTVGameLastCardOpeded.
    /// </summary>
    IEnumerator SuccessCards(int TVIndexPressed, int LastTVIndexPressed, bool showWinSequence)
    {
        int lpreviousIndex1 = mTVGameScripts[TVIndexPressed].GetCurrentIndex();
        int lpreviousIndex2 = mTVGameScripts[LastTVIndexPressed].GetCurrentIndex();
        yield return new WaitForSeconds(0.3f);
        mTVGameScripts[TVIndexPressed].SetPicIndex(0, true);
        mTVGameScripts[LastTVIndexPressed].SetPicIndex(0, true);
        yield return new WaitForSeconds(0.1f);
        mTVGameScripts[TVIndexPressed].SetPicIndex(lpreviousIndex1, true);
        mTVGameScripts[LastTVIndexPressed].SetPicIndex(lpreviousIndex2, true);
        yield return new WaitForSeconds(0.1f);
        mTVGameScripts[TVIndexPressed].SetPicIndex(0, true);
        mTVGameScripts[LastTVIndexPressed].SetPicIndex(0, true);
        yield return new WaitForSeconds(0.1f);
        mTVGameScripts[TVIndexPressed].SetPicIndex(lpreviousIndex1, true);
        mTVGameScripts[LastTVIndexPressed].SetPicIndex(lpreviousIndex2, true);
        yield return new WaitForSeconds(0.1f);
        // Both cards end on their own pictures. When showWinSequence is set, the win sequence
        // starts only after this flash.
        mTVGameScripts[TVIndexPressed].SetPicIndex(lpreviousIndex1, true);
        mTVGameScripts[LastTVIndexPressed].SetPicIndex(lpreviousIndex2, true);
        if (showWinSequence)
        {
            StartCoroutine(ShowTVGameWinSequence());
        }
    }

    /// <summary>
    /// Hint choice in order of progress: take the cable, then connect it. Once both are done it
    /// returns 0.
    /// </summary>
    public override int GetPicHintIndex(bool activated)
    {
        int ret = 0;
        if (!Singleton<GameManager>.Instance.screen35State.tookCable)
        {
            ret = HintsManager.SCREEN_35_TAKE_CABLE;
        }
        else if (!Singleton<GameManager>.Instance.screen35State.cableIsConnected)
        {
            ret = HintsManager.SCREEN_35_CONNECT_CABLE;
        }
        return ret;
    }

    //
    // Class fields
    //
    private static int NUMBER_OF_PIC_TYPES_IN_TV_GAME = 9;
    /// <summary>
    /// Sixteen TVs give eight pairs. This constant sizes every TV array and sets the win count
    /// NUMBER_OF_TVS_IN_GAME / 2.
    /// </summary>
    private static int NUMBER_OF_TVS_IN_GAME = 16;
    /// <summary>
    /// Step between cascade waves in CableConnected when turnOnFast is false.
    /// </summary>
    private static float TVS_OPEN_DELAY = 0.05f;
    /// <summary>
    /// None is only used as the "no pending follow-up" marker in SetState. The other values are
    /// either idle spots or one-shot actions whose clip end moves the screen on.
    /// </summary>
    private enum SCREEN_STATE
    {
        None,
        OpenAnimation,
        IdleRight,
        TakeCable,
        GoWater,
        TalkFisherman,
        GoToIdle1,
        GoToIdle2,
        GoOutLet,
        IdleCenter,
        ConnectCable,
        HandleFish
    }

    /// <summary>
    /// Read by OnUIPress and by several SetState cases to choose an idle-spot-specific variant.
    /// Only SetState writes it.
    /// </summary>
    private SCREEN_STATE mState;
    private GAFBakedMovieClip mHeroGAFMovieClip;
    private GAFBakedMovieClip mFishermanGAFMovieClip;
    private GAFBakedMovieClip mFishGAFMovieClip;
    private GAFBakedMovieClip mFishingpopGAFMovieClip;
    private GAFBakedMovieClip mCableGAFMovieClip;
    private GameObject mUICableImage;
    private GameObject mUIGoWaterImage;
    private GameObject mUIFishermanImage;
    private GameObject mUIIdle1Image;
    private GameObject mUIIdle2Image;
    private GameObject mUIOutLeftImage;
    private GameObject mUIOutLeftAfterWinGame;
    private GameObject mUIConnectCableImage;
    private GameObject mUIFishImage;
    private GameObject mCableOffImage;
    private GameObject mCableOnImage;
    private Screen35FloatingTVScript mFlotingTV1Script;
    private Screen35FloatingTVScript mFlotingTV2Script;
    private Screen35FloatingTVScript mFlotingTV3Script;
    private Screen35FloatingTVScript mFlotingTV4Script;
    /// <summary>
    /// Parallel to mTVGameButtons, mTVGameCards and mTVGameOpenTV: the same index is the same TV in
    /// all four arrays.
    /// </summary>
    private Screen35TVScript[] mTVGameScripts;
    private GameObject[] mTVGameButtons;
    private int[] mTVGameCards;
    private bool[] mTVGameOpenTV;
    /// <summary>
    /// Slot of the unmatched face-up card, or -1 when no pair is in progress.
    /// </summary>
    private int mTVGameLastCardOpeded;
    /// <summary>
    /// Failures since the last deal. It reaches 6 at most before CableConnected re-deals and
    /// StartTVPicGame resets it.
    /// </summary>
    private int mTVGameNunOfFails;
    private int mTVGameNumOfSuccess;
    /// <summary>
    /// Static and public, so the loaded sprites are shared at class level rather than per instance,
    /// and Start reloads them each time it runs.
    /// </summary>
    public static Sprite[] mTVGameSprites;
    public static Sprite mTVGameXBlack;
    public static Sprite mTVGameXWhite;
    /// <summary>
    /// Set when the cable is clicked from the center spot, and consumed by IdleRight after the
    /// walk.
    /// </summary>
    private bool mPendingTakeCable;

    /// <summary>
    /// Written when a "_fish" talk leads into a catch, and read when that catch's fishing sequence
    /// ends.
    /// </summary>
    private SCREEN_STATE mStateNextStateAfterFishermanGotFish;
    private bool mStatePendingHandleFish;
    private bool mStatePendingConnectCable;
    private bool mStatePendingGoWater;
}
