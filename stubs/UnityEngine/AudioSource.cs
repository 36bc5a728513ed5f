// Stand-in for Unity's AudioSource: plays a clip silently, its play position running in real time (times the pitch) until the clip ends or loops.
using System;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		AudioClip _clip;
		float _volume = 1f;
		float _pitch = 1f;
		bool _loop;
		bool _playOnAwake = true;
		bool _mute;
		bool _ignoreListenerPause;
		bool _ignoreListenerVolume;
		bool _playing;
		bool _paused;
		float _time;
		float _oneShotTimeLeft;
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
		public float pitch { get { return _pitch; } set { Sync(); _pitch = value; } }
		public bool loop { get { return _loop; } set { Sync(); _loop = value; } }
		public bool playOnAwake { get { return _playOnAwake; } set { _playOnAwake = value; } }
		public bool mute { get { return _mute; } set { _mute = value; } }
		public bool ignoreListenerVolume { get { return _ignoreListenerVolume; } set { _ignoreListenerVolume = value; } }

		public bool ignoreListenerPause
		{
			get { return _ignoreListenerPause; }
			set
			{
				Sync();
				_ignoreListenerPause = value;
				_syncedAt = Clock();
			}
		}

		// True while the clip or a one-shot plays (a paused source is not playing).
		public bool isPlaying
		{
			get
			{
				Sync();
				return _playing || _oneShotTimeLeft > 0f;
			}
		}

		// Play position in seconds within the clip.
		public float time
		{
			get
			{
				Sync();
				return _time;
			}
			set
			{
				Sync();
				_time = _clip != null ? Mathf.Clamp(value, 0f, _clip.length) : 0f;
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
			_oneShotTimeLeft = 0f;
			_syncedAt = Clock();
		}

		// Plays the clip once beside the source's own clip.
		public void PlayOneShot(AudioClip clip)
		{
			Sync();
			if (clip != null)
				_oneShotTimeLeft = Math.Max(_oneShotTimeLeft, clip.length);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale) { PlayOneShot(clip); }

		// Disabling the source stops it.
		internal override void OnEnabledChanged()
		{
			if (!enabled)
				Stop();
		}

		// Sound runs in real time, not game time; AudioListener.pause holds it unless the source ignores that.
		float Clock()
		{
			return _ignoreListenerPause ? Time.realtimeSinceStartup : AudioListener.unpausedTime;
		}

		// Moves the play position on by the time passed since the last look.
		void Sync()
		{
			float now = Clock();
			float step = (now - _syncedAt) * Math.Abs(_pitch);
			_syncedAt = now;
			if (step <= 0f)
				return;
			if (_oneShotTimeLeft > 0f)
				_oneShotTimeLeft = Math.Max(0f, _oneShotTimeLeft - step);
			if (!_playing)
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
