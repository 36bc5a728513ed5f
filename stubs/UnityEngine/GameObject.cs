// Stand-in for Unity's GameObject: a named, layered, activatable holder of components with a Transform in a hierarchy.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal Transform _transform;
		internal bool _activeSelf = true;
		internal bool _isAsset;
		internal bool _dontDestroyOnLoad;
		internal bool _pendingActivation;
		internal bool _destroying;
		string _tag = "Untagged";

		public GameObject(string name)
		{
			_name = name;
			_isAsset = EngineHost.creatingAssets;
			_transform = new Transform();
			Attach(_transform);
			EngineHost.RegisterGameObject(this);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components) AddComponent(t);
		}

		public GameObject gameObject { get { return this; } }

		public Transform transform { get { return _transform; } }

		/// <summary>
		/// Any int is stored here, while Unity accepts only layers 0 to 31 and logs an error
		/// otherwise.
		/// </summary>
		public int layer { get; set; }

		/// <summary>
		/// Any string is accepted here, while Unity throws when the tag is not defined in its tag
		/// list.
		/// </summary>
		public string tag {
			get { return _tag; }
			set { _tag = value; }
		}

		public bool activeSelf { get { return _activeSelf; } }

		public bool activeInHierarchy {
			get {
				if (_destroyed) return false;
				for (Transform t = _transform; t != null; t = t._parent) {
					if (!t._gameObject._activeSelf) return false;
				}
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value || _destroyed) return;
			bool wasActive = activeInHierarchy;
			_activeSelf = value;
			if (wasActive != activeInHierarchy) EngineHost.OnActiveInHierarchyChanged(this, !wasActive);
		}

		// Adds the component without [RequireComponent], Awake or OnEnable (used by AddComponent and by Instantiate).
		internal Component AddComponentRaw(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			return c;
		}

		void Attach(Component c)
		{
			c._gameObject = this;
			_components.Add(c);
			if (c is MonoBehaviour mb) {
				mb._messages = Messages.For(mb.GetType());
				if (!_isAsset) EngineHost.RegisterBehaviour(mb);
			}
		}

		[ThreadStatic] static HashSet<Type> _adding;

		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract) {
				Debug.LogError("AddComponent: " + componentType + " is not a component type that can be added.");
				return null;
			}
			if (componentType == typeof(Transform)) return _transform;
			_adding ??= new HashSet<Type>();
			_adding.Add(componentType);
			try {
				foreach (RequireComponent req in componentType.GetCustomAttributes<RequireComponent>(true)) {
					AddRequired(req.m_Type0);
					AddRequired(req.m_Type1);
					AddRequired(req.m_Type2);
				}
			} finally {
				_adding.Remove(componentType);
			}
			if (_destroyed) return null;
			Component c = AddComponentRaw(componentType);
			if (!_isAsset && c is MonoBehaviour && activeInHierarchy) EngineHost.RequestActivation(this);
			return c;
		}

		void AddRequired(Type required)
		{
			if (required == null || required.IsAbstract || _adding.Contains(required)) return;
			if (GetComponent(required) == null) AddComponent(required);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in _components) {
				if (type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in _components) {
				if (c is T t) return t;
			}
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			var result = new List<Component>();
			Collect(typeof(T), false, false, result);
			return ToArray<T>(result);
		}

		public T GetComponentInChildren<T>()
		{
			Component c = FindInChildren(typeof(T));
			return c == null ? default(T) : (T)(object)c;
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = _transform; t != null; t = t._parent) {
				if (!t._gameObject.activeInHierarchy) continue;
				T found = t._gameObject.GetComponent<T>();
				if (found != null) return found;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var result = new List<Component>();
			Collect(typeof(T), true, includeInactive, result);
			return ToArray<T>(result);
		}

		// Depth-first, this object first; only objects active in the hierarchy.
		Component FindInChildren(Type type)
		{
			if (!activeInHierarchy) return null;
			return FindInActiveSubtree(type);
		}

		Component FindInActiveSubtree(Type type)
		{
			Component c = GetComponent(type);
			if (c != null) return c;
			foreach (Transform child in _transform._children) {
				if (!child._gameObject._activeSelf) continue;
				c = child._gameObject.FindInActiveSubtree(type);
				if (c != null) return c;
			}
			return null;
		}

		void Collect(Type type, bool children, bool includeInactive, List<Component> result)
		{
			if (children && !includeInactive && !activeInHierarchy) return;
			CollectSubtree(type, children, includeInactive, result);
		}

		void CollectSubtree(Type type, bool children, bool includeInactive, List<Component> result)
		{
			foreach (Component c in _components) {
				if (type.IsInstanceOfType(c)) result.Add(c);
			}
			if (!children) return;
			foreach (Transform child in _transform._children) {
				if (!includeInactive && !child._gameObject._activeSelf) continue;
				child._gameObject.CollectSubtree(type, true, includeInactive, result);
			}
		}

		static T[] ToArray<T>(List<Component> list)
		{
			var result = new T[list.Count];
			for (int i = 0; i < result.Length; i++) result[i] = (T)(object)list[i];
			return result;
		}

		// Calls the named method on every MonoBehaviour of this object (any access level; one argument or none).
		public void SendMessage(string methodName, object value)
		{
			// A message that no method receives is silently dropped here, while Unity logs an
			// error for it by default.
			if (_destroyed || _isAsset) return;
			foreach (Component c in _components.ToArray()) {
				if (c is MonoBehaviour mb && !mb._destroyed) Messages.Send(mb, methodName, value);
			}
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
	}
}
