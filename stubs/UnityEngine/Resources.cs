// Stand-in for Unity's Resources: Load returns what the host registered under the path (EngineHost.RegisterResource).
using System;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path) { return EngineHost.LoadResource(path); }

		public static T Load<T>(string path) where T : Object { return EngineHost.LoadResource(path) as T; }

		// Every object of the type: scene objects active or not, assets, and other live objects (materials, textures...).
		public static Object[] FindObjectsOfTypeAll(Type type) { return EngineHost.FindObjects(type, true); }
	}
}
