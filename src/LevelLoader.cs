/*
 * Drives one additively loaded scene through a chain of stages: LoadLevel marks it Waiting,
 * LoadLevelNow starts the async load, SetIsLoaded receives the resulting Level, and then
 * initialization and activation follow. Calls to Initialize or Activate that arrive before their
 * stage is ready set a wants-flag, and each completion step replays the flag. A destroy request
 * made while loading or initializing is held back until SetIsLoaded, handleOnLevelInitialized or
 * SetLevelInitialized runs. The object starts inactive and is switched on only in Activate.
 */
using UnityEngine;
using System.Collections;

public class LevelLoader : MonoBehaviour {
	public delegate void ActivatedDelegate(LevelLoader levelLoader);
	public event ActivatedDelegate onActivated;
	
	private SceneManager _sceneManager;
	public System.Action transitionInCompleteCallback;
	public System.Action transitionOutCompleteCallback;
	
	public const float BACKGROUNDLOADSPEED 			= 10;
	public const float LIGHTSPEED = 100;
	
	public SceneManager.TransitionEffect transitionEffect = SceneManager.TransitionEffect.HardCut;
	
    public enum LoadState {
        None = 0,
        Waiting,
        Loading,
        Done,
    }
	
    public SceneManager sceneManager {
        set {
			_sceneManager = value;
        }
    }
	
    private int _levelIndex = -1;
    public int levelIndex {
        get {
            return _levelIndex;
        }
        set {
            _levelIndex = value;
        }
    }
	
    private Level _level;
    public Level level {
        get {
            return _level;
        }
    }
	
	private LoadState _loadState;
    public LoadState loadState {
        get {
			return _loadState;
		}
	}
	
	private bool _isInitializing;
	public bool isInitializing {
		get {
			return _isInitializing;
		}
	}
	
	private bool _isInitialized;
	public bool isInitialized {
		get {
			return _isInitialized;
		}
	}
	
	private bool _wantsToInitialize;
	public bool wantsToInitialize {
		get {
			return _wantsToInitialize;
		}
	}

	private bool _wantsToActivate;
	public bool wantsToActivate {
		get {
			return _wantsToActivate;
		}
	}
	
	private bool _wantsToBeDestroyed;
	public bool wantsToBeDestroyed {
		get {
			return _wantsToBeDestroyed;
		}
	}
	
	private float _loadSpeed = 0.1f;
	public float loadSpeed { 
		get {
			return _loadSpeed;
		}
		set {
			_loadSpeed = value;
			// Passes the new speed to a level that is already loaded; SetIsLoaded copies the speed
			// to a level that arrives later.
			if(_level) _level.loadSpeed = _loadSpeed;
		}
	}
	
	private AsyncOperation _asyncOperation = new AsyncOperation();
	
	void Awake() {
		// Because the level is later parented under this object, it stays hidden until Activate.
		gameObject.SetActive(false);
	}
	
	public void LoadLevel() {
		// The state only moves forward from None, so repeated calls in other states do nothing.
		if(_loadState == LoadState.None) {
			_loadState = LoadState.Waiting;
		}
	}
	
	public void LoadLevelNow() {
		if(_loadState == LoadState.Waiting) {
			_asyncOperation = new AsyncOperation();
			gameObject.name = "[Loading...] " + _levelIndex + " - " + _sceneManager.GetLevelNameByIndex(_levelIndex);
			_loadState = LoadState.Loading;
			// Loading starts 0.25 seconds after this call, not at once.
			new CallDelayer().DelayCall(loadLevel, 0.25f);
		} 

		else if(_loadState == LoadState.Done) {
			// The level is already loaded, so it is reported to the scene manager again instead of
			// being reloaded.
			_sceneManager.OnLevelLoaded(_level, _level.sceneName);
		}
	}
	
	void loadLevel() {
		// The coroutine runs on the scene manager because Unity cannot start coroutines on this
		// object while it is inactive.
		_sceneManager.StartCoroutine(loadScene(_sceneManager.GetLevelNameByIndex(_levelIndex)));
	}
	
	IEnumerator loadScene(string sceneName) {
		Application.backgroundLoadingPriority = ThreadPriority.Low;
		_asyncOperation = Application.LoadLevelAdditiveAsync(sceneName);
		yield return _asyncOperation;
	}

	public void SetIsLoaded(Level level) {
		
		// A destroy request that came in during loading is carried out here. The level is stored
		// first so that destroy() removes it as well.
		if(_wantsToBeDestroyed) {
			_level = level;
			destroy();
			return;
		}

		gameObject.name = "[Loaded!] " + _levelIndex + " - " + _sceneManager.GetLevelNameByIndex(_levelIndex);
		_level = level;
		_loadState = LoadState.Done;
		_level.gameObject.transform.parent = transform;
		_level.loadSpeed = _loadSpeed;
		
		if(_wantsToInitialize) {
			Initialize();	
		}
	}
	
	public void Initialize() {
		if(_loadState == LoadState.Done) {
			// This guard stops a second initialization, and the wants-flag is still cleared.
			if(!_isInitializing && !_isInitialized) {
				gameObject.name = "[Initializing...] " + _levelIndex + " - " + _sceneManager.GetLevelNameByIndex(_levelIndex);
				_isInitializing = true;
		
		        _level.abortBuilding = _abortBuilding;
		        _level.onLevelInitialized += handleOnLevelInitialized;
		        _level.levelIndex = _levelIndex;
		        _level.Initialize();
			}

			_wantsToInitialize = false;
		} else {
			// The level is not loaded yet, so the load is queued if needed and SetIsLoaded will
			// call Initialize.
			if(_loadState == LoadState.None) {
				LoadLevel();
			}
			
			_wantsToInitialize = true;
		}
	}

	void handleOnLevelInitialized() {
        // Unsubscribes so that any later events from the level do not report again.
        _level.onLevelInitialized -= handleOnLevelInitialized;
		
		if(_wantsToBeDestroyed) {
			destroy();
			return;
		}

        _sceneManager.OnLevelInitialized(_levelIndex);
	}
	
	public void SetLevelInitialized() {

		if(_wantsToBeDestroyed) {
			destroy();
			return;
		}

		gameObject.name = "[Initialized!] " + _levelIndex + " - " + _sceneManager.GetLevelNameByIndex(_levelIndex);
		
		_isInitializing = false;
		_isInitialized = true;
		// Replays an Activate call that came in before initialization finished.
		if(_wantsToActivate) {
			_wantsToActivate = false;
			Activate();
		}
	}
	
	public void Activate() {
		if(_isInitialized) {
			gameObject.name = "[Activated!] " + _levelIndex + " - " + _sceneManager.GetLevelNameByIndex(_levelIndex);
			gameObject.SetActive(true);
			if(onActivated != null) onActivated(this);
		} else {
			// For example, calling Activate on an unloaded loader sets this flag and queues the
			// load. After SetIsLoaded, Initialize and SetLevelInitialized, Activate runs again.
			_wantsToActivate = true;
			if(!_isInitializing) Initialize();
		}
	}

	private bool _abortBuilding;
	public void DestroyMyselfWhenIHaveTheChance() {
		gameObject.name = "[Destroying!] " + _levelIndex + " - " + _sceneManager.GetLevelNameByIndex(_levelIndex);
		_wantsToBeDestroyed = true;
		
		_abortBuilding = true;
		if(_level != null) {
			_level.abortBuilding = _abortBuilding;
		}
		
		
		// While the level is loading or initializing, destruction is deferred, and those stages
		// check _wantsToBeDestroyed when they finish.
		if(_loadState != LoadState.Loading && !_isInitializing) {
			destroy();	
		}
	}
	
	void destroy() {
		if(_level) {
			// The level's own Destroy runs before its GameObject is removed.
			_level.Destroy();
			GameObject.Destroy(_level.gameObject);
		}
		
		GameObject.Destroy(gameObject);	
	}
}
