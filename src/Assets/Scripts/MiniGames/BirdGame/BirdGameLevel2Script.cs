/*
 * Level two of the bird mini-game: Start looks up five elevators, a button, a switch, three
 * electricity barriers and a gate by scene name, then runs any PrepareLevel call that came too
 * early. PrepareLevel resets every part and moves the bird to its start point. The button hit
 * turns off only the first barrier, and the switch hit starts the up-down elevator and opens the
 * gate.
 */
using UnityEngine;

public class BirdGameLevel2Script : BirdGameLevelBase {

    private BirdGameElevatorScript[] mElevatorsScript;
    private BirdGameButtonScript mButtonScript;
    private BirdGameSwitchScript mSwitchScript;
    private BirdGameElectricityScript mBirdGameElectricityScript;
    private BirdGameElectricityScript mBirdGameElectricityScript2;
    private BirdGameElectricityScript mBirdGameElectricityScript3;
    private BirdGameGateScript mBirdGameGateScript;

	public BirdGameLevel2Script()
	{
		
	}

    override protected void Start()
    {
        base.Start();
        // Index 0 is the up-down elevator that BirdSwitchCollision starts; 1 to 4 are the
        // left-right ones.
        mElevatorsScript = new BirdGameElevatorScript[5];
        mElevatorsScript[0] = GameObject.Find("Level2ElevatorUpDown").GetComponent<BirdGameElevatorScript>();
        mElevatorsScript[1] = GameObject.Find("Level2ElevatorLeftRight1").GetComponent<BirdGameElevatorScript>();
        mElevatorsScript[2] = GameObject.Find("Level2ElevatorLeftRight2").GetComponent<BirdGameElevatorScript>();
        mElevatorsScript[3] = GameObject.Find("Level2ElevatorLeftRight3").GetComponent<BirdGameElevatorScript>();
        mElevatorsScript[4] = GameObject.Find("Level2ElevatorLeftRight4").GetComponent<BirdGameElevatorScript>();
        mButtonScript = GameObject.Find("Level2BirdButton").GetComponent<BirdGameButtonScript>();
        mSwitchScript = GameObject.Find("Level2BirdSwitch").GetComponent<BirdGameSwitchScript>();
        mBirdGameElectricityScript = GameObject.Find("Level2Electrocity1").GetComponent<BirdGameElectricityScript>();
        mBirdGameElectricityScript2 = GameObject.Find("Level2Electrocity2").GetComponent<BirdGameElectricityScript>();
        mBirdGameElectricityScript3 = GameObject.Find("Level2Electrocity3").GetComponent<BirdGameElectricityScript>();
        mBirdGameGateScript = GameObject.Find("Level2Gate").GetComponent<BirdGameGateScript>();
        if (mPendingPrepareLevel)
        {
            PrepareLevel();
        }
    }

    override public void PrepareLevel()
    {
        // The array exists only after Start, so it serves as the ready check; before then the call
        // is deferred via mPendingPrepareLevel.
        if (mElevatorsScript != null)
        {
            for (int i = 0; i < mElevatorsScript.Length; i++)
            {
                mElevatorsScript[i].Reset();
            }
            mButtonScript.Reset();
            mSwitchScript.Reset();
            mBirdGameElectricityScript.Reset();
            mBirdGameElectricityScript2.Reset();
            mBirdGameElectricityScript3.Reset();
            mBirdGameGateScript.Reset();
            // Level two bird start position; base.PrepareLevel runs only after all parts are
            // reset.
            mBirdGAFMovieClip.gameObject.transform.localPosition = new Vector2(4.33f, -0.27f);
            base.PrepareLevel();
        } else
        {
            mPendingPrepareLevel = true;
        }
    }

    public override void BirdButtonCollision(int buttonId)
    {
        // Barriers 2 and 3 stay on; only Reset turns barrier 1 back on.
        mBirdGameElectricityScript.EnableElectricity(false);
    }

    public override void BirdSwitchCollision(int switchId)
    {
        mElevatorsScript[0].EnableElevator(true);
        mBirdGameGateScript.OpenGate();
    }
}
