using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays sound effects through AudioSources on its own object, reusing a source once its sound has
/// ended. Effects play at their volume times the effects volume (kept in PlayerPrefs under
/// "soundVolume"), unless asked to play at an absolute volume. Effects that pause with the game
/// are held while the game is paused, and those started during a pause wait for the resume.
/// </summary>
public class SoundManager : MonoBehaviour
{
	/// <summary>
	/// Stands for one play of an effect. Only its identity matters: once the source has moved on to
	/// another effect, stopping through an old handle leaves that effect alone.
	/// </summary>
	public class SoundHandle
	{
	}

	private class SoundSource
	{
		public AudioSource audioSource;
		public SoundHandle handle;
		public float volume;
		public bool pauseWithGame;
		public bool absoluteVolume;
		public bool isPausedByGame;
	}

	private List<SoundSource> _sources = new List<SoundSource>();
	private Dictionary<string, AudioClip> _lastRandomClips = new Dictionary<string, AudioClip>();

	private PauseManager _pauseManager;
	private bool _isPaused = false;

	private float _volume = 1f;

	public float volume
	{
		get { return _volume; }
		set
		{
			_volume = value;

			for (int i = 0; i < _sources.Count; i++)
			{
				if (_sources[i].handle != null)
				{
					updateVolume(_sources[i]);
				}
			}

			try
			{
				PlayerPrefs.SetFloat("soundVolume", _volume);
				PlayerPrefs.Save();
			}
			catch
			{
				Debug.LogWarning("Failed to save sound volume!");
			}
		}
	}

	private void Awake()
	{
		_volume = PlayerPrefs.GetFloat("soundVolume", _volume);

		_pauseManager = ObjectPool.pauseManager;
		_pauseManager.onPause += handleGamePause;
		_pauseManager.onResume += handleGameResume;
	}

	private void OnDestroy()
	{
		_pauseManager.onPause -= handleGamePause;
		_pauseManager.onResume -= handleGameResume;
	}

	private void handleGamePause()
	{
		_isPaused = true;

		for (int i = 0; i < _sources.Count; i++)
		{
			SoundSource source = _sources[i];
			if (source.pauseWithGame && source.audioSource.isPlaying)
			{
				source.audioSource.Pause();
				source.isPausedByGame = true;
			}
		}
	}

	private void handleGameResume()
	{
		_isPaused = false;

		for (int i = 0; i < _sources.Count; i++)
		{
			SoundSource source = _sources[i];
			if (source.isPausedByGame)
			{
				source.isPausedByGame = false;
				source.audioSource.UnPause();
			}
		}
	}

	/// <summary>
	/// Plays clip once, or until stopped when loop is set. volume scales the effects volume, or
	/// with absoluteVolume replaces it. A null clip plays nothing and gives a null handle.
	/// </summary>
	public SoundHandle PlaySoundEffect(AudioClip clip, bool loop = false, bool pauseWithGame = true, bool absoluteVolume = false, float volume = 1f)
	{
		if (clip == null)
		{
			return null;
		}

		SoundSource source = getFreeSource();
		source.handle = new SoundHandle();
		source.volume = volume;
		source.pauseWithGame = pauseWithGame;
		source.absoluteVolume = absoluteVolume;

		source.audioSource.clip = clip;
		source.audioSource.loop = loop;
		updateVolume(source);
		source.audioSource.Play();

		if (_isPaused && pauseWithGame)
		{
			source.audioSource.Pause();
			source.isPausedByGame = true;
		}

		return source.handle;
	}

	/// <summary>
	/// Plays one of clips at random. With more than one clip, the clip played last under the same
	/// id is not picked again.
	/// </summary>
	public SoundHandle PlayRandomSoundEffect(string id, bool loop, AudioClip[] clips)
	{
		if (clips == null || clips.Length == 0)
		{
			return null;
		}

		AudioClip lastClip;
		_lastRandomClips.TryGetValue(id, out lastClip);
		int lastIndex = System.Array.IndexOf(clips, lastClip);

		int index;
		if (clips.Length > 1 && lastIndex >= 0)
		{
			// Picks among the other clips: the indices after the last one move down by one.
			index = Random.Range(0, clips.Length - 1);
			if (index >= lastIndex)
			{
				index++;
			}
		}
		else
		{
			index = Random.Range(0, clips.Length);
		}

		_lastRandomClips[id] = clips[index];

		return PlaySoundEffect(clips[index], loop);
	}

	/// <summary>
	/// Stops the effect if it is still the one the handle stands for, and clears the handle.
	/// </summary>
	public void StopSoundEffect(ref SoundHandle soundHandle)
	{
		if (soundHandle != null)
		{
			for (int i = 0; i < _sources.Count; i++)
			{
				if (_sources[i].handle == soundHandle)
				{
					stop(_sources[i]);
					break;
				}
			}
		}

		soundHandle = null;
	}

	/// <summary>
	/// Stops every effect.
	/// </summary>
	public void Reset()
	{
		for (int i = 0; i < _sources.Count; i++)
		{
			stop(_sources[i]);
		}

		_lastRandomClips.Clear();
	}

	private void stop(SoundSource source)
	{
		source.audioSource.Stop();
		source.isPausedByGame = false;
		source.handle = null;
	}

	private SoundSource getFreeSource()
	{
		for (int i = 0; i < _sources.Count; i++)
		{
			if (!_sources[i].audioSource.isPlaying && !_sources[i].isPausedByGame)
			{
				return _sources[i];
			}
		}

		SoundSource source = new SoundSource();
		source.audioSource = gameObject.AddComponent<AudioSource>();
		_sources.Add(source);
		return source;
	}

	private void updateVolume(SoundSource source)
	{
		source.audioSource.volume = source.absoluteVolume ? source.volume : source.volume * _volume;
	}
}
