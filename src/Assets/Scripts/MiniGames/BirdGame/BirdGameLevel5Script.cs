/*
 * Level 5 of the bird game wires four buttons, one switch, three gates, an elevator, an
 * electricity barrier and a spider, and the button id decides which gate opens or closes. As in
 * level 4, PrepareLevel only sets the pending flag until Start has looked up the components, and
 * Start then replays it. The bird is parked far off-screen while the level is prepared, and
 * StartLevel moves it to its start spot.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BirdGameLevel5Script : BirdGameLevelBase {

	// COMPONENTS
	private BirdGameButtonScript[] mButtonsScript;
	private BirdGameSwitchScript mSwitchScript;
	private BirdGameGateScript[] mBirdGameGatesScript;
	private BirdGameElevatorScript mElevatorUpDownScript;
	private BirdGameElectricityScript mElectricity;
	private BirdGameSprider mSprider;

	protected override void Start () {
		base.Start();
		
		mSwitchScript = GameObject.Find("Level5BirdSwitch").GetComponent<BirdGameSwitchScript>();

		// Slot 1 is skipped: when i reaches 1 it jumps to 2, so objects Level5BirdButton1, 3, 4
		// and 5 fill slots 0, 2, 3 and 4, and each button's id equals its slot.
		mButtonsScript = new BirdGameButtonScript[5];
		for(int i = 0; i < mButtonsScript.Length; i++) {
			if(i == 1) {
				i++;
			}
			mButtonsScript[i] = GameObject.Find("Level5BirdButton" + (i+1)).GetComponent<BirdGameButtonScript>();
			mButtonsScript[i].buttonId = i;
		}

		mElevatorUpDownScript = GameObject.Find("Level5ElevatorUpDown").GetComponent<BirdGameElevatorScript>();

		mBirdGameGatesScript = new BirdGameGateScript[3];
		for(int i = 0; i < mBirdGameGatesScript.Length; i++) {
			mBirdGameGatesScript[i] = GameObject.Find("Level5Gate" + (i+1)).GetComponent<BirdGameGateScript>();
		}

		mElectricity = GameObject.Find("Level5Electrocity").GetComponent<BirdGameElectricityScript>();
		mSprider = GameObject.Find("Level5Spider").GetComponent<BirdGameSprider>();

		if (mPendingPrepareLevel)
		{
			PrepareLevel();
		}
	}

	public override void PrepareLevel() {
		if (mButtonsScript != null) {
			mSwitchScript.Reset();
			mButtonsScript[0].Reset();
			mButtonsScript[2].Reset();
			mButtonsScript[3].Reset();
			mButtonsScript[4].Reset();
			mElevatorUpDownScript.Reset(); 

			mBirdGameGatesScript[0].Reset();
			mBirdGameGatesScript[1].Reset();
			mBirdGameGatesScript[2].Reset();

			mElectricity.Reset();
			mSprider.Reset();

			// Keeps the bird away from the level until StartLevel places it.
			mBirdGAFMovieClip.gameObject.transform.localPosition = new Vector2(-20f, -20f);
			
			base.PrepareLevel();
		} else {
			mPendingPrepareLevel = true;
		}
	}

	public override void StartLevel() {
		base.StartLevel();

		mBirdGAFMovieClip.gameObject.transform.localPosition = new Vector2(3.93f, 1.35f);
	}

	public override void BirdButtonCollision(int buttonId)
	{
		// Buttons 2 and 3 work as a pair. Pressing 2 opens the third gate and resets button 3, and
		// pressing 3 closes that gate and resets button 2, so the gate can be toggled again and
		// again.
		if(buttonId == 0) {
			mBirdGameGatesScript[1].OpenGate();
		} else if(buttonId == 2) {
			mBirdGameGatesScript[2].OpenGate();
			mButtonsScript[3].Reset();
		} else if(buttonId == 3) {
			mBirdGameGatesScript[2].CloseGate(true);
			mButtonsScript[2].Reset();
		} else if(buttonId == 4) {
			// The barrier stays off until the next PrepareLevel resets it.
			mElectricity.EnableElectricity(false);
		}
	}
	
	/// <summary>
	/// The id is not checked; the switch always opens the first gate.
	/// </summary>
	public override void BirdSwitchCollision(int switchId)
	{
		mBirdGameGatesScript[0].OpenGate();
	}
}
