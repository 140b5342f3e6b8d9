// Stand-in for Unity's scene management (UnityEngine.SceneManagement): loading "SceneN" destroys what is not kept, makes it active and raises sceneLoaded for the host to fill.
using System.Text.RegularExpressions;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
		public string name { get; private set; }
		public int buildIndex { get; private set; }
	}

	public static class SceneManager
	{
		static Scene sActive = new Scene("", -1);
		static string sPending;
		static LoadSceneMode sPendingMode;
		static AsyncOperation sPendingOperation;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene() { return sActive; }
		public static void LoadScene(string sceneName) { Load(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			sPending = sceneName;
			sPendingMode = mode;
			return sPendingOperation = new AsyncOperation();
		}

		static void Load(string sceneName, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
				foreach (GameObject g in EngineHost.Objects.ToArray())
					if (g.transform.parent == null && !g.mKeep) EngineHost.DestroyNow(g);
			Match m = Regex.Match(sceneName, @"^Scene(\d+)$");
			// buildIndex is derived from the name, so "Scene3" gives 2 and any other name gives
			// -1, unlike Unity, which reads it from the build settings.
			sActive = new Scene(sceneName, m.Success ? int.Parse(m.Groups[1].Value) - 1 : -1);
			if (sceneLoaded != null) sceneLoaded(sActive, mode);
		}

		internal static void EndOfFrame()
		{
			if (sPending == null) return;
			string name = sPending;
			AsyncOperation op = sPendingOperation;
			sPending = null;
			Load(name, sPendingMode);
			op.isDone = true;
		}

		internal static void Clear() { sActive = new Scene("", -1); sPending = null; sceneLoaded = null; }
	}
}
