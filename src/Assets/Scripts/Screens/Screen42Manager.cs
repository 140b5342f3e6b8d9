/*
 * Runs a river-crossing puzzle where three heroes and three bosses start on the right bank and
 * must all reach the left bank in a two-seat boat. Most progress comes from GAF clip completion
 * callbacks. A tap in OnUIPress starts a boarding or leaving clip; that clip's stop handler
 * records the new CharacterStateEnum, updates ChairsInBoatAccupied and calls
 * CheckGameLogicAfterCharacterChange, which switches on the tap targets that apply. The move
 * button plays a crossing clip whose end unloads every passenger and then checks for a win or a
 * lose. A lose shows an icon panel and restarts; a win finishes the screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GAF.Core;
using GAFInternal.Core;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// Each character's bank or seat lives in its own CharacterStateEnum field, not in a collection.
/// Every rule (bank counts, seat lookups, renderer toggles, tap-target refresh) therefore repeats
/// the same six checks, and a new character would have to be added to each of those blocks.
/// </summary>
public class Screen42Manager : ScreenBaseScript {
	
	/// <summary>
	/// Stagger, in seconds, between successive character clips in PrepareGAF and ShowWinSequence.
	/// It is also the length of the downward half of ShakeCharacter's dip.
	/// </summary>
	private const float START_CHARACTER_SHOW_DELAY = 0.1f;
	/// <summary>
	/// RightSide and LeftSide are the two banks. BoatChairLeft and BoatChairRight are the two boat
	/// seats, which appear as chair1 and chair2 in clip sequence names.
	/// </summary>
	enum CharacterStateEnum { RightSide, LeftSide, BoatChairLeft, BoatChairRight };

	/// <summary>
	/// Where each character is. These are written only when a clip finishes or at the end of
	/// PrepareGAF, so during an animation they still hold the position from before the move.
	/// </summary>
	CharacterStateEnum mHero1CharacterState;
	CharacterStateEnum mHero2CharacterState;
	CharacterStateEnum mHero3CharacterState;
	CharacterStateEnum mBoss1CharacterState;
	CharacterStateEnum mBoss2CharacterState;
	CharacterStateEnum mBoss3CharacterState;

	/// <summary>
	/// One baked clip per character; a single clip plays all of its character's poses: opening,
	/// bank idles, boarding, seat shakes and idles, leaving, win and lose.
	/// </summary>
	GAFBakedMovieClip mHero1GAFMovieClip;
	GAFBakedMovieClip mHero2GAFMovieClip;
	GAFBakedMovieClip mHero3GAFMovieClip;
	GAFBakedMovieClip mBoss1GAFMovieClip;
	GAFBakedMovieClip mBoss2GAFMovieClip;
	GAFBakedMovieClip mBoss3GAFMovieClip;
	/// <summary>
	/// Plays the opening, bank idles, seat shakes and the boat_left/boat_right crossing clips. Its
	/// stop callback in Start decides what follows a crossing.
	/// </summary>
	GAFBakedMovieClip mBoatGAFMovieClip;

	/// <summary>
	/// Played once with its Default sequence each time a game starts.
	/// </summary>
	GAFBakedMovieClip mArrowGAFMovieClip;
	/// <summary>
	/// Plays its right or left sequence on a lose; when that ends, its callback opens the lose
	/// panel for the matching bank.
	/// </summary>
	GAFBakedMovieClip mWorkGAFMovieClip;
	
	/// <summary>
	/// Tap targets for characters standing on the right bank. CheckGameLogicAfterCharacterChange
	/// activates one only while its character is there, the boat is at the right bank and a seat is
	/// free.
	/// </summary>
	GameObject mUIRightHero1Image;
	GameObject mUIRightHero2Image;
	GameObject mUIRightHero3Image;
	GameObject mUIRightBoss1Image;
	GameObject mUIRightBoss2Image;
	GameObject mUIRightBoss3Image;
	/// <summary>
	/// Left-bank tap targets, enabled under the same rules as the right-bank ones but only while
	/// the boat sits at the left bank.
	/// </summary>
	GameObject mUILeftHero1Image;
	GameObject mUILeftHero2Image;
	GameObject mUILeftHero3Image;
	GameObject mUILeftBoss1Image;
	GameObject mUILeftBoss2Image;
	GameObject mUILeftBoss3Image;
	
	/// <summary>
	/// Seat tap targets used while the boat is at the left bank. SeatLeft covers chair1 and
	/// SeatRight covers chair2; pressing one sends that seat's occupant onto the left bank.
	/// </summary>
	GameObject mUIBoatLeftSeatLeftImage;
	GameObject mUIBoatLeftSeatRightImage;
	/// <summary>
	/// Same pair for the boat at the right bank; pressing one sends the occupant onto the right
	/// bank.
	/// </summary>
	GameObject mUIBoatRightSeatLeftImage;
	GameObject mUIBoatRightSeatRightImage;

	/// <summary>
	/// Shown and hidden only by the scale tweens in the ChairsInBoatAccupied setter, apart from
	/// StartGame zeroing its scale directly.
	/// </summary>
	GameObject mUIBoatMoveButton;
	
	/// <summary>
	/// Receives the generated lose icons in ShowLoseGUI. StartGame destroys all of its children, so
	/// each lose builds onto an empty panel.
	/// </summary>
	GameObject mGameLosePanel;

	/// <summary>
	/// Alpha set to 0 by StartGame and faded to 1 when the lose panel appears.
	/// </summary>
	SpriteRenderer mCircleMaskSpriteRenderer;

	/// <summary>
	/// Hero and boss counts on the losing bank. CheckGameLogicAfterBoatMove stores them; the
	/// ShowLoseGUI helpers read them later to decide how many icons to build.
	/// </summary>
	int mLoseNumberOfHero;
	int mLoseNumberOfBoss;

	/// <summary>
	/// Character clips that ShakeBoat last placed in each seat. They are kept so that a second
	/// boarder can shake both occupants together.
	/// </summary>
	GAFBakedMovieClip mGAFCharacterOnBoatLeftSeat;
	GAFBakedMovieClip mGAFCharacterOnBoatRightSeat;
	/// <summary>
	/// Backing field for ChairsInBoatAccupied. Assign through the property whenever the move button
	/// should follow the change.
	/// </summary>
	int mChairsInBoatAccupied;
	/// <summary>
	/// Seated passenger count. The setter also animates the move button: 1 or more grows it to full
	/// size, and 0 or less shrinks it to nothing. During a crossing the value briefly drops to 0 or
	/// -1.
	/// </summary>
	public int ChairsInBoatAccupied {
		get {
			return mChairsInBoatAccupied;
		}
		set {
			mChairsInBoatAccupied = value;
			if (mChairsInBoatAccupied >= 1) {
				// The x sign is read from mStateBoatPositionIsRight at the moment of the set. On
				// arrival at the left bank that flag is already false, so the button scales to
				// (-1, 1, 1), mirrored.
				mUIBoatMoveButton.transform.DOScale(new Vector3(mStateBoatPositionIsRight ? 1 : -1, 1, 1), 0.2f).SetEase(Ease.InElastic);
			}
			else if (mChairsInBoatAccupied <= 0) { //ChairsInBoatAccupied==0
				// Negative values land here too; a one-passenger crossing takes the count to -1.
				mUIBoatMoveButton.transform.DOScale(0, 0.2f).SetEase(Ease.OutElastic);
			}
		}
	}

	/// <summary>
	/// True while the boat is at the right bank, where every character starts. It flips in
	/// OnUIMoveBoatButtonPressed as soon as a crossing begins, not when the crossing ends.
	/// </summary>
	bool mStateBoatPositionIsRight;
	/// <summary>
	/// Set when a crossing starts and cleared when its clip ends; a second move press is refused in
	/// between.
	/// </summary>
	bool mStateBoatIsMoving;
	/// <summary>
	/// Passengers still being unloaded after a crossing. CheckGameLogicAfterCharacterChange counts
	/// it down and runs the win/lose check only when it reaches 0.
	/// </summary>
	int mNumberOfCharactersWaitingToExitBoarAfterBoatMoved;

	/// <summary>
	/// True from the moment a lose is detected until the lose panel finishes; restart presses are
	/// ignored meanwhile.
	/// </summary>
	bool mDuringLoseSequence;

	/// <summary>
	/// Time.time at StartGame, used to report how many whole seconds a game took.
	/// </summary>
	float mGameStartTime;
	/// <summary>
	/// Looks up every scene object by exact name and attaches all clip callbacks. The callbacks are
	/// attached once here, so StartGame can run many times without stacking handlers.
	/// </summary>
	void Start() {
		// get GAF movieclip
		mHero1GAFMovieClip = GameObject.Find("river_game_hero1_baked").GetComponent<GAFBakedMovieClip> ();
		mHero2GAFMovieClip = GameObject.Find("river_game_hero2_baked").GetComponent<GAFBakedMovieClip> ();
		mHero3GAFMovieClip = GameObject.Find("river_game_hero3_baked").GetComponent<GAFBakedMovieClip> ();
		mBoss1GAFMovieClip = GameObject.Find("river_game_boss1_baked").GetComponent<GAFBakedMovieClip> ();
		mBoss2GAFMovieClip = GameObject.Find("river_game_boss2_baked").GetComponent<GAFBakedMovieClip> ();
		mBoss3GAFMovieClip = GameObject.Find("river_game_boss3_baked").GetComponent<GAFBakedMovieClip> ();

		mBoatGAFMovieClip = GameObject.Find("river_game_boata_baked").GetComponent<GAFBakedMovieClip> ();
		mArrowGAFMovieClip = GameObject.Find("river_game_arrow_baked").GetComponent<GAFBakedMovieClip> ();
		mWorkGAFMovieClip = GameObject.Find("river_game_work_baked").GetComponent<GAFBakedMovieClip> ();

		mUIRightHero1Image = GameObject.Find("UI_42RightHero1Image");
		mUIRightHero2Image = GameObject.Find("UI_42RightHero2Image");
		mUIRightHero3Image = GameObject.Find("UI_42RightHero3Image");
		mUIRightBoss1Image = GameObject.Find("UI_42RightBoss1Image");
		mUIRightBoss2Image = GameObject.Find("UI_42RightBoss2Image");
		mUIRightBoss3Image = GameObject.Find("UI_42RightBoss3Image");
		mUILeftHero1Image = GameObject.Find("UI_42LeftHero1Image");
		mUILeftHero2Image = GameObject.Find("UI_42LeftHero2Image");
		mUILeftHero3Image = GameObject.Find("UI_42LeftHero3Image");
		mUILeftBoss1Image = GameObject.Find("UI_42LeftBoss1Image");
		mUILeftBoss2Image = GameObject.Find("UI_42LeftBoss2Image");
		mUILeftBoss3Image = GameObject.Find("UI_42LeftBoss3Image");

		// Seat1 objects are the left-seat (chair1) images and Seat2 the right-seat (chair2)
		// images, for each bank.
		mUIBoatLeftSeatLeftImage = GameObject.Find("UI_42BoatLeftSeat1Image");
		mUIBoatLeftSeatRightImage = GameObject.Find("UI_42BoatLeftSeat2Image");
		mUIBoatRightSeatLeftImage = GameObject.Find("UI_42BoatRightSeat1Image");
		mUIBoatRightSeatRightImage = GameObject.Find("UI_42BoatRightSeat2Image");

		mCircleMaskSpriteRenderer = GameObject.Find("circle_mask").GetComponent<SpriteRenderer>();
		mGameLosePanel = GameObject.Find ("GameLosePanel");
		mUIBoatMoveButton = GameObject.Find("DT_42BoatMoveButton");


		// Boat clip callback. The opening and shake clips roll into a looping idle, and any of the
		// eight crossing variants in either direction hands off to
		// HandleCharactersOnBoatWhenReachOtherSide.
		mBoatGAFMovieClip.on_stop_play += (GAFInternal.Core.IGAFMovieClip movieClip)=>{
			var sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
			if (sequenceName == "open") {
				mBoatGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
				mBoatGAFMovieClip.setSequence("idle", true);
			}
			else if (sequenceName == "boat_left1" || sequenceName == "boat_left2" || sequenceName == "boat_left3" || sequenceName == "boat_left4" ||
					sequenceName == "boat_left5" || sequenceName == "boat_left6" || sequenceName == "boat_left7" || sequenceName == "boat_left8" ) 
			{
				// boat_left clips are the ones played when leaving the right bank. Passing true
				// selects the boat2 prefix, the same prefix ShakeBoat uses once
				// mStateBoatPositionIsRight is false.
				HandleCharactersOnBoatWhenReachOtherSide(true);
			}
			else if (sequenceName == "boat_right1" || sequenceName == "boat_right2" || sequenceName == "boat_right3" || sequenceName == "boat_right4" ||
					sequenceName == "boat_right5" || sequenceName == "boat_right6" || sequenceName == "boat_right7" || sequenceName == "boat_right8" ) 
			{
				// boat_right clips bring the boat back to the right bank, where the boat1 prefix
				// applies.
				HandleCharactersOnBoatWhenReachOtherSide(false);
			}
			else if (sequenceName == "boat1_shake")
			{
				// boat1 shake and idle belong to the right bank and boat2 to the left, matching
				// the prefix that ShakeBoat chose.
				mBoatGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
				mBoatGAFMovieClip.setSequence("boat1_idle", true);
			}
			else if (sequenceName == "boat2_shake")
			{
				mBoatGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
				mBoatGAFMovieClip.setSequence("boat2_idle", true);
			}
		};

		// The lose path plays either right or left on this clip, so the finished sequence name
		// tells ShowLoseGUI which bank lost.
		mWorkGAFMovieClip.on_stop_play += (GAFInternal.Core.IGAFMovieClip movieClip)=>{
			var sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
			ShowLoseGUI(sequenceName == "right");
		};


		// The three heroes share one handler and the three bosses another. Boarding and leaving
		// names are each played by one clip only, while the shared shake names are handled through
		// the movieClip argument.
		mHero1GAFMovieClip.on_stop_play += OnHeroGAGMovieStopPlay;
		mHero2GAFMovieClip.on_stop_play += OnHeroGAGMovieStopPlay;
		mHero3GAFMovieClip.on_stop_play += OnHeroGAGMovieStopPlay;
		mBoss1GAFMovieClip.on_stop_play += OnBossGAGMovieStopPlay;
		mBoss2GAFMovieClip.on_stop_play += OnBossGAGMovieStopPlay;
		mBoss3GAFMovieClip.on_stop_play += OnBossGAGMovieStopPlay;
		
		mScreenIndex = 43;
		
		InitBaseScript ();
		StartCommon();
	}

	/// <summary>
	/// Runs when a crossing clip ends. The passengers' renderers were switched off for the
	/// crossing, so each seated character reappears in the seat idle for the new bank; a boss in
	/// BoatChairRight reaching the left bank, for example, loops boat2_chair2_idle. The count
	/// lowered at departure is then restored and unloading starts.
	/// </summary>
	void HandleCharactersOnBoatWhenReachOtherSide(bool reachedRightSide) {
		// Cleared first so the move button can accept a press again once unloading is finished.
		mStateBoatIsMoving = false;
		string animationName = reachedRightSide ? "boat2" : "boat1";
		
		// Boat settles into the looping idle of the bank it reached.
		mBoatGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
		mBoatGAFMovieClip.setSequence(animationName + "_idle", true);
		if (mHero1CharacterState == CharacterStateEnum.BoatChairLeft || mHero1CharacterState == CharacterStateEnum.BoatChairRight) {
			mHero1GAFMovieClip.GetComponent<Renderer>().enabled = true;
			mHero1GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
			// chair1 is the left seat and chair2 the right seat, matching ShakeBoat.
			mHero1GAFMovieClip.setSequence(animationName + "_chair" + (mHero1CharacterState == CharacterStateEnum.BoatChairLeft ? "1" : "2") + "_idle", true);
		}
		if (mHero2CharacterState == CharacterStateEnum.BoatChairLeft || mHero2CharacterState == CharacterStateEnum.BoatChairRight) {
			mHero2GAFMovieClip.GetComponent<Renderer>().enabled = true;
			mHero2GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
			mHero2GAFMovieClip.setSequence(animationName + "_chair" + (mHero2CharacterState == CharacterStateEnum.BoatChairLeft ? "1" : "2") + "_idle", true);
		}
		if (mHero3CharacterState == CharacterStateEnum.BoatChairLeft || mHero3CharacterState == CharacterStateEnum.BoatChairRight) {
			mHero3GAFMovieClip.GetComponent<Renderer>().enabled = true;
			mHero3GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
			mHero3GAFMovieClip.setSequence(animationName + "_chair" + (mHero3CharacterState == CharacterStateEnum.BoatChairLeft ? "1" : "2") + "_idle", true);
		}
		if (mBoss1CharacterState == CharacterStateEnum.BoatChairLeft || mBoss1CharacterState == CharacterStateEnum.BoatChairRight) {
			mBoss1GAFMovieClip.GetComponent<Renderer>().enabled = true;
			mBoss1GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
			mBoss1GAFMovieClip.setSequence(animationName + "_chair" + (mBoss1CharacterState == CharacterStateEnum.BoatChairLeft ? "1" : "2") + "_idle", true);
		}
		if (mBoss2CharacterState == CharacterStateEnum.BoatChairLeft || mBoss2CharacterState == CharacterStateEnum.BoatChairRight) {
			mBoss2GAFMovieClip.GetComponent<Renderer>().enabled = true;
			mBoss2GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
			mBoss2GAFMovieClip.setSequence(animationName + "_chair" + (mBoss2CharacterState == CharacterStateEnum.BoatChairLeft ? "1" : "2") + "_idle", true);
		}
		if (mBoss3CharacterState == CharacterStateEnum.BoatChairLeft || mBoss3CharacterState == CharacterStateEnum.BoatChairRight) {
			mBoss3GAFMovieClip.GetComponent<Renderer>().enabled = true;
			mBoss3GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
			mBoss3GAFMovieClip.setSequence(animationName + "_chair" + (mBoss3CharacterState == CharacterStateEnum.BoatChairLeft ? "1" : "2") + "_idle", true);
		}

		// Undoes the -= 2 made at departure: one passenger goes from -1 to 1, two go from 0 to 2.
		// The setter re-shows the move button, mirrored for the new bank.
		ChairsInBoatAccupied += 2;
		// Every crossing ends by unloading all passengers; nobody stays seated across a change of
		// bank.
		StartCoroutine(TakeOutCharactersOfBoat());
	}
	
	/// <summary>
	/// Empties the boat by calling OnUIPress with the seat images of the bank the boat now sits at,
	/// exactly as if the player had tapped them. The waiting counter is set first, so each landing
	/// counts it down in CheckGameLogicAfterCharacterChange rather than re-enabling tap targets
	/// early.
	/// </summary>
	IEnumerator TakeOutCharactersOfBoat() {
			mNumberOfCharactersWaitingToExitBoarAfterBoatMoved = ChairsInBoatAccupied;
			// One passenger: press whichever seat is filled. For example, a lone boss in
			// BoatChairRight at the left bank presses mUIBoatLeftSeatRightImage.
			if (mNumberOfCharactersWaitingToExitBoarAfterBoatMoved == 1) {
				if (IsBoatLeftSeatOccupied()) {
					OnUIPress(mStateBoatPositionIsRight ? mUIBoatRightSeatLeftImage : mUIBoatLeftSeatLeftImage);
				}
				else {
					OnUIPress(mStateBoatPositionIsRight ? mUIBoatRightSeatRightImage : mUIBoatLeftSeatRightImage);
				}
			}
			else if (mNumberOfCharactersWaitingToExitBoarAfterBoatMoved == 2){
				// Two passengers: the left seat goes first and the right seat 0.2 s later. Each
				// press lowers ChairsInBoatAccupied, so the second press runs with a count of 1.
				OnUIPress(mStateBoatPositionIsRight ? mUIBoatRightSeatLeftImage : mUIBoatLeftSeatLeftImage);
				yield return new WaitForSeconds(0.2f);
				OnUIPress(mStateBoatPositionIsRight ? mUIBoatRightSeatRightImage : mUIBoatLeftSeatRightImage);
			}
	}

	/// <summary>
	/// Finish callback for the three hero clips. Opening clips roll into idles, and shake clips
	/// roll into the matching seat idle. Boarding clips set a seat state, raise
	/// ChairsInBoatAccupied and shake the boat. Leaving clips loop a bank idle and set a bank
	/// state. Each boarding and leaving branch ends in CheckGameLogicAfterCharacterChange.
	/// </summary>
	void OnHeroGAGMovieStopPlay(GAFInternal.Core.IGAFMovieClip movieClip) {
		var sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
		if (sequenceName == "open1") {
			mHero1GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
			mHero1GAFMovieClip.setSequence("idle1", true);
		}
		else if (sequenceName == "open2") {
			mHero2GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
			mHero2GAFMovieClip.setSequence("idle2", true);
		}
		else if (sequenceName == "open3") {
			mHero3GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
			mHero3GAFMovieClip.setSequence("idle3", true);
		}
		else if (sequenceName == "boat1_chair1_shake")
		{
			(movieClip as GAFBakedMovieClip).settings.wrapMode = GAFWrapMode.Loop;
			// Shake branches serve every hero clip, so the clip comes from the argument rather
			// than a field.
			movieClip.setSequence("boat1_chair1_idle", true);
		}
		else if (sequenceName == "boat1_chair2_shake")
		{
			(movieClip as GAFBakedMovieClip).settings.wrapMode = GAFWrapMode.Loop;
			movieClip.setSequence("boat1_chair2_idle", true);
		}
		else if (sequenceName == "boat2_chair1_shake")
		{
			(movieClip as GAFBakedMovieClip).settings.wrapMode = GAFWrapMode.Loop;
			movieClip.setSequence("boat2_chair1_idle", true);
		}
		else if (sequenceName == "boat2_chair2_shake")
		{
			(movieClip as GAFBakedMovieClip).settings.wrapMode = GAFWrapMode.Loop;
			movieClip.setSequence("boat2_chair2_idle", true);
		}
		else if (sequenceName == "hero1ToBoat1_chair1")
		{
			// Sequences are tied to clips, not to the numbers in their names. hero3/hero6 run on
			// mHero1GAFMovieClip, hero2/hero5 on mHero2GAFMovieClip, and hero1/hero4 on
			// mHero3GAFMovieClip, as started from OnUIPress.
			mHero3CharacterState = CharacterStateEnum.BoatChairLeft;
			// Raised before ShakeBoat, which reads the new count to tell a first passenger from a
			// second.
			ChairsInBoatAccupied++;
			ShakeBoat(mHero3GAFMovieClip, true);
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "hero1ToBoat1_chair2")
		{
			mHero3CharacterState = CharacterStateEnum.BoatChairRight;
			ChairsInBoatAccupied++;
			ShakeBoat(mHero3GAFMovieClip, false);
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "hero6ToBoat2_chair1")
		{
			mHero1CharacterState = CharacterStateEnum.BoatChairLeft;
			ChairsInBoatAccupied++;
			ShakeBoat(mHero1GAFMovieClip, true);
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "hero6ToBoat2_chair2")
		{
			mHero1CharacterState = CharacterStateEnum.BoatChairRight;
			ChairsInBoatAccupied++;
			ShakeBoat(mHero1GAFMovieClip, false);
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "hero2ToBoat1_chair1")
		{
			mHero2CharacterState = CharacterStateEnum.BoatChairLeft;
			ChairsInBoatAccupied++;
			ShakeBoat(mHero2GAFMovieClip, true);
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "hero2ToBoat1_chair2")
		{
			mHero2CharacterState = CharacterStateEnum.BoatChairRight;
			ChairsInBoatAccupied++;
			ShakeBoat(mHero2GAFMovieClip, false);
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "hero5ToBoat2_chair1")
		{
			mHero2CharacterState = CharacterStateEnum.BoatChairLeft;
			ChairsInBoatAccupied++;
			ShakeBoat(mHero2GAFMovieClip, true);
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "hero5ToBoat2_chair2")
		{
			mHero2CharacterState = CharacterStateEnum.BoatChairRight;
			ChairsInBoatAccupied++;
			ShakeBoat(mHero2GAFMovieClip, false);
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "hero3ToBoat1_chair1")
		{
			mHero1CharacterState = CharacterStateEnum.BoatChairLeft;
			ChairsInBoatAccupied++;
			ShakeBoat(mHero1GAFMovieClip, true);
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "hero3ToBoat1_chair2")
		{
			mHero1CharacterState = CharacterStateEnum.BoatChairRight;
			ChairsInBoatAccupied++;
			ShakeBoat(mHero1GAFMovieClip, false);
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "hero4ToBoat2_chair1")
		{
			mHero3CharacterState = CharacterStateEnum.BoatChairLeft;
			ChairsInBoatAccupied++;
			ShakeBoat(mHero3GAFMovieClip, true);
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "hero4ToBoat2_chair2")
		{
			mHero3CharacterState = CharacterStateEnum.BoatChairRight;
			ChairsInBoatAccupied++;
			ShakeBoat(mHero3GAFMovieClip, false);
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "chair1_toHero3")
		{
			// Right-bank landings loop idle1 to idle3 and set RightSide; left-bank landings loop
			// idle4 to idle6 and set LeftSide. The seat that was left only decides which sequence
			// name arrives, not the result.
			mHero1GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
			mHero1GAFMovieClip.setSequence("idle1", true);
			mHero1CharacterState = CharacterStateEnum.RightSide;
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "chair1_toHero2")
		{
			mHero2GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
			mHero2GAFMovieClip.setSequence("idle2", true);
			mHero2CharacterState = CharacterStateEnum.RightSide;
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "chair1_toHero1")
		{
			mHero3GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
			mHero3GAFMovieClip.setSequence("idle3", true);
			mHero3CharacterState = CharacterStateEnum.RightSide;
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "chair1_toHero6")
		{
			mHero1GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
			mHero1GAFMovieClip.setSequence("idle6", true);
			mHero1CharacterState = CharacterStateEnum.LeftSide;
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "chair1_toHero5")
		{
			mHero2GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
			mHero2GAFMovieClip.setSequence("idle5", true);
			mHero2CharacterState = CharacterStateEnum.LeftSide;
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "chair1_toHero4")
		{
			mHero3GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
			mHero3GAFMovieClip.setSequence("idle4", true);
			mHero3CharacterState = CharacterStateEnum.LeftSide;
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "chair2_toHero3")
		{
			mHero1GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
			mHero1GAFMovieClip.setSequence("idle1", true);
			mHero1CharacterState = CharacterStateEnum.RightSide;
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "chair2_toHero2")
		{
			mHero2GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
			mHero2GAFMovieClip.setSequence("idle2", true);
			mHero2CharacterState = CharacterStateEnum.RightSide;
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "chair2_toHero1")
		{
			mHero3GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
			mHero3GAFMovieClip.setSequence("idle3", true);
			mHero3CharacterState = CharacterStateEnum.RightSide;
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "chair2_toHero4")
		{
			mHero3GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
			mHero3GAFMovieClip.setSequence("idle4", true);
			mHero3CharacterState = CharacterStateEnum.LeftSide;
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "chair2_toHero5")
		{
			mHero2GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
			mHero2GAFMovieClip.setSequence("idle5", true);
			mHero2CharacterState = CharacterStateEnum.LeftSide;
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "chair2_toHero6")
		{
			mHero1GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
			mHero1GAFMovieClip.setSequence("idle6", true);
			mHero1CharacterState = CharacterStateEnum.LeftSide;
			CheckGameLogicAfterCharacterChange();
		}
	}

	/// <summary>
	/// Plays the boat's shake for its current bank and the seat shake for the passengers, after the
	/// caller has already raised ChairsInBoatAccupied. With one passenger only the boarder shakes
	/// and the other seat slot is cleared. With two, both recorded occupants shake. The shake clips
	/// play once, and the stop handlers then switch them to looping idles.
	/// </summary>
	void ShakeBoat(GAFBakedMovieClip characterGAF, bool isLeftSeat) {
		mBoatGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
		// boat1 prefix is used at the right bank and boat2 at the left, for both the boat and the
		// chair sequences.
		mBoatGAFMovieClip.setSequence(mStateBoatPositionIsRight ? "boat1_shake" : "boat2_shake", true);
		string boatChairPrefix = mStateBoatPositionIsRight ? "boat1" : "boat2";
		// For example, the first boarder at the right bank taking the left seat plays
		// boat1_chair1_shake on its own clip.
		if (ChairsInBoatAccupied == 1) {
			if (isLeftSeat) {
				mGAFCharacterOnBoatLeftSeat = characterGAF;
				mGAFCharacterOnBoatRightSeat = null;
			}
			else {
				mGAFCharacterOnBoatRightSeat = characterGAF;
				mGAFCharacterOnBoatLeftSeat = null;
			}
			characterGAF.settings.wrapMode = GAFWrapMode.Once;
			characterGAF.setSequence(isLeftSeat ? boatChairPrefix + "_chair1_shake" : boatChairPrefix + "_chair2_shake", true);
		}
		else if (ChairsInBoatAccupied == 2){
			if (isLeftSeat) {
				mGAFCharacterOnBoatLeftSeat = characterGAF;
			}
			else {
				mGAFCharacterOnBoatRightSeat = characterGAF;
			}
			// Uses both slots: the first boarder was stored when the count was 1, and this call
			// stores the second.
			mGAFCharacterOnBoatLeftSeat.settings.wrapMode = GAFWrapMode.Once;
			mGAFCharacterOnBoatLeftSeat.setSequence(boatChairPrefix + "_chair1_shake", true);
			mGAFCharacterOnBoatRightSeat.settings.wrapMode = GAFWrapMode.Once;
			mGAFCharacterOnBoatRightSeat.setSequence(boatChairPrefix + "_chair2_shake", true);
		}
	}

	/// <summary>
	/// Dips a transform 0.05 units down over START_CHARACTER_SHOW_DELAY with OutExpo, then returns
	/// over 0.2 s linearly. Both targets are built from the transform's local x and y, with z fixed
	/// at 1.
	/// </summary>
	void ShakeCharacter(Transform characterTransform) {
		Sequence s = DOTween.Sequence();
		s.Append(characterTransform.DOMove(new Vector3(characterTransform.localPosition.x, characterTransform.localPosition.y - 0.05f, 1), START_CHARACTER_SHOW_DELAY).SetEase(Ease.OutExpo));
		s.Append(characterTransform.DOMove(new Vector3(characterTransform.localPosition.x, characterTransform.localPosition.y, 1), 0.2f).SetEase(Ease.Linear));
	}

	/// <summary>
	/// Boss counterpart of OnHeroGAGMovieStopPlay with the same kinds of branches. Here the numbers
	/// in boarding names follow the clips: boss1/boss4 go to mBoss1GAFMovieClip, boss2/boss5 to
	/// mBoss2GAFMovieClip, bos3/boss6 to mBoss3GAFMovieClip.
	/// </summary>
	void OnBossGAGMovieStopPlay(GAFInternal.Core.IGAFMovieClip movieClip) {
		var sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
		if (sequenceName == "open1") {
			mBoss1GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
			mBoss1GAFMovieClip.setSequence("idle1", true);
		}
		else if (sequenceName == "open2") {
			mBoss2GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
			mBoss2GAFMovieClip.setSequence("idle2", true);
		}
		else if (sequenceName == "open3") {
			mBoss3GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
			mBoss3GAFMovieClip.setSequence("idle3", true);
		}
		else if (sequenceName == "boat1_chair1_shake")
		{
			(movieClip as GAFBakedMovieClip).settings.wrapMode = GAFWrapMode.Loop;
			// Shake branches work on whichever boss clip finished, through the movieClip argument.
			movieClip.setSequence("boat1_chair1_idle", true);
		}
		else if (sequenceName == "boat1_chair2_shake")
		{
			(movieClip as GAFBakedMovieClip).settings.wrapMode = GAFWrapMode.Loop;
			movieClip.setSequence("boat1_chair2_idle", true);
		}
		else if (sequenceName == "boat2_chair1_shake")
		{
			(movieClip as GAFBakedMovieClip).settings.wrapMode = GAFWrapMode.Loop;
			movieClip.setSequence("boat2_chair1_idle", true);
		}
		else if (sequenceName == "boat2_chair2_shake")
		{
			(movieClip as GAFBakedMovieClip).settings.wrapMode = GAFWrapMode.Loop;
			movieClip.setSequence("boat2_chair2_idle", true);
		}
		else if (sequenceName == "boss1ToBoat1_chair1")
		{
			// Same order as for heroes: set the seat state, raise the count, then shake, so
			// ShakeBoat sees the updated count.
			mBoss1CharacterState = CharacterStateEnum.BoatChairLeft;
			ChairsInBoatAccupied++;
			ShakeBoat(mBoss1GAFMovieClip, true);
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "boss1ToBoat1_chair2")
		{
			mBoss1CharacterState = CharacterStateEnum.BoatChairRight;
			ChairsInBoatAccupied++;
			ShakeBoat(mBoss1GAFMovieClip, false);
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "boss2ToBoat1_chair1")
		{
			mBoss2CharacterState = CharacterStateEnum.BoatChairLeft;
			ChairsInBoatAccupied++;
			ShakeBoat(mBoss2GAFMovieClip, true);
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "boss2ToBoat1_chair2")
		{
			mBoss2CharacterState = CharacterStateEnum.BoatChairRight;
			ChairsInBoatAccupied++;
			ShakeBoat(mBoss2GAFMovieClip, false);
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "bos3ToBoat1_chair1")
		{
			// Matches the bos3 sequence names played from OnUIPress.
			mBoss3CharacterState = CharacterStateEnum.BoatChairLeft;
			ChairsInBoatAccupied++;
			ShakeBoat(mBoss3GAFMovieClip, true);
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "bos3ToBoat1_chair2")
		{
			mBoss3CharacterState = CharacterStateEnum.BoatChairRight;
			ChairsInBoatAccupied++;
			ShakeBoat(mBoss3GAFMovieClip, false);
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "boss4ToBoat2_chair1")
		{
			mBoss1CharacterState = CharacterStateEnum.BoatChairLeft;
			ChairsInBoatAccupied++;
			ShakeBoat(mBoss1GAFMovieClip, true);
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "boss4ToBoat2_chair2")
		{
			mBoss1CharacterState = CharacterStateEnum.BoatChairRight;
			ChairsInBoatAccupied++;
			ShakeBoat(mBoss1GAFMovieClip, false);
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "boss5ToBoat2_chair1")
		{
			mBoss2CharacterState = CharacterStateEnum.BoatChairLeft;
			ChairsInBoatAccupied++;
			ShakeBoat(mBoss2GAFMovieClip, true);
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "boss5ToBoat2_chair2")
		{
			mBoss2CharacterState = CharacterStateEnum.BoatChairRight;
			ChairsInBoatAccupied++;
			ShakeBoat(mBoss2GAFMovieClip, false);
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "boss6ToBoat2_chair1")
		{
			mBoss3CharacterState = CharacterStateEnum.BoatChairLeft;
			ChairsInBoatAccupied++;
			ShakeBoat(mBoss3GAFMovieClip, true);
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "boss6ToBoat2_chair2")
		{
			mBoss3CharacterState = CharacterStateEnum.BoatChairRight;
			ChairsInBoatAccupied++;
			ShakeBoat(mBoss3GAFMovieClip, false);
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "chair1_toBoss1")
		{
			// Right-bank landings loop idle1 to idle3 and set RightSide; the left-bank ones
			// further down loop idle4 to idle6 and set LeftSide.
			mBoss1GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
			mBoss1GAFMovieClip.setSequence("idle1", true);
			mBoss1CharacterState = CharacterStateEnum.RightSide;
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "chair1_toBoss2")
		{
			mBoss2GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
			mBoss2GAFMovieClip.setSequence("idle2", true);
			mBoss2CharacterState = CharacterStateEnum.RightSide;
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "chair1_toBoss3")
		{
			mBoss3GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
			mBoss3GAFMovieClip.setSequence("idle3", true);
			mBoss3CharacterState = CharacterStateEnum.RightSide;
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "chair2_toBoss1")
		{
			mBoss1GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
			mBoss1GAFMovieClip.setSequence("idle1", true);
			mBoss1CharacterState = CharacterStateEnum.RightSide;
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "chair2_toBoss2")
		{
			mBoss2GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
			mBoss2GAFMovieClip.setSequence("idle2", true);
			mBoss2CharacterState = CharacterStateEnum.RightSide;
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "chair2_toBoss3")
		{
			mBoss3GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
			mBoss3GAFMovieClip.setSequence("idle3", true);
			mBoss3CharacterState = CharacterStateEnum.RightSide;
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "chair1_toBoss4")
		{
			mBoss1GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
			mBoss1GAFMovieClip.setSequence("idle4", true);
			mBoss1CharacterState = CharacterStateEnum.LeftSide;
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "chair1_toBoss5")
		{
			mBoss2GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
			mBoss2GAFMovieClip.setSequence("idle5", true);
			mBoss2CharacterState = CharacterStateEnum.LeftSide;
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "chair1_toBoss6")
		{
			mBoss3GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
			mBoss3GAFMovieClip.setSequence("idle6", true);
			mBoss3CharacterState = CharacterStateEnum.LeftSide;
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "chair2_toBoss4")
		{
			mBoss1GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
			mBoss1GAFMovieClip.setSequence("idle4", true);
			mBoss1CharacterState = CharacterStateEnum.LeftSide;
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "chair2_toBoss5")
		{
			mBoss2GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
			mBoss2GAFMovieClip.setSequence("idle5", true);
			mBoss2CharacterState = CharacterStateEnum.LeftSide;
			CheckGameLogicAfterCharacterChange();
		}
		else if (sequenceName == "chair2_toBoss6")
		{
			mBoss3GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
			mBoss3GAFMovieClip.setSequence("idle6", true);
			mBoss3CharacterState = CharacterStateEnum.LeftSide;
			CheckGameLogicAfterCharacterChange();
		}
	}

	/// <summary>
	/// Resets the puzzle. It clears the lose panel, resets counters and boat state, hides every
	/// character and the boat with their opening sequence loaded, then hands off to PrepareGAF to
	/// reveal them. Character states are not reset here; PrepareGAF sets them after its waits.
	/// </summary>
	void StartGame() {
		Singleton<AudioManager>.Instance.PlaySound2 (AudioManager.Sound_rivergame_open, false, 0.05f);

		// Unity destroys these at the end of the frame, so the panel is empty before any later
		// lose adds icons.
		foreach (Transform child in mGameLosePanel.transform) {
			Destroy(child.gameObject);
		}

		// Goes through the setter, which tweens the move button toward zero; the direct scale
		// assignment further down hides it at once.
		ChairsInBoatAccupied = 0;
		mStateBoatPositionIsRight = true;
		mStateBoatIsMoving = false;
		mNumberOfCharactersWaitingToExitBoarAfterBoatMoved = 0;
		mDuringLoseSequence = false;

		// Game time counts from here, including the opening reveal in PrepareGAF.
		mGameStartTime = Time.time;
		
		// Fully transparent; ShowLoseGUI fades it back in.
		mCircleMaskSpriteRenderer.color = new Color(0,0,0,0);
		
		// The move button checks IsOnGoingAnimation. HideOnGoingAnimation is called only from
		// CheckGameLogicAfterCharacterChange, which first runs at the end of PrepareGAF.
		ShowONGoingAnimation();
		
		// Passes false as the second setSequence argument while the renderer is off. PrepareGAF
		// calls setSequence again with true when it reveals each character.
		mHero1GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
		mHero1GAFMovieClip.GetComponent<Renderer>().enabled = false;
		mHero1GAFMovieClip.setSequence("open1", false);
		mHero2GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
		mHero2GAFMovieClip.GetComponent<Renderer>().enabled = false;
		mHero2GAFMovieClip.setSequence("open2", false);
		mHero3GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
		mHero3GAFMovieClip.GetComponent<Renderer>().enabled = false;
		mHero3GAFMovieClip.setSequence("open3", false);
		
		mBoss1GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
		mBoss1GAFMovieClip.GetComponent<Renderer>().enabled = false;
		mBoss1GAFMovieClip.setSequence("open1", false);
		mBoss2GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
		mBoss2GAFMovieClip.GetComponent<Renderer>().enabled = false;
		mBoss2GAFMovieClip.setSequence("open2", false);
		mBoss3GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
		mBoss3GAFMovieClip.GetComponent<Renderer>().enabled = false;
		mBoss3GAFMovieClip.setSequence("open3", false);
		
		mBoatGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
		mBoatGAFMovieClip.GetComponent<Renderer>().enabled = false;
		mBoatGAFMovieClip.setSequence("open", false);
		
		mWorkGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
		// Loaded without playing. The lose path later plays right or left with true.
		mWorkGAFMovieClip.setSequence("right", false);
		
		mUIBoatMoveButton.transform.localScale = Vector2.zero;
		
		StartCoroutine(PrepareGAF());
	}

	/// <summary>
	/// Reveals the boat and then the characters in order hero1, hero2, hero3, boss3, boss2, boss1,
	/// 0.1 s apart. It waits 2 s more, about 2.5 s in all, then marks everyone RightSide and calls
	/// CheckGameLogicAfterCharacterChange. With nobody waiting to land, that call clears the
	/// running-animation flag and activates the six right-bank tap targets.
	/// </summary>
	IEnumerator PrepareGAF() {
		mArrowGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
		mArrowGAFMovieClip.setSequence("Default", true);
		mBoatGAFMovieClip.GetComponent<Renderer>().enabled = true;
		mBoatGAFMovieClip.setSequence("open", true);

		mHero1GAFMovieClip.GetComponent<Renderer>().enabled = true;
		mHero1GAFMovieClip.setSequence("open1", true);

		yield return new WaitForSeconds(START_CHARACTER_SHOW_DELAY);
		mHero2GAFMovieClip.GetComponent<Renderer>().enabled = true;
		mHero2GAFMovieClip.setSequence("open2", true);
		yield return new WaitForSeconds(START_CHARACTER_SHOW_DELAY);
		mHero3GAFMovieClip.GetComponent<Renderer>().enabled = true;
		mHero3GAFMovieClip.setSequence("open3", true);
		yield return new WaitForSeconds(START_CHARACTER_SHOW_DELAY);
		mBoss3GAFMovieClip.GetComponent<Renderer>().enabled = true;
		mBoss3GAFMovieClip.setSequence("open3", true);
		yield return new WaitForSeconds(START_CHARACTER_SHOW_DELAY);
		mBoss2GAFMovieClip.GetComponent<Renderer>().enabled = true;
		mBoss2GAFMovieClip.setSequence("open2", true);
		yield return new WaitForSeconds(START_CHARACTER_SHOW_DELAY);
		mBoss1GAFMovieClip.GetComponent<Renderer>().enabled = true;
		mBoss1GAFMovieClip.setSequence("open1", true);
		yield return new WaitForSeconds(2);
		
		//All are in the right position
		mHero1CharacterState = CharacterStateEnum.RightSide;
		mHero2CharacterState = CharacterStateEnum.RightSide;
		mHero3CharacterState = CharacterStateEnum.RightSide;
		mBoss1CharacterState = CharacterStateEnum.RightSide;
		mBoss2CharacterState = CharacterStateEnum.RightSide;
		mBoss3CharacterState = CharacterStateEnum.RightSide;

		CheckGameLogicAfterCharacterChange();
	}

	/// <summary>
	/// Called only after the last passenger has landed, so all six states are banks. A win needs
	/// all six on LeftSide. A bank loses when its bosses outnumber its heroes and at least one hero
	/// is there: 1 hero with 2 bosses loses, 0 with 3 and 2 with 2 do not. Returns true on a win or
	/// a lose, so the caller leaves the tap targets off.
	/// </summary>
	bool CheckGameLogicAfterBoatMove() {
		bool hasWonOrLost = true;
		int numberOfHero = (mHero1CharacterState == CharacterStateEnum.RightSide ? 1 : 0)
			+ (mHero2CharacterState == CharacterStateEnum.RightSide ? 1 : 0)
				+ (mHero3CharacterState == CharacterStateEnum.RightSide ? 1 : 0);
		int numberOfHeroLeft = (mHero1CharacterState == CharacterStateEnum.LeftSide ? 1 : 0)
			+ (mHero2CharacterState == CharacterStateEnum.LeftSide ? 1 : 0)
				+ (mHero3CharacterState == CharacterStateEnum.LeftSide ? 1 : 0);
		
		int numberOfBoss = (mBoss1CharacterState == CharacterStateEnum.RightSide ? 1 : 0)
			+ (mBoss2CharacterState == CharacterStateEnum.RightSide ? 1 : 0)
				+ (mBoss3CharacterState == CharacterStateEnum.RightSide ? 1 : 0);

		int numberOfBossLeft = (mBoss1CharacterState == CharacterStateEnum.LeftSide ? 1 : 0)
			+ (mBoss2CharacterState == CharacterStateEnum.LeftSide ? 1 : 0)
				+ (mBoss3CharacterState == CharacterStateEnum.LeftSide ? 1 : 0);
		
		// Truncated to whole seconds; a game started at 12.4 and ended at 95.9 reports 83.
		int gameTimeInSeconds =  (int)(Time.time - mGameStartTime);

		// Checked first, so a finished crossing can never count as a win and a lose at once.
		if (numberOfHeroLeft == 3 && numberOfBossLeft == 3) {
			Debug.Log("Won river game!");

			Singleton<AnalyticsUtils>.Instance.SendRiverGameResult(true, gameTimeInSeconds);

			Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_win);

			StartCoroutine(ShowWinSequence());
		}
		else if(numberOfBoss > numberOfHero && numberOfHero > 0) { 
			//Lost game
			Debug.Log("Lost game right side!");

			Singleton<AnalyticsUtils>.Instance.SendRiverGameResult(false, gameTimeInSeconds);

			Singleton<AudioManager>.Instance.PlaySound2 (AudioManager.Sound_rivergame_lose, false, 0.5f);

			// Saved for the lose panel, which is built later when the work clip stops.
			mLoseNumberOfHero = numberOfHero;
			mLoseNumberOfBoss = numberOfBoss;

			// The running-animation flag stays set through the lose panel until the restarted
			// game's PrepareGAF ends.
			ShowONGoingAnimation();
			
			if (mHero1CharacterState == CharacterStateEnum.RightSide) {
				mHero1GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				// Right-bank lose clips are numbered 1 to 3 and left-bank ones 4 to 6. Hero clips
				// use them in reverse (mHero1 plays lose3), while boss clips match their own
				// number.
				mHero1GAFMovieClip.setSequence("lose3", true);
			}
			if (mHero2CharacterState == CharacterStateEnum.RightSide) {
				mHero2GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHero2GAFMovieClip.setSequence("lose2", true);
			}
			if (mHero3CharacterState == CharacterStateEnum.RightSide) {
				mHero3GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHero3GAFMovieClip.setSequence("lose1", true);
			}
			if (mBoss1CharacterState == CharacterStateEnum.RightSide) {
				mBoss1GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mBoss1GAFMovieClip.setSequence("lose1", true);
			}
			if (mBoss2CharacterState == CharacterStateEnum.RightSide) {
				mBoss2GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mBoss2GAFMovieClip.setSequence("lose2", true);
			}
			if (mBoss3CharacterState == CharacterStateEnum.RightSide) {
				mBoss3GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mBoss3GAFMovieClip.setSequence("lose3", true);
			}
			
			mWorkGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
			// When this single-play clip stops, its callback calls ShowLoseGUI(true).
			mWorkGAFMovieClip.setSequence("right", true);
			
			
			// Blocks OnUIRestartButtonPressed until OnLoseAnimationFinished clears it.
			mDuringLoseSequence = true;
		}
		else if(numberOfBossLeft > numberOfHeroLeft && numberOfHeroLeft > 0) {
			//Lost game
			Debug.Log("Lost game left side!");

			Singleton<AnalyticsUtils>.Instance.SendRiverGameResult(false, gameTimeInSeconds);

			Singleton<AudioManager>.Instance.PlaySound2 (AudioManager.Sound_rivergame_lose, false, 0.5f);

			// Left-bank counts feed the same lose panel, which mirrors its icons for this bank.
			mLoseNumberOfHero = numberOfHeroLeft;
			mLoseNumberOfBoss = numberOfBossLeft;
			
			ShowONGoingAnimation();
			
			if (mHero1CharacterState == CharacterStateEnum.LeftSide) {
				mHero1GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHero1GAFMovieClip.setSequence("lose6", true);
			}
			if (mHero2CharacterState == CharacterStateEnum.LeftSide) {
				mHero2GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHero2GAFMovieClip.setSequence("lose5", true);
			}
			if (mHero3CharacterState == CharacterStateEnum.LeftSide) {
				mHero3GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHero3GAFMovieClip.setSequence("lose4", true);
			}
			if (mBoss1CharacterState == CharacterStateEnum.LeftSide) {
				mBoss1GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mBoss1GAFMovieClip.setSequence("lose4", true);
			}
			if (mBoss2CharacterState == CharacterStateEnum.LeftSide) {
				mBoss2GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mBoss2GAFMovieClip.setSequence("lose5", true);
			}
			if (mBoss3CharacterState == CharacterStateEnum.LeftSide) {
				mBoss3GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mBoss3GAFMovieClip.setSequence("lose6", true);
			}
			
			mWorkGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
			// Its stop callback passes false, so ShowLoseGUI builds the mirrored left-bank panel.
			mWorkGAFMovieClip.setSequence("left", true);
			
			
			mDuringLoseSequence = true;
		}
		else {
			// No result yet; the caller goes on to re-enable tap targets.
			hasWonOrLost = false;
		}
		return hasWonOrLost;
	}

	/// <summary>
	/// Plays looping win poses 0.1 s apart and waits 3 s. It then sets solvedBossBrainTest and
	/// enterFrom on GameManager's screen45State and calls SendScreenFinishedEvent with the same
	/// arguments as BackToPreviousScreen. The running-animation flag is left set, so the move
	/// button stays blocked meanwhile.
	/// </summary>
	IEnumerator ShowWinSequence() {
		mHero1GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
		mHero1GAFMovieClip.setSequence("win6", true);
		yield return new WaitForSeconds(START_CHARACTER_SHOW_DELAY);
		mHero2GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
		mHero2GAFMovieClip.setSequence("win5", true);
		yield return new WaitForSeconds(START_CHARACTER_SHOW_DELAY);
		mHero3GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
		mHero3GAFMovieClip.setSequence("win4", true);
		yield return new WaitForSeconds(START_CHARACTER_SHOW_DELAY);
		mBoss1GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
		mBoss1GAFMovieClip.setSequence("win4", true);
		yield return new WaitForSeconds(START_CHARACTER_SHOW_DELAY);
		mBoss2GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
		mBoss2GAFMovieClip.setSequence("win5", true);
		yield return new WaitForSeconds(START_CHARACTER_SHOW_DELAY);
		mBoss3GAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
		mBoss3GAFMovieClip.setSequence("win6", true);
		
		yield return new WaitForSeconds(3);
		
		// Only this path sets solvedBossBrainTest; closing the screen sets enterFrom alone.
		Singleton<GameManager>.Instance.screen45State.solvedBossBrainTest = true;
		Singleton<GameManager>.Instance.screen45State.enterFrom = GameManager.Screen45State.EnterFromEnum.BrainTest;
		SendScreenFinishedEvent(false, 46, false);
	}
	
	/// <summary>
	/// Called after every completed boarding or leaving clip and once at the end of PrepareGAF.
	/// During post-crossing unloading it only counts passengers down, and the final landing runs
	/// CheckGameLogicAfterBoatMove. Otherwise, while the game is still on, it clears the
	/// running-animation flag and activates the tap targets that match the current states.
	/// </summary>
	void CheckGameLogicAfterCharacterChange() {
		bool hasWonOrLost = false;
		if(mNumberOfCharactersWaitingToExitBoarAfterBoatMoved > 0) {
			mNumberOfCharactersWaitingToExitBoarAfterBoatMoved --;
			
			//When number of characters being taken out of the boat reaches zero, its time o check game logic
			if(mNumberOfCharactersWaitingToExitBoarAfterBoatMoved == 0) {
				hasWonOrLost = CheckGameLogicAfterBoatMove();
			}
		}
		
		// Skipped while passengers are still landing and after a win or lose, so no tap targets
		// reappear mid-unload or after a result.
		if (mNumberOfCharactersWaitingToExitBoarAfterBoatMoved == 0 && !hasWonOrLost) {
			HideOnGoingAnimation();
			
			// A bank character can be tapped only on the boat's bank and only while a seat is
			// free. With the boat at the right bank and one passenger, every RightSide character
			// is active and all left-bank images are off.
			mUIRightHero1Image.SetActive (mHero1CharacterState == CharacterStateEnum.RightSide && ChairsInBoatAccupied < 2 && mStateBoatPositionIsRight);
			mUIRightHero2Image.SetActive (mHero2CharacterState == CharacterStateEnum.RightSide && ChairsInBoatAccupied < 2 && mStateBoatPositionIsRight);
			mUIRightHero3Image.SetActive (mHero3CharacterState == CharacterStateEnum.RightSide && ChairsInBoatAccupied < 2 && mStateBoatPositionIsRight);
			
			mUILeftHero1Image.SetActive (mHero1CharacterState == CharacterStateEnum.LeftSide && ChairsInBoatAccupied < 2 && !mStateBoatPositionIsRight);
			mUILeftHero2Image.SetActive (mHero2CharacterState == CharacterStateEnum.LeftSide && ChairsInBoatAccupied < 2 && !mStateBoatPositionIsRight);
			mUILeftHero3Image.SetActive (mHero3CharacterState == CharacterStateEnum.LeftSide && ChairsInBoatAccupied < 2 && !mStateBoatPositionIsRight);
			
			mUIRightBoss1Image.SetActive (mBoss1CharacterState == CharacterStateEnum.RightSide && ChairsInBoatAccupied < 2 && mStateBoatPositionIsRight);
			mUIRightBoss2Image.SetActive (mBoss2CharacterState == CharacterStateEnum.RightSide && ChairsInBoatAccupied < 2 && mStateBoatPositionIsRight);
			mUIRightBoss3Image.SetActive (mBoss3CharacterState == CharacterStateEnum.RightSide && ChairsInBoatAccupied < 2 && mStateBoatPositionIsRight);
			
			mUILeftBoss1Image.SetActive (mBoss1CharacterState == CharacterStateEnum.LeftSide && ChairsInBoatAccupied < 2 && !mStateBoatPositionIsRight);
			mUILeftBoss2Image.SetActive (mBoss2CharacterState == CharacterStateEnum.LeftSide && ChairsInBoatAccupied < 2 && !mStateBoatPositionIsRight);
			mUILeftBoss3Image.SetActive (mBoss3CharacterState == CharacterStateEnum.LeftSide && ChairsInBoatAccupied < 2 && !mStateBoatPositionIsRight);

			// Seat images for the boat's current bank show only for filled seats, and tapping one
			// unloads that seat; the other bank's pair is always off.
			bool boatLeftSeatOccupied = IsBoatLeftSeatOccupied();
			bool boatRightSeatOccupied = IsBoatRightSeatOccupied();

			mUIBoatLeftSeatLeftImage.SetActive(boatLeftSeatOccupied && !mStateBoatPositionIsRight);
			mUIBoatLeftSeatRightImage.SetActive(boatRightSeatOccupied && !mStateBoatPositionIsRight);

			mUIBoatRightSeatLeftImage.SetActive(boatLeftSeatOccupied && mStateBoatPositionIsRight);
			mUIBoatRightSeatRightImage.SetActive(boatRightSeatOccupied && mStateBoatPositionIsRight);
		}
	}

	/// <summary>
	/// True when any character holds the left seat (chair1). OnUIPress uses it to send a boarder to
	/// chair2, and TakeOutCharactersOfBoat uses it to pick the seat to empty.
	/// </summary>
	bool IsBoatLeftSeatOccupied(){
		return mHero1CharacterState == CharacterStateEnum.BoatChairLeft
					|| mHero2CharacterState == CharacterStateEnum.BoatChairLeft
					|| mHero3CharacterState == CharacterStateEnum.BoatChairLeft
					|| mBoss1CharacterState == CharacterStateEnum.BoatChairLeft 
					|| mBoss2CharacterState == CharacterStateEnum.BoatChairLeft 
					|| mBoss3CharacterState == CharacterStateEnum.BoatChairLeft;
	}
	/// <summary>
	/// Right-seat (chair2) counterpart, used when refreshing the seat tap targets.
	/// </summary>
	bool IsBoatRightSeatOccupied(){
		return mHero1CharacterState == CharacterStateEnum.BoatChairRight
					|| mHero2CharacterState == CharacterStateEnum.BoatChairRight
					|| mHero3CharacterState == CharacterStateEnum.BoatChairRight
					|| mBoss1CharacterState == CharacterStateEnum.BoatChairRight 
					|| mBoss2CharacterState == CharacterStateEnum.BoatChairRight 
					|| mBoss3CharacterState == CharacterStateEnum.BoatChairRight;
	}

	#region method common screenBase

	/// <summary>
	/// Screen entry point from the base class. It hides the item bar and hint buttons, sets up
	/// marks, shows the background, starts a fresh game, then starts the background music.
	/// </summary>
	public override void OnStartScreen ()
	{
		Singleton<ItemsManager>.Instance.HideBar ();
		Singleton<ScreensManager>.Instance.ShowHintButtons (false, false);

		HandleMarksOnUI ();
		TurnOffAllMarks ();
		
		// StartGame sets the running-animation flag again; both calls come before any tap target
		// is enabled.
		ShowONGoingAnimation();
		
		mBackgroundImage.SetActive (true);
		StartGame ();
		
		Singleton<AudioManager>.Instance.PlayBackgroundMusicScreen (-1, 1, true);
	}

	/// <summary>
	/// Leaves the puzzle through BackToPreviousScreen without recording a solve.
	/// </summary>
	public void OnUICloseButtonPressed() {
		BackToPreviousScreen();
	}

	/// <summary>
	/// Ignored during the lose sequence. OnLoseAnimationFinished clears the flag and then calls
	/// this to restart.
	/// </summary>
	public void OnUIRestartButtonPressed() {
		if(!mDuringLoseSequence) {
			StartGame();
		}
	}

	/// <summary>
	/// Starts a crossing. It hides the seated characters, which
	/// HandleCharactersOnBoatWhenReachOtherSide shows again on arrival, and picks a crossing clip
	/// from the direction and who sits where. It then lowers the count by 2 and flips the bank flag
	/// before playing the clip, so everything after the crossing already sees the destination bank.
	/// </summary>
	public void OnUIMoveBoatButtonPressed() {
		
		// Refused while a crossing runs or while IsOnGoingAnimation reports true.
		if(!mStateBoatIsMoving && !IsOnGoingAnimation()) {
			mStateBoatIsMoving = true;
			
			ShowONGoingAnimation();
			
			if (mHero1CharacterState == CharacterStateEnum.BoatChairLeft || mHero1CharacterState == CharacterStateEnum.BoatChairRight) {
				mHero1GAFMovieClip.GetComponent<Renderer>().enabled = false;
			}

			if (mHero2CharacterState == CharacterStateEnum.BoatChairLeft || mHero2CharacterState == CharacterStateEnum.BoatChairRight) {
				mHero2GAFMovieClip.GetComponent<Renderer>().enabled = false;
			}

			if (mHero3CharacterState == CharacterStateEnum.BoatChairLeft || mHero3CharacterState == CharacterStateEnum.BoatChairRight) {
				mHero3GAFMovieClip.GetComponent<Renderer>().enabled = false;
			}

			if (mBoss1CharacterState == CharacterStateEnum.BoatChairLeft || mBoss1CharacterState == CharacterStateEnum.BoatChairRight) {
				mBoss1GAFMovieClip.GetComponent<Renderer>().enabled = false;
			}

			if (mBoss2CharacterState == CharacterStateEnum.BoatChairLeft || mBoss2CharacterState == CharacterStateEnum.BoatChairRight) {
				mBoss2GAFMovieClip.GetComponent<Renderer>().enabled = false;
			}

			if (mBoss3CharacterState == CharacterStateEnum.BoatChairLeft || mBoss3CharacterState == CharacterStateEnum.BoatChairRight) {
				mBoss3GAFMovieClip.GetComponent<Renderer>().enabled = false;
			}

			// Direction comes from the bank being left: leaving the right bank plays boat_left…,
			// leaving the left bank plays boat_right….
			string movieClipName = "boat_";
			movieClipName += mStateBoatPositionIsRight ? "left" : "right";

			//Hero
			bool occupiedHeroLeftSeat = (mHero1CharacterState == CharacterStateEnum.BoatChairLeft
							|| mHero2CharacterState == CharacterStateEnum.BoatChairLeft
							|| mHero3CharacterState == CharacterStateEnum.BoatChairLeft);
			bool occupiedHeroRightSeat = (mHero1CharacterState == CharacterStateEnum.BoatChairRight
							|| mHero2CharacterState == CharacterStateEnum.BoatChairRight
							|| mHero3CharacterState == CharacterStateEnum.BoatChairRight);
			//Boss
			bool occupiedBossLeftSeat = (mBoss1CharacterState == CharacterStateEnum.BoatChairLeft
							|| mBoss2CharacterState == CharacterStateEnum.BoatChairLeft
							|| mBoss3CharacterState == CharacterStateEnum.BoatChairLeft);
			bool occupiedBossRightSeat = (mBoss1CharacterState == CharacterStateEnum.BoatChairRight
							|| mBoss2CharacterState == CharacterStateEnum.BoatChairRight
							|| mBoss3CharacterState == CharacterStateEnum.BoatChairRight);

			
			// With two passengers the suffix encodes which seats hold heroes. A hero in the left
			// seat and a boss in the right gives 4, so leaving the right bank plays boat_left4.
			if(ChairsInBoatAccupied == 2){
				//if the boat have all chairs occupied in a combination of hero or boss
				if (!occupiedHeroLeftSeat && occupiedHeroRightSeat){
					//Hero on the right seat only
					movieClipName += "1";
				}
				else if (occupiedHeroLeftSeat && occupiedHeroRightSeat){
					//Hero, both seats occupied
					movieClipName += "2";
				}
				else if (!occupiedHeroLeftSeat && !occupiedHeroRightSeat){
					//Boss, both seats occupied
					movieClipName += "3";
				}
				else if (occupiedHeroLeftSeat && !occupiedHeroRightSeat){
					//Hero on the left seat only
					movieClipName += "4";
				}
			}
			else{
				//if the boat have only one seat occupied in a combination of hero or boss
				if (occupiedHeroLeftSeat){
					// With one passenger the suffix depends on the seat, hero or boss and, for a
					// left-seat rider, the direction. A lone boss in the left seat plays
					// boat_left6 when leaving the right bank and boat_right5 when leaving the
					// left.
					movieClipName += mStateBoatPositionIsRight ? "5" : "6";
				}
				else if (occupiedHeroRightSeat){
					movieClipName += mStateBoatPositionIsRight ? "7" : "7";
				}
				else if (occupiedBossLeftSeat){
					movieClipName += mStateBoatPositionIsRight ? "6" : "5";
				}
				else if (occupiedBossRightSeat){
					movieClipName += mStateBoatPositionIsRight ? "8" : "8";
				}
			}

			// With one passenger the count drops to -1, which the setter also treats as empty; the
			// arrival handler adds the 2 back.
			ChairsInBoatAccupied -= 2;//this will set to 0 and set the image to not appear
			// Flipped before the clip plays; the arrival handler and TakeOutCharactersOfBoat rely
			// on it already naming the destination bank.
			mStateBoatPositionIsRight = !mStateBoatPositionIsRight;

			mBoatGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
			mBoatGAFMovieClip.setSequence(movieClipName, true);

			// Sound plays once at departure; arrival has no sound of its own.
			Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_move);
		}
	}
	
	/// <summary>
	/// Fills mGameLosePanel with generated icons for the losing bank and animates it. Icons are
	/// added in bank order: heroes, big icon, bosses for the right bank; bosses, big icon, heroes
	/// for the left, where each is mirrored with an x scale of -1. One hero and two bosses on the
	/// right give hero, big icon, boss, boss.
	/// </summary>
	void ShowLoseGUI(bool isRightSide) {
		if (isRightSide) {
			ShowLoseGUIHelperHero(isRightSide);
		}
		else {
			ShowLoseGUIHelperBoss(isRightSide);
		}

		// Each icon is a new GameObject; StartGame destroys all of them before the next game.
		GameObject iconBigImage = new GameObject();
		Image iconBigImageImage = iconBigImage.AddComponent<Image>();
		iconBigImageImage.sprite = Resources.Load<Sprite>("river_game_icon_big");
		// With worldPositionStays false, the new object keeps its local values under the panel
		// instead of its world position.
		iconBigImage.transform.SetParent(mGameLosePanel.transform, false);
		(iconBigImage.transform as RectTransform).sizeDelta = new Vector2(80, 110);
		iconBigImage.transform.localScale = new Vector2(isRightSide ? 1 : -1, 1);

		if (isRightSide) {
			ShowLoseGUIHelperBoss(isRightSide);
		}
		else {
			ShowLoseGUIHelperHero(isRightSide);
		}
	
		// Mask fades in over 0.2 s while the panel pops from 0.2 to full scale.
		mCircleMaskSpriteRenderer.DOFade (1, 0.2f);
		
		mGameLosePanel.transform.localScale = new Vector2 (0.2f, 0.2f);
		Sequence s = DOTween.Sequence ();
		s.Append(mGameLosePanel.transform.DOScale (1, 0.2f).SetEase(Ease.OutBack));
		// After a 3 s hold the panel shrinks away and OnLoseAnimationFinished restarts the game,
		// about 3.4 s after the panel appears.
		s.Append(mGameLosePanel.transform.DOScale (0, 0.2f).SetEase(Ease.InBack).SetDelay (3).OnComplete(OnLoseAnimationFinished));
	}

	/// <summary>
	/// Clears the flag before calling restart; in the other order, the restart guard would ignore
	/// the call.
	/// </summary>
	void OnLoseAnimationFinished() {
		mDuringLoseSequence = false;
		OnUIRestartButtonPressed ();
	}

	/// <summary>
	/// Sets only enterFrom, unlike ShowWinSequence, which also sets solvedBossBrainTest.
	/// </summary>
	void BackToPreviousScreen() {
		Singleton<GameManager>.Instance.screen45State.enterFrom = GameManager.Screen45State.EnterFromEnum.BrainTest;
		SendScreenFinishedEvent(false, 46, false);
	}

	/// <summary>
	/// Builds mLoseNumberOfHero hero icons of 130 by 260. The count is at least 1 here, because a
	/// bank only loses with a hero on it.
	/// </summary>
	void ShowLoseGUIHelperHero(bool isRightSide) {
		for (int i = 0; i < mLoseNumberOfHero; i ++) {
			GameObject iconHeroImage = new GameObject();
			Image iconHeroImageImage = iconHeroImage.AddComponent<Image>();
			iconHeroImageImage.sprite = Resources.Load<Sprite>("river_game_icon_hero");
			iconHeroImage.transform.SetParent(mGameLosePanel.transform, false);
			(iconHeroImage.transform as RectTransform).sizeDelta = new Vector2(130, 260);
			iconHeroImage.transform.localScale = new Vector2(isRightSide ? 1 : -1, 1);
		}
	}
	/// <summary>
	/// Builds mLoseNumberOfBoss boss icons of 170 by 200; on a losing bank this count is always
	/// larger than the hero count.
	/// </summary>
	void ShowLoseGUIHelperBoss(bool isRightSide) {
		for (int i = 0; i < mLoseNumberOfBoss; i ++) {
			GameObject iconBossImage = new GameObject();
			Image iconBossImageImage = iconBossImage.AddComponent<Image>();
			iconBossImageImage.sprite = Resources.Load<Sprite>("river_game_icon_boss");
			iconBossImage.transform.SetParent(mGameLosePanel.transform, false);
			(iconBossImage.transform as RectTransform).sizeDelta = new Vector2(170, 200);
			iconBossImage.transform.localScale = new Vector2(isRightSide ? 1 : -1, 1);
		}
	}
	#endregion

	/// <summary>
	/// Handles player taps and the simulated seat taps from TakeOutCharactersOfBoat. A bank image
	/// starts a boarding clip. A seat image lowers ChairsInBoatAccupied at once and sends the first
	/// character found in that seat to the bank the image belongs to. State changes wait for the
	/// clips' stop handlers.
	/// </summary>
	public override void OnUIPress (GameObject UIObject)
	{
		if (UIObject.Equals (mUIRightHero1Image)) {
			ShowONGoingAnimation();
			Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_ina);

			// Seat choice: an empty boat gives chair1, a taken left seat gives chair2, and only
			// the right seat taken gives chair1.
			if (ChairsInBoatAccupied == 0) {
				mHero1GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHero1GAFMovieClip.setSequence("hero3ToBoat1_chair1", true);
			}
			else if (IsBoatLeftSeatOccupied()) {
				mHero1GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHero1GAFMovieClip.setSequence("hero3ToBoat1_chair2", true);
			}
			else {
				mHero1GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHero1GAFMovieClip.setSequence("hero3ToBoat1_chair1", true);
			}
		}
		// Left-bank boarding uses the hero6, hero5 and hero4 sequences on mHero1, mHero2 and
		// mHero3 respectively.
		if (UIObject.Equals (mUILeftHero1Image)) {
			ShowONGoingAnimation();
			Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_ina);

			if (ChairsInBoatAccupied == 0) {
				mHero1GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHero1GAFMovieClip.setSequence("hero6ToBoat2_chair1", true);
			}
			else if (IsBoatLeftSeatOccupied()) {
				mHero1GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHero1GAFMovieClip.setSequence("hero6ToBoat2_chair2", true);
			}
			else {
				mHero1GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHero1GAFMovieClip.setSequence("hero6ToBoat2_chair1", true);
			}
		}
		else if (UIObject.Equals (mUIRightHero2Image)) {
			ShowONGoingAnimation();
			Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_ina);

			if (ChairsInBoatAccupied == 0) {
				mHero2GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHero2GAFMovieClip.setSequence("hero2ToBoat1_chair1", true);
			}
			else if (IsBoatLeftSeatOccupied()) {
				mHero2GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHero2GAFMovieClip.setSequence("hero2ToBoat1_chair2", true);
			}
			else {
				mHero2GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHero2GAFMovieClip.setSequence("hero2ToBoat1_chair1", true);
			}
		}
		if (UIObject.Equals (mUILeftHero2Image)) {
			ShowONGoingAnimation();
			Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_ina);

			if (ChairsInBoatAccupied == 0) {
				mHero2GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHero2GAFMovieClip.setSequence("hero5ToBoat2_chair1", true);
			}
			else if (IsBoatLeftSeatOccupied()) {
				mHero2GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHero2GAFMovieClip.setSequence("hero5ToBoat2_chair2", true);
			}
			else {
				mHero2GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHero2GAFMovieClip.setSequence("hero5ToBoat2_chair1", true);
			}
		}
		else if (UIObject.Equals (mUIRightHero3Image)) {
			ShowONGoingAnimation();
			Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_ina);

			if (ChairsInBoatAccupied == 0) {
				mHero3GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHero3GAFMovieClip.setSequence("hero1ToBoat1_chair1", true);
			}
			else if (IsBoatLeftSeatOccupied()) {
				mHero3GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHero3GAFMovieClip.setSequence("hero1ToBoat1_chair2", true);
			}
			else {
				mHero3GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHero3GAFMovieClip.setSequence("hero1ToBoat1_chair1", true);
			}
		}
		if (UIObject.Equals (mUILeftHero3Image)) {
			ShowONGoingAnimation();
			Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_ina);

			if (ChairsInBoatAccupied == 0) {
				mHero3GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHero3GAFMovieClip.setSequence("hero4ToBoat2_chair1", true);
			}
			else if (IsBoatLeftSeatOccupied()) {
				mHero3GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHero3GAFMovieClip.setSequence("hero4ToBoat2_chair2", true);
			}
			else {
				mHero3GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHero3GAFMovieClip.setSequence("hero4ToBoat2_chair1", true);
			}
		}
		else if (UIObject.Equals(mUIBoatRightSeatLeftImage))
		{
			ShowONGoingAnimation();
			
			// Lowered when the leave starts, so the count already excludes this passenger while
			// its clip plays.
			ChairsInBoatAccupied --;
			
			// Checks heroes, then bosses, in a fixed order, and only the first character found in
			// the left seat is sent out.
			if (mHero1CharacterState == CharacterStateEnum.BoatChairLeft) {
				mHero1GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHero1GAFMovieClip.setSequence("chair1_toHero3", true);
				// Heroes use the outa sound and bosses outb; boarding uses ina and inb the same
				// way.
				Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_outa);
			}
			else if (mHero2CharacterState == CharacterStateEnum.BoatChairLeft) {
				mHero2GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHero2GAFMovieClip.setSequence("chair1_toHero2", true);
				Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_outa);
			}
			else if (mHero3CharacterState == CharacterStateEnum.BoatChairLeft) {
				mHero3GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHero3GAFMovieClip.setSequence("chair1_toHero1", true);
				Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_outa);
			}
			else if (mBoss1CharacterState == CharacterStateEnum.BoatChairLeft) {
				mBoss1GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mBoss1GAFMovieClip.setSequence("chair1_toBoss1", true);
				Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_outb);
			}
			else if (mBoss2CharacterState == CharacterStateEnum.BoatChairLeft) {
				mBoss2GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mBoss2GAFMovieClip.setSequence("chair1_toBoss2", true);
				Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_outb);
			}
			else if (mBoss3CharacterState == CharacterStateEnum.BoatChairLeft) {
				mBoss3GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mBoss3GAFMovieClip.setSequence("chair1_toBoss3", true);
				Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_outb);
			}
		}
		else if (UIObject.Equals(mUIBoatRightSeatRightImage))
		{
			ShowONGoingAnimation();
			
			ChairsInBoatAccupied --;
			
			
			if (mHero1CharacterState == CharacterStateEnum.BoatChairRight) {
				mHero1GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHero1GAFMovieClip.setSequence("chair2_toHero3", true);
				Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_outa);
			}
			else if (mHero2CharacterState == CharacterStateEnum.BoatChairRight) {
				mHero2GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHero2GAFMovieClip.setSequence("chair2_toHero2", true);
				Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_outa);
			}
			else if (mHero3CharacterState == CharacterStateEnum.BoatChairRight) {
				mHero3GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHero3GAFMovieClip.setSequence("chair2_toHero1", true);
				Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_outa);
			}
			else if (mBoss1CharacterState == CharacterStateEnum.BoatChairRight) {
				mBoss1GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mBoss1GAFMovieClip.setSequence("chair2_toBoss1", true);
				Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_outb);
			}
			else if (mBoss2CharacterState == CharacterStateEnum.BoatChairRight) {
				mBoss2GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mBoss2GAFMovieClip.setSequence("chair2_toBoss2", true);
				Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_outb);
			}
			else if (mBoss3CharacterState == CharacterStateEnum.BoatChairRight) {
				mBoss3GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mBoss3GAFMovieClip.setSequence("chair2_toBoss3", true);
				Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_outb);
			}
		}
		else if (UIObject.Equals(mUIBoatLeftSeatLeftImage))
		{
			ShowONGoingAnimation();
			
			ChairsInBoatAccupied --;
			
			if (mHero1CharacterState == CharacterStateEnum.BoatChairLeft) {
				mHero1GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				// Left-bank seat images send riders to the left-bank poses, Hero4 to Hero6 and
				// Boss4 to Boss6.
				mHero1GAFMovieClip.setSequence("chair1_toHero6", true);
				Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_outa);
			}
			else if (mHero2CharacterState == CharacterStateEnum.BoatChairLeft) {
				mHero2GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHero2GAFMovieClip.setSequence("chair1_toHero5", true);
				Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_outa);
			}
			else if (mHero3CharacterState == CharacterStateEnum.BoatChairLeft) {
				mHero3GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHero3GAFMovieClip.setSequence("chair1_toHero4", true);
				Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_outa);
			}
			else if (mBoss1CharacterState == CharacterStateEnum.BoatChairLeft) {
				mBoss1GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mBoss1GAFMovieClip.setSequence("chair1_toBoss4", true);
				Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_outb);
			}
			else if (mBoss2CharacterState == CharacterStateEnum.BoatChairLeft) {
				mBoss2GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mBoss2GAFMovieClip.setSequence("chair1_toBoss5", true);
				Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_outb);
			}
			else if (mBoss3CharacterState == CharacterStateEnum.BoatChairLeft) {
				mBoss3GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mBoss3GAFMovieClip.setSequence("chair1_toBoss6", true);
				Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_outb);
			}
		}
		else if (UIObject.Equals(mUIBoatLeftSeatRightImage))
		{
			ShowONGoingAnimation();
			
			ChairsInBoatAccupied --;
			
			if (mHero1CharacterState == CharacterStateEnum.BoatChairRight) {
				mHero1GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHero1GAFMovieClip.setSequence("chair2_toHero6", true);
				Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_outa);
			}
			else if (mHero2CharacterState == CharacterStateEnum.BoatChairRight) {
				mHero2GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHero2GAFMovieClip.setSequence("chair2_toHero5", true);
				Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_outa);
			}
			else if (mHero3CharacterState == CharacterStateEnum.BoatChairRight) {
				mHero3GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mHero3GAFMovieClip.setSequence("chair2_toHero4", true);
				Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_outa);
			}
			else if (mBoss1CharacterState == CharacterStateEnum.BoatChairRight) {
				mBoss1GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mBoss1GAFMovieClip.setSequence("chair2_toBoss4", true);
				Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_outb);
			}
			else if (mBoss2CharacterState == CharacterStateEnum.BoatChairRight) {
				mBoss2GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mBoss2GAFMovieClip.setSequence("chair2_toBoss5", true);
				Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_outb);
			}
			else if (mBoss3CharacterState == CharacterStateEnum.BoatChairRight) {
				mBoss3GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mBoss3GAFMovieClip.setSequence("chair2_toBoss6", true);
				Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_outb);
			}
		}

		else if (UIObject.Equals (mUIRightBoss1Image)) {
			ShowONGoingAnimation();
			// Boss boarding follows the same seat choice as hero boarding.
			Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_inb);

			if (ChairsInBoatAccupied == 0) {
				mBoss1GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mBoss1GAFMovieClip.setSequence("boss1ToBoat1_chair1", true);
			}
			else if (IsBoatLeftSeatOccupied()) {
				mBoss1GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mBoss1GAFMovieClip.setSequence("boss1ToBoat1_chair2", true);
			}
			else {
				mBoss1GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mBoss1GAFMovieClip.setSequence("boss1ToBoat1_chair1", true);
			}
		}
		else if (UIObject.Equals (mUIRightBoss2Image)) {
			ShowONGoingAnimation();
			Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_inb);

			if (ChairsInBoatAccupied == 0) {
				mBoss2GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mBoss2GAFMovieClip.setSequence("boss2ToBoat1_chair1", true);
			}
			else if (IsBoatLeftSeatOccupied()) {
				mBoss2GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mBoss2GAFMovieClip.setSequence("boss2ToBoat1_chair2", true);
			}
			else {
				mBoss2GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mBoss2GAFMovieClip.setSequence("boss2ToBoat1_chair1", true);
			}
		}
		else if (UIObject.Equals (mUIRightBoss3Image)) {
			ShowONGoingAnimation();
			Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_inb);

			if (ChairsInBoatAccupied == 0) {
				mBoss3GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mBoss3GAFMovieClip.setSequence("bos3ToBoat1_chair1", true);
			}
			else if (IsBoatLeftSeatOccupied()) {
				mBoss3GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mBoss3GAFMovieClip.setSequence("bos3ToBoat1_chair2", true);
			}
			else {
				mBoss3GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mBoss3GAFMovieClip.setSequence("bos3ToBoat1_chair1", true);
			}
		}
		else if (UIObject.Equals (mUILeftBoss1Image)) {
			ShowONGoingAnimation();
			Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_inb);

			if (ChairsInBoatAccupied == 0) {
				mBoss1GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				// Left-bank boss boarding uses the boss4 to boss6 sequences on mBoss1 to mBoss3.
				mBoss1GAFMovieClip.setSequence("boss4ToBoat2_chair1", true);
			}
			else if (IsBoatLeftSeatOccupied()) {
				mBoss1GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mBoss1GAFMovieClip.setSequence("boss4ToBoat2_chair2", true);
			}
			else {
				mBoss1GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mBoss1GAFMovieClip.setSequence("boss4ToBoat2_chair1", true);
			}
		}
		else if (UIObject.Equals (mUILeftBoss2Image)) {
			ShowONGoingAnimation();
			Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_inb);

			if (ChairsInBoatAccupied == 0) {
				mBoss2GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mBoss2GAFMovieClip.setSequence("boss5ToBoat2_chair1", true);
			}
			else if (IsBoatLeftSeatOccupied()) {
				mBoss2GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mBoss2GAFMovieClip.setSequence("boss5ToBoat2_chair2", true);
			}
			else {
				mBoss2GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mBoss2GAFMovieClip.setSequence("boss5ToBoat2_chair1", true);
			}
		}
		else if (UIObject.Equals (mUILeftBoss3Image)) {
			ShowONGoingAnimation();
			Singleton<AudioManager>.Instance.PlaySound (AudioManager.Sound_rivergame_inb);

			if (ChairsInBoatAccupied == 0) {
				mBoss3GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mBoss3GAFMovieClip.setSequence("boss6ToBoat2_chair1", true);
			}
			else if (IsBoatLeftSeatOccupied()) {
				mBoss3GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mBoss3GAFMovieClip.setSequence("boss6ToBoat2_chair2", true);
			}
			else {
				mBoss3GAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
				mBoss3GAFMovieClip.setSequence("boss6ToBoat2_chair1", true);
			}
		}
	}
}
