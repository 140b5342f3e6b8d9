// Stand-in for Unity's GameObject, Component and Behaviour (UnityEngine): hierarchy objects holding components, with scene placeholders for what scenes would hold.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> mComponents = new List<Component>();
		internal bool mActive = true, mLive, mKeep;
		internal string mPrefabPath;
		readonly Transform mTransform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool live)
		{
			this.name = name;
			// Every GameObject here starts with a RectTransform, whereas in Unity an ordinary
			// GameObject gets a plain Transform.
			mTransform = new RectTransform();
			mTransform.mGameObject = this;
			mComponents.Add(mTransform);
			if (live) { mLive = true; EngineHost.Objects.Add(this); }
		}

		public Transform transform { get { return mTransform; } }
		public GameObject gameObject { get { return this; } }
		public string tag { get; set; } = "Untagged";
		public bool activeSelf { get { return mActive; } }
		public bool activeInHierarchy { get { return mLive && !mDestroyed && mActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (mActive == value) return;
			bool was = activeInHierarchy;
			mActive = value;
			if (was != activeInHierarchy) EngineHost.ActivationChanged(this, !was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			Component c = AddRaw(componentType);
			if (activeInHierarchy && c is MonoBehaviour) EngineHost.Activate((MonoBehaviour)c);
			return c;
		}
		internal Component AddRaw(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.mGameObject = this;
			mComponents.Add(c);
			return c;
		}

		internal bool TryGet<T>(out T found)
		{
			foreach (Component c in mComponents) if (c is T t) { found = t; return true; }
			found = default(T);
			return false;
		}

		// A scene object lacking T gets a blank T (as the scene would have held it); prefab templates and abstract types do not.
		internal T Placeholder<T>()
		{
			Type t = typeof(T);
			if (!mLive || mDestroyed || t.IsAbstract || t.IsInterface || !typeof(Component).IsAssignableFrom(t)) return default(T);
			return (T)(object)AddComponent(t);
		}

		/// <summary>
		/// Unlike Unity, which returns null when no component of type T is attached, this stub may
		/// add a new T and return it.
		/// </summary>
		public T GetComponent<T>() { T c; return TryGet(out c) ? c : Placeholder<T>(); }
		public T GetComponentInChildren<T>()
		{
			foreach (Component c in Walk(new List<Component>(), false)) if (c is T) return (T)(object)c;
			foreach (Component c in Walk(new List<Component>(), true)) if (c is T) return default(T);
			return Placeholder<T>();
		}
		public T[] GetComponentsInChildren<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in Walk(new List<Component>(), false)) if (c is T) found.Add((T)(object)c);
			return found.ToArray();
		}
		internal List<Component> Walk(List<Component> into, bool inactive)
		{
			if (!inactive && !activeInHierarchy) return into;
			into.AddRange(mComponents);
			foreach (Transform child in transform.mChildren.ToArray()) child.gameObject.Walk(into, inactive);
			return into;
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject g in EngineHost.Objects.ToArray())
			{
				if (g.transform.parent != null) continue;
				GameObject found = g.FindActive(name);
				if (found != null) return found;
			}
			// When no active object has the name, this stub creates and returns a new GameObject
			// with that name; Unity returns null.
			return new GameObject(name);
		}
		GameObject FindActive(string n)
		{
			if (!activeInHierarchy) return null;
			if (name == n) return this;
			foreach (Transform child in transform.mChildren)
			{
				GameObject found = child.gameObject.FindActive(n);
				if (found != null) return found;
			}
			return null;
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null); }
		public void SendMessage(string methodName, object value)
		{
			bool received = false;
			foreach (Component c in mComponents.ToArray())
			{
				for (Type t = c.GetType(); c is MonoBehaviour && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					MethodInfo best = null;
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == methodName && m.GetParameters().Length <= 1 && (best == null || (m.GetParameters().Length == 1) == (value != null)))
							best = m;
					if (best == null) continue;
					received = true;
					object[] args = null;
					if (best.GetParameters().Length == 1)
					{
						Type p = best.GetParameters()[0].ParameterType;
						args = new[] { value == null || p.IsInstanceOfType(value) ? value : Convert.ChangeType(value, p, System.Globalization.CultureInfo.InvariantCulture) };
					}
					EngineHost.Invoke(c, best, args);
					break;
				}
			}
			if (!received) Console.WriteLine("SendMessage " + methodName + " has no receiver!");
		}
	}

	public class Component : Object
	{
		internal GameObject mGameObject;
		public GameObject gameObject { get { return mGameObject; } }
		public Transform transform { get { return mGameObject.transform; } }
		public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return mGameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return mGameObject.GetComponentsInChildren<T>(); }
	}

	public class Behaviour : Component
	{
		bool mEnabled = true;
		public bool enabled
		{
			get { return mEnabled; }
			set { if (mEnabled == value) return; mEnabled = value; EngineHost.EnabledChanged(this); }
		}
	}
}
