/*
 * Level one of the bird mini-game: Start finds its elevator, electricity, button and switch by
 * scene name, and PrepareLevel resets them and places the bird. A bird button hit starts the
 * elevator and a switch hit turns the electricity off.
 */
using UnityEngine;

public class BirdGameLevel1Script : BirdGameLevelBase {

    private BirdGameElevatorScript mElevatorScript;
    private BirdGameButtonScript mButtonScript;
    private BirdGameSwitchScript mSwitchScript;
    private BirdGameElectricityScript mBirdGameElectricityScript;

	public BirdGameLevel1Script()
	{
		
	}

    override protected void Start()
    {
        base.Start();
        mElevatorScript = GameObject.Find("Level1ElevatorUpDown").GetComponent<BirdGameElevatorScript>();
        mBirdGameElectricityScript = GameObject.Find("Level1Electrocity").GetComponent<BirdGameElectricityScript>();
        mButtonScript = GameObject.Find("Level1BirdButton").GetComponent<BirdGameButtonScript>();
        mSwitchScript = GameObject.Find("Level1BirdSwitch").GetComponent<BirdGameSwitchScript>();
        if (mPendingPrepareLevel)
        {
            PrepareLevel();
        }
    }

    override public void PrepareLevel()
    {
        // mElevatorScript is set only in Start, so an earlier call is deferred through
        // mPendingPrepareLevel and replayed at the end of Start.
        if (mElevatorScript != null)
        {
            mButtonScript.Reset();
            mElevatorScript.Reset();
            mSwitchScript.Reset();
            mBirdGameElectricityScript.Reset();
            // Bird start point for this level, in the clip's local coordinates.
            mBirdGAFMovieClip.gameObject.transform.localPosition = new Vector2(-3.52f, -1.43886f);
            base.PrepareLevel();
        } else
        {
            mPendingPrepareLevel = true;
        }
    }

    public override void BirdButtonCollision(int buttonId)
    {
        mElevatorScript.EnableElevator(true);
    }

    public override void BirdSwitchCollision(int switchId)
    {
        mBirdGameElectricityScript.EnableElectricity(false);
    }
}
