// Stand-in for Unity's Time: the simulated clock that EngineHost's frame loop advances (scaled and unscaled).
namespace UnityEngine
{
	public static class Time
	{
		internal static float _fixedDeltaTime = 0.02f;
		internal static float _timeScale = 1f;

		public static float deltaTime {
			get { return EngineHost._inFixedStep ? _fixedDeltaTime : EngineHost._deltaTime; }
		}

		public static float unscaledDeltaTime { get { return EngineHost._unscaledDeltaTime; } }

		public static float time {
			get { return (float)(EngineHost._inFixedStep ? EngineHost._fixedTime : EngineHost._time); }
		}

		public static float unscaledTime { get { return (float)EngineHost._unscaledTime; } }

		// Simulated: the unscaled time since the start (or the last EngineHost.Reset).
		public static float realtimeSinceStartup { get { return (float)EngineHost._unscaledTime; } }

		public static float timeSinceLevelLoad { get { return (float)(EngineHost._time - EngineHost._levelLoadTime); } }

		public static float fixedTime { get { return (float)EngineHost._fixedTime; } }

		public static float fixedDeltaTime {
			get { return _fixedDeltaTime; }
			set { _fixedDeltaTime = value > 0f ? value : _fixedDeltaTime; }
		}

		public static float timeScale {
			get { return _timeScale; }
			set { _timeScale = value < 0f ? 0f : value; }
		}

		public static int frameCount { get { return EngineHost._frameCount; } }
	}
}
