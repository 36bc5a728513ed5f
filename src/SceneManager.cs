using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The game's scene flow, on the GameManager object. Each level index gets one LevelLoader that
/// loads its scene additively (one scene load at a time), builds it in the background and
/// activates it behind a transition effect; the level it replaces is destroyed then. The level
/// lookups are answered by the LevelOrderManager beside it.
/// Start loads the first level of the level order, or the level whose scene was opened directly
/// (startLevelName).
/// </summary>
public class SceneManager : MonoBehaviour {
	public delegate void SceneManagerEventDelegate();
	public delegate void SceneManagerLevelEventDelegate(Level level);
	/// <summary>
	/// Raised when a transition to another level starts.
	/// </summary>
	public event SceneManagerEventDelegate onStartLoadScene;
	/// <summary>
	/// Raised in the frame the new level is activated, before its Start.
	/// </summary>
	public event SceneManagerLevelEventDelegate onActivateSceneComplete;

	public enum TransitionEffect {
		HardCut,
		FadeToBlack,
		QuickFadeToBlack,
		BlackDelay,
		Portal,
		PortalFlash
	}

	/// <summary>
	/// Every scene of the build, and for each one whether finishing it completes a level. Both
	/// lists are indexed alike.
	/// </summary>
	public string[] sceneNames = new string[0];
	public bool[] sceneCompletable = new bool[0];

	/// <summary>
	/// Cheats shown by the debug overlay: all background building at light speed, preloading of
	/// neighbour levels, and going on to the next level a few seconds after each activation.
	/// </summary>
	public bool turboLoadEnabled = false;
	public bool preloadLevelsEnabled = true;
	public bool autoNextSceneEnabled = false;

	private const string BONUS_LEVEL_MARK = "Bonus";
	private const float FADE_DURATION = 0.5f;
	private const float QUICK_FADE_DURATION = 0.2f;
	private const float BLACK_DELAY_DURATION = 1f;
	private const float PORTAL_IN_DURATION = 0.25f;
	private const float PORTAL_OUT_DURATION = 0.5f;
	private const float PORTAL_FLASH_IN_DURATION = 0.1f;
	private const float PORTAL_FLASH_OUT_DURATION = 0.3f;
	private const float AUTO_NEXT_SCENE_DELAY = 5f;
	private const int FADE_GUI_DEPTH = -1000;

	/// <summary>
	/// Static, so the name set by a level scene opened directly outlives the reload of scene 0.
	/// </summary>
	private static string _startLevelName;

	private GameManager _gameManager;
	private LevelOrderManager _levelOrderManager;
	private PlayerManager _playerManager;
	private UserManager _userManager;
	private GameGUI _gameGUI;
	private Controls _controls;

	private Dictionary<int, LevelLoader> _levelLoaders = new Dictionary<int, LevelLoader>();
	/// <summary>
	/// Loaders waiting for their scene load, in the order they were asked for.
	/// </summary>
	private List<LevelLoader> _queuedLevelLoaders = new List<LevelLoader>();
	/// <summary>
	/// Loaders whose scene is being loaded, in the order the loads were started, which is the
	/// order the scenes arrive in.
	/// </summary>
	private List<LevelLoader> _loadingLevelLoaders = new List<LevelLoader>();
	/// <summary>
	/// Loaders given up while their scene loaded; one whose load was cut off by a reset stays here.
	/// </summary>
	private List<LevelLoader> _discardedLoadingLevelLoaders = new List<LevelLoader>();
	private LevelLoader _currentLevelLoader;
	private LevelLoader _targetLevelLoader;
	private Action _levelActivatedCallback;
	private bool _isTransitioning;
	private int _numActivatedLevels;
	private int _numInitializingLevelLoaders;
	private float _activatedTime;
	private string _previousLevelName;

	private Texture2D _fadeTexture;
	private float _fadeAlpha;

	public Dictionary<int, LevelLoader> levelLoaders {
		get { return _levelLoaders; }
	}

	public LevelLoader currentLevelLoader {
		get { return _currentLevelLoader; }
	}

	public int numActivatedLevels {
		get { return _numActivatedLevels; }
	}

	public int numInitializingLevelLoaders {
		get { return _numInitializingLevelLoaders; }
	}

	/// <summary>
	/// Shared by the levels building in the background; the level a transition waits for builds
	/// at light speed.
	/// </summary>
	public float totalLoadSpeed {
		get { return turboLoadEnabled ? LevelLoader.LIGHTSPEED : LevelLoader.BACKGROUNDLOADSPEED; }
	}

	/// <summary>
	/// The scene name of the level played before the current one.
	/// </summary>
	public string previousLevelName {
		get { return _previousLevelName; }
	}

	public string startLevelName {
		get { return _startLevelName; }
		set { _startLevelName = value; }
	}

	private void Awake () {
		_gameManager = ObjectPool.gameManager;
		_levelOrderManager = ObjectPool.levelOrderManager;
		_playerManager = ObjectPool.playerManager;
		_userManager = ObjectPool.userManager;
		_gameGUI = ObjectPool.gameGUI;

		_fadeTexture = new Texture2D(1, 1);
		setFade(Color.black, 0);

		// The debug overlay's cheat chart: level skipping and the loading toggles.
		_controls = GetComponent<Controls>();
		_controls.onButtonDown[(int)Controls.Button.NextLevel] += handleNextLevel;
		_controls.onButtonDown[(int)Controls.Button.PrevLevel] += handlePrevLevel;
		_controls.onButtonDown[(int)Controls.Button.TurboLoad] += handleTurboLoad;
		_controls.onButtonDown[(int)Controls.Button.PreloadLevels] += handlePreloadLevels;
		_controls.onButtonDown[(int)Controls.Button.AutoSceneLoad] += handleAutoSceneLoad;
	}

	private void OnDestroy () {
		_controls.onButtonDown[(int)Controls.Button.NextLevel] -= handleNextLevel;
		_controls.onButtonDown[(int)Controls.Button.PrevLevel] -= handlePrevLevel;
		_controls.onButtonDown[(int)Controls.Button.TurboLoad] -= handleTurboLoad;
		_controls.onButtonDown[(int)Controls.Button.PreloadLevels] -= handlePreloadLevels;
		_controls.onButtonDown[(int)Controls.Button.AutoSceneLoad] -= handleAutoSceneLoad;
	}

	private void handleNextLevel (Controller controller) {
		TransitionToLevel(GetNextLevelIndex(), TransitionEffect.HardCut);
	}

	private void handlePrevLevel (Controller controller) {
		TransitionToLevel(GetPreviousLevelIndex(), TransitionEffect.HardCut);
	}

	private void handleTurboLoad (Controller controller) {
		turboLoadEnabled = !turboLoadEnabled;
	}

	private void handlePreloadLevels (Controller controller) {
		preloadLevelsEnabled = !preloadLevelsEnabled;
	}

	private void handleAutoSceneLoad (Controller controller) {
		autoNextSceneEnabled = !autoNextSceneEnabled;
	}

	/// <summary>
	/// The boot: a level scene opened directly sent its name here before reloading scene 0.
	/// </summary>
	private void Start () {
		string levelName = _startLevelName;
		_startLevelName = null;

		if (!string.IsNullOrEmpty(levelName)) {
			int[] levelIndexes = GetLevelIndexesByName(levelName);
			if (levelIndexes.Length > 0) {
				transitionToLevel(levelIndexes[0], TransitionEffect.HardCut, true, null, null, null);
				return;
			}
			Debug.LogWarning(levelName + " is not in the level order; starting at the first level.");
		}

		GoToFirstLevel(TransitionEffect.HardCut);
	}

	private void Update () {
		loadNextQueuedLevel();
		updateLoadSpeeds();

		if (autoNextSceneEnabled && !_isTransitioning && _currentLevelLoader != null &&
		    Time.unscaledTime - _activatedTime > AUTO_NEXT_SCENE_DELAY) {
			TransitionToLevel(GetNextLevelIndex(), TransitionEffect.FadeToBlack);
		}
	}

	private void OnGUI () {
		if (_fadeAlpha > 0) {
			GUI.depth = FADE_GUI_DEPTH;
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), _fadeTexture);
		}
	}

	// ---------------------------------------------------------------------------------------
	// Navigation

	/// <summary>
	/// The callbacks come when the screen is covered, when the new level is activated and when the
	/// screen is clear again. A transition asked for while one runs is ignored.
	/// </summary>
	public void TransitionToLevel (int levelIndex, TransitionEffect transitionEffect, Action transitionInCompleteCallback = null, Action levelActivatedCallback = null, Action transitionOutCompleteCallback = null) {
		transitionToLevel(levelIndex, transitionEffect, false, transitionInCompleteCallback, levelActivatedCallback, transitionOutCompleteCallback);
	}

	/// <summary>
	/// Starts the game over: a running game is reset first (GameManager.Reset), and once the first
	/// level is on, the initial sign-in is started when nobody has joined.
	/// </summary>
	public void GoToFirstLevel (TransitionEffect transitionEffect) {
		transitionToLevel(_levelOrderManager.GetFirstIndex(), transitionEffect, true, null, null, null);
	}

	public void GoToLevelSelect (TransitionEffect transitionEffect) {
		if (GetHubLevelName() == LevelOrderManager.LEVEL_NAME_NONE) {
			TransitionToLevel(_levelOrderManager.GetFirstIndex(), transitionEffect);
		} else {
			TransitionToLevel(GetHubLevelIndex(), transitionEffect);
		}
	}

	/// <summary>
	/// A level can name another level to restart with instead of itself.
	/// </summary>
	public void RestartLevel (TransitionEffect transitionEffect) {
		int levelIndex = GetCurrentLevelIndex();
		if (_currentLevelLoader != null && _currentLevelLoader.level != null && _currentLevelLoader.level.loadDifferentLevelWhenRestart) {
			int[] levelIndexes = GetLevelIndexesByName(_currentLevelLoader.level.customLevelToRestart);
			if (levelIndexes.Length > 0) {
				levelIndex = levelIndexes[0];
			}
		}
		TransitionToLevel(levelIndex, transitionEffect);
	}

	/// <summary>
	/// The user level and the level creator read the level data when their scene is loaded.
	/// </summary>
	public void GoToLevelCreator (LevelData levelData, TransitionEffect transitionEffect) {
		ObjectPool.carryOverLevelData.SetParameter(CarryOverLevelData.LEVELDATA, levelData);
		TransitionToLevel(GetUserLevelCreatorIndex(), transitionEffect);
	}

	public void GoToUserLevel (LevelData levelData, TransitionEffect transitionEffect) {
		ObjectPool.carryOverLevelData.SetParameter(CarryOverLevelData.LEVELDATA, levelData);
		TransitionToLevel(GetUserLevelIndex(), transitionEffect);
	}

	/// <summary>
	/// Covers the screen, calls transitionInComplete, uncovers it and calls transitionOutComplete.
	/// </summary>
	public void PlayTransitionEffect (TransitionEffect transitionEffect, Action transitionInComplete, Action transitionOutComplete) {
		StartCoroutine(playTransitionEffect(transitionEffect, transitionInComplete, transitionOutComplete));
	}

	private IEnumerator playTransitionEffect (TransitionEffect transitionEffect, Action transitionInComplete, Action transitionOutComplete) {
		yield return StartCoroutine(transitionIn(transitionEffect));
		if (transitionInComplete != null) {
			transitionInComplete();
		}
		yield return StartCoroutine(transitionOut(transitionEffect));
		if (transitionOutComplete != null) {
			transitionOutComplete();
		}
	}

	private void transitionToLevel (int levelIndex, TransitionEffect transitionEffect, bool resetGame, Action transitionInCompleteCallback, Action levelActivatedCallback, Action transitionOutCompleteCallback) {
		if (_isTransitioning) {
			Debug.LogWarning("Already changing level; ignoring the change to level " + levelIndex);
			return;
		}
		if (GetLevelNameByIndex(levelIndex) == LevelOrderManager.LEVEL_NAME_NONE) {
			Debug.LogError("There is no level " + levelIndex + " in level order " + _levelOrderManager.levelOrder);
			return;
		}

		if (_currentLevelLoader != null) {
			_previousLevelName = GetCurrentLevelName();
		}
		if (onStartLoadScene != null) {
			onStartLoadScene();
		}

		// The reset kills every tween, the delayed calls of loading and building levels among
		// them, so those levels are given up and the target is loaded afresh.
		if (resetGame && _currentLevelLoader != null) {
			_gameManager.Reset();
			discardAllLevelLoaders();
		}

		_isTransitioning = true;
		StartCoroutine(changeLevel(levelIndex, transitionEffect, resetGame, transitionInCompleteCallback, levelActivatedCallback, transitionOutCompleteCallback));
	}

	private IEnumerator changeLevel (int levelIndex, TransitionEffect transitionEffect, bool startSignIn, Action transitionInCompleteCallback, Action levelActivatedCallback, Action transitionOutCompleteCallback) {
		LevelLoader levelLoader = prepareTargetLevelLoader(levelIndex, transitionEffect, transitionInCompleteCallback, transitionOutCompleteCallback);

		if (transitionEffect != TransitionEffect.HardCut) {
			yield return StartCoroutine(transitionIn(transitionEffect));
		}
		if (levelLoader.transitionInCompleteCallback != null) {
			levelLoader.transitionInCompleteCallback();
		}

		if (!levelLoader.isInitialized && _gameGUI.loadIcon != null) {
			_gameGUI.loadIcon.Show();
		}
		_levelActivatedCallback = levelActivatedCallback;
		levelLoader.Activate();
		while (_currentLevelLoader != levelLoader) {
			yield return null;
		}

		if (transitionEffect != TransitionEffect.HardCut) {
			yield return StartCoroutine(transitionOut(transitionEffect));
		}
		if (levelLoader.transitionOutCompleteCallback != null) {
			levelLoader.transitionOutCompleteCallback();
		}
		_isTransitioning = false;

		if (startSignIn && _playerManager.joinedPlayers.Count == 0) {
			_userManager.StartInitialSignIn();
		}
	}

	/// <summary>
	/// The user level and the level creator are always loaded afresh, since they read the level
	/// data carried over when their scene arrives.
	/// </summary>
	private LevelLoader prepareTargetLevelLoader (int levelIndex, TransitionEffect transitionEffect, Action transitionInCompleteCallback, Action transitionOutCompleteCallback) {
		if (isUserLevelIndex(levelIndex)) {
			discardLevelLoader(levelIndex);
		}
		LevelLoader levelLoader = initializeLevel(levelIndex);
		levelLoader.transitionEffect = transitionEffect;
		levelLoader.transitionInCompleteCallback = transitionInCompleteCallback;
		levelLoader.transitionOutCompleteCallback = transitionOutCompleteCallback;
		levelLoader.onActivated += handleLevelLoaderActivated;
		_targetLevelLoader = levelLoader;
		return levelLoader;
	}

	// ---------------------------------------------------------------------------------------
	// Transition effects: a full-screen colour drawn over everything, faded in unscaled time so a
	// pause does not hold it.

	private IEnumerator transitionIn (TransitionEffect transitionEffect) {
		switch (transitionEffect) {
		case TransitionEffect.FadeToBlack:
			yield return StartCoroutine(fade(Color.black, 0, 1, FADE_DURATION));
			break;
		case TransitionEffect.QuickFadeToBlack:
			yield return StartCoroutine(fade(Color.black, 0, 1, QUICK_FADE_DURATION));
			break;
		case TransitionEffect.BlackDelay:
			setFade(Color.black, 1);
			break;
		case TransitionEffect.Portal:
			yield return StartCoroutine(fade(Color.white, 0, 1, PORTAL_IN_DURATION));
			break;
		case TransitionEffect.PortalFlash:
			yield return StartCoroutine(fade(Color.white, 0, 1, PORTAL_FLASH_IN_DURATION));
			break;
		}
	}

	private IEnumerator transitionOut (TransitionEffect transitionEffect) {
		switch (transitionEffect) {
		case TransitionEffect.FadeToBlack:
			yield return StartCoroutine(fade(Color.black, 1, 0, FADE_DURATION));
			break;
		case TransitionEffect.QuickFadeToBlack:
			yield return StartCoroutine(fade(Color.black, 1, 0, QUICK_FADE_DURATION));
			break;
		case TransitionEffect.BlackDelay:
			yield return StartCoroutine(fade(Color.black, 1, 1, BLACK_DELAY_DURATION));
			yield return StartCoroutine(fade(Color.black, 1, 0, FADE_DURATION));
			break;
		case TransitionEffect.Portal:
			yield return StartCoroutine(fade(Color.white, 1, 0, PORTAL_OUT_DURATION));
			break;
		case TransitionEffect.PortalFlash:
			yield return StartCoroutine(fade(Color.white, 1, 0, PORTAL_FLASH_OUT_DURATION));
			break;
		}
	}

	private IEnumerator fade (Color color, float fromAlpha, float toAlpha, float duration) {
		for (float time = 0; time < duration; time += Time.unscaledDeltaTime) {
			setFade(color, Mathf.Lerp(fromAlpha, toAlpha, time / duration));
			yield return null;
		}
		setFade(color, toAlpha);
	}

	private void setFade (Color color, float alpha) {
		_fadeAlpha = alpha;
		_fadeTexture.SetPixel(0, 0, new Color(color.r, color.g, color.b, alpha));
		_fadeTexture.Apply();
	}

	// ---------------------------------------------------------------------------------------
	// Loading pipeline

	/// <summary>
	/// Loads and builds a level in the background, so it is ready when a transition asks for it.
	/// A level waiting for this one to be pre-initialized goes on building at once when it will not
	/// be (no such level, a user level, or preloading switched off).
	/// </summary>
	public void InitializeLevel (int levelIndex) {
		if (!preloadLevelsEnabled || isUserLevelIndex(levelIndex) || GetLevelNameByIndex(levelIndex) == LevelOrderManager.LEVEL_NAME_NONE) {
			releasePreInitializingLevels(levelIndex);
			return;
		}
		initializeLevel(levelIndex);
	}

	private LevelLoader initializeLevel (int levelIndex) {
		LevelLoader levelLoader;
		if (!_levelLoaders.TryGetValue(levelIndex, out levelLoader) || levelLoader == null) {
			levelLoader = new GameObject("LevelLoader " + levelIndex).AddComponent<LevelLoader>();
			levelLoader.sceneManager = this;
			levelLoader.levelIndex = levelIndex;
			levelLoader.loadSpeed = totalLoadSpeed;
			_levelLoaders[levelIndex] = levelLoader;
			_queuedLevelLoaders.Add(levelLoader);
		}
		levelLoader.Initialize();
		return levelLoader;
	}

	/// <summary>
	/// Called by the Awake of a loaded scene's Level. Scenes arrive in the order their loads were
	/// started, so the first loading loader with that scene name gets it, before any loader given up
	/// while loading (copies of one scene are alike).
	/// </summary>
	public void OnLevelLoaded (Level level, string sceneName) {
		LevelLoader levelLoader = takeLoadingLevelLoader(_loadingLevelLoaders, sceneName);
		if (levelLoader == null) {
			levelLoader = takeLoadingLevelLoader(_discardedLoadingLevelLoaders, sceneName);
		}

		if (levelLoader == null) {
			Debug.LogError("Scene " + sceneName + " was loaded without a level loader; removing it!");
			level.gameObject.SetActive(false);
			Destroy(level.gameObject);
			return;
		}

		levelLoader.SetIsLoaded(level);
	}

	private LevelLoader takeLoadingLevelLoader (List<LevelLoader> levelLoaders, string sceneName) {
		for (int i = 0; i < levelLoaders.Count; i++) {
			if (levelLoaders[i] != null && GetLevelNameByIndex(levelLoaders[i].levelIndex) == sceneName) {
				LevelLoader levelLoader = levelLoaders[i];
				levelLoaders.RemoveAt(i);
				return levelLoader;
			}
		}
		return null;
	}

	/// <summary>
	/// Called by a loader whose level has finished building. Levels waiting for it to be
	/// pre-initialized go on building.
	/// </summary>
	public void OnLevelInitialized (int levelIndex) {
		LevelLoader levelLoader;
		if (_levelLoaders.TryGetValue(levelIndex, out levelLoader) && levelLoader != null) {
			levelLoader.SetLevelInitialized();
		}
		releasePreInitializingLevels(levelIndex);
	}

	private void releasePreInitializingLevels (int levelIndex) {
		List<LevelLoader> levelLoaders = new List<LevelLoader>(_levelLoaders.Values);
		for (int i = 0; i < levelLoaders.Count; i++) {
			LevelLoader levelLoader = levelLoaders[i];
			if (levelLoader != null && levelLoader.isInitializing && levelLoader.level != null) {
				levelLoader.level.OnLevelPreInitialized(levelIndex);
			}
		}
	}

	/// <summary>
	/// The activated level becomes the current one and leaves the loader list; the level it
	/// replaces and the preloaded levels it does not ask for are destroyed.
	/// </summary>
	private void handleLevelLoaderActivated (LevelLoader levelLoader) {
		levelLoader.onActivated -= handleLevelLoaderActivated;

		LevelLoader listedLevelLoader;
		if (_levelLoaders.TryGetValue(levelLoader.levelIndex, out listedLevelLoader) && listedLevelLoader == levelLoader) {
			_levelLoaders.Remove(levelLoader.levelIndex);
		}
		if (_targetLevelLoader == levelLoader) {
			_targetLevelLoader = null;
		}

		LevelLoader previousLevelLoader = _currentLevelLoader;
		_currentLevelLoader = levelLoader;
		_levelOrderManager.SetCurrentIndex(levelLoader.levelIndex);
		_numActivatedLevels++;
		_activatedTime = Time.unscaledTime;

		if (previousLevelLoader != null && previousLevelLoader != levelLoader) {
			previousLevelLoader.DestroyMyselfWhenIHaveTheChance();
		}

		Level level = levelLoader.level;
		List<int> wantedLevelIndexes = new List<int>(level.preInitializeLevelIndexes);
		wantedLevelIndexes.AddRange(level.loadInitializeLevelIndexes);
		foreach (int levelIndex in new List<int>(_levelLoaders.Keys)) {
			if (!wantedLevelIndexes.Contains(levelIndex)) {
				discardLevelLoader(levelIndex);
			}
		}

		if (_gameGUI.loadIcon != null) {
			_gameGUI.loadIcon.Hide();
		}

		if (onActivateSceneComplete != null) {
			onActivateSceneComplete(level);
		}

		if (_levelActivatedCallback != null) {
			Action levelActivatedCallback = _levelActivatedCallback;
			_levelActivatedCallback = null;
			levelActivatedCallback();
		}
	}

	private void discardLevelLoader (int levelIndex) {
		LevelLoader levelLoader;
		if (_levelLoaders.TryGetValue(levelIndex, out levelLoader)) {
			_levelLoaders.Remove(levelIndex);
			_queuedLevelLoaders.Remove(levelLoader);
			if (_loadingLevelLoaders.Remove(levelLoader)) {
				_discardedLoadingLevelLoaders.Add(levelLoader);
			}
			if (levelLoader != null) {
				levelLoader.DestroyMyselfWhenIHaveTheChance();
			}
		}
	}

	/// <summary>
	/// For a reset, after every tween was killed: a level whose building waited on a delayed call
	/// would never report back, so it is destroyed at once.
	/// </summary>
	private void discardAllLevelLoaders () {
		foreach (int levelIndex in new List<int>(_levelLoaders.Keys)) {
			LevelLoader levelLoader = _levelLoaders[levelIndex];
			discardLevelLoader(levelIndex);
			if (levelLoader != null && levelLoader.isInitializing) {
				Destroy(levelLoader.gameObject);
			}
		}
	}

	/// <summary>
	/// One scene load at a time, the level a transition waits for first.
	/// </summary>
	private void loadNextQueuedLevel () {
		_loadingLevelLoaders.RemoveAll(delegate (LevelLoader levelLoader) { return levelLoader == null; });
		_discardedLoadingLevelLoaders.RemoveAll(delegate (LevelLoader levelLoader) { return levelLoader == null; });
		_queuedLevelLoaders.RemoveAll(delegate (LevelLoader levelLoader) {
			return levelLoader == null || levelLoader.loadState != LevelLoader.LoadState.Waiting;
		});
		if (_loadingLevelLoaders.Count > 0 || _queuedLevelLoaders.Count == 0) {
			return;
		}

		LevelLoader nextLevelLoader = _queuedLevelLoaders[0];
		if (_targetLevelLoader != null && _queuedLevelLoaders.Contains(_targetLevelLoader)) {
			nextLevelLoader = _targetLevelLoader;
		}
		_queuedLevelLoaders.Remove(nextLevelLoader);
		_loadingLevelLoaders.Add(nextLevelLoader);
		nextLevelLoader.LoadLevelNow();
	}

	private void updateLoadSpeeds () {
		_numInitializingLevelLoaders = 0;
		foreach (LevelLoader levelLoader in _levelLoaders.Values) {
			if (levelLoader != null && levelLoader.isInitializing) {
				_numInitializingLevelLoaders++;
			}
		}
		foreach (LevelLoader levelLoader in _levelLoaders.Values) {
			if (levelLoader != null && levelLoader.isInitializing) {
				float loadSpeed = levelLoader.wantsToActivate ? LevelLoader.LIGHTSPEED : totalLoadSpeed / _numInitializingLevelLoaders;
				if (levelLoader.loadSpeed != loadSpeed) {
					levelLoader.loadSpeed = loadSpeed;
				}
			}
		}
	}

	// ---------------------------------------------------------------------------------------
	// Level lookups

	public int GetCurrentLevelIndex () {
		return _levelOrderManager.GetCurrentIndex();
	}

	public string GetCurrentLevelName () {
		return GetLevelNameByIndex(GetCurrentLevelIndex());
	}

	/// <summary>
	/// The level data of the user level or level creator being played, else null.
	/// </summary>
	public LevelData GetCurrentLevelData () {
		if (_currentLevelLoader != null) {
			UserGeneratedLevel userGeneratedLevel = _currentLevelLoader.level as UserGeneratedLevel;
			if (userGeneratedLevel != null) {
				return userGeneratedLevel.levelData;
			}
		}
		return null;
	}

	/// <summary>
	/// Next and previous follow the level order's progress direction.
	/// </summary>
	public int GetNextLevelIndex () {
		if (_levelOrderManager.levelProgress == LevelOrderManager.LevelProgress.Backwards) {
			return _levelOrderManager.GetPreviousIndex();
		}
		return _levelOrderManager.GetNextIndex();
	}

	public int GetPreviousLevelIndex () {
		if (_levelOrderManager.levelProgress == LevelOrderManager.LevelProgress.Backwards) {
			return _levelOrderManager.GetNextIndex();
		}
		return _levelOrderManager.GetPreviousIndex();
	}

	public int GetHubLevelIndex () {
		return _levelOrderManager.GetHubLevelIndex();
	}

	public string GetHubLevelName () {
		return _levelOrderManager.GetHubLevelName();
	}

	public int GetUserLevelIndex () {
		return _levelOrderManager.GetUserLevelIndex();
	}

	public int GetUserLevelCreatorIndex () {
		return _levelOrderManager.GetUserLevelCreatorIndex();
	}

	public int[] GetLevelIndexesByName (string levelName) {
		return _levelOrderManager.GetIndexesByName(levelName);
	}

	public string GetLevelNameByIndex (int levelIndex) {
		return _levelOrderManager.GetNameByIndex(levelIndex);
	}

	public bool Completable (string levelName) {
		int sceneIndex = Array.IndexOf(sceneNames, levelName);
		return sceneIndex >= 0 && sceneIndex < sceneCompletable.Length && sceneCompletable[sceneIndex];
	}

	/// <summary>
	/// Bonus levels carry "Bonus" in their scene name.
	/// </summary>
	public bool isBonus (string levelName) {
		return levelName != null && levelName.IndexOf(BONUS_LEVEL_MARK, StringComparison.OrdinalIgnoreCase) >= 0;
	}

	public bool isBonus (int levelIndex) {
		return isBonus(GetLevelNameByIndex(levelIndex));
	}

	/// <summary>
	/// A level of the order is unlocked when a joined player's user has completed it or the last
	/// completable, non-bonus level before it (the first such level is always open). The hub, user
	/// level and level creator are always open. With nobody joined the answer is
	/// unlockedWithoutPlayers: the level being played stays open, portals stay shut. Demo mode is
	/// left to the callers.
	/// </summary>
	public bool isUnlocked (int levelIndex, bool unlockedWithoutPlayers) {
		if (levelIndex == GetHubLevelIndex() || isUserLevelIndex(levelIndex)) {
			return true;
		}
		if (levelIndex < _levelOrderManager.GetFirstIndex() || levelIndex > _levelOrderManager.GetLastIndex()) {
			return false;
		}
		if (_playerManager.joinedPlayers.Count == 0) {
			return unlockedWithoutPlayers;
		}

		string levelName = GetLevelNameByIndex(levelIndex);
		string requiredLevelName = null;
		for (int i = levelIndex - 1; i >= _levelOrderManager.GetFirstIndex(); i--) {
			string otherLevelName = GetLevelNameByIndex(i);
			if (Completable(otherLevelName) && !isBonus(otherLevelName)) {
				requiredLevelName = otherLevelName;
				break;
			}
		}

		for (int i = 0; i < _playerManager.joinedPlayers.Count; i++) {
			UserProgress progress = _playerManager.joinedPlayers[i].user.progress;
			if (requiredLevelName == null || progress.LevelCompleted(requiredLevelName) || progress.LevelCompleted(levelName)) {
				return true;
			}
		}
		return false;
	}

	private bool isUserLevelIndex (int levelIndex) {
		return levelIndex == GetUserLevelIndex() || levelIndex == GetUserLevelCreatorIndex();
	}
}
