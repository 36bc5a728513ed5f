// Stand-in for Unity's object copying (Object.Instantiate): copies a GameObject tree with what Unity would serialize of its components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		const int MaxDepth = 7;

		static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, PropertyInfo[]> _properties = new Dictionary<Type, PropertyInfo[]>();
		static readonly Dictionary<Type, bool> _serializable = new Dictionary<Type, bool>();
		static readonly MethodInfo _memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static Object Instantiate(Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			if (original is null || original._destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?._gameObject;
			if (source == null) return CloneOther(original);

			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var components = new List<Component>();
			GameObject copy;
			EngineHost.BeginDefer();
			try {
				copy = CloneTree(source, null, map, components);
				foreach (Component c in components) CopyComponent(c, (Component)map[c], map);
				copy._name = source._name + "(Clone)";
				Transform t = copy._transform;
				t.position = placed ? position : source._transform.position;
				t.rotation = placed ? rotation : source._transform.rotation;
				t._localScale = source._transform._localScale;
			} finally {
				EngineHost.EndDefer();
			}
			return original is GameObject ? copy : map[original];
		}

		// Materials, textures, clips...: a shallow copy.
		static Object CloneOther(Object original)
		{
			// MemberwiseClone copies only the fields, so any array, list or other object they
			// reference stays shared with the original, whereas Unity's Instantiate copies the
			// asset's data.
			var copy = (Object)_memberwiseClone.Invoke(original, null);
			copy.InitCopy(original._name + "(Clone)");
			return copy;
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component> components)
		{
			var go = new GameObject(source._name);
			go._activeSelf = source._activeSelf;
			go.layer = source.layer;
			go.tag = source.tag;
			map[source] = go;
			map[source._transform] = go._transform;
			Transform t = go._transform;
			if (parent != null) {
				t._parent = parent;
				parent._children.Add(t);
			}
			t._localPosition = source._transform._localPosition;
			t._localRotation = source._transform._localRotation;
			t._localScale = source._transform._localScale;
			foreach (Component c in source._components) {
				if (c is Transform) continue;
				map[c] = go.AddComponentRaw(c.GetType());
				components.Add(c);
			}
			EngineHost.RequestActivation(go);
			foreach (Transform child in source._transform._children) CloneTree(child._gameObject, t, map, components);
			return go;
		}

		static void CopyComponent(Component source, Component copy, Dictionary<Object, Object> map)
		{
			if (source is Behaviour b) ((Behaviour)copy)._enabled = b._enabled;
			Type type = source.GetType();
			foreach (FieldInfo f in Fields(type)) {
				f.SetValue(copy, CopyValue(f.GetValue(source), f.FieldType, map, 0));
			}
			// The engine's own components keep their state behind properties, as Unity's native components do.
			foreach (PropertyInfo p in Properties(type)) {
				try {
					object value = p.GetValue(source);
					if (value is Object obj && map.TryGetValue(obj, out Object mapped)) value = mapped;
					p.SetValue(copy, value);
				} catch (Exception) {
					// A property that cannot be copied keeps the value the new component was made with.
				}
			}
		}

		static bool IsCoreType(Type t)
		{
			return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(object);
		}

		// Unity's rule: instance fields that are public or [SerializeField], not readonly, not [NonSerialized], of a serializable type.
		static FieldInfo[] Fields(Type type)
		{
			if (_fields.TryGetValue(type, out FieldInfo[] result)) return result;
			var list = new List<FieldInfo>();
			var levels = new List<Type>();
			for (Type t = type; t != null && !IsCoreType(t); t = t.BaseType) levels.Insert(0, t);
			foreach (Type t in levels) {
				foreach (FieldInfo f in t.GetFields(Declared)) {
					if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					if (!IsSerializable(f.FieldType)) continue;
					list.Add(f);
				}
			}
			result = list.ToArray();
			_fields[type] = result;
			return result;
		}

		// Stand-in components (this assembly): their public read/write properties (values as they are, references into the
		// copied tree moved to the copies), except the ones that make a copy when read.
		static PropertyInfo[] Properties(Type type)
		{
			if (_properties.TryGetValue(type, out PropertyInfo[] result)) return result;
			var list = new List<PropertyInfo>();
			var levels = new List<Type>();
			for (Type t = type; t != null && !IsCoreType(t); t = t.BaseType) {
				if (t.Assembly == typeof(Object).Assembly) levels.Insert(0, t);
			}
			foreach (Type t in levels) {
				foreach (PropertyInfo p in t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)) {
					if (p.GetIndexParameters().Length != 0 || p.GetGetMethod() == null || p.GetSetMethod() == null) continue;
					if (p.Name == "material" || p.Name == "materials" || p.Name == "mesh") continue;
					if (typeof(Delegate).IsAssignableFrom(p.PropertyType)) continue;
					list.Add(p);
				}
			}
			result = list.ToArray();
			_properties[type] = result;
			return result;
		}

		static bool IsSerializable(Type t)
		{
			if (_serializable.TryGetValue(t, out bool result)) return result;
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) {
				result = true;
			} else if (t.IsArray) {
				result = t.GetArrayRank() == 1 && IsElement(t.GetElementType());
			} else if (IsList(t)) {
				result = IsElement(t.GetGenericArguments()[0]);
			} else if (t.Namespace == "UnityEngine" && t.IsValueType) {
				result = true;
			} else {
				result = IsPlainSerializable(t);
			}
			_serializable[t] = result;
			return result;
		}

		static bool IsElement(Type t)
		{
			return !t.IsArray && !IsList(t) && IsSerializable(t);
		}

		static bool IsList(Type t)
		{
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		}

		// A [Serializable] class or struct of the game's (copied field by field).
		static bool IsPlainSerializable(Type t)
		{
			if (!t.IsDefined(typeof(SerializableAttribute), false) || t.IsAbstract || t.IsGenericType || t.IsInterface) return false;
			if (typeof(Delegate).IsAssignableFrom(t) || typeof(Object).IsAssignableFrom(t)) return false;
			return t.Namespace == null || !(t.Namespace == "System" || t.Namespace.StartsWith("System.", StringComparison.Ordinal));
		}

		static object CopyValue(object value, Type declared, Dictionary<Object, Object> map, int depth)
		{
			if (value == null) return EmptyValue(declared, depth);
			if (value is Object obj) return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string) return value;
			if (value is Array array) {
				if (array.Rank != 1) return value;
				Type element = type.GetElementType();
				Array copy = Array.CreateInstance(element, array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), element, map, depth + 1), i);
				return copy;
			}
			if (IsList(type)) {
				Type element = type.GetGenericArguments()[0];
				var source = (IList)value;
				var copy = (IList)Activator.CreateInstance(type, source.Count);
				foreach (object item in source) copy.Add(CopyValue(item, element, map, depth + 1));
				return copy;
			}
			if (IsPlainSerializable(type)) {
				if (depth >= MaxDepth) return null;
				object copy = NewInstance(type);
				foreach (FieldInfo f in Fields(type)) f.SetValue(copy, CopyValue(f.GetValue(value), f.FieldType, map, depth + 1));
				return copy;
			}
			// Unity's structs and anything else (shared assets of the stand-ins) are taken as they are.
			return value;
		}

		// What Unity's serialization turns a null into: "" for a string, an empty array or list, a new [Serializable] object.
		static object EmptyValue(Type declared, int depth)
		{
			if (declared == typeof(string)) return "";
			if (declared.IsArray && declared.GetArrayRank() == 1 && IsSerializable(declared)) return Array.CreateInstance(declared.GetElementType(), 0);
			if (IsList(declared) && IsSerializable(declared)) return Activator.CreateInstance(declared);
			if (!declared.IsValueType && IsPlainSerializable(declared) && depth < MaxDepth) return NewInstance(declared);
			return null;
		}

		// Made with its parameterless constructor when it has one, as Unity does.
		static object NewInstance(Type type)
		{
			if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null) {
				return Activator.CreateInstance(type, true);
			}
			return RuntimeHelpers.GetUninitializedObject(type);
		}
	}
}
