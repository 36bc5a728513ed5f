// Stand-in for Steamworks.NET's call-result and callback structs: the fields the game reads, filled by the local Steam stand-in.
namespace Steamworks
{
	public struct CreateItemResult_t
	{
		public EResult m_eResult;
		public PublishedFileId_t m_nPublishedFileId;
	}

	public struct SubmitItemUpdateResult_t
	{
		public EResult m_eResult;
	}

	public struct SteamUGCQueryCompleted_t
	{
		public UGCQueryHandle_t m_handle;
		public EResult m_eResult;
		public uint m_unNumResultsReturned;
		public uint m_unTotalMatchingResults;
	}

	public struct SteamUGCDetails_t
	{
		public PublishedFileId_t m_nPublishedFileId;
		public EResult m_eResult;
		public string m_rgchTitle;
		public string m_rgchDescription;
		public ulong m_ulSteamIDOwner;
		public UGCHandle_t m_hPreviewFile;
		public uint m_unVotesUp;
		public uint m_unVotesDown;
	}

	public struct SteamUGCRequestUGCDetailsResult_t
	{
	}

	public struct RemoteStorageDownloadUGCResult_t
	{
		public EResult m_eResult;
		public UGCHandle_t m_hFile;
		public int m_nSizeInBytes;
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
	}
}
