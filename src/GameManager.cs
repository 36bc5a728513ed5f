/*
 * Holds the game-wide state on an object that must also carry the sound, music, control, scene,
 * level-order and Controls components. Awake caches managers from ObjectPool, hooks button-down
 * handlers on Controls, and settles demo mode and cheat controls; OnDestroy unhooks the same
 * handlers. The Time.timeScale value comes from two separately set factors. The menu button opens
 * or closes the pause menu, or skips a fullscreen video. Reset stops all tweens and then resets
 * each cached manager.
 */
using UnityEngine;
using Holoville.HOTween;

[RequireComponent(typeof(SoundManager))]
[RequireComponent(typeof(MusicManager))]
[RequireComponent(typeof(ControlSettings))]
[RequireComponent(typeof(SceneManager))]
[RequireComponent(typeof(LevelOrderManager))]
[RequireComponent(typeof(Controls))]

public class GameManager : MonoBehaviour
{
	public delegate void GameManagerEventDelegate();
	/// <summary>
	/// Raised only from handleButtonMenu, and only while isPlayingFullscreenVideo is true and the
	/// pause menu is not active.
	/// </summary>
	public event GameManagerEventDelegate onSkipVideo;
	
	public bool inDemoMode = false;
	
	/// <summary>
	/// Read once in Awake: ENABLED switches cheating controls on at start, while CONTROLS and
	/// DISABLED leave them off unless this is a debug build.
	/// </summary>
	public cheatsModeType cheatsMode = cheatsModeType.DISABLED;
	
	public enum cheatsModeType
	{
		DISABLED,
		CONTROLS,
		ENABLED
	}
	
	public bool controlsTextInputEnabled = false;
	
	public AudioClip cheatControlsEnabledAudioClip;
	
	bool _isPlayingFullscreenVideo = false;
	public bool isPlayingFullscreenVideo
	{
		get
		{
			return( _isPlayingFullscreenVideo );
		}
		set
		{
			_isPlayingFullscreenVideo = value;
		}
	}
	
	
	
	
	PauseManager _pauseManager;
	LevelOrderManager _levelOrderManager;
	GameGUI _gameGUI;
	SceneManager _sceneManager;
	UserManager _userManager;
	PlayerManager _playerManager;
	ControllerManager _controllerManager;
	SoundManager _soundManager;
	MusicManager _musicManager;
	CarryOverLevelData _carryOverLevelData;
	
	
	
	
	
	
	bool _cheatingControlsEnabled = false;
	public bool cheatingControlsEnabled
	{
		get
		{
			return( _cheatingControlsEnabled );
		}
	}
	
	Controls _controls;
	public Controls controls
	{
		get
		{
			return( _controls );
		}
	}
	
	
	

	
	/// <summary>
	/// Multiplied with _gameplayTimeScale; with pause 0 the game time stops whatever the gameplay
	/// factor is.
	/// </summary>
	float _pauseTimeScale = 1.0f;
	public float pauseTimeScale
	{
		get
		{
			return( _pauseTimeScale );
		}
		set
		{
			_pauseTimeScale = value;
			
			updateTimeScale();
		}
	}
	
	/// <summary>
	/// Second factor of Time.timeScale; for example gameplay 0.5 with pause 1 gives 0.5.
	/// </summary>
	float _gameplayTimeScale = 1.0f;
	public float gameplayTimeScale
	{
		get
		{
			return( _gameplayTimeScale );
		}
		set
		{
			_gameplayTimeScale = value;
			
			updateTimeScale();
		}
	}
	
	
	
	
	
	
	
	void Awake()
	{
		// Fetched before the subscriptions below, which index into its onButtonDown array.
		_controls = GetComponent<Controls>();
		
		
		_pauseManager = ObjectPool.pauseManager;
		_levelOrderManager = ObjectPool.levelOrderManager;
		_gameGUI = ObjectPool.gameGUI;
		_sceneManager = ObjectPool.sceneManager;
		_userManager = ObjectPool.userManager;
		_playerManager = ObjectPool.playerManager;
		_controllerManager = ObjectPool.controllerManager;
		_soundManager = ObjectPool.soundManager;
		_musicManager = ObjectPool.musicManager;
		_carryOverLevelData = ObjectPool.carryOverLevelData;
		
		
		// Each handler is registered by its Button cast to int, and OnDestroy removes the same
		// set, so add or remove handlers in both places.
		_controls.onButtonDown[(int)Controls.Button.Menu] += handleButtonMenu;
		_controls.onButtonDown[(int)Controls.Button.ClearLog] += handleButtonClearLog;
		_controls.onButtonDown[(int)Controls.Button.Rotate0] += handleButtonRotate0;
		_controls.onButtonDown[(int)Controls.Button.Rotate90] += handleButtonRotate90;
		_controls.onButtonDown[(int)Controls.Button.Rotate180] += handleButtonRotate180;
		_controls.onButtonDown[(int)Controls.Button.Rotate270] += handleButtonRotate270;
		_controls.onButtonDown[(int)Controls.Button.CheatControls] += handleToggleCheatControls;
		_controls.onButtonDown[(int)Controls.Button.Reset] += handleReset;
		
		
		// A Demo level order forces demo mode on, but never switches off a flag already set in the
		// inspector.
		if( _levelOrderManager.levelOrder == LevelOrderManager.LevelOrder.Demo )
		{
			inDemoMode = true;
		}
		
		if( inDemoMode )
		{
			tinyAPI.Platform.Disable( tinyAPI.Platform.Steam );
		}
		
		// Cheating controls start on in debug builds or when cheatsMode is ENABLED; the cheat
		// button can toggle them later.
		_cheatingControlsEnabled = ( Debug.isDebugBuild || cheatsMode == cheatsModeType.ENABLED ) ? true : false;
	}
	
	void OnDestroy()
	{
		_controls.onButtonDown[(int)Controls.Button.Menu] -= handleButtonMenu;
		_controls.onButtonDown[(int)Controls.Button.ClearLog] -= handleButtonClearLog;
		_controls.onButtonDown[(int)Controls.Button.Rotate0] -= handleButtonRotate0;
		_controls.onButtonDown[(int)Controls.Button.Rotate90] -= handleButtonRotate90;
		_controls.onButtonDown[(int)Controls.Button.Rotate180] -= handleButtonRotate180;
		_controls.onButtonDown[(int)Controls.Button.Rotate270] -= handleButtonRotate270;
		_controls.onButtonDown[(int)Controls.Button.CheatControls] -= handleToggleCheatControls;
		_controls.onButtonDown[(int)Controls.Button.Reset] -= handleReset;
	}
	
	
	
	
	
	
	
	
	void OnApplicationFocus( bool focusStatus )
	{
		if( !focusStatus )	/// application lost focus
		{
			// Shows the pause menu for the first joined player on focus loss, but not when already
			// paused, running in the editor, or with no joined players.
			if( !_pauseManager.isPaused() && tinyAPI.Platform.host != tinyAPI.Platform.Editor && _playerManager.joinedPlayers.Count > 0 )
			{
				_gameGUI.pauseMenu.Show( _playerManager.joinedPlayers[ 0 ], MenuOption.Action.Resume );
			}
		}
	}
	
	
	
	
	
	
	
	
	
	void handleButtonMenu( Controller controller )
	{
		// The menu button only acts when nothing is paused or the pause is of User or Level type;
		// other pause types ignore it.
		if( _pauseManager.isPaused() == false || _pauseManager.isPaused(PauseManager.PauseType.User) || _pauseManager.isPaused(PauseManager.PauseType.Level) )
		{
			if( _gameGUI.pauseMenu.isActive )
			{
				/// don't display a MenuPlayerClickEffect
				/// [developers note]: the pause menu is responsible for
				/// playing these effects - it knows which option was clicked and needs to display the effect appropriately
				_gameGUI.pauseMenu.Hide( true, false );
			}
			else
			{
				// With the pause menu closed, a playing fullscreen video takes precedence, so the
				// press skips it instead of opening the menu.
				if( _isPlayingFullscreenVideo )
				{
					if( onSkipVideo != null ) onSkipVideo();
				}
				else
				{
					_gameGUI.pauseMenu.Show( controller, MenuOption.Action.Resume );
				}
			}
		}
	}
	
	void handleButtonClearLog( Controller controller )
	{
		Debug.ClearDeveloperConsole();
	}
	
	void handleButtonRotate0( Controller controller )
	{
		// The rotation handlers need a level loaded in the current level loader.
		_sceneManager.currentLevelLoader.level.RotateLevel( Level.ScreenRotation.Rotate0 );
	}
	
	void handleButtonRotate90( Controller controller )
	{
		_sceneManager.currentLevelLoader.level.RotateLevel( Level.ScreenRotation.Rotate90 );
	}
	
	void handleButtonRotate180( Controller controller )
	{
		_sceneManager.currentLevelLoader.level.RotateLevel( Level.ScreenRotation.Rotate180 );
	}
	
	void handleButtonRotate270( Controller controller )
	{
		_sceneManager.currentLevelLoader.level.RotateLevel( Level.ScreenRotation.Rotate270 );
	}
	
	void handleToggleCheatControls( Controller controller )
	{
		// The same sound plays whether the toggle turns cheats on or off.
		_cheatingControlsEnabled = !_cheatingControlsEnabled;
		_soundManager.PlaySoundEffect( cheatControlsEnabledAudioClip );
	}
	
	void handleReset( Controller controller )
	{
		// Resets only the GUI before jumping to the first level, unlike Reset, which resets every
		// cached manager.
		_gameGUI.Reset();
		_sceneManager.GoToFirstLevel( SceneManager.TransitionEffect.FadeToBlack );
	}
	
	
	
	
	
	
	
	void updateTimeScale()
	{
		Time.timeScale = _pauseTimeScale * _gameplayTimeScale;
	}
	
	
	
	
	
	
	
	
	
	public void Reset()
	{
		// All tweens are killed before the managers reset, so none keep animating objects in their
		// reset state.
		HOTween.Kill();
		
		_gameGUI.Reset();
		_userManager.Reset();
		_playerManager.Reset();
		_controllerManager.Reset();
		_soundManager.Reset();
		_musicManager.Reset();
		_carryOverLevelData.Reset();
	}
}
