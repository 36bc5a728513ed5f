// Stand-in for HOTween's Tweener: one tween of a target's members, with delay, ease and callbacks.
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public class Tweener : ABSTweenComponent
	{
		private readonly object _target;
		private readonly float _duration;
		private readonly TweenParms _parms;
		private readonly List<PropTween> _props = new List<PropTween>();
		private float _delayLeft;
		private float _elapsed;
		private bool _started;

		internal Tweener(object target, float duration, TweenParms parms)
		{
			_target = target;
			_duration = duration;
			_parms = parms;
			_delayLeft = parms.delay;
			updateType = parms.updateType;
			if (target != null)
			{
				foreach (PropTween prop in parms.props)
				{
					if (prop.Bind(target))
					{
						_props.Add(prop);
					}
				}
			}
		}

		internal override bool Step(float deltaTime, out float leftover)
		{
			leftover = deltaTime;
			if (isKilled || isDone)
			{
				return true;
			}
			if (isDestroyed(_target))
			{
				Kill();
				return true;
			}
			if (!_started)
			{
				if (deltaTime < _delayLeft)
				{
					_delayLeft -= deltaTime;
					return false;
				}
				deltaTime -= _delayLeft;
				_delayLeft = 0f;
				_started = true;
				foreach (PropTween prop in _props)
				{
					prop.Startup(_target);
				}
			}
			_elapsed += deltaTime;
			bool atEnd = Reached(_elapsed, _duration);
			float eased = atEnd ? 1f : Core.Ease.Evaluate(_parms.easeType, _elapsed / _duration);
			foreach (PropTween prop in _props)
			{
				prop.Apply(_target, eased, atEnd);
			}
			leftover = atEnd ? _elapsed - _duration : 0f;
			if (_parms.onUpdate != null)
			{
				_parms.onUpdate();
			}
			if (!atEnd || isKilled)
			{
				return isKilled;
			}
			// Done before the callbacks, which may start new tweens or kill others.
			isDone = true;
			HOTween.RemoveRunning(this);
			if (_parms.onComplete != null)
			{
				_parms.onComplete();
			}
			if (_parms.onCompleteWParms != null)
			{
				_parms.onCompleteWParms(new TweenEvent(_parms.onCompleteParms));
			}
			return true;
		}

		internal override float fullDuration { get { return _parms.delay + _duration; } }

		internal override int KillTarget(object target)
		{
			if (isKilled || isDone || !ReferenceEquals(target, _target))
			{
				return 0;
			}
			Kill();
			return 1;
		}

		/// <summary>A destroyed engine object compares equal to null (the engine's "fake null").</summary>
		private static bool isDestroyed(object target)
		{
			if (target is UnityEngine.Object engineObject)
			{
				return engineObject == null;
			}
			return target == null || target.Equals(null);
		}
	}
}
