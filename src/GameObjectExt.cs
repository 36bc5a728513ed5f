using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Instantiating with late-awake arguments, and small extensions to Unity and list types.
/// </summary>
public static class GameObjectExt
{
	/// <summary>
	/// Instantiates original, then calls LateAwake on every component of the copy and of its
	/// children that declares one whose parameters take lateAwakeArgs, in order. Awake has run by
	/// then, so LateAwake can hand over what the spawner knows (level, entrance, hero...).
	/// </summary>
	public static GameObject Instantiate(GameObject original, params object[] lateAwakeArgs)
	{
		GameObject go = (GameObject)Object.Instantiate(original);

		if (lateAwakeArgs == null)
		{
			lateAwakeArgs = new object[0];
		}

		Component[] components = go.GetComponentsInChildren<Component>(true);
		for (int i = 0; i < components.Length; i++)
		{
			if (components[i] == null)
			{
				continue;
			}

			MethodInfo lateAwake = findLateAwake(components[i].GetType(), lateAwakeArgs);
			if (lateAwake != null)
			{
				lateAwake.Invoke(components[i], lateAwakeArgs);
			}
		}

		return go;
	}

	private static MethodInfo findLateAwake(System.Type type, object[] args)
	{
		MethodInfo[] methods = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		for (int i = 0; i < methods.Length; i++)
		{
			if (methods[i].Name != "LateAwake")
			{
				continue;
			}

			ParameterInfo[] parameters = methods[i].GetParameters();
			if (parameters.Length != args.Length)
			{
				continue;
			}

			bool matches = true;
			for (int j = 0; j < parameters.Length && matches; j++)
			{
				System.Type parameterType = parameters[j].ParameterType;
				if (args[j] == null)
				{
					matches = !parameterType.IsValueType;
				}
				else
				{
					matches = parameterType.IsInstanceOfType(args[j]);
				}
			}

			if (matches)
			{
				return methods[i];
			}
		}

		return null;
	}

	public static Vector2 position2D(this Transform transform)
	{
		return new Vector2(transform.position.x, transform.position.y);
	}

	/// <summary>
	/// Drops null entries, and Unity objects that have been destroyed.
	/// </summary>
	public static void RemoveEmpties<T>(this List<T> list)
	{
		list.RemoveAll(isEmpty);
	}

	private static bool isEmpty<T>(T item)
	{
		if (item == null)
		{
			return true;
		}

		// Unity's == is true for a destroyed object that is still referenced.
		Object unityObject = item as Object;
		return !ReferenceEquals(unityObject, null) && unityObject == null;
	}

	/// <summary>
	/// Puts the entries in a random order (Fisher-Yates, with Unity's Random).
	/// </summary>
	public static void Shuffle<T>(this List<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			T swap = list[i];
			list[i] = list[j];
			list[j] = swap;
		}
	}
}
