// Stand-in for HOTween's static entry point: starts tweens, kills them, and advances them from a hidden driver object in the engine's frame loop.
using System.Collections.Generic;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
	public static class HOTween
	{
		// Running tweens and played sequences (a tween appended to a sequence is run by the sequence instead).
		private static readonly List<ABSTweenComponent> _running = new List<ABSTweenComponent>();
		private static HOTweenDriver _driver;
		private static bool _hooked;

		public static Tweener To(object target, float duration, TweenParms parms)
		{
			Tweener tweener = new Tweener(target, duration, parms ?? new TweenParms());
			AddRunning(tweener);
			return tweener;
		}

		/// <summary>Kills every tween and sequence; returns how many there were.</summary>
		public static int Kill()
		{
			int count = _running.Count;
			foreach (ABSTweenComponent tween in _running.ToArray())
			{
				tween.Kill();
			}
			_running.Clear();
			return count;
		}

		/// <summary>Kills every tween on the target, those inside sequences too; returns how many.</summary>
		public static int Kill(object target)
		{
			int count = 0;
			foreach (ABSTweenComponent tween in _running.ToArray())
			{
				count += tween.KillTarget(target);
			}
			return count;
		}

		internal static void AddRunning(ABSTweenComponent tween)
		{
			if (!_hooked)
			{
				_hooked = true;
				EngineHost.onReset += handleEngineReset;
			}
			if (_driver == null)
			{
				GameObject driverObject = new GameObject("HOTween");
				Object.DontDestroyOnLoad(driverObject);
				_driver = driverObject.AddComponent<HOTweenDriver>();
			}
			if (!_running.Contains(tween))
			{
				_running.Add(tween);
			}
		}

		internal static void RemoveRunning(ABSTweenComponent tween)
		{
			_running.Remove(tween);
		}

		/// <summary>Advances the running tweens of one update type; a snapshot, since callbacks may start or kill tweens.</summary>
		internal static void Advance(UpdateType updateType, float deltaTime)
		{
			foreach (ABSTweenComponent tween in _running.ToArray())
			{
				if (tween.updateType == updateType && _running.Contains(tween) && tween.Step(deltaTime, out float _))
				{
					_running.Remove(tween);
				}
			}
		}

		private static void handleEngineReset()
		{
			_running.Clear();
			_driver = null;
		}
	}
}
