/*
 * Reports player activity to three analytics backends at once: GameAnalytics, Firebase and Unity
 * Analytics. Initialize must run first. It creates the GameAnalytics object from a Resources
 * prefab, gives all three backends the device's unique id as user id, and switches Firebase
 * collection on now, after a delay or not at all, depending on the player's configuration. Each
 * Send method then turns the same arguments into three events: a colon-joined GameAnalytics design
 * event id, a Firebase parameter array and a Unity Analytics dictionary.
 * SendGameFlowEventWithCheck adds a once-only filter that marks reported flow steps in the player
 * data and saves them.
 */
using Firebase.Analytics;
using GameAnalyticsSDK;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// class to manage analytics tools.
/// methods to report events to:
/// * GameAnalytics
/// * Firebase
/// * Unity own analytics system (can be used in unity cloud)
/// </summary>
public class AnalyticsUtils : Singleton<AnalyticsUtils>
{
	#region FIELDS AND PROPERTIES
	/// <summary>
	/// Button labels kept as plain strings. A label passed as a button name becomes the last
	/// segment of the GameAnalytics id and the button parameter elsewhere, e.g. "Rate us" on a
	/// screen named Menu gives ButtonClick:Menu:Rate us. Editing a value therefore starts a new
	/// event id in the reports rather than continuing the old one.
	/// </summary>
	public static string BUTTON__PLAY = "play";
	public static string BUTTON__CONTINUE = "Continue";
	public static string BUTTON__NEW_GAME = "new game";
	public static string BUTTON__YES = "Yes";
	public static string BUTTON__NO = "No";
	public static string BUTTON__CONTACT_US = "Contact us";
	public static string BUTTON__RATE_US = "Rate us";
	public static string BUTTON__ASK_LATER = "Ask me later";
	public static string BUTTON__NEVER_AGAIN = "Never show again";
	public static string BUTTON__LICENSE_AGREEMENT = "License agreement";
	public static string BUTTON__AGREE = "Agree";
	public static string BUTTON__PRIVACY_POLICY = "privacy policy";
	public static string BUTTON__MAIN_MENU = "Main Menu";
	public static string BUTTON__BUY = "Buy";
	public static string BUTTON__SEND_EMAIL = "Sending email";
	public static string BUTTON_CAMERA = "Camera";
	public static string BUTTON_B_HINT = "B Hint";
	public static string BUTTON_PIC_HINT = "Pic Hint";
	public static string BUTTON__MORE_GAMES = "MORE_GAMES";
	public static string BUTTON__RESTORE_PURCHASE = "Restore purchase";
	public static string BUTTON__LIKE_US_FB = "Like us FB";
	public static string BUTTON__GOOGLE_PLAY_GAMES = "Google play games";
	public static string BUTTON__GET_MORE_GAMES = "more games";
	public static string BUTTON__ABOUT_US = "about us";
	public static string BUTTON__INVITE_FRIENDS = "invite friends";
	public static string BUTTON__AMAZON_STORE = "Amazon Store";

	/// <summary>
	/// Step numbers for game flow events, grouped by screen. Numbering restarts for each screen, so
	/// 5 appears under many screens. A number only means something paired with its screen, and
	/// SendGameFlow reports the two side by side as separate fields.
	/// </summary>
	public static int OPENING_SCREEN__NEW_GAME = 5;
	public static int FLOW__INTRO_MOVIE__SKIP = 5;
	public static int FLOW__SCREEN1__CLICK_FLOWER = 5;
	public static int FLOW__SCREEN1__CLICK_RED_LIGHT = 10;
	public static int FLOW__SCREEN1__TRY_TO_ESCAPE_RIGHT = 15;
	public static int FLOW__SCREEN1__SMILING_AT_WOMAN = 20;
	public static int FLOW__SCREEN2__GO_TO_LIGHT = 5;
	public static int FLOW__SCREEN2__PRESS_RED_LIGHT = 10;
	public static int FLOW__SCREEN2__GO_TO_TABLE = 15;
	public static int FLOW__SCREEN2__TAKE_CUP = 20;
	public static int FLOW__SCREEN2__FILL_WATER = 25;

	public static int FLOW__SCREEN3__KICK_PINIYATA = 5;
	public static int FLOW__SCREEN3__TAKE_BROOM = 10;
	public static int FLOW__SCREEN3__BREAK_PINIYATA = 15;
	public static int FLOW__SCREEN3__SWITCH_HAMMER = 20;
	public static int FLOW__SCREEN3__BREAK_GLASS = 25;
	public static int FLOW__SCREEN3__PUSH_BUTTON = 28;
	public static int FLOW__SCREEN3__HIDE_IN_MACHINE = 32;
	public static int FLOW__SCREEN3__CATCH_BY_BOSS = 33;
	public static int FLOW__SCREEN3__ESCAPE_ROOM = 37;

	public static int FLOW__SCREEN4__ORDER_ELEVATOR = 5;
	public static int FLOW__SCREEN4__PLAY_RIDDLE = 10;
	public static int FLOW__SCREEN4__RIDDLE_ALMOST_SOLVED = 12;
	public static int FLOW__SCREEN4__RIDDLE_SOLVED = 15;

	public static int FLOW__SCREEN5__ENTER = 2;
	public static int FLOW__SCREEN5__TAKE_LIGHT_BOLB = 5;
	public static int FLOW__SCREEN5__PIC_RIDDLE_OPEN = 8;
	public static int FLOW__SCREEN5__WIN_PIC_GAME = 11;
	public static int FLOW__SCREEN5__PIC_REMOVE = 14;
	public static int FLOW__SCREEN5__SHOW_LOCKER = 17;
	public static int FLOW__SCREEN5__SHOW_PIC_RIDDLE = 20;
	public static int FLOW__SCREEN5__TAKE_PEPER_FROM_SAFE = 22;
	public static int FLOW__SCREEN5__TOOK_PEPPER_FROM_TABLE = 25;
	public static int FLOW__SCREEN5__ENABLE_FIRE_COFFEE = 28;
	public static int FLOW__SCREEN5__MAKE_FIRE_COFFEE = 30;
	public static int FLOW__SCREEN5__ENABLE_LOVE_COFFEE = 31;
	public static int FLOW__SCREEN5__MAKE_LOVE_COFFEE = 32;
	public static int FLOW__SCREEN5__START_FLY_GAME = 35;

	public static int FLOW__SCREEN6__OPEN_BOOK = 3;
	public static int FLOW__SCREEN6__TAKE_WORM = 5;
	public static int FLOW__SCREEN6__SWITCH_PIG_COFFEE_FIRE = 7;
	public static int FLOW__SCREEN6__SWITCH_PIG_COFFEE_LOVE = 9;
	public static int FLOW__SCREEN6__TAKE_BIRD_HEAD = 11;
	public static int FLOW__SCREEN6__OPEN_LIGHT = 13;
	public static int FLOW__SCREEN6__PUT_LIGHT_BOLB = 15;
	public static int FLOW__SCREEN6__FLY_OUT = 17;
	public static int FLOW__SCREEN6__WORM_NEAR_BUNNY = 19;
	public static int FLOW__SCREEN6__TAKE_CANDY = 21;
	public static int FLOW__SCREEN6__TAKE_PEN = 23;
	public static int FLOW__SCREEN6__CARROT_JUMP_DURING_FIRE = 26;
	public static int FLOW__SCREEN6__TOOK_LEAF = 28;
	public static int FLOW__SCREEN6__SWITCH_PINEAPPLE_COFFEE_FIRE = 30;
	public static int FLOW__SCREEN6__SWITCH_PINEAPPLE_COFFEE_LOVE = 32;
	public static int FLOW__SCREEN6__BOARD_SWITCH = 34;

	/// <summary>
	/// AFTER_PURCHASE is 2 here but 7 under screen 43, so the same kind of step does not share a
	/// number across screens; reports must filter by screen before comparing numbers.
	/// </summary>
	public static int FLOW__SCREEN7__AFTER_PURCHASE = 2;
	public static int FLOW__SCREEN7__KNOCK_ON_RIGHT_DOOR_NEED_PAPER = 3;
	public static int FLOW__SCREEN7__KNOCK_ON_RIGHT_DOOR = 5;
	public static int FLOW__SCREEN7__OPEN_LEFT_DOOR = 7;
	public static int FLOW__SCREEN7__FLUSH_EMPTY = 10;
	public static int FLOW__SCREEN7__TOOK_SCREWSRIVER = 13;
	public static int FLOW__SCREEN7__START_RIDDLE_GAME = 20;
	public static int FLOW__SCREEN7__WON_RIDDLE_GAME = 25;

	public static int FLOW__SCREEN8__OPEN_WATER = 3;
	public static int FLOW__SCREEN8__HATCH_OPENED = 10;
	public static int FLOW__SCREEN8__GOT_INTO_HATCH = 15;

	public static int FLOW__SCREEN9__ENTER = 5;

	public static int FLOW__SCREEN10__ENTER = 5;

	public static int FLOW__SCREEN11__ENTER = 5;
	public static int FLOW__SCREEN11__PUT_WHEEL_IN = 10;
	public static int FLOW__SCREEN11__START_WHEEL_GAME = 15;
	public static int FLOW__SCREEN11__WON_WHEEL_GAME = 20;

	public static int FLOW__SCREEN12__ENTER = 5;

	public static int FLOW__SCREEN13__ENTER = 5;

	public static int FLOW__SCREEN14__ENTER = 5;

	public static int FLOW__SCREEN15__ENTER = 5;

	public static int FLOW__SCREEN16__ENTER = 5;

	public static int FLOW__SCREEN17__ENTER = 5;

	public static int FLOW__SCREEN18__ENTER = 5;

	public static int FLOW__SCREEN19__ENTER = 5;

	public static int FLOW__SCREEN20__ENTER = 5;

	public static int FLOW__SCREEN21__ENTER = 5;

	public static int FLOW__SCREEN22__ENTER = 5;

	public static int FLOW__SCREEN23__ENTER = 5;

	public static int FLOW__SCREEN24__ENTER = 5;

	public static int FLOW__SCREEN25__ENTER = 5;

	public static int FLOW__SCREEN26__ENTER = 5;
	public static int FLOW__SCREEN26__TOOK_TOILET_PAPER = 10;

	public static int FLOW__SCREEN27__ENTER = 5;
	public static int FLOW__SCREEN27__PRESS_OWL_REGULAR = 8;
	public static int FLOW__SCREEN27__PRESS_OWL_TURNED = 13;
	public static int FLOW__SCREEN27__TAKE_COIN = 18;

	public static int FLOW__SCREEN28__ENTER = 5;
	public static int FLOW__SCREEN28__TAKE_STRING = 5;
	/// <summary>
	/// The seven VODO parts take consecutive numbers, part n being 9 + n: part 1 is 10 and part 7
	/// is 16.
	/// </summary>
	public static int FLOW__SCREEN28__VODO_PART1 = 10;
	public static int FLOW__SCREEN28__VODO_PART2 = 11;
	public static int FLOW__SCREEN28__VODO_PART3 = 12;
	public static int FLOW__SCREEN28__VODO_PART4 = 13;
	public static int FLOW__SCREEN28__VODO_PART5 = 14;
	public static int FLOW__SCREEN28__VODO_PART6 = 15;
	public static int FLOW__SCREEN28__VODO_PART7 = 16;
	public static int FLOW__SCREEN28__TAKE_SPOON = 24;
	public static int FLOW__SCREEN28__OPEN_TV = 26;

	public static int FLOW__SCREEN29__ENTER = 5;
	/// <summary>
	/// Levels 1 to 6 map to 10 to 15, so level n is 9 + n; level 4, for example, is 13.
	/// </summary>
	public static int FLOW__SCREEN29__GAME_START_LEVEL1 = 10;
	public static int FLOW__SCREEN29__GAME_START_LEVEL2 = 11;
	public static int FLOW__SCREEN29__GAME_START_LEVEL3 = 12;
	public static int FLOW__SCREEN29__GAME_START_LEVEL4 = 13;
	public static int FLOW__SCREEN29__GAME_START_LEVEL5 = 14;
	public static int FLOW__SCREEN29__GAME_START_LEVEL6 = 15;
	public static int FLOW__SCREEN29__GOT_OWL = 20;

	public static int FLOW__SCREEN30__ENTER = 5;
	public static int FLOW__SCREEN30__TOOK_REMOTE = 10;

	public static int FLOW__SCREEN31__ENTER = 5;
	public static int FLOW__SCREEN31__TOOK_COIN1 = 10;
	public static int FLOW__SCREEN31__TOOK_SCISSORS = 12;
	public static int FLOW__SCREEN31__TOOK_COIN2 = 14;

	public static int FLOW__SCREEN32__ENTER = 5;
	public static int FLOW__SCREEN32__START_GAME = 10;
	public static int FLOW__SCREEN32__WIN_GAME = 15;

	public static int FLOW__SCREEN33__ENTER = 5;

	public static int FLOW__SCREEN34__ENTER = 5;
	public static int FLOW__SCREEN34__TAKE_FLOWER = 10;

	public static int FLOW__SCREEN35__ENTER = 5;
	public static int FLOW__SCREEN35__TAKE_CABLE = 7;
	public static int FLOW__SCREEN35__CONNECT_CABLE = 8;
	public static int FLOW__SCREEN35__WIN_TV_GAME = 11;
	public static int FLOW__SCREEN35__TAKE_TV1 = 14;
	public static int FLOW__SCREEN35__TAKE_TV2 = 15;

	public static int FLOW__SCREEN36__ENTER = 5;
	public static int FLOW__SCREEN36__CONNECT_CABLE = 8;
	public static int FLOW__SCREEN36__WON_SIMON_GAME = 9;
	public static int FLOW__SCREEN36__PUT_TAPE = 12;
	public static int FLOW__SCREEN36__SMS_SHARK_KAKA = 15;
	public static int FLOW__SCREEN36__SMS_FEED_FISH = 16;
	public static int FLOW__SCREEN36__SMS_SELFIE = 17;
	public static int FLOW__SCREEN36__TOOK_EYE = 18;
	public static int FLOW__SCREEN36__TAKE_WORM = 20;
	public static int FLOW__SCREEN36__ADD_TV1 = 22;
	public static int FLOW__SCREEN36__ADD_TV2 = 23;
	public static int FLOW__SCREEN36__CURRENT_WORKING = 25;

	public static int FLOW__SCREEN37__ENTER = 5;
	public static int FLOW__SCREEN37__CONENCT_CABLE = 8;
	public static int FLOW__SCREEN37__TRY_PUSH_TV = 10;
	public static int FLOW__SCREEN37__SUCCESS_PUSH_TV = 11;
	public static int FLOW__SCREEN37__TOOK_MASK = 13;
	public static int FLOW__SCREEN37__USE_EYE_IN_HOLE_NO_CURRENT = 15;
	public static int FLOW__SCREEN37__USE_EYE_IN_HOLE_WITH_CURRENT = 17;
	public static int FLOW__SCREEN37__GIVE_GUITAR = 19;

	public static int FLOW__SCREEN38__ENTER = 5;
	public static int FLOW__SCREEN38__TOOK_TAPE = 8;
	public static int FLOW__SCREEN38__START_TV_GAME = 10;
	public static int FLOW__SCREEN38__WON_TV_GAME = 11;
	public static int FLOW__SCREEN38__PUT_WORM = 13;
	public static int FLOW__SCREEN38__PUSH_TV_TO_BUTTON = 15;
	public static int FLOW__SCREEN38__CONNECT_HOOK = 17;
	public static int FLOW__SCREEN38__ENTER_CAVE = 19;

	public static int FLOW__SCREEN39__ENTER = 5;
	public static int FLOW__SCREEN39__USE_CABLE_ON_GUITAR = 10;
	public static int FLOW__SCREEN39__PULL_GUITAR_UP = 12;
	public static int FLOW__SCREEN39__TAKE_GUITAR = 15;

	public static int FLOW__SCREEN43__ENTER = 5;
	public static int FLOW__SCREEN43__AFTER_PURCHASE = 7;
	public static int FLOW__SCREEN43__TAKE_KEY = 10;
	public static int FLOW__SCREEN43__HORSE_CLOSED = 12;
	public static int FLOW__SCREEN43__RODEO = 14;
	public static int FLOW__SCREEN43__ELEPHANT_GOT_HIT = 16;
	public static int FLOW__SCREEN43__OPEN_POLE_DOOR = 18;

	public static int FLOW__SCREEN44__ENTER = 5;
	public static int FLOW__SCREEN44__TAKE_STICK = 7;
	public static int FLOW__SCREEN44__GIRAFFE_DANCE = 9;
	public static int FLOW__SCREEN44__STILL_MONEY = 11;
	public static int FLOW__SCREEN44__START_BIRD_GAME = 15;
	public static int FLOW__SCREEN44__PIPE_OUT = 17;
	public static int FLOW__SCREEN44__PIPE_CONNECTED_TO_ELEPHANE = 19;
	public static int FLOW__SCREEN44__FLOWER_OUT = 21;
	public static int FLOW__SCREEN44__TAKE_BALL = 22;
	public static int FLOW__SCREEN44__READ_PAPER = 23;
	public static int FLOW__SCREEN44__GOT_TO_CASH_MACHINE = 24;
	public static int FLOW__SCREEN44__CASH_MACHINE_CODE_OK = 25;
	public static int FLOW__SCREEN44__PIPE_IN_MOUTH = 26;
	public static int FLOW__SCREEN44__BLOW_BIRD = 27;

	public static int FLOW__SCREEN45__ENTER = 5;
	public static int FLOW__SCREEN45__CACTUS_DANCING_REGULAR = 7;
	public static int FLOW__SCREEN45__PUT_ALCHOHOL = 9;
	public static int FLOW__SCREEN45__CACTUS_DANCING_DRUNK = 11;
	public static int FLOW__SCREEN45__CACTUS_SLEEP = 14;
	public static int FLOW__SCREEN45__TAKE_BALL1 = 15;
	public static int FLOW__SCREEN45__TAKE_HAND = 16;
	public static int FLOW__SCREEN45__TAKE_BALL2 = 18;
	public static int FLOW__SCREEN45__WON_BRAIN_TEST = 20;
	public static int FLOW__SCREEN45__WON_STRENTH_TEST = 21;
	public static int FLOW__SCREEN45__WON_FUNNY_TEST = 22;
	public static int FLOW__SCREEN45__WON_ALL_TESTS = 23;

	public static int FLOW__SCREEN46__ENTER = 5;
	public static int FLOW__SCREEN46__TAKE_BIKE = 10;
	public static int FLOW__SCREEN46__PUT_STICK = 12;
	public static int FLOW__SCREEN46__TAKE_BIRD = 14;
	public static int FLOW__SCREEN46__MOVE_ELEPHANT = 16;


	public static int FLOW__SCREEN47__ENTER = 5;
	public static int FLOW__SCREEN47__TAKE_BALL = 7;
	public static int FLOW__SCREEN47__TAKE_BOTTLE = 9;
	public static int FLOW__SCREEN47__TALK_ARMADILO = 11;
	public static int FLOW__SCREEN47__TALK_GIRAFFE = 13;
	public static int FLOW__SCREEN47__TALK_MONKEY = 15;
	public static int FLOW__SCREEN47__MONKEY_TO_MONKEY = 15;
	public static int FLOW__SCREEN47__GOT_CORC = 17;
	public static int FLOW__SCREEN47__TAKE_BIKE = 18;
	public static int FLOW__SCREEN47__MONKEY_GAME_GOT_BALLOON = 19;
	public static int FLOW__SCREEN47__MONKEY_GAME_GOT_PRESENT = 20;
	public static int FLOW__SCREEN47__MONKEY_GAME_GOT_FEATHER = 21;
	public static int FLOW__SCREEN47__MONKEY_GAME_GOT_PAPER = 22;
	public static int FLOW__SCREEN47__MONKEY_GAME_GOT_PAPER_DOG = 23;
	public static int FLOW__SCREEN47__MONKEY_GAME_GOT_BANANA = 24;

	/// <summary>
	/// Application.version read as a float in Initialize. The TryParse result is ignored, so the
	/// field is 0 whenever the version is not a single number: "1.2.3" fails and leaves 0. Parsing
	/// follows the current culture's decimal separator.
	/// </summary>
	float mVersion;
	#endregion

	#region PUBLIC METHODS
	/// <summary>
	/// Protected so other code cannot construct it directly; the shared object is reached through
	/// Instance, as SendGameFlowEventWithCheck does.
	/// </summary>
	protected AnalyticsUtils()
	{
	}

	/// <summary>
	/// Needs GameManager's player data to be loaded first, because it reads the Firebase settings
	/// from that configuration. It also has to run before any GameAnalytics event is sent, since it
	/// creates the GameAnalytics object those calls use. A second call instantiates another copy of
	/// the prefab and repeats the Firebase setup.
	/// </summary>
	public void Initialize()
	{
		// On failure TryParse writes 0 into mVersion, so the field never keeps an earlier value.
		float.TryParse(Application.version, out mVersion);

		// Resources.Load finds the prefab by its name under a Resources folder; if no such asset
		// exists, Load returns null and Instantiate throws, which aborts everything below.
		Instantiate(Resources.Load("GameAnalytics")); //instantiate game analytics prefab
		// Every backend gets the same device identifier as user id, so one device's events can be
		// matched across the three reports.
		GameAnalytics.SetCustomId(SystemInfo.deviceUniqueIdentifier);
		Analytics.SetUserId(SystemInfo.deviceUniqueIdentifier);
		FirebaseAnalytics.SetUserId(SystemInfo.deviceUniqueIdentifier);

		// Three cases. If collection is enabled with a delay of 10, Firebase is off for 10 seconds
		// and then on. If it is enabled with a delay of 0, it is on at once through the else
		// branch. If it is disabled, it stays off whatever the delay.
		if (GameManager.Instance.playerData.configuration.fbAnalyticsEnabledDelay > 0 &&
			GameManager.Instance.playerData.configuration.fbAnalyticsEnabled)
		{
			// Collection is switched off first so nothing is gathered during the waiting period;
			// the coroutine below is the only place that turns it back on.
			FirebaseAnalytics.SetAnalyticsCollectionEnabled(false);
			StartCoroutine(StartFirebaseAnalyticsDelayed(GameManager.Instance.playerData.configuration.fbAnalyticsEnabledDelay));
		}
		else
		{
			// With no positive delay the configured flag is applied as is. A negative delay also
			// lands here, because only values above 0 take the delayed path.
			FirebaseAnalytics.SetAnalyticsCollectionEnabled(GameManager.Instance.playerData.configuration.fbAnalyticsEnabled);
		}
	}

	/// <summary>
	/// WaitForSeconds counts scaled game time, so a Time.timeScale of 0 holds the wait. The
	/// coroutine runs on this component and stops if its object is destroyed or deactivated before
	/// the delay ends, which leaves Firebase collection off.
	/// </summary>
	IEnumerator StartFirebaseAnalyticsDelayed(float delay)
	{
		yield return new WaitForSeconds(delay);
		FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
	}

	/// <summary>
	/// Reports a Google Play purchase to GameAnalytics only; Firebase and Unity Analytics receive
	/// nothing from this method. The receipt is parsed as JSON, and its Payload field is passed as
	/// the signature, with an empty string as cart type.
	/// </summary>
	public void SendUserPurchaceEvent(string currencyType, decimal amount, string itemType, string itemId, string receipt)
	{
		// parse receipt
		try
		{
			JSONNode jsonReceipt = JSON.Parse(receipt);
			string signature = jsonReceipt["Payload"].ToString();

			// The amount is sent in hundredths, and the int cast truncates toward zero: 4.99
			// becomes 499, while 0.999 becomes 99.9 and then 99.
			GameAnalytics.NewBusinessEventGooglePlay(currencyType, (int)(amount * 100), itemType, itemId, String.Empty, signature);
		}
		catch (Exception e)
		{
			// Any exception, whether from a null or malformed receipt, the field lookup or the
			// send, is caught here and only logged. The purchase then goes unreported instead of
			// the exception reaching the caller.
			Debug.LogError("JSON receipt parse error: " + e.Message);
		}
	}

	/// <summary>
	/// Sends a flow event only the first time a step is reached. The once-only key is the current
	/// screen index from ScreensManager together with eventId; screenName only labels the event.
	/// Two calls that differ only in screenName on the same screen and id therefore count as one.
	/// </summary>
	public void SendGameFlowEventWithCheck(string screenName, int eventId, long param = 0)
	{
		// The step is sent only when MarkFlowWithCheck returns true, and that mark is kept in the
		// player data.
		if (GameManager.Instance.playerData.MarkFlowWithCheck(ScreensManager.Instance.currentScreen, eventId))
		{
			Debug.Log("First time with this flow (screen index: " + ScreensManager.Instance.currentScreen + ", eventId: " + eventId + ")");
			AnalyticsUtils.Instance.SendGameFlow(screenName, eventId, param);
			// Saving straight after the send writes the new mark to storage now, so a restart
			// before the next save elsewhere does not let the same step through again.
			GameManager.Instance.SaveData();
		}
	}

	#region SEND EVENTS
	/// <summary>
	/// Event names differ between backends. GameAnalytics and Unity use ScreenStart, while Firebase
	/// uses ScreenEvent. Unity stores the screen under name and Firebase under screenName, so a
	/// dashboard query must use each backend's own keys.
	/// </summary>
	public void SendScreenEvent(string screenName)
	{
		GameAnalytics.NewDesignEvent("ScreenStart:" + screenName);

		Parameter[] AnalyticsParameters = 
		{
			new Parameter("screenName", screenName)
		};
		FirebaseAnalytics.LogEvent("ScreenEvent", AnalyticsParameters);

		// send Unity own analytics event
		Analytics.CustomEvent("ScreenStart", new Dictionary<string, object>
		{
			{ "name", screenName },
		});
	}

	/// <summary>
	/// The interval is passed on unchanged, in whatever unit the caller measures it. GameAnalytics
	/// gets it as the float value of the design event, which holds every whole number only up to
	/// 16,777,216; 16,777,217 arrives as 16,777,216. Firebase and Unity get the exact long.
	/// </summary>
	public void SendScreenTiming(string screenName, long interval)
	{
		GameAnalytics.NewDesignEvent("ScreenTime:" + screenName, (float)interval);

		Parameter[] AnalyticsParameters = 
		{
			new Parameter("screenName", screenName),
			new Parameter("time", interval)
		};
		FirebaseAnalytics.LogEvent("ScreenTime", AnalyticsParameters);

		// send Unity own analytics event
		Analytics.CustomEvent("ScreenTime", new Dictionary<string, object>
		{
			{ "name", screenName },
			{ "time", interval }
		});
	}

	/// <summary>
	/// The language is part of the GameAnalytics id, e.g. DeviceLanguage:English, so each language
	/// is a separate event there. Firebase and Unity carry it as a parameter under one event name.
	/// </summary>
	public void SendDeviceLanguage(string language)
	{
		GameAnalytics.NewDesignEvent("DeviceLanguage:" + language);

		Parameter[] AnalyticsParameters = 
		{
			new Parameter("language", language)
		};
		FirebaseAnalytics.LogEvent("DeviceLanguage", AnalyticsParameters);

		// send Unity own analytics event
		Analytics.CustomEvent("DeviceLanguage", new Dictionary<string, object>
		{
			{ "language", language },
		});
	}

	/// <summary>
	/// The GameAnalytics id joins all three arguments: screen Lobby, eventId 25 and the default
	/// param 0 give GameFlow:Lobby:25:0. Firebase receives eventId widened to long next to param,
	/// and Unity receives the same three values under name, eventId and param.
	/// </summary>
	public void SendGameFlow(string screenName, int eventId, long param = 0)
	{
		GameAnalytics.NewDesignEvent("GameFlow:" + screenName + ":" + eventId + ":" + param);

		Parameter[] AnalyticsParameters = 
		{
			new Parameter("screenName", screenName),
			new Parameter("eventId", eventId),
			new Parameter("param", param),
		};
		FirebaseAnalytics.LogEvent("GameFlow", AnalyticsParameters);

		// send Unity own analytics event
		Analytics.CustomEvent("GameFlow", new Dictionary<string, object>
		{
			{ "name", screenName },
			{ "eventId", eventId },
			{ "param", param }
		});
	}

	/// <summary>
	/// Clicks become the float value of the GameAnalytics event, so the id stays one per screen and
	/// the count is summed or averaged there, rather than making a new id per count.
	/// </summary>
	public void SendScreenClicks(string screenName, int clicks)
	{
		GameAnalytics.NewDesignEvent("ScreenClicks:" + screenName, (float)clicks);

		Parameter[] AnalyticsParameters = 
		{
			new Parameter("screenName", screenName),
			new Parameter("clicks", clicks)
		};
		FirebaseAnalytics.LogEvent("ScreenClicks", AnalyticsParameters);

		// send Unity own analytics event
		Analytics.CustomEvent("ScreenClicks", new Dictionary<string, object>
		{
			{ "name", screenName },
			{ "clicks", clicks }
		});
	}

	/// <summary>
	/// The value 1 makes each event count as one click, so the sum over a screen and button is the
	/// total number of presses.
	/// </summary>
	public void SendButtonClicked(string screenName, string buttonname)
	{
		GameAnalytics.NewDesignEvent("ButtonClick:" + screenName + ":" + buttonname, 1f);

		Parameter[] AnalyticsParameters = 
		{
			new Parameter("screenName", screenName),
			new Parameter("button", buttonname)
		};
		FirebaseAnalytics.LogEvent("ButtonClick", AnalyticsParameters);

		// send Unity own analytics event
		Analytics.CustomEvent("ButtonClick", new Dictionary<string, object>
		{
			{ "name", screenName },
			{ "button", buttonname }
		});
	}

	/// <summary>
	/// A bool concatenates as True or False, so a win with 3 successes gives
	/// TVMatchGameProgress:True:3. Firebase Parameter has string, long and double forms but no
	/// bool, so result goes there as that text; Unity Analytics gets the bool itself.
	/// </summary>
	public void SendTVMatchGameResult(int numOfSuccess, bool result)
	{
		GameAnalytics.NewDesignEvent("TVMatchGameProgress:" + result + ":" + numOfSuccess, 1f);

		Parameter[] AnalyticsParameters = 
		{
			new Parameter("numOfSuccess", numOfSuccess),
			new Parameter("result", result.ToString()),
		};
		FirebaseAnalytics.LogEvent("TVMatchGameProgress", AnalyticsParameters);

		// send Unity own analytics event
		Analytics.CustomEvent("TVMatchGameProgress", new Dictionary<string, object>
		{
			{ "numOfSuccess", numOfSuccess },
			{ "result", result }
		});
	}

	/// <summary>
	/// Same layout as the TV match report: the result comes before the level in the id, e.g.
	/// SimonGameProgress:False:4 for a loss at level 4.
	/// </summary>
	public void SendSimonGameResult(int levelReached, bool result)
	{
		GameAnalytics.NewDesignEvent("SimonGameProgress:" + result + ":" + levelReached, 1f);

		Parameter[] AnalyticsParameters = 
		{
			new Parameter("levelReached", levelReached),
			new Parameter("result", result.ToString()),
		};
		FirebaseAnalytics.LogEvent("SimonGameProgress", AnalyticsParameters);

		// send Unity own analytics event
		Analytics.CustomEvent("SimonGameProgress", new Dictionary<string, object>
		{
			{ "levelReached", levelReached },
			{ "result", result }
		});
	}

	/// <summary>
	/// Same layout as the Simon report, under its own event name in all three backends.
	/// </summary>
	public void SendMemoryGameResult(int levelReached, bool result)
	{
		GameAnalytics.NewDesignEvent("MemoryGameProgress:" + result + ":" + levelReached, 1f);

		Parameter[] AnalyticsParameters = 
		{
			new Parameter("levelReached", levelReached),
			new Parameter("result", result.ToString()),
		};
		FirebaseAnalytics.LogEvent("MemoryGameProgress", AnalyticsParameters);

		// send Unity own analytics event
		Analytics.CustomEvent("MemoryGameProgress", new Dictionary<string, object>
		{
			{ "levelReached", levelReached },
			{ "result", result }
		});
	}

	/// <summary>
	/// Here the number is a step rather than a level, e.g. AnalogGameProgress:True:6; Firebase and
	/// Unity store it under stepReached.
	/// </summary>
	public void SendAnalogGameResult(int stepReached, bool result)
	{
		GameAnalytics.NewDesignEvent("AnalogGameProgress:" + result + ":" + stepReached, 1f);

		Parameter[] AnalyticsParameters = 
		{
			new Parameter("stepReached", stepReached),
			new Parameter("result", result.ToString()),
		};
		FirebaseAnalytics.LogEvent("AnalogGameProgress", AnalyticsParameters);

		// send Unity own analytics event
		Analytics.CustomEvent("AnalogGameProgress", new Dictionary<string, object>
		{
			{ "stepReached", stepReached },
			{ "result", result }
		});
	}

	/// <summary>
	/// Here the result comes last in the id, after the two string levels, e.g.
	/// RiddleGameProgress:2:hard:False. Both levels are strings, so Firebase stores them as text
	/// parameters.
	/// </summary>
	public void SendRiddleGameProgress(string levelId, string riddleLevel, bool result)
	{
		GameAnalytics.NewDesignEvent("RiddleGameProgress:" + levelId + ":" + riddleLevel + ":" + result, 1f);

		Parameter[] AnalyticsParameters = 
		{
			new Parameter("levelId", levelId),
			new Parameter("riddleLevel", riddleLevel),
			new Parameter("result", result.ToString()),
		};
		FirebaseAnalytics.LogEvent("RiddleGameProgress", AnalyticsParameters);

		// send Unity own analytics event
		Analytics.CustomEvent("RiddleGameProgress", new Dictionary<string, object>
		{
			{ "levelId", levelId },
			{ "riddleLevel", riddleLevel },
			{ "result", result }
		});
	}

	/// <summary>
	/// Id order is level, result, time: level 2 lost at time 30 gives
	/// BirdGameLevelResult:2:False:30. The unit of time is whatever the caller measures in.
	/// </summary>
	public void SendBirdGameLevelResult(int levelId, bool result, int time)
	{
		GameAnalytics.NewDesignEvent("BirdGameLevelResult:" + levelId + ":" + result + ":" + time, 1f);

		Parameter[] AnalyticsParameters = 
		{
			new Parameter("levelId", levelId),
			new Parameter("result", result.ToString()),
			new Parameter("time", time),
		};
		FirebaseAnalytics.LogEvent("BirdGameLevelResult", AnalyticsParameters);

		// send Unity own analytics event
		Analytics.CustomEvent("BirdGameLevelResult", new Dictionary<string, object>
		{
			{ "levelId", levelId },
			{ "result", result },
			{ "time", time }
		});
	}

	/// <summary>
	/// Only wins are reported, so there is no result field; level 3 won at time 45 gives
	/// NumberGameLevelWinResult:3:45.
	/// </summary>
	public void SendNumberGameLevelWinResult(int levelId, int time)
	{
		GameAnalytics.NewDesignEvent("NumberGameLevelWinResult:" + levelId + ":" + time, 1f);

		Parameter[] AnalyticsParameters = 
		{
			new Parameter("levelId", levelId),
			new Parameter("time", time),
		};
		FirebaseAnalytics.LogEvent("NumberGameLevelWinResult", AnalyticsParameters);

		// send Unity own analytics event
		Analytics.CustomEvent("NumberGameLevelWinResult", new Dictionary<string, object>
		{
			{ "levelId", levelId },
			{ "time", time }
		});
	}

	/// <summary>
	/// No level is involved, so the id is just result and time, e.g. RiverGameResult:True:120.
	/// </summary>
	public void SendRiverGameResult(bool result, int time)
	{
		GameAnalytics.NewDesignEvent("RiverGameResult:" + result + ":" + time, 1f);

		Parameter[] AnalyticsParameters = 
		{
			new Parameter("result", result.ToString()),
			new Parameter("time", time),
		};
		FirebaseAnalytics.LogEvent("RiverGameResult", AnalyticsParameters);

		// send Unity own analytics event
		Analytics.CustomEvent("RiverGameResult", new Dictionary<string, object>
		{
			{ "result", result },
			{ "time", time }
		});
	}

	/// <summary>
	/// Start and success use separate event names. Levels begun but not finished show up as the
	/// difference between the LightsGameLevelStart and LightsGameLevelSuccess counts for a level
	/// id.
	/// </summary>
	public void SendLightsGameLevelStart(int levelId)
	{
		GameAnalytics.NewDesignEvent("LightsGameLevelStart:" + levelId, 1f);

		Parameter[] AnalyticsParameters = 
		{
			new Parameter("levelId", levelId),
		};
		FirebaseAnalytics.LogEvent("LightsGameLevelStart", AnalyticsParameters);

		// send Unity own analytics event
		Analytics.CustomEvent("LightsGameLevelStart", new Dictionary<string, object>
		{
			{ "levelId", levelId }
		});
	}

	/// <summary>
	/// Sent on success only; a failed level sends nothing here and shows up only through the start
	/// count.
	/// </summary>
	public void SendLightsGameLevelSuccess(int levelId)
	{
		GameAnalytics.NewDesignEvent("LightsGameLevelSuccess:" + levelId, 1f);

		Parameter[] AnalyticsParameters = 
		{
			new Parameter("levelId", levelId),
		};
		FirebaseAnalytics.LogEvent("LightsGameLevelSuccess", AnalyticsParameters);

		// send Unity own analytics event
		Analytics.CustomEvent("LightsGameLevelSuccess", new Dictionary<string, object>
		{
			{ "levelId", levelId }
		});
	}

	/// <summary>
	/// GameAnalytics gets only the success flag, e.g. ServerSendEmail:True. The float time goes
	/// only to Firebase, widened to double, and to Unity.
	/// </summary>
	public void SendUserSentEmail(bool success, float time)
	{
		GameAnalytics.NewDesignEvent("ServerSendEmail:" + success);

		Parameter[] AnalyticsParameters = 
		{
			new Parameter("success", success.ToString()),
			new Parameter("time", time)
		};
		FirebaseAnalytics.LogEvent("ServerSendEmail", AnalyticsParameters);

		// send Unity own analytics event
		Analytics.CustomEvent("ServerSendEmail", new Dictionary<string, object>
		{
			{ "success", success },
			{ "time", time }
		});
	}

	/// <summary>
	/// Firebase also receives Application.platform as text; GameAnalytics and Unity Analytics get
	/// only installerName, which becomes part of the GameAnalytics id.
	/// </summary>
	public void SendAndroidStonlen(string installerName)
	{
		GameAnalytics.NewDesignEvent("AndroidStonlen:" + installerName);

		Parameter[] AnalyticsParameters = 
		{
			new Parameter("platform", Application.platform.ToString()),
			new Parameter("installerName", installerName),
		};
		FirebaseAnalytics.LogEvent("AndroidStonlen", AnalyticsParameters);

		// send Unity own analytics event
		Analytics.CustomEvent("AndroidStonlen", new Dictionary<string, object>
		{
			{ "installerName", installerName },
		});
	}

	/// <summary>
	/// The group number becomes part of the GameAnalytics id, e.g. ABUser:2, giving one event per
	/// group. Platform goes to Firebase only.
	/// </summary>
	public void SendABTestingInit(int ABUser)
	{
		GameAnalytics.NewDesignEvent("ABUser:" + ABUser.ToString());

		Parameter[] AnalyticsParameters = 
		{
			new Parameter("platform", Application.platform.ToString()),
			new Parameter("ABUser", ABUser),
		};
		FirebaseAnalytics.LogEvent("ABUser", AnalyticsParameters);

		// send Unity own analytics event
		Analytics.CustomEvent("ABUser", new Dictionary<string, object>
		{
			{ "ABUser", ABUser },
		});
	}

	/// <summary>
	/// The name differs per backend: "BHint Activated:&lt;screen&gt;" in GameAnalytics,
	/// BHintActivated in Firebase and "BHint Activated:" in Unity. Renaming the event means
	/// changing all three strings.
	/// </summary>
	public void SendBHIntActivated(string screenName)
	{
		GameAnalytics.NewDesignEvent("BHint Activated:" + screenName, 1f);

		Parameter[] AnalyticsParameters = 
		{
			new Parameter("screenName", screenName)
		};
		FirebaseAnalytics.LogEvent("BHintActivated", AnalyticsParameters);

		// send Unity own analytics event
		Analytics.CustomEvent("BHint Activated:", new Dictionary<string, object>
		{
			{ "name", screenName }
		});
	}

	/// <summary>
	/// The hint index is the last id segment, e.g. "Pic Hint Activated:Lobby:2". Firebase uses
	/// PicHintActivated, and Unity stores the screen under name next to hintIndex.
	/// </summary>
	public void SendPicHIntActivated(string screenName, int hintIndex)
	{
		GameAnalytics.NewDesignEvent("Pic Hint Activated:" + screenName + ":" + hintIndex, 1f);

		Parameter[] AnalyticsParameters = 
		{
			new Parameter("screenName", screenName),
			new Parameter("hintIndex", hintIndex)
		};
		FirebaseAnalytics.LogEvent("PicHintActivated", AnalyticsParameters);

		// send Unity own analytics event
		Analytics.CustomEvent("Pic Hint Activated:", new Dictionary<string, object>
		{
			{"hintIndex", hintIndex},
			{ "name", screenName }
		});
	}

	/// <summary>
	/// The error text is part of the GameAnalytics id, so each distinct message becomes a separate
	/// event there; Firebase and Unity carry it as the errorStr parameter under one event name.
	/// </summary>
	public void SendErrorReport(string errorStr)
	{
		GameAnalytics.NewDesignEvent("ErrorReport:" + errorStr, 1f);

		Parameter[] AnalyticsParameters = 
		{
			new Parameter("errorStr", errorStr)
		};
		FirebaseAnalytics.LogEvent("ErrorReport", AnalyticsParameters);

		// send Unity own analytics event
		Analytics.CustomEvent("ErrorReport:", new Dictionary<string, object>
		{
			{ "errorStr", errorStr }
		});
	}

	/// <summary>
	/// Id order is try, level, result: the third try at level 2, lost, gives
	/// BossGameStat:3:2:False.
	/// </summary>
	public void SendBossGameStat(int tryIndex, int level, bool result)
	{
		GameAnalytics.NewDesignEvent("BossGameStat:" + tryIndex + ":" + level + ":" + result, 1f);

		Parameter[] AnalyticsParameters = 
		{
			new Parameter("tryIndex", tryIndex),
			new Parameter("level", level),
			new Parameter("result", result.ToString())
		};
		FirebaseAnalytics.LogEvent("BossGameStat", AnalyticsParameters);

		// send Unity own analytics event
		Analytics.CustomEvent("BossGameStat:", new Dictionary<string, object>
		{
			{ "tryIndex", tryIndex },
			{ "level", level },
			{ "result", result }
		});
	}

	/// <summary>
	/// The share index comes before the result, e.g. ShareResult:1:True. Firebase gets the result
	/// as text, and Unity gets the bool.
	/// </summary>
	public void SendFBShareResult(int shareIndex, bool result)
	{
		GameAnalytics.NewDesignEvent("ShareResult:" + shareIndex + ":" + result, 1f);

		Parameter[] AnalyticsParameters = 
		{
			new Parameter("shareIndex", shareIndex),
			new Parameter("result", result.ToString())
		};
		FirebaseAnalytics.LogEvent("ShareResult", AnalyticsParameters);

		// send Unity own analytics event
		Analytics.CustomEvent("ShareResult:", new Dictionary<string, object>
		{
			{ "shareIndex", shareIndex },
			{ "result", result }
		});
	}

	/// <summary>
	/// The result follows two colons in the GameAnalytics id, e.g. FBConnectResults::True. Firebase
	/// uses FBConnectResults, and Unity uses the same name with a trailing colon.
	/// </summary>
	public void SendFBConnectResult(bool result)
	{
		GameAnalytics.NewDesignEvent("FBConnectResults::" + result, 1f);

		Parameter[] AnalyticsParameters = 
		{
			new Parameter("result", result.ToString())
		};
		FirebaseAnalytics.LogEvent("FBConnectResults", AnalyticsParameters);

		// send Unity own analytics event
		Analytics.CustomEvent("FBConnectResults:", new Dictionary<string, object>
		{
			{ "result", result }
		});
	}
	#endregion
	#endregion
}
