/*
 * Holds the game's fixed settings as public static fields: the reference screen size, deep-link
 * strings, a database URL, in-app purchase product ids, store links and hint counts per bundle
 * tier. Nothing needs an instance; callers read the fields straight from the class. The fields are
 * not readonly, so any code can reassign them at runtime.
 */
using UnityEngine;


public class Constants 
{
	public Constants ()
	{

	}

	/// <summary>
	/// Pairs the two hint counts for one bundle tier. The constructor copies its two arguments into
	/// the fields in the same order.
	/// </summary>
	public class HappyBundle
	{
		public int bHintCount;
		public int picHintCount;

		public HappyBundle(int pbHintCount, int ppicHintCount)
		{
			bHintCount = pbHintCount;
			picHintCount = ppicHintCount;
		}
	}

	/// <summary>
	/// Reference resolution is 1280 by 720, a 16:9 landscape layout.
	/// </summary>
	public static float SCREEN_WIDTH = 1280;
	public static float SCREEN_HEIGHT = 720;

	public static string DEEP_LINK_PART2 = "theofficequest://active/2";
	public static string DEEP_LINK_PART2_DISCOUNT = "theofficequest://active/3";
	public static string DEEP_LINK_PART3_DISCOUNT = "theofficequest://active/4";


	public static string FIREBASE_DATABASE_URL = "https://sample-project.example/";

	/// <summary>
	/// Product ids for in-app purchases. Each bundle and part two also has a variant whose id ends
	/// in "a".
	/// </summary>
	public static string IAP_HAPPY_BUNDLE1 = "happy_bundle_1";
	public static string IAP_HAPPY_BUNDLE1a = "happy_bundle_1a";
	public static string IAP_HAPPY_BUNDLE2 = "happy_bundle_2";
	public static string IAP_HAPPY_BUNDLE2a = "happy_bundle_2a";
	public static string IAP_HAPPY_BUNDLE3 = "happy_bundle_3";
	public static string IAP_HAPPY_BUNDLE3a = "happy_bundle_3a";
	public static string IAP_HAPPY_BUNDLE4 = "happy_bundle_4";
	public static string IAP_HAPPY_BUNDLE4a = "happy_bundle_4a";
	public static string IAP_HAPPY_BUNDLE5 = "happy_bundle_5";
	public static string IAP_HAPPY_BUNDLE5a = "happy_bundle_5a";
	public static string IAP_GAME_PART_2 = "game_part_2";
	public static string IAP_GAME_PART_2a = "game_part_2a";
	public static string IAP_GAME_PART_2_discount = "game_part_2_discount";
	/// <summary>
	/// The store id here is "game_part_3_3", so look it up through this constant, not by the
	/// field's name.
	/// </summary>
	public static string IAP_GAME_PART_3 = "game_part_3_3";
	public static string IAP_GAME_PART_3_discount = "game_part_3_discount";
	public static string IAP_GAME_BUNDLE_2_and_3 = "game_bundle_2_and_3";

	public static string[] MORE_GAMES_LINKS = new string[] {	"https://play.google.com/store/apps/details?id=com.example.moregames1",
																"https://play.google.com/store/apps/details?id=com.example.moregames2",
																"https://play.google.com/store/apps/details?id=com.example.moregames3",
																"https://play.google.com/store/apps/details?id=com.example.moregames4",
																"https://play.google.com/store/apps/details?id=com.example.moregames5"};

	/// <summary>
	/// Five tiers whose counts rise with each entry, from (10, 5) at index 0 to (260, 100) at index
	/// 4.
	/// </summary>
	public static HappyBundle[] HappyBundleSetB = {
		new HappyBundle(10, 5),
		new HappyBundle(23, 9),
		new HappyBundle(50, 20),
		new HappyBundle(120, 50),
		new HappyBundle(260, 100)
	};
}
