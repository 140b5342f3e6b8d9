// Stand-in for Unity's Resources and asset types (UnityEngine): text assets read from the build output's Resources folder; prefabs, sprites and clips as blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<(Type, string), Object> sCache = new Dictionary<(Type, string), Object>();
		static readonly Dictionary<Type, string[]> sExtensions = new Dictionary<Type, string[]>
		{
			{ typeof(TextAsset), new[] { ".xml", ".txt", ".json", ".bytes" } },
			{ typeof(AudioClip), new[] { ".wav", ".ogg", ".mp3" } },
			{ typeof(Sprite), new[] { ".png", ".jpg" } },
		};
		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		static string TextFile(string path)
		{
			foreach (string ext in sExtensions[typeof(TextAsset)])
				if (File.Exists(Path.Combine(Root, path + ext))) return Path.Combine(Root, path + ext);
			return null;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			string file = TextFile(path);
			// A missing prefab, sprite or clip still loads as a blank asset here, where Unity
			// returns null.
			Type type = systemTypeInstance == typeof(Object) ? (file != null ? typeof(TextAsset) : typeof(GameObject)) : systemTypeInstance;
			Object asset;
			if (sCache.TryGetValue((type, path), out asset)) return asset;
			if (type == typeof(TextAsset))
				asset = file == null ? null : new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
			else if (type == typeof(GameObject))
				asset = new GameObject(Path.GetFileName(path), false) { mPrefabPath = path };
			else if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && !typeof(Component).IsAssignableFrom(type))
			{
				asset = (Object)Activator.CreateInstance(type, true);
				asset.name = path;
			}
			if (asset != null) sCache[(type, path)] = asset;
			return asset;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> found = new List<T>();
			string[] extensions;
			string dir = Path.Combine(Root, path);
			if (sExtensions.TryGetValue(typeof(T), out extensions) && Directory.Exists(dir))
				foreach (string file in Directory.GetFiles(dir))
					if (Array.IndexOf(extensions, Path.GetExtension(file)) >= 0)
					{
						T asset = Load<T>(path + "/" + Path.GetFileNameWithoutExtension(file));
						if (asset != null) found.Add(asset);
					}
			return found.ToArray();
		}

		/// <summary>
		/// Does nothing, and the asset stays cached; Unity unloads it from memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; }
	}

	public class Texture2D : Object { }

	public sealed class Sprite : Object
	{
		public Rect rect { get; private set; }
		public Texture2D texture { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return new Sprite { texture = texture, rect = rect }; }
	}

	public sealed class AudioClip : Object { }
}
