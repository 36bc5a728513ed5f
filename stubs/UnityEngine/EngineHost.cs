// Stand-in for the Unity engine's player loop (no Unity API): the host's entry to scenes, prefabs, resources, input and frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static float frameTime = 1f / 60f;
		public static bool quitRequested;
		public static bool isDebugBuild;
		public static event Action onReset;

		// The clock (read through Time).
		internal static double _time;
		internal static double _unscaledTime;
		internal static double _fixedTime;
		internal static double _levelLoadTime;
		internal static float _deltaTime;
		internal static float _unscaledDeltaTime;
		internal static int _frameCount;
		internal static bool _inFixedStep;
		static bool _inFrame;
		static bool _quitPending;

		// Live scene objects and scripts; assets apart. Destroyed entries are dropped at the end of the frame.
		static List<GameObject> _gameObjects = new List<GameObject>();
		static List<GameObject> _assets = new List<GameObject>();
		static List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		static List<MonoBehaviour> _updaters = new List<MonoBehaviour>();
		static List<MonoBehaviour> _fixedUpdaters = new List<MonoBehaviour>();
		static List<MonoBehaviour> _lateUpdaters = new List<MonoBehaviour>();
		static List<MonoBehaviour> _guiUsers = new List<MonoBehaviour>();
		static List<MonoBehaviour> _startQueue = new List<MonoBehaviour>();
		static bool _dirty;

		// While a scene is built or an object tree copied, Awake/OnEnable wait until the whole of it exists (as in Unity).
		static int _deferDepth;
		static List<GameObject> _pendingActivation = new List<GameObject>();
		static int _assetDepth;

		static List<KeyValuePair<Object, double>> _destroyQueue = new List<KeyValuePair<Object, double>>();

		static readonly List<KeyValuePair<string, Action>> _scenes = new List<KeyValuePair<string, Action>>();
		static int _pendingLoad = -1;
		static List<KeyValuePair<int, AsyncOperation>> _additiveLoads = new List<KeyValuePair<int, AsyncOperation>>();

		static readonly Dictionary<string, Func<Object>> _resources = new Dictionary<string, Func<Object>>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Object> _loadedResources = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		internal static bool creatingAssets { get { return _assetDepth > 0; } }

		// ---- Reset ----

		public static void Reset()
		{
			DestroyRoots();
			foreach (GameObject go in _gameObjects) MarkDestroyed(go);
			foreach (GameObject go in _assets) MarkDestroyed(go);
			Object.DestroyAllOthers();
			_gameObjects = new List<GameObject>();
			_assets = new List<GameObject>();
			_behaviours = new List<MonoBehaviour>();
			_updaters = new List<MonoBehaviour>();
			_fixedUpdaters = new List<MonoBehaviour>();
			_lateUpdaters = new List<MonoBehaviour>();
			_guiUsers = new List<MonoBehaviour>();
			_startQueue = new List<MonoBehaviour>();
			_dirty = false;
			_deferDepth = 0;
			_pendingActivation = new List<GameObject>();
			_assetDepth = 0;
			_destroyQueue = new List<KeyValuePair<Object, double>>();
			Coroutines.Clear();
			Input.Clear();

			_time = _unscaledTime = _fixedTime = _levelLoadTime = 0;
			_deltaTime = _unscaledDeltaTime = 0f;
			_frameCount = 0;
			_inFixedStep = false;
			Time._timeScale = 1f;
			Time._fixedDeltaTime = 0.02f;
			frameTime = 1f / 60f;

			_scenes.Clear();
			_pendingLoad = -1;
			_additiveLoads = new List<KeyValuePair<int, AsyncOperation>>();
			_resources.Clear();
			_loadedResources.Clear();
			Application._loadedLevelName = "";
			Application.backgroundLoadingPriority = ThreadPriority.Normal;
			quitRequested = _quitPending = false;
			isDebugBuild = false;

			PlayerPrefs.Reload();
			onReset?.Invoke();
		}

		static void MarkDestroyed(GameObject go)
		{
			go._destroyed = true;
			foreach (Component c in go._components) {
				c._destroyed = true;
				if (c is MonoBehaviour mb) {
					mb._isOnEnabled = false;
					Coroutines.StopAll(mb);
				}
			}
		}

		// ---- Scenes, prefabs, resources ----

		public static int RegisterScene(string name, Action build)
		{
			_scenes.Add(new KeyValuePair<string, Action>(name, build));
			return _scenes.Count - 1;
		}

		public static void LoadFirstScene()
		{
			if (_scenes.Count == 0) {
				Debug.LogError("No scene is registered.");
				return;
			}
			LoadSceneNow(0);
		}

		internal static void RequestLoad(int index, string name)
		{
			if (name != null) index = SceneIndex(name);
			if (index < 0 || index >= _scenes.Count) {
				Debug.LogError("Level '" + (name ?? index.ToString()) + "' couldn't be loaded because it is not registered.");
				return;
			}
			_pendingLoad = index;
		}

		internal static AsyncOperation RequestAdditiveLoad(string name)
		{
			int index = SceneIndex(name);
			if (index < 0) {
				Debug.LogError("Level '" + name + "' couldn't be loaded because it is not registered.");
				return null;
			}
			var op = new AsyncOperation();
			_additiveLoads.Add(new KeyValuePair<int, AsyncOperation>(index, op));
			return op;
		}

		static int SceneIndex(string name)
		{
			for (int i = 0; i < _scenes.Count; i++) {
				if (_scenes[i].Key == name) return i;
			}
			return -1;
		}

		static void LoadSceneNow(int index)
		{
			foreach (GameObject go in _gameObjects.ToArray()) {
				if (!go._destroyed && go._transform._parent == null && !go._dontDestroyOnLoad) DestroyGameObject(go);
			}
			Application._loadedLevelName = _scenes[index].Key;
			_levelLoadTime = _time;
			BuildScene(index);
		}

		static void BuildScene(int index)
		{
			_deferDepth++;
			try {
				_scenes[index].Value?.Invoke();
			} catch (Exception e) {
				Messages.LogException(e);
			} finally {
				EndDefer();
			}
		}

		public static GameObject CreatePrefab(string name, Action<GameObject> build = null)
		{
			_assetDepth++;
			GameObject go;
			try {
				go = new GameObject(name);
				build?.Invoke(go);
			} finally {
				_assetDepth--;
			}
			MakeAsset(go);
			return go;
		}

		public static void RegisterResource(string path, Func<Object> factory)
		{
			_resources[path] = factory;
			_loadedResources.Remove(path);
		}

		internal static Object LoadResource(string path)
		{
			if (path == null) return null;
			if (_loadedResources.TryGetValue(path, out Object obj)) return obj;
			if (!_resources.TryGetValue(path, out Func<Object> factory)) return null;
			obj = factory();
			_loadedResources[path] = obj;
			return obj;
		}

		// A live object put under an asset becomes part of that asset.
		internal static void MakeAsset(GameObject root)
		{
			var list = new List<GameObject>();
			Subtree(root, list, true);
			foreach (GameObject go in list) {
				if (go._isAsset) continue;
				DeactivateComponents(go);
				go._isAsset = true;
				_assets.Add(go);
				_dirty = true;
			}
		}

		// ---- Input device ----

		public static void SetKey(KeyCode key, bool down) { Input.SetKey(key, down); }
		public static void SetMouseButton(int button, bool down) { Input.SetMouseButton(button, down); }
		public static void SetMousePosition(Vector3 pos) { Input.SetMousePosition(pos); }
		public static void SetAxis(string axisName, float value) { Input.SetAxis(axisName, value); }
		public static void TypeText(string text) { Input.TypeText(text ?? ""); }

		// ---- Application events ----

		// Application.Quit, or the player closing the game: at the end of the frame (now, between frames)
		// OnApplicationQuit goes to every script before any object is destroyed, then every object goes
		// (OnDisable, OnDestroy) and PlayerPrefs are written.
		public static void Quit()
		{
			if (quitRequested) return;
			quitRequested = true;
			if (_inFrame) _quitPending = true;
			else Shutdown();
		}

		static void Shutdown()
		{
			foreach (MonoBehaviour mb in AwakeActiveBehaviours()) Messages.Call(mb, mb._messages.onApplicationQuit);
			DestroyRoots();
			PlayerPrefs.Save();
		}

		static void DestroyRoots()
		{
			foreach (GameObject go in _gameObjects.ToArray()) {
				if (!go._destroyed && go._transform._parent == null) DestroyGameObject(go);
			}
		}

		public static void SetFocus(bool focused)
		{
			var args = new object[] { focused };
			foreach (MonoBehaviour mb in AwakeActiveBehaviours()) Messages.Call(mb, mb._messages.onApplicationFocus, args);
		}

		static List<MonoBehaviour> AwakeActiveBehaviours()
		{
			var result = new List<MonoBehaviour>();
			foreach (MonoBehaviour mb in _behaviours) {
				if (!mb._destroyed && mb._awoken && !mb._gameObject._isAsset && mb._gameObject.activeInHierarchy) result.Add(mb);
			}
			return result;
		}

		// ---- Frames ----

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++) RunFrame();
		}

		public static void RunSeconds(float seconds)
		{
			RunFrames((int)Math.Ceiling(seconds / frameTime - 1e-4));
		}

		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++) {
				if (condition()) return true;
				RunFrame();
			}
			return condition();
		}

		public static void RunFrame()
		{
			if (_inFrame) throw new InvalidOperationException("EngineHost.RunFrame was called from inside a frame.");
			_inFrame = true;
			try {
				_frameCount++;
				_unscaledDeltaTime = frameTime;
				_deltaTime = frameTime * Time._timeScale;
				_unscaledTime += frameTime;
				_time += _deltaTime;
				Input.BeginFrame();
				RunAdditiveLoads();
				RunStarts();
				RunFixedSteps();
				RunStarts();
				RunList(_updaters, 0);
				Coroutines.RunUpdatePass();
				RunList(_lateUpdaters, 2);
				GUI.labels.Clear();
				RunList(_guiUsers, 3);
				Coroutines.RunEndOfFramePass();
				RunDestroyQueue();
				if (_pendingLoad >= 0) {
					int index = _pendingLoad;
					_pendingLoad = -1;
					LoadSceneNow(index);
				}
				if (_dirty) Compact();
				if (_quitPending) {
					_quitPending = false;
					Shutdown();
				}
			} finally {
				_inFrame = false;
				_inFixedStep = false;
			}
		}

		static void RunAdditiveLoads()
		{
			if (_additiveLoads.Count == 0) return;
			List<KeyValuePair<int, AsyncOperation>> loads = _additiveLoads;
			_additiveLoads = new List<KeyValuePair<int, AsyncOperation>>();
			foreach (KeyValuePair<int, AsyncOperation> load in loads) {
				BuildScene(load.Key);
				load.Value._isDone = true;
			}
		}

		static void RunFixedSteps()
		{
			double step = Time._fixedDeltaTime;
			// Unlike Unity, which limits how far fixed steps catch up in one frame
			// (Time.maximumDeltaTime), this runs every fixed step that is due, however many there
			// are.
			while (_fixedTime + step <= _time + 1e-7) {
				_fixedTime += step;
				_inFixedStep = true;
				try {
					RunList(_fixedUpdaters, 1);
					SimulatePhysics((float)step);
				} finally {
					_inFixedStep = false;
				}
			}
		}

		static void SimulatePhysics(float step)
		{
			try {
				Physics2D.Simulate(step);
			} catch (Exception e) {
				Messages.LogException(e);
			}
		}

		static void RunList(List<MonoBehaviour> list, int kind)
		{
			int count = list.Count;
			for (int i = 0; i < count; i++) {
				MonoBehaviour mb = list[i];
				if (mb._destroyed || !mb._started || !mb._isOnEnabled) continue;
				Messages.Run(kind == 0 ? mb._update : kind == 1 ? mb._fixedUpdate : kind == 2 ? mb._lateUpdate : mb._onGUI);
			}
		}

		// Start runs once, before the first Update, for scripts that are active and enabled; it may be a coroutine.
		static void RunStarts()
		{
			for (int pass = 0; pass < 100 && _startQueue.Count > 0; pass++) {
				List<MonoBehaviour> batch = _startQueue;
				_startQueue = new List<MonoBehaviour>();
				foreach (MonoBehaviour mb in batch) {
					mb._startQueued = false;
					if (mb._destroyed || mb._started || !mb._isOnEnabled) continue;
					mb._started = true;
					object result = Messages.Call(mb, mb._messages.start);
					if (result is IEnumerator routine) mb.StartCoroutine(routine);
				}
			}
		}

		static void Compact()
		{
			_dirty = false;
			Predicate<MonoBehaviour> goneBehaviour = mb => mb._destroyed || mb._gameObject._isAsset;
			_behaviours.RemoveAll(goneBehaviour);
			_updaters.RemoveAll(goneBehaviour);
			_fixedUpdaters.RemoveAll(goneBehaviour);
			_lateUpdaters.RemoveAll(goneBehaviour);
			_guiUsers.RemoveAll(goneBehaviour);
			_gameObjects.RemoveAll(go => go._destroyed || go._isAsset);
			_assets.RemoveAll(go => go._destroyed);
		}

		// ---- Registration and activation ----

		internal static void RegisterGameObject(GameObject go)
		{
			if (go._isAsset) _assets.Add(go);
			else _gameObjects.Add(go);
		}

		internal static void RegisterBehaviour(MonoBehaviour mb)
		{
			Messages m = mb._messages;
			_behaviours.Add(mb);
			mb._update = Bind(mb, m.update, _updaters);
			mb._fixedUpdate = Bind(mb, m.fixedUpdate, _fixedUpdaters);
			mb._lateUpdate = Bind(mb, m.lateUpdate, _lateUpdaters);
			mb._onGUI = Bind(mb, m.onGUI, _guiUsers);
		}

		// A script that has the message joins the list that runs it each frame.
		static Action Bind(MonoBehaviour mb, MethodInfo method, List<MonoBehaviour> runners)
		{
			if (method == null) return null;
			runners.Add(mb);
			return Messages.Bind(mb, method);
		}

		internal static void OnActiveInHierarchyChanged(GameObject go, bool nowActive)
		{
			if (go._isAsset || go._destroyed) return;
			var list = new List<GameObject>();
			Subtree(go, list, false);
			if (nowActive) BeginDefer();
			foreach (GameObject g in list) {
				if (nowActive) RequestActivation(g);
				else DeactivateComponents(g);
			}
			if (nowActive) EndDefer();
		}

		// The object and its descendants, parents first; all of them, or only those whose activeSelf is set.
		static void Subtree(GameObject go, List<GameObject> list, bool all)
		{
			list.Add(go);
			foreach (Transform child in go._transform._children) {
				if (all || child._gameObject._activeSelf) Subtree(child._gameObject, list, all);
			}
		}

		internal static void RequestActivation(GameObject go)
		{
			if (_deferDepth > 0) {
				if (!go._pendingActivation) {
					go._pendingActivation = true;
					_pendingActivation.Add(go);
				}
				return;
			}
			ActivateComponents(go);
		}

		internal static void EndDefer()
		{
			if (--_deferDepth > 0) return;
			while (_pendingActivation.Count > 0) {
				// Children wake before their parents: a parent's Awake may use its children's scripts
				// (Hero.Awake resets its child triggers), as the game's prefabs expect.
				List<GameObject> list = _pendingActivation.OrderByDescending(Depth).ToList();
				_pendingActivation = new List<GameObject>();
				foreach (GameObject go in list) {
					go._pendingActivation = false;
					if (!go._destroyed && !go._isAsset && go.activeInHierarchy) ActivateComponents(go);
				}
			}
		}

		static int Depth(GameObject go)
		{
			int depth = 0;
			for (Transform t = go._transform._parent; t != null; t = t._parent) depth++;
			return depth;
		}

		internal static void BeginDefer() { _deferDepth++; }

		// Awake (once), then OnEnable, for each script of an object that is active in the hierarchy.
		static void ActivateComponents(GameObject go)
		{
			foreach (Component c in go._components.ToArray()) {
				if (!(c is MonoBehaviour mb) || mb._destroyed || mb._gameObject != go) continue;
				if (go._destroyed || !go.activeInHierarchy) return;
				if (!mb._awoken) {
					mb._awoken = true;
					Messages.Call(mb, mb._messages.awake);
				}
				if (mb._enabled && !mb._isOnEnabled && !mb._destroyed && go.activeInHierarchy) EnableBehaviour(mb);
			}
		}

		static void DeactivateComponents(GameObject go)
		{
			foreach (Component c in go._components.ToArray()) {
				if (!(c is MonoBehaviour mb)) continue;
				if (mb._isOnEnabled) DisableBehaviour(mb);
				Coroutines.StopAll(mb);
			}
		}

		internal static void EnableBehaviour(MonoBehaviour mb)
		{
			mb._isOnEnabled = true;
			if (!mb._started && !mb._startQueued) {
				mb._startQueued = true;
				_startQueue.Add(mb);
			}
			Messages.Call(mb, mb._messages.onEnable);
		}

		internal static void DisableBehaviour(MonoBehaviour mb)
		{
			mb._isOnEnabled = false;
			Messages.Call(mb, mb._messages.onDisable);
		}

		// ---- Destroy ----

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			double at = delay > 0f ? _time + delay : double.NegativeInfinity;
			_destroyQueue.Add(new KeyValuePair<Object, double>(obj, at));
		}

		// What is due goes now, and what an OnDestroy destroys in turn goes in the same frame.
		static void RunDestroyQueue()
		{
			for (int pass = 0; pass < 16 && _destroyQueue.Count > 0; pass++) {
				List<KeyValuePair<Object, double>> queue = _destroyQueue;
				_destroyQueue = new List<KeyValuePair<Object, double>>();
				bool any = false;
				foreach (KeyValuePair<Object, double> entry in queue) {
					if (entry.Key._destroyed) continue;
					if (entry.Value <= _time + 1e-9) {
						DestroyNow(entry.Key);
						any = true;
					} else {
						_destroyQueue.Add(entry);
					}
				}
				if (!any) break;
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj._destroyed) return;
			if (obj is GameObject go) {
				DestroyGameObject(go);
			} else if (obj is Transform) {
				Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject instead.");
			} else if (obj is Component c) {
				DestroyComponent(c);
			} else {
				obj._destroyed = true;
			}
		}

		// OnDisable for the whole tree, then OnDestroy for the scripts that had woken, then the tree is gone.
		static void DestroyGameObject(GameObject go)
		{
			if (go._destroyed || go._destroying) return;
			var list = new List<GameObject>();
			Subtree(go, list, true);
			foreach (GameObject g in list) g._destroying = true;
			foreach (GameObject g in list) {
				foreach (Component c in g._components.ToArray()) {
					if (c is MonoBehaviour mb && mb._isOnEnabled && !mb._destroyed) DisableBehaviour(mb);
				}
			}
			foreach (GameObject g in list) {
				foreach (Component c in g._components.ToArray()) {
					if (c is MonoBehaviour mb && mb._awoken && !mb._onDestroyCalled && !mb._destroyed) {
						mb._onDestroyCalled = true;
						Messages.Call(mb, mb._messages.onDestroy);
					}
				}
			}
			list.Clear();
			Subtree(go, list, true);
			foreach (GameObject g in list) MarkDestroyed(g);
			Transform parent = go._transform._parent;
			if (parent != null) parent._children.Remove(go._transform);
			_dirty = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour mb) {
				if (mb._isOnEnabled) DisableBehaviour(mb);
				if (mb._awoken && !mb._onDestroyCalled && !mb._destroyed) {
					mb._onDestroyCalled = true;
					Messages.Call(mb, mb._messages.onDestroy);
				}
				Coroutines.StopAll(mb);
			}
			c._gameObject?._components.Remove(c);
			c._destroyed = true;
			_dirty = true;
		}

		// ---- Finding ----

		internal static Object[] FindObjects(Type type, bool all)
		{
			var found = new List<Object>();
			bool components = typeof(Component).IsAssignableFrom(type) || type.IsAssignableFrom(typeof(Component)) || type.IsInterface;
			bool gameObjects = type.IsAssignableFrom(typeof(GameObject));
			if (components || gameObjects) {
				Collect(_gameObjects, false, type, all, components, gameObjects, found);
				if (all) Collect(_assets, true, type, true, components, gameObjects, found);
			}
			if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject)) {
				foreach (Object o in Object.LiveOthers()) {
					if (type.IsInstanceOfType(o)) found.Add(o);
				}
			}
			Array result = typeof(Object).IsAssignableFrom(type) ? Array.CreateInstance(type, found.Count) : new Object[found.Count];
			for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
			return (Object[])result;
		}

		static void Collect(List<GameObject> objects, bool assets, Type type, bool all, bool components, bool gameObjects, List<Object> found)
		{
			int count = objects.Count;
			for (int i = 0; i < count; i++) {
				GameObject go = objects[i];
				if (go._destroyed || go._isAsset != assets || go._transform._parent != null) continue;
				if (all || go._activeSelf) CollectTree(go, type, all, components, gameObjects, found);
			}
		}

		// Parents first; below an inactive object nothing is active.
		static void CollectTree(GameObject go, Type type, bool all, bool components, bool gameObjects, List<Object> found)
		{
			if (gameObjects) found.Add(go);
			if (components) {
				foreach (Component c in go._components) {
					if (type.IsInstanceOfType(c)) found.Add(c);
				}
			}
			foreach (Transform child in go._transform._children) {
				GameObject g = child._gameObject;
				if (!g._destroyed && (all || g._activeSelf)) CollectTree(g, type, all, components, gameObjects, found);
			}
		}
	}
}
