// Stand-in for HOTween's Sequence: runs appended tweens and intervals one after another once it is played.
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public class Sequence : ABSTweenComponent
	{
		// Members in order; a null entry paired with a duration is an interval.
		private readonly List<ABSTweenComponent> _members = new List<ABSTweenComponent>();
		private readonly List<float> _intervals = new List<float>();
		private int _current;
		private float _intervalElapsed;
		private float _duration;

		/// <summary>Adds a tween (taking it out of the running tweens) to run after the members before it; returns the sequence's duration.</summary>
		public float Append(IHOTweenComponent p_twMember)
		{
			ABSTweenComponent member = (ABSTweenComponent)p_twMember;
			HOTween.RemoveRunning(member);
			member.sequence = this;
			_members.Add(member);
			_intervals.Add(0f);
			_duration += member.fullDuration;
			return _duration;
		}

		/// <summary>Adds a wait of p_duration seconds; returns the sequence's duration.</summary>
		public float AppendInterval(float p_duration)
		{
			_members.Add(null);
			_intervals.Add(p_duration);
			_duration += p_duration;
			return _duration;
		}

		internal override bool Step(float deltaTime, out float leftover)
		{
			leftover = deltaTime;
			while (!isKilled && _current < _members.Count)
			{
				ABSTweenComponent member = _members[_current];
				if (member == null)
				{
					_intervalElapsed += leftover;
					if (!Reached(_intervalElapsed, _intervals[_current]))
					{
						leftover = 0f;
						return false;
					}
					leftover = _intervalElapsed - _intervals[_current];
					_intervalElapsed = 0f;
				}
				else if (!member.Step(leftover, out leftover))
				{
					return false;
				}
				_current++;
			}
			isDone = true;
			return true;
		}

		internal override float fullDuration { get { return _duration; } }

		internal override int KillTarget(object target)
		{
			int count = 0;
			foreach (ABSTweenComponent member in _members)
			{
				if (member != null)
				{
					count += member.KillTarget(target);
				}
			}
			return count;
		}
	}
}
