// Stand-in for Steamworks.NET's SteamUGC (Workshop): items, their updates, queries and subscriptions, kept in the local store under <data>/steam/workshop/.
using System;
using System.Collections.Generic;
using System.IO;

namespace Steamworks
{
	public static class SteamUGC
	{
		public const int RESULTS_PER_PAGE = 50;

		private class Update
		{
			public ulong item;
			public string title;
			public string description;
			public string contentFolder;
			public string previewFile;
			public ERemoteStoragePublishedFileVisibility? visibility;
		}

		private class Query
		{
			public EUGCQuery type;
			public uint app;
			public uint page;
			public List<WorkshopItem> results = new List<WorkshopItem>();
		}

		private static Dictionary<ulong, Update> _updates = new Dictionary<ulong, Update>();
		private static Dictionary<ulong, Query> _queries = new Dictionary<ulong, Query>();

		internal static void ResetMemory()
		{
			_updates.Clear();
			_queries.Clear();
		}

		public static SteamAPICall_t CreateItem(AppId_t nConsumerAppId, EWorkshopFileType eFileType)
		{
			WorkshopItem item = SteamStore.NewItem(nConsumerAppId.m_AppId);
			CreateItemResult_t result = new CreateItemResult_t();
			result.m_eResult = EResult.k_EResultOK;
			result.m_nPublishedFileId = new PublishedFileId_t(item.id);
			return SteamAPI.QueueCallResult(result);
		}

		public static UGCUpdateHandle_t StartItemUpdate(AppId_t nConsumerAppId, PublishedFileId_t nPublishedFileID)
		{
			ulong handle = SteamStore.NewHandle();
			_updates[handle] = new Update { item = nPublishedFileID.m_PublishedFileId };
			return new UGCUpdateHandle_t(handle);
		}

		private static Update update(UGCUpdateHandle_t handle)
		{
			Update u;
			_updates.TryGetValue(handle.m_UGCUpdateHandle, out u);
			return u;
		}

		public static bool SetItemTitle(UGCUpdateHandle_t handle, string pchTitle)
		{
			Update u = update(handle);
			if (u == null || pchTitle == null)
			{
				return false;
			}
			u.title = pchTitle;
			return true;
		}

		public static bool SetItemDescription(UGCUpdateHandle_t handle, string pchDescription)
		{
			Update u = update(handle);
			if (u == null || pchDescription == null)
			{
				return false;
			}
			u.description = pchDescription;
			return true;
		}

		public static bool SetItemContent(UGCUpdateHandle_t handle, string pszContentFolder)
		{
			Update u = update(handle);
			if (u == null || pszContentFolder == null)
			{
				return false;
			}
			u.contentFolder = pszContentFolder;
			return true;
		}

		public static bool SetItemPreview(UGCUpdateHandle_t handle, string pszPreviewFile)
		{
			Update u = update(handle);
			if (u == null || pszPreviewFile == null)
			{
				return false;
			}
			u.previewFile = pszPreviewFile;
			return true;
		}

		public static bool SetItemVisibility(UGCUpdateHandle_t handle, ERemoteStoragePublishedFileVisibility eVisibility)
		{
			Update u = update(handle);
			if (u == null)
			{
				return false;
			}
			u.visibility = eVisibility;
			return true;
		}

		// Applies what the update set: the content folder's files are copied into the item's folder in the store.
		public static SteamAPICall_t SubmitItemUpdate(UGCUpdateHandle_t handle, string pchChangeNote)
		{
			SubmitItemUpdateResult_t result = new SubmitItemUpdateResult_t();
			Update u = update(handle);
			_updates.Remove(handle.m_UGCUpdateHandle);
			WorkshopItem item = u == null ? null : SteamStore.FindItem(u.item);
			if (u == null)
			{
				result.m_eResult = EResult.k_EResultInvalidParam;
			}
			else if (item == null)
			{
				result.m_eResult = EResult.k_EResultFileNotFound;
			}
			else if (item.owner != SteamStore.userId)
			{
				result.m_eResult = EResult.k_EResultAccessDenied;
			}
			else if ((u.contentFolder != null && !Directory.Exists(u.contentFolder)) || (u.previewFile != null && !File.Exists(u.previewFile)))
			{
				result.m_eResult = EResult.k_EResultFileNotFound;
			}
			else
			{
				if (u.title != null) item.title = u.title;
				if (u.description != null) item.description = u.description;
				if (u.visibility.HasValue) item.visibility = u.visibility.Value;
				if (u.previewFile != null)
				{
					Directory.CreateDirectory(Path.GetDirectoryName(item.previewFile));
					File.Copy(u.previewFile, item.previewFile, true);
					item.previewHandle = SteamStore.NewHandle();
				}
				if (u.contentFolder != null)
				{
					if (Directory.Exists(item.contentFolder))
					{
						Directory.Delete(item.contentFolder, true);
					}
					copyFolder(u.contentFolder, item.contentFolder);
				}
				SteamStore.SaveItems();
				result.m_eResult = EResult.k_EResultOK;
			}
			SteamAPICall_t call = SteamAPI.QueueCallResult(result);
			// Subscribers get the new content installed.
			if (result.m_eResult == EResult.k_EResultOK && u.contentFolder != null && item.subscribers.Contains(SteamStore.userId))
			{
				queueInstalled(item);
			}
			return call;
		}

		private static void copyFolder(string from, string to)
		{
			Directory.CreateDirectory(to);
			foreach (string file in Directory.GetFiles(from))
			{
				File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
			}
			foreach (string dir in Directory.GetDirectories(from))
			{
				copyFolder(dir, Path.Combine(to, Path.GetFileName(dir)));
			}
		}

		public static UGCQueryHandle_t CreateQueryAllUGCRequest(EUGCQuery eQueryType, EUGCMatchingUGCType eMatchingeMatchingUGCTypeFileType, AppId_t nCreatorAppID, AppId_t nConsumerAppID, uint unPage)
		{
			ulong handle = SteamStore.NewHandle();
			_queries[handle] = new Query { type = eQueryType, app = nConsumerAppID.m_AppId, page = unPage };
			return new UGCQueryHandle_t(handle);
		}

		// Public items of the app, ranked as the query asks, 50 a page; pages count from 1.
		public static SteamAPICall_t SendQueryUGCRequest(UGCQueryHandle_t handle)
		{
			SteamUGCQueryCompleted_t result = new SteamUGCQueryCompleted_t();
			result.m_handle = handle;
			Query query;
			if (!_queries.TryGetValue(handle.m_UGCQueryHandle, out query) || query.page == 0)
			{
				result.m_eResult = EResult.k_EResultInvalidParam;
				return SteamAPI.QueueCallResult(result);
			}
			List<WorkshopItem> matching = SteamStore.items.FindAll(item => item.app == query.app
				&& item.visibility == ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPublic);
			Comparison<WorkshopItem> newest = (a, b) => a.created != b.created ? b.created.CompareTo(a.created) : b.id.CompareTo(a.id);
			if (query.type == EUGCQuery.k_EUGCQuery_RankedByVotesUp)
			{
				matching.Sort((a, b) => a.votesUp != b.votesUp ? b.votesUp.CompareTo(a.votesUp) : newest(a, b));
			}
			else if (query.type == EUGCQuery.k_EUGCQuery_RankedByTotalUniqueSubscriptions)
			{
				matching.Sort((a, b) => a.everSubscribed.Count != b.everSubscribed.Count ? b.everSubscribed.Count.CompareTo(a.everSubscribed.Count) : newest(a, b));
			}
			else
			{
				matching.Sort(newest);
			}
			long first = (long)(query.page - 1) * RESULTS_PER_PAGE;
			if (first < matching.Count)
			{
				query.results = matching.GetRange((int)first, (int)Math.Min(RESULTS_PER_PAGE, matching.Count - first));
			}
			result.m_eResult = EResult.k_EResultOK;
			result.m_unNumResultsReturned = (uint)query.results.Count;
			result.m_unTotalMatchingResults = (uint)matching.Count;
			return SteamAPI.QueueCallResult(result);
		}

		public static bool GetQueryUGCResult(UGCQueryHandle_t handle, uint index, out SteamUGCDetails_t pDetails)
		{
			pDetails = new SteamUGCDetails_t();
			Query query;
			if (!_queries.TryGetValue(handle.m_UGCQueryHandle, out query) || index >= query.results.Count)
			{
				pDetails.m_eResult = EResult.k_EResultFail;
				return false;
			}
			pDetails = details(query.results[(int)index]);
			return true;
		}

		private static SteamUGCDetails_t details(WorkshopItem item)
		{
			SteamUGCDetails_t d = new SteamUGCDetails_t();
			d.m_eResult = EResult.k_EResultOK;
			d.m_nPublishedFileId = new PublishedFileId_t(item.id);
			d.m_rgchTitle = item.title;
			d.m_rgchDescription = item.description;
			d.m_ulSteamIDOwner = item.owner;
			d.m_hPreviewFile = new UGCHandle_t(item.previewHandle);
			d.m_unVotesUp = item.votesUp;
			d.m_unVotesDown = item.votesDown;
			return d;
		}

		public static bool ReleaseQueryUGCRequest(UGCQueryHandle_t handle)
		{
			return _queries.Remove(handle.m_UGCQueryHandle);
		}

		public static SteamAPICall_t SubscribeItem(PublishedFileId_t nPublishedFileID)
		{
			RemoteStorageSubscribePublishedFileResult_t result = new RemoteStorageSubscribePublishedFileResult_t();
			result.m_nPublishedFileId = nPublishedFileID;
			WorkshopItem item = SteamStore.FindItem(nPublishedFileID.m_PublishedFileId);
			ulong user = SteamStore.userId;
			bool newlySubscribed = false;
			if (item == null)
			{
				result.m_eResult = EResult.k_EResultFileNotFound;
			}
			else
			{
				if (!item.subscribers.Contains(user))
				{
					item.subscribers.Add(user);
					newlySubscribed = true;
				}
				if (!item.everSubscribed.Contains(user))
				{
					item.everSubscribed.Add(user);
				}
				SteamStore.SaveItems();
				result.m_eResult = EResult.k_EResultOK;
			}
			SteamAPICall_t call = SteamAPI.QueueCallResult(result);
			if (newlySubscribed && Directory.Exists(item.contentFolder))
			{
				queueInstalled(item);
			}
			return call;
		}

		public static SteamAPICall_t UnsubscribeItem(PublishedFileId_t nPublishedFileID)
		{
			RemoteStorageUnsubscribePublishedFileResult_t result = new RemoteStorageUnsubscribePublishedFileResult_t();
			result.m_nPublishedFileId = nPublishedFileID;
			WorkshopItem item = SteamStore.FindItem(nPublishedFileID.m_PublishedFileId);
			if (item == null)
			{
				result.m_eResult = EResult.k_EResultFileNotFound;
			}
			else
			{
				item.subscribers.Remove(SteamStore.userId);
				SteamStore.SaveItems();
				result.m_eResult = EResult.k_EResultOK;
			}
			return SteamAPI.QueueCallResult(result);
		}

		private static void queueInstalled(WorkshopItem item)
		{
			ItemInstalled_t installed = new ItemInstalled_t();
			installed.m_unAppID = new AppId_t(item.app);
			installed.m_nPublishedFileId = new PublishedFileId_t(item.id);
			SteamAPI.QueueCallback(installed);
		}

		private static List<WorkshopItem> subscribed()
		{
			ulong user = SteamStore.userId;
			return SteamStore.items.FindAll(item => item.subscribers.Contains(user));
		}

		public static uint GetNumSubscribedItems()
		{
			return (uint)subscribed().Count;
		}

		public static uint GetSubscribedItems(PublishedFileId_t[] pvecPublishedFileID, uint cMaxEntries)
		{
			if (pvecPublishedFileID == null)
			{
				return 0;
			}
			List<WorkshopItem> items = subscribed();
			int n = (int)Math.Min(Math.Min(cMaxEntries, (uint)items.Count), (uint)pvecPublishedFileID.Length);
			for (int i = 0; i < n; i++)
			{
				pvecPublishedFileID[i] = new PublishedFileId_t(items[i].id);
			}
			return (uint)n;
		}

		// A subscribed item with content is installed; its install folder is its content folder in the store.
		public static bool GetItemInstallInfo(PublishedFileId_t nPublishedFileID, out ulong punSizeOnDisk, out string pchFolder, uint cchFolderSize, out bool pbLegacyItem)
		{
			punSizeOnDisk = 0;
			pchFolder = null;
			pbLegacyItem = false;
			WorkshopItem item = SteamStore.FindItem(nPublishedFileID.m_PublishedFileId);
			if (item == null || !item.subscribers.Contains(SteamStore.userId) || !Directory.Exists(item.contentFolder))
			{
				return false;
			}
			punSizeOnDisk = (ulong)folderSize(item.contentFolder);
			pchFolder = item.contentFolder;
			return true;
		}

		private static long folderSize(string folder)
		{
			long size = 0;
			if (Directory.Exists(folder))
			{
				foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
				{
					size += new FileInfo(file).Length;
				}
			}
			return size;
		}
	}
}
