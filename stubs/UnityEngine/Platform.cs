// Stand-in for Unity's platform services (UnityEngine): Debug, Application, PlayerPrefs, Time, Input, Screen, SystemInfo, JsonUtility, GUI, WWW and their enums.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message == null ? "Null" : message.ToString()); }
		/// <summary>
		/// Warnings and errors go to standard output exactly like Log, with no severity marker;
		/// Unity's console keeps them apart.
		/// </summary>
		public static void LogWarning(object message) { Log(message); }
		public static void LogError(object message) { Log(message); }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
	public enum SystemLanguage { Arabic = 1, Chinese = 6, Dutch = 9, English = 10, French = 14, German = 15, Hebrew = 18, Italian = 21, Japanese = 22, Korean = 23, Portuguese = 28, Russian = 30, Spanish = 34, Turkish = 37, Unknown = 42 }

	public static class Application
	{
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				// The folder comes from an environment variable or the working directory, not from
				// Unity's per-company, per-product location.
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
				Directory.CreateDirectory(path);
				return path;
			}
		}
		/// <summary>
		/// Platform, language and version are fixed values here, whatever the host machine is.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static string version { get { return "1.0"; } }
		/// <summary>
		/// Only prints the request; Unity opens the URL or quits the player.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
		public static void Quit() { Console.WriteLine("Quit"); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> sValues;
		static string File { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }
		static Dictionary<string, string> Values
		{
			get
			{
				if (sValues == null)
					sValues = System.IO.File.Exists(File) ? JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, string>();
				return sValues;
			}
		}
		internal static void Reload() { sValues = null; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static string GetString(string key) { string v; return Values.TryGetValue(key, out v) ? v : ""; }
		/// <summary>
		/// Each set writes the whole file at once, whereas Unity defers writing to disk until Save
		/// or quit.
		/// </summary>
		public static void SetString(string key, string value) { Values[key] = value; Save(); }
		public static void Save() { System.IO.File.WriteAllText(File, JsonSerializer.Serialize(Values)); }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float timeScale { get; set; } = 1f;
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		Mouse0 = 323, Mouse1, Mouse2,
	}

	public static class Input
	{
		internal static HashSet<KeyCode> sPressed = new HashSet<KeyCode>();
		static HashSet<KeyCode> sDown = new HashSet<KeyCode>(), sUp = new HashSet<KeyCode>(), sReleasing = new HashSet<KeyCode>();
		public static Vector3 mousePosition { get; internal set; }
		/// <summary>
		/// True only in the frame the key went down, unlike Unity, where GetKey stays true for as
		/// long as the key is held.
		/// </summary>
		public static bool GetKey(KeyCode key) { return sDown.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return sDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return sUp.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
		internal static void BeginFrame() { sDown = sPressed; sUp = sReleasing; sReleasing = new HashSet<KeyCode>(sPressed); sPressed = new HashSet<KeyCode>(); }
		internal static void EndFrame() { sDown = new HashSet<KeyCode>(); sUp = new HashSet<KeyCode>(); }
		internal static void Clear() { sPressed.Clear(); sReleasing.Clear(); EndFrame(); mousePosition = Vector3.zero; }
	}

	public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4, AutoRotation = 5 }
	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class Screen
	{
		/// <summary>
		/// A fixed 1920x1080 screen, whatever the display.
		/// </summary>
		public static int width { get { return 1920; } }
		public static int height { get { return 1080; } }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Landscape;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get { return Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant(); }
		}
	}

	public static class JsonUtility
	{
		/// <summary>
		/// System.Text.Json also writes public properties, which Unity's JsonUtility leaves out.
		/// </summary>
		public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), new JsonSerializerOptions { IncludeFields = true }); }
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public class GUIStyleState { public Color textColor; }
	public class GUIStyle
	{
		public TextAnchor alignment;
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
	}
	/// <summary>
	/// Draws nothing in this stub.
	/// </summary>
	public static class GUI { public static void Label(Rect position, string text, GUIStyle style) { } }

	// A real HTTP GET, started in the background.
	public class WWW : CustomYieldInstruction
	{
		readonly Task<string> mRequest;
		public WWW(string url) { mRequest = new HttpClient().GetStringAsync(url); }
		public bool isDone { get { return mRequest.IsCompleted; } }
		public string text { get { return mRequest.IsCompletedSuccessfully ? mRequest.Result : ""; } }
		public string error { get { return mRequest.IsFaulted ? mRequest.Exception.InnerException.Message : null; } }
		public override bool keepWaiting { get { return !isDone; } }
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
	}
}
