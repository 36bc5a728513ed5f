// Stand-in for Unity's Transform: position, rotation and scale in a parent/child hierarchy, with world/local conversion.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 _localPosition = new Vector3(0f, 0f, 0f);
		internal Quaternion _localRotation = new Quaternion(0f, 0f, 0f, 1f);
		internal Vector3 _localScale = new Vector3(1f, 1f, 1f);
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();

		internal Transform() { }

		public Vector3 localPosition {
			get { return _localPosition; }
			set { _localPosition = value; }
		}

		public Quaternion localRotation {
			get { return _localRotation; }
			set { _localRotation = Normalize(value); }
		}

		public Vector3 localScale {
			get { return _localScale; }
			set { _localScale = value; }
		}

		public Vector3 position {
			get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
			set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { _localRotation = _parent == null ? Normalize(value) : Normalize(Quaternion.Inverse(_parent.rotation) * value); }
		}

		public Vector3 eulerAngles {
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles {
			get { return _localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		// The world scale as Unity approximates it: the diagonal of the world matrix with the world rotation taken out.
		public Vector3 lossyScale {
			get {
				if (_parent == null) return _localScale;
				Quaternion r = rotation;
				return new Vector3(
					Vector3.Dot(r * new Vector3(1f, 0f, 0f), TransformVector(new Vector3(1f, 0f, 0f))),
					Vector3.Dot(r * new Vector3(0f, 1f, 0f), TransformVector(new Vector3(0f, 1f, 0f))),
					Vector3.Dot(r * new Vector3(0f, 0f, 1f), TransformVector(new Vector3(0f, 0f, 1f))));
			}
		}

		// Setting the parent keeps the world position, rotation and (as far as it can) scale.
		public Transform parent {
			get { return _parent; }
			set { SetParent(value); }
		}

		void SetParent(Transform newParent)
		{
			if (ReferenceEquals(newParent, _parent)) return;
			for (Transform t = newParent; t != null; t = t._parent) {
				if (ReferenceEquals(t, this)) {
					Debug.LogError("Cannot make " + name + " a child of its own descendant.");
					return;
				}
			}
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			bool wasActive = _gameObject.activeInHierarchy;
			if (_parent != null) _parent._children.Remove(this);
			_parent = newParent;
			if (newParent != null) {
				newParent._children.Add(this);
				if (newParent._gameObject._isAsset) EngineHost.MakeAsset(_gameObject);
			}
			position = worldPosition;
			rotation = worldRotation;
			if (newParent == null) {
				_localScale = worldScale;
			} else {
				Vector3 ps = newParent.lossyScale;
				_localScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
			}
			bool isActive = _gameObject.activeInHierarchy;
			if (wasActive != isActive) EngineHost.OnActiveInHierarchyChanged(_gameObject, isActive);
		}

		public Transform root {
			get {
				Transform t = this;
				while (t._parent != null) t = t._parent;
				return t;
			}
		}

		// A child by name, or a path of names separated by '/'; inactive children are found too.
		public Transform Find(string name)
		{
			Transform current = this;
			foreach (string part in name.Split('/')) {
				Transform next = null;
				foreach (Transform child in current._children) {
					if (child.name == part) {
						next = child;
						break;
					}
				}
				if (next == null) return null;
				current = next;
			}
			return current;
		}

		public Transform FindChild(string name) { return Find(name); }

		// Iterates over a copy of the children, so the loop body may reparent or destroy them.
		public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = _localPosition + _localRotation * Vector3.Scale(_localScale, position);
			return _parent == null ? p : _parent.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = _parent == null ? position : _parent.InverseTransformPoint(position);
			p = Quaternion.Inverse(_localRotation) * (p - _localPosition);
			return new Vector3(Div(p.x, _localScale.x), Div(p.y, _localScale.y), Div(p.z, _localScale.z));
		}

		// A vector: rotated and scaled, not moved.
		Vector3 TransformVector(Vector3 vector)
		{
			Vector3 v = _localRotation * Vector3.Scale(_localScale, vector);
			return _parent == null ? v : _parent.TransformVector(v);
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		static Quaternion Normalize(Quaternion q)
		{
			float m = (float)System.Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			if (m < 1e-12f) return new Quaternion(0f, 0f, 0f, 1f);
			return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
		}

	}
}
