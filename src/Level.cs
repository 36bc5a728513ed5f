/*
 * Runs one loaded level scene, from resolving related levels through building its content and
 * spawning heroes to recording progress. Awake turns related level names into indexes and
 * registers with the scene manager. Setting levelIndex adds neighbouring indexes to those lists.
 * Initialize first waits for pre-initialize levels, then builds the terrain, items and safe-spots
 * generators one after another, each resumed by the previous builder's completion event, before
 * raising onLevelInitialized. Start creates heroes with their time bursts at entrance points,
 * creates portals at exits and subscribes to player events. Each frame the hero list is rebuilt
 * from the time bursts, achievement timers grow and the unlock state decides whether to redirect
 * or show the interrupted overlay.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

[Serializable]
public class Level : MonoBehaviour {
	
	/// <summary>
	/// Raised by initializeTerrainsAndItems once all three generator queues are empty and z layers
	/// have been updated.
	/// </summary>
	public event LevelEventDelegate onLevelInitialized;
	public event LevelEventDelegate onLevelRestart;
	/// <summary>
	/// Raised inside Destroy after delayers are cancelled but before the generators are torn down,
	/// so listeners can still reach them.
	/// </summary>
	public event LevelEventDelegate onLevelDestroyed;
	
	/// <summary>
	/// Raised by SpawnPortals for every entrance hero, including ones without a player, before the
	/// hero is reparented, grounded and deactivated.
	/// </summary>
	public event EntranceExitPointInitializedHeroDelegate onEntranceExitPointInitializedHero;
	/// <summary>
	/// Raised as the last step of InitializeHero, after position, rotation, name and z layer are
	/// set but before callers deactivate the hero.
	/// </summary>
	public event InitializedHeroDelegate onInitializedHero;
	public event SpawnedHeroDelegate onHeroSpawned;
	public event SpawnedHeroDelegate onHeroDied;
	
	public delegate void LevelEventDelegate();
	public delegate void EntranceExitPointInitializedHeroDelegate(Hero hero, EntranceExitPoint entranceExitPoint);
	public delegate void InitializedHeroDelegate(Hero hero);
	public delegate void SpawnedHeroDelegate(Hero hero);
	/// <summary>
	/// Receives the tick counter, which starts at 0 and rises by one per second in sendGameTick.
	/// </summary>
	public delegate void GameTickDelegate(int gameTick);
	
	public enum DieAction {
		Respawn,
		Restart,
		Exit
	}
	
	/// <summary>
	/// Quarter-turn steps that RotateLevel cycles through in either direction, wrapping from
	/// Rotate270 back to Rotate0.
	/// </summary>
	public enum ScreenRotation {
		Rotate0,
		Rotate90,
		Rotate180,
		Rotate270
	}
	
	public enum ScreenRotationDirection {
		CW,
		CCW
	}

	[SerializeField]
	[HideInInspector]
	public bool loadDifferentLevelWhenRestart = false;
	[SerializeField]
	[HideInInspector]
	public string customLevelToRestart = "";
	
	[SerializeField]
	[HideInInspector]
	public bool editorInitalized = false;
	[HideInInspector]
	[SerializeField]
	public string sceneName;
	
	[SerializeField]
	[HideInInspector]
	public TerrainGenerator[] terrainGenerators;
	
	[SerializeField]
	[HideInInspector]
	public ItemsGenerator itemsGenerator;
	
	[SerializeField]
	[HideInInspector]
	public SafeSpotsGenerator safeSpotsGenerator;

	[SerializeField]
	public GameCam gameCam;
	[HideInInspector]
	[SerializeField]
	public SafeArea safeArea;
	[HideInInspector]
	[SerializeField]
	public FollowCam[] followCams = new FollowCam[0];
	[HideInInspector]
	[SerializeField]
	public EntranceExitPoint[] entranceExitPoints;

	/// <summary>
	/// Holds every follow point made by AddCamFollowPoint; follow cams that follow hero points are
	/// handed this same list instance, so later additions reach them without reassigning.
	/// </summary>
	private List<CamFollowPoint> _camFollowPoints = new List<CamFollowPoint>();

	/// <summary>
	/// Copy of the pre-initialize list taken in setLevelIndex, so it keeps the full set while
	/// Initialize removes entries from the working list.
	/// </summary>
	private List<int> _preInitializeLevelIndexes = new List<int>();
	/// <summary>
	/// Scene names resolved in Awake to the first matching level index; names with no match are
	/// dropped.
	/// </summary>
	[SerializeField]
	public List<string> preInitializeLevels = new List<string>();

	private List<int> _loadInitializeLevelIndexes = new List<int>();
	[SerializeField]
	public List<string> loadInitializeLevels = new List<string>();

	/// <summary>
	/// When true, Start asks the scene manager to initialize the current level index.
	/// </summary>
	public bool preloadSelf = true;

	private ZLayerPositioner _zLayerPositioner;

	/// <summary>
	/// Filled by Initialize and drained one generator at a time by initializeTerrainsAndItems.
	/// </summary>
	private Queue<TerrainGenerator> _terrainsToInitialize;
	private Queue<ItemsGenerator> _itemsToInitialize;
	private Queue<SafeSpotsGenerator> _safeSpotsToInitialize;
	public DieAction dieAction;
	[SerializeField]
	public int preInitializeNumPreviousLevels = 0;
	[SerializeField]
	public int preInitializeNumNextLevels = 0;
	[SerializeField]
	public int loadInitializeNumPreviousLevels = 0;
	[SerializeField]
	public int loadInitializeNumNextLevels = 0;
	/// <summary>
	/// In handlePlayerJoin this forces the late-join path, placing the new hero near the other
	/// heroes instead of at an unspawned entrance.
	/// </summary>
	public bool treatAllEntrancePointsAsSpawned;
	public bool setActivity = false;

	public AudioClip musicClip;
	public bool fadeMusic;
	
	/// <summary>
	/// Seconds a demo hero must be idle, without having moved, before its player is made to leave
	/// on completion.
	/// </summary>
	private const float DEMO_IDLE_TIMEOUT = 5;
	/// <summary>
	/// Seconds between successive time burst spawns at one entrance, so 3 heroes spawn at 0, 0.25
	/// and 0.5 s.
	/// </summary>
	private const float HERO_SPAWN_DELAY = 0.25f;
	/// <summary>
	/// Horizontal spacing between heroes created side by side at one entrance point.
	/// </summary>
	private const float HERO_SPAWN_DISTANCE = 0.75f;
	/// <summary>
	/// Seconds the level must stay locked before handleLevelLocked runs; any unlocked frame in
	/// between cancels it.
	/// </summary>
	private const float LEVEL_LOCKED_DELAY = 1;

	protected SceneManager _sceneManager;
	private MusicManager _musicManager;
	private SoundManager _soundManager;
	private EventManager _eventManager;
	private GameManager _gameManager;
	protected CarryOverLevelData _carryOverLevelData;

	/// <summary>
	/// Working lists built in Awake and extended in setLevelIndex; Initialize removes
	/// pre-initialize entries as those levels finish.
	/// </summary>
	private List<int> _levelsToPreInitialize;
	private List<int> _levelsToLoadInitialize;
	
	protected PlayerManager _playerManager;
	protected GameGUI _gameGUI;
	private ScreenRotation _screenRotation;
	private SafeSpotsGenerator.SafeSpotData.SafeSpotGroup _safeSpotGroup;

	private int _levelIndex;

	private bool _isDestroyed;

	/// <summary>
	/// Refreshed by checkUnlocked on player join, leave, user switch and progress events; demo mode
	/// and the level-select redirect set it back to true.
	/// </summary>
	private bool _isUnlocked = true;
	/// <summary>
	/// The time bursts are the source of truth for heroes; _heroes is rebuilt from them.
	/// </summary>
	private List<TimeBurst> _timeBursts = new List<TimeBurst>();
	private List<Hero> _heroes = new List<Hero>();
	/// <summary>
	/// Distinct users of the joined players, captured on unlocked frames and compared against the
	/// joined players once the level is locked.
	/// </summary>
	private List<User> _unlockedUsers;
	private CallDelayer _lockedDelayer;
	private int _gameTickNum;
	private CallDelayer _gameTickDelayer;
	public GameTickDelegate onGameTick;
	public AudioClip gameTickSound;

	private RetryPoint _retryPoint;
	/// <summary>
	/// playedTime and dancedTime only accumulate while non-negative; HeroSpawned lifts negative
	/// values to zero, which starts both timers.
	/// </summary>
	private UserAchievement.LevelAchievementData _achievementData = new UserAchievement.LevelAchievementData();
	/// <summary>
	/// Left at 0 unless a CustomLevel component supplies it in Start; only entrance points in this
	/// group are used for spawning.
	/// </summary>
	private int _entrancePointGroupNum;

	public List<int> preInitializeLevelIndexes {
		get{ return _preInitializeLevelIndexes; }
	}

	public List<int> loadInitializeLevelIndexes {
		get{ return _loadInitializeLevelIndexes; }
	}

	public ScreenRotation screenRotation {
		get{ return _screenRotation; }
	}

	public SafeSpotsGenerator.SafeSpotData.SafeSpotGroup safeSpotGroup {
		get{ return _safeSpotGroup; }
	}

	/// <summary>
	/// Setting the index has side effects: both level lists are extended, and every load-initialize
	/// level is initialized again.
	/// </summary>
	public int levelIndex {
		set{ setLevelIndex(value); }
	}

	public bool isDestroyed {
		get{ return _isDestroyed; }
	}

	public bool isUnlocked {
		get{ return _isUnlocked; }
	}

	public List<TimeBurst> timeBursts {
		get{ return _timeBursts; }
	}

	/// <summary>
	/// Rebuilt from the time bursts on every read, so callers see heroes whose objects are gone
	/// drop out.
	/// </summary>
	public List<Hero> heroes {
		get {
			updateHeroes();
			return _heroes;
		}
	}

	/// <summary>
	/// Looked up lazily; while no RetryPoint child is found, every read searches again.
	/// </summary>
	public RetryPoint retryPoint {
		get {
			if (_retryPoint == null) {
				_retryPoint = GetComponentInChildren<RetryPoint>();
			}
			
			return _retryPoint;
		}
	}

	/// <summary>
	/// Passes the flag to every terrain generator and to the items generator; the safe-spots
	/// generator is not included.
	/// </summary>
	public bool abortBuilding {
		set {
			foreach (TerrainGenerator terrainGenerator in terrainGenerators) {
				terrainGenerator.abortBuilding = value;
			}
			itemsGenerator.abortBuilding = value;
		}
	}

	/// <summary>
	/// Applies the speed to every terrain generator and to the items generator; the safe-spots
	/// generator is not included.
	/// </summary>
	public float loadSpeed {
		set {
			foreach (TerrainGenerator terrainGenerator in terrainGenerators) {
				terrainGenerator.loadSpeed = value;
			}
			itemsGenerator.loadSpeed = value;
		}
	}

	protected virtual void Awake () {
		// Shared managers are fetched from ObjectPool here so that Start, Update and the event
		// handlers can use them.
		_sceneManager = ObjectPool.sceneManager;
		_musicManager = ObjectPool.musicManager;
		_soundManager = ObjectPool.soundManager;
		_eventManager = ObjectPool.eventManager;
		_gameManager = ObjectPool.gameManager;
		_carryOverLevelData = ObjectPool.carryOverLevelData;
		_playerManager = ObjectPool.playerManager;
		_gameGUI = ObjectPool.gameGUI;

		_unlockedUsers = new List<User>();
		_zLayerPositioner = GetComponent<ZLayerPositioner>();

		// Strips a Controls component from the level and from its game camera, logging the scene
		// name so the scene can be corrected.
		Controls controls = GetComponent<Controls>();
		if (controls != null) {
			Debug.LogWarning("Removing Level controls component! Please cleanup scene: " + sceneName);
			Destroy(controls);
		}

		if (gameCam != null) {
			controls = gameCam.GetComponent<Controls>();
			if (controls != null) {
				Debug.LogWarning("Removing GameCam controls component! Please cleanup scene: " + sceneName);
				Destroy(controls);
			}
		}

		if (Application.loadedLevelName == sceneName) {
			// This scene was loaded, but is supposed to be initialized first
			// Consider this a debug mode only
			
			_sceneManager.startLevelName = sceneName;
			Application.LoadLevel(0);
			// Returning here skips building the level lists and registering with the scene
			// manager.
			return;
		}

		_levelsToPreInitialize = new List<int>();
		// Keeps the configured order, which is the order Initialize waits on; only the first index
		// found for each name is used.
		for (int i = 0; i < preInitializeLevels.Count; i++) {
			int[] levels = _sceneManager.GetLevelIndexesByName(preInitializeLevels[i]);
			if (levels.Length > 0) {
				_levelsToPreInitialize.Add(levels[0]);
			}
		}

		_levelsToLoadInitialize = new List<int>();
		for (int i = 0; i < loadInitializeLevels.Count; i++) {
			int[] levels = _sceneManager.GetLevelIndexesByName(loadInitializeLevels[i]);
			if (levels.Length > 0) {
				_levelsToLoadInitialize.Add(levels[0]);
			}
		}

		// Registers only after both working lists exist, because setLevelIndex and Initialize read
		// them.
		_sceneManager.OnLevelLoaded(this, sceneName);
	}

	/// <summary>
	/// Routes Unity's destruction into Destroy, whose _isDestroyed guard keeps teardown from
	/// running twice after an explicit call.
	/// </summary>
	private void OnDestroy () {
		Destroy();
	}
	
	private void Start () {
		_gameGUI.skipVideoIndicator.Hide();
		_gameGUI.gameInterruptedOverlay.Enable();

		// The group number must be known before SpawnPortals, which filters entrances by it.
		CustomLevel customLevel = GetComponent<CustomLevel>();
		if (customLevel != null) {
			_entrancePointGroupNum = customLevel.GetEntrancePointGroupNum();
		}

		if (musicClip != null) {
			// The parameter is consumed, so the current music is kept for this load only and the
			// next level plays its clip again.
			if (_carryOverLevelData.ContainsParameter("DoNotResetMusic")) {
				_carryOverLevelData.ClearParameter("DoNotResetMusic");
			} else {
				_musicManager.PlayMusicClip(musicClip, fadeMusic);
			}
		}

		if (setActivity) {
			_eventManager.SetActivity(this, string.Empty);
		}

		if (preloadSelf) {
			_sceneManager.InitializeLevel(_sceneManager.GetCurrentLevelIndex());
		}

		// Portals and heroes are created first so that UpdateCamFollowPoints hands their new
		// follow points to the cameras.
		SpawnPortals();
		UpdateCamFollowPoints();
		
		// Players already joined at this point are handled by SpawnPortals; these handlers only
		// react to later changes.
		_playerManager.onPlayerJoin += handlePlayerJoin;
		_playerManager.onPlayerLeave += handlePlayerLeave;
		_playerManager.onPlayerUserSwitch += handlePlayersChanged;
		_playerManager.onPlayerUserProgressUpdated += handlePlayersChanged;
		
		_lockedDelayer = new CallDelayer();

		_gameTickDelayer = new CallDelayer();
		_gameTickNum = 0;
		// Tick 0 fires one second after Start; sendGameTick then reschedules itself every second.
		_gameTickDelayer.DelayCall(sendGameTick, 1, UpdateType.Update);
	}
	
	private void Update () {
		if (_isDestroyed) { return; }

		// Refreshed every frame so the dance check below and RotateLevel see the current heroes.
		updateHeroes();

		if (_achievementData.playedTime >= 0) {
			_achievementData.playedTime += Time.deltaTime;
		}

		if (_achievementData.dancedTime >= 0) {
			// dancedTime grows only when no active hero is not dancing; with no heroes at all Find
			// returns null, so it grows then as well.
			if (_heroes.Find(delegate (Hero hero) {
					return hero.gameObject.activeSelf && !hero.isDancing;
				}) == null) {
				_achievementData.dancedTime += Time.deltaTime;
			}
		}
		
		if (_isUnlocked) {
			_lockedDelayer.Cancel();
			// While the interrupted overlay is up, an unlocked frame only hides it; the user
			// snapshot is refreshed on later frames.
			if (_gameGUI.gameInterruptedOverlay.isEnabled && _gameGUI.gameInterruptedOverlay.isShowing) {
				_gameGUI.gameInterruptedOverlay.Hide(false, 1);
			} else {
				_unlockedUsers.Clear();
				for (int i = 0; i < _playerManager.joinedPlayers.Count; i++) {
					Player player = _playerManager.joinedPlayers[i];
					if (!_unlockedUsers.Contains(player.user)) {
						_unlockedUsers.Add(player.user);
					}
				}
			}
		} else {
			// Demo mode unlocks at once; otherwise the delayer is armed once and handleLevelLocked
			// fires only if the lock lasts LEVEL_LOCKED_DELAY seconds.
			if (_gameManager.inDemoMode) {
				Debug.LogWarning("Unlocking " + sceneName + " in demo mode!");
				_isUnlocked = true;
			} else {
				if (!_lockedDelayer.isArmed) {
					_lockedDelayer.DelayCall(handleLevelLocked, LEVEL_LOCKED_DELAY, UpdateType.Update);
				}
			}
		}
	}

	/// <summary>
	/// CW moves one quarter forward and CCW one back, with wrapping: Rotate270 CW gives Rotate0,
	/// and Rotate0 CCW gives Rotate270 through the default case.
	/// </summary>
	public void RotateLevel (ScreenRotationDirection screenRotationDirection) {
		ScreenRotation screenRotation = _screenRotation;
		if (screenRotationDirection == ScreenRotationDirection.CW) {
			switch (_screenRotation) {
			case ScreenRotation.Rotate90:
				screenRotation = ScreenRotation.Rotate180;
				break;
			case ScreenRotation.Rotate180:
				screenRotation = ScreenRotation.Rotate270;
				break;
			case ScreenRotation.Rotate270:
				screenRotation = ScreenRotation.Rotate0;
				break;
			default:
				screenRotation = ScreenRotation.Rotate90;
				break;
			}
		} else if (screenRotationDirection == ScreenRotationDirection.CCW) {
			switch (_screenRotation) {
			case ScreenRotation.Rotate90:
				screenRotation = ScreenRotation.Rotate0;
				break;
			case ScreenRotation.Rotate180:
				screenRotation = ScreenRotation.Rotate90;
				break;
			case ScreenRotation.Rotate270:
				screenRotation = ScreenRotation.Rotate180;
				break;
			default:
				screenRotation = ScreenRotation.Rotate270;
				break;
			}
		}
		RotateLevel(screenRotation);
	}

	/// <summary>
	/// Rotates the camera and the heroes in the last rebuilt list; heroes created later read
	/// screenRotation in InitializeHero.
	/// </summary>
	public void RotateLevel (ScreenRotation screenRotation) {
		_screenRotation = screenRotation;

		gameCam.Rotate(screenRotation);
		for (int i = 0; i < _heroes.Count; i++) {
			_heroes[i].Rotate(screenRotation);
		}
	}

	public void SetSafeSpotGroup (SafeSpotsGenerator.SafeSpotData.SafeSpotGroup safeSpotGroup) {
		_safeSpotGroup = safeSpotGroup;
	}
	
	protected virtual void setLevelIndex (int levelIndex) {
		_levelIndex = levelIndex;
		// Pre-initialize indexes are added first; the load-initialize step also requests
		// initialization of each of its levels.
		preInitializeNumLevels();
		loadInitializeNumLevels();
	}
	
	private void updateHeroes () {
		// Unity's overloaded null check makes heroes whose objects were destroyed drop out here.
		_heroes.Clear();
		for (int i = 0; i < _timeBursts.Count; i++) {
			if (_timeBursts[i].hero != null) {
				_heroes.Add(_timeBursts[i].hero);
			}
		}
	}
	
	private void preInitializeNumLevels () {
		// Next levels are added before previous ones and duplicates are skipped; with index 3 and
		// one previous level, 2 is added.
		for (int i = 0; i < preInitializeNumNextLevels; i++) {
			if (!_levelsToPreInitialize.Contains(_levelIndex + 1 + i)) {
				_levelsToPreInitialize.Add(_levelIndex + 1 + i);
			}
		}
		for (int i = 0; i < preInitializeNumPreviousLevels; i++) {
			if (!_levelsToPreInitialize.Contains(_levelIndex - 1 - i)) {
				_levelsToPreInitialize.Add(_levelIndex - 1 - i);
			}
		}
		
		// A copy is exposed so that Initialize can remove entries from the working list without
		// changing what callers see.
		_preInitializeLevelIndexes = new List<int>(_levelsToPreInitialize);
	}
	
	private void loadInitializeNumLevels () {
		for (int i = 0; i < loadInitializeNumNextLevels; i++) {
			if (!_levelsToLoadInitialize.Contains(_levelIndex + 1 + i)) {
				_levelsToLoadInitialize.Add(_levelIndex + 1 + i);
			}
		}
		for (int i = 0; i < loadInitializeNumPreviousLevels; i++) {
			if (!_levelsToLoadInitialize.Contains(_levelIndex - 1 - i)) {
				_levelsToLoadInitialize.Add(_levelIndex - 1 - i);
			}
		}
		
		_loadInitializeLevelIndexes = new List<int>(_levelsToLoadInitialize);

		// Every load-initialize level, whether named in Awake or added by count, is handed to the
		// scene manager each time the index is set.
		for (int i = 0; i < _levelsToLoadInitialize.Count; i++) {
			_sceneManager.InitializeLevel(_levelsToLoadInitialize[i]);
		}
	}
	
	/// <summary>
	/// Listeners hear of the restart before the scene manager starts the fade-to-black restart.
	/// </summary>
	public virtual void Restart () {
		if (onLevelRestart != null) {
			onLevelRestart();
		}

		_sceneManager.RestartLevel(SceneManager.TransitionEffect.FadeToBlack);
	}

	/// <summary>
	/// Idempotent through _isDestroyed; the delayer null checks cover a level destroyed before
	/// Start created them.
	/// </summary>
	public void Destroy () {
		if (_isDestroyed) { return; }
		_isDestroyed = true;
		
		_playerManager.onPlayerJoin -= handlePlayerJoin;
		_playerManager.onPlayerLeave -= handlePlayerLeave;
		_playerManager.onPlayerUserSwitch -= handlePlayersChanged;
		_playerManager.onPlayerUserProgressUpdated -= handlePlayersChanged;

		if (_lockedDelayer != null) {
			_lockedDelayer.Cancel();
		}
		if (_gameTickDelayer != null) {
			_gameTickDelayer.Cancel();
		}

		if (onLevelDestroyed != null) {
			onLevelDestroyed();
		}

		foreach (TerrainGenerator terrainGenerator in terrainGenerators) {
			terrainGenerator.Destroy();
		}
		itemsGenerator.Destroy();
		safeSpotsGenerator.Destroy();
	}
	
	public void Initialize () {
		// Handles the head of the list only: an unloaded level is requested and waited on, an
		// initialized one is dropped and the next checked by recursion, and a loaded but
		// uninitialized one is just waited on. Completion arrives through OnLevelPreInitialized.
		if (_levelsToPreInitialize.Count > 0) {
			if (!_sceneManager.levelLoaders.ContainsKey(_levelsToPreInitialize[0])) {
				_sceneManager.InitializeLevel(_levelsToPreInitialize[0]);
			} else {
				if (_sceneManager.levelLoaders[_levelsToPreInitialize[0]].isInitialized) {
					_levelsToPreInitialize.RemoveAt(0);
					Initialize();
				}
			}
			return;
		}

		// Queues are rebuilt on each call; the items and safe-spots queues each hold one
		// generator.
		_terrainsToInitialize = new Queue<TerrainGenerator>(terrainGenerators);
		_itemsToInitialize = new Queue<ItemsGenerator>(new List<ItemsGenerator>() { itemsGenerator });
		_safeSpotsToInitialize = new Queue<SafeSpotsGenerator>(new List<SafeSpotsGenerator>() { safeSpotsGenerator });
		
		CallDelayer callDelayer = new CallDelayer();
		// The build starts half a second later instead of in this call.
		callDelayer.DelayCall(initializeTerrainsAndItems, 0.5f, UpdateType.Update);
	}
	
	/// <summary>
	/// Indexes that are not waiting are ignored; a match is removed by value and Initialize
	/// re-checks the new head.
	/// </summary>
	public void OnLevelPreInitialized (int preInitLevelIndex) {
		if (_levelsToPreInitialize.Contains(preInitLevelIndex)) {
			_levelsToPreInitialize.Remove(preInitLevelIndex);
			
			Initialize();
		}
	}
	
	/// <summary>
	/// Builds one generator at a time: each builder's completion handler calls back here, so all
	/// terrains finish first, then items, then safe spots. With no terrain generators the chain
	/// starts at items.
	/// </summary>
	protected virtual void initializeTerrainsAndItems () {
		if (_terrainsToInitialize.Count > 0) {
			initializeTerrain(_terrainsToInitialize.Dequeue());
		} else if (_itemsToInitialize.Count > 0) {
			initializeItems(_itemsToInitialize.Dequeue());
		} else if (_safeSpotsToInitialize.Count > 0) {
			initializeSafeSpots(_safeSpotsToInitialize.Dequeue());
		} else {
			UpdateZLayers();
			
			if (onLevelInitialized != null) {
				onLevelInitialized();
			}
		}
	}
	
	private void initializeTerrain (TerrainGenerator terrainGenerator) {
		// Subscribes before Initialize so a build that completes at once is still seen.
		terrainGenerator.onBuildComplete += handleOnInitializeTerrainDone;
		terrainGenerator.Initialize(this, _sceneManager);
	}
	
	private void handleOnInitializeTerrainDone (TerrainGenerator terrainGenerator) {
		// Unsubscribing keeps a later completion from the same generator from advancing the queue
		// a second time.
		terrainGenerator.onBuildComplete -= handleOnInitializeTerrainDone;
		initializeTerrainsAndItems();
	}
	
	private void initializeItems (ItemsGenerator itemsGenerator) {
		itemsGenerator.onBuildComplete += handleOnInitializeItemsDone;
		itemsGenerator.Initialize(this, _sceneManager);
	}
	
	private void handleOnInitializeItemsDone (ItemsGenerator itemsGenerator) {
		itemsGenerator.onBuildComplete -= handleOnInitializeItemsDone;
		initializeTerrainsAndItems();
	}
	
	protected virtual void initializeSafeSpots (SafeSpotsGenerator safeSpotsGenerator) {
		safeSpotsGenerator.onBuildComplete += handleOnInitializeSafeSpotsDone;
		safeSpotsGenerator.Initialize(_sceneManager);
	}
	
	protected virtual void handleOnInitializeSafeSpotsDone (SafeSpotsGenerator safeSpotsGenerator) {
		safeSpotsGenerator.onBuildComplete -= handleOnInitializeSafeSpotsDone;
		initializeTerrainsAndItems();
	}

	private void handlePlayerJoin (Player player) {
		// The unlock state is refreshed before the new hero is placed.
		checkUnlocked();

		// autoSpawn stays true only if every entrance in the current group has already spawned its
		// heroes.
		bool autoSpawn = true;
		for (int i = 0; i < entranceExitPoints.Length; i++) {
			EntranceExitPoint entranceExitPoint = entranceExitPoints[i];
			if (entranceExitPoint.entranceOrExit == EntranceExitPoint.EntranceOrExit.Entrance &&
			    entranceExitPoint.hasSpawnedHeroes == false && 
			    entranceExitPoint.entrancePointGroupNum == _entrancePointGroupNum) {
				autoSpawn = false;
				break;
			}
		}

		// Average of active hero positions; stays at the origin when no hero is active.
		Vector2 centerPosition = new Vector2(0, 0);
		int numHeroesWithPosition = 0;
		for (int i = 0; i < _heroes.Count; i++) {
			if (_heroes[i].gameObject != null && _heroes[i].gameObject.activeSelf) {
				centerPosition += new Vector2(_heroes[i].transform.position.x, _heroes[i].transform.position.y);
				numHeroesWithPosition++;
			}
		}
		if (numHeroesWithPosition > 0) {
			centerPosition /= (float)numHeroesWithPosition;
		}

		// Counts places taken by earlier entrances. An entrance with a limit is skipped while the
		// count is below that limit; with two entrances limited to 1, the first raises the count
		// to 1 and the second is used.
		int numJoinedPlayers = 0;
		for (int i = 0; i < entranceExitPoints.Length; i++) {
			EntranceExitPoint entranceExitPoint = entranceExitPoints[i];

			if (entranceExitPoint.entranceOrExit != EntranceExitPoint.EntranceOrExit.Entrance ||
			    entranceExitPoint.entrancePointGroupNum != _entrancePointGroupNum) {
				continue;
			}
			if (entranceExitPoint.numPlayersToSpawn != -1 && numJoinedPlayers < entranceExitPoint.numPlayersToSpawn) {
				numJoinedPlayers++;
				continue;
			}
			// Late-join path: the hero appears one unit above the safe spot closest to the heroes'
			// centre, its time burst is forced enabled and spawned at once, and the loop ends.
			if (autoSpawn || treatAllEntrancePointsAsSpawned) {
				Hero hero = InitializeHero(player, entranceExitPoint.heroType, centerPosition, entranceExitPoint.spawnHighDefHero);
				centerPosition = hero.FindClosestSafeSpot(centerPosition).transform.position + new Vector3(0, 1);
				hero.SetPosition(centerPosition);

				hero.transform.parent = transform;
				hero.gameObject.SetActive(false);

				CamFollowPoint camFollowPoint = AddCamFollowPoint(hero, hero.transform);
				camFollowPoint.isActive = true;

				GameObject timeBurstObject = (GameObject)GameObjectExt.Instantiate(
					Resources.Load("Items/TimeBurst") as GameObject,
					true, camFollowPoint, hero, this);
				TimeBurst timeBurst = timeBurstObject.GetComponent<TimeBurst>();
				
				timeBurst.transform.position = new Vector3(centerPosition.x, centerPosition.y, timeBurst.transform.position.z);
				timeBurst.transform.parent = transform;

				ZLayer zLayer = timeBurst.GetComponent<ZLayer>();
				if (_zLayerPositioner != null && zLayer != null) {
					_zLayerPositioner.ZLayerInstantiated(zLayer, transform);
				}
			
				_timeBursts.Add(timeBurst);
				
				if (player != null) {
					player.hero = hero;
				}

				timeBurst.Spawn();

				break;
			} else {
				// The new player takes the first entrance that has not spawned yet; its time burst
				// waits for SpawnHeroes on that entrance, which finds the player through
				// AddPlayer.
				if (!entranceExitPoint.hasSpawnedHeroes) {
					Hero hero = InitializeHero(player, entranceExitPoint.heroType, entranceExitPoint.transform.position, entranceExitPoint.spawnHighDefHero);

					hero.transform.parent = entranceExitPoint.transform.parent;
					hero.gameObject.SetActive(false);

					CamFollowPoint camFollowPoint = AddCamFollowPoint(hero, hero.transform);
					camFollowPoint.isActive = true;

					GameObject timeBurstObject = (GameObject)GameObjectExt.Instantiate(
						Resources.Load("Items/TimeBurst") as GameObject,
						entranceExitPoint.timeBurstEnabled, camFollowPoint, hero, this);
					TimeBurst timeBurst = timeBurstObject.GetComponent<TimeBurst>();
					
					timeBurst.transform.position = entranceExitPoint.transform.position;
					timeBurst.transform.parent = entranceExitPoint.transform.parent;

					ZLayer zLayer = timeBurst.GetComponent<ZLayer>();
					if (_zLayerPositioner != null && zLayer != null) {
						_zLayerPositioner.ZLayerInstantiated(zLayer, transform);
					}
					
					_timeBursts.Add(timeBurst);
					
					player.hero = hero;
					entranceExitPoint.AddPlayer(player);

					break;
				} else {
					numJoinedPlayers++;
				}
			}
		}
	}
	
	private void handlePlayerLeave (Player player) {
		checkUnlocked();
	}
	
	private void handlePlayersChanged (Player player) {
		checkUnlocked();
	}

	private void handleLevelLocked () {
		// An empty snapshot counts as all users still joined, which leads to the level-select
		// redirect.
		bool allUsersAreStillJoined = true;
		for (int i = 0; i < _unlockedUsers.Count; i++) {
			bool userIsJoined = false;
			for (int k = 0; k < _playerManager.joinedPlayers.Count; k++) {
				if (_playerManager.joinedPlayers[k].user == _unlockedUsers[i]) {
					userIsJoined = true;
					break;
				}
			}
			if (!userIsJoined) {
				allUsersAreStillJoined = false;
			}
		}

		// The lock is not explained by users leaving, so play is sent back to level select and the
		// level is marked unlocked to stop further calls.
		if (allUsersAreStillJoined) {
			Debug.LogWarning("Level is locked and all users are still joined. Redirecting to hub!");
			_sceneManager.GoToLevelSelect(SceneManager.TransitionEffect.FadeToBlack);
			_isUnlocked = true;
		} else {
			// Some users are gone, so the overlay lists the users from the snapshot and waits for
			// them; it is shown only if not already showing.
			if (_gameGUI.gameInterruptedOverlay.isEnabled && !_gameGUI.gameInterruptedOverlay.isShowing) {
				Debug.LogWarning("Level is locked and some users are gone. Showing game interrupted overlay!");
				_gameGUI.gameInterruptedOverlay.Show(_unlockedUsers, 0);
			}
		}
	}

	private void checkUnlocked () {
		_isUnlocked = _sceneManager.isUnlocked(_levelIndex, true);
	}
	
	private void sendGameTick () {
		// Stops rescheduling once the level is completed; the counter advances even when nobody
		// listens, and the sound plays only when there is a listener.
		if (!_achievementData.isCompleted) {
			if (onGameTick != null) {
				if (gameTickSound != null) {
					_soundManager.PlaySoundEffect(gameTickSound);
				}
				onGameTick(_gameTickNum);
			}
			_gameTickNum++;
			_gameTickDelayer.DelayCall(sendGameTick, 1, UpdateType.Update);
		}
	}

	/// <summary>
	/// The new object sits at the parent's origin; cameras only follow it once
	/// UpdateCamFollowPoints shares the list.
	/// </summary>
	public CamFollowPoint AddCamFollowPoint (Hero hero, Transform parentTransform) {
		CamFollowPoint camFollowPoint = (new GameObject("camFollowPoint", typeof(CamFollowPoint))).GetComponent<CamFollowPoint>();
		camFollowPoint.transform.parent = parentTransform;
		camFollowPoint.transform.localPosition = Vector3.zero;
		camFollowPoint.hero = hero;
		_camFollowPoints.Add(camFollowPoint);
		return camFollowPoint;
	}

	public void UpdateCamFollowPoints () {
		// Cameras flagged to follow hero points receive the list instance itself, not a copy.
		_camFollowPoints.RemoveEmpties();
		for (int i = 0; i < followCams.Length; i++) {
			FollowCam followCam = followCams[i];
			if (followCam.followHeroCamFollowPoints) {
				followCam.camFollowPoints = _camFollowPoints;
			}
		}
	}

	public virtual void SpawnPortals () {
		// Joined players are handed out in join order; each entrance in the group takes up to
		// numPlayersToSpawn of the remaining players, or all of them when the value is -1.
		List<Player> unspawnedPlayers = new List<Player>(_playerManager.joinedPlayers);
		
		for (int i = 0; i < entranceExitPoints.Length; i++) {
			EntranceExitPoint entranceExitPoint = entranceExitPoints[i];
			
			if (entranceExitPoint.entranceOrExit == EntranceExitPoint.EntranceOrExit.Entrance &&
			    entranceExitPoint.entrancePointGroupNum == _entrancePointGroupNum) {
				List<Player> players = new List<Player>();
				int numJoinedPlayers = 0;
				List<Player> removePlayers = new List<Player>();
				for (int k = 0; k < unspawnedPlayers.Count; k++) {
					Player player = unspawnedPlayers[k];
					if (entranceExitPoint.numPlayersToSpawn != -1 && numJoinedPlayers >= entranceExitPoint.numPlayersToSpawn) {
						break;
					}
					entranceExitPoint.AddPlayer(player);
					players.Add(player);
					removePlayers.Add(player);
					numJoinedPlayers++;
				}
				for (int k = 0; k < removePlayers.Count; k++) {
					unspawnedPlayers.Remove(removePlayers[k]);
				}

				// Null entries add heroes without players; they are registered through
				// AddEmptyHero below.
				for (int k = 0; k < entranceExitPoint.numHeroesWithoutPlayer; k++) {
					players.Add(null);
				}
				
				int numPlayersSpawned = 0;
				int numPlayersToSpawn = players.Count;
				for (int k = 0; k < players.Count; k++) {
					Player player = players[k];
					// Centres the row on the entrance: with 3 heroes the x offsets are 0.75, 0 and
					// -0.75; with 2 they are 0.375 and -0.375.
					Vector2 offset = new Vector2(numPlayersSpawned-(numPlayersToSpawn-1)*0.5f, 0) * -HERO_SPAWN_DISTANCE;
					
					if (entranceExitPoint.overrideCurrentHeroType) {
						player.currentHeroType = entranceExitPoint.heroType;
					}
					
					// The follow point hangs on the entrance and has no hero, and is active from
					// the start only if the entrance asks for it.
					CamFollowPoint camFollowPoint = AddCamFollowPoint(null, entranceExitPoint.transform);
					camFollowPoint.isActive = entranceExitPoint.camFollowPointFromStart;
					
					Hero.HeroType heroType = Hero.HeroType.RegularGuy;
					if (entranceExitPoint.spawnCurrentHeroType) {
						heroType = player.currentHeroType;
					} else {
						heroType = entranceExitPoint.heroType;
					}
					
					Hero hero = InitializeHero(player, heroType, (Vector2)entranceExitPoint.transform.position+offset, entranceExitPoint.spawnHighDefHero);
					if (player == null) {
						entranceExitPoint.AddEmptyHero(hero);
					}
					if (onEntranceExitPointInitializedHero != null) {
						onEntranceExitPointInitializedHero(hero, entranceExitPoint);
					}
					
					hero.transform.parent = entranceExitPoint.transform.parent;
					// The hero is grounded and then deactivated; its time burst sits at the same
					// offset and reveals it when spawned.
					hero.SnapToGround();
					hero.gameObject.SetActive(false);
					
					GameObject timeBurstObject = (GameObject)GameObjectExt.Instantiate(
						Resources.Load("Items/TimeBurst") as GameObject,
						entranceExitPoint.timeBurstEnabled, camFollowPoint, hero, this);
					TimeBurst timeBurst = timeBurstObject.GetComponent<TimeBurst>();
					
					timeBurst.transform.position = entranceExitPoint.transform.position+(Vector3)offset;
					timeBurst.transform.parent = entranceExitPoint.transform.parent;
					
					ZLayer zLayer = timeBurst.GetComponent<ZLayer>();
					if (_zLayerPositioner != null && zLayer != null) {
						_zLayerPositioner.ZLayerInstantiated(zLayer, transform);
					}
					
					_timeBursts.Add(timeBurst);
					
					if (player != null) {
						player.hero = hero;
					}
					
					numPlayersSpawned++;
				}

				// Spawns at once only the time bursts of this entrance's players; otherwise
				// SpawnHeroes must be called later.
				if (entranceExitPoint.autoSpawnEnabled) {
					SpawnHeroes(entranceExitPoint);
				}
			} else if (entranceExitPoint.entranceOrExit == EntranceExitPoint.EntranceOrExit.Exit) {
				// Exits receive a ball portal with its preview number or a plain portal, placed
				// and parented like the exit point.
				if (entranceExitPoint.isBallPortal) {
					PortalBall portalBall = ((GameObject)GameObjectExt.Instantiate(Resources.Load("PortalBall") as GameObject, entranceExitPoint, this)).GetComponent<PortalBall>();
					entranceExitPoint.portal = portalBall;
					portalBall.previewNum = entranceExitPoint.ballPortalPreview;
				} else {
					entranceExitPoint.portal = ((GameObject)GameObjectExt.Instantiate(Resources.Load("Portal") as GameObject, entranceExitPoint, this)).GetComponent<Portal>();
				}
				entranceExitPoint.portal.transform.position = entranceExitPoint.transform.position;
				entranceExitPoint.portal.transform.parent = entranceExitPoint.transform.parent;
				
				ZLayer zLayer = entranceExitPoint.portal.GetComponent<ZLayer>();
				if (_zLayerPositioner != null && zLayer != null) {
					_zLayerPositioner.ZLayerInstantiated(zLayer, transform);
				}
			}
		}
	}

	public void DestroyHero (Hero hero) {
		// Matching time bursts are cleared but stay in _timeBursts.
		foreach (TimeBurst timeBurst in _timeBursts) {
			if (timeBurst.hero == hero) {
				timeBurst.Clear();
			}
		}
		Destroy(hero.gameObject);
	}
	
	/// <summary>
	/// Applies the same delay to every entrance point.
	/// </summary>
	public void SpawnHeroes (float delay = 0) {
		foreach (EntranceExitPoint entranceExitPoint in entranceExitPoints) {
			SpawnHeroes(entranceExitPoint, delay);
		}
	}
	
	public void SpawnHeroes (EntranceExitPoint entranceExitPoint, float delay = 0) {
		// Unity's overloaded check makes calls on a destroyed level do nothing.
		if (this != null) {
			if (delay <= 0) {
				int numHeroesSpawned = 0;
				// Spawns unspawned time bursts whose hero's player belongs to this entrance,
				// staggered by HERO_SPAWN_DELAY; the entrance is marked spawned even if none
				// matched.
				for (int i = 0; i < _timeBursts.Count; i++) {
					if (_timeBursts[i].hero != null &&
					    !_timeBursts[i].hasSpawnedHero &&
					    Array.IndexOf(entranceExitPoint.players, _timeBursts[i].hero.player) >= 0) {
						_timeBursts[i].Spawn(numHeroesSpawned*HERO_SPAWN_DELAY);
						numHeroesSpawned++;
					}
				}
				entranceExitPoint.hasSpawnedHeroes = true;
			} else {
				// A positive delay goes through the coroutine, which calls back here with zero
				// delay.
				StartCoroutine(delayedSpawnHeroes(entranceExitPoint, delay));
			}
		}
	}

	private void levelUpdate (Hero hero) {
		// Progress is written once per distinct user, even when several players share one user.
		List<User> savedUsers = new List<User>();
		for (int i = 0; i < _playerManager.joinedPlayers.Count; i++) {
			Player player = _playerManager.joinedPlayers[i];
			if (!savedUsers.Contains(player.user)) {
				player.user.progress.UnlockAchievements(player, hero, sceneName, _achievementData);
				savedUsers.Add(player.user);
			}
		}
	}

	private void levelCompleted (Hero hero) {
		// In demo mode, players whose heroes stayed idle past DEMO_IDLE_TIMEOUT without moving are
		// made to leave before completion is recorded.
		if (_gameManager.inDemoMode) {
			for (int i = 0; i < _heroes.Count; i++) {
				if (_heroes[i].player != null && !_heroes[i].hasMoved && _heroes[i].idleTime > DEMO_IDLE_TIMEOUT) {
					_heroes[i].player.Leave();
				}
			}
		}

		List<User> savedUsers = new List<User>();
		for (int i = 0; i < _playerManager.joinedPlayers.Count; i++) {
			Player player = _playerManager.joinedPlayers[i];
			if (!savedUsers.Contains(player.user)) {
				player.user.progress.LevelCompleted(player, hero, sceneName, true, _achievementData, true);
				savedUsers.Add(player.user);
			}
		}
	}

	/// <summary>
	/// The first spawn starts the played and danced timers, which Update then accumulates.
	/// </summary>
	public void HeroSpawned (Hero hero) {
		if (_achievementData.playedTime < 0) {
			_achievementData.playedTime = 0;
		}
		if (_achievementData.dancedTime < 0) {
			_achievementData.dancedTime = 0;
		}

		if (onHeroSpawned != null) {
			onHeroSpawned(hero);
		}
	}
	
	public void HeroDied (Hero hero) {
		// A death is counted before achievements are evaluated, so the update sees the new
		// livesUsed.
		_achievementData.livesUsed += 1;
		levelUpdate(hero);
		if (onHeroDied != null) {
			onHeroDied(hero);
		}
	}
	
	public virtual void HeroCompletedLevel (Hero hero) {
		// Marking completion also stops the game tick chain in sendGameTick.
		_achievementData.isCompleted = true;
		levelCompleted(hero);
	}

	public void HeroAteCake (Hero hero, float cakeProgress) {
		_achievementData.cakeProgress = cakeProgress;
		levelUpdate(hero);
	}
	
	private IEnumerator delayedSpawnHeroes (float delay) {
		yield return new WaitForSeconds(delay);

		foreach (EntranceExitPoint entranceExitPoint in entranceExitPoints) {
			SpawnHeroes(entranceExitPoint, delay);
		}
	}

	
	/// <summary>
	/// Waits the delay, then spawns through the immediate branch of SpawnHeroes.
	/// </summary>
	private IEnumerator delayedSpawnHeroes (EntranceExitPoint entranceExitPoint, float delay) {
		yield return new WaitForSeconds(delay);

		SpawnHeroes(entranceExitPoint, 0);
	}

	/// <summary>
	/// Chooses the prefab by hero type, throwing for types not listed. The name index is the
	/// player's position in the players array plus one, so a null or unknown player gives "Hero 0".
	/// Heroes that can shoot also get ten pooled rainbow enemies at the hero's z depth.
	/// </summary>
	public Hero InitializeHero (Player player, Hero.HeroType heroType, Vector2 position, bool isHighDefHero) {
		Hero hero = null;
		
		if (heroType == Hero.HeroType.RegularGuy) {
			hero = ((GameObject)GameObjectExt.Instantiate(Resources.Load("Hero/NewRegularHero") as GameObject, this)).GetComponent<Hero>();
		} else if (heroType == Hero.HeroType.RichGuy) {
			hero = ((GameObject)GameObjectExt.Instantiate(Resources.Load("Hero/NewRichHero") as GameObject, this)).GetComponent<Hero>();
		} else if (heroType == Hero.HeroType.RussianGuy) {
			hero = ((GameObject)GameObjectExt.Instantiate(Resources.Load("Hero/NewRussianHero") as GameObject, this)).GetComponent<Hero>();
		} else if (heroType == Hero.HeroType.WorkerGuy) {
			hero = ((GameObject)GameObjectExt.Instantiate(Resources.Load("Hero/NewWorkerHero") as GameObject, this)).GetComponent<Hero>();
		} else if (heroType == Hero.HeroType.OfficeWorkerGuy) {
			hero = ((GameObject)GameObjectExt.Instantiate(Resources.Load("Hero/NewOfficeWorkerHero") as GameObject, this)).GetComponent<Hero>();
		} else if (heroType == Hero.HeroType.ShotGuy) {
			hero = ((GameObject)GameObjectExt.Instantiate(Resources.Load("Hero/NewShotGunHero") as GameObject, this)).GetComponent<Hero>();
		} else if (heroType == Hero.HeroType.WhipGuy) {
			hero = ((GameObject)GameObjectExt.Instantiate(Resources.Load("Hero/NewWhipHero") as GameObject, this)).GetComponent<Hero>();
		} else if (heroType == Hero.HeroType.FrogHero) {
			hero = ((GameObject)GameObjectExt.Instantiate(Resources.Load("Hero/NewFrogHero") as GameObject, this)).GetComponent<Hero>();
		} else if (heroType == Hero.HeroType.ArtHero) {
			hero = ((GameObject)GameObjectExt.Instantiate(Resources.Load("Hero/NewArtHero") as GameObject, this)).GetComponent<Hero>();
		} else if (heroType == Hero.HeroType.FusionHero) {
			hero = ((GameObject)GameObjectExt.Instantiate(Resources.Load("Hero/NewFusionHero") as GameObject, this)).GetComponent<Hero>();
		} else if (heroType == Hero.HeroType.RunnerHero) {
			hero = ((GameObject)GameObjectExt.Instantiate(Resources.Load("Hero/NewRunnerHero") as GameObject, this)).GetComponent<Hero>();
		} else {
			throw new Exception("Hero type " + heroType + " not implemented (yet)");
		}
		
		hero.isHighDefHero = isHighDefHero;
		hero.player = player;

		hero.SetPosition(position);
		hero.Rotate(screenRotation);

		int heroIndex = Array.IndexOf(_playerManager.players, player) + 1;
		hero.gameObject.name = "Hero " + heroIndex;

		ZLayer zLayer = hero.GetComponent<ZLayer>();
		if (_zLayerPositioner != null && zLayer != null) {
			_zLayerPositioner.ZLayerInstantiated(zLayer, transform);
		}
		if (hero.canShoot) {
			for (int i = 0; i < 10; i++) {
				RainbowEnemy rainbowEnemy = ObjectPool.GetResource("Enemies/RainbowEnemy").GetComponent<RainbowEnemy>();
				rainbowEnemy.transform.parent = transform;
				rainbowEnemy.Initialize(this, hero.transform.position.z);
			}
		}
		
		if (onInitializedHero != null) {
			onInitializedHero(hero);
		}
		
		return hero;
	}
	
	/// <summary>
	/// Does nothing when the level has no ZLayerPositioner component.
	/// </summary>
	public void UpdateZLayers () {
		if (_zLayerPositioner != null) {
			_zLayerPositioner.ZlayersChanged();
		}
	}
}
