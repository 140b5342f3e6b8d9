/*
 * Runs one interactive game screen. A hero walks between a right spot, a left spot and a TV spot;
 * a crab and a shark trade phone messages; and there is a fish tank, a VCR and a six-button Simon
 * memory game shown on TV screens. Taps arrive through OnUIPress, which either calls SetState
 * directly or sets a pending flag and walks the hero to the right spot first. SetState starts
 * one-shot animations, and the on_stop_play callbacks registered in Start move the state on when
 * each sequence ends. Lasting progress is kept in GameManager's screen36State and the neighbouring
 * screens' states, while the mState* booleans hold per-visit flags only. OnStartScreen rebuilds
 * the scene from that saved progress on every entry, using the references gathered in Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GAF.Core;
using GAFInternal.Core;
using UnityEngine;
using UnityEngine.Events;

public class Screen36Manager : ScreenBaseScript
{	
	/// <summary>
	/// States of the screen's state machine. The Idle* states are resting spots where the hero
	/// loops and the tap targets are enabled. The Go* states play a one-shot walk whose end
	/// callback lands in an idle state or leaves the screen. Most other states start a one-shot
	/// action whose end callback returns to an idle state. None is the default value of mState and
	/// also SetState's marker for "no pending transition".
	/// </summary>
	private enum SCREEN_STATE
	{
		None,
		HeroIn,
		IdleRight,
		IdleLeft,
		HandleTV,
		IdleTV,
		HandlePhone,
		GoIdleLeft,
		GoOutLeft,
		GoOutRight,
		HandleCable,
		TakeEye,
		SharkFeedFish,
		TakeWorm,
		HelloShark,
		HelloCrab,
		GoIdleRight,
		HandleFishTank,
		GoToIdleTV,
		Flower
	}
	
	/// <summary>
	/// Current state. SetState compares against it to skip repeated transitions and reads it,
	/// before overwriting it, to choose which walk sequence starts from where the hero stands.
	/// OnUIPress reads it to decide whether a walk is needed first.
	/// </summary>
	private SCREEN_STATE mState;
	
	// GAF
	private GAFBakedMovieClip mHeroGAFMovieClip;
	private GAFBakedMovieClip mCrabGAFMovieClip;
	private GAFBakedMovieClip mSharkGAFMovieClip;
	private GAFBakedMovieClip mTVGAFMovieClip;
	private GAFBakedMovieClip mVcrGAFMovieClip;
	private GAFBakedMovieClip mWormGAFMovieClip;

	/// <summary>
	/// The three tank fish. Each loops a "fish_N" sequence where N comes from
	/// screen36State.fishTankIndex, and fish 2 and 3 also play the insertion sequences when a fish
	/// item is added to the tank.
	/// </summary>
	private GAFBakedMovieClip mFish1GAFMovieClip;
	private GAFBakedMovieClip mFish2GAFMovieClip;
	private GAFBakedMovieClip mFish3GAFMovieClip;

	/// <summary>
	/// Looping electricity overlay on the fish. Start hides it, and it is shown again by
	/// OnStartScreen once the lights are on, or for a while by ShowElectricity.
	/// </summary>
	private GAFBakedMovieClip mFishElectricityGAFMovieClip;
	
	// UI elements
	private GameObject mUITV;
	private GameObject mUIPhone;
	private GameObject mUIIdleLeft;
	private GameObject mUIGoOutLeft;
	private GameObject mUIGoOutRight;
	private GameObject mUICable;
	private GameObject mUIEye;
	private GameObject mUIWorm;
	private GameObject mUICrab;
	private GameObject mUIShark;
	private GameObject mUIFishTank;
	/// <summary>
	/// Tap targets for switching each fish's channel. The selfie message hides all three while it
	/// plays, and they are re-enabled according to numOfFishInTank.
	/// </summary>
	private GameObject mUIFish1;
	private GameObject mUIFish2;
	private GameObject mUIFish3;
	private GameObject mUIIdleRight;

	/// <summary>
	/// Cable images. OnStartScreen keeps exactly one of the two visible from cableIsConnected;
	/// during play HandleCable hides the Off image and the hero_cable end shows the On image.
	/// </summary>
	private GameObject mCableOffImage;
	private GameObject mCableOnImage;
	private GameObject mEyeImage;
	private GameObject mPhoneImage;
	
	// Foods
	private GameObject[] mFishBar;

	// Animations
	private Animator mAnimator;

	// Electricity
	private GameObject mElectricitySequence;

	// Simon game
	private SimonGameTVScript[] mSimonGameTVScripts;
	private GameObject[] mSimonGameButtons;
	/// <summary>
	/// Index of the last step added to the Simon sequence. StartSimonGame sets it to -1 so that the
	/// pre-increment in SetNextSimonGameSequence makes the first round use step 0.
	/// </summary>
	private int mSimonGameCurrentSequenceIndex;
	/// <summary>
	/// Button index for each Simon step, sized to simonGameNumOfLevels on first entry. One random
	/// step is appended per round, so entries past mSimonGameCurrentSequenceIndex are not yet
	/// meaningful.
	/// </summary>
	private int[] mSimonGameSequences;
	/// <summary>
	/// Position of the player's next expected press within the current round. It resets to 0 at
	/// each new round and on restart.
	/// </summary>
	private int mSimonGameUserCurrentSequqnceIndex;
	/// <summary>
	/// Sixteen score dots. ShowSimonDots paints them white for finished rounds, black for remaining
	/// rounds and clears them (null sprite) beyond the level count.
	/// </summary>
	private SpriteRenderer[] mSimonGameScoreDots;
	private Sprite mSimonWhiteDot;
	private Sprite mSimonBlackDot;
	private SpriteRenderer mSimonGameScoreSpriteRenderer;
	/// <summary>
	/// Tone for each Simon button, indexed by button number. Generated steps come from
	/// Random.Range(0, NUM_OF_SIMON_GAME_BUTTONS), which yields 0 to 5, so generated steps play
	/// from the first six entries.
	/// </summary>
	private static string[] SIMON_SOUNDS = new string[] { 
		AudioManager.Sound_s36_simon_sound1, 
		AudioManager.Sound_s36_simon_sound2, 
		AudioManager.Sound_s36_simon_sound3, 
		AudioManager.Sound_s36_simon_sound4, 
		AudioManager.Sound_s36_simon_sound5, 
		AudioManager.Sound_s36_simon_sound6,
		AudioManager.Sound_s36_simon_sound7};	
	/// <summary>
	/// Fish channels cycle through 1..11. HandleFishSwitch wraps an index that reaches 12 back to
	/// 1.
	/// </summary>
	private static int MAX_NUM_OF_FISHTANK_SEQUENCE = 11;
	/// <summary>
	/// Sets the size of the TV script and button arrays, the loops over them and the upper bound of
	/// the random step choice.
	/// </summary>
	private static int NUM_OF_SIMON_GAME_BUTTONS = 6;
	/// <summary>
	/// Seconds between replayed Simon steps, after the final step before input is enabled, and
	/// before a new round when waiting for the player's last press to finish.
	/// </summary>
	private static float SIMON_GAME_DELAY_TIME_IN_SEQUENCE = 1f;
	/// <summary>
	/// Seconds each TV flashes white during the start sweep, and how long the score sprite is shown
	/// afterwards.
	/// </summary>
	private static float SIMON_GAME_START_DELAY_TIME = 0.2f;
	/// <summary>
	/// Message panel shown for a custom phone message. Its child icons are filled from the message
	/// data, and it is hidden again when the shark's empty-message sequence ends.
	/// </summary>
	private GameObject mEmptyPhoneMessage;

    // for flags with pending animations for state changes
    private bool mStatePendingHandleCable;
    /// <summary>
    /// True while the phone game is up, or while the hero heads to the TV through GoToIdleTV. It
    /// keeps the TV replaying tv_loop instead of ejecting the tape, and OnUITVGamePress ignores
    /// Simon presses while it is set. OnPhoneGameFinished clears it.
    /// </summary>
    private bool mStatePhoneOnScreen;
    /// <summary>
    /// Set on entering TakeWorm and cleared when the hero's idleTV_takeTV ends. While it is set,
    /// the shark replays fish_feed so it does not swim back before the worm is taken.
    /// </summary>
    private bool mStateTakingWorm;
    /// <summary>
    /// Set by the FeedFish message. When the crab's message sequence ends, the crab idles in a loop
    /// instead of resuming the sms loop. It is cleared when the shark's return sequence ends.
    /// </summary>
    private bool mStateSharkFeedingFish;
    private bool mStatePendingHelloCrab;
    private bool mStatePendingHelloShark;
    private bool mStatePendingHandleFishTank;
    private bool mStatePendingHandleTV;
    private bool mStatePendingTakeEye;
    /// <summary>
    /// Set once a tape goes into the VCR. It enables the phone tap in the idle states, lets the
    /// phone tap start HandlePhone, and stops a TV tap from IdleTV from walking away. It is cleared
    /// whenever the crab and shark resume their sms loop.
    /// </summary>
    private bool mStateCrabWorkingOut;

	// Use this for initialization
	void Start () {
		// init vars
        mScreenIndex = 37;
		// mAnimator drives the electricity effect (layer 1), the selfie flash (layer 2) and the
		// custom-message animation.
		InitBaseScript();
		mAnimator = GetComponent<Animator>();
		
		// Electricity
		mElectricitySequence = GameObject.Find("ElectricitySequence");
		// GameObject.Find only returns active objects, so each reference is captured first and
		// only then deactivated. Otherwise a later Find could not reach these objects again.
		mElectricitySequence.SetActive(false);

		// Get UI Objects
		mUITV = GameObject.Find("UI_36TV");
		mUIPhone = GameObject.Find("UI_36Phone");
		mUIIdleLeft = GameObject.Find("UI_36IdleLeft");
		mUIGoOutLeft = GameObject.Find("UI_AL36GoOutLeft");
		mUIGoOutRight = GameObject.Find("UI_AR36GoOutRight");
		mUICable = GameObject.Find("UI_36Cable");
		mUIEye = GameObject.Find("UI_36Eye");
		mUIWorm = GameObject.Find("UI_36Worm");
		mUICrab = GameObject.Find("UI_36Crab");
		mUIShark = GameObject.Find("UI_36Shark");
		mUIFishTank = GameObject.Find("UI_36FishTank");
		mUIFish1 = GameObject.Find("DT_36Fish1");
		mUIFish2 = GameObject.Find("DT_36Fish2");
		mUIFish3 = GameObject.Find("DT_36Fish3");
		mUIIdleRight = GameObject.Find("UI_36IdleRight");
			
		// Get images
		mCableOnImage = GameObject.Find("cable36On");
		mCableOffImage = GameObject.Find("cable36Off");
		mEyeImage = GameObject.Find("eye36");
		mPhoneImage = GameObject.Find("phone36Image");
		
		// Fish count bars. At most one is shown, the one whose position matches numOfFishInTank
		// (1, 2 or 3); with 0 fish none is shown.
		mFishBar = new GameObject[] {GameObject.Find("bar0001"), GameObject.Find("bar0002"), GameObject.Find("bar0003")};
		mEmptyPhoneMessage = GameObject.Find("EmptyPhoneMessage");
		// Hidden until a Custom phone message fills and shows it.
		mEmptyPhoneMessage.SetActive(false);
		
		// Get GAF objects and start callbacks
		mHeroGAFMovieClip = GameObject.Find("hero36e_baked").GetComponent<GAFBakedMovieClip>();
		mCrabGAFMovieClip = GameObject.Find("crab36d_baked").GetComponent<GAFBakedMovieClip>();
		mSharkGAFMovieClip = GameObject.Find("shark36a_baked").GetComponent<GAFBakedMovieClip>();
		mTVGAFMovieClip = GameObject.Find("TV36b_baked").GetComponent<GAFBakedMovieClip>();
		mVcrGAFMovieClip = GameObject.Find("vcr36_baked").GetComponent<GAFBakedMovieClip>();
		mWormGAFMovieClip = GameObject.Find("worm36_baked").GetComponent<GAFBakedMovieClip>();
		mFish1GAFMovieClip = GameObject.Find("fishInTank36a_1_baked").GetComponent<GAFBakedMovieClip>();
		mFish2GAFMovieClip = GameObject.Find("fishInTank36a_2_baked").GetComponent<GAFBakedMovieClip>();
		mFish3GAFMovieClip = GameObject.Find("fishInTank36a_3_baked").GetComponent<GAFBakedMovieClip>();
		mFishElectricityGAFMovieClip = GameObject.Find("fish_electricity36_baked").GetComponent<GAFBakedMovieClip>();
		// Captured before deactivation for the same reason as the electricity sequence above.
		mFishElectricityGAFMovieClip.gameObject.SetActive(false);

        // Every hero one-shot ends here, and the name of the finished sequence picks what follows.
        // Most branches land in an idle state through SetState. The walk-out branches hand off to
        // another screen, and a few branches start other clips and wait for a different callback.
        // For example, a TV tap from IdleLeft sets mStatePendingHandleTV and enters GoIdleRight,
        // which plays idle_2_to_idle_1. Its end here sets IdleRight, and that state consumes the
        // flag and enters HandleTV.
        mHeroGAFMovieClip.on_stop_play += delegate(GAFInternal.Core.IGAFMovieClip movieClip)
        {
            var currentSequence = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            // Both the entry walk from the right and the empty-VCR refusal finish at the right
            // spot. The looping walk sound started with the walk is stopped here.
            if (currentSequence == "hero_in_right" || currentSequence == "vcr_empty")
            {
                Singleton<AudioManager>.Instance.StopGeneralSound();
                // hero moved to right
                SetState(SCREEN_STATE.IdleRight);
            }
            else if (currentSequence == "flower")
            {
                // The first-visit intro flows straight into the normal entry walk.
                SetState(SCREEN_STATE.HeroIn);
            }
            else if (currentSequence == "hero_in_left")
            {
                Singleton<AudioManager>.Instance.StopGeneralSound();
                // hero moved to left
                SetState(SCREEN_STATE.IdleLeft);
            }
            else if (currentSequence == "vcr_cassette" || currentSequence == "cassette_again")
            {
                // The tape is now in the VCR. This is persisted, the tape item is removed, and the
                // hero loops idle_tv. mState stays HandleTV here; the crab's vcr_cassette end is
                // what sets IdleTV.
                mStateCrabWorkingOut = true;
                // hero put a tape in vcr
                Singleton<GameManager>.Instance.screen36State.cassetteInVCR = true;
                Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S38_Tape);
                mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mHeroGAFMovieClip.setSequence("idle_tv", true);
            }
            else if (currentSequence == "take_phone" || currentSequence == "idle1_takePhone"
                     || currentSequence == "idle2_takePhone")
            {
                // The listener is registered before the phone is shown, so the completion event
                // reaches OnPhoneGameFinished, which unregisters itself. The hint buttons and item
                // bar stay hidden until that handler restores them.
                Singleton<EventManagerScript>.Instance.StartListening("event_phoneGameFinished", OnPhoneGameFinished);
                PhoneGameScript.ShowPhone();
                // disable bottoms on bar and flags buttons
                Singleton<ScreensManager>.Instance.ShowHintButtons(false, false);
                // hide bar
                Singleton<ItemsManager>.Instance.HideBar();
            }
            else if (currentSequence == "idle1_to_idle2" || currentSequence == "idle_tv_to_idle_2")
            {
                Singleton<AudioManager>.Instance.StopGeneralSound();
                SetState(SCREEN_STATE.IdleLeft);
            }
            else if (currentSequence == "idle_2_to_idle_1")
            {
                Singleton<AudioManager>.Instance.StopGeneralSound();
                SetState(SCREEN_STATE.IdleRight);
            }
            else if (currentSequence == "idle1_to_L" || currentSequence == "idle_tv_to_L" || currentSequence == "idle_2_to_L")
            {
                // Leaving to the left records, on the neighbouring screen's state, which side the
                // hero enters from, in the same way HeroIn reads screen36State.enterFrom here.
                // Then the screen-finished event is sent.
                Singleton<AudioManager>.Instance.StopGeneralSound();
                // hand left
                Singleton<GameManager>.Instance.screen37State.enterFrom = GameManager.Screen37State.EnterFromEnum.Right;
                SendScreenFinishedEvent(false, -1, true);
            }
            else if (currentSequence == "idle1_to_R" || currentSequence == "idle_2_to_R" || currentSequence == "idle_tv_R")
            {
                Singleton<AudioManager>.Instance.StopGeneralSound();
                // hand right
                Singleton<GameManager>.Instance.screen35State.enterFrom = GameManager.Screen35State.EnterFromEnum.Left;
                // The right exit sets the other neighbour's entry side and passes 36 where the
                // left exit passes -1.
                SendScreenFinishedEvent(false, 36, true);
            }
            else if (currentSequence == "idle_2_to_idleTV" || currentSequence == "idle1_to_idleTV")
            {
                // Both walks to the TV end in IdleTV.
                SetState(SCREEN_STATE.IdleTV);
            }
            else if (currentSequence == "hero_cable")
            {
                // cable is on
                mCableOnImage.SetActive(true);
                // The cable connection is persisted and the item removed. The Simon game was
                // already started by HandleCable, with a 3-second lead, so it begins while the
                // hero returns to idle.
                Singleton<GameManager>.Instance.screen36State.cableIsConnected = true;
                Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S35_Cable);
                SetState(SCREEN_STATE.IdleLeft);
            }
            else if (currentSequence == "pickUp_eye")
            {
                // hero took the eye
                Singleton<GameManager>.Instance.screen36State.eyeOnFloor = false;
                // The eye moves from the floor into the inventory. eyeOnFloor now hides the eye
                // tap target in later idle states.
                Singleton<GameManager>.Instance.screen36State.tookEye = true;
                Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S36_Eye);
                SetState(SCREEN_STATE.IdleRight);
            }
            else if (currentSequence == "idle_tv_to_idle1")
            {
                Singleton<AudioManager>.Instance.StopGeneralSound();
                SetState(SCREEN_STATE.IdleRight);
            }
            else if (currentSequence == "put_phone")
            {
                // After the hero puts the phone back, the VCR ejects the cassette.
                mVcrGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mVcrGAFMovieClip.setSequence("cassette_out", true);
                Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s36_cassete_out);
            }
            else if (currentSequence == "hero_crab")
            {
                // return to idle right
                SetState(SCREEN_STATE.IdleRight);
            }
            else if (currentSequence == "hero_shark")
            {
                // return to idle left
                SetState(SCREEN_STATE.IdleLeft);
            }
            else if (currentSequence == "fish_in_1" || currentSequence == "fish_in_2")
            {
                // return to idle left
                SetState(SCREEN_STATE.IdleLeft);
            }
            else if (currentSequence == "cable_no")
            {
                // return to idle left
                SetState(SCREEN_STATE.IdleLeft);
            }
            else if (currentSequence == "idleTV_takeTV")
            {
                // The worm is persisted and the flag cleared. The shark's next fish_feed end then
                // sends it back, and that return ends in IdleTV.
                Singleton<GameManager>.Instance.screen36State.tookWorm = true;
                Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S36_Worm);
                mStateTakingWorm = false;
            }
        };
        // TV playback after a tape is inserted. The vcr_cassette intro leads into tv_loop, which
        // repeats one pass at a time while mStatePhoneOnScreen is true. If a pass ends without the
        // phone taken, the TV goes blank, the phone is hidden, the crab plays its put-phone
        // sequence, the VCR ejects, and the music returns to full volume.
        mTVGAFMovieClip.on_stop_play += delegate(GAFInternal.Core.IGAFMovieClip movieClip)
        {
            var currentSequence = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            if (currentSequence == "vcr_cassette")
            {
                mTVGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mTVGAFMovieClip.setSequence("tv_loop", true);
            }
            else if (currentSequence == "tv_loop")
            {
                if (mStatePhoneOnScreen)
                {
                    mTVGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mTVGAFMovieClip.setSequence("tv_loop", true);
                }
                else
                {
                    mTVGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                    mTVGAFMovieClip.setSequence("tv_blank", true);
                    mPhoneImage.SetActive(false);
                    mUIPhone.SetActive(false);

                    mCrabGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                    // Each crab sequence has an "_NE" variant chosen while crabEyeFellDown is
                    // true. That flag is set once by the crab's shark_mad end, and every crab
                    // sequence call in this class picks its variant the same way.
                    mCrabGAFMovieClip.setSequence(Singleton<GameManager>.Instance.screen36State.crabEyeFellDown ? "put_phone_2_NE" : "put_phone_2", true);

                    mVcrGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mVcrGAFMovieClip.setSequence("cassette_out", true);
                    Singleton<AudioManager>.Instance.StopSound3();
                    Singleton<AudioManager>.Instance.BackgroundMusicVolumeChange(1f, 4f);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s36_cassete_out);
                }
            }
        };
        // A channel switch plays "fish_N_switch" once. Splitting "fish_7_switch" on '_' gives
        // three parts ending in "switch", so the fish then loops "fish_" plus the stored index,
        // here "fish_7".
        mFish1GAFMovieClip.on_stop_play += delegate(GAFInternal.Core.IGAFMovieClip movieClip)
        {
            var currentSequence = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            string[] parts = currentSequence.Split('_');
            if (parts.Length == 3 && parts[2] == "switch")
            {
                mFish1GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mFish1GAFMovieClip.setSequence("fish_" + Singleton<GameManager>.Instance.screen36State.fishTankIndex[0], true);
            }
        };
        mFish2GAFMovieClip.on_stop_play += delegate(GAFInternal.Core.IGAFMovieClip movieClip)
        {
            var currentSequence = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            string[] parts = currentSequence.Split('_');
            if (parts.Length == 3 && parts[2] == "switch")
            {
                mFish2GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mFish2GAFMovieClip.setSequence("fish_" + Singleton<GameManager>.Instance.screen36State.fishTankIndex[1], true);
            }
            else if (currentSequence == "fish_in_1")
            {
                Singleton<GameManager>.Instance.screen36State.numOfFishInTank++;
                mFishBar[0].SetActive(Singleton<GameManager>.Instance.screen36State.numOfFishInTank == 1);
                mFishBar[1].SetActive(Singleton<GameManager>.Instance.screen36State.numOfFishInTank == 2);
                mFishBar[2].SetActive(Singleton<GameManager>.Instance.screen36State.numOfFishInTank == 3);
                mUIFish2.SetActive(true);
                mFish2GAFMovieClip.transform.localPosition = new Vector2(-5.62f, 3.52f);
                mFish2GAFMovieClip.transform.localEulerAngles = new Vector3(0, 0, 8.5f);
                if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S35_Fish2))
                {
                    Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S35_Fish2);
                }
                else
                {
                    Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S35_Fish1);
                }
                mFish2GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mFish2GAFMovieClip.setSequence("fish_1", true);
            }
        };
        mFish3GAFMovieClip.on_stop_play += delegate(GAFInternal.Core.IGAFMovieClip movieClip)
        {
            var currentSequence = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            string[] parts = currentSequence.Split('_');
            if (parts.Length == 3 && parts[2] == "switch")
            {
                mFish3GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mFish3GAFMovieClip.setSequence("fish_" + Singleton<GameManager>.Instance.screen36State.fishTankIndex[2], true);
            }
            else if (currentSequence == "fish_in_2")
            {
                Singleton<GameManager>.Instance.screen36State.numOfFishInTank++;
                mFishBar[0].SetActive(Singleton<GameManager>.Instance.screen36State.numOfFishInTank == 1);
                mFishBar[1].SetActive(Singleton<GameManager>.Instance.screen36State.numOfFishInTank == 2);
                mFishBar[2].SetActive(Singleton<GameManager>.Instance.screen36State.numOfFishInTank == 3);
                mUIFish3.SetActive(true);
                mFish3GAFMovieClip.transform.localPosition = new Vector2(-5.86f, 4.56f);
                mFish3GAFMovieClip.transform.localEulerAngles = new Vector3(0, 0, -1.04f);
                if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S35_Fish2))
                {
                    Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S35_Fish2);
                }
                else
                {
                    Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S35_Fish1);
                }
                mFish3GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mFish3GAFMovieClip.setSequence("fish_1", true);
            }
        };
        // Shark side of the message reactions and the worm episode. shark_fish leads into repeated
        // fish_feed passes, and the return sequences hand the shark and crab back to their sms
        // loop in IdleTV.
        mSharkGAFMovieClip.on_stop_play += delegate(GAFInternal.Core.IGAFMovieClip movieClip)
        {
            var currentSequence = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            // The shark starts feeding with a looping sound. Entering SharkFeedFish enables the
            // worm tap if the worm is still there.
            if (currentSequence == "shark_fish")
            {
                mSharkGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mSharkGAFMovieClip.setSequence("fish_feed", true);
                Singleton<AudioManager>.Instance.PlaySound3(AudioManager.Sound_s36_fishFeedLoop, true, 0, 1f);
                SetState(SCREEN_STATE.SharkFeedFish);
            }
            else if (currentSequence == "fish_feed")
            {
                // One fish_feed pass ends. While the hero is still taking the worm, it plays
                // again.
                if (mStateTakingWorm)
                {
                    mSharkGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mSharkGAFMovieClip.setSequence("fish_feed", true);
                }
                else
                {
                    Singleton<AudioManager>.Instance.StopSound3();
                    // The first return after the worm is taken plays the no-TV variant on both the
                    // shark and the worm and sets sharkReplacedTV, so later returns use the normal
                    // variant.
                    if (Singleton<GameManager>.Instance.screen36State.tookWorm
                        && !Singleton<GameManager>.Instance.screen36State.sharkReplacedTV)
                    {
                        Singleton<GameManager>.Instance.screen36State.sharkReplacedTV = true;
                        mSharkGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mSharkGAFMovieClip.setSequence("shark_back_no_tv", true);

                        mWormGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mWormGAFMovieClip.setSequence("shark_back_no_tv", true);

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s36_shark_back_no_tv);
                    }
                    else
                    {
                        mSharkGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mSharkGAFMovieClip.setSequence("shark_back_tv", true);
                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s36_shark_back_tv);
                    }

                    // The worm tap is disabled on any return, whether or not the worm was taken.
                    mUIWorm.SetActive(false);
                }
            }
            else if (currentSequence == "shark_back_tv" || currentSequence == "shark_back_no_tv")
            {
                // The shark is back. The feeding flag is cleared, the crab and shark resume their
                // sms ping-pong, and the hero is put in IdleTV.
                mStateSharkFeedingFish = false;
                mCrabGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mCrabGAFMovieClip.setSequence(Singleton<GameManager>.Instance.screen36State.crabEyeFellDown ? "sms_loop_1_NE" : "sms_loop_1", true);
                mSharkGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mSharkGAFMovieClip.setSequence("sms_loop_1", true);

                mStateCrabWorkingOut = false;
                SetState(SCREEN_STATE.IdleTV);
            }
            else if (currentSequence == "shark_selfi" || currentSequence == "shark_selfi_NE")
            {
                mCrabGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mCrabGAFMovieClip.setSequence(Singleton<GameManager>.Instance.screen36State.crabEyeFellDown ? "sms_loop_1_NE" : "sms_loop_1", true);
                mSharkGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mSharkGAFMovieClip.setSequence("sms_loop_1", true);

                mUIFish1.SetActive(true);
                mUIFish2.SetActive(Singleton<GameManager>.Instance.screen36State.numOfFishInTank > 1);
                mUIFish3.SetActive(Singleton<GameManager>.Instance.screen36State.numOfFishInTank > 2);

                mStateCrabWorkingOut = false;
                SetState(SCREEN_STATE.IdleTV);
            }
            else if (currentSequence == "shark_empty message")
            {
                mCrabGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mCrabGAFMovieClip.setSequence(Singleton<GameManager>.Instance.screen36State.crabEyeFellDown ? "sms_loop_1_NE" : "sms_loop_1", true);
                mSharkGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mSharkGAFMovieClip.setSequence("sms_loop_1", true);
                mEmptyPhoneMessage.SetActive(false);
                mUIPhone.SetActive(false);

                mStateCrabWorkingOut = false;
                SetState(SCREEN_STATE.IdleTV);
            }
        };
        // The crab's callback drives the idle chatter. sms_loop_1 and sms_loop_2 are each played
        // once, and each end starts the other on both the crab and the shark. The result is a
        // continuous loop that any other setSequence on these clips can interrupt.
        mCrabGAFMovieClip.on_stop_play += delegate(GAFInternal.Core.IGAFMovieClip movieClip)
        {
            var currentSequence = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            if (currentSequence == "sms_loop_1" || currentSequence == "sms_loop_1_NE")
            {
                mCrabGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mCrabGAFMovieClip.setSequence(Singleton<GameManager>.Instance.screen36State.crabEyeFellDown ? "sms_loop_2_NE" : "sms_loop_2", true);
                mSharkGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mSharkGAFMovieClip.setSequence("sms_loop_2", true);
            }
            else if (currentSequence == "put_phone_2" || currentSequence == "put_phone_2_NE"
                     || currentSequence == "shark_empty message" || currentSequence == "shark_empty message_NE")
            {
                if (mStateSharkFeedingFish)
                {
                    mCrabGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                    mCrabGAFMovieClip.setSequence(Singleton<GameManager>.Instance.screen36State.crabEyeFellDown ? "crab_idle_NE" : "crab_idle", true);
                }
                else
                {
                    mStateCrabWorkingOut = false;
                    mCrabGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mCrabGAFMovieClip.setSequence(Singleton<GameManager>.Instance.screen36State.crabEyeFellDown ? "sms_loop_1_NE" : "sms_loop_1", true);
                    mSharkGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mSharkGAFMovieClip.setSequence("sms_loop_1", true);
                    SetState(SCREEN_STATE.IdleTV);
                }
            }
            else if (currentSequence == "sms_loop_2" || currentSequence == "sms_loop_2_NE")
            {
                mCrabGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mCrabGAFMovieClip.setSequence(Singleton<GameManager>.Instance.screen36State.crabEyeFellDown ? "sms_loop_1_NE" : "sms_loop_1", true);
                mSharkGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mSharkGAFMovieClip.setSequence("sms_loop_1", true);
            }
            else if (currentSequence == "vcr_cassette" || currentSequence == "vcr_cassette_NE")
            {
                // move into cassette again
                mCrabGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mCrabGAFMovieClip.setSequence(Singleton<GameManager>.Instance.screen36State.crabEyeFellDown ? "crab_workOut_NE" : "workOut_loop", true);
                mPhoneImage.SetActive(true);
                SetState(SCREEN_STATE.IdleTV);
            }
            else if (currentSequence == "shark_mad" || currentSequence == "shark_mad_NE")
            {
                // Only the non-"_NE" shark_mad sets the eye as fallen, because once
                // crabEyeFellDown is set every later crab call picks the _NE variant. Either way,
                // the crab continues with the _NE sms loop.
                if (currentSequence == "shark_mad")
                {
                    Singleton<GameManager>.Instance.screen36State.eyeOnFloor = true;
                    Singleton<GameManager>.Instance.screen36State.crabEyeFellDown = true;
                    mEyeImage.SetActive(true);
                }

                mStateCrabWorkingOut = false;
                mCrabGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mCrabGAFMovieClip.setSequence("sms_loop_1_NE", true);
                mSharkGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mSharkGAFMovieClip.setSequence("sms_loop_1", true);
                SetState(SCREEN_STATE.IdleTV);
            }
        };

		// TV Simon game
		mSimonGameScoreSpriteRenderer = GameObject.Find("SimonGameScore").GetComponent<SpriteRenderer>();
		mSimonGameScoreSpriteRenderer.gameObject.SetActive(false);
		mSimonGameTVScripts = new SimonGameTVScript[NUM_OF_SIMON_GAME_BUTTONS];
		mSimonGameButtons = new GameObject[NUM_OF_SIMON_GAME_BUTTONS];
		for (var i = 0; i < NUM_OF_SIMON_GAME_BUTTONS; i++)
		{
			// TV screens and their buttons are found by index, "TVSimonGame0".."5" and
			// "DT_ns36TV0Image".."5". Both start hidden.
			mSimonGameTVScripts[i] = GameObject.Find("TVSimonGame" + i).GetComponent<SimonGameTVScript>();
			mSimonGameButtons[i] = GameObject.Find("DT_ns36TV" + i + "Image");
			mSimonGameButtons[i].SetActive(false);
			mSimonGameTVScripts[i].gameObject.SetActive(false);
		}
		
		// init handling state changes
		mStatePendingHandleCable = false;
		mStatePhoneOnScreen = false;
		mStateTakingWorm = false;
		mStateSharkFeedingFish = false;
		mStatePendingHelloCrab = false;
		mStatePendingHelloShark = false;
		mStatePendingHandleFishTank = false;
		mStatePendingHandleTV = false;
		mStatePendingTakeEye = false;
		mStateCrabWorkingOut = false;

		StartCommon();
	}
	
	public override void OnStartScreen () 
	{
		// One-time lazy setup on first entry. The null check keeps the Simon sequence array and
		// dot lookups from being rebuilt on later visits. The array length comes from the
		// configured level count.
		if (mSimonGameSequences == null)
		{
			mSimonGameSequences = new int[Singleton<GameManager>.Instance.playerData.configuration.simonGameNumOfLevels];
			mSimonGameScoreDots = new SpriteRenderer[16];
			for (var i = 0; i < 16; i++)
			{
				var dotName = "Dot" + i;
				var dotGameObj = GameObject.Find(dotName);
				mSimonGameScoreDots[i] = dotGameObj.GetComponent<SpriteRenderer>();
				// A null sprite makes a dot invisible until ShowSimonDots paints it.
				mSimonGameScoreDots[i].sprite = null;
			}
			
			mSimonBlackDot = Resources.Load<Sprite>("simon_black_dot");
			mSimonWhiteDot = Resources.Load<Sprite>("simon_white_dot");
		}

		HandleMarksOnUI();
		TurnOffAllMarks();
		
        mBackgroundImage.SetActive(true);
        // The VCR's resting frame reflects whether a tape was inserted on an earlier visit.
        if (Singleton<GameManager>.Instance.screen36State.cassetteInVCR)
        {
            mVcrGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
            mVcrGAFMovieClip.setSequence("vcr_idle2", false);
        }
        else
        {
            mVcrGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
            mVcrGAFMovieClip.setSequence("vcr_idle1", false);
        }

        // The worm either stays gone or loops in place, depending on saved progress.
        if (Singleton<GameManager>.Instance.screen36State.tookWorm)
        {
            mWormGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
            mWormGAFMovieClip.setSequence("NoWorm_idle", false);
        }
        else
        {
            mWormGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
            mWormGAFMovieClip.setSequence("worm_idle", true);
        }

		// check if lights are on and light smazing stuff if so
		if (Singleton<GameManager>.Instance.screen39State.allLightsAreOn)
		{
			mElectricitySequence.SetActive(true);
			// The electricity animation is started at time 0 on animator layer 1, the same call
			// ShowElectricity uses.
			mAnimator.Play("Screen36ElectricityAnimation", 1, 0);
			mFishElectricityGAFMovieClip.gameObject.SetActive(true);
			mFishElectricityGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
			mFishElectricityGAFMovieClip.setSequence("electricity_loop", true);
            Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s36_electric_loop, true, 0, 1f);
		}
		
		// Reset visuals from saved state. The TV is blank, the eye shows only if still on the
		// floor, and the crab and shark start their sms ping-pong.
		mPhoneImage.SetActive(false);
		mEyeImage.SetActive(Singleton<GameManager>.Instance.screen36State.eyeOnFloor);
		mTVGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
		mTVGAFMovieClip.setSequence("tv_blank", true);
		mCableOnImage.SetActive(Singleton<GameManager>.Instance.screen36State.cableIsConnected);
		mCableOffImage.SetActive(! Singleton<GameManager>.Instance.screen36State.cableIsConnected);
		mStateCrabWorkingOut = false;
		mCrabGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
		mCrabGAFMovieClip.setSequence(Singleton<GameManager>.Instance.screen36State.crabEyeFellDown ? "sms_loop_1_NE" : "sms_loop_1", true);
		mSharkGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
		mSharkGAFMovieClip.setSequence("sms_loop_1", true);
		Singleton<AudioManager>.Instance.PlaySound3(AudioManager.Sound_s36_smsCrabSharkAndSharkCrab, false, 1, 1);
		// Fish visibility follows the count. With 1 only fish 1 renders, with 2 fish 1 and 2, and
		// with 3 all three. Each renderer is enabled later when its fish is inserted.
		mFish2GAFMovieClip.GetComponent<Renderer>().enabled = Singleton<GameManager>.Instance.screen36State.numOfFishInTank > 1;
		mFish3GAFMovieClip.GetComponent<Renderer>().enabled = Singleton<GameManager>.Instance.screen36State.numOfFishInTank > 2;
		mUIFish1.SetActive(true);
		mUIFish2.SetActive(Singleton<GameManager>.Instance.screen36State.numOfFishInTank > 1);
		mUIFish3.SetActive(Singleton<GameManager>.Instance.screen36State.numOfFishInTank > 2);
		mFishBar[0].SetActive(Singleton<GameManager>.Instance.screen36State.numOfFishInTank == 1);
		mFishBar[1].SetActive(Singleton<GameManager>.Instance.screen36State.numOfFishInTank == 2);
		mFishBar[2].SetActive(Singleton<GameManager>.Instance.screen36State.numOfFishInTank == 3);
		mFish1GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
		mFish1GAFMovieClip.setSequence("fish_" + Singleton<GameManager>.Instance.screen36State.fishTankIndex[0], true);
		mFish2GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
		mFish2GAFMovieClip.setSequence("fish_" + Singleton<GameManager>.Instance.screen36State.fishTankIndex[1], true);
		// Inserted fish sit at fixed resting transforms, the same values the insertion callbacks
		// apply.
		if (Singleton<GameManager>.Instance.screen36State.numOfFishInTank > 1)
		{
			mFish2GAFMovieClip.transform.localPosition = new Vector2(-5.62f, 3.52f);
			mFish2GAFMovieClip.transform.localEulerAngles = new Vector3(0, 0, 8.5f);
		}

		if (Singleton<GameManager>.Instance.screen36State.numOfFishInTank > 2)
		{
			mFish3GAFMovieClip.transform.localPosition = new Vector2(-5.86f, 4.56f);
			mFish3GAFMovieClip.transform.localEulerAngles = new Vector3(0, 0, -1.04f);
		}

		mFish3GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
		mFish3GAFMovieClip.setSequence("fish_" + Singleton<GameManager>.Instance.screen36State.fishTankIndex[2], true);
		// The first visit plays the flower intro and sends the entry analytics event. Later visits
		// go straight to the entry walk.
		if (Singleton<GameManager>.Instance.screen36State.firstTimeOnScreen)
		{
			Singleton<GameManager>.Instance.screen36State.firstTimeOnScreen = false;
			SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN36__ENTER);
			SetState(SCREEN_STATE.Flower);
		}
		else
		{
			SetState(SCREEN_STATE.HeroIn);
		}

		// check if simon game was won
		if (Singleton<GameManager>.Instance.screen36State.wonSimonGame)
		{
			// A won game shows its solution on the four middle TVs, matching how
			// ShowSimonGameWinSequence ends by hiding the first and last TVs.
			for (int i = 1; i < mSimonGameTVScripts.Length - 1; i++) // skip first and last
			{
				mSimonGameTVScripts[i].gameObject.SetActive(true);
				mSimonGameTVScripts[i].EnableWhitePlate(true);
				mSimonGameTVScripts[i].ShowSolution();
			}
		}
		else if (Singleton<GameManager>.Instance.screen36State.cableIsConnected)
		{
			// start from beginning
			SetSimonGameButtonEnabled(false);
			for (int i = 0; i < mSimonGameTVScripts.Length; i++)
			{
				mSimonGameTVScripts[i].gameObject.SetActive(false);
			}
			StartSimonGame(false);
		}
	}

	public override void OnPrepareToCloseScreen()
	{
        // Stops the looping electric sound (the sound2 channel) before the base close handling.
        Singleton<AudioManager>.Instance.StopSound2();
        base.OnPrepareToCloseScreen();
	}
	
	/// <summary>
	/// No-op when newState equals mState. Otherwise it runs the entry action for newState while
	/// mState still holds the previous state, which is why several cases branch on mState. It then
	/// stores the new state, re-evaluates hints and follows any pending transition recursively. If
	/// an idle state finds several pending flags, the later checks overwrite the earlier ones, so
	/// for IdleRight TakeEye wins over HandleTV, which wins over HelloCrab.
	/// </summary>
	private void SetState(SCREEN_STATE newState)
	{
		if (mState != newState)
		{
			Debug.Log("Screen state from: " + mState + " to: " + newState);
			var pendingTransitionState = SCREEN_STATE.None;
			// who is the previous state ?
			switch (newState)
			{
			case SCREEN_STATE.Flower:
				mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHeroGAFMovieClip.setSequence("flower", true);
                Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s36_enter);
				break;
				
			// The entry walk direction comes from screen36State.enterFrom. The walk sound loops
			// until the walk's end callback stops it.
			case SCREEN_STATE.HeroIn:
				ShowONGoingAnimation();
				if (Singleton<GameManager>.Instance.screen36State.enterFrom == GameManager.Screen36State.EnterFromEnum.Right)
				{
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("hero_in_right", true);
				}
				else if (Singleton<GameManager>.Instance.screen36State.enterFrom == GameManager.Screen36State.EnterFromEnum.Left)
				{
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("hero_in_left", true);
				}
                Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_hero_walk, true);
				break;
				
			// Right-spot idle. Tap targets are enabled, with the cable, eye and fish tank gated by
			// progress and inventory, and the phone only while the crab works out. A pending flag
			// set by OnUIPress then turns into the queued action.
			case SCREEN_STATE.IdleRight:
				HideOnGoingAnimation();
				mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
				mHeroGAFMovieClip.setSequence("hero_idle1", true);
				
				mUITV.SetActive(true);
				mUIIdleLeft.SetActive(true);
				mUIGoOutLeft.SetActive(true);
				mUIGoOutRight.SetActive(true);
				mUICable.SetActive(! Singleton<GameManager>.Instance.screen36State.cableIsConnected);
				mUIEye.SetActive(Singleton<GameManager>.Instance.screen36State.eyeOnFloor);
				mUICrab.SetActive(true);
				mUIShark.SetActive(true);
				mUIFishTank.SetActive(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S35_Fish1) 
					|| Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S35_Fish2));
				mUIPhone.SetActive(mStateCrabWorkingOut);

				if (mStatePendingHelloCrab)
				{
					mStatePendingHelloCrab = false;
					pendingTransitionState = SCREEN_STATE.HelloCrab;
				}
				if (mStatePendingHandleTV)
				{
					mStatePendingHandleTV = false;
					pendingTransitionState = SCREEN_STATE.HandleTV;
				}
				if (mStatePendingTakeEye)
				{
					mStatePendingTakeEye = false;
					pendingTransitionState = SCREEN_STATE.TakeEye;
				}
				break;
				
			// Left-spot idle. It mirrors IdleRight, with its own pending flags: cable, shark and
			// fish tank.
			case SCREEN_STATE.IdleLeft:
				HideOnGoingAnimation();
				mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
				mHeroGAFMovieClip.setSequence("idle2", true);
				
				mUIGoOutLeft.SetActive(true);
				mUIGoOutRight.SetActive(true);
				mUICable.SetActive(! Singleton<GameManager>.Instance.screen36State.cableIsConnected);
				mUIEye.SetActive(Singleton<GameManager>.Instance.screen36State.eyeOnFloor);
				mUICrab.SetActive(true);
				mUIShark.SetActive(true);
				mUIFishTank.SetActive(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S35_Fish1) 
					|| Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S35_Fish2));
				mUITV.SetActive(true);
				mUIIdleRight.SetActive(true);
				mUIPhone.SetActive(mStateCrabWorkingOut);

				if (mStatePendingHandleCable)
				{
					mStatePendingHandleCable = false;
					pendingTransitionState = SCREEN_STATE.HandleCable;
				}
				if (mStatePendingHelloShark)
				{
					mStatePendingHelloShark = false;
					pendingTransitionState = SCREEN_STATE.HelloShark;
				}
				if (mStatePendingHandleFishTank)
				{
					mStatePendingHandleFishTank = false;
					pendingTransitionState = SCREEN_STATE.HandleFishTank;
				}
				
				break;
				
			// TV-spot idle. No hero sequence is set here, and the phone tap is enabled without the
			// crab check. OnUIPress still ignores the phone tap unless mStateCrabWorkingOut is
			// true.
			case SCREEN_STATE.IdleTV:
				HideOnGoingAnimation();
				mUIPhone.SetActive(true);
				mUIGoOutLeft.SetActive(true);
				mUICable.SetActive(! Singleton<GameManager>.Instance.screen36State.cableIsConnected);
				mUIIdleRight.SetActive(true);
				mUICrab.SetActive(true);
				mUIShark.SetActive(true);
				mUIFishTank.SetActive(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S35_Fish1) 
					|| Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S35_Fish2));
				mUITV.SetActive(true);
				mUIEye.SetActive(Singleton<GameManager>.Instance.screen36State.eyeOnFloor);
				mUIGoOutRight.SetActive(true);
				break;
				
			// Entered from the shark callback, not by a hero action. Only the worm tap changes,
			// and only if the worm is still present.
			case SCREEN_STATE.SharkFeedFish:
				HideOnGoingAnimation();
				mUIWorm.SetActive(! Singleton<GameManager>.Instance.screen36State.tookWorm);
				break;
				
			// Cable tap. If the cable was picked up on screen 35, the hero plugs it in and the
			// Simon game starts, with a 3-second lead because isFirstTry is true. Otherwise the
			// hero refuses with cable_no, which ends in IdleLeft.
			case SCREEN_STATE.HandleCable:
				ShowONGoingAnimation();
				if (Singleton<GameManager>.Instance.screen35State.tookCable)
				{
					mCableOffImage.SetActive(false);
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("hero_cable", true);
					Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s36_cable);
					StartSimonGame(true);
					SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN36__CONNECT_CABLE);
				}
				else
				{
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("cable_no", true);
				}
				break;
				
			// The take-phone sequence depends on the spot the hero starts from. Only the TV-spot
			// variant plays the pickup sound. Setting mStatePhoneOnScreen keeps the TV looping and
			// blocks Simon presses.
			case SCREEN_STATE.HandlePhone:
				ShowONGoingAnimation();
				if (mState == SCREEN_STATE.IdleLeft)
				{
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("idle2_takePhone", true);
				}
				else if (mState == SCREEN_STATE.IdleRight)
				{
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("idle1_takePhone", true);
				}
				else
				{
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("take_phone", true);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s36_take_phone);
				}
				mPhoneImage.SetActive(false);
				mStatePhoneOnScreen = true;
				break;
				
			// With the tape, the VCR resets and the hero inserts it (the analytics event is sent
			// the first time only). Sport audio fades in, and the crab, TV and shark react
			// together. The music is ducked to 0.2 over 4 seconds and raised back to 1 by the TV
			// callback or OnPhoneGameFinished. Without the tape, vcr_empty ends in IdleRight.
			case SCREEN_STATE.HandleTV:
				ShowONGoingAnimation();
				if (Singleton<GameManager>.Instance.screen38State.tookTape)
				{
					mVcrGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mVcrGAFMovieClip.setSequence("vcr_idle1", false);

					if (Singleton<GameManager>.Instance.screen36State.cassetteInVCR)
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("cassette_again", true);
					}
					else
					{
						mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("vcr_cassette", true);
						SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN36__PUT_TAPE);
					}

					Singleton<AudioManager>.Instance.PlaySound3(AudioManager.Sound_s36_sportLoop, true, 2, 0.5f); // 2 second fade in
					Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s36_vcr_cassette);
					mCrabGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mCrabGAFMovieClip.setSequence(Singleton<GameManager>.Instance.screen36State.crabEyeFellDown ? "vcr_cassette_NE" : "vcr_cassette", true);
					mTVGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mTVGAFMovieClip.setSequence("vcr_cassette", true);
					mSharkGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mSharkGAFMovieClip.setSequence("shark_idle", true);
					Singleton<AudioManager>.Instance.BackgroundMusicVolumeChange(0.2f, 4f);
				}
				else
				{
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("vcr_empty", true);
					Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s36_vcr_empty);
				}
				break;
				
			// The walk to the left spot starts from the right spot, or from the TV spot for any
			// other current state.
			case SCREEN_STATE.GoIdleLeft:
				ShowONGoingAnimation();
				if (mState == SCREEN_STATE.IdleRight)
				{
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("idle1_to_idle2", true);
				}
				else
				{
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("idle_tv_to_idle_2", true);
				}
                Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_hero_walk, true);
				break;
				
			// The walk to the right spot starts from the left spot or the TV spot.
			case SCREEN_STATE.GoIdleRight:
				ShowONGoingAnimation();
				if (mState == SCREEN_STATE.IdleLeft)
				{
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("idle_2_to_idle_1", true);
				}
				else if (mState == SCREEN_STATE.IdleTV)
				{
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("idle_tv_to_idle1", true);
				}
                Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_hero_walk, true);
				break;
				
			// The walk to the TV raises mStatePhoneOnScreen as soon as it starts.
			case SCREEN_STATE.GoToIdleTV:
				ShowONGoingAnimation();
				if (mState == SCREEN_STATE.IdleLeft)
				{
					mStatePhoneOnScreen = true;
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("idle_2_to_idleTV", true);
				}
				else if (mState == SCREEN_STATE.IdleRight)
				{
					mStatePhoneOnScreen = true;
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("idle1_to_idleTV", true);
				}
				break;
				
			// The exit walk is chosen by the spot the hero leaves from. The end callback hands off
			// to the neighbouring screen.
			case SCREEN_STATE.GoOutLeft:
				ShowONGoingAnimation();
				if (mState == SCREEN_STATE.IdleRight)
				{
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("idle1_to_L", true);
				}
				else if (mState == SCREEN_STATE.IdleTV)
				{
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("idle_tv_to_L", true);
				}
				else if (mState == SCREEN_STATE.IdleLeft)
				{
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("idle_2_to_L", true);
				}
                Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_hero_walk, true);
				break;
				
			case SCREEN_STATE.GoOutRight:
				ShowONGoingAnimation();
				if (mState == SCREEN_STATE.IdleRight)
				{
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("idle1_to_R", true);
				}
				else if (mState == SCREEN_STATE.IdleLeft)
				{
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("idle_2_to_R", true);
				}
				else if (mState == SCREEN_STATE.IdleTV)
				{
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("idle_tv_R", true);
				}
                Singleton<AudioManager>.Instance.PlayGeneralSound(AudioManager.Sound_general_hero_walk, true);
				break;
				
			// The floor image is hidden at once, and the pickUp_eye end adds the item and returns
			// to IdleRight.
			case SCREEN_STATE.TakeEye:
				ShowONGoingAnimation();
				mEyeImage.SetActive(false);
				mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHeroGAFMovieClip.setSequence("pickUp_eye", true);
                Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s36_pickup_eye);
				SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN36__TOOK_EYE);
				break;
				
			case SCREEN_STATE.TakeWorm:
				// Set before the hero and worm animations start, so the shark keeps replaying
				// fish_feed until idleTV_takeTV ends.
				mStateTakingWorm = true;
				ShowONGoingAnimation();
				mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHeroGAFMovieClip.setSequence("idleTV_takeTV", true);
				mWormGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mWormGAFMovieClip.setSequence("take_tv", true);
                Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s36_take_tv);
				SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN36__TAKE_WORM);
				break;
				
			// Greeting a character is a plain one-shot, and its end callback returns the hero to
			// the matching spot.
			case SCREEN_STATE.HelloCrab:
				ShowONGoingAnimation();
				mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHeroGAFMovieClip.setSequence("hero_crab", true);
				break;
				
			case SCREEN_STATE.HelloShark:
				ShowONGoingAnimation();
				mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHeroGAFMovieClip.setSequence("hero_shark", true);
				break;
				
			case SCREEN_STATE.HandleFishTank:
				ShowONGoingAnimation();
				// The refusal animation (reused cable_no) plays when the tank already holds 3 fish
				// or no fish item is held. A count of 1 inserts the second fish and a count of 2
				// the third. The fish clip's end callback then raises the count and removes the
				// item.
				if (Singleton<GameManager>.Instance.screen36State.numOfFishInTank == 3
				    || (! Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S35_Fish1) 
				    && ! Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S35_Fish2)))
				{
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("cable_no", true);
				}
				else if (Singleton<GameManager>.Instance.screen36State.numOfFishInTank == 1)
				{
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("fish_in_1", true);
					mFish2GAFMovieClip.GetComponent<Renderer>().enabled = true;
					mFish2GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mFish2GAFMovieClip.setSequence("fish_in_1", true);
					SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN36__ADD_TV1);
					Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s36_fishin1);
				}
				else if (Singleton<GameManager>.Instance.screen36State.numOfFishInTank == 2)
				{
					mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("fish_in_2", true);
					mFish3GAFMovieClip.GetComponent<Renderer>().enabled = true;
					mFish3GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
					mFish3GAFMovieClip.setSequence("fish_in_2", true);
					SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN36__ADD_TV2);
					Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s36_fishin2);
				}
				break;
			}
			
			mState = newState;
			// mState is already updated, so the hint checks see the new state.
			CheckPicHintActivation();
			CheckBHintActivation();
			
			if (pendingTransitionState != SCREEN_STATE.None)
			{
				// Recursion, so the queued action runs with mState set to the idle state just
				// entered.
				SetState(pendingTransitionState);
			}
		}
	}
	
	/// <summary>
	/// Handles the phone game's result. It restores the hint buttons, bar and music, then plays the
	/// crab and shark reaction for the message type. Every type ends with the hero putting the
	/// phone away, and the TV blanked directly, so the tv_loop eject path in the TV callback is
	/// skipped.
	/// </summary>
	private void OnPhoneGameFinished(object obj)
	{
		Singleton<EventManagerScript>.Instance.StopListening("event_phoneGameFinished", OnPhoneGameFinished);
		var phoneMessageData = (PhoneGameScript.PhoneMessageData)obj;
		// enable buttons on bar and bottom left
		Singleton<ScreensManager>.Instance.ShowHintButtons(true, true);
		// show bar
		Singleton<ItemsManager>.Instance.ShowBar();
		Singleton<AudioManager>.Instance.StopSound3();
		Singleton<AudioManager>.Instance.BackgroundMusicVolumeChange(1f, 4f);
		
		mStatePhoneOnScreen = false;
		if (phoneMessageData.messageType == PhoneGameScript.PhoneMessageTypeEnum.Custom)
		{
			mCrabGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
			mCrabGAFMovieClip.setSequence(Singleton<GameManager>.Instance.screen36State.crabEyeFellDown ? "shark_empty message_NE" : "shark_empty message", true);
			mSharkGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
			mSharkGAFMovieClip.setSequence("shark_empty message", true);
            Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s36_shark_empty_message);
			mEmptyPhoneMessage.SetActive(true);
			var spriteRenderers = mEmptyPhoneMessage.GetComponentsInChildren<SpriteRenderer>();
			// Custom message icons are matched by child name, PhoneMessageIcon1..4 taking
			// messageIcons[0]..[3], so the data must carry at least four icons.
			for (var i = 0; i < spriteRenderers.Length; i++)
			{
				if (spriteRenderers[i].name == "PhoneMessageIcon1")
				{
					spriteRenderers[i].sprite = phoneMessageData.messageIcons[0];
				}
				else if (spriteRenderers[i].name == "PhoneMessageIcon2")
				{
					spriteRenderers[i].sprite = phoneMessageData.messageIcons[1];
				}
				else if (spriteRenderers[i].name == "PhoneMessageIcon3")
				{
					spriteRenderers[i].sprite = phoneMessageData.messageIcons[2];
				}
				else if (spriteRenderers[i].name == "PhoneMessageIcon4")
				{
					spriteRenderers[i].sprite = phoneMessageData.messageIcons[3];
				}
			}
			mAnimator.Play("Screen36CustomMessageAnimation");
		}
		else if (phoneMessageData.messageType == PhoneGameScript.PhoneMessageTypeEnum.SharkMad)
		{
			mCrabGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
			mCrabGAFMovieClip.setSequence(Singleton<GameManager>.Instance.screen36State.crabEyeFellDown ? "shark_mad_NE" : "shark_mad", true);
			mSharkGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
			mSharkGAFMovieClip.setSequence("shark_mad", true);
            Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s36_shark_mad);
			SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN36__SMS_SHARK_KAKA);
		}
		else if (phoneMessageData.messageType == PhoneGameScript.PhoneMessageTypeEnum.FeedFish)
		{
			// Set before the crab's reaction ends, so the crab callback idles the crab while the
			// shark is away.
			mStateSharkFeedingFish = true;
			mCrabGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
			mCrabGAFMovieClip.setSequence(Singleton<GameManager>.Instance.screen36State.crabEyeFellDown ? "shark_empty message_NE" : "shark_empty message", true);
			mSharkGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
			mSharkGAFMovieClip.setSequence("shark_fish", true);
			SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN36__SMS_FEED_FISH);
		}
		else if (phoneMessageData.messageType == PhoneGameScript.PhoneMessageTypeEnum.Selfie)
		{
			mCrabGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
			mCrabGAFMovieClip.setSequence(Singleton<GameManager>.Instance.screen36State.crabEyeFellDown ? "shark_selfi_NE" : "shark_selfi", true);
			mSharkGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
			mSharkGAFMovieClip.setSequence(Singleton<GameManager>.Instance.screen36State.crabEyeFellDown ? "shark_selfi_NE" : "shark_selfi", true);
			// remove fish icons
			mUIFish1.SetActive(false);
			mUIFish2.SetActive(false);
			mUIFish3.SetActive(false);
			StartCoroutine(ShowSelfieFlash());
            Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s36_selfi);
			// Lights come on for good only if all three fish are inserted and the channels are set
			// to this exact combination. Any other selfie plays the electricity briefly and turns
			// it off.
			if (Singleton<GameManager>.Instance.screen36State.numOfFishInTank == 3
			    && Singleton<GameManager>.Instance.screen36State.fishTankIndex[0] == 5
			    && Singleton<GameManager>.Instance.screen36State.fishTankIndex[1] == 4
			    && Singleton<GameManager>.Instance.screen36State.fishTankIndex[2] == 2)
			{
				StartCoroutine(ShowElectricity(true));
                SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN36__CURRENT_WORKING);
				Singleton<SocialServicesHelper>.Instance.MarkAchievment("ACHIEVEMENT_ID_CURRENT_WORKING", 100d);
			}
			else
			{
				StartCoroutine(ShowElectricity(false));
			}
			SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN36__SMS_SELFIE);
		}
		mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
		mHeroGAFMovieClip.setSequence("put_phone", true);
		mTVGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
		mTVGAFMovieClip.setSequence("tv_blank", true);
	}
	
	private IEnumerator ShowSelfieFlash()
	{
		// The 9.9-second wait matches ShowElectricity's wait, so the flash and the electricity
		// start together.
		yield return new WaitForSeconds(9.9f);
		mAnimator.Play("Screen36SelfieFlash", 2, 0);
	}
	
	/// <summary>
	/// Turns on the electricity effect after the selfie delay. With andOpenLights it stays on and
	/// screen39State.allLightsAreOn is persisted, which OnStartScreen reads to restore the effect
	/// and OnUIPress reads to lock fish switching. Otherwise, after 3 more seconds, the sound,
	/// overlay and sequence are turned off and layer 1 returns to "New State".
	/// </summary>
	private IEnumerator ShowElectricity(bool andOpenLights)
	{
		yield return new WaitForSeconds(9.9f);
		mElectricitySequence.SetActive(true);
		mAnimator.Play("Screen36ElectricityAnimation", 1, 0);
        Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s36_electric_loop, true, 0, 1f);
		mFishElectricityGAFMovieClip.gameObject.SetActive(true);
		mFishElectricityGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
		mFishElectricityGAFMovieClip.setSequence("electricity_loop", true);
		if (andOpenLights)
		{
			Singleton<GameManager>.Instance.screen39State.allLightsAreOn = true;
			Debug.Log("All lights are on in cave!");
		}
		else
		{
			yield return new WaitForSeconds(3f);
            Singleton<AudioManager>.Instance.StopSound2();
			mFishElectricityGAFMovieClip.gameObject.SetActive(false);
			mElectricitySequence.SetActive(false);
			mAnimator.Play("New State", 1, 0);
		}
	}
	
	private void StartSimonGame(bool isFirstTry)
	{
		// -1 so the first SetNextSimonGameSequence call produces step 0. Earlier step values are
		// left in the array and overwritten as rounds are rebuilt.
		mSimonGameCurrentSequenceIndex = -1;
		mSimonGameUserCurrentSequqnceIndex = 0;
		
		StartCoroutine(ShowSimonGameStartEffect(isFirstTry));
	}
	
	/// <summary>
	/// Lights the six TVs one after another, 0.2 seconds each, briefly shows the score sprite,
	/// resets the dots to 0 of the level count and starts the first round. On a first try the
	/// 3-second lead already spans the hero's cable animation, so the round skips its extra
	/// 1-second wait; restarts take that wait instead. On a first try the first tone comes 3 + 7 ×
	/// 0.2 = 4.4 seconds after the call.
	/// </summary>
	private IEnumerator ShowSimonGameStartEffect(bool isFirstTry)
	{
		if (isFirstTry)
		{
			yield return new WaitForSeconds(3);
		}
		
		mSimonGameTVScripts[0].gameObject.SetActive(true);
		mSimonGameTVScripts[0].EnableWhitePlate(true);
		yield return new WaitForSeconds(SIMON_GAME_START_DELAY_TIME);
		mSimonGameTVScripts[0].EnableWhitePlate(false);
		mSimonGameTVScripts[0].EnableCircle();
		
		mSimonGameTVScripts[1].gameObject.SetActive(true);
		mSimonGameTVScripts[1].EnableWhitePlate(true);
		yield return new WaitForSeconds(SIMON_GAME_START_DELAY_TIME);
		mSimonGameTVScripts[1].EnableWhitePlate(false);
		mSimonGameTVScripts[1].EnableCircle();		
		
		mSimonGameTVScripts[2].gameObject.SetActive(true);
		mSimonGameTVScripts[2].EnableWhitePlate(true);
		yield return new WaitForSeconds(SIMON_GAME_START_DELAY_TIME);
		mSimonGameTVScripts[2].EnableWhitePlate(false);
		mSimonGameTVScripts[2].EnableCircle();		
		
		mSimonGameTVScripts[3].gameObject.SetActive(true);
		mSimonGameTVScripts[3].EnableWhitePlate(true);
		yield return new WaitForSeconds(SIMON_GAME_START_DELAY_TIME);
		mSimonGameTVScripts[3].EnableWhitePlate(false);
		mSimonGameTVScripts[3].EnableCircle();		
		
		mSimonGameTVScripts[4].gameObject.SetActive(true);
		mSimonGameTVScripts[4].EnableWhitePlate(true);
		yield return new WaitForSeconds(SIMON_GAME_START_DELAY_TIME);
		mSimonGameTVScripts[4].EnableWhitePlate(false);
		mSimonGameTVScripts[4].EnableCircle();		
		
		mSimonGameTVScripts[5].gameObject.SetActive(true);
		mSimonGameTVScripts[5].EnableWhitePlate(true);
		yield return new WaitForSeconds(SIMON_GAME_START_DELAY_TIME);
		mSimonGameTVScripts[5].EnableWhitePlate(false);
		mSimonGameTVScripts[5].EnableCircle();		
		
		mSimonGameScoreSpriteRenderer.gameObject.SetActive(true);
		
		yield return new WaitForSeconds(SIMON_GAME_START_DELAY_TIME);
		
		mSimonGameScoreSpriteRenderer.gameObject.SetActive(false);
		ShowSimonDots(0, Singleton<GameManager>.Instance.playerData.configuration.simonGameNumOfLevels);
		
		StartCoroutine(SetNextSimonGameSequence(! isFirstTry));
	}
	
	/// <summary>
	/// Paints dots [0, numberOfDots) white, [numberOfDots, numOfLevels) black and clears the rest
	/// up to 16. For example (2, 5) gives dots 0–1 white, 2–4 black and 5–15 hidden; (0, 0) clears
	/// every dot.
	/// </summary>
	private void ShowSimonDots(int numberOfDots, int numOfLevels)
	{
		for (var i = 0; i < numberOfDots; i++)
		{
			mSimonGameScoreDots[i].sprite = mSimonWhiteDot;
		}
		
		for (var i = numberOfDots; i < numOfLevels; i++)
		{
			mSimonGameScoreDots[i].sprite = mSimonBlackDot;
		}
		
		for (var i = numOfLevels; i < 16; i++)
		{
			mSimonGameScoreDots[i].sprite = null;
		}
	}
	
	/// <summary>
	/// Marks the wrong TV with an X after 0.4 seconds, clears the dots 1.5 seconds later, bursts
	/// loud noise on all TVs for 1.15 seconds, returns them to regular noise and restarts with a
	/// new sequence.
	/// </summary>
	private IEnumerator ShowGameFailSequence(int buttonFailIndex)
	{
		yield return new WaitForSeconds(0.4f);
		mSimonGameTVScripts[buttonFailIndex].ShowXAnimation();
		
		yield return new WaitForSeconds(1.5f);
		mSimonGameTVScripts[buttonFailIndex].AfterXAnimation();
		ShowSimonDots(0, 0);
		for (var i = 0; i < NUM_OF_SIMON_GAME_BUTTONS; i++)
		{
			mSimonGameTVScripts[i].ShowNoiseLoud();
		}
		
		yield return new WaitForSeconds(1.15f);
		for (var i = 0; i < NUM_OF_SIMON_GAME_BUTTONS; i++)
		{
			mSimonGameTVScripts[i].ShowNoiseRegular();
		}
		
		StartSimonGame(false);
	}
	
	/// <summary>
	/// One Simon round. Input stays disabled while the round plays. All earlier steps are replayed,
	/// then one random step is appended and shown. For example, when the index becomes 2, steps 0
	/// and 1 replay at 1-second intervals, step 2 is drawn and played, and input turns on 1 second
	/// later, about 3 seconds in all, plus 1 more when waitForUserActionToFinish is true.
	/// </summary>
	private IEnumerator SetNextSimonGameSequence(bool waitForUserActionToFinish)
	{
		SetSimonGameButtonEnabled(false);
		if (waitForUserActionToFinish)
		{
			yield return new WaitForSeconds(SIMON_GAME_DELAY_TIME_IN_SEQUENCE);
		}
		
		++mSimonGameCurrentSequenceIndex;
		for (var i = 0; i < mSimonGameCurrentSequenceIndex; i++)
		{
			mSimonGameTVScripts[mSimonGameSequences[i]].MakePressEffect();
            Singleton<AudioManager>.Instance.PlaySound(SIMON_SOUNDS[mSimonGameSequences[i]]);
			yield return new WaitForSeconds(SIMON_GAME_DELAY_TIME_IN_SEQUENCE);
		}
		
		mSimonGameSequences[mSimonGameCurrentSequenceIndex] = UnityEngine.Random.Range(0, NUM_OF_SIMON_GAME_BUTTONS);
		mSimonGameTVScripts[mSimonGameSequences[mSimonGameCurrentSequenceIndex]].MakePressEffect();
        Singleton<AudioManager>.Instance.PlaySound(SIMON_SOUNDS[mSimonGameSequences[mSimonGameCurrentSequenceIndex]]);
		Debug.Log("Simon value: " + mSimonGameSequences[mSimonGameCurrentSequenceIndex] + ", index: " 
		          + mSimonGameCurrentSequenceIndex);
		yield return new WaitForSeconds(SIMON_GAME_DELAY_TIME_IN_SEQUENCE);
		SetSimonGameButtonEnabled(true);
	}
	
	private void SetSimonGameButtonEnabled(bool bEnabled)
	{
		for (var i = 0; i < NUM_OF_SIMON_GAME_BUTTONS; i++)
		{
			mSimonGameButtons[i].SetActive(bEnabled);
		}
	}
	
	public override void OnUIPress(GameObject UIObject)
	{
		// Routes taps. When the target needs another spot, a pending flag is set and a walk
		// starts; the idle state reached at the end consumes the flag. The TV tap is direct from
		// the right spot, and from the TV spot it walks right only while the crab is not working
		// out.
		if (UIObject.Equals(mUITV))
		{
			if (mState == SCREEN_STATE.IdleRight)
			{
				SetState(SCREEN_STATE.HandleTV);
			}
			else if (mState == SCREEN_STATE.IdleTV)
			{
				if (mStateCrabWorkingOut == false)
				{
					mStatePendingHandleTV = true;
					SetState(SCREEN_STATE.GoIdleRight);
				}
			}
			else
			{
				// Every other state, such as the left spot or a running action, queues HandleTV
				// behind a walk to the right spot.
				mStatePendingHandleTV = true;
				SetState(SCREEN_STATE.GoIdleRight);
			}
		}
		else if (UIObject.Equals(mUIIdleRight))
		{
			SetState(SCREEN_STATE.GoIdleRight);
		}
		else if (UIObject.Equals(mUIPhone))
		{
			// The phone can only be taken once the tape is in and the crab is working out.
			if (mStateCrabWorkingOut)
			{
				SetState(SCREEN_STATE.HandlePhone);
			}
		}
		else if (UIObject.Equals(mUIIdleLeft))
		{
			SetState(SCREEN_STATE.GoIdleLeft);
		}
		else if (UIObject.Equals(mUIGoOutLeft))
		{
			SetState(SCREEN_STATE.GoOutLeft);
		}
		else if (UIObject.Equals(mUIGoOutRight))
		{
			SetState(SCREEN_STATE.GoOutRight);
		}
		else if (UIObject.Equals(mUIEye))
		{
			// The eye is picked up from the right spot, so from the left or TV spot the hero walks
			// there first.
			if (mState == SCREEN_STATE.IdleLeft || mState == SCREEN_STATE.IdleTV)
			{
				mStatePendingTakeEye = true;
				SetState(SCREEN_STATE.GoIdleRight);
			}
			else
			{
				SetState(SCREEN_STATE.TakeEye);
			}
		}
		else if (UIObject.Equals(mUIWorm))
		{
			SetState(SCREEN_STATE.TakeWorm);
		}
		else if (UIObject.Equals(mUIFishTank))
		{
			// The fish tank, cable and shark are handled from the left spot. For the shark, the
			// walk left is queued only from the right or TV spot; from any other state HelloShark
			// starts directly.
			if (mState == SCREEN_STATE.IdleLeft)
			{
				SetState(SCREEN_STATE.HandleFishTank);
			}
			else
			{
				mStatePendingHandleFishTank = true;
				SetState(SCREEN_STATE.GoIdleLeft);
			}
		}
		else if (UIObject.Equals(mUIShark))
		{
			if (mState == SCREEN_STATE.IdleRight || mState == SCREEN_STATE.IdleTV)
			{
				mStatePendingHelloShark = true;
				SetState(SCREEN_STATE.GoIdleLeft);
			}
			else
			{
				SetState(SCREEN_STATE.HelloShark);
			}
		}
		else if (UIObject.Equals(mUICrab))
		{
			// The crab is greeted from the right spot, so from the left or TV spot the hero walks
			// there first.
			if (mState == SCREEN_STATE.IdleLeft || mState == SCREEN_STATE.IdleTV)
			{
				mStatePendingHelloCrab = true;
				SetState(SCREEN_STATE.GoIdleRight);
			}
			else
			{
				SetState(SCREEN_STATE.HelloCrab);
			}
		}
		else if (UIObject.Equals(mUICable))
		{
			if (mState == SCREEN_STATE.IdleLeft)
			{
				SetState(SCREEN_STATE.HandleCable);
			}
			else
			{
				mStatePendingHandleCable = true;
				SetState(SCREEN_STATE.GoIdleLeft);
			}
		}
        else if (UIObject.Equals(mUIFish1))
        {
            // Fish channels are locked once the lights are on, which keeps the winning combination
            // in place.
            if (!Singleton<GameManager>.Instance.screen39State.allLightsAreOn)
            {
                HandleFishSwitch(0);
            }
        }
        else if (UIObject.Equals(mUIFish2))
        {
            if (!Singleton<GameManager>.Instance.screen39State.allLightsAreOn)
            {
                HandleFishSwitch(1);
            }
        }
        else if (UIObject.Equals(mUIFish3))
        {
            if (!Singleton<GameManager>.Instance.screen39State.allLightsAreOn)
            {
                HandleFishSwitch(2);
            }
        }
	}
	
	/// <summary>
	/// Entry point for the Simon TV buttons. Presses are ignored while the phone is in play.
	/// </summary>
	public void OnUITVGamePress(int buttonIndex)
	{
		if (! mStatePhoneOnScreen)
		{
			SimonGameButtonPressed(buttonIndex);
		}
	}

	private void HandleFishSwitch(int fishIndex)
	{
		// Advances the chosen fish to its next channel, wrapping 11 to 1 (12 never persists). For
		// example, index 11 becomes 12, is reset to 1, and "fish_1_switch" plays once, after which
		// the fish callback loops "fish_1".
		Singleton<GameManager>.Instance.screen36State.fishTankIndex[fishIndex]++;
		if (Singleton<GameManager>.Instance.screen36State.fishTankIndex[fishIndex] == MAX_NUM_OF_FISHTANK_SEQUENCE + 1)
		{
			Singleton<GameManager>.Instance.screen36State.fishTankIndex[fishIndex] = 1;
		}
		GAFBakedMovieClip fishGAF = mFish1GAFMovieClip;
		if (fishIndex == 1)
		{
			fishGAF = mFish2GAFMovieClip;
		}
        else if (fishIndex == 2)
		{
			fishGAF = mFish3GAFMovieClip;
		}
		fishGAF.settings.wrapMode = GAFWrapMode.Once;
		fishGAF.setSequence("fish_" + Singleton<GameManager>.Instance.screen36State.fishTankIndex[fishIndex] + "_switch", true);
        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s36_switch_fish);
	}
	
	/// <summary>
	/// Checks one press against the expected step. The win check comes first, so matching the step
	/// at index simonGameNumOfLevels − 1 wins even though it also ends the round. Otherwise,
	/// matching the current round's last step starts the next round, and any other match moves the
	/// expected index forward. A mismatch disables input, reports how far the player got and
	/// restarts through the fail sequence. For example, with 5 levels and round index 2, correct
	/// presses at user indices 0 and 1 advance, and the press at 2 shows 3 white dots and starts
	/// round 3.
	/// </summary>
	private void SimonGameButtonPressed(int buttonIndex)
	{
		Debug.Log("Index: " + buttonIndex);
		Singleton<AudioManager>.Instance.PlaySound(SIMON_SOUNDS[buttonIndex]);
		mSimonGameTVScripts[buttonIndex].MakePressEffect();
		
		if (buttonIndex == mSimonGameSequences[mSimonGameUserCurrentSequqnceIndex])
		{
			// ok
			Debug.Log("OK, user sequence: " + mSimonGameUserCurrentSequqnceIndex);
			if (mSimonGameUserCurrentSequqnceIndex == Singleton<GameManager>.Instance.playerData.configuration.simonGameNumOfLevels - 1)
			{
				// Win the game
				Debug.Log("Win simon game");
                Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s36_simon_win);
				Singleton<GameManager>.Instance.screen36State.wonSimonGame = true;
				// On a win, the current round is the last one, so mSimonGameCurrentSequenceIndex +
				// 1 equals the level count and every dot is white.
				ShowSimonDots(mSimonGameCurrentSequenceIndex + 1, Singleton<GameManager>.Instance.playerData.configuration.simonGameNumOfLevels);
				SetSimonGameButtonEnabled(false);
				StartCoroutine(ShowSimonGameWinSequence());
				SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN36__WON_SIMON_GAME);
				Singleton<AnalyticsUtils>.Instance.SendSimonGameResult(mSimonGameUserCurrentSequqnceIndex, true);
				Singleton<SocialServicesHelper>.Instance.MarkAchievment("ACHIEVEMENT_ID_TAKE_THE_TV", 100d);
			}
			else if (mSimonGameUserCurrentSequqnceIndex == mSimonGameCurrentSequenceIndex)
			{
				Debug.Log("Simon level " + mSimonGameCurrentSequenceIndex + " is finished");
				// start next round
				mSimonGameUserCurrentSequqnceIndex = 0;
				ShowSimonDots(mSimonGameCurrentSequenceIndex + 1, Singleton<GameManager>.Instance.playerData.configuration.simonGameNumOfLevels);
				StartCoroutine(SetNextSimonGameSequence(true));
			}
			else
			{
				// next move
				mSimonGameUserCurrentSequqnceIndex++;
			}
		}
		else
		{
			// not ok
			Debug.Log("Not OK - failed");
			SetSimonGameButtonEnabled(false);
            Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s36_simon_wrong);
			StartCoroutine(ShowGameFailSequence(buttonIndex));
			Singleton<AnalyticsUtils>.Instance.SendSimonGameResult(mSimonGameUserCurrentSequqnceIndex, false);
		}
	}
	
	/// <summary>
	/// Win display. It plays each TV's win effect, flashes the white plates three times at 1-second
	/// steps, hides the first TV, reveals the solution on the four middle TVs 0.3 seconds apart
	/// (after an initial 0.3 seconds), clears the dots and hides the last TV. This is the same end
	/// state OnStartScreen restores for a won game.
	/// </summary>
	private IEnumerator ShowSimonGameWinSequence()
	{
		for (var i = 0; i < mSimonGameTVScripts.Length; i++)
		{
			mSimonGameTVScripts[i].WinEffect();
		}
		
		yield return new WaitForSeconds(1.5f);
		
		for (var i = 0; i < mSimonGameTVScripts.Length; i++)
		{
			mSimonGameTVScripts[i].EnableWhitePlate(true);
		}
		
		yield return new WaitForSeconds(1f);
		
		for (var i = 0; i < mSimonGameTVScripts.Length; i++)
		{
			mSimonGameTVScripts[i].EnableWhitePlate(false);
		}
		
		yield return new WaitForSeconds(1f);
		
		for (var i = 0; i < mSimonGameTVScripts.Length; i++)
		{
			mSimonGameTVScripts[i].EnableWhitePlate(true);
		}
		
		yield return new WaitForSeconds(1f);
		
		mSimonGameTVScripts[0].gameObject.SetActive(false);

		yield return new WaitForSeconds(0.3f);
		for (var i = 1; i < mSimonGameTVScripts.Length - 1; i++)
		{
			yield return new WaitForSeconds(0.3f);
			mSimonGameTVScripts[i].ShowSolution();
		}
		ShowSimonDots(0, 0);
		
		yield return new WaitForSeconds(0.3f);
		
		mSimonGameTVScripts[mSimonGameTVScripts.Length - 1].gameObject.SetActive(false);
	}
	
	public override int GetPicHintIndex(bool activated)
	{
		// Returns the hint for the first unmet goal, checked in this order: cable, tape, eye,
		// worm, fish items, then the screen 35 TV game. When every check passes it returns 0.
		var hintID = 0;
		if (! Singleton<GameManager>.Instance.screen36State.cableIsConnected)
		{
			hintID = HintsManager.SCREEN_36_CONNECT_CABLE;
		}
		else if (! Singleton<GameManager>.Instance.screen36State.cassetteInVCR)
		{
			hintID = HintsManager.SCREEN_36_PUT_TAPE;
		}
		else if (! Singleton<GameManager>.Instance.screen36State.tookEye)
		{
			hintID = HintsManager.SCREEN_36_SMS_SHARK_KAKA;
		}
		else if (! Singleton<GameManager>.Instance.screen36State.tookWorm)
		{
			hintID = HintsManager.SCREEN_36_TAKE_WORM;
		}
		else if (Singleton<GameManager>.Instance.screen35State.fishTVCount > 0)
		{
			hintID = HintsManager.SCREEN_36_ADD_TV;
		}
		else if (! Singleton<GameManager>.Instance.screen35State.wonTVGame)
		{
			hintID = HintsManager.SCREEN_36_SIMON_GAME;
		}
		
		return hintID;
	}
}
