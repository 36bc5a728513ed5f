using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Reaches the boot scene's managers and pools prefab copies loaded from Resources.
/// Nothing registers the managers, so each accessor finds its object in the loaded scenes on first
/// use and keeps it until that object is destroyed, after which it is looked up again.
/// Pooled copies wait inactive under a root kept over scene loads; a copy handed out is detached
/// from it, so it lives in the current scene until it is put back.
/// </summary>
public static class ObjectPool
{
	private static GameManager _gameManager;
	private static SoundManager _soundManager;
	private static SceneManager _sceneManager;
	private static PlayerManager _playerManager;
	private static PauseManager _pauseManager;
	private static GameGUI _gameGUI;
	private static ControllerManager _controllerManager;
	private static MusicManager _musicManager;
	private static CarryOverLevelData _carryOverLevelData;
	private static LightManager _lightManager;
	private static HatsManager _hatsManager;
	private static EventManager _eventManager;
	private static UserManager _userManager;
	private static LevelOrderManager _levelOrderManager;
	private static DebugOverlay _debugOverlay;
	private static ZLayerGroupManager _zLayerGroupManager;
	private static VideoPlayer _videoPlayer;

	private static Transform _poolRoot;
	private static Dictionary<string, int> _stats = new Dictionary<string, int>() { { "instantiated", 0 } };
	private static Dictionary<string, Queue> _availableResources = new Dictionary<string, Queue>();
	private static Dictionary<string, int> _instantiatedStats = new Dictionary<string, int>();

	public static GameManager gameManager { get { return find(ref _gameManager); } }
	public static SoundManager soundManager { get { return find(ref _soundManager); } }
	public static SceneManager sceneManager { get { return find(ref _sceneManager); } }
	public static PlayerManager playerManager { get { return find(ref _playerManager); } }
	public static PauseManager pauseManager { get { return find(ref _pauseManager); } }
	public static GameGUI gameGUI { get { return find(ref _gameGUI); } }
	public static ControllerManager controllerManager { get { return find(ref _controllerManager); } }
	public static MusicManager musicManager { get { return find(ref _musicManager); } }
	public static CarryOverLevelData carryOverLevelData { get { return find(ref _carryOverLevelData); } }
	public static LightManager lightManager { get { return find(ref _lightManager); } }
	public static HatsManager hatsManager { get { return find(ref _hatsManager); } }
	public static EventManager eventManager { get { return find(ref _eventManager); } }
	public static UserManager userManager { get { return find(ref _userManager); } }
	public static LevelOrderManager levelOrderManager { get { return find(ref _levelOrderManager); } }
	public static DebugOverlay debugOverlay { get { return find(ref _debugOverlay); } }
	public static ZLayerGroupManager zLayerGroupManager { get { return find(ref _zLayerGroupManager); } }

	/// <summary>
	/// The video player that registered last, while it exists.
	/// </summary>
	public static VideoPlayer videoPlayer { get { return _videoPlayer; } }

	/// <summary>
	/// Number of copies waiting in the pool.
	/// </summary>
	public static int Count
	{
		get
		{
			int count = 0;
			foreach (Queue queue in _availableResources.Values)
			{
				count += queue.Count;
			}
			return count;
		}
	}

	/// <summary>
	/// "instantiated": copies the pool has made so far.
	/// </summary>
	public static Dictionary<string, int> Stats { get { return _stats; } }

	public static Dictionary<string, Queue> availableResources { get { return _availableResources; } }

	public static Dictionary<string, int> instantiatedStats { get { return _instantiatedStats; } }

	private static T find<T>(ref T cached) where T : Object
	{
		// Unity's == also holds for a destroyed object, so a destroyed manager is found again.
		if (cached == null)
		{
			cached = Object.FindObjectOfType<T>();
		}
		return cached;
	}

	public static void RegisterVideoPlayer(VideoPlayer videoPlayer)
	{
		_videoPlayer = videoPlayer;
	}

	/// <summary>
	/// Hands out an active copy of the prefab at resourcePath: a pooled one when there is one,
	/// else a new one. Null when Resources has nothing at that path.
	/// </summary>
	public static GameObject GetResource(string resourcePath)
	{
		Queue queue;
		if (_availableResources.TryGetValue(resourcePath, out queue))
		{
			while (queue.Count > 0)
			{
				GameObject pooled = (GameObject)queue.Dequeue();

				// Copies destroyed while pooled (with the scene that held them) are dropped.
				if (pooled != null)
				{
					pooled.transform.parent = null;
					pooled.SetActive(true);
					return pooled;
				}
			}
		}

		GameObject prefab = Resources.Load(resourcePath) as GameObject;
		if (prefab == null)
		{
			Debug.LogError("ObjectPool: no resource at " + resourcePath);
			return null;
		}

		GameObject go = (GameObject)Object.Instantiate(prefab);
		go.SetActive(true);

		_stats["instantiated"]++;
		int instantiated;
		_instantiatedStats.TryGetValue(resourcePath, out instantiated);
		_instantiatedStats[resourcePath] = instantiated + 1;

		return go;
	}

	/// <summary>
	/// Deactivates go and keeps it for the next GetResource of the same path.
	/// </summary>
	public static void PutResource(string resourcePath, GameObject go)
	{
		if (go == null)
		{
			return;
		}

		Queue queue;
		if (!_availableResources.TryGetValue(resourcePath, out queue))
		{
			queue = new Queue();
			_availableResources[resourcePath] = queue;
		}

		if (queue.Contains(go))
		{
			return;
		}

		go.SetActive(false);
		go.transform.parent = poolRoot;

		queue.Enqueue(go);
	}

	private static Transform poolRoot
	{
		get
		{
			if (_poolRoot == null)
			{
				// Whatever was pooled went with the old root.
				foreach (Queue queue in _availableResources.Values)
				{
					queue.Clear();
				}

				GameObject root = new GameObject("ObjectPool");
				Object.DontDestroyOnLoad(root);
				_poolRoot = root.transform;
			}
			return _poolRoot;
		}
	}
}
