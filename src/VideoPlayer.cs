/*
 * Plays a movie on this object's renderer with a separate audio clip, tracked by a small state
 * machine. On Start it loads the movie from the streaming assets folder through WWW, and a
 * coroutine waits until the movie is ready before applying it to a per-instance material copy.
 * Play, Stop, Pause and Resume move between states and raise matching events, and the game's pause
 * manager pauses and resumes playback. Fullscreen players keep the game manager's fullscreen-video
 * flag in step. On Xbox One no movie texture is loaded, so only the audio and the state change.
 */
using UnityEngine;
using tinyAPI;

public class VideoPlayer : MonoBehaviour
{
	public const float FRAMERATE = 30;
	
	public int movieWidth = 1488;
	public int movieHeight = 928;
	public string streamingMoviePath;
	public AudioClip audioClip;
	public float volume = 1;
	public bool isFullscreen = true;
	
	/// <summary>
	/// None is used only by _resumeState, to mean that no resume is pending.
	/// </summary>
	private enum VideoPlayerState { None, Waiting, Playing, Stopped, Paused, Destroyed }
	private VideoPlayerState _state;
	/// <summary>
	/// Records that a game pause interrupted playback, so a game resume restarts only videos that
	/// the pause stopped, not ones paused by a caller.
	/// </summary>
	private VideoPlayerState _resumeState;
	private MovieTexture _movieTexture;
	private Material _material;
	private Texture _texture;
	private GameManager _gameManager;
	private PauseManager _pauseManager;
	private SoundManager _soundManager;
	private SoundChannel _soundChannel;
	
	public delegate void VideoPlayerEventDelegate();
	public event VideoPlayerEventDelegate onPlay;
	public event VideoPlayerEventDelegate onStop;
	public event VideoPlayerEventDelegate onPause;
	public event VideoPlayerEventDelegate onResume;
	
	public new Color color
	{
		get { return renderer.sharedMaterial.color; }
		set { renderer.sharedMaterial.color = value; }
	}
	
	
	private void Awake()
	{
		_state = VideoPlayerState.Stopped;
		_resumeState = VideoPlayerState.None;
		
		// Copies the shared material so texture changes below affect only this renderer; destroy
		// releases the copy.
		_material = new Material(renderer.sharedMaterial);
		renderer.material = _material;
		
		_gameManager = ObjectPool.gameManager;
		_pauseManager = ObjectPool.pauseManager;
		_pauseManager.onPause += handleGamePause;
		_pauseManager.onResume += handleGameResume;
		
		_soundManager = ObjectPool.soundManager;
		_soundChannel = new SoundChannel(gameObject, _soundManager.volume, true, false);
	}
	
	
	private void destroy()
	{
		Destroy(_material);
		
		_pauseManager.onPause -= handleGamePause;
		_pauseManager.onResume -= handleGameResume;
		
		if(isFullscreen)
		{ _gameManager.isPlayingFullscreenVideo = false; }
		
		// onStop is cleared before unloadTexture, so the Stop inside teardown does not raise
		// onStop.
		onStop = null;
		unloadTexture();
		
		_state = VideoPlayerState.Destroyed;
	}
	
	private void OnDestroy()
	{
		// destroy may already have run through the public Destroy; the Destroyed state keeps
		// teardown from running twice.
		if(_state != VideoPlayerState.Destroyed)
		{ destroy(); }
	}
	
	
	private void Start()
	{
		if(_state != VideoPlayerState.Destroyed)
		{
            ObjectPool.RegisterVideoPlayer(this);
            loadMovie();
		}
	}
	
	private void Update()
	{
		if(_state != VideoPlayerState.Destroyed)
		{
			// A movie texture that has stopped while the state is still Playing means the clip
			// ended, so Stop is called; the first clause excludes Xbox One streaming playback.
			if(
				!(Platform.host == Platform.XboxOne &&
				!string.IsNullOrEmpty(streamingMoviePath) &&
				_state ==  VideoPlayerState.Playing) &&
				
				_movieTexture != null &&
				_state == VideoPlayerState.Playing &&
				!_movieTexture.isPlaying
			)
			{ handlePlaybackFinished(); }
		}
	}

    private void loadMovie()
    {
        if(!string.IsNullOrEmpty(streamingMoviePath))
        {
            // Combining with the streaming assets folder and then taking the full path resolves the
            // movie name relative to the streaming assets folder.
            string path = System.IO.Path.GetFullPath(System.IO.Path.Combine(Application.streamingAssetsPath, streamingMoviePath));
            // Appends .ogv and turns the path into a file URI for WWW; the movie texture is taken
            // from the request right away, and the coroutine waits for it to become playable.
            if(Platform.host != Platform.XboxOne)
            {
                path = new System.Uri(path + ".ogv").AbsoluteUri;
                WWW www = new WWW(path);
                _movieTexture = www.movie;
                StartCoroutine(waitForMovieTexture(www));
            }
        }
    }
	
	private System.Collections.IEnumerator waitForMovieTexture(WWW www)
	{
		// Exits as soon as either the download finishes or the texture is ready to play.
		while(!www.isDone && !_movieTexture.isReadyToPlay)
		{ yield return null; }
		
		if(string.IsNullOrEmpty(www.error))
		{
			loadTexture(_movieTexture);
			
			// A Play call made before the movie was ready left the state at Waiting, and that
			// pending request is carried out here.
			if(_movieTexture.isReadyToPlay && _state == VideoPlayerState.Waiting)
			{ Play(); }
		}
		else
		{ Debug.LogWarning("Error loading video: " + www.error); }
	}
	
	private void loadTexture(Texture texture, Vector2 scale)
	{
		if(texture != null)
		{
			// Replacing a texture first goes through unloadTexture, which also stops any playback
			// and raises onStop if it is set.
			if(_texture != null)
			{ unloadTexture(); }
			
			_texture = texture;
			// Point filtering is used for fullscreen and bilinear filtering otherwise.
			_texture.filterMode = isFullscreen ? FilterMode.Point : FilterMode.Bilinear;
			_texture.wrapMode = TextureWrapMode.Repeat;
			_material.mainTexture = _texture;
			_material.mainTextureScale = scale;
		}
	}
	
	private void loadTexture(Texture texture)
	{ loadTexture(texture, Vector2.one); }
	
	private void unloadTexture()
	{
		Stop();

		if(_texture != null)
		{
			Destroy(_texture);
		}
	}
	
	
	private void handleGamePause()
	{
		if(_state == VideoPlayerState.Playing)
		{
			_resumeState = _state;
			Pause();
		}
	}
	
	private void handleGameResume()
	{
		// Picks up any master volume change made while the game was paused.
		_soundChannel.masterVolume = _soundManager.volume;
		
		if(_state == VideoPlayerState.Paused && _resumeState == VideoPlayerState.Playing)
		{
			_resumeState = VideoPlayerState.None;
			Resume();
		}
	}
	
	private void handlePlaybackFinished()
	{ Stop(); }
	

	public void Load(string movie, AudioClip audio)
	{
		if(_state != VideoPlayerState.Destroyed)
		{
			if(!string.IsNullOrEmpty(movie))
			{
				streamingMoviePath = movie;
				audioClip = audio;
				loadMovie();
			}
			else
			{ Debug.LogWarning("Trying to load non-existant movie?"); }
		}
	}
	
	public void Play()
	{
		// Only Stopped or Waiting can start playback; calls in any other state are ignored.
		if(_state == VideoPlayerState.Stopped || _state == VideoPlayerState.Waiting)
		{
            if(Platform.host != Platform.XboxOne && _movieTexture != null)
            {
                if(_movieTexture.isReadyToPlay)
                { _movieTexture.Play(); }
                else
                {
                    // When the movie is not ready, the state becomes Waiting and audio is not
                    // started; waitForMovieTexture calls Play again if the load ends with the
                    // movie ready.
                    _state = VideoPlayerState.Waiting;
                    return;
                }
            }
			
			if(audioClip != null)
			{ _soundChannel.Play(audioClip, false, volume); }
			
			_state = VideoPlayerState.Playing;
			
			if(isFullscreen)
			{ _gameManager.isPlayingFullscreenVideo = true; }
			
			if(onPlay != null)
			{ onPlay(); }
		}
	}
	
	public void Stop()
	{
		// Acts only on Playing or Paused, so a Waiting request is not cancelled here.
		if(_state == VideoPlayerState.Playing || _state == VideoPlayerState.Paused)
		{
			if(_movieTexture != null && Platform.host != Platform.XboxOne)
			{ _movieTexture.Stop(); }
			
			_soundChannel.Stop();
			
			_state = VideoPlayerState.Stopped;
			
			if(isFullscreen)
			{ _gameManager.isPlayingFullscreenVideo = false; }
			
			if(onStop != null)
			{ onStop(); }
		}
	}
	
	public void Pause()
	{
		if(_state == VideoPlayerState.Playing)
		{
			if(_movieTexture != null && Platform.host != Platform.XboxOne)
			{ _movieTexture.Pause(); }
			
			_soundChannel.Pause();
			
			_state = VideoPlayerState.Paused;
			
			if(onPause != null)
			{ onPause(); }
		}
	}
	
	public void Resume()
	{
		if(_state == VideoPlayerState.Paused)
		{
			if(_movieTexture != null && Platform.host != Platform.XboxOne)
			{ _movieTexture.Play(); }
			
			_soundChannel.Resume();
			
			_state = VideoPlayerState.Playing;
			
			if(onResume != null)
			{ onResume(); }
		}
	}
	
	public void Hide()
	{
		if(_state != VideoPlayerState.Destroyed)
		{
			// Hiding only disables rendering; playback and audio continue.
			renderer.enabled = false;
			
			if(isFullscreen)
			{ _gameManager.isPlayingFullscreenVideo = false; }
		}
	}
	
	public void Destroy()
	{ if(_state != VideoPlayerState.Destroyed) { destroy(); } }
}
