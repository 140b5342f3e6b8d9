// Stand-in only (no Unity counterpart): the engine's frame loop and lifecycle, driven by the host program or the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class EngineHost
	{
		public const float FrameTime = 1f / 30f;
		// Prefab builders by Resources path: they fill each instance of that prefab (a live object) as the prefab would.
		public static readonly Dictionary<string, Action<GameObject>> Prefabs = new Dictionary<string, Action<GameObject>>();
		// Exceptions the scripts threw inside engine callbacks (logged, as the engine does, and kept here for the tests).
		public static readonly List<Exception> Exceptions = new List<Exception>();

		internal sealed class Invocation { public MonoBehaviour Owner; public string Method; public double Time; }
		internal static readonly List<GameObject> Objects = new List<GameObject>();
		internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> Invokes = new List<Invocation>();
		static readonly List<Object> sToDestroy = new List<Object>();
		static readonly Dictionary<(Type, string), MethodInfo> sMethods = new Dictionary<(Type, string), MethodInfo>();
		internal static double Clock;
		internal static int Frame;

		// One frame: Start, Update, Invokes, coroutines, end of frame (scene load, destruction).
		public static void Step(float seconds = FrameTime)
		{
			Frame++;
			Input.BeginFrame();
			Time.deltaTime = seconds * Time.timeScale;
			Clock += Time.deltaTime;
			Time.time = (float)Clock;
			for (bool any = true; any;)
			{
				any = false;
				foreach (MonoBehaviour m in Behaviours())
					if (!m.mStarted && m.mAwoken && Running(m)) { m.mStarted = true; any = true; Call(m, "Start"); }
			}
			foreach (MonoBehaviour m in Behaviours()) if (m.mStarted && Running(m)) Call(m, "Update");
			foreach (Invocation i in Invokes.ToArray())
				if (Invokes.Contains(i) && i.Time <= Clock + 1e-5)
				{
					Invokes.Remove(i);
					if (i.Owner == null) continue;
					MethodInfo m = Method(i.Owner.GetType(), i.Method);
					if (m == null) Console.WriteLine("Trying to Invoke method: " + i.Owner.GetType().Name + "." + i.Method + " couldn't be called.");
					else Invoke(i.Owner, m, null);
				}
			foreach (Coroutine c in Coroutines.ToArray()) if (!c.mDone && c.mFrame != Frame && c.Ready()) c.Advance();
			foreach (Coroutine c in Coroutines.ToArray())
				if (!c.mDone && c.mWait is WaitForEndOfFrame && c.mEndFrame != Frame) { c.mEndFrame = Frame; c.Advance(); }
			SceneManager.EndOfFrame();
			while (sToDestroy.Count > 0)
			{
				Object o = sToDestroy[0];
				sToDestroy.RemoveAt(0);
				DestroyNow(o);
			}
			Input.EndFrame();
		}

		// Frames of FrameTime until that much frame time has passed (counted unscaled, so a paused game still runs frames).
		public static void Run(float seconds)
		{
			for (int n = Math.Max(1, (int)Math.Round(seconds / FrameTime)); n > 0; n--) Step();
		}

		// Destroys everything without callbacks and sets the engine back to its start.
		public static void Reset()
		{
			foreach (GameObject g in Objects.ToArray())
			{
				foreach (Component c in g.mComponents) c.mDestroyed = true;
				g.mDestroyed = true;
			}
			Objects.Clear(); Coroutines.Clear(); Invokes.Clear(); sToDestroy.Clear(); Exceptions.Clear();
			Clock = 0; Frame = 0;
			Time.time = 0; Time.deltaTime = 0; Time.timeScale = 1;
			Input.Clear();
			SceneManager.Clear();
			PlayerPrefs.Reload();
		}

		// The EventSystem's part of a click: the object's EventTrigger entries (down, click, up), then its Button's onClick.
		public static void Click(GameObject go)
		{
			// Entries run in the order down, click, up, all in one call, while Unity's input
			// module sends down on press and sends up before click on release.
			foreach (EventTriggerType type in new[] { EventTriggerType.PointerDown, EventTriggerType.PointerClick, EventTriggerType.PointerUp })
				foreach (Component c in go.mComponents.ToArray())
				{
					EventTrigger trigger = c as EventTrigger;
					if (trigger == null || !go.activeInHierarchy || !trigger.enabled) continue;
					foreach (EventTrigger.Entry entry in trigger.triggers.ToArray())
						if (entry.eventID == type && entry.callback != null)
							Guard(() => entry.callback.Invoke(new PointerEventData { pointerPress = go, pointerEnter = go, position = Input.mousePosition }));
				}
			Button button;
			if (go.activeInHierarchy && go.TryGet(out button) && button.enabled && button.interactable) Guard(button.onClick.Invoke);
		}

		// The key is down (and held) during the next frame, and up the frame after. KeyCode.Mouse0.. stand for the mouse buttons.
		public static void PressKey(KeyCode key) { Input.sPressed.Add(key); }
		public static void SetMouse(Vector3 position) { Input.mousePosition = position; }

		internal static void Report(Exception e)
		{
			Exceptions.Add(e);
			// Only the first line of the stack trace is printed, while Unity logs the whole trace.
			string where = (e.StackTrace ?? "").Split('\n')[0].Trim();
			Console.WriteLine(e.GetType().Name + ": " + e.Message + (where.Length > 0 ? " (" + where + ")" : ""));
		}
		static void Guard(Action a) { try { a(); } catch (Exception e) { Report(e); } }

		internal static MethodInfo Method(Type type, string name)
		{
			MethodInfo m;
			if (sMethods.TryGetValue((type, name), out m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(Component); t = t.BaseType)
				m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			return sMethods[(type, name)] = m;
		}
		internal static object Invoke(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Report(e.InnerException); return null; }
			catch (ArgumentException e) { Report(e); return null; }
		}
		static void Call(MonoBehaviour b, string name)
		{
			MethodInfo m = Method(b.GetType(), name);
			if (m == null) return;
			IEnumerator routine = Invoke(b, m, null) as IEnumerator;
			if (routine != null) b.StartCoroutine(routine);
		}

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject g in Objects.ToArray())
				foreach (Component c in g.mComponents) if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
			return list;
		}
		static bool Running(MonoBehaviour m) { return !m.mDestroyed && m.enabled && m.gameObject.activeInHierarchy; }

		// A behaviour whose object is (now) active in the hierarchy: Awake once, then OnEnable if enabled.
		internal static void Activate(MonoBehaviour b)
		{
			if (!b.mAwoken) { b.mAwoken = true; Call(b, "Awake"); }
			if (b.enabled && Running(b)) Call(b, "OnEnable");
		}
		static void Deactivate(MonoBehaviour b)
		{
			if (b.mAwoken && b.enabled) Call(b, "OnDisable");
			foreach (Coroutine c in Coroutines.ToArray()) if (c.mOwner == b) c.Stop(); // Invokes go on while inactive, as in Unity
		}
		static void Halt(MonoBehaviour b)
		{
			foreach (Coroutine c in Coroutines.ToArray()) if (c.mOwner == b) c.Stop();
			Invokes.RemoveAll(i => i.Owner == b);
		}

		internal static void ActivationChanged(GameObject g, bool active)
		{
			foreach (Component c in g.mComponents.ToArray())
			{
				if (!(c is MonoBehaviour) || c.mDestroyed) continue;
				if (active) Activate((MonoBehaviour)c); else Deactivate((MonoBehaviour)c);
			}
			foreach (Transform child in g.transform.mChildren.ToArray())
				if (child.gameObject.mActive) ActivationChanged(child.gameObject, active);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour m = b as MonoBehaviour;
			if (m == null || !m.mAwoken || !b.gameObject.activeInHierarchy) return;
			Call(m, b.enabled ? "OnEnable" : "OnDisable");
		}

		internal static void MarkDestroy(Object o)
		{
			// Destroying a Transform or an object that is not live (a prefab template) is ignored
			// here, while Unity refuses both and logs an error.
			if ((o is GameObject && ((GameObject)o).mLive) || (o is Component && !(o is Transform)))
				if (o != null && !sToDestroy.Contains(o)) sToDestroy.Add(o);
		}

		internal static void DestroyNow(Object o)
		{
			if (o.mDestroyed) return;
			GameObject g = o as GameObject;
			if (g == null)
			{
				Component c = (Component)o;
				if (c is MonoBehaviour) Finish((MonoBehaviour)c, c.gameObject.activeInHierarchy);
				c.gameObject.mComponents.Remove(c);
				c.mDestroyed = true;
				return;
			}
			bool active = g.activeInHierarchy;
			g.transform.Attach(null);
			DestroyTree(g, active);
		}
		static void DestroyTree(GameObject g, bool active)
		{
			foreach (Component c in g.mComponents.ToArray())
			{
				if (c is MonoBehaviour && !c.mDestroyed) Finish((MonoBehaviour)c, active);
				c.mDestroyed = true;
			}
			g.mDestroyed = true;
			Objects.Remove(g);
			foreach (Transform child in g.transform.mChildren.ToArray()) DestroyTree(child.gameObject, active && child.gameObject.mActive);
		}
		static void Finish(MonoBehaviour b, bool active)
		{
			if (active && b.enabled && b.mAwoken) Call(b, "OnDisable");
			if (b.mAwoken) Call(b, "OnDestroy");
			Halt(b);
		}

		// Instantiate: a prefab template gives a new live object its builder fills; a live object is cloned with its children and components.
		internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
		{
			Component comp = original as Component;
			if (comp != null)
			{
				GameObject g = (GameObject)Instantiate(comp.gameObject, parent, worldPositionStays);
				return g.mComponents[comp.gameObject.mComponents.IndexOf(comp)];
			}
			GameObject source = original as GameObject;
			// Any other object comes back as the same instance, while Unity returns a copy.
			if (source == null) return original;
			GameObject clone;
			if (!source.mLive)
			{
				clone = new GameObject(source.name + "(Clone)");
				if (parent != null) clone.transform.SetParent(parent, worldPositionStays);
				Action<GameObject> builder;
				// With no builder registered for the path, the clone stays an empty object, while
				// Unity copies the prefab's contents.
				if (source.mPrefabPath != null && Prefabs.TryGetValue(source.mPrefabPath, out builder)) builder(clone);
				return clone;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			clone = CloneTree(source, map);
			clone.name = source.name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map, 0);
			if (parent != null) { Vector3 world = clone.transform.position; clone.transform.Attach(parent); if (worldPositionStays) clone.transform.position = world; }
			if (clone.activeInHierarchy) ActivationChanged(clone, true);
			return clone;
		}
		static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
		{
			GameObject clone = new GameObject(source.name) { tag = source.tag };
			clone.mActive = source.mActive;
			map[source] = clone;
			Transform st = source.transform, ct = clone.transform;
			map[st] = ct;
			// Only local position, scale, the stored euler angles and size delta are copied here,
			// while Unity copies every serialized transform property.
			ct.localPosition = st.localPosition; ct.localScale = st.localScale; ct.mEuler = st.mEuler;
			((RectTransform)ct).sizeDelta = ((RectTransform)st).sizeDelta;
			foreach (Component c in source.mComponents)
			{
				if (c is Transform) continue;
				Component n = clone.AddRaw(c.GetType());
				if (c is Behaviour) ((Behaviour)n).enabled = ((Behaviour)c).enabled;
				map[c] = n;
			}
			foreach (Transform child in st.mChildren) CloneTree(child.gameObject, map).transform.Attach(ct);
			return clone;
		}

		// Copies what the engine would serialize: public and [SerializeField] fields of serializable types (all fields of the stand-ins' own components).
		static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
		{
			for (Type t = from.GetType(); t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool own = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (own ? !typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsInitOnly
						: (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && Serializable(f.FieldType))
						f.SetValue(to, Copy(f.GetValue(from), map, depth + 1));
			}
		}
		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(t)) return true;
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (t.Assembly == typeof(Object).Assembly) return t.IsValueType;
			return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
		}
		static object Copy(object v, Dictionary<object, object> map, int depth)
		{
			object mapped;
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			// A cloned UnityEvent comes out with no listeners here, while Unity copies its
			// persistent (inspector-set) listeners to the clone.
			if (v is UnityEngine.Events.UnityEventBase) return Activator.CreateInstance(v.GetType(), true);
			// Past this nesting the clone shares the original's object, while Unity copies
			// serializable class fields by value, so clones do not share them.
			if (depth > 8) return v;
			Array a = v as Array;
			if (a != null)
			{
				Array b = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) b.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
				return b;
			}
			if (v is IList && v.GetType().IsGenericType)
			{
				IList n = (IList)Activator.CreateInstance(v.GetType());
				foreach (object x in (IList)v) n.Add(Copy(x, map, depth + 1));
				return n;
			}
			if (v.GetType().IsValueType) return v;
			Type t = v.GetType();
			object o = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(v, o, map, depth);
			return o;
		}
	}
}
