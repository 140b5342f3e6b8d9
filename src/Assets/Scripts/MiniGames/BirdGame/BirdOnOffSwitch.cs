/*
 * A one-shot goal switch: on first contact with the bird it plays its animation and broadcasts the
 * on/off button event, which the level base treats as a win, and no code here clears mSwitchOn.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BirdOnOffSwitch : MonoBehaviour {

	private Animator mAnimator;

	private int switchId;

	private bool mSwitchOn;

	private void Start () {
		mAnimator = GetComponent<Animator>();
	}

	private void OnTriggerEnter2D(Collider2D other) {
		if(other.gameObject.tag == "bird_game_bird" && !mSwitchOn) {
			mSwitchOn = true;
			mAnimator.Play("BirdGameOnOffSwitchAnimation");
			Singleton<EventManagerScript>.Instance.TriggerEvent("event_birdGameOnOffButtonCollision", switchId);
		}
	}
}
