/*
 * Level 4 of the bird game: a button turns on an elevator, a switch opens a gate, and two
 * electricity barriers take turns through a coroutine that StartLevel launches. PrepareLevel
 * resets every piece, puts the bird at its start spot and stops that coroutine. If PrepareLevel
 * runs before Start has looked up the components, it only sets the pending flag, and Start runs it
 * once the lookups are done.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class BirdGameLevel4Script : BirdGameLevelBase {

	// CONSTANTS
	private const float ELECTRICITY_INTERVAL_TIME = 0.35f;

	// COMPONENTS
	private BirdGameButtonScript mButtonScript;
	private BirdGameSwitchScript mSwitchScript;
	private BirdGameGateScript mBirdGameGateScript;
	private BirdGameElevatorScript mElevatorScript;

	private BirdGameElectricityScript[]  mElectricityRow;

	// AUX
	private int mElectricityLoopIndex;

	// COROUTINE
	private Coroutine mCoroutine;

	protected override void Start () {
		base.Start();

		mElevatorScript = GameObject.Find("Level4ElevatorUpDown").GetComponent<BirdGameElevatorScript>();
		mButtonScript = GameObject.Find("Level4BirdButton").GetComponent<BirdGameButtonScript>();
		mSwitchScript = GameObject.Find("Level4BirdSwitch").GetComponent<BirdGameSwitchScript>();
		mBirdGameGateScript = GameObject.Find("Level4Gate").GetComponent<BirdGameGateScript>();

		// Array order matters: ElectricityLoop switches slot 0 on at step 0 and slot 1 on at step
		// 2.
		mElectricityRow = new BirdGameElectricityScript[2];
		mElectricityRow[0] = GameObject.Find("Level4Electrocity2").GetComponent<BirdGameElectricityScript>();
		mElectricityRow[1] = GameObject.Find("Level4Electrocity4").GetComponent<BirdGameElectricityScript>();

		// Replays a PrepareLevel call that came in before the components above existed.
		if (mPendingPrepareLevel)
		{
			PrepareLevel();
		}
	}

	public override void StartLevel() {
		base.StartLevel();

		// The handle is kept so that PrepareLevel can stop this loop.
		mCoroutine = StartCoroutine(ElectricityLoop());
	}

	public override void PrepareLevel() {
		// mButtonScript stays null until Start runs, so it shows whether all component lookups are
		// done.
		if (mButtonScript != null) {

			mElectricityRow[0].EnableElectricity(false);
			mElectricityRow[1].EnableElectricity(false);
			mElevatorScript.Reset();
			mButtonScript.Reset();
			mSwitchScript.Reset();
			mBirdGameGateScript.Reset();
			mBirdGAFMovieClip.gameObject.transform.localPosition = new Vector2(-4.58f, -0.8f);
			if(mCoroutine != null) {
				StopCoroutine(mCoroutine);
				mCoroutine = null;
			}
			mElectricityLoopIndex = 0;
			
			base.PrepareLevel();
		} else {
			mPendingPrepareLevel = true;
		}
	}

	/// <summary>
	/// Every 0.35 s the index steps 0, 1, 2, 3 and wraps. At 0 only the first barrier is live, at 2
	/// only the second, and at 1 and 3 both are off, so each barrier is live one tick in four.
	/// </summary>
	private IEnumerator ElectricityLoop() {
		while(true) {
			yield return new WaitForSeconds(ELECTRICITY_INTERVAL_TIME);

			mElectricityRow[0].EnableElectricity(mElectricityLoopIndex == 0);
			mElectricityRow[1].EnableElectricity(mElectricityLoopIndex == 2);

			mElectricityLoopIndex++;
			if(mElectricityLoopIndex == 4) {
				mElectricityLoopIndex = 0;
			}
		}
	}

	/// <summary>
	/// The id is ignored; any button starts the elevator.
	/// </summary>
	public override void BirdButtonCollision(int buttonId)
	{
		mElevatorScript.EnableElevator(true);
	}
	
	/// <summary>
	/// The id is ignored; any switch opens the one gate.
	/// </summary>
	public override void BirdSwitchCollision(int switchId)
	{
		mBirdGameGateScript.OpenGate();
	}
}
