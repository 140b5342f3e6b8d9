/*
 * Runs one bird game level. It moves the bird's physics body and animation from the arrow keys or
 * on-screen buttons, and it reacts to collision events broadcast through EventManagerScript.
 * Subclasses override PrepareLevel, StartLevel and the collision hooks, and they call the base
 * versions, because StartLevel subscribes the listeners and sets the state that lets Update take
 * input. Death, timeout and win all go through PrepareToGameFinish, which unsubscribes the
 * listeners so later collisions have no effect. Most animation names get a _black suffix while
 * mIsLightOff is set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using GAF.Core;
using GAFInternal.Core;

/// <summary>
/// Bird game level base.
/// </summary>
public class BirdGameLevelBase : MonoBehaviour {

	// CONSTANTS
	private const float BIRD_MOVE_SPEED = 3f;
	private const float BIRD_JUMP_FORCE = 220f;
	private const float BIRD_JUMPER_FORCE = 260f;
	private const float BIRD_NORMAL_GRAVITY_SCALE = 4f;

	// TYPES
	private enum BirdStateEnum {
		/// <summary>
		/// Update reads input only in Idle, MovingLeft and MovingRight. Because WaitingForStart is
		/// 0, a new component starts in it and ignores input until StartLevel sets Idle.
		/// </summary>
		WaitingForStart = 0,
		Idle,
		MovingLeft,
		MovingRight,
		BirdDead,
		Win
	}

	// COMPONENTS
	protected GAFBakedMovieClip mBirdGAFMovieClip;
	private GameObject mBirdGO;
	private Rigidbody2D mBirdRigidbody;

	// AUX
	private bool mLeftIsPressed;
	/// <summary>
	/// The on-screen buttons set these flags and Update reads them alongside the arrow keys; the
	/// IsUp flags are one-shot and Update clears them once it has handled the release.
	/// </summary>
	private bool mRightIsPressed;
	private bool mUptIsPressed;
	private bool mLeftIsUp;
	private bool mRightIsUp;
	private BirdStateEnum mBirdState;

	/// <summary>
	/// Set by a jump or a jumper boost and cleared on landing; while it is set, further jumps are
	/// refused.
	/// </summary>
	private bool mBirdIsNowJumping;
	/// <summary>
	/// Set while the bird is parented to an elevator platform, so that finishing the game can
	/// detach it.
	/// </summary>
	private bool mRidingOnElevator;

	protected bool mIsLightOff;
	/// <summary>
	/// A subclass sets this when its PrepareLevel runs before its Start has found its components,
	/// and its Start then replays the call.
	/// </summary>
	protected bool mPendingPrepareLevel;

	public int levelId;

	public delegate void OnLevelFinished(bool didWin);

	/// <summary>
	/// Subclasses call this first because their PrepareLevel uses mBirdGAFMovieClip.
	/// </summary>
	protected virtual void Start () {
		mBirdGO = GameObject.Find("BirdGame_birda_baked");
		mBirdGAFMovieClip = mBirdGO.GetComponent<GAFBakedMovieClip>();
		mBirdRigidbody = mBirdGO.GetComponent<Rigidbody2D>();
	}

	private void StartListeners() {
		Singleton<EventManagerScript>.Instance.StartListening ("event_birdGameFloorCollision", OnBirdFloorCollision);
		Singleton<EventManagerScript>.Instance.StartListening ("event_birdGameElectricityCollision", OnBirdElectricityCollision);
		Singleton<EventManagerScript>.Instance.StartListening ("event_birdGameSpikesCollision", OnBirdSpikesCollision);
		Singleton<EventManagerScript>.Instance.StartListening ("event_birdGameButtonCollision", OnBirdButtonCollision);
		Singleton<EventManagerScript>.Instance.StartListening ("event_birdGameSwitchCollision", OnBirdSwitchCollision);
		Singleton<EventManagerScript>.Instance.StartListening ("event_birdGameOnOffButtonCollision", OnBirdOnOffButtonCollision);
		Singleton<EventManagerScript>.Instance.StartListening ("event_birdGameElevatorEnter", OnBirdElevatorEnter);
		Singleton<EventManagerScript>.Instance.StartListening ("event_birdGameElevatorExit", OnBirdElevatorExit);
		Singleton<EventManagerScript>.Instance.StartListening ("event_birdGameSpiderCollision", OnBirdSpiderCollision);
		Singleton<EventManagerScript>.Instance.StartListening ("event_birdJumperBoing", OnBirdJumperBoing);
	}

	private void RemoveListeners() {
		Singleton<EventManagerScript>.Instance.StopListening ("event_birdGameFloorCollision", OnBirdFloorCollision);
		Singleton<EventManagerScript>.Instance.StopListening ("event_birdGameElectricityCollision", OnBirdElectricityCollision);
		Singleton<EventManagerScript>.Instance.StopListening ("event_birdGameSpikesCollision", OnBirdSpikesCollision);
		Singleton<EventManagerScript>.Instance.StopListening ("event_birdGameButtonCollision", OnBirdButtonCollision);
		Singleton<EventManagerScript>.Instance.StopListening ("event_birdGameSwitchCollision", OnBirdSwitchCollision);
		Singleton<EventManagerScript>.Instance.StopListening ("event_birdGameOnOffButtonCollision", OnBirdOnOffButtonCollision);
		Singleton<EventManagerScript>.Instance.StopListening ("event_birdGameElevatorEnter", OnBirdElevatorEnter);
		Singleton<EventManagerScript>.Instance.StopListening ("event_birdGameElevatorExit", OnBirdElevatorExit);
		Singleton<EventManagerScript>.Instance.StopListening ("event_birdGameSpiderCollision", OnBirdSpiderCollision);
		Singleton<EventManagerScript>.Instance.StopListening ("event_birdJumperBoing", OnBirdJumperBoing);
	}

	//***********************  virtual functions that may need to be overriden by child classes ************

	public virtual void PrepareLevel() {
		// Clearing the jump flag allows a fresh jump and switches the animation to idle.
		SetBirdJumping(false);
		mRidingOnElevator = false;

		mBirdRigidbody.velocity = Vector2.zero;
	}

	public virtual void StartLevel() {
		// Pairs with RemoveListeners, which PrepareToGameFinish calls when the level ends.
		StartListeners();

		SetBirdState(BirdStateEnum.Idle);
		mBirdRigidbody.gravityScale = BIRD_NORMAL_GRAVITY_SCALE;
		mBirdRigidbody.velocity = Vector2.zero;
		mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
		mBirdGAFMovieClip.setSequence(mIsLightOff ? "idle_black" : "idle", true);
	}
	
	private void Update () {
		if(mBirdState != BirdStateEnum.BirdDead && mBirdState != BirdStateEnum.WaitingForStart && mBirdState != BirdStateEnum.Win) {
			// The on-screen up flag is cleared whether or not a jump happened, so a press in
			// mid-air is dropped rather than saved for later.
			if(Input.GetKeyDown(KeyCode.UpArrow) || mUptIsPressed) {
				Debug.Log("Key down");
				if(!mBirdIsNowJumping) {
					SetBirdJumping(true);
					mBirdRigidbody.AddForce(Vector2.up * BIRD_JUMP_FORCE);
					Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_birdgame_jump);
				}
				mUptIsPressed = false;
			}

			// The state check makes the walk animation and sound start once per press, not every
			// frame; an x scale of 1 faces right and -1 faces left.
			if((Input.GetKey(KeyCode.RightArrow) || mRightIsPressed) && mBirdState != BirdStateEnum.MovingRight) {
				SetBirdState(BirdStateEnum.MovingRight);
				mBirdGO.transform.localScale = new Vector2(1f, 1f);
				if(!mBirdIsNowJumping) {
					mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
					mBirdGAFMovieClip.setSequence(mIsLightOff ? "walk_black" : "walk", true);
				}
			} else if(Input.GetKeyUp(KeyCode.RightArrow) || mRightIsUp) {
				mRightIsUp = false;
				SetBirdState(BirdStateEnum.Idle);
				if(mBirdIsNowJumping) {
					mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
					mBirdGAFMovieClip.setSequence(mIsLightOff ? "fly_black" : "fly", true);
				} else {
					mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
					mBirdGAFMovieClip.setSequence(mIsLightOff ? "idle_black" : "idle", true);
				}
			}
			
			// This runs after the right-hand check, so holding both directions sets MovingRight
			// and then MovingLeft in the same frame, and the bird moves left.
			if((Input.GetKey(KeyCode.LeftArrow) || mLeftIsPressed) && mBirdState != BirdStateEnum.MovingLeft) {
				SetBirdState(BirdStateEnum.MovingLeft);
				mBirdGO.transform.localScale = new Vector2(-1f, 1f);
				if(!mBirdIsNowJumping) {
					mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
					mBirdGAFMovieClip.setSequence(mIsLightOff ? "walk_black" : "walk", true);
				}
			} else if(Input.GetKeyUp(KeyCode.LeftArrow) || mLeftIsUp) {
				mLeftIsUp = false;
				SetBirdState(BirdStateEnum.Idle);
				if(mBirdIsNowJumping) {
					mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
					mBirdGAFMovieClip.setSequence(mIsLightOff ? "fly_black" : "fly", true);
				} else {
					mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
					mBirdGAFMovieClip.setSequence(mIsLightOff ? "idle_black" : "idle", true);
				}
			}

			// Horizontal motion translates the transform directly rather than setting a physics
			// velocity; at 60 fps each frame moves 3 / 60 = 0.05 units.
			if(mBirdState == BirdStateEnum.MovingRight) {
				mBirdGAFMovieClip.transform.Translate(Vector2.right * Time.deltaTime * BIRD_MOVE_SPEED);
			} else if(mBirdState == BirdStateEnum.MovingLeft) {
				mBirdGAFMovieClip.transform.Translate(-Vector2.right * Time.deltaTime * BIRD_MOVE_SPEED);
			}
		}
	}

	/// <summary>
	/// Acts only on a change, so repeated landing events don't restart the sequence.
	/// </summary>
	private void SetBirdJumping(bool isJumping) {
		if(mBirdIsNowJumping != isJumping) {
			Debug.Log("Is bird jumping: " + isJumping);
			mBirdIsNowJumping = isJumping;
			if(isJumping) {
				mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
				mBirdGAFMovieClip.setSequence(mIsLightOff ? "fly_black" : "fly", true);
			} else {
				mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
				mBirdGAFMovieClip.setSequence(mIsLightOff ? "idle_black" : "idle", true);
			}
		}
	}

	/// <summary>
	/// The walk sound starts on entering either moving state and stops on any other state, and
	/// nothing happens if the state is unchanged.
	/// </summary>
	private void SetBirdState(BirdStateEnum newBirdState) {
		if(newBirdState != mBirdState) {
			if(newBirdState == BirdStateEnum.MovingLeft || newBirdState == BirdStateEnum.MovingRight) {
				Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_birdgame_walk, true, 0, 1);
			} else {
				Singleton<AudioManager>.Instance.StopSound2();
			}

			mBirdState = newBirdState;
		}
	}

	/// <summary>
	/// OnBirdElevatorEnter also calls this, so landing on a platform ends a jump too.
	/// </summary>
	private void OnBirdFloorCollision(object obj) {
		if(mBirdState != BirdStateEnum.BirdDead) {
			SetBirdJumping(false);
			if(mBirdState == BirdStateEnum.MovingRight || mBirdState == BirdStateEnum.MovingLeft) {
				mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
				mBirdGAFMovieClip.setSequence(mIsLightOff ? "walk_black" : "walk", true);
			} else {
				mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
				mBirdGAFMovieClip.setSequence(mIsLightOff ? "idle_black" : "idle", true);
			}
		}
	}

	private void OnBirdElectricityCollision(object obj) {
		// Death zeroes velocity and gravity so the bird hangs in place while the one-shot
		// animation plays.
		if(mBirdState != BirdStateEnum.WaitingForStart) {
			SetBirdState(BirdStateEnum.BirdDead);
			
			Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_birdgame_die_electricity);
			
			PrepareToGameFinish();
			
			mBirdRigidbody.velocity = Vector2.zero;
			mBirdRigidbody.gravityScale = 0f;
			mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
			mBirdGAFMovieClip.setSequence("electricity", true);
		}
	}

	private void OnBirdSpikesCollision(object obj) {
		if(mBirdState != BirdStateEnum.WaitingForStart) {
			SetBirdState(BirdStateEnum.BirdDead);

			Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_birdgame_die_spike);

			PrepareToGameFinish();

			mBirdRigidbody.velocity = Vector2.zero;
			mBirdRigidbody.gravityScale = 0f;
			mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
			mBirdGAFMovieClip.setSequence("spike_hit", true);
		}
	}

	/// <summary>
	/// Spider contact is subscribed but changes nothing here.
	/// </summary>
	private void OnBirdSpiderCollision(object obj) {
	}

	/// <summary>
	/// A jumper pushes with 260 instead of 220 and marks the bird airborne, even in mid-jump.
	/// </summary>
	private void OnBirdJumperBoing(object obj) {
		SetBirdJumping(true);
		mBirdRigidbody.AddForce(Vector2.up * BIRD_JUMPER_FORCE);
	}

	/// <summary>
	/// Unsubscribing first stops later collisions from changing state. A bird riding an elevator is
	/// moved back under this level's parent so it stops following the platform.
	/// </summary>
	private void PrepareToGameFinish() {
		RemoveListeners();

		if(mRidingOnElevator) {
			mBirdGO.transform.SetParent(gameObject.transform.parent.transform);
		}
	}

	private void OnBirdButtonCollision(object obj) {
		// The payload must be a boxed int, or the cast throws InvalidCastException.
		int buttonId = (int)obj;
		BirdButtonCollision(buttonId);
	}

	public virtual void BirdButtonCollision(int buttonId) {

	}

	private void OnBirdSwitchCollision(object obj) {
		int switchId = (int)obj;
		mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
		mBirdGAFMovieClip.setSequence(mIsLightOff ? "push_black" : "push", true);
		BirdSwitchCollision(switchId);
	}

	public virtual void BirdSwitchCollision(int switchId) {
		
	}

	/// <summary>
	/// Timeout plays the electric death frames but keeps the current velocity and gravity, so the
	/// bird can keep falling.
	/// </summary>
	public void GameTimeFinished() {
		SetBirdState(BirdStateEnum.BirdDead);

		PrepareToGameFinish();

		mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
		mBirdGAFMovieClip.setSequence("electricity", true);
	}

	public virtual void BirdOnOffButtonCollision() {

	}

	/// <summary>
	/// Listeners are removed before the state changes, the body is frozen for the win animation,
	/// and the subclass hook runs last.
	/// </summary>
	private void OnBirdOnOffButtonCollision(object obj) {
		PrepareToGameFinish();
		SetBirdState(BirdStateEnum.Win);

		Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_birdgame_win);

		mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
		mBirdGAFMovieClip.setSequence(mIsLightOff ? "win_black" : "win", true);

		mBirdRigidbody.velocity = Vector2.zero;
		mBirdRigidbody.gravityScale = 0f;

		BirdOnOffButtonCollision();
	}

	/// <summary>
	/// The payload is the platform's GameObject, and the bird is parented to it so that it rides
	/// along. The platform's parent must hold a BirdGameElevatorScript. An elevator limited to one
	/// move that hasn't moved yet starts when the bird lands on it.
	/// </summary>
	private void OnBirdElevatorEnter(object obj) {
		OnBirdFloorCollision(obj);
		GameObject go = (GameObject)obj;
		mRidingOnElevator = true;
		mBirdGO.transform.SetParent(go.transform);
		BirdGameElevatorScript bgess = go.transform.parent.GetComponent<BirdGameElevatorScript>();
		if(bgess.mMoveOnlyOnce && !bgess.mBalreadyMovedOnce) {
			go.transform.parent.GetComponent<BirdGameElevatorScript>().EnableElevator(true);
		}
	}

	private void OnBirdElevatorExit(object obj) {
		GameObject go = (GameObject)obj;
		mRidingOnElevator = false;
		// Moves the bird back under the level's parent, the same place PrepareToGameFinish uses.
		mBirdGO.transform.SetParent(gameObject.transform.parent.transform);
	}

	/// <summary>
	/// Pressing one direction clears the other, so the UI never holds both.
	/// </summary>
	public virtual void OnUILeftButtonDown() {
		mLeftIsPressed = true;
		mRightIsPressed = false;
	}
	
	/// <summary>
	/// Leaves mLeftIsUp set for Update to handle once and clear.
	/// </summary>
	public virtual void OnUILeftButtonUp() {
		mLeftIsPressed = false;
		mLeftIsUp = true;
	}
	
	public virtual void OnUIRightButtonDown() {
		mRightIsPressed = true;
		mLeftIsPressed = false;
	}
	
	public virtual void OnUIRightButtonUp() {
		mRightIsPressed = false;
		mRightIsUp = true;
	}

	public virtual void OnUIUpButtonDown() {
		mUptIsPressed = true;
	}
	
	/// <summary>
	/// Enter and exit act the same as press and release.
	/// </summary>
	public virtual void OnUILeftButtonEnter() {
		OnUILeftButtonDown();
	}
	
	public virtual void OnUILeftButtonExit() {
		OnUILeftButtonUp();
	}
	
	public virtual void OnUIRightButtonEnter() {
		OnUIRightButtonDown();
	}
	
	public virtual void OnUIRightButtonExit() {
		OnUIRightButtonUp();
	}
}
