// Stand-in for Unity's Transform, RectTransform and RectTransformUtility (UnityEngine): parent/children in order, plain position/rotation/scale values (no matrix math).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform mParent;
		internal readonly List<Transform> mChildren = new List<Transform>();
		internal Vector3 mEuler;
		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent { get { return mParent; } set { SetParent(value, true); } }
		internal Transform root { get { return mParent == null ? this : mParent.root; } }
		public int childCount { get { return mChildren.Count; } }
		public Transform GetChild(int index) { return mChildren[index]; }
		public IEnumerator GetEnumerator() { return mChildren.ToArray().GetEnumerator(); }
		public Transform Find(string n)
		{
			// Only direct children are matched, by exact name, so a slash path that Unity's Find
			// would follow gives null here.
			foreach (Transform child in mChildren) if (child.name == n) return child;
			return null;
		}

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			bool was = gameObject.activeInHierarchy;
			Vector3 world = position;
			Vector3 euler = eulerAngles;
			Attach(p);
			if (worldPositionStays) { position = world; eulerAngles = euler; }
			if (was != gameObject.activeInHierarchy) EngineHost.ActivationChanged(gameObject, !was);
		}
		internal void Attach(Transform p)
		{
			if (mParent != null) mParent.mChildren.Remove(this);
			mParent = p;
			if (p != null) p.mChildren.Add(this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetSiblingIndex(int index)
		{
			if (mParent == null) return;
			List<Transform> list = mParent.mChildren;
			list.Remove(this);
			list.Insert(System.Math.Max(0, System.Math.Min(index, list.Count)), this);
		}

		public Vector3 position
		{
			// World position only adds the parents' positions and ignores their rotation and
			// scale, unlike Unity, which applies the full parent transform.
			get { return mParent == null ? localPosition : mParent.position + localPosition; }
			set { localPosition = mParent == null ? value : value - mParent.position; }
		}
		public Vector3 localEulerAngles { get { return mEuler; } set { mEuler = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z)); } }
		public Vector3 eulerAngles
		{
			// World angles add the Euler components of each parent, where Unity composes rotations
			// as quaternions.
			get { return mParent == null ? mEuler : Sum(mParent.eulerAngles, mEuler); }
			set { localEulerAngles = mParent == null ? value : value - mParent.eulerAngles; }
		}
		public Quaternion localRotation { get { return Quaternion.Euler(mEuler); } set { localEulerAngles = value.eulerAngles; } }
		public Quaternion rotation { get { return Quaternion.Euler(eulerAngles); } set { eulerAngles = value.eulerAngles; } }
		public void Rotate(Vector3 eulers) { localEulerAngles = mEuler + eulers; }
		public void Rotate(Vector3 axis, float angle) { Rotate(axis * angle); }
		public void Translate(Vector3 translation) { localPosition += translation; }

		static float Wrap(float a) { a %= 360f; return a < 0 ? a + 360f : a; }
		static Vector3 Sum(Vector3 a, Vector3 b) { return new Vector3(Wrap(a.x + b.x), Wrap(a.y + b.y), Wrap(a.z + b.z)); }
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
		public Rect rect { get { return new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y); } }
	}

	public static class RectTransformUtility
	{
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = screenPoint - (Vector2)rect.position;
			return true;
		}
	}
}
