// Stand-in for Unity's Component: a part attached to a GameObject; component lookup and the Unity 4 shortcut properties.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject _gameObject;

		public GameObject gameObject { get { return _gameObject; } }

		public Transform transform { get { return _gameObject == null ? null : _gameObject._transform; } }

		internal override string GetName() { return _gameObject == null ? _name : _gameObject.name; }

		internal override void SetName(string value)
		{
			if (_gameObject == null) _name = value;
			else _gameObject.name = value;
		}

		public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
		public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
		public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }
		public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }

		public Renderer renderer { get { return _gameObject.GetComponent<Renderer>(); } }
		public Collider2D collider2D { get { return _gameObject.GetComponent<Collider2D>(); } }
		public Rigidbody2D rigidbody2D { get { return _gameObject.GetComponent<Rigidbody2D>(); } }
		public Camera camera { get { return _gameObject.GetComponent<Camera>(); } }
		public AudioSource audio { get { return _gameObject.GetComponent<AudioSource>(); } }
		public ParticleSystem particleSystem { get { return _gameObject.GetComponent<ParticleSystem>(); } }
	}
}
