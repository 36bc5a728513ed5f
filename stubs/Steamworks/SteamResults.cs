// Stand-in for Steamworks.NET's call-result and callback structs: the fields the game reads, filled by the local Steam stand-in.
namespace Steamworks
{
	public struct CreateItemResult_t
	{
		public EResult m_eResult;
		public PublishedFileId_t m_nPublishedFileId;
		public bool m_bUserNeedsToAcceptWorkshopLegalAgreement;
	}

	public struct SubmitItemUpdateResult_t
	{
		public EResult m_eResult;
		public bool m_bUserNeedsToAcceptWorkshopLegalAgreement;
	}

	public struct SteamUGCQueryCompleted_t
	{
		public UGCQueryHandle_t m_handle;
		public EResult m_eResult;
		public uint m_unNumResultsReturned;
		public uint m_unTotalMatchingResults;
		public bool m_bCachedData;
	}

	public struct SteamUGCDetails_t
	{
		public PublishedFileId_t m_nPublishedFileId;
		public EResult m_eResult;
		public EWorkshopFileType m_eFileType;
		public AppId_t m_nCreatorAppID;
		public AppId_t m_nConsumerAppID;
		public string m_rgchTitle;
		public string m_rgchDescription;
		public ulong m_ulSteamIDOwner;
		public uint m_rtimeCreated;
		public uint m_rtimeUpdated;
		public ERemoteStoragePublishedFileVisibility m_eVisibility;
		public UGCHandle_t m_hPreviewFile;
		public int m_nFileSize;
		public int m_nPreviewFileSize;
		public uint m_unVotesUp;
		public uint m_unVotesDown;
	}

	public struct SteamUGCRequestUGCDetailsResult_t
	{
		public SteamUGCDetails_t m_details;
		public bool m_bCachedData;
	}

	public struct RemoteStorageDownloadUGCResult_t
	{
		public EResult m_eResult;
		public UGCHandle_t m_hFile;
		public AppId_t m_nAppID;
		public int m_nSizeInBytes;
		public string m_pchFileName;
		public ulong m_ulSteamIDOwner;
	}

	public struct RemoteStorageSubscribePublishedFileResult_t
	{
		public EResult m_eResult;
		public PublishedFileId_t m_nPublishedFileId;
	}

	public struct RemoteStorageUnsubscribePublishedFileResult_t
	{
		public EResult m_eResult;
		public PublishedFileId_t m_nPublishedFileId;
	}

	public struct RemoteStorageUpdateUserPublishedItemVoteResult_t
	{
		public EResult m_eResult;
		public PublishedFileId_t m_nPublishedFileId;
	}

	public struct ItemInstalled_t
	{
		public AppId_t m_unAppID;
		public PublishedFileId_t m_nPublishedFileId;
	}

	public struct GameOverlayActivated_t
	{
		public byte m_bActive;
	}

	public struct PersonaStateChange_t
	{
		public ulong m_ulSteamID;
		public int m_nChangeFlags;
	}
}
