/*
 * Runs one interactive scene in which a hero, a bird, a giraffe, an armadillo and an elephant act
 * out baked GAF animations in response to taps on UI hotspots. Start caches the scene objects and
 * hooks the end-of-sequence callbacks of the five clips, and OnStartScreen rebuilds the props from
 * flags kept in GameManager and picks an entry state. OnUIPress turns taps into SetState calls,
 * or, when a posture change must play first, into a pending flag that a later "up" callback
 * consumes. SetState starts each state's animations and sounds, and the idle states switch on the
 * hotspots they allow. The on_stop_play handlers read which sequence just ended to choose the next
 * state, change GameManager flags, or hand off to another screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using DG.Tweening;

public class Screen44Manager : ScreenBaseScript {
	/// <summary>
	/// Current state. SetState compares against it to ignore repeated transitions, and several
	/// cases and tap branches read it as the previous state. Until the first SetState it holds the
	/// enum default, None (0).
	/// </summary>
	private SCREEN_STATE mState;

	/// <summary>
	/// Scrolled in an endless loop by StartCloudMovement.
	/// </summary>
	private GameObject mCloud;
	
	/// <summary>
	/// Callbacks on these clips, registered in Start, fire when a sequence ends. Nearly every state
	/// change after the first is driven by those callbacks rather than by taps directly.
	/// </summary>
	private GAF.Core.GAFBakedMovieClip mHeroGAFMovieClip;
	private GAF.Core.GAFBakedMovieClip mBirdGAFMovieClip;
	private GAF.Core.GAFBakedMovieClip mGiraffeGAFMovieClip;
	private GAF.Core.GAFBakedMovieClip mArmadilGAFMovieClip;
	private GAF.Core.GAFBakedMovieClip mElephantGAFMovieClip;

	/// <summary>
	/// Tap targets. OnUIPress identifies the tapped object by comparing it with these fields, so
	/// each must be resolved in Start. The Idle1, IdleElephant, NoseInMouthIdle, Dancing and
	/// InflatedIdle cases switch subsets of them on.
	/// </summary>
	private GameObject mUIStick;
	private GameObject mUIExitRight;
	private GameObject mUIExitLeft;
	private GameObject mUICashMachine;
	private GameObject mUIBirdIdle;
	private GameObject mUIHeroIdle;
	private GameObject mUIGiraffe;
	private GameObject mUIArmadiloMoney;
	private GameObject mUIMachineHole;
	private GameObject mUIElephant;
	private GameObject mUIHeroIdle5;
	private GameObject mUIBirdIdle5;
	private GameObject mUIPaper;
	private GameObject mUISkull;
	private GameObject mUIArmadiloAndGiraffe;
	private GameObject mUILeftArea;
	private GameObject mUIExitLeftStrong;

	/// <summary>
	/// Scene props whose visibility OnStartScreen restores from the persistent screen44State flags.
	/// </summary>
	private GameObject mStick;
	private GameObject mCoverDown;
	/// <summary>
	/// Kept as a SpriteRenderer because its sortingOrder is raised above the hero during the
	/// bird_out sequences and set back to 10 afterwards.
	/// </summary>
	private SpriteRenderer mCoverHole;
	private GameObject mCashMachine;
	private GameObject mPipeLeftPart;
	private GameObject mPipeRightPart;
	private GameObject mNewspaper;
	private GameObject mSkullBk;
	private GameObject mSkullWithBall;
	private GameObject mSkullNoBall;

	/// <summary>
	/// True when the bird is the one seated and the hero stands; false after the hero's "sit"
	/// sequence ends. Idle1 uses it to choose between the bird and hero hotspots. Actions that need
	/// the hero standing first play "up" and queue the action in a pending flag.
	/// </summary>
	private bool mStateBirdIsSitting;
	/// <summary>
	/// Pending flags are set in OnUIPress or SetState when a preparatory "up" animation must finish
	/// first. They are cleared by the "up" branch of the hero or bird stop handler, which then
	/// enters the queued state. Only the first set flag in that branch's check order is consumed
	/// per "up".
	/// </summary>
	private bool mStatePendingHandleElephant;
	private bool mStatePendingTakeStick;
	/// <summary>
	/// Set to 2 when "jump" ends and decremented at each "jump_loop" end. Trace: 2 → first loop end
	/// gives 1 and plays the single-jump sound again; second loop end gives 0 and plays
	/// jump_to_idle5.
	/// </summary>
	private int mStateHeroJumpLoopCounter;
	/// <summary>
	/// Set by tapping the elephant or the bird-idle5 hotspot while in HeroJumpOnElephant. It is
	/// checked at each jump_loop end ahead of the counter, so it can cut the jump short and trigger
	/// flower_out.
	/// </summary>
	private bool mStatePendingJumpTogetherWithHero;
	private bool mStatePendingBirdOnWayToCactus;
	private bool mStatePendingExitLeft;
	private bool mStatePendingExitRight;
	private bool mPendingHandleGiraffe;

	/// <summary>
	/// Resolves every scene reference, registers the clip callbacks, clears the pending flags, then
	/// calls StartCommon last so all of this is ready first.
	/// </summary>
	private void Start () {
		// Assigned before InitBaseScript runs.
		mScreenIndex = 45;

		InitBaseScript ();
		
		// GameObject.Find returns null for a missing or inactive object, and the later SetActive
		// or GetComponent calls would then throw. All of these objects must be active and present
		// when Start runs.
		mCloud = GameObject.Find ("Cloud44");

		mUIStick = GameObject.Find ("UI_44Stick");
		mUIExitRight = GameObject.Find ("UI_AR44ExitRight");
		mUIExitLeft = GameObject.Find ("UI_AL44ExitLeft");
		mUICashMachine = GameObject.Find ("UI_CashMachine");
		mUIBirdIdle = GameObject.Find ("UI_BirdIdle");
		mUIHeroIdle = GameObject.Find ("UI_HeroIdle");
		mUIGiraffe = GameObject.Find ("UI_Giraffe");
		mUIArmadiloMoney = GameObject.Find ("UI_ArmadiloMoney");
		mUIMachineHole = GameObject.Find ("UI_MachineHole");
		mUIElephant = GameObject.Find ("UI_Elephant");
		mUIHeroIdle5 = GameObject.Find ("UI_HeoIdle5");
		mUIBirdIdle5 = GameObject.Find ("UI_BirdIdle5");
		mUIPaper = GameObject.Find ("UI_Paper");
		mUISkull = GameObject.Find ("UI_Skull");
		mUIArmadiloAndGiraffe = GameObject.Find ("UI_44ArmadilAndGiraffe");
		mUILeftArea = GameObject.Find ("UI_44LeftArea");
		mUIExitLeftStrong = GameObject.Find ("UI_AL44ExitLeftStrong");

		mStick = GameObject.Find ("stick44");
		mCoverDown = GameObject.Find ("cash_machine_cover_down44");
		// GetComponent is called on the Find result directly, so a missing object throws here
		// rather than later.
		mCoverHole = GameObject.Find ("cash_machine_hole44").GetComponent<SpriteRenderer>();
		mCashMachine = GameObject.Find ("cash_machine44");
		mPipeLeftPart = GameObject.Find ("pipe44_part1");
		mPipeRightPart = GameObject.Find ("pipe44_part2");
		mNewspaper = GameObject.Find ("newspaper44");
		mSkullBk = GameObject.Find ("skull_bk");
		mSkullWithBall = GameObject.Find ("skull_with_ball");
		mSkullNoBall = GameObject.Find ("skull_no_ball");

		mHeroGAFMovieClip = GameObject.Find ("hero44c_baked").GetComponent<GAF.Core.GAFBakedMovieClip> ();
		mBirdGAFMovieClip = GameObject.Find ("bird44b_baked").GetComponent<GAF.Core.GAFBakedMovieClip> ();
		mGiraffeGAFMovieClip = GameObject.Find ("giraffe44_baked").GetComponent<GAF.Core.GAFBakedMovieClip> ();
		mArmadilGAFMovieClip = GameObject.Find ("armadillo44_baked").GetComponent<GAF.Core.GAFBakedMovieClip> ();
		mElephantGAFMovieClip = GameObject.Find ("elephant44b_baked").GetComponent<GAF.Core.GAFBakedMovieClip> ();
		
		// Hero handler: dispatches on the name of the sequence that just finished. Most branches
		// loop the hero in idle1 and return to Idle1. Some leave the screen with
		// SendScreenFinishedEvent, and some chain straight into another one-shot sequence without
		// changing state.
		mHeroGAFMovieClip.on_stop_play += (GAFInternal.Core.IGAFMovieClip movieClip) => {
			string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
			// First entrance finished: the bird settles into a looping sit and the bird-seated
			// flag is set before Idle1 chooses hotspots from it.
			if (sequenceName.Equals("enter1")) {
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mHeroGAFMovieClip.setSequence("idle1");
				mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mBirdGAFMovieClip.setSequence("sit");
				mStateBirdIsSitting = true;
				SetState(SCREEN_STATE.Idle1);
			} else if (sequenceName.Equals("stick")) {
				Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S44_Stick);
				Singleton<GameManager>.Instance.screen44State.stickOnFloor = false;
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mHeroGAFMovieClip.setSequence("idle1");
				SetState(SCREEN_STATE.Idle1);
			} else if (sequenceName.Equals("idle1_to_traffic")) {
				// The right exit leads to a different screen index depending on whether the flower
				// is out: 48 if so, 47 otherwise.
				if (Singleton<GameManager>.Instance.screen44State.flowerisOut) {
					SendScreenFinishedEvent(false, 48, false);
				} else {
					SendScreenFinishedEvent(false, 47, true);
				}
			} else if (sequenceName.Equals("idle1_to_cactus")) {
				// enterFrom is written before the finish event so the next screen can read how it
				// was entered.
				Singleton<GameManager>.Instance.screen45State.enterFrom = GameManager.Screen45State.EnterFromEnum.Right;
				SendScreenFinishedEvent(false, 46, true);
			} else if (sequenceName.Equals("out_no")) {
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mHeroGAFMovieClip.setSequence("idle1");
				SetState(SCREEN_STATE.Idle1);
			} else if (sequenceName.Equals("stop")) {
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mHeroGAFMovieClip.setSequence("idle1");
				mGiraffeGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mGiraffeGAFMovieClip.setSequence("idle1");
				mArmadilGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mArmadilGAFMovieClip.setSequence("idle1");
				Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s44_Cash_idle1_loop, true, 0.0f, 1.0f);
				SetState(SCREEN_STATE.Idle1);
			} else if (sequenceName.Equals("sit")) {
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mHeroGAFMovieClip.setSequence("sit_idle");
				mStateBirdIsSitting = false;
				SetState(SCREEN_STATE.Idle1);
			} else if (sequenceName.Equals("up")) {
				// The hero has stood up. The first pending action in this order wins: giraffe,
				// exit right, exit left, stick. With none pending it is a plain HeroUp and the
				// bird sits again.
				if (mPendingHandleGiraffe) {
					mPendingHandleGiraffe = false;
					SetState(SCREEN_STATE.HandleGiraffe);
				} else if (mStatePendingExitRight) {
					mStatePendingExitRight = false;
					SetState(SCREEN_STATE.ExitRight);
				} else if (mStatePendingExitLeft) {
					mStatePendingExitLeft = false;
					SetState(SCREEN_STATE.ExitLeft);
				} else if (mStatePendingTakeStick) {
					mStatePendingTakeStick = false;
					SetState(SCREEN_STATE.TakeStick);
				} else {
					mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
					mHeroGAFMovieClip.setSequence("idle1");
					mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
					mBirdGAFMovieClip.setSequence("sit_idle");
					mStateBirdIsSitting = true;
					SetState(SCREEN_STATE.Idle1);
				}
			} else if (sequenceName.Equals("music")) {
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mHeroGAFMovieClip.setSequence("idle2");
				mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				mBirdGAFMovieClip.setSequence("music_loop");
				mGiraffeGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				mGiraffeGAFMovieClip.setSequence("music_loop");
				Singleton<AudioManager>.Instance.StopSound2();
				Singleton<AudioManager>.Instance.BackgroundMusicVolumeChange(AppConfigurationScript.DesertChapterMusicOffVolume, 2.0f);
				Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s44_Cash_bird_music_loop, true, 0.0f, 1.0f);
				SetState(SCREEN_STATE.Dancing);
			} else if (sequenceName.Equals("music_finish")) {
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				mHeroGAFMovieClip.setSequence("idle1");
				mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				mBirdGAFMovieClip.setSequence("sit");
				mGiraffeGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				mGiraffeGAFMovieClip.setSequence("idle1");
				mStateBirdIsSitting = true;
				Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s44_Cash_idle1_loop, true, 0.0f, 1.0f);
				Singleton<AudioManager>.Instance.BackgroundMusicVolumeChange(AppConfigurationScript.DesertChapterMusicOnVolume, 2.0f);
				SetState(SCREEN_STATE.Idle1);
			} else if (sequenceName.Equals("take_money")) {
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				mHeroGAFMovieClip.setSequence("idle1");
				mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				mBirdGAFMovieClip.setSequence("sit");
				mGiraffeGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mGiraffeGAFMovieClip.setSequence("fight");
				mArmadilGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mArmadilGAFMovieClip.setSequence("fight");
				Singleton<GameManager>.Instance.screen44State.areGuysFighting = true;
				Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s44_Cash_giraffe_and_armadillo_fight_loop, true, 0.3f, 1.0f);
				StartCoroutine(TurnOffFightLoop());
				mStateBirdIsSitting = true;
				SetState(SCREEN_STATE.Idle1);
			} else if (sequenceName.Equals("elephant_enter")) {
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mHeroGAFMovieClip.setSequence("idle1");
				mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				mBirdGAFMovieClip.setSequence("sit");
				mElephantGAFMovieClip.GetComponent<Renderer>().enabled = true;
				Singleton<GameManager>.Instance.screen44State.elephantOnScreen = true;
				mStateBirdIsSitting = true;
				SetState(SCREEN_STATE.Idle1);
			} else if (sequenceName.Equals("cash")) {
				mCashMachine.SetActive(true);
				mArmadilGAFMovieClip.settings.spriteLayerValue = Singleton<GameManager>.Instance.screen44State.armadilLayer;
				mGiraffeGAFMovieClip.settings.spriteLayerValue = Singleton<GameManager>.Instance.screen44State.giraffelLayer;
				RefreshArmadiloAndGiraffe();
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mHeroGAFMovieClip.setSequence("idle1");
				SetState(SCREEN_STATE.Idle1);
			} else if (sequenceName.Equals("cash_bird1")) {
				mCashMachine.SetActive(true);
				SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN44__START_BIRD_GAME);
				Singleton<AudioManager>.Instance.StopBackgroundMusic();
				SendScreenFinishedEvent(false, 41, false);
			} else if (sequenceName.Equals("bird_out1")) {
				mCashMachine.SetActive(true);
				
				mArmadilGAFMovieClip.settings.spriteLayerValue = Singleton<GameManager>.Instance.screen44State.armadilLayer;
				mGiraffeGAFMovieClip.settings.spriteLayerValue = Singleton<GameManager>.Instance.screen44State.giraffelLayer;
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				mHeroGAFMovieClip.setSequence("bird_to_idle1");
				mCoverHole.sortingOrder = mHeroGAFMovieClip.settings.spriteLayerValue+1;
				Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_bird_to_idle1);
			} else if (sequenceName.Equals("bird_to_idle1")) {
				// Puts the cover hole back at sortingOrder 10 after the bird_out sequences raised
				// it above the hero.
				mCoverHole.sortingOrder = 10;
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mHeroGAFMovieClip.setSequence("idle1");
				SetState(SCREEN_STATE.Idle1);
			} else if (sequenceName.Equals("bird_out2")) {
				mCoverHole.sortingOrder = mHeroGAFMovieClip.settings.spriteLayerValue+1;
				mCashMachine.SetActive(true);
				mCoverDown.SetActive(true);
				mCoverHole.gameObject.SetActive(true);
				Singleton<GameManager>.Instance.screen44State.coverOnFloor = true;

				mArmadilGAFMovieClip.settings.spriteLayerValue = Singleton<GameManager>.Instance.screen44State.armadilLayer;
				mGiraffeGAFMovieClip.settings.spriteLayerValue = Singleton<GameManager>.Instance.screen44State.giraffelLayer;
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				mHeroGAFMovieClip.setSequence("bird_to_idle1");
				Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_bird_to_idle1);
			} else if (sequenceName.Equals("idle1_to_pipe")) {
				mArmadilGAFMovieClip.settings.spriteLayerValue = Singleton<GameManager>.Instance.screen44State.armadilLayer;
				mGiraffeGAFMovieClip.settings.spriteLayerValue = Singleton<GameManager>.Instance.screen44State.giraffelLayer;
				RefreshArmadiloAndGiraffe();
				mPipeLeftPart.SetActive(true);
				mPipeRightPart.SetActive(true);
				Singleton<GameManager>.Instance.screen44State.pipeIsOut = true;
				mCoverHole.gameObject.SetActive(false);
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mHeroGAFMovieClip.setSequence("idle1");
				SetState(SCREEN_STATE.Idle1);
			} else if (sequenceName.Equals("nose")) {
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mHeroGAFMovieClip.setSequence("idle5");
				mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mBirdGAFMovieClip.setSequence("nose_idle");
				SetState(SCREEN_STATE.IdleElephant);
			} else if (sequenceName.Equals("jump")) {
				mCashMachine.SetActive(false);
				mPipeLeftPart.SetActive(false);
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mHeroGAFMovieClip.setSequence("jump_loop");
				mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mBirdGAFMovieClip.setSequence("jump_loop");
				Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_jump_loop_one_jump);
				mStateHeroJumpLoopCounter = 2;
				HideOnGoingAnimation();
				mUIBirdIdle5.SetActive(true);
				mUIElephant.SetActive(true);
			} else if (sequenceName.Equals("jump_loop")) {
				// The pending jump-together check comes before the counter test, so a tap on any
				// loop switches to flower_out even if loops remain.
				mStateHeroJumpLoopCounter--;
				
				if (mStatePendingJumpTogetherWithHero) {
					SetState(SCREEN_STATE.JumpTogetherWithHero);
				} else if (mStateHeroJumpLoopCounter == 0) {
					ShowONGoingAnimation();
					mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("jump_to_idle5");
					mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					mBirdGAFMovieClip.setSequence("jump_to_idle5");
					Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_jump_to_idle5);
				} else {
					Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_jump_loop_one_jump);
				}
			} else if (sequenceName.Equals("flower_out")) {
				// Seconds spent on this screen since the first visit stamped screenTimeCounter.
				// For example, 412.7 − 100.0 = 312.7, sent as 312 because the cast to long
				// truncates.
				float currentScreenTime = Time.time - Singleton<GameManager>.Instance.screenTimeCounter;
				Singleton<AnalyticsUtils>.Instance.SendScreenTiming(gameObject.name, (long)currentScreenTime);
				
				Singleton<GameManager>.Instance.screen44State.flowerisOut = true;
				SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN44__FLOWER_OUT);
				Singleton<GameManager>.Instance.screen45State.enterFrom = GameManager.Screen45State.EnterFromEnum.Right;
				SendScreenFinishedEvent(true, 46, true);
			} else if (sequenceName.Equals("jump_to_idle5")) {
				mCashMachine.SetActive(true);
				mPipeLeftPart.SetActive(true);
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mHeroGAFMovieClip.setSequence("idle5");
				mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				mBirdGAFMovieClip.setSequence("connected");
				SetState(SCREEN_STATE.IdleElephant);
			} else if (sequenceName.Equals("cactus_to_idle1")) {
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mHeroGAFMovieClip.setSequence("idle1");
				mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				mBirdGAFMovieClip.setSequence("sit");
				mStateBirdIsSitting = true;
				SetState(SCREEN_STATE.Idle1);
			} else if (sequenceName.Equals("to_money")) {
				Singleton<ScreensManager>.Instance.ShowHintButtons(false, false);
				Singleton<EventManagerScript>.Instance.StartListening("event_cacheMachineClosed", OnCashMashineClosed);
				Singleton<ItemsManager>.Instance.HideBar();
				
				Screen44CashMachineScript.ShowPopup(gameObject.name);
			} else if (sequenceName.Equals("no_money")) {
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mHeroGAFMovieClip.setSequence("idle1");
				SetState(SCREEN_STATE.Idle1);
			} else if (sequenceName.Equals("money")) {
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mHeroGAFMovieClip.setSequence("idle1");
				SetState(SCREEN_STATE.Idle1);
			} else if (sequenceName.Equals("ball")) {
				mSkullNoBall.SetActive(true);
				Singleton<GameManager>.Instance.screen44State.ballInSkull = false;
				Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S44_Ball);
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mHeroGAFMovieClip.setSequence("idle1");
				SetState(SCREEN_STATE.Idle1);
			} else if (sequenceName.Equals("inflates1")) {
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mHeroGAFMovieClip.setSequence("idle5");
				mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mBirdGAFMovieClip.setSequence("nose_idle");
				SetState(SCREEN_STATE.IdleElephant);
			} else if (sequenceName.Equals("inflates2")) {
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mHeroGAFMovieClip.setSequence("idle1");
				mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				mBirdGAFMovieClip.setSequence("sit");
				mStateBirdIsSitting = true;
				SetState(SCREEN_STATE.Idle1);
			} else if (sequenceName.Equals("inflates3")) {
				Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S47_Corc);
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mHeroGAFMovieClip.setSequence("inflates_loop");
				mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mBirdGAFMovieClip.setSequence("inflates_loop");
				SetState(SCREEN_STATE.InflatedIdle);
			} else if (sequenceName.Equals("talk_boss2")) {
				Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S47_Corc);
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mHeroGAFMovieClip.setSequence("sit");
				Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_hero_sit);
				mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mBirdGAFMovieClip.setSequence("idle1");
				SetState(SCREEN_STATE.Idle1);
			} else if (sequenceName.Equals("talk_boss1")) {
				// Reached from ExitLeft in InflatedIdle after the riddle talk: the next screen is
				// told the bird arrives inflated.
				Singleton<GameManager>.Instance.screen45State.enterFrom = GameManager.Screen45State.EnterFromEnum.RightWithBirdInflated;
				SendScreenFinishedEvent(false, 46, true);
			}
		};

		// Bird start handler: plays the sit and up sound effects as those sequences begin.
		mBirdGAFMovieClip.on_start_play += (GAFInternal.Core.IGAFMovieClip movieClip) => {
			string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
			if (sequenceName.Equals("sit")) {
				Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_bird_sit);
			} else if (sequenceName.Equals("up")) {
				Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_bird_up);
			}
		};

		// Bird stop handler: handles the sequences where the bird's clip, not the hero's, decides
		// what happens next.
		mBirdGAFMovieClip.on_stop_play += (GAFInternal.Core.IGAFMovieClip movieClip) => {
			string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
			if (sequenceName.Equals("sit")) {
				// A one-shot "sit" always settles into a looping sit_idle.
				mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mBirdGAFMovieClip.setSequence("sit_idle");
			} else if (sequenceName.Equals("music_loop")) {
				// The bird's music_loop end drives all three clips into music_finish. Hiding the
				// armadillo-money hotspot closes the window that Dancing opened for TakeMoney.
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				mHeroGAFMovieClip.setSequence("music_finish");
				mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				mBirdGAFMovieClip.setSequence("music_finish");
				mGiraffeGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				mGiraffeGAFMovieClip.setSequence("music_finish");
				Singleton<AudioManager>.Instance.StopSound2();
				
				Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_bird_music_finish);

				mUIArmadiloMoney.SetActive(false);
			} else if (sequenceName.Equals("nose_to_cash")) {
				// The nose only touched the cash machine; the bird returns to nose_idle and the
				// elephant idle state.
				mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mBirdGAFMovieClip.setSequence("nose_idle");
				SetState(SCREEN_STATE.IdleElephant);
			} else if (sequenceName.Equals("nose_to_pipe")) {
				// pipeIsConnected is persisted here. HeroJumpOnElephant reads it to choose "jump",
				// and GetPicHintIndex reads it for hints.
				Singleton<GameManager>.Instance.screen44State.pipeIsConnected = true;
				SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN44__PIPE_CONNECTED_TO_ELEPHANE);
				mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				mBirdGAFMovieClip.setSequence("connected");
				SetState(SCREEN_STATE.IdleElephant);
			} else if (sequenceName.Equals("nose_to_idle1")) {
				// The bird's end of nose_to_idle1, not the hero's idle5_to_idle1, is what returns
				// the screen to Idle1. The hero stop handler has no branch for idle5_to_idle1.
				mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				mBirdGAFMovieClip.setSequence("sit");
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mHeroGAFMovieClip.setSequence("idle1");
				mElephantGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				mElephantGAFMovieClip.setSequence("idle1");
				SetState(SCREEN_STATE.Idle1);
			} else if (sequenceName.Equals("mouth_in")) {
				// The mouth_in end opens NoseInMouthIdle, where a hero or elephant tap leads to
				// the inflate sequences.
				mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mBirdGAFMovieClip.setSequence("mouth_idle");
				SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN44__PIPE_IN_MOUTH);
				SetState(SCREEN_STATE.NoseInMouthIdle);
			} else if (sequenceName.Equals("mouth_out")) {
				mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mBirdGAFMovieClip.setSequence("nose_idle");
				SetState(SCREEN_STATE.IdleElephant);
			} else if (sequenceName.Equals("up")) {
				// The bird has risen: a queued trip to the cactus comes first, then a queued
				// elephant action. Otherwise it simply idles standing.
				if (mStatePendingBirdOnWayToCactus) {
					mStatePendingBirdOnWayToCactus = false;
					mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
					mBirdGAFMovieClip.setSequence("idle1_to_cactus");
					Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_idle1_to_cactus);
				} else if (mStatePendingHandleElephant) {
					mStatePendingHandleElephant = false;
					SetState(SCREEN_STATE.HandleElephant);
				} else {
					mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
					mBirdGAFMovieClip.setSequence("idle1");
				}
			}
		};

		mGiraffeGAFMovieClip.on_stop_play += (GAFInternal.Core.IGAFMovieClip movieClip) => {
			string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
			// End of the first-visit opening played in the Open state. The ambience loop starts
			// and the entrance follows through EnterFromRight.
			if (sequenceName.Equals("open")) {
				mGiraffeGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mGiraffeGAFMovieClip.setSequence("idle1");
				mArmadilGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mArmadilGAFMovieClip.setSequence("idle1");
				Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s44_Cash_idle1_loop, true, 0.0f, 1.0f);
				SetState(SCREEN_STATE.EnterFromRight);
			}
		};

		// Cleared before StartCommon so no queued action is carried into the first state.
		mStatePendingHandleElephant = false;
		mStatePendingTakeStick = false;
		mStatePendingJumpTogetherWithHero = false;
		mStatePendingBirdOnWayToCactus = false;
		mStatePendingExitLeft = false;
		mStatePendingExitRight = false;
		mPendingHandleGiraffe = false;

		StartCommon();
	}
	
	/// <summary>
	/// Waits 4 seconds after the fight starts, then calls StopSound2. This stops whatever
	/// PlaySound2 sound is active at that moment.
	/// </summary>
	private IEnumerator TurnOffFightLoop () {
		yield return new WaitForSeconds(4.0f);
		Singleton<AudioManager>.Instance.StopSound2();
	}
	
	/// <summary>
	/// Called on every entry. It first rebuilds all props from the persisted flags, then chooses
	/// the first-visit opening or an entry state based on screen44State.enterFrom.
	/// </summary>
	public override void OnStartScreen () {
		HandleMarksOnUI();
		TurnOffAllMarks();

		mBackgroundImage.SetActive(true);
		// The elephant clip stays in the scene; only its renderer is toggled, so it is invisible
		// until elephantOnScreen is set.
		mElephantGAFMovieClip.GetComponent<Renderer>().enabled = Singleton<GameManager>.Instance.screen44State.elephantOnScreen;
		
		if (Singleton<GameManager>.Instance.screen44State.elephantOnScreen) {
			mElephantGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
			mElephantGAFMovieClip.setSequence("idle1", false);
		}
		
		mStick.SetActive(Singleton<GameManager>.Instance.screen44State.stickOnFloor);
		mCoverDown.SetActive(Singleton<GameManager>.Instance.screen44State.coverOnFloor);
		// The hole shows only while the cover is down and the pipe has not been pulled out of it.
		mCoverHole.gameObject.SetActive(Singleton<GameManager>.Instance.screen44State.coverOnFloor && !Singleton<GameManager>.Instance.screen44State.pipeIsOut);
		mPipeLeftPart.SetActive(Singleton<GameManager>.Instance.screen44State.pipeIsOut && !Singleton<GameManager>.Instance.screen44State.flowerisOut);
		mPipeRightPart.SetActive(Singleton<GameManager>.Instance.screen44State.pipeIsOut && !Singleton<GameManager>.Instance.screen44State.flowerisOut);
		mNewspaper.SetActive(Singleton<GameManager>.Instance.screen44State.flowerisOut);
		// Until both the flower is out and the second cactus has fallen, only the skull background
		// shows. After that, ballInSkull chooses with-ball or no-ball. Example: flowerisOut =
		// true, cactus2HasFallen = true, ballInSkull = false gives the background hidden and
		// skull_no_ball shown.
		mSkullBk.SetActive(!Singleton<GameManager>.Instance.screen44State.flowerisOut || !Singleton<GameManager>.Instance.screen45State.cactus2HasFallen);
		mSkullWithBall.SetActive(Singleton<GameManager>.Instance.screen44State.ballInSkull && Singleton<GameManager>.Instance.screen44State.flowerisOut && Singleton<GameManager>.Instance.screen45State.cactus2HasFallen);
		mSkullNoBall.SetActive(!Singleton<GameManager>.Instance.screen44State.ballInSkull && Singleton<GameManager>.Instance.screen44State.flowerisOut && Singleton<GameManager>.Instance.screen45State.cactus2HasFallen);
		
		// First visit: sends the screen event, stamps screenTimeCounter for the timing sent on
		// flower_out, and clears firstTimeOnScreen so this branch runs once.
		if (Singleton<GameManager>.Instance.screen44State.firstTimeOnScreen) {
			Singleton<AnalyticsUtils>.Instance.SendScreenEvent(gameObject.name);
			Singleton<GameManager>.Instance.screenTimeCounter = Time.time;
			
			//If comes from opening screen don't play the music because it has been started on the level loader
			if (!Singleton<AudioManager>.Instance.IsBackgroundMusicPlaying()) {
				Singleton<AudioManager>.Instance.PlayBackgroundMusicScreen(43, AppConfigurationScript.DesertChapterMusicOnVolume, true);
			}
			
			Singleton<GameManager>.Instance.screen44State.firstTimeOnScreen = false;
			mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
			// Both clips are given enter1 here while the Open state plays the giraffe and
			// armadillo opening. The giraffe's "open" end then moves to EnterFromRight.
			mHeroGAFMovieClip.setSequence("enter1", false);
			mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
			mBirdGAFMovieClip.setSequence("enter1", false);
			SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN44__ENTER);
			SetState(SCREEN_STATE.Open);
		} else {
			// Later visits branch on how the screen was entered. An enterFrom value not listed
			// leaves the state unchanged.
			if (Singleton<GameManager>.Instance.screen44State.enterFrom == GameManager.Screen44State.EnterFromEnum.BirdGame) {
				Singleton<AudioManager>.Instance.PlayBackgroundMusicScreen(43, AppConfigurationScript.DesertChapterMusicOnVolume, true);
				Singleton<ItemsManager>.Instance.ShowBar();
				SetState(SCREEN_STATE.EnterFromBirdGame);
			} else if (Singleton<GameManager>.Instance.screen44State.enterFrom == GameManager.Screen44State.EnterFromEnum.RightTraffic1
	     	 || Singleton<GameManager>.Instance.screen44State.enterFrom == GameManager.Screen44State.EnterFromEnum.RightTraffic2) {
				// caringElephant is consumed on entry, so the elephant entrance plays once.
				if (Singleton<GameManager>.Instance.screen44State.caringElephant) {
					Singleton<GameManager>.Instance.screen44State.caringElephant = false;
					SetState(SCREEN_STATE.EnterWithElephant);
				} else {
					SetState(SCREEN_STATE.EnterFromRight);
				}
			} else if (Singleton<GameManager>.Instance.screen44State.enterFrom == GameManager.Screen44State.EnterFromEnum.Left) {
				SetState(SCREEN_STATE.EnterFromLeft);
			} else if (Singleton<GameManager>.Instance.screen44State.enterFrom == GameManager.Screen44State.EnterFromEnum.RightLimo) {
				Singleton<AudioManager>.Instance.PlayBackgroundMusicScreen(43, AppConfigurationScript.DesertChapterMusicOnVolume, true);
				SetState(SCREEN_STATE.EnterFromRight);
			}

			// After the flower is out, the bird is put on layer 11 and its object toggled so the
			// layer takes effect. The giraffe and armadillo are removed from the scene.
			if (Singleton<GameManager>.Instance.screen44State.flowerisOut) {
				mBirdGAFMovieClip.settings.spriteLayerValue = 11;
				mBirdGAFMovieClip.gameObject.SetActive(false);
				mBirdGAFMovieClip.gameObject.SetActive(true);
				mCoverHole.gameObject.SetActive(true);
				mGiraffeGAFMovieClip.gameObject.SetActive(false);
				mArmadilGAFMovieClip.gameObject.SetActive(false);
			} else {
				mGiraffeGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				// Otherwise the pair resumes fighting or idling according to the persisted flag;
				// the ambience loop plays only when they are not fighting.
				mGiraffeGAFMovieClip.setSequence(Singleton<GameManager>.Instance.screen44State.areGuysFighting ? "fight" : "idle1");
				mArmadilGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mArmadilGAFMovieClip.setSequence(Singleton<GameManager>.Instance.screen44State.areGuysFighting ? "fight" : "idle1");
				if (!Singleton<GameManager>.Instance.screen44State.areGuysFighting)
					Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s44_Cash_idle1_loop, true, 0.0f, 1.0f);
			}
		}
		// Called on every entry.
		StartCloudMovement();
	}

	public override void OnPrepareToCloseScreen () {
		// Stops the looped sound started by PlaySound2 so it does not continue after the screen
		// closes.
		Singleton<AudioManager>.Instance.StopSound2();
		base.OnPrepareToCloseScreen();
	}

	/// <summary>
	/// Resets the cloud to x = 8.5 (keeping y, forcing z = 1) and tweens x to −15 over 300 seconds.
	/// The tween's OnComplete calls this method again, so the cloud loops forever at about 23.5 /
	/// 300 ≈ 0.078 units per second.
	/// </summary>
	private void StartCloudMovement () {
		mCloud.transform.localPosition = new Vector3(8.5f, mCloud.transform.localPosition.y, 1.0f);
		mCloud.transform.DOLocalMoveX(-15.0f, 300.0f).OnComplete(StartCloudMovement);
	}

	/// <summary>
	/// Runs the entry actions for newState only if it differs from mState. The cases read mState as
	/// the previous state, then mState is updated and the hint checks run.
	/// </summary>
	private void SetState (SCREEN_STATE newState) {
		if (mState != newState) {
			Debug.Log("Screen state from: " + mState + " to: " + newState);
			SCREEN_STATE pendingState = SCREEN_STATE.None;
			switch (newState) {
				
				// First-visit opening: the giraffe and armadillo play "open"; the giraffe handler
				// continues to EnterFromRight.
				case SCREEN_STATE.Open: {
						ShowONGoingAnimation();
						mGiraffeGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mGiraffeGAFMovieClip.setSequence("open");
						mArmadilGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mArmadilGAFMovieClip.setSequence("open");
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_open);
					}
					break;
				case SCREEN_STATE.EnterFromRight: {
						ShowONGoingAnimation();
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("enter1");
						mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mBirdGAFMovieClip.setSequence("enter1");
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_enter1);
					}
					break;
				
				case SCREEN_STATE.EnterFromLeft: {
						ShowONGoingAnimation();
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("cactus_to_idle1");
						// The bird comes in on layer 5. Toggling its object off and on makes the
						// new layer take effect, the same pattern RefreshArmadiloAndGiraffe uses.
						mBirdGAFMovieClip.settings.spriteLayerValue = 5;
						mBirdGAFMovieClip.gameObject.SetActive(false);
						mBirdGAFMovieClip.gameObject.SetActive(true);
						mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mBirdGAFMovieClip.setSequence("cactus_to_idle1");
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cactus_to_idle1);
					}
					break;
				
				// Idle1 offers hotspots from the posture and the persisted flags. With the bird
				// seated and no fight, it shows cash machine, armadillo-and-giraffe and bird. With
				// the hero seated, it shows hero, plus giraffe if not fighting.
				case SCREEN_STATE.Idle1: {
						HideOnGoingAnimation();
						mUIStick.SetActive(Singleton<GameManager>.Instance.screen44State.stickOnFloor);
						mUIExitRight.SetActive(true);
						mUIExitLeft.SetActive(true);
						mUICashMachine.SetActive(mStateBirdIsSitting);
						mUIArmadiloAndGiraffe.SetActive(!Singleton<GameManager>.Instance.screen44State.areGuysFighting && mStateBirdIsSitting);
						mUIBirdIdle.SetActive(mStateBirdIsSitting);
						mUIHeroIdle.SetActive(!mStateBirdIsSitting);
						mUIGiraffe.SetActive(!mStateBirdIsSitting && !Singleton<GameManager>.Instance.screen44State.areGuysFighting);
						// The machine hole is offered only after the bird game is won, while the
						// pipe is still inside, and with the bird seated.
						mUIMachineHole.SetActive(Singleton<GameManager>.Instance.screen40State.birdGameWon && !Singleton<GameManager>.Instance.screen44State.pipeIsOut && mStateBirdIsSitting);
						// The elephant hotspot stays available until the boss strength test on
						// screen 45 is solved.
						mUIElephant.SetActive(Singleton<GameManager>.Instance.screen44State.elephantOnScreen && !Singleton<GameManager>.Instance.screen45State.solvedBossStrengthTest);
						mUIPaper.SetActive(Singleton<GameManager>.Instance.screen44State.flowerisOut);
						mUISkull.SetActive(Singleton<GameManager>.Instance.screen44State.ballInSkull && Singleton<GameManager>.Instance.screen44State.flowerisOut && Singleton<GameManager>.Instance.screen45State.cactus2HasFallen);
					}
					break;
				
				case SCREEN_STATE.TakeStick: {
						ShowONGoingAnimation();
						// The floor stick is hidden at once; the item and stickOnFloor change only
						// when the hero's "stick" sequence ends.
						mStick.SetActive(false);
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("stick");
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_stick);
						SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN44__TAKE_STICK);
					}
					break;
				
				case SCREEN_STATE.ExitRight: {
						ShowONGoingAnimation();
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("idle1_to_traffic");
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_idle1_to_traffic);
					}
					break;
				
				// Three outcomes. Leaving InflatedIdle plays a boss talk. With the flower out, the
				// hero walks to the cactus. Otherwise the hero plays out_no, which returns to
				// Idle1 without leaving.
				case SCREEN_STATE.ExitLeft: {
						ShowONGoingAnimation();
						// mState still holds the previous state here because it is assigned only
						// after the switch.
						if (mState == SCREEN_STATE.InflatedIdle) {
							if (Singleton<GameManager>.Instance.screen45State.talkedWithBosAboutStrongRiddle) {
								mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
								mHeroGAFMovieClip.setSequence("talk_boss1");
								mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
								mBirdGAFMovieClip.setSequence("talk_boss1");
								Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_talk_boss1);
							} else {
								mElephantGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
								mElephantGAFMovieClip.setSequence("idle1");
								mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
								mHeroGAFMovieClip.setSequence("talk_boss2");
								mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
								mBirdGAFMovieClip.setSequence("talk_boss2");
							}
						} else if (Singleton<GameManager>.Instance.screen44State.flowerisOut) {
							mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
							mHeroGAFMovieClip.setSequence("idle1_to_cactus");
							
							// A seated bird must rise first. The pending flag makes the bird's
							// "up" end start idle1_to_cactus, while the hero's own idle1_to_cactus
							// end changes screens.
							if (mStateBirdIsSitting) {
								mStatePendingBirdOnWayToCactus = true;
								mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
								mBirdGAFMovieClip.setSequence("up");
							}
						} else {
							mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
							mHeroGAFMovieClip.setSequence("out_no");
							Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_hero_out_no);
						}
					}
					break;
				
				// Without a fight, all three play "stop". During a fight with the flower out, the
				// hero goes to the money popup. During a fight before that, the pair is raised
				// above the hero and the hero plays cash_bird1 or "cash", depending on whether the
				// bird item is held.
				case SCREEN_STATE.HandleCashMashine: {
						ShowONGoingAnimation();
						if (Singleton<GameManager>.Instance.screen44State.areGuysFighting) {
							if (Singleton<GameManager>.Instance.screen44State.flowerisOut) {
								mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
								mHeroGAFMovieClip.setSequence("to_money");
								Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_to_money);
								SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN44__GOT_TO_CASH_MACHINE);
							} else {
								// Layers are saved in GameManager, not in fields, so they survive
								// the trip to screen 41 via cash_bird1 and can be restored by the
								// bird_out handlers on return.
								Singleton<GameManager>.Instance.screen44State.armadilLayer = mArmadilGAFMovieClip.settings.spriteLayerValue;
								Singleton<GameManager>.Instance.screen44State.giraffelLayer = mGiraffeGAFMovieClip.settings.spriteLayerValue;

								mArmadilGAFMovieClip.settings.spriteLayerValue = mHeroGAFMovieClip.settings.spriteLayerValue + 1;
								mGiraffeGAFMovieClip.settings.spriteLayerValue = mHeroGAFMovieClip.settings.spriteLayerValue + 1;
								RefreshArmadiloAndGiraffe();
								if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S46_Bird)) {
									mCashMachine.SetActive(false);
									mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
									mHeroGAFMovieClip.setSequence("cash_bird1");
									Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_cash_bird1);
								} else {
									mCashMachine.SetActive(false);
									mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
									mHeroGAFMovieClip.setSequence("cash");
									Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_hero_cash);
								}
							}
						} else {
							mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
							mHeroGAFMovieClip.setSequence("stop");
							mGiraffeGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
							mGiraffeGAFMovieClip.setSequence("stop");
							mArmadilGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
							mArmadilGAFMovieClip.setSequence("stop");
							Singleton<AudioManager>.Instance.StopSound2();
							Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_stop);
						}
					}
					break;
				
				// Tapping the seated bird: the hero sits and the bird stands. The hero's "sit" end
				// flips mStateBirdIsSitting to false.
				case SCREEN_STATE.BirdUp: {
						ShowONGoingAnimation();
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("sit");
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_hero_sit);
						mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mBirdGAFMovieClip.setSequence("up");
					}
					break;
				
				// The reverse swap: the hero stands and the bird sits. The hero's "up" end either
				// consumes a pending action or returns to Idle1.
				case SCREEN_STATE.HeroUp: {
						ShowONGoingAnimation();
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("up");
						mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mBirdGAFMovieClip.setSequence("sit");
					}
					break;
				
				// Starts the music chain; the hero's "music" end enters Dancing.
				case SCREEN_STATE.HandleGiraffe: {
						ShowONGoingAnimation();
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("music");
						mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mBirdGAFMovieClip.setSequence("music");
						mGiraffeGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mGiraffeGAFMovieClip.setSequence("music");
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_bird_music);
					}
					break;

				// Only the money hotspot is switched on, and only until the bird's music_loop end
				// hides it again.
				case SCREEN_STATE.Dancing: {
						HideOnGoingAnimation();
						mUIArmadiloMoney.SetActive(true);
						SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN44__GIRAFFE_DANCE);
					}
					break;
				
				case SCREEN_STATE.TakeMoney: {
						ShowONGoingAnimation();
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("take_money");
						mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mBirdGAFMovieClip.setSequence("take_money");
						mGiraffeGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mGiraffeGAFMovieClip.setSequence("take_money");
						mArmadilGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mArmadilGAFMovieClip.setSequence("take_money");
						// After 6 seconds, background volume is restored and the looped sound
						// stopped, independent of when the animations end.
						StartCoroutine(DisableGuitarMusic());
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_take_money);
						SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN44__STILL_MONEY);
					}
					break;
				
				case SCREEN_STATE.EnterWithElephant: {
						ShowONGoingAnimation();
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("elephant_enter");
						mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mBirdGAFMovieClip.setSequence("elephant_enter");
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_elephant_enter);
						// Shows the elephant 1.8 seconds into the entrance. The elephant_enter end
						// also enables the renderer and persists elephantOnScreen.
						StartCoroutine(ShowElephantDelayed(1.8f));
					}
					break;
				
				// Return from the bird game: layers are saved and raised as in HandleCashMashine.
				// A win removes the bird item and plays bird_out2 (which puts the cover down); a
				// loss plays bird_out1. The bird is seated in both.
				case SCREEN_STATE.EnterFromBirdGame: {
						ShowONGoingAnimation();
						Singleton<GameManager>.Instance.screen44State.armadilLayer = mArmadilGAFMovieClip.settings.spriteLayerValue;
						Singleton<GameManager>.Instance.screen44State.giraffelLayer = mGiraffeGAFMovieClip.settings.spriteLayerValue;
						mArmadilGAFMovieClip.settings.spriteLayerValue = mHeroGAFMovieClip.settings.spriteLayerValue + 1;
						mGiraffeGAFMovieClip.settings.spriteLayerValue = mHeroGAFMovieClip.settings.spriteLayerValue + 1;
						RefreshArmadiloAndGiraffe();

						if (Singleton<GameManager>.Instance.screen40State.birdGameWon) {
							mCashMachine.SetActive(false);
							Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S46_Bird);
							mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
							mHeroGAFMovieClip.setSequence("bird_out2");
							Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_bird_out2);
						} else {
							mCashMachine.SetActive(false);
							mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
							mHeroGAFMovieClip.setSequence("bird_out1");
							Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_bird_out1);
						}
						mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
						mBirdGAFMovieClip.setSequence("sit_idle");
						mStateBirdIsSitting = true;
					}
					break;
				
				// Pulls the pipe out of the machine hole with the pair drawn above the hero. The
				// idle1_to_pipe end restores their saved layers.
				case SCREEN_STATE.HandleMachineHole: {
						ShowONGoingAnimation();
						Singleton<GameManager>.Instance.screen44State.armadilLayer = mArmadilGAFMovieClip.settings.spriteLayerValue;
						Singleton<GameManager>.Instance.screen44State.giraffelLayer = mGiraffeGAFMovieClip.settings.spriteLayerValue;
						mArmadilGAFMovieClip.settings.spriteLayerValue = mHeroGAFMovieClip.settings.spriteLayerValue + 1;
						mGiraffeGAFMovieClip.settings.spriteLayerValue = mHeroGAFMovieClip.settings.spriteLayerValue + 1;
						RefreshArmadiloAndGiraffe();
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("idle1_to_pipe");
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_idle1_to_pipe);
						SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN44__PIPE_OUT);
					}
					break;
				
				// The bird, hero and elephant play "nose" together; the hero's "nose" end moves
				// everyone into IdleElephant.
				case SCREEN_STATE.HandleElephant: {
						ShowONGoingAnimation();
						mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mBirdGAFMovieClip.setSequence("nose");
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("nose");
						mElephantGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mElephantGAFMovieClip.setSequence("nose");
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_nose);
					}
					break;
				
				case SCREEN_STATE.IdleElephant: {
						HideOnGoingAnimation();
						// The cash machine hotspot is offered in this state only while the pipe is
						// unconnected and the flower not out. Tapping it here leads to
						// ConnectPipe.
						mUICashMachine.SetActive(!Singleton<GameManager>.Instance.screen44State.pipeIsConnected && !Singleton<GameManager>.Instance.screen44State.flowerisOut);
						mUIElephant.SetActive(true);
						mUIHeroIdle5.SetActive(true);
						mUIBirdIdle5.SetActive(true);
						mUILeftArea.SetActive(true);
					}
					break;
				
				// Pipe connected and flower not out: the hero jumps. Otherwise, coming from
				// NoseInMouthIdle, the cork decides between inflates3 and inflates2. Any other
				// case plays inflates1.
				case SCREEN_STATE.HeroJumpOnElephant: {
						ShowONGoingAnimation();
						if (Singleton<GameManager>.Instance.screen44State.pipeIsConnected && !Singleton<GameManager>.Instance.screen44State.flowerisOut) {
							mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
							mHeroGAFMovieClip.setSequence("jump");
							Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_jump);
						} else if (mState == SCREEN_STATE.NoseInMouthIdle) {
							SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN44__BLOW_BIRD);

							if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S47_Corc)) {
								mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
								mHeroGAFMovieClip.setSequence("inflates3");
								mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
								mBirdGAFMovieClip.setSequence("inflates3");
								Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_inflates3);
							} else {
								mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
								mHeroGAFMovieClip.setSequence("inflates2");
								mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
								mBirdGAFMovieClip.setSequence("inflates2");
								mElephantGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
								mElephantGAFMovieClip.setSequence("inflates2");
								Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_inflates2);
							}
						} else {
							mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
							mHeroGAFMovieClip.setSequence("inflates1");
							mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
							mBirdGAFMovieClip.setSequence("inflates1");
							Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_inflates1);
						}
					}
					break;
				
				// All five clips play flower_out with the pair above the hero. The hero's
				// flower_out end records timing and analytics, sets flowerisOut, and leaves for
				// screen 46.
				case SCREEN_STATE.JumpTogetherWithHero: {
						ShowONGoingAnimation();
						
						mArmadilGAFMovieClip.settings.spriteLayerValue = mHeroGAFMovieClip.settings.spriteLayerValue + 1;
						mGiraffeGAFMovieClip.settings.spriteLayerValue = mHeroGAFMovieClip.settings.spriteLayerValue + 1;
						RefreshArmadiloAndGiraffe();

						mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mBirdGAFMovieClip.setSequence("flower_out");
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("flower_out");
						mElephantGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mElephantGAFMovieClip.setSequence("flower_out");
						mArmadilGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mArmadilGAFMovieClip.setSequence("flower_out");
						mGiraffeGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mGiraffeGAFMovieClip.setSequence("flower_out");
						Singleton<AudioManager>.Instance.StopSound2();
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_flower_out_all);
					}
					break;
				
				// Leaves the elephant posture. mStateBirdIsSitting is set now so the Idle1 that
				// follows the bird's nose_to_idle1 end shows the seated-bird hotspots.
				case SCREEN_STATE.IdleElephantToIdle: {
						ShowONGoingAnimation();
						mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mBirdGAFMovieClip.setSequence("nose_to_idle1");
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("idle5_to_idle1");
						mElephantGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mElephantGAFMovieClip.setSequence("nose_to_idle1");
						mStateBirdIsSitting = true;
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_hero_idle5_to_idle1);
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_bird_nose_to_idle1);
					}
					break;
				
				case SCREEN_STATE.TakeBall: {
						ShowONGoingAnimation();
						// The skull swap to no-ball, the flag and the item happen when the hero's
						// "ball" sequence ends.
						mSkullWithBall.SetActive(false);
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("ball");
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_ball);
						SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN44__TAKE_BALL);
					}
					break;
				
				case SCREEN_STATE.PutNoseInMonth: {
						ShowONGoingAnimation();
						mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mBirdGAFMovieClip.setSequence("mouth_in");
						mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mHeroGAFMovieClip.setSequence("mouth");
						// pipeWasInMouthAtLeastOnce is persisted as soon as this starts;
						// GetPicHintIndex stops giving the mouth hint after that.
						Singleton<GameManager>.Instance.screen44State.pipeWasInMouthAtLeastOnce = true;
						Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_bird_mouth_in);
					}
					break;
				
				// Hotspots for the mouth posture. Hero or elephant taps inflate, and bird or
				// left-area taps take the nose out.
				case SCREEN_STATE.NoseInMouthIdle: {
						HideOnGoingAnimation();
						mUIHeroIdle5.SetActive(true);
						mUIBirdIdle5.SetActive(true);
						mUIElephant.SetActive(true);
						mUILeftArea.SetActive(true);
					}
					break;
				
				// The bird's mouth_out end returns to IdleElephant.
				case SCREEN_STATE.TakeNoseOutOfMonth: {
						ShowONGoingAnimation();
						mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
						mBirdGAFMovieClip.setSequence("mouth_out");
					}
					break;
				
				case SCREEN_STATE.InflatedIdle: {
						HideOnGoingAnimation();
						// Only the strong left exit is switched on here. Its tap enters ExitLeft
						// with mState still InflatedIdle, which picks the boss-talk branch.
						mUIExitLeftStrong.SetActive(true);
					}
					break;
				
				case SCREEN_STATE.ConnectPipe: {
						ShowONGoingAnimation();
						// With the pipe out, the nose goes to the pipe: the right pipe part hides
						// and the pair is drawn above the hero. The nose_to_pipe end persists
						// pipeIsConnected. Otherwise the nose only reaches the cash machine.
						if (Singleton<GameManager>.Instance.screen44State.pipeIsOut) {
							mArmadilGAFMovieClip.settings.spriteLayerValue = mHeroGAFMovieClip.settings.spriteLayerValue + 1;
							mGiraffeGAFMovieClip.settings.spriteLayerValue = mHeroGAFMovieClip.settings.spriteLayerValue + 1;
							RefreshArmadiloAndGiraffe();
							mPipeRightPart.SetActive(false);
							mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
							mBirdGAFMovieClip.setSequence("nose_to_pipe");
							Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_nose_to_pipe);
						} else {
							mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
							mBirdGAFMovieClip.setSequence("nose_to_cash");
							Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_nose_to_cash);
						}
					}
					break;
			}

			// Assigned after the switch so the cases above can still see the previous state.
			mState = newState;
			CheckPicHintActivation();
			CheckBHintActivation();

			if (pendingState != SCREEN_STATE.None)
				SetState(pendingState);
		}
	}

	/// <summary>
	/// None = 0 is the value mState holds before the first SetState, so the first real transition
	/// is never skipped.
	/// </summary>
	private enum SCREEN_STATE : int {
		None = 0,
		Open = 1,
		EnterFromRight = 2,
		Idle1 = 3,
		TakeStick = 4,
		ExitRight = 5,
		ExitLeft = 6,
		HandleCashMashine = 7,
		BirdUp = 8,
		HandleGiraffe = 9,
		HeroUp = 10,
		HandleArmadilo = 11,
		Dancing = 12,
		TakeMoney = 13,
		EnterWithElephant = 14,
		EnterFromBirdGame = 15,
		HandleMachineHole = 16,
		HandleElephant = 17,
		IdleElephant = 18,
		HeroJumpOnElephant = 19,
		JumpTogetherWithHero = 20,
		IdleElephantToIdle = 21,
		EnterFromLeft = 22,
		TakeBall = 23,
		PutNoseInMonth = 24,
		NoseInMouthIdle = 25,
		TakeNoseOutOfMonth = 26,
		InflatedIdle = 27,
		ConnectPipe = 28
	}

	/// <summary>
	/// Paired with TakeMoney: 6 seconds later, background music goes back to the normal volume over
	/// 2 seconds and the looped sound stops.
	/// </summary>
	private IEnumerator DisableGuitarMusic () {
		yield return new WaitForSeconds(6.0f);
		Singleton<AudioManager>.Instance.BackgroundMusicVolumeChange(AppConfigurationScript.DesertChapterMusicOnVolume, 2.0f);
		Singleton<AudioManager>.Instance.StopSound2();
	}
	
	/// <summary>
	/// Delay in seconds, 1.8 from EnterWithElephant. It then reveals the elephant and starts its
	/// idle1 once.
	/// </summary>
	private IEnumerator ShowElephantDelayed (float delayTime) {
		yield return new WaitForSeconds(delayTime);
		mElephantGAFMovieClip.GetComponent<Renderer>().enabled = true;
		mElephantGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
		mElephantGAFMovieClip.setSequence("idle1");
	}

	/// <summary>
	/// Called after spriteLayerValue changes. Toggling the objects off and on runs Unity's
	/// OnDisable and OnEnable on their components so the new layer takes effect.
	/// </summary>
	private void RefreshArmadiloAndGiraffe () {
		mArmadilGAFMovieClip.gameObject.SetActive(false);
		mArmadilGAFMovieClip.gameObject.SetActive(true);
		mGiraffeGAFMovieClip.gameObject.SetActive(false);
		mGiraffeGAFMovieClip.gameObject.SetActive(true);
	}
	


	/// <summary>
	/// Maps a tapped hotspot to an action. The checks compare references in order and the first
	/// match wins. Some branches also look at mState or mStateBirdIsSitting to decide whether to
	/// act now or queue the action behind an "up".
	/// </summary>
	public override void OnUIPress (GameObject UIObject) {

		if (UIObject.Equals(mUIStick)) {
			// With the hero seated, the hero stands and the bird sits first. The flag is set to
			// true at once, and the hero's "up" end enters TakeStick through the pending flag.
			if (!mStateBirdIsSitting) {
				mStatePendingTakeStick = true;
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				mHeroGAFMovieClip.setSequence("up");
				mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				mBirdGAFMovieClip.setSequence("sit");
				mStateBirdIsSitting = true;
			} else {
				SetState(SCREEN_STATE.TakeStick);
			}
		} else if (UIObject.Equals(mUIExitRight)) {
			if (mStateBirdIsSitting) {
				SetState(SCREEN_STATE.ExitRight);
			} else {
				// Queued behind the hero standing; the hero "up" handler enters ExitRight.
				mStatePendingExitRight = true;
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				mHeroGAFMovieClip.setSequence("up");
			}
		} else if (UIObject.Equals(mUIExitLeftStrong)) {
			SetState(SCREEN_STATE.ExitLeft);
		} else if (UIObject.Equals(mUIExitLeft)) {
			if (mStateBirdIsSitting) {
				SetState(SCREEN_STATE.ExitLeft);
			} else {
				// mStateBirdIsSitting stays false on this path. When the hero's "up" end enters
				// ExitLeft, its flower-out branch skips raising the bird again, since the bird was
				// already sent toward the cactus here.
				mStatePendingExitLeft = true;
				if (Singleton<GameManager>.Instance.screen44State.flowerisOut) {
					mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("up");
					mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					mBirdGAFMovieClip.setSequence("idle1_to_cactus");
				} else {
					mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					mHeroGAFMovieClip.setSequence("up");
					mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
					mBirdGAFMovieClip.setSequence("sit");
				}
			}
		} else if (UIObject.Equals(mUICashMachine) || UIObject.Equals(mUIArmadiloAndGiraffe)) {
			// In the elephant posture this hotspot connects the nose instead of using the machine.
			if (mState == SCREEN_STATE.IdleElephant) {
				SetState(SCREEN_STATE.ConnectPipe);
			} else {
				// Before the bird game is won, the machine is always usable. After a win, it is
				// usable only with the flower out and the monkey not yet paid. Otherwise the tap
				// does nothing.
				if (!Singleton<GameManager>.Instance.screen40State.birdGameWon) {
					SetState(SCREEN_STATE.HandleCashMashine);
					return;
				}
				if (Singleton<GameManager>.Instance.screen40State.birdGameWon 
				    && Singleton<GameManager>.Instance.screen44State.flowerisOut 
				    && !Singleton<GameManager>.Instance.screen47State.monkeyGotMoney) {
					SetState(SCREEN_STATE.HandleCashMashine);
					return;
				}
			}
		} else if (UIObject.Equals(mUIBirdIdle)) {
			SetState(SCREEN_STATE.BirdUp);
		} else if (UIObject.Equals(mUIHeroIdle)) {
			// The same hotspot leaves the elephant posture when in IdleElephant and otherwise
			// makes the hero stand.
			if (mState == SCREEN_STATE.IdleElephant) {
				SetState(SCREEN_STATE.IdleElephantToIdle);
			} else {
				SetState(SCREEN_STATE.HeroUp);
			}
		} else if (UIObject.Equals(mUIGiraffe)) {
			// With the hero seated, the hero stands first and the "up" handler enters
			// HandleGiraffe.
			if (!mStateBirdIsSitting) {
				mPendingHandleGiraffe = true;
				mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				mHeroGAFMovieClip.setSequence("up");
			} else {
				SetState(SCREEN_STATE.HandleGiraffe);
			}
		} else if (UIObject.Equals(mUIArmadiloMoney)) {
			SetState(SCREEN_STATE.TakeMoney);
		} else if (UIObject.Equals(mUIMachineHole)) {
			SetState(SCREEN_STATE.HandleMachineHole);
		} else if (UIObject.Equals(mUIElephant)) {
			// The elephant hotspot means different things by state: joining the jump, inflating
			// from the mouth or idle posture, or starting the nose sequence.
			if (mState == SCREEN_STATE.HeroJumpOnElephant) {
				ShowONGoingAnimation();
				mStatePendingJumpTogetherWithHero = true;
			} else if (mState == SCREEN_STATE.NoseInMouthIdle) {
				SetState(SCREEN_STATE.HeroJumpOnElephant);
			} else if (mState == SCREEN_STATE.IdleElephant) {
				SetState(SCREEN_STATE.HeroJumpOnElephant);
			} else if (mStateBirdIsSitting) {
				mStatePendingHandleElephant = true;
				mBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				mBirdGAFMovieClip.setSequence("up");
			} else {
				SetState(SCREEN_STATE.HandleElephant);
			}
		} else if (UIObject.Equals(mUIHeroIdle5)) {
			// The hero-idle5 hotspot jumps from IdleElephant only while the flower is not out, and
			// inflates from NoseInMouthIdle. In any other state it does nothing.
			if (mState == SCREEN_STATE.IdleElephant
			    && !Singleton<GameManager>.Instance.screen44State.flowerisOut) {
				SetState(SCREEN_STATE.HeroJumpOnElephant);
			} else if (mState == SCREEN_STATE.NoseInMouthIdle) {
				SetState(SCREEN_STATE.HeroJumpOnElephant);
			}
		} else if (UIObject.Equals(mUIBirdIdle5)) {
			// The bird-idle5 hotspot takes the nose out of the mouth, joins a running jump, or
			// otherwise puts the nose in the mouth.
			if (mState == SCREEN_STATE.NoseInMouthIdle) {
				SetState(SCREEN_STATE.TakeNoseOutOfMonth);
			} else if (mState == SCREEN_STATE.HeroJumpOnElephant) {
				ShowONGoingAnimation();
				mStatePendingJumpTogetherWithHero = true;
			} else {
				SetState(SCREEN_STATE.PutNoseInMonth);
			}
		} else if (UIObject.Equals(mUIPaper)) {
			Singleton<ScreensManager>.Instance.ShowHintButtons(false, false);
			Singleton<ItemsManager>.Instance.HideBar();
			// The listener is registered before the popup opens so its close event is caught;
			// OnPaperCanvasClosed removes it.
			Singleton<EventManagerScript>.Instance.StartListening("event_paperCanvasClosed", OnPaperCanvasClosed);
			Screen44PaperCanvasScript.ShowPopup();
			SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN44__READ_PAPER);
		} else if (UIObject.Equals(mUISkull)) {
			SetState(SCREEN_STATE.TakeBall);
		} else if (UIObject.Equals(mUILeftArea)) {
			// The left area takes the nose out of the mouth, connects a loose pipe, or otherwise
			// leaves the elephant posture.
			if (mState == SCREEN_STATE.NoseInMouthIdle) {
				SetState(SCREEN_STATE.TakeNoseOutOfMonth);
			} else if (Singleton<GameManager>.Instance.screen44State.pipeIsOut && !Singleton<GameManager>.Instance.screen44State.pipeIsConnected) {
				SetState(SCREEN_STATE.ConnectPipe);
			} else {
				SetState(SCREEN_STATE.IdleElephantToIdle);
			}
		}
	}
	
	/// <summary>
	/// Undoes the paper tap: shows the bar and hint buttons again and removes its own listener so a
	/// later reading registers afresh.
	/// </summary>
	private void OnPaperCanvasClosed (object obj) {
		Singleton<ItemsManager>.Instance.ShowBar();
		Singleton<EventManagerScript>.Instance.StopListening("event_paperCanvasClosed", OnPaperCanvasClosed);
		Singleton<ScreensManager>.Instance.ShowHintButtons(true, true);
	}

	/// <summary>
	/// Handles the cash popup's close event. It unsubscribes first, restores the UI, then unboxes
	/// the result; obj must be a boxed CashMashineResultEnum or the cast throws.
	/// </summary>
	private void OnCashMashineClosed (object obj) {
		Singleton<EventManagerScript>.Instance.StopListening("event_cacheMachineClosed", OnCashMashineClosed);
		Singleton<ScreensManager>.Instance.ShowHintButtons(true, true);
		Singleton<ItemsManager>.Instance.ShowBar();
		
		Screen44CashMachineScript.CashMashineResultEnum result = (Screen44CashMachineScript.CashMashineResultEnum)obj;
		
		// None means no money: the hero plays no_money, and that sequence's end returns to Idle1.
		if (result == Screen44CashMachineScript.CashMashineResultEnum.None) {
			mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
			mHeroGAFMovieClip.setSequence("no_money");
			Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_no_money);
		} else {
			// Any other result marks the code as entered, which GetPicHintIndex checks.
			Singleton<GameManager>.Instance.screen44State.cashMachineCodeOk = true;
			Singleton<SocialServicesHelper>.Instance.MarkAchievment("YOUR_ACHIEVEMENT_ID", 100);
			// All bill items are removed before one is added, so only one bill is held afterwards.
			// For example, Money200 clears any of the four and adds Bill200. A result not listed
			// in the switch adds none.
			Singleton<ItemsManager>.Instance.RemoveIfExist(ItemsManager.GAME_ITEMS.S44_Bill50);
			Singleton<ItemsManager>.Instance.RemoveIfExist(ItemsManager.GAME_ITEMS.S44_Bill100);
			Singleton<ItemsManager>.Instance.RemoveIfExist(ItemsManager.GAME_ITEMS.S44_Bill200);
			Singleton<ItemsManager>.Instance.RemoveIfExist(ItemsManager.GAME_ITEMS.S44_Bill400);
			switch (result) {
			case Screen44CashMachineScript.CashMashineResultEnum.Money50:
				Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S44_Bill50);
				break;
			case Screen44CashMachineScript.CashMashineResultEnum.Money100:
				Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S44_Bill100);
				break;
			case Screen44CashMachineScript.CashMashineResultEnum.Money200:
				Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S44_Bill200);
				break;
			case Screen44CashMachineScript.CashMashineResultEnum.Money400:
				Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S44_Bill400);
				break;
			}
			// The "money" end returns to Idle1.
			mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
			mHeroGAFMovieClip.setSequence("money");
			Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s44_Cash_money);
		}
	}

	/// <summary>
	/// Picks a hint for the first unmet step, checked in order: pull the pipe out, connect it, take
	/// the ball, put the pipe in the mouth, then the cash machine code. Returns 0 when none
	/// applies. Example: pipe out but not connected gives SCREEN_44_PIPE_CONNECT.
	/// </summary>
	public override int GetPicHintIndex (bool activated) {
		int hintIndex = 0;

		if (!Singleton<GameManager>.Instance.screen44State.pipeIsOut) {
			hintIndex = HintsManager.SCREEN_44_PIPE_OUT;
		} else if (!Singleton<GameManager>.Instance.screen44State.pipeIsConnected) {
			hintIndex = HintsManager.SCREEN_44_PIPE_CONNECT;
		} else if (Singleton<GameManager>.Instance.screen44State.ballInSkull
	           && Singleton<GameManager>.Instance.screen44State.flowerisOut
	           && Singleton<GameManager>.Instance.screen45State.cactus2HasFallen) {
			hintIndex = HintsManager.SCREEN_44_TAKE_BALL;
		} else if (!Singleton<GameManager>.Instance.screen44State.pipeWasInMouthAtLeastOnce
	           && Singleton<GameManager>.Instance.screen44State.flowerisOut
	           && Singleton<GameManager>.Instance.screen45State.cactus2HasFallen) {
			hintIndex = HintsManager.SCREEN_44_PIPE_IN_MOUTH;
		} else if (!Singleton<GameManager>.Instance.screen44State.cashMachineCodeOk) {
			hintIndex = HintsManager.SCREEN_44_PIPE_IN_MOUTH;
		}

		return hintIndex;
	}
}
