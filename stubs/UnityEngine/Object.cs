// Stand-in for Unity's Object: base of every engine object; identity, name, Unity's "fake null", Instantiate, Destroy and Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int _lastInstanceId;
		static readonly List<WeakReference<Object>> _others = new List<WeakReference<Object>>();
		static int _othersPruneAt = 256;

		internal int _instanceId;
		internal bool _destroyed;
		internal string _name = "";

		public Object()
		{
			_instanceId = ++_lastInstanceId;
			if (!(this is GameObject) && !(this is Component)) {
				RegisterOther(this);
			}
		}

		// Objects that are neither GameObjects nor components (materials, textures, clips...), for FindObjectsOfType(All).
		internal static void RegisterOther(Object obj)
		{
			if (_others.Count >= _othersPruneAt) {
				_others.RemoveAll(w => !w.TryGetTarget(out Object o) || o._destroyed);
				_othersPruneAt = Math.Max(256, _others.Count * 2);
			}
			_others.Add(new WeakReference<Object>(obj));
		}

		internal static List<Object> LiveOthers()
		{
			var result = new List<Object>();
			foreach (WeakReference<Object> w in _others) {
				if (w.TryGetTarget(out Object o) && !o._destroyed) result.Add(o);
			}
			return result;
		}

		internal static void DestroyAllOthers()
		{
			foreach (WeakReference<Object> w in _others) {
				if (w.TryGetTarget(out Object o)) o._destroyed = true;
			}
			_others.Clear();
			_othersPruneAt = 256;
		}

		// A copy made by Instantiate: its own identity.
		internal void InitCopy(string name)
		{
			_instanceId = ++_lastInstanceId;
			_destroyed = false;
			_name = name;
			RegisterOther(this);
		}

		/// <summary>
		/// On a destroyed object this still reads and writes the name, while Unity throws instead.
		/// </summary>
		public string name {
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return _name; }
		internal virtual void SetName(string value) { _name = value; }

		// Unity's "fake null": a destroyed object compares equal to null.
		static bool IsNull(Object o) { return o is null || o._destroyed; }

		static bool Compare(Object x, Object y)
		{
			bool xNull = IsNull(x);
			bool yNull = IsNull(y);
			if (xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator ==(Object x, Object y) { return Compare(x, y); }
		public static bool operator !=(Object x, Object y) { return !Compare(x, y); }
		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		public override bool Equals(object other)
		{
			if (other is null) return _destroyed;
			if (!(other is Object o)) return false;
			return Compare(this, o);
		}

		public override int GetHashCode() { return _instanceId; }

		public override string ToString()
		{
			if (_destroyed) return "null";
			return name + " (" + GetType().FullName + ")";
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Instantiate(original, false, default(Vector3), default(Quaternion));
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Instantiate(original, true, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Instantiate(original, false, default(Vector3), default(Quaternion));
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			EngineHost.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj)) return;
			EngineHost.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target)) return;
			GameObject go = target as GameObject;
			if (go == null && target is Component c) go = c.gameObject;
			// Any object in a hierarchy is flagged here, while Unity acts only on root objects and
			// warns for the rest.
			if (go != null) go._dontDestroyOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		// Live, active objects of the scene (no assets, nothing inactive); other objects (materials...) while they exist.
		public static Object[] FindObjectsOfType(Type type)
		{
			return EngineHost.FindObjects(type, false);
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return (T[])EngineHost.FindObjects(typeof(T), false);
		}
	}
}
