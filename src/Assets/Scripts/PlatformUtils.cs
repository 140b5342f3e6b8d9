using UnityEngine;

public static class PlatformUtils
{
	// The package name of the store app that installed the game (Android only); "" elsewhere.
	public static string getAndroidInstallerName()
	{
		string installerName = "";
#if UNITY_ANDROID && !UNITY_EDITOR
		using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject packageManager = activity.Call<AndroidJavaObject>("getPackageManager");
			installerName = packageManager.Call<string>("getInstallerPackageName", activity.Call<string>("getPackageName"));
		}
#endif
		return installerName ?? "";
	}
}
