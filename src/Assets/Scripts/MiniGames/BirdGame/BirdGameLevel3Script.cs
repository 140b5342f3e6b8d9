/*
 * Level three of the bird mini-game, built around a light-out effect. Start finds four up-down
 * elevators, a button, a switch, a gate and the Animator, and PrepareLevel resets them, restores
 * the lights and places the bird. A button hit plays the lights-off animation and a sound and
 * starts a coroutine that plays a zap animation every four seconds while mIsLightOff holds. The
 * on-off button turns the lights back on and stops that coroutine, and the switch opens the gate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BirdGameLevel3Script : BirdGameLevelBase {

    BirdGameButtonScript mButtonScript;
    BirdGameSwitchScript mSwitchScript;
    BirdGameGateScript mBirdGameGateScript;
    Animator mAnimator;
    private GameObject mBlackBackground;
    private BirdGameElevatorScript[] mElevatorsScript;
    private static float LIGHT_ZAP_INTERVAL = 4f;
    private Coroutine mZapCoroutine;

	public BirdGameLevel3Script()
	{
		
	}

    override protected void Start()
    {
        base.Start();
        mElevatorsScript = new BirdGameElevatorScript[4];
        mElevatorsScript[0] = GameObject.Find("Level3ElevatorUpDown1").GetComponent<BirdGameElevatorScript>();
        mElevatorsScript[1] = GameObject.Find("Level3ElevatorUpDown2").GetComponent<BirdGameElevatorScript>();
        mElevatorsScript[2] = GameObject.Find("Level3ElevatorUpDown3").GetComponent<BirdGameElevatorScript>();
        mElevatorsScript[3] = GameObject.Find("Level3ElevatorUpDown4").GetComponent<BirdGameElevatorScript>();
        mButtonScript = GameObject.Find("Level3BirdButton").GetComponent<BirdGameButtonScript>();
        mSwitchScript = GameObject.Find("Level3BirdSwitch").GetComponent<BirdGameSwitchScript>();
        mBirdGameGateScript = GameObject.Find("Level3Gate").GetComponent<BirdGameGateScript>();
        mBlackBackground = GameObject.Find("BlackBackground");
        mAnimator = GetComponent<Animator>();
        if (mPendingPrepareLevel)
        {
            PrepareLevel();
        }
    }

    override public void PrepareLevel()
    {
        // mButtonScript is assigned in Start, so it marks readiness; an earlier call is deferred
        // via mPendingPrepareLevel.
        if (mButtonScript != null)
        {
            // Stops a zap loop left from the last attempt before the lights are switched back on.
            if (mZapCoroutine != null)
            {
                StopCoroutine(mZapCoroutine);
            }
            for (int i = 0; i < mElevatorsScript.Length; i++)
            {
                mElevatorsScript[i].Reset();
            }
            mAnimator.Play("BirdGameLevel3LightsOnAnimation");
            // Inherited flag that the zap loop tests before each wait.
            mIsLightOff = false;
            mButtonScript.Reset();
            mSwitchScript.Reset();
            mBirdGameGateScript.Reset();
            mBirdGAFMovieClip.gameObject.transform.localPosition = new Vector2(-4.44f, 1.58f);
            base.PrepareLevel();
        } else
        {
            mPendingPrepareLevel = true;
        }
    }

    public override void BirdButtonCollision(int buttonId)
    {
        Debug.Log("Turning off lights");
        mAnimator.Play("BirdGameLevel3LightsOffAnimation");
        AudioManager.Instance.PlaySound(AudioManager.Sound_birdgame_lights_off);
        mIsLightOff = true;
        // The handle is kept so PrepareLevel and BirdOnOffButtonCollision can stop this loop.
        mZapCoroutine = StartCoroutine(LightZapEffect());
    }

    public override void BirdSwitchCollision(int switchId)
    {
        mBirdGameGateScript.OpenGate();
    }

    public override void BirdOnOffButtonCollision()
    {
        mAnimator.Play("BirdGameLevel3LightsOnAnimation");
        StopCoroutine(mZapCoroutine);
    }

    IEnumerator LightZapEffect()
    {
        // The flag is tested before each 4 s wait, so one zap can still play after it clears
        // unless the coroutine is stopped.
        while (mIsLightOff)
        {
            yield return new WaitForSeconds(LIGHT_ZAP_INTERVAL);
            mAnimator.Play("BirdGameLevel3LightsZapAnimation");
        }
    }
	
}
