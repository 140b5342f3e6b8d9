/*
 * Moves a spider sideways at 3 units per second, turning around when it hits an object tagged as
 * wall, and it fires the spider collision event once when it touches the bird. Reset returns it to
 * its start spot and arms the event again, but it does nothing before Start has run.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BirdGameSprider : MonoBehaviour {

	private const float SPRIDE_SPEED = 3f;

	private bool mStartFunctionFinished;
	private bool isEnabled;

	private bool mMoveDirectionLeft = true;

	private void Start () {
		mStartFunctionFinished = true;
	}

	private void Update () {
		if(mMoveDirectionLeft) {
			gameObject.transform.Translate(Vector2.left * Time.deltaTime * SPRIDE_SPEED);
		} else {
			gameObject.transform.Translate(Vector2.right * Time.deltaTime * SPRIDE_SPEED);
		}
	}

	public void Reset() {
		if(mStartFunctionFinished) {
			gameObject.transform.localPosition = new Vector2(2f, 0.47f);
			mMoveDirectionLeft = true;
			isEnabled = false;
		}
	}

	private void OnCollisionEnter2D(Collision2D coll) {
		if(coll.gameObject.tag == "bird_game_wall") {
			mMoveDirectionLeft = !mMoveDirectionLeft;
			gameObject.transform.localScale = new Vector2(mMoveDirectionLeft ? 1 : -1, 1);
			// Besides flipping, the spider jumps 5.56 units in its new direction; for example, at
			// x = 3 turning left gives x = -2.56.
			gameObject.transform.localPosition = new Vector2(mMoveDirectionLeft ? gameObject.transform.localPosition.x - 5.56f : gameObject.transform.localPosition.x + 5.56f, gameObject.transform.localPosition.y);
		} else if(coll.gameObject.tag == "bird_game_bird") {
			// isEnabled limits the event to one per Reset.
			if(!isEnabled) {
				isEnabled = true;
				Singleton<EventManagerScript>.Instance.TriggerEvent("event_birdGameSpiderCollision", null);
			}
		}
	}
}
