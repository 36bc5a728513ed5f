// Stand-in for Unity's ScriptableObject: the base of data assets that are not attached to game objects.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public ScriptableObject()
		{
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			T instance = (T)Activator.CreateInstance(typeof(T), true);
			instance.name = "";
			return instance;
		}
	}
}
