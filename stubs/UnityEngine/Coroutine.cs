// Stand-in for Unity's Coroutine and its scheduler: runs IEnumerators a step at a time from the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { None, NextFrame, Seconds, EndOfFrame, Other }

		internal readonly MonoBehaviour _owner;
		internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		internal bool _done;
		internal Wait _wait;
		internal int _yieldFrame;
		internal double _resumeAt;
		internal Coroutine _waitCoroutine;
		internal AsyncOperation _waitOperation;
		internal List<Coroutine> _waiters;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			_owner = owner;
			_stack.Push(routine);
		}

		internal void Stop()
		{
			_done = true;
			_stack.Clear();
		}
	}

	internal static class Coroutines
	{
		static List<Coroutine> _running = new List<Coroutine>();

		internal static void Clear()
		{
			foreach (Coroutine c in _running) c.Stop();
			_running = new List<Coroutine>();
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine(owner, routine);
			(owner._coroutines ??= new List<Coroutine>()).Add(c);
			Step(c);
			if (!c._done) _running.Add(c);
			return c;
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			if (owner._coroutines == null) return;
			foreach (Coroutine c in owner._coroutines) c.Stop();
			owner._coroutines.Clear();
		}

		// Runs the coroutine until it yields something to wait for, or ends; a yielded IEnumerator runs nested at once.
		static void Step(Coroutine c)
		{
			while (!c._done) {
				if (c._stack.Count == 0) {
					Finish(c);
					return;
				}
				IEnumerator top = c._stack.Peek();
				bool moved;
				try {
					moved = top.MoveNext();
				} catch (Exception e) {
					Messages.LogException(e);
					Finish(c);
					return;
				}
				if (c._done) return;
				if (!moved) {
					c._stack.Pop();
					continue;
				}
				object yielded = top.Current;
				if (yielded is IEnumerator nested) {
					c._stack.Push(nested);
					continue;
				}
				SetWait(c, yielded);
				return;
			}
		}

		// A coroutine that yielded this one goes on at once.
		static void Finish(Coroutine c)
		{
			c.Stop();
			c._owner._coroutines?.Remove(c);
			if (c._waiters == null) return;
			List<Coroutine> waiters = c._waiters;
			c._waiters = null;
			foreach (Coroutine w in waiters) {
				if (!w._done && w._waitCoroutine == c && OwnerAlive(w)) Step(w);
			}
		}

		static void SetWait(Coroutine c, object yielded)
		{
			c._yieldFrame = Time.frameCount;
			c._waitCoroutine = null;
			c._waitOperation = null;
			if (yielded is WaitForSeconds w) {
				c._wait = Coroutine.Wait.Seconds;
				c._resumeAt = EngineHost._time + w._seconds;
			} else if (yielded is WaitForEndOfFrame) {
				c._wait = Coroutine.Wait.EndOfFrame;
			} else if (yielded is Coroutine other) {
				c._wait = Coroutine.Wait.Other;
				c._waitCoroutine = other;
				if (!other._done) (other._waiters ??= new List<Coroutine>()).Add(c);
			} else if (yielded is AsyncOperation op) {
				c._wait = Coroutine.Wait.Other;
				c._waitOperation = op;
			} else {
				c._wait = Coroutine.Wait.NextFrame;
			}
		}

		static bool Ready(Coroutine c)
		{
			switch (c._wait) {
				case Coroutine.Wait.NextFrame:
					return c._yieldFrame < Time.frameCount;
				case Coroutine.Wait.Seconds:
					return c._yieldFrame < Time.frameCount && EngineHost._time >= c._resumeAt - 1e-9;
				case Coroutine.Wait.Other:
					if (c._waitCoroutine != null) return c._waitCoroutine._done;
					return c._waitOperation == null || c._waitOperation._isDone;
				default:
					return false;
			}
		}

		// Resumes, after Update, every coroutine whose wait is over (those started during this pass wait for the next frame).
		internal static void RunUpdatePass() { RunPass(false); }

		internal static void RunEndOfFramePass() { RunPass(true); }

		static void RunPass(bool endOfFrame)
		{
			int count = _running.Count;
			for (int i = 0; i < count; i++) {
				Coroutine c = _running[i];
				if (c._done || (c._wait == Coroutine.Wait.EndOfFrame) != endOfFrame) continue;
				if (!OwnerAlive(c)) {
					Finish(c);
					continue;
				}
				if (endOfFrame || Ready(c)) Step(c);
			}
			_running.RemoveAll(c => c._done);
		}

		static bool OwnerAlive(Coroutine c)
		{
			MonoBehaviour o = c._owner;
			return !o._destroyed && o._gameObject != null && !o._gameObject._destroyed && o._gameObject.activeInHierarchy;
		}
	}
}
