// Stand-in for DOTween's core (DG.Tweening): tweens and sequences driven by game time from a hidden
// "[DOTween]" object; a tween reaches its end value exactly when its duration has passed, then runs OnComplete.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum Ease { Linear, InBack, InElastic, InOutBack, InOutCubic, OutBack, OutCubic, OutElastic, OutExpo }

	public abstract class Tween
	{
		internal const float Eps = 1e-5f; // frame times summed in float may fall just short of a duration
		internal float delay, elapsed;
		internal int loops = 1, loopsDone;
		internal Ease ease = Ease.OutCubic;
		internal TweenCallback onComplete;
		internal bool started, done;

		// Advances by dt; returns the time left over once finished, or -1 while still running.
		internal float Advance(float dt)
		{
			if (done) return dt;
			if (Dropped()) { done = true; return dt; }
			elapsed += dt;
			if (elapsed < delay - Eps) return -1f;
			if (!started) { started = true; Begin(); }
			float left = Run(elapsed - delay);
			elapsed = delay;
			if (left < 0f) return -1f;
			Finish();
			return left;
		}

		internal void Finish()
		{
			done = true;
			onComplete?.Invoke();
		}

		internal virtual void Rewind() { elapsed = 0f; loopsDone = 0; done = false; }
		internal virtual bool Dropped() { return false; }
		internal abstract void Begin();
		// Runs dt of time after the delay; returns the time left over once all loops are done, or -1.
		internal abstract float Run(float dt);
		internal abstract void JumpToEnd();
	}

	public class Tweener : Tween
	{
		private readonly UnityEngine.Object mTarget;
		private readonly float mDuration;
		private readonly Func<Action<float>> mStart;
		private Action<float> mApply;
		private float mTime;

		// start captures the target's start value and returns a setter taking the eased progress (1 = end value).
		internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> start)
		{
			mTarget = target; mDuration = duration; mStart = start;
			DOTweenComponent.Add(this);
		}

		internal override bool Dropped() { return mTarget == null; }
		internal override void Begin() { mApply ??= mStart(); }
		internal override void Rewind() { base.Rewind(); mTime = 0f; }

		internal override float Run(float dt)
		{
			mTime += dt;
			while (mTime >= mDuration - Eps)
			{
				mApply(1f);
				mTime = Math.Max(0f, mTime - mDuration);
				if (++loopsDone == loops || mDuration <= 0f) return mTime;
			}
			mApply(Eased(ease, mTime / mDuration));
			return -1f;
		}

		internal override void JumpToEnd() { Begin(); mApply(1f); }

		private static float Eased(Ease e, float t)
		{
			switch (e)
			{
				case Ease.Linear: return t;
				case Ease.InBack: case Ease.InElastic: return t * t;
				case Ease.OutBack: case Ease.OutCubic: case Ease.OutElastic: case Ease.OutExpo: return t * (2f - t);
				default: return t * t * (3f - 2f * t);
			}
		}
	}

	public sealed class Sequence : Tween
	{
		internal readonly List<Tween> parts = new List<Tween>();
		private int mIndex;

		internal Sequence() { DOTweenComponent.Add(this); }

		internal override void Begin() { }
		internal override void Rewind() { base.Rewind(); mIndex = 0; foreach (Tween t in parts) t.Rewind(); }

		internal override float Run(float dt)
		{
			while (true)
			{
				if (mIndex == parts.Count)
				{
					if (++loopsDone == loops || parts.Count == 0) return dt;
					mIndex = 0;
					foreach (Tween t in parts) t.Rewind();
				}
				dt = parts[mIndex].Advance(dt);
				if (dt < 0f) return -1f;
				mIndex++;
			}
		}

		internal override void JumpToEnd()
		{
			for (; mIndex < parts.Count; mIndex++)
			{
				Tween t = parts[mIndex];
				if (t.done || t.Dropped()) continue;
				t.JumpToEnd();
				t.Finish();
			}
		}
	}

	public static class DOTween
	{
		public static Sequence Sequence() { return new Sequence(); }
	}
}

namespace DG.Tweening.Core
{
	// The hidden object's behaviour: advances every live top-level tween each frame.
	internal class DOTweenComponent : UnityEngine.MonoBehaviour
	{
		private static readonly List<Tween> sLive = new List<Tween>();
		private static DOTweenComponent sHost;
		private static bool sHostMade;

		internal static void Add(Tween t)
		{
			if (sHost == null)
			{
				if (sHostMade) sLive.Clear(); // the engine was reset: what ran before is gone
				UnityEngine.GameObject go = new UnityEngine.GameObject("[DOTween]");
				UnityEngine.Object.DontDestroyOnLoad(go);
				sHost = go.AddComponent<DOTweenComponent>();
				sHostMade = true;
			}
			sLive.Add(t);
		}

		internal static void Remove(Tween t) { sLive.Remove(t); }

		private void Update()
		{
			foreach (Tween t in sLive.ToArray())
				if (t.done || t.Advance(UnityEngine.Time.deltaTime) >= 0f) sLive.Remove(t);
		}
	}
}

namespace DG.Tweening.Plugins.Options { internal static class NamespaceMarker { } } // imported by the scripts; nothing in it is called
