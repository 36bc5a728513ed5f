// Stand-in for HOTween's ease equations: the standard Penner curves of the EaseType values, from 0 at the start to 1 at the end.
using System;

namespace Holoville.HOTween.Core
{
	internal static class Ease
	{
		private const float BACK = 1.70158f;
		private const float ELASTIC_PERIOD = 0.3f;

		internal static float Evaluate(EaseType easeType, float t)
		{
			switch (easeType)
			{
				case EaseType.Linear:
					return t;
				case EaseType.EaseInQuad:
					return t * t;
				case EaseType.EaseOutQuad:
					return -t * (t - 2f);
				case EaseType.EaseInOutQuad:
					return t < 0.5f ? 2f * t * t : -2f * t * t + 4f * t - 1f;
				case EaseType.EaseInBack:
					return t * t * ((BACK + 1f) * t - BACK);
				case EaseType.EaseOutBack:
					t -= 1f;
					return t * t * ((BACK + 1f) * t + BACK) + 1f;
				case EaseType.EaseInOutBack:
				{
					float s = BACK * 1.525f;
					t *= 2f;
					if (t < 1f)
					{
						return 0.5f * (t * t * ((s + 1f) * t - s));
					}
					t -= 2f;
					return 0.5f * (t * t * ((s + 1f) * t + s) + 2f);
				}
				case EaseType.EaseOutExpo:
					return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
				case EaseType.EaseInOutCirc:
					t *= 2f;
					if (t < 1f)
					{
						return -0.5f * ((float)Math.Sqrt(1f - t * t) - 1f);
					}
					t -= 2f;
					return 0.5f * ((float)Math.Sqrt(1f - t * t) + 1f);
				case EaseType.EaseInElastic:
					if (t <= 0f || t >= 1f)
					{
						return t <= 0f ? 0f : 1f;
					}
					t -= 1f;
					return -(float)(Math.Pow(2, 10 * t) * Math.Sin((t - ELASTIC_PERIOD / 4f) * (2 * Math.PI) / ELASTIC_PERIOD));
				case EaseType.EaseOutElastic:
					if (t <= 0f || t >= 1f)
					{
						return t <= 0f ? 0f : 1f;
					}
					return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - ELASTIC_PERIOD / 4f) * (2 * Math.PI) / ELASTIC_PERIOD)) + 1f;
				// Other ease types run linear in this stub; HOTween eases each of them.
				default:
					return t;
			}
		}
	}
}
