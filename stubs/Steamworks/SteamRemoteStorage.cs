// Stand-in for Steamworks.NET's SteamRemoteStorage: Steam Cloud files under <data>/steam/cloud/, downloads of shared Workshop files, and item votes.
using System;
using System.Collections.Generic;
using System.IO;

namespace Steamworks
{
	public static class SteamRemoteStorage
	{
		private static Dictionary<ulong, byte[]> _downloads = new Dictionary<ulong, byte[]>();

		internal static void ResetMemory()
		{
			_downloads.Clear();
		}

		// Cloud names are relative paths with '/' separators ("ugl/123/ld"); anything that leaves the cloud folder is refused.
		private static string cloudPath(string pchFile)
		{
			if (string.IsNullOrEmpty(pchFile))
			{
				return null;
			}
			string name = pchFile.Replace('\\', '/');
			if (name.StartsWith("/") || Array.IndexOf(name.Split('/'), "..") >= 0)
			{
				return null;
			}
			return Path.Combine(SteamStore.cloudRoot, name.Replace('/', Path.DirectorySeparatorChar));
		}

		public static bool FileWrite(string pchFile, byte[] pvData, int cubData)
		{
			string path = cloudPath(pchFile);
			if (path == null || pvData == null || cubData < 0 || cubData > pvData.Length)
			{
				return false;
			}
			// A write the disk refuses fails as Steam's does: false, nothing thrown.
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				using (FileStream stream = File.Open(path, FileMode.Create))
				{
					stream.Write(pvData, 0, cubData);
				}
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				return false;
			}
			return true;
		}

		public static int FileRead(string pchFile, byte[] pvData, int cubDataToRead)
		{
			string path = cloudPath(pchFile);
			if (path == null || pvData == null || !File.Exists(path))
			{
				return 0;
			}
			byte[] data = File.ReadAllBytes(path);
			int n = Math.Min(Math.Min(cubDataToRead, data.Length), pvData.Length);
			Array.Copy(data, pvData, n);
			return n;
		}

		public static bool FileExists(string pchFile)
		{
			string path = cloudPath(pchFile);
			return path != null && File.Exists(path);
		}

		public static bool FileDelete(string pchFile)
		{
			string path = cloudPath(pchFile);
			if (path == null || !File.Exists(path))
			{
				return false;
			}
			File.Delete(path);
			// Folders left empty go too, so that the cloud holds only files.
			string dir = Path.GetDirectoryName(path);
			string top = Path.GetFullPath(SteamStore.cloudRoot);
			while (dir != null && Path.GetFullPath(dir) != top && Directory.Exists(dir) && Directory.GetFileSystemEntries(dir).Length == 0)
			{
				Directory.Delete(dir);
				dir = Path.GetDirectoryName(dir);
			}
			return true;
		}

		public static int GetFileSize(string pchFile)
		{
			string path = cloudPath(pchFile);
			if (path == null || !File.Exists(path))
			{
				return 0;
			}
			return (int)new FileInfo(path).Length;
		}

		// Every cloud file, by name in ordinal order.
		private static List<string> fileNames()
		{
			List<string> names = new List<string>();
			string top = SteamStore.cloudRoot;
			if (Directory.Exists(top))
			{
				foreach (string file in Directory.GetFiles(top, "*", SearchOption.AllDirectories))
				{
					names.Add(Path.GetRelativePath(top, file).Replace(Path.DirectorySeparatorChar, '/'));
				}
			}
			names.Sort(StringComparer.Ordinal);
			return names;
		}

		public static int GetFileCount()
		{
			return fileNames().Count;
		}

		public static string GetFileNameAndSize(int iFile, out int pnFileSizeInBytes)
		{
			List<string> names = fileNames();
			if (iFile < 0 || iFile >= names.Count)
			{
				pnFileSizeInBytes = 0;
				return string.Empty;
			}
			pnFileSizeInBytes = GetFileSize(names[iFile]);
			return names[iFile];
		}

		// A Workshop item's preview handle refers to the preview bytes kept with the item.
		public static SteamAPICall_t UGCDownload(UGCHandle_t hContent, uint unPriority)
		{
			RemoteStorageDownloadUGCResult_t result = new RemoteStorageDownloadUGCResult_t();
			result.m_hFile = hContent;
			result.m_eResult = EResult.k_EResultFileNotFound;
			WorkshopItem item = hContent.m_UGCHandle == 0 ? null : SteamStore.items.Find(i => i.previewHandle == hContent.m_UGCHandle);
			if (item != null && File.Exists(item.previewFile))
			{
				byte[] data = File.ReadAllBytes(item.previewFile);
				_downloads[hContent.m_UGCHandle] = data;
				result.m_eResult = EResult.k_EResultOK;
				result.m_nSizeInBytes = data.Length;
			}
			return SteamAPI.QueueCallResult(result);
		}

		public static int UGCRead(UGCHandle_t hContent, byte[] pvData, int cubDataToRead, uint cOffset, EUGCReadAction eAction)
		{
			byte[] data;
			if (pvData == null || !_downloads.TryGetValue(hContent.m_UGCHandle, out data))
			{
				return 0;
			}
			int n = 0;
			if (cOffset < data.Length)
			{
				n = Math.Min(Math.Min(cubDataToRead, data.Length - (int)cOffset), pvData.Length);
				Array.Copy(data, (int)cOffset, pvData, 0, n);
			}
			if (eAction == EUGCReadAction.k_EUGCRead_Close || (eAction == EUGCReadAction.k_EUGCRead_ContinueReadingUntilFinished && cOffset + n >= data.Length))
			{
				_downloads.Remove(hContent.m_UGCHandle);
			}
			return n;
		}

		// One vote a user an item; a new vote replaces the user's old one.
		public static SteamAPICall_t UpdateUserPublishedItemVote(PublishedFileId_t unPublishedFileId, bool bVoteUp)
		{
			RemoteStorageUpdateUserPublishedItemVoteResult_t result = new RemoteStorageUpdateUserPublishedItemVoteResult_t();
			result.m_nPublishedFileId = unPublishedFileId;
			WorkshopItem item = SteamStore.FindItem(unPublishedFileId.m_PublishedFileId);
			if (item == null)
			{
				result.m_eResult = EResult.k_EResultFileNotFound;
			}
			else
			{
				item.votes[SteamStore.userId] = bVoteUp;
				SteamStore.SaveItems();
				result.m_eResult = EResult.k_EResultOK;
			}
			return SteamAPI.QueueCallResult(result);
		}
	}
}
