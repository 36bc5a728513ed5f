// Stand-in for Steamworks.NET's SteamAPI, Callback<T> and CallResult<T>: a local Steam client whose call results and callbacks are queued and handed out by RunCallbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
	public static class SteamAPI
	{
		private class Pending
		{
			public ulong call;
			public object result;
			public int dueRun;
		}

		private static bool _initialized;
		private static ulong _nextCall = 1;
		private static int _runCount;
		private static List<Pending> _pending = new List<Pending>();
		internal static List<object> callResults = new List<object>();
		internal static List<object> callbacks = new List<object>();
		private static bool _hooked;

		// Everything kept in memory by the Steam stand-ins is dropped when the engine host resets; the files stay.
		internal static void Hook()
		{
			if (!_hooked)
			{
				_hooked = true;
				EngineHost.onReset += reset;
			}
		}

		private static void reset()
		{
			_initialized = false;
			_runCount = 0;
			_pending.Clear();
			callResults.Clear();
			callbacks.Clear();
			SteamStore.Reset();
		}

		// The local Steam stand-in is always there on the desktop build.
		public static bool Init()
		{
			Hook();
			_initialized = true;
			return true;
		}

		// Results still waiting are dropped; registered Callback/CallResult objects stay for a later Init.
		public static void Shutdown()
		{
			_initialized = false;
			_pending.Clear();
		}

		// Hands out every result and callback that is due, in the order they were made; what they queue waits for a later run.
		public static void RunCallbacks()
		{
			if (!_initialized)
			{
				return;
			}
			_runCount++;
			List<Pending> due = _pending.FindAll(p => p.dueRun <= _runCount);
			_pending.RemoveAll(p => p.dueRun <= _runCount);
			foreach (Pending p in due)
			{
				if (p.call != 0)
				{
					foreach (object o in callResults.ToArray())
					{
						ICallResult cr = o as ICallResult;
						if (cr != null && cr.Matches(p.call, p.result))
						{
							cr.Dispatch(p.result);
						}
					}
				}
				else
				{
					foreach (object o in callbacks.ToArray())
					{
						ICallback cb = o as ICallback;
						if (cb != null && callbacks.Contains(o))
						{
							cb.Dispatch(p.result);
						}
					}
				}
			}
		}

		internal static SteamAPICall_t QueueCallResult(object result)
		{
			Hook();
			ulong call = _nextCall++;
			_pending.Add(new Pending { call = call, result = result, dueRun = _runCount + 1 });
			return new SteamAPICall_t(call);
		}

		// A callback for every registered Callback<T> of the result's type, after `runsLater` more runs (1 = the next run).
		internal static void QueueCallback(object result, int runsLater = 1)
		{
			Hook();
			_pending.Add(new Pending { call = 0, result = result, dueRun = _runCount + runsLater });
		}
	}

	internal interface ICallResult
	{
		bool Matches(ulong call, object result);
		void Dispatch(object result);
	}

	internal interface ICallback
	{
		void Dispatch(object result);
	}

	public sealed class CallResult<T> : ICallResult
	{
		public delegate void APIDispatchDelegate(T param, bool bIOFailure);

		private APIDispatchDelegate _func;
		private SteamAPICall_t _call = SteamAPICall_t.Invalid;

		public static CallResult<T> Create(APIDispatchDelegate func = null)
		{
			return new CallResult<T>(func);
		}

		public CallResult(APIDispatchDelegate func = null)
		{
			_func = func;
		}

		public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
		{
			if (func != null)
			{
				_func = func;
			}
			_call = hAPICall;
			SteamAPI.Hook();
			if (!SteamAPI.callResults.Contains(this))
			{
				SteamAPI.callResults.Add(this);
			}
		}

		public void Cancel()
		{
			_call = SteamAPICall_t.Invalid;
			SteamAPI.callResults.Remove(this);
		}

		bool ICallResult.Matches(ulong call, object result)
		{
			return _call.m_SteamAPICall == call && result is T;
		}

		void ICallResult.Dispatch(object result)
		{
			Cancel();
			if (_func != null)
			{
				_func((T)result, false);
			}
		}
	}

	public sealed class Callback<T> : ICallback
	{
		public delegate void DispatchDelegate(T param);

		private DispatchDelegate _func;

		public static Callback<T> Create(DispatchDelegate func)
		{
			return new Callback<T>(func);
		}

		public Callback(DispatchDelegate func)
		{
			_func = func;
			SteamAPI.Hook();
			SteamAPI.callbacks.Add(this);
		}

		public void Unregister()
		{
			SteamAPI.callbacks.Remove(this);
		}

		void ICallback.Dispatch(object result)
		{
			if (result is T && _func != null)
			{
				_func((T)result);
			}
		}
	}
}
