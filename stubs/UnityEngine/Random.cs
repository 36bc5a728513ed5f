// Stand-in for Unity's Random: one seeded System.Random behind Unity's Range/value/unit-circle API; EngineHost.Reset reseeds it.
using System;

namespace UnityEngine
{
	public static class Random
	{
		const int DefaultSeed = 0;

		static System.Random _random;

		static Random()
		{
			Reseed(DefaultSeed);
			EngineHost.onReset += () => Reseed(DefaultSeed);
		}

		static void Reseed(int value)
		{
			_random = new System.Random(value);
		}

		// A float in [0, 1], both ends included.
		public static float value
		{
			get { return (float)(_random.Next() / (double)(int.MaxValue - 1)); }
		}

		// A float in [min, max], both ends included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// An int in [min, max): max is left out; equal bounds give min.
		public static int Range(int min, int max)
		{
			if (min < max)
				return (int)(min + (long)(_random.NextDouble() * ((long)max - min)));
			if (min > max)
				return (int)(min - (long)(_random.NextDouble() * ((long)min - max)));
			return min;
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				double angle = _random.NextDouble() * Math.PI * 2.0;
				double radius = Math.Sqrt(value);
				return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
			}
		}
	}
}
