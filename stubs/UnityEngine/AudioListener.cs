// Stand-in for Unity's AudioListener: the game-wide volume and pause switch; nothing is heard.
namespace UnityEngine
{
	public class AudioListener : Behaviour
	{
		static float _volume = 1f;
		static bool _pause;
		static float _pausedSince;
		static float _pausedTotal;

		static AudioListener()
		{
			EngineHost.onReset += () =>
			{
				_volume = 1f;
				_pause = false;
				_pausedSince = 0f;
				_pausedTotal = 0f;
			};
		}

		public static float volume { get { return _volume; } set { _volume = value; } }

		// While true, audio sources that do not ignore it stand still.
		public static bool pause
		{
			get { return _pause; }
			set
			{
				if (value == _pause)
					return;
				if (value)
					_pausedSince = Time.realtimeSinceStartup;
				else
					_pausedTotal += Time.realtimeSinceStartup - _pausedSince;
				_pause = value;
			}
		}

		// Real time less the time spent paused: the clock of the audio sources that obey pause.
		internal static float unpausedTime
		{
			get
			{
				float now = Time.realtimeSinceStartup;
				return now - _pausedTotal - (_pause ? now - _pausedSince : 0f);
			}
		}
	}
}
