// Stand-in for HOTween's hidden component: the engine's frame loop calls it, and it advances the tweens by each update type's time.
using UnityEngine;

namespace Holoville.HOTween.Core
{
	internal sealed class HOTweenDriver : MonoBehaviour
	{
		private void Update()
		{
			HOTween.Advance(UpdateType.Update, Time.deltaTime);
			// Real time, so these tweens keep moving while the game is paused at timeScale 0.
			HOTween.Advance(UpdateType.TimeScaleIndependentUpdate, Time.unscaledDeltaTime);
		}

		private void FixedUpdate()
		{
			HOTween.Advance(UpdateType.FixedUpdate, Time.fixedDeltaTime);
		}
	}
}
