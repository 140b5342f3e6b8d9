// Stand-in for Unity's MonoBehaviour and coroutine yield types (UnityEngine): coroutines, Invoke, and the yield instructions the frame loop understands.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool mAwoken, mStarted;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				// Writes to the console instead of logging an error through Debug as Unity does;
				// the null return matches Unity.
				Console.WriteLine("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine);
			EngineHost.Coroutines.Add(c);
			c.Advance();
			return c;
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in EngineHost.Coroutines.ToArray()) if (c.mOwner == this && c.mRoot == routine) c.Stop();
		}
		public void Invoke(string methodName, float time) { EngineHost.Invokes.Add(new EngineHost.Invocation { Owner = this, Method = methodName, Time = EngineHost.Clock + time }); }
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal readonly float mSeconds; public WaitForSeconds(float seconds) { mSeconds = seconds; } }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public class AsyncOperation : YieldInstruction { public bool isDone { get; internal set; } }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour mOwner;
		internal readonly IEnumerator mRoot;
		readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
		internal object mWait;
		internal double mUntil;
		internal int mFrame = -1, mEndFrame = -1;
		internal bool mDone;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { mOwner = owner; mRoot = routine; mStack.Push(routine); }
		internal void Stop() { mDone = true; EngineHost.Coroutines.Remove(this); }
		// A routine that ran to its end resumes, at once, the routines that were waiting for it.
		void Finish()
		{
			Stop();
			foreach (Coroutine c in EngineHost.Coroutines.ToArray()) if (c.mWait == this && !c.mDone) c.Advance();
		}

		internal bool Ready()
		{
			if (mWait is WaitForSeconds) return EngineHost.Clock >= mUntil - 1e-5;
			if (mWait is Coroutine) return ((Coroutine)mWait).mDone;
			if (mWait is AsyncOperation) return ((AsyncOperation)mWait).isDone;
			return !(mWait is WaitForEndOfFrame);
		}

		// Runs the routine (and the nested routines it yields) up to its next wait.
		internal void Advance()
		{
			mFrame = EngineHost.Frame;
			while (!mDone)
			{
				if (mStack.Count == 0) { Finish(); return; }
				IEnumerator e = mStack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { EngineHost.Report(ex); Stop(); return; }
				if (mDone) return;
				if (!more) { mStack.Pop(); continue; }
				object y = e.Current;
				if (y is IEnumerator) { mStack.Push((IEnumerator)y); continue; }
				if (y is Coroutine && ((Coroutine)y).mDone) continue;
				mWait = y;
				if (y is WaitForSeconds) mUntil = EngineHost.Clock + ((WaitForSeconds)y).mSeconds;
				return;
			}
		}
	}
}
