/*
 * Sits on the bird and turns physics contacts into EventManagerScript events chosen by tag: floor
 * and elevator collisions, leaving an elevator, and touching electricity or spikes.
 */
using UnityEngine;

public class BirdScript : MonoBehaviour {
	
	private void OnCollisionEnter2D(Collision2D coll) {
		if(coll.gameObject.tag == "bird_game_floor") {
			Singleton<EventManagerScript>.Instance.TriggerEvent("event_birdGameFloorCollision", null);
		} else if(coll.gameObject.tag == "bird_game_elevator") {
			// Sends the platform's GameObject so the level can parent the bird to it.
			Singleton<EventManagerScript>.Instance.TriggerEvent("event_birdGameElevatorEnter", coll.gameObject);
		}
	}

	private void OnCollisionExit2D(Collision2D coll) {
		if(coll.gameObject.tag == "bird_game_elevator") {
			Singleton<EventManagerScript>.Instance.TriggerEvent("event_birdGameElevatorExit", coll.gameObject);
		}
	}

	private void OnTriggerEnter2D(Collider2D other) {
		if(other.gameObject.tag == "bird_game_electricity") {
			// The level base handlers do not read the true payload.
			Singleton<EventManagerScript>.Instance.TriggerEvent("event_birdGameElectricityCollision", true);
		} else if(other.gameObject.tag == "bird_game_spikes") {
			Singleton<EventManagerScript>.Instance.TriggerEvent("event_birdGameSpikesCollision", true);
		}
	}
}
