/*
 * Provides a string-keyed publish/subscribe hub. Callers register UnityAction<object> listeners
 * under an event name with StartListening, remove them with StopListening, and fire every listener
 * of a name with TriggerEvent, passing a single object payload. The EVENT__ constants are the
 * names that other code uses as keys. Each name maps to one FloatEvent, which is created the first
 * time something subscribes to that name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class EventManagerScript : Singleton<EventManagerScript>
{
	/// <summary>
	/// Event names are exact, case-sensitive dictionary keys, so a listener and a trigger only meet
	/// when both use the same constant.
	/// </summary>
	public const string EVENT__DATA_IS_LOADED = "event_dataIsLoaded";
	public const string EVENT__REWARD_VIDEO_FINISHED = "event_rewardVideoFinished";
	public const string EVENT__CHAPTER2_DISCOUNT = "event_chapter2Discount";
	public const string EVENT__CHAPTER3_DISCOUNT = "event_chapter3Discount";
	public const string EVENT__PAYMENT_SUCCESS = "event_paymentSuccess";
	public const string EVENT__PAYMENT_FAILED = "event_paymentFailed";
	public const string EVENT__USER_COMPLETED_PART2_PURCHAUSE = "event__ucPart2P";
	public const string EVENT__USER_COMPLETED_PART3_PURCHAUSE = "event__ucPart3P";

	public const string EVENT__WAITING_FOR_RATE_US_CLOSE = "event__wfruclose";
	public const string EVENT__SERVER_TRANSACTION_FINISHED = "event__serverTransactionFinished";
	public const string EVENT__BUY_PANNEL_CLOSED = "event__buyPanelClosed";
	public const string EVENT__PURCHASE_RESTORE_RESULT = "event__purchaseRestoreResut";
	public const string EVENT__PICTURE_HINT_POPUP_CLOSED = "event__pictureHintPopupClosed";
	public const string EVENT__RU_SURE_POPUP_CLOSED = "event__quitAfterClose";
	public const string EVENT__LIGHTS_GAME_PROGRESS = "event__lightsGameProgress";
	public const string EVENT__PRIVACY_POPUPUP_CLOSED = "event_privacyPopupClosed";
	public const string EVENT__NEW_GAME_QUESTION = "event_newGameQuestion";
	public const string EVENT__SOCIAL_SIGNIN_COMPLETE = "event_socialSigninComplete";
	public const string EVENT__SHARE_COMPLETED = "event_shareComplete";
	public const string EVENT__DEEP_LINK_ACTIVATED = "event_deepLinkActivated";
	public const string EVENT__PHONE_GAME_FINIEHD = "event_phoneGameFinished";
	public const string EVENT__BIRD_GAME_FLOOR_COLLISION ="event_birdGameFloorCollision";
	public const string EVENT__BIRD_GAME_ELEVATOR_ENTER = "event_birdGameElevatorEnter";
	public const string EVENT__BIRD_GAME_ELEVATOR_EXIT = "event_birdGameElevatorExit";
	public const string EVENT__BIRD_GAME_JUMPER_BOING = "event_birdJumperBoing";
	public const string EVENT__BIRD_GAME_ELECTRICITY_COLLISION = "event_birdGameElectricityCollision";
	public const string EVENT__BIRD_GAME_SPIKES_COLLISION = "event_birdGameSpikesCollision";
	public const string EVENT__BIRD_GAME_BUTTON_COLLISION = "event_birdGameButtonCollision";
	public const string EVENT__BIRD_GAME_SPIDER_COLLISION = "event_birdGameSpiderCollision";
	public const string EVENT__BIRD_GAME_SWITCH_COLLISION = "event_birdGameSwitchCollision";
	public const string EVENT__BIRD_GAME_ONOFFBUTTON_COLLISION = "event_birdGameOnOffButtonCollision";
	public const string EVENT__CACHE_MACHINE_CLOSED = "event_cacheMachineClosed";
	public const string EVENT__PAPER_CANVAS_CLOSED = "event_paperCanvasClosed";
	public const string EVENT__HINT_TUTORIAL_FINISHED = "event_hintTutorialFinished";
	public const string EVENT__LANGUAGE_UPDATED = "event_languageUpdated";

	// Start Singleton stuff
	protected EventManagerScript () {
		// Init runs in the constructor so the dictionary exists before any listen, stop or trigger
		// call; those methods use it without a null check.
		Init ();
	}
	// Ends Singleton stuff

	public class FloatEvent: UnityEvent <object> {
	}

	/// <summary>
	/// Maps each event name to the single FloatEvent holding all its listeners; this class adds
	/// entries but never removes them, even after the last listener is taken away.
	/// </summary>
	Dictionary < string, FloatEvent > eventDictionary;

	void Init() {
		if (eventDictionary == null) {
			eventDictionary = new Dictionary < string, FloatEvent > ();
		}
	}

	/// <summary>
	/// Reuses the FloatEvent already stored for the name, or creates and stores one on the first
	/// subscription to that name.
	/// </summary>
	public void StartListening (string eventName, UnityAction < object > listener) {
		FloatEvent thisEvent = null;
		if (eventDictionary.TryGetValue (eventName, out thisEvent)) {
			thisEvent.AddListener (listener);
		} else {
			thisEvent = new FloatEvent ();
			thisEvent.AddListener (listener);
			eventDictionary.Add (eventName, thisEvent);
		}
	}

	/// <summary>
	/// Names that were never subscribed to are ignored, so calling this before StartListening does
	/// nothing.
	/// </summary>
	public void StopListening (string eventName, UnityAction < object > listener) {
		FloatEvent thisEvent = null;
		if (eventDictionary.TryGetValue (eventName, out thisEvent)) {
			thisEvent.RemoveListener (listener);
		}
	}

	/// <summary>
	/// A name nobody has listened to is dropped silently; obj reaches every listener unchanged and
	/// may be null, as several callers pass.
	/// </summary>
	public void TriggerEvent (string eventName, object obj) {
		FloatEvent thisEvent = null;
		if (eventDictionary.TryGetValue (eventName, out thisEvent)) {
			thisEvent.Invoke (obj);
		}
	}
}
