// Stand-in for Steamworks.NET's SteamUser, SteamFriends, SteamUtils and SteamUserStats: the local user, persona names, the overlay and achievements.
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamUser
	{
		public static CSteamID GetSteamID()
		{
			return new CSteamID(SteamStore.userId);
		}
	}

	public static class SteamFriends
	{
		// Stand-in only: the overlay pages and dialogs the game asked for, oldest first.
		public static readonly List<string> overlayRequests = new List<string>();

		internal static void ResetMemory()
		{
			overlayRequests.Clear();
		}

		public static string GetPersonaName()
		{
			return SteamStore.userName;
		}

		// Unknown users have no name here.
		public static string GetFriendPersonaName(CSteamID steamIDFriend)
		{
			return SteamStore.PersonaName(steamIDFriend.m_SteamID) ?? string.Empty;
		}

		// False when the name is known already; else true, and a PersonaStateChange_t follows on the next RunCallbacks.
		public static bool RequestUserInformation(CSteamID steamIDUser, bool bRequireNameOnly)
		{
			if (SteamStore.PersonaName(steamIDUser.m_SteamID) != null)
			{
				return false;
			}
			PersonaStateChange_t change = new PersonaStateChange_t();
			change.m_ulSteamID = steamIDUser.m_SteamID;
			SteamAPI.QueueCallback(change);
			return true;
		}

		// The overlay opens on the next RunCallbacks and is closed again on the one after.
		public static void ActivateGameOverlayToWebPage(string pchURL)
		{
			overlayRequests.Add(pchURL);
			SteamAPI.QueueCallback(new GameOverlayActivated_t { m_bActive = 1 }, 1);
			SteamAPI.QueueCallback(new GameOverlayActivated_t { m_bActive = 0 }, 2);
		}
	}

	public static class SteamUtils
	{
		public static AppId_t GetAppID()
		{
			return new AppId_t(SteamStore.APP_ID);
		}
	}

	// Achievements are set in memory and kept on disk by StoreStats, as Steam uploads them.
	public static class SteamUserStats
	{
		public static bool SetAchievement(string pchName)
		{
			if (string.IsNullOrEmpty(pchName))
			{
				return false;
			}
			SteamStore.achievements.Add(pchName);
			return true;
		}

		public static bool GetAchievement(string pchName, out bool pbAchieved)
		{
			pbAchieved = pchName != null && SteamStore.achievements.Contains(pchName);
			return !string.IsNullOrEmpty(pchName);
		}

		public static bool ResetAllStats(bool bAchievementsToo)
		{
			if (bAchievementsToo)
			{
				SteamStore.achievements.Clear();
			}
			return true;
		}

		public static bool StoreStats()
		{
			SteamStore.SaveAchievements();
			return true;
		}
	}
}
