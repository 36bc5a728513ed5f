using UnityEngine;
using Steamworks;

/// <summary>
/// Starts Steam on the boot object when the game targets Steam, hands out Steam's callbacks every
/// frame and shuts Steam down when the object goes (on quit, after every OnApplicationQuit).
/// </summary>
public class SteamManager : MonoBehaviour
{
	private static SteamManager _instance;
	private bool _initialized;

	/// <summary>
	/// True while a live SteamManager has started Steam.
	/// </summary>
	public static bool Initialized
	{
		get { return _instance != null && _instance._initialized; }
	}

	void Awake()
	{
		if (_instance != null && _instance != this)
		{
			return;
		}
		_instance = this;

		if (tinyAPI.Platform.target == tinyAPI.Platform.Steam)
		{
			_initialized = SteamAPI.Init();
			if (!_initialized)
			{
				Debug.LogError("SteamAPI.Init() failed.");
			}
		}
	}

	void Update()
	{
		if (_initialized)
		{
			SteamAPI.RunCallbacks();
		}
	}

	// Not in OnApplicationQuit: other scripts save to Steam there, in no set order; the objects go after.
	void OnDestroy()
	{
		if (_initialized)
		{
			_initialized = false;
			SteamAPI.Shutdown();
		}
		if (_instance == this)
		{
			_instance = null;
		}
	}
}
