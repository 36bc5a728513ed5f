using System.Collections.Generic;
using UnityEngine;
using Steamworks;

/// <summary>
/// Steam Cloud files and achievements, and handing level objects back to the pool.
/// </summary>
public static class PlatformTools
{
	/// <summary>
	/// The whole file, or null when it is missing or cannot be read.
	/// </summary>
	public static byte[] SteamCloudReadBytes(string file)
	{
		if (!SteamRemoteStorage.FileExists(file))
		{
			return null;
		}

		int size = SteamRemoteStorage.GetFileSize(file);
		byte[] data = new byte[size];
		int read = SteamRemoteStorage.FileRead(file, data, size);
		return read == size ? data : null;
	}

	public static bool SteamCloudWriteBytes(string file, byte[] data)
	{
		return SteamRemoteStorage.FileWrite(file, data, data != null ? data.Length : 0);
	}

	public static void SteamCloudRemoveFile(string file)
	{
		if (SteamRemoteStorage.FileExists(file))
		{
			SteamRemoteStorage.FileDelete(file);
		}
	}

	public static void SteamUnlockAchievement(string steamName)
	{
		if (SteamUserStats.SetAchievement(steamName))
		{
			SteamUserStats.StoreStats();
		}
	}

	public static void SteamResetAllAchievements()
	{
		SteamUserStats.ResetAllStats(true);
		SteamUserStats.StoreStats();
	}

	/// <summary>
	/// Takes each object out of from, then destroys it or hands it back to the pool under
	/// poolFolder + "/" + its name, the path it was fetched with.
	/// </summary>
	public static void removeObjects<T>(List<T> toRemove, List<T> from, bool destroy, string poolFolder) where T : Component
	{
		foreach (T obj in toRemove)
		{
			from.Remove(obj);

			if (obj == null)
			{
				continue;
			}

			if (destroy)
			{
				Object.Destroy(obj.gameObject);
			}
			else
			{
				ObjectPool.PutResource(poolFolder + "/" + obj.gameObject.name, obj.gameObject);
			}
		}
	}
}
