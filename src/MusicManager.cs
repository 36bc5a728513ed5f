/*
 * Plays music on two SoundChannels that crossfade: a new clip starts on the other channel while
 * the old one fades out. Volume is read from PlayerPrefs in Awake, written back every time the
 * volume property is set, and applied as each channel's masterVolume. Pause and resume events from
 * the pool's PauseManager fade all channels down or up over half a second. Lock makes
 * PlayMusicClip ignore new clips until Unlock or Reset. Reset, which Awake calls, fills the
 * channel slots, so the channels exist only after Awake.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour
{
    public AudioClip clip1;
    public AudioClip clip2;
    public AudioClip rainbowMusic;

    private int _channelIndex = 0;
    private SoundChannel[] _channels = new SoundChannel[2];

    private bool _isPaused = false;
    private bool _isLocked = false;

    private PauseManager _pauseManager;

    private float _volume = 1f;

	public float volume
	{
		get { return _volume; }
		set 
		{ 
			_volume = value; 

			// Needs both slots filled by Reset.
			for (int i = 0; i < _channels.Length; i++ )
			{
                _channels[i].masterVolume = _volume;
			}

			// If saving fails, only a warning is logged, and the new volume stays in effect for
			// this session.
			try
			{
				PlayerPrefs.SetFloat( "musicVolume", _volume );
				PlayerPrefs.Save();
			}
			catch
			{
				Debug.LogWarning( "Failed to save music volume!" );
			}
		}
	}

    private void Awake()
    {
		_volume = PlayerPrefs.GetFloat( "musicVolume", _volume );

        _pauseManager = ObjectPool.pauseManager;
        // These handlers are removed in OnDestroy, so pause events stop reaching this component
        // once it is destroyed.
        _pauseManager.onPause += handleGamePause;
        _pauseManager.onResume += handleGameResume;

        Reset();
    }

    private void OnDestroy()
    {
        _pauseManager.onPause -= handleGamePause;
        _pauseManager.onResume -= handleGameResume;
    }

    private void Update()
    {
        for (int i = 0; i < _channels.Length; i++)
        {
            _channels[i].Update();
        }
    }

    private void handleGamePause()
    {
        // The flag makes repeated pause events, and repeated resume events, do nothing.
        if (!_isPaused)
        {
            for (int i = 0; i < _channels.Length; i++)
            {
                _channels[i].PauseFadeTo(0, 0.5f);
            }
            _isPaused = true;
        }
    }

    private void handleGameResume()
    {
        if (_isPaused)
        {
            for (int i = 0; i < _channels.Length; i++)
            {
                _channels[i].PauseFadeTo(1, 0.5f);
            }
            _isPaused = false;
        }
    }
    
    public void PlayMusicClip(AudioClip musicClip, bool fade)
    {
        if (musicClip == null || _isLocked)
        {
            return;
        }

        AudioClip currentMusicClip = _channels[_channelIndex].clip;

        // Asking for the clip that is already playing does nothing, so that track is not
        // restarted.
        if (currentMusicClip != musicClip)
        {
            // Alternates between slots 0 and 1, so the new clip always starts on the channel that
            // is not currently playing.
            _channelIndex++;
            if(_channelIndex >= _channels.Length)
            {
                _channelIndex = 0;
            }

            for (int i = 0; i < _channels.Length; i++)
            {
                if (i == _channelIndex)
                {
                    _channels[i].Stop();
                    _channels[i].Play(musicClip, true, 0.3f);
                    // If the game is paused, the new channel gets pause handling at once, so it
                    // does not play during the pause.
                    if (_isPaused)
                    {
                        _channels[i].handleGamePause();
                    }
                    // With fade on, the new clip fades in over 3 s and the old one fades out over
                    // 5 s; with fade off, these take 0.3 s and 0.5 s.
                    _channels[i].FadeTo(1f, fade ? 3f : 0.3f);
                }
                else
                {
                    _channels[i].FadeTo(0f, fade ? 5f : 0.5f);
                }
            }
        }
    }

    public void PlayMusicClip(AudioClip musicClip)
    {
        PlayMusicClip(musicClip, false);
    }

    public void PlayRainbowMusic()
    {
        PlayMusicClip( rainbowMusic );
        // The lock is set after the clip starts, so this clip still plays but later clips are
        // ignored until Unlock or Reset.
        Lock();
    }

    public void Stop()
    {
        for (int i = 0; i < _channels.Length; i++ )
        {
            // Empty before the first Reset, in Awake, fills the slots.
            if (_channels[i] != null)
            {
                _channels[i].Stop();
            }
        }
    }

    public void Lock()
    {
        _isLocked = true;
    }

    public void Unlock()
    {
        _isLocked = false;
    }
    
    public void Reset()
    {
        Stop();
        Unlock();

        for (int i = 0; i < _channels.Length; i++)
        {
            if (_channels[i] != null)
            {
                // Old channels are destroyed before new ones are made with the current volume.
                _channels[i].Destroy();
            }
            _channels[i] = new SoundChannel(gameObject, _volume, true, false);
        }

        // The next new clip therefore starts on slot 1.
        _channelIndex = 0;
    }
}
