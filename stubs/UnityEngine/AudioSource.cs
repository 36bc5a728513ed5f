// Stand-in for Unity's AudioSource: plays a clip silently, its play position running in real time until the clip ends or loops.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		AudioClip _clip;
		float _volume = 1f;
		bool _loop;
		bool _playing;
		bool _paused;
		float _time;
		float _syncedAt;

		// A new clip stops what was playing.
		public AudioClip clip
		{
			get { return _clip; }
			set
			{
				if (value != _clip)
					Stop();
				_clip = value;
			}
		}

		public float volume { get { return _volume; } set { _volume = Mathf.Clamp01(value); } }
		public bool loop { get { return _loop; } set { Sync(); _loop = value; } }

		// True while the clip plays (a paused source is not playing).
		public bool isPlaying
		{
			get
			{
				Sync();
				return _playing;
			}
		}

		// Starts the clip from the beginning.
		public void Play()
		{
			Sync();
			if (_clip == null)
				return;
			_time = 0f;
			_playing = true;
			_paused = false;
		}

		public void Pause()
		{
			Sync();
			if (_playing)
			{
				_playing = false;
				_paused = true;
			}
		}

		public void UnPause()
		{
			Sync();
			if (_paused)
			{
				_playing = true;
				_paused = false;
			}
		}

		public void Stop()
		{
			_playing = false;
			_paused = false;
			_time = 0f;
			_syncedAt = Clock();
		}

		// Disabling the source stops it.
		internal override void OnEnabledChanged()
		{
			if (!enabled)
				Stop();
		}

		// Sound runs in real time, not game time.
		float Clock()
		{
			return Time.realtimeSinceStartup;
		}

		// Moves the play position on by the time passed since the last look.
		void Sync()
		{
			float now = Clock();
			float step = now - _syncedAt;
			_syncedAt = now;
			if (step <= 0f || !_playing)
				return;
			if (_clip == null)
			{
				Stop();
				return;
			}
			float length = _clip.length;
			_time += step;
			if (_time >= length)
			{
				if (_loop && length > 0f)
					_time %= length;
				else
					Stop();
			}
		}
	}
}
