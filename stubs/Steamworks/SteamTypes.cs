// Stand-in for Steamworks.NET's handle types and enums: plain value types, compared by value.
namespace Steamworks
{
	public struct AppId_t
	{
		public uint m_AppId;
		public static readonly AppId_t Invalid = new AppId_t(0);

		public AppId_t(uint value) { m_AppId = value; }

		public static bool operator ==(AppId_t x, AppId_t y) { return x.m_AppId == y.m_AppId; }
		public static bool operator !=(AppId_t x, AppId_t y) { return !(x == y); }
		public override bool Equals(object other) { return other is AppId_t && this == (AppId_t)other; }
		public override int GetHashCode() { return m_AppId.GetHashCode(); }
		public override string ToString() { return m_AppId.ToString(); }
	}

	public struct CSteamID
	{
		public ulong m_SteamID;

		public CSteamID(ulong ulSteamID) { m_SteamID = ulSteamID; }

		public static bool operator ==(CSteamID x, CSteamID y) { return x.m_SteamID == y.m_SteamID; }
		public static bool operator !=(CSteamID x, CSteamID y) { return !(x == y); }
		public override bool Equals(object other) { return other is CSteamID && this == (CSteamID)other; }
		public override int GetHashCode() { return m_SteamID.GetHashCode(); }
		public override string ToString() { return m_SteamID.ToString(); }
	}

	public struct PublishedFileId_t
	{
		public ulong m_PublishedFileId;
		public static readonly PublishedFileId_t Invalid = new PublishedFileId_t(0);

		public PublishedFileId_t(ulong value) { m_PublishedFileId = value; }

		public static bool operator ==(PublishedFileId_t x, PublishedFileId_t y) { return x.m_PublishedFileId == y.m_PublishedFileId; }
		public static bool operator !=(PublishedFileId_t x, PublishedFileId_t y) { return !(x == y); }
		public override bool Equals(object other) { return other is PublishedFileId_t && this == (PublishedFileId_t)other; }
		public override int GetHashCode() { return m_PublishedFileId.GetHashCode(); }
		public override string ToString() { return m_PublishedFileId.ToString(); }
	}

	public struct SteamAPICall_t
	{
		public ulong m_SteamAPICall;
		public static readonly SteamAPICall_t Invalid = new SteamAPICall_t(0);

		public SteamAPICall_t(ulong value) { m_SteamAPICall = value; }

		public static bool operator ==(SteamAPICall_t x, SteamAPICall_t y) { return x.m_SteamAPICall == y.m_SteamAPICall; }
		public static bool operator !=(SteamAPICall_t x, SteamAPICall_t y) { return !(x == y); }
		public override bool Equals(object other) { return other is SteamAPICall_t && this == (SteamAPICall_t)other; }
		public override int GetHashCode() { return m_SteamAPICall.GetHashCode(); }
		public override string ToString() { return m_SteamAPICall.ToString(); }
	}

	public struct UGCHandle_t
	{
		public ulong m_UGCHandle;
		public static readonly UGCHandle_t Invalid = new UGCHandle_t(0);

		public UGCHandle_t(ulong value) { m_UGCHandle = value; }

		public static bool operator ==(UGCHandle_t x, UGCHandle_t y) { return x.m_UGCHandle == y.m_UGCHandle; }
		public static bool operator !=(UGCHandle_t x, UGCHandle_t y) { return !(x == y); }
		public override bool Equals(object other) { return other is UGCHandle_t && this == (UGCHandle_t)other; }
		public override int GetHashCode() { return m_UGCHandle.GetHashCode(); }
		public override string ToString() { return m_UGCHandle.ToString(); }
	}

	public struct UGCQueryHandle_t
	{
		public ulong m_UGCQueryHandle;
		public static readonly UGCQueryHandle_t Invalid = new UGCQueryHandle_t(0);

		public UGCQueryHandle_t(ulong value) { m_UGCQueryHandle = value; }

		public static bool operator ==(UGCQueryHandle_t x, UGCQueryHandle_t y) { return x.m_UGCQueryHandle == y.m_UGCQueryHandle; }
		public static bool operator !=(UGCQueryHandle_t x, UGCQueryHandle_t y) { return !(x == y); }
		public override bool Equals(object other) { return other is UGCQueryHandle_t && this == (UGCQueryHandle_t)other; }
		public override int GetHashCode() { return m_UGCQueryHandle.GetHashCode(); }
		public override string ToString() { return m_UGCQueryHandle.ToString(); }
	}

	public struct UGCUpdateHandle_t
	{
		public ulong m_UGCUpdateHandle;
		public static readonly UGCUpdateHandle_t Invalid = new UGCUpdateHandle_t(0);

		public UGCUpdateHandle_t(ulong value) { m_UGCUpdateHandle = value; }

		public static bool operator ==(UGCUpdateHandle_t x, UGCUpdateHandle_t y) { return x.m_UGCUpdateHandle == y.m_UGCUpdateHandle; }
		public static bool operator !=(UGCUpdateHandle_t x, UGCUpdateHandle_t y) { return !(x == y); }
		public override bool Equals(object other) { return other is UGCUpdateHandle_t && this == (UGCUpdateHandle_t)other; }
		public override int GetHashCode() { return m_UGCUpdateHandle.GetHashCode(); }
		public override string ToString() { return m_UGCUpdateHandle.ToString(); }
	}

	public enum EResult
	{
		k_EResultOK = 1,
		k_EResultFail = 2,
		k_EResultInvalidParam = 8,
		k_EResultFileNotFound = 9,
		k_EResultAccessDenied = 15,
	}

	public enum EUGCQuery
	{
		k_EUGCQuery_RankedByPublicationDate = 1,
		k_EUGCQuery_RankedByVotesUp = 10,
		k_EUGCQuery_RankedByTotalUniqueSubscriptions = 12,
	}

	public enum EUGCMatchingUGCType
	{
		k_EUGCMatchingUGCType_UsableInGame = 10,
	}

	public enum EWorkshopFileType
	{
		k_EWorkshopFileTypeFirst = 0,
	}

	public enum ERemoteStoragePublishedFileVisibility
	{
		k_ERemoteStoragePublishedFileVisibilityPublic = 0,
		k_ERemoteStoragePublishedFileVisibilityPrivate = 2,
	}

	public enum EUGCReadAction
	{
		k_EUGCRead_ContinueReadingUntilFinished = 0,
		k_EUGCRead_Close = 2,
	}
}
