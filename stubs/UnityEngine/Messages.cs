// Stand-in for Unity's message dispatch: finds a script's message methods (Awake, Update...) by name, cached per type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal sealed class Messages
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly Dictionary<Type, Messages> _byType = new Dictionary<Type, Messages>();
		static readonly Dictionary<(Type, string), MethodInfo> _named = new Dictionary<(Type, string), MethodInfo>();

		public MethodInfo awake;
		public MethodInfo start;
		public MethodInfo update;
		public MethodInfo fixedUpdate;
		public MethodInfo lateUpdate;
		public MethodInfo onEnable;
		public MethodInfo onDisable;
		public MethodInfo onDestroy;
		public MethodInfo onGUI;
		public MethodInfo onApplicationQuit;
		public MethodInfo onApplicationFocus;

		public static Messages For(Type type)
		{
			if (_byType.TryGetValue(type, out Messages m)) return m;
			m = new Messages {
				awake = Find(type, "Awake", 0, false),
				start = Find(type, "Start", 0, true),
				update = Find(type, "Update", 0, false),
				fixedUpdate = Find(type, "FixedUpdate", 0, false),
				lateUpdate = Find(type, "LateUpdate", 0, false),
				onEnable = Find(type, "OnEnable", 0, false),
				onDisable = Find(type, "OnDisable", 0, false),
				onDestroy = Find(type, "OnDestroy", 0, false),
				onGUI = Find(type, "OnGUI", 0, false),
				onApplicationQuit = Find(type, "OnApplicationQuit", 0, false),
				onApplicationFocus = Find(type, "OnApplicationFocus", 1, false),
			};
			_byType[type] = m;
			return m;
		}

		// The most derived method of that name (any access level) with that many parameters; void, or IEnumerator where allowed.
		static MethodInfo Find(Type type, string name, int parameterCount, bool mayBeCoroutine)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(Declared)) {
					if (m.Name != name || m.IsGenericMethodDefinition || m.IsAbstract) continue;
					if (m.GetParameters().Length != parameterCount) continue;
					if (m.ReturnType == typeof(void) || (mayBeCoroutine && m.ReturnType == typeof(IEnumerator))) return m;
				}
			}
			return null;
		}

		internal static Action Bind(MonoBehaviour target, MethodInfo method)
		{
			if (method == null) return null;
			return (Action)Delegate.CreateDelegate(typeof(Action), target, method);
		}

		// Calls a message; an exception is reported like Unity does and does not stop the caller.
		internal static object Call(MonoBehaviour target, MethodInfo method, object[] args = null)
		{
			if (method == null) return null;
			try {
				return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			} catch (Exception e) {
				LogException(e);
				return null;
			}
		}

		internal static void Run(Action action)
		{
			try {
				action();
			} catch (Exception e) {
				LogException(e);
			}
		}

		internal static void LogException(Exception e)
		{
			Console.WriteLine("Exception: " + e);
		}

		// For messages named at run time (SendMessage; physics callbacks): one parameter that takes the value, or none.
		internal static void Send(MonoBehaviour target, string methodName, object value)
		{
			Type type = target.GetType();
			MethodInfo method;
			var key = (type, methodName);
			if (!_named.TryGetValue(key, out method)) {
				method = FindNamed(type, methodName, value);
				_named[key] = method;
			}
			if (method == null) return;
			ParameterInfo[] ps = method.GetParameters();
			if (ps.Length == 1 && value != null && !ps[0].ParameterType.IsInstanceOfType(value)) return;
			object result = Call(target, method, ps.Length == 0 ? null : new object[] { value });
			if (result is IEnumerator routine) target.StartCoroutine(routine);
		}

		static MethodInfo FindNamed(Type type, string name, object value)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				MethodInfo none = null;
				foreach (MethodInfo m in t.GetMethods(Declared)) {
					if (m.Name != name || m.IsGenericMethodDefinition || m.IsAbstract) continue;
					int n = m.GetParameters().Length;
					if (n == 1) return m;
					if (n == 0) none = m;
				}
				if (none != null) return none;
			}
			return null;
		}
	}
}
