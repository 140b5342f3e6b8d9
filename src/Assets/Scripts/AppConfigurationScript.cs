/*
 * Gathers game-wide settings in one place: two flags that can change while the game runs, timing
 * values, counts and music volumes, and fixed text values such as the default language, along with
 * a data version number.
 */
using UnityEngine;

/// <summary>
/// Every member is static or const, so it is read through the class name and never needs an
/// instance.
/// </summary>
public class AppConfigurationScript
{
	/// <summary>
	/// Unlike the constants below, these two flags are plain static fields, so a change made at run
	/// time is seen by every reader.
	/// </summary>
	public static bool SHOW_UI_MARKS = false;
	public static bool DEV_SETTINGS_VISIBLE = false;

	public const float UI_MARKS_ALPHA = 0.4f;
	public const float BINOCULAR_HINT_SHOW_TIME = 3f;
	public const float HINTS_NOTICE_BLINK_TIME_SEC = 60f; // at least 5: HandleHintBlinking counts it in chunks of 5 seconds
	public const int MIN_TIME_FOR_PLAY_FB_EVENT_IN_SEC = 600;
	public const float HINT_ICONS_SHOW_TIME = 1f;
	public const float SETTINGS_FIRST_TIME_SHOW_TIME = 1.5f;
	public const float SCREEN11_WHEEL_SPIN_TIME = 3f;
	public const int ItemsManager_NumOfTimeToShowTheMessage = 3;
	public const int NUM_OF_RIDDLES_TO_PASS_IN_SCREEN7 = 3;
	/// <summary>
	/// Volumes run from 0 to 1: full when the music is on, and 0.3 when it is off.
	/// </summary>
	public const float DesertChapterMusicOnVolume = 1f;
	public const float DesertChapterMusicOffVolume = 0.3f;

	public const string DefaultLanguage = "English";
	public const int DBVersion = 11;
	public const string SCREEN_SIZE_MAX = "office-quest-save-secret"; // the save file's AES secret

	public const string FACEBOOK_LIKE_URL = "https://www.facebook.com/theofficequest";
	public const string FB_APP_LINK_URL = "https://fb.me/theofficequest";
	public const string FB_APP_INVITE_PIC_URL = "https://www.theofficequest.com/invite.png";
	public const string LICENCE_AGREEMENT_URL = "https://www.theofficequest.com/license";
	public const string PRIVACY_POLICY_UTL = "https://www.theofficequest.com/privacy";
	public const string RATE_US_ANDROID_URL = "market://details?id=com.theofficequest";
	public const string AMAZON_STORE_URL = "amzn://apps/android?p=com.theofficequest";
	public const string CONTACT_US_EMAIL = "contact@theofficequest.com";
	public const string SUPPOT_EMAIL = "support@theofficequest.com";
	public const string FirebaseFunctionsBaseURL = "https://localhost/";
}
