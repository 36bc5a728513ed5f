using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Each test gets a data folder of its own (PlayerPrefs, Steam Cloud, Workshop), removed afterwards.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string dataFolder;

	protected GameTest()
	{
		dataFolder = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataFolder);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataFolder);
	}

	public void Dispose()
	{
		UnityEngine.EngineHost.Reset();
		try { Directory.Delete(dataFolder, true); } catch (IOException) { }
	}

	/// <summary>
	/// Builds something into the level being played (a boss, a retry point): its parts are made
	/// inactive, then woken together as a scene's objects are.
	/// </summary>
	protected static T spawn<T>(Func<GameObject, T> build) where T : Component
	{
		GameObject holder = HostParts.Child(GameHost.currentLevel.gameObject, typeof(T).Name);
		holder.SetActive(false);
		T built = build(holder);
		holder.SetActive(true);
		EngineHost.RunFrame();
		return built;
	}

	/// <summary>
	/// The boot object's AudioSource that holds clip (a music channel or a sound effect), or null.
	/// </summary>
	protected static AudioSource source(AudioClip clip)
	{
		foreach (AudioSource audioSource in GameHost.gameManager.GetComponents<AudioSource>()) {
			if (audioSource.clip == clip) return audioSource;
		}
		return null;
	}

	protected static bool unlocked(string achievement)
	{
		bool achieved;
		Steamworks.SteamUserStats.GetAchievement(achievement, out achieved);
		return achieved;
	}
}
