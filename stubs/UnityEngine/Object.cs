// Stand-in for Unity's Object base class and inspector attributes (UnityEngine): names, fake null after Destroy, Instantiate/Destroy/DontDestroyOnLoad/FindObjectOfType.
using System;

namespace UnityEngine
{
	public class Object
	{
		string mName;
		internal bool mDestroyed;

		public string name
		{
			get { Component c = this as Component; return c != null ? c.gameObject.name : mName; }
			set { Component c = this as Component; if (c != null) c.gameObject.name = value; else mName = value; }
		}

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.mDestroyed; }
		public static bool operator ==(Object a, Object b) { return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		/// <summary>
		/// Compares references only, so a destroyed object does not equal null through Equals here,
		/// unlike Unity, where Equals follows the same destroyed-is-null rule as ==.
		/// </summary>
		public override bool Equals(object other) { return ReferenceEquals(this, other); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { EngineHost.MarkDestroy(obj); }
		public static void DontDestroyOnLoad(Object obj) { GameObject g = obj as GameObject ?? (obj as Component)?.gameObject; if (g != null) g.transform.root.gameObject.mKeep = true; }
		public static Object Instantiate(Object original) { return EngineHost.Instantiate(original, null, true); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return EngineHost.Instantiate(original, parent, instantiateInWorldSpace); }
		public static T Instantiate<T>(T original) where T : Object { return (T)EngineHost.Instantiate(original, null, true); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject g in EngineHost.Objects.ToArray())
				if (g.activeInHierarchy)
					foreach (Component c in g.mComponents)
						if (type.IsInstanceOfType(c)) return c;
			return null;
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
}
