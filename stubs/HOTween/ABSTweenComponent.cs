// Stand-in for HOTween's ABSTweenComponent: what a tween and a sequence share (play, kill, one step of time).
namespace Holoville.HOTween.Core
{
	public abstract class ABSTweenComponent : IHOTweenComponent
	{
		private const float TIME_TOLERANCE = 0.0001f;

		internal UpdateType updateType = UpdateType.Update;
		internal bool isKilled;
		internal bool isDone;
		// The sequence that runs this member, or null when it runs on its own.
		internal Sequence sequence;

		/// <summary>Starts a sequence that was not yet played; a tween runs from its creation.</summary>
		public void Play()
		{
			if (!isKilled && !isDone && sequence == null)
			{
				HOTween.AddRunning(this);
			}
		}

		public void Kill()
		{
			isKilled = true;
			HOTween.RemoveRunning(this);
		}

		/// <summary>Advances by deltaTime; true once finished (completed or killed), with the time left over after the end.</summary>
		internal abstract bool Step(float deltaTime, out float leftover);

		/// <summary>Seconds from start to end, delay included.</summary>
		internal abstract float fullDuration { get; }

		/// <summary>Kills what in this component tweens the target; returns how many tweens that was.</summary>
		internal abstract int KillTarget(object target);

		/// <summary>
		/// Whether a wait of duration seconds is over after elapsed seconds. The sum of many frame times drifts
		/// from the exact time by rounding; a wait ends on the step that reaches its duration within that drift,
		/// as it would with exact time.
		/// </summary>
		internal static bool Reached(float elapsed, float duration)
		{
			return elapsed >= duration - TIME_TOLERANCE;
		}
	}
}
