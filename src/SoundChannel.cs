using UnityEngine;

/// <summary>
/// One sound channel on an AudioSource that it adds to its host object. The source plays at
/// volume x pause volume x masterVolume: FadeTo fades the volume and PauseFadeTo the pause volume,
/// both advanced by Update, which the owner calls every frame.
/// With useUnscaledTime the fades run on unscaled time, so they keep going while the game is paused
/// (time scale 0). With followGamePause the channel mutes itself when the game pauses and fades
/// back in on resume; without it the owner handles pauses.
/// </summary>
public class SoundChannel
{
	public const float RESUME_FADE_DURATION = 0.5f;

	private AudioSource _audioSource;
	private bool _useUnscaledTime;
	private PauseManager _pauseManager;

	private float _volume = 1f;
	private float _pauseVolume = 1f;
	private float _masterVolume = 1f;

	private bool _isFading = false;
	private float _fadeTarget;
	private float _fadeSpeed;

	private bool _isPauseFading = false;
	private float _pauseFadeTarget;
	private float _pauseFadeSpeed;

	private bool _isPaused = false;

	public SoundChannel(GameObject host, float masterVolume, bool useUnscaledTime, bool followGamePause)
	{
		_audioSource = host.AddComponent<AudioSource>();
		_masterVolume = masterVolume;
		_useUnscaledTime = useUnscaledTime;

		if (followGamePause)
		{
			_pauseManager = ObjectPool.pauseManager;
			_pauseManager.onPause += handleGamePause;
			_pauseManager.onResume += handleGameResume;
		}

		updateVolume();
	}

	public AudioClip clip
	{
		get { return _audioSource.clip; }
	}

	public float masterVolume
	{
		set
		{
			_masterVolume = value;
			updateVolume();
		}
	}

	/// <summary>
	/// Starts clip from the beginning at startVolume, ending any fade and pause fade.
	/// </summary>
	public void Play(AudioClip clip, bool loop, float startVolume)
	{
		_isFading = false;
		_isPauseFading = false;
		_isPaused = false;
		_volume = startVolume;
		_pauseVolume = 1f;

		_audioSource.Stop();
		_audioSource.clip = clip;
		_audioSource.loop = loop;
		updateVolume();

		if (clip != null)
		{
			_audioSource.Play();
		}
	}

	public void Stop()
	{
		_isPaused = false;
		_audioSource.Stop();
	}

	public void Pause()
	{
		if (_audioSource.isPlaying)
		{
			_audioSource.Pause();
			_isPaused = true;
		}
	}

	/// <summary>
	/// Carries on from where Pause stopped; does nothing unless paused.
	/// </summary>
	public void Resume()
	{
		if (_isPaused)
		{
			_isPaused = false;
			_audioSource.UnPause();
		}
	}

	public void FadeTo(float target, float seconds)
	{
		if (seconds <= 0f)
		{
			_isFading = false;
			_volume = target;
			updateVolume();
		}
		else
		{
			_isFading = true;
			_fadeTarget = target;
			_fadeSpeed = Mathf.Abs(target - _volume) / seconds;
		}
	}

	public void PauseFadeTo(float target, float seconds)
	{
		if (seconds <= 0f)
		{
			_isPauseFading = false;
			_pauseVolume = target;
			updateVolume();
		}
		else
		{
			_isPauseFading = true;
			_pauseFadeTarget = target;
			_pauseFadeSpeed = Mathf.Abs(target - _pauseVolume) / seconds;
		}
	}

	public void Update()
	{
		float deltaTime = _useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;

		if (_isFading)
		{
			_volume = Mathf.MoveTowards(_volume, _fadeTarget, _fadeSpeed * deltaTime);
			_isFading = _volume != _fadeTarget;
		}

		if (_isPauseFading)
		{
			_pauseVolume = Mathf.MoveTowards(_pauseVolume, _pauseFadeTarget, _pauseFadeSpeed * deltaTime);
			_isPauseFading = _pauseVolume != _pauseFadeTarget;
		}

		updateVolume();
	}

	/// <summary>
	/// Mutes the channel at once for a game pause; it keeps playing.
	/// </summary>
	public void handleGamePause()
	{
		PauseFadeTo(0f, 0f);
	}

	private void handleGameResume()
	{
		PauseFadeTo(1f, RESUME_FADE_DURATION);
	}

	/// <summary>
	/// Removes the channel's AudioSource; the channel is not used afterwards.
	/// </summary>
	public void Destroy()
	{
		if (_pauseManager != null)
		{
			_pauseManager.onPause -= handleGamePause;
			_pauseManager.onResume -= handleGameResume;
			_pauseManager = null;
		}

		_audioSource.Stop();
		Object.Destroy(_audioSource);
	}

	private void updateVolume()
	{
		_audioSource.volume = _volume * _pauseVolume * _masterVolume;
	}
}
