// Stand-in for Unity's Random: one seeded System.Random behind Unity's Range/value/unit-circle API; EngineHost.Reset reseeds it.
using System;

namespace UnityEngine
{
	public static class Random
	{
		const int DefaultSeed = 0;

		static int _seed;
		static System.Random _random;

		static Random()
		{
			Reseed(DefaultSeed);
			EngineHost.onReset += () => Reseed(DefaultSeed);
		}

		static void Reseed(int value)
		{
			_seed = value;
			_random = new System.Random(value);
		}

		// Setting the seed restarts the sequence, so the same seed gives the same numbers.
		public static int seed
		{
			get { return _seed; }
			set { Reseed(value); }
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

		public static Vector3 onUnitSphere
		{
			get
			{
				double z = _random.NextDouble() * 2.0 - 1.0;
				double angle = _random.NextDouble() * Math.PI * 2.0;
				double r = Math.Sqrt(1.0 - z * z);
				return new Vector3((float)(Math.Cos(angle) * r), (float)(Math.Sin(angle) * r), (float)z);
			}
		}

		public static Vector3 insideUnitSphere
		{
			get { return onUnitSphere * (float)Math.Pow(value, 1.0 / 3.0); }
		}
	}
}
