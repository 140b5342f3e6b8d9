/*
 * A lever the bird flips once. On first contact it broadcasts the switch event, plays a sound and
 * turns the stick from +35 to -35 degrees. Reset turns the stick back and allows another trigger,
 * but only after Start has found the stick child.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BirdGameSwitchScript : MonoBehaviour {

	// CONSTANTS
	private const float SWITCH_ANGLE = 35f;

	// COMPONENTS
	private int switchId;
	private bool mSwitchIsOn;
	private GameObject mStick;

	// AUX
	private bool mStartFunctionFinished;

	// Use this for initialization
	private void Start() {
		// · Get  components
		SpriteRenderer[] sprs = GetComponentsInChildren<SpriteRenderer>();
		for(int i = 0; i < sprs.Length; i++) {
			if(sprs[i].name == "BirdSwitchSwitch") {
				mStick = sprs[i].gameObject;
			}
		}

		mStartFunctionFinished = true;
	}

	public void Reset() {
		if(mStartFunctionFinished) {
			mSwitchIsOn = false;
			mStick.transform.localEulerAngles = new Vector3(0, 0, SWITCH_ANGLE);
		}
	}

	private void OnTriggerEnter2D(Collider2D other) {
		// mSwitchIsOn blocks repeated events until Reset clears it.
		if(other.gameObject.tag == "bird_game_bird" && !mSwitchIsOn) {
			mSwitchIsOn = true;
			Singleton<EventManagerScript>.Instance.TriggerEvent("event_birdGameSwitchCollision", switchId);
			SwitchPress();
		}
	}

	private void SwitchPress() {
		Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_birdgame_switch);

		mStick.transform.localEulerAngles = new Vector3(0, 0, -SWITCH_ANGLE);
	}
}
