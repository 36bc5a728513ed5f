// Stand-in for Unity's Application: scene loading through the scenes the host registered, quit, and the data folder paths.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		internal static string _loadedLevelName = "";

		public static bool isPlaying { get { return true; } }

		public static string loadedLevelName { get { return _loadedLevelName; } }

		// The scene is loaded at the end of the current frame; every root object not marked DontDestroyOnLoad goes.
		public static void LoadLevel(int index) { EngineHost.RequestLoad(index, null); }
		public static void LoadLevel(string name) { EngineHost.RequestLoad(-1, name); }

		// The scene is added on the next frame; the operation is done then.
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return EngineHost.RequestAdditiveLoad(levelName); }

		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;

		public static void Quit() { EngineHost.Quit(); }

		// GAME_DATA_DIR, or <current dir>/gamedata; created on demand.
		public static string persistentDataPath {
			get {
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Directory.GetCurrentDirectory(), "gamedata");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static string temporaryCachePath {
			get {
				string dir = Path.Combine(persistentDataPath, "cache");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static string streamingAssetsPath { get { return Path.Combine(persistentDataPath, "StreamingAssets"); } }
	}
}
