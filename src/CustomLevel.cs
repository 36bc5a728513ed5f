using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base of the scripted levels, a script beside Level. Subclasses override the hooks: the scene
/// starts (the first frame after activation, once every Start has run, so the level's heroes are
/// set up) and ends (a change to another level starts), a hero spawns, a video starts playing or
/// is skipped, the heroes leave the house. The video helpers take video frame numbers, counted
/// from PlayVideo at VideoPlayer.FRAMERATE.
/// </summary>
public class CustomLevel : MonoBehaviour
{
	public AudioClip musicClip;
	/// <summary>
	/// When not set, the video player that registered last is used.
	/// </summary>
	public VideoPlayer videoPlayer;
	/// <summary>
	/// Optional; its first trigger calls onHeroesLeftHouse.
	/// </summary>
	public ColliderTrigger heroesLeftHouseTrigger;
	/// <summary>
	/// What the game camera shows once restoreGameCamCullingMask is called.
	/// </summary>
	public LayerMask gameCamCullingMask = -1;

	private const float SHAKE_DURATION = 0.5f;

	protected Level _level;
	protected SceneManager _sceneManager;
	protected SoundManager _soundManager;
	protected MusicManager _musicManager;
	protected PlayerManager _playerManager;
	protected GameCam _gameCam;
	protected CarryOverLevelData _carryOverLevelData;
	/// <summary>
	/// Set when the video of this level was skipped, now or in the last start of this level.
	/// </summary>
	protected bool skipVideoPressed;

	private GameManager _gameManager;
	private GameGUI _gameGUI;
	private bool _isSceneStarted;
	/// <summary>
	/// Pending video-timed calls; the ones in _videoCallsRunOnSkip run at once when the video is
	/// skipped, the others are dropped.
	/// </summary>
	private List<CallDelayer> _videoCallDelayers = new List<CallDelayer>();
	private Dictionary<CallDelayer, Action> _videoCallsRunOnSkip = new Dictionary<CallDelayer, Action>();

	protected virtual void Awake()
	{
		_level = GetComponent<Level>();
		_sceneManager = ObjectPool.sceneManager;
		_soundManager = ObjectPool.soundManager;
		_musicManager = ObjectPool.musicManager;
		_playerManager = ObjectPool.playerManager;
		_carryOverLevelData = ObjectPool.carryOverLevelData;
		_gameManager = ObjectPool.gameManager;
		_gameGUI = ObjectPool.gameGUI;
		_gameCam = _level.gameCam;

		_sceneManager.onActivateSceneComplete += handleActivateSceneComplete;
		_sceneManager.onStartLoadScene += handleStartLoadScene;
		_level.onHeroSpawned += handleHeroSpawned;
	}

	protected virtual void OnDestroy()
	{
		endScene();
		_sceneManager.onActivateSceneComplete -= handleActivateSceneComplete;
		_sceneManager.onStartLoadScene -= handleStartLoadScene;
		_level.onHeroSpawned -= handleHeroSpawned;
	}

	protected virtual void Update()
	{
	}

	protected virtual void handleSceneStart()
	{
	}

	protected virtual void handleSceneEnd()
	{
	}

	/// <summary>
	/// Called when PlayVideo starts a video; video frame numbers count from here.
	/// </summary>
	protected virtual void handlePlayVideo()
	{
	}

	/// <summary>
	/// Called when the menu button is pressed during a fullscreen video; SkipVideo skips it.
	/// </summary>
	protected virtual void handleSkipVideo()
	{
	}

	protected virtual void handleHeroSpawned(Hero hero)
	{
	}

	protected virtual void onHeroesLeftHouse()
	{
	}

	/// <summary>
	/// The group of entrance points the level spawns its heroes at.
	/// </summary>
	public virtual int GetEntrancePointGroupNum()
	{
		return 0;
	}

	private void handleActivateSceneComplete(Level level)
	{
		if (level == _level)
		{
			StartCoroutine(startScene(Time.frameCount));
		}
	}

	private IEnumerator startScene(int activationFrame)
	{
		while (Time.frameCount <= activationFrame)
		{
			yield return null;
		}

		_isSceneStarted = true;
		// A skip of this level's video holds for its next start, a restart for instance.
		skipVideoPressed = (_carryOverLevelData.GetParameter(CarryOverLevelData.SKIPVIDEO) as string) == _level.sceneName;
		_carryOverLevelData.ClearParameter(CarryOverLevelData.SKIPVIDEO);

		_gameManager.onSkipVideo += handleGameSkipVideo;
		if (heroesLeftHouseTrigger != null)
		{
			heroesLeftHouseTrigger.onFirstTrigger += handleHeroesLeftHouseTrigger;
		}

		handleSceneStart();
	}

	private void handleStartLoadScene()
	{
		if (_isSceneStarted)
		{
			endScene();
			handleSceneEnd();
		}
	}

	private void endScene()
	{
		if (_isSceneStarted)
		{
			_isSceneStarted = false;
			_gameManager.onSkipVideo -= handleGameSkipVideo;
			if (heroesLeftHouseTrigger != null)
			{
				heroesLeftHouseTrigger.onFirstTrigger -= handleHeroesLeftHouseTrigger;
			}
		}
		cancelVideoCalls();
	}

	private void handleGameSkipVideo()
	{
		handleSkipVideo();
	}

	private void handleHeroesLeftHouseTrigger(Collider2D otherCollider)
	{
		onHeroesLeftHouse();
	}

	// ---------------------------------------------------------------------------------------
	// Video

	/// <summary>
	/// A fullscreen video can be skipped with the menu button; the skip prompt is shown for it.
	/// </summary>
	protected void PlayVideo(string moviePath, AudioClip audio, bool isFullscreen)
	{
		VideoPlayer player = getVideoPlayer();
		if (player != null)
		{
			player.isFullscreen = isFullscreen;
			player.Load(moviePath, audio);
			player.Play();
		}
		else
		{
			Debug.LogWarning("No video player to play " + moviePath);
		}

		if (isFullscreen)
		{
			_gameGUI.skipVideoIndicator.Show();
		}

		handlePlayVideo();
	}

	/// <summary>
	/// Stops the video; what was timed to hide it or spawn heroes happens at once, the camera
	/// shakes are dropped.
	/// </summary>
	protected void SkipVideo()
	{
		skipVideoPressed = true;
		_carryOverLevelData.SetParameter(CarryOverLevelData.SKIPVIDEO, _level.sceneName);

		List<Action> skipActions = new List<Action>();
		for (int i = 0; i < _videoCallDelayers.Count; i++)
		{
			CallDelayer callDelayer = _videoCallDelayers[i];
			if (callDelayer.isArmed && _videoCallsRunOnSkip.ContainsKey(callDelayer))
			{
				skipActions.Add(_videoCallsRunOnSkip[callDelayer]);
			}
		}
		cancelVideoCalls();

		VideoPlayer player = getVideoPlayer();
		if (player != null)
		{
			player.Stop();
		}
		hideVideo();

		for (int i = 0; i < skipActions.Count; i++)
		{
			skipActions[i]();
		}
	}

	protected void HideVideo(int frame)
	{
		delayVideoCall(hideVideo, frame, true);
	}

	protected void ShakeCam(float amount, int frame)
	{
		delayVideoCall(delegate { shakeCam(amount); }, frame, false);
	}

	/// <summary>
	/// Spawns the heroes waiting at the entrance point at the given video frame (0: now).
	/// </summary>
	protected void SpawnHeroes(EntranceExitPoint entranceExitPoint, float frame)
	{
		if (frame <= 0)
		{
			_level.SpawnHeroes(entranceExitPoint, 0);
		}
		else
		{
			delayVideoCall(delegate { _level.SpawnHeroes(entranceExitPoint, 0); }, frame, true);
		}
	}

	private void hideVideo()
	{
		VideoPlayer player = getVideoPlayer();
		if (player != null)
		{
			player.Hide();
		}
		_gameGUI.skipVideoIndicator.Hide();
	}

	private void shakeCam(float amount)
	{
		_gameCam.shakeChannels[GameCam.SHAKECHANNEL_CINEMATIC].FadeOut(amount, SHAKE_DURATION);
	}

	private void delayVideoCall(Action action, float frame, bool runOnSkip)
	{
		CallDelayer callDelayer = new CallDelayer();
		callDelayer.DelayCall(action, frame / VideoPlayer.FRAMERATE);
		_videoCallDelayers.Add(callDelayer);
		if (runOnSkip)
		{
			_videoCallsRunOnSkip.Add(callDelayer, action);
		}
	}

	private void cancelVideoCalls()
	{
		for (int i = 0; i < _videoCallDelayers.Count; i++)
		{
			_videoCallDelayers[i].Cancel();
		}
		_videoCallDelayers.Clear();
		_videoCallsRunOnSkip.Clear();
	}

	private VideoPlayer getVideoPlayer()
	{
		return videoPlayer != null ? videoPlayer : ObjectPool.videoPlayer;
	}

	// ---------------------------------------------------------------------------------------
	// Heroes, music and level flow

	/// <summary>
	/// Heroes spawned inside go without ground particles; outside they get them back.
	/// </summary>
	protected void SetHeroesOutside()
	{
		List<Hero> heroes = _level.heroes;
		for (int i = 0; i < heroes.Count; i++)
		{
			heroes[i].showGroundParticles = true;
		}
	}

	protected void PlayMusic()
	{
		_musicManager.PlayMusicClip(musicClip);
	}

	/// <summary>
	/// Completes the level for the joined players, as a hero entering the exit portal does.
	/// </summary>
	protected void Complete()
	{
		List<Hero> heroes = _level.heroes;
		_level.HeroCompletedLevel(heroes.Count > 0 ? heroes[0] : null);
	}

	protected void GotoNextLevel()
	{
		GotoNextLevel(SceneManager.TransitionEffect.FadeToBlack);
	}

	protected void GotoNextLevel(SceneManager.TransitionEffect transitionEffect)
	{
		_sceneManager.TransitionToLevel(_sceneManager.GetNextLevelIndex(), transitionEffect);
	}

	protected void PreloadNextLevel()
	{
		_sceneManager.InitializeLevel(_sceneManager.GetNextLevelIndex());
	}

	protected void SetActivity(string identifier)
	{
		ObjectPool.eventManager.SetActivity(_level, identifier);
	}

	protected void showControlsIndicator()
	{
		_gameGUI.controlsIndicators.gameObject.SetActive(true);
	}

	protected void restoreGameCamCullingMask()
	{
		_gameCam.GetComponent<Camera>().cullingMask = gameCamCullingMask;
	}

	protected void setSafeSpotGroup(SafeSpotsGenerator.SafeSpotData.SafeSpotGroup safeSpotGroup)
	{
		_level.SetSafeSpotGroup(safeSpotGroup);
	}
}
