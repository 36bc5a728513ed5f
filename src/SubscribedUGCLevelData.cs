/*
 * Represents a Workshop item the user is subscribed to, read from its local install folder. The
 * constructor registers for item-installed events and starts a polling loop. The loop compares a
 * pending Subscribing or Unsubscribing state with Steam's subscription list and settles it.
 * GetDetails fills the base class fields from the installed "m" and "pv" files. If the item is not
 * installed yet, nothing is set until the installed event calls GetDetails again with the saved
 * priority.
 */
using System.IO;
using System.Text;
using Steamworks;
using UnityEngine;
using Holoville.HOTween;
using SimpleJSON;

public class SubscribedUGCLevelData : UGCLevelData
{
	private uint _steamPriority;
	private PublishedFileId_t _steamPublishedFileId;
	private CallResult<SteamUGCRequestUGCDetailsResult_t> _requestUGCDetailsCallResult;
	private Callback<ItemInstalled_t> _itemInstalledCallback;

	private CallDelayer _checkSubscriptionStateCallDelayer = new CallDelayer();

	public SubscribedUGCLevelData (PublishedFileId_t publishedFileId)
	{
		_itemInstalledCallback = Callback<ItemInstalled_t>.Create(onItemInstalled);

		_steamPublishedFileId = publishedFileId;

		checkSubscribtionState ();
	}

	public override string getTypeString()
	{
		return "subscr";
	}

	public override void GetDetails(uint priority)
	{
		ulong sizeInByte;
		string pchFolder;
		uint cchFolderSize = 1024;
		bool isInstalled;
		bool hasInstallInfo = SteamUGC.GetItemInstallInfo (_steamPublishedFileId, out sizeInByte, out pchFolder, cchFolderSize, out isInstalled);

		// Saved before the install check so that onItemInstalled can reuse it for a later retry.
		_steamPriority = priority;

		if (hasInstallInfo)
		{
			string metaFilename = Path.Combine (pchFolder, "m");
			byte[] metaData = null;
			if (File.Exists (metaFilename)) {
				metaData = File.ReadAllBytes (metaFilename);
			}
			JSONNode metaNode = JSON.Parse ("{}");
			if (metaData != null) {
				metaNode = JSON.Parse (Encoding.UTF8.GetString (metaData));
			}
			
			setTitle (metaNode);
			setDescription (metaNode);
			setAuthor (metaNode);
			setRemoteStorageState (metaNode);

			string previewFilename = Path.Combine (pchFolder, "pv");

			byte[] previewData = null;			
			if (File.Exists (previewFilename))
			{
				previewData = File.ReadAllBytes (previewFilename);
			}

			setPreview (previewData);

			// Reported as Subscribed because install info exists; setRemoteStorageState above
			// resolves to NotApplicable for this type.
			setSubscribtionState (UGCLevelData.SubscribtionState.Subscribed);
			setCanBeCompletedState (UGCLevelData.CanBeCompletedState.NotApplicable);
		}
	}

	private void onItemInstalled(ItemInstalled_t callback)
	{
		if (callback.m_unAppID == SteamUtils.GetAppID())
		{
			if (callback.m_nPublishedFileId == _steamPublishedFileId)
			{
				Debug.Log("onItemInstalled");
				GetDetails(_steamPriority);
			}
		}
	}

	public override void Subscribe()
	{
		subscribe(_steamPublishedFileId);
	}

	public override void Unsubscribe()
	{
		unsubscribe(_steamPublishedFileId);
	}

	protected override void onUnsubscribeItem(RemoteStorageUnsubscribePublishedFileResult_t result, bool fail)
	{		
		// On success the state stays Unsubscribing until the polling loop sees the item gone from
		// the subscription list; on failure the real state is queried again.
		if (result.m_eResult == EResult.k_EResultOK && fail == false)
		{

		}
		else
		{
			setSubscribtionState(result.m_nPublishedFileId);
			setRemoteStorageState(result.m_nPublishedFileId);
		}
	}

	private void setStateUnsubscribed()
	{
		setSubscribtionState(UGCLevelData.SubscribtionState.Unsubscribed);
	}

	public override LevelData GetLevelData()
	{
		return getLevelData(_steamPublishedFileId);
	}

	private void checkSubscribtionState()
	{
		if (_steamPublishedFileId.m_PublishedFileId != 0)
		{
			// Subscribing resolves through GetDetails, which itself sets Subscribed. An id of 0
			// skips both checks, but the loop still reschedules.
			if (subscribtionState == UGCLevelData.SubscribtionState.Subscribing)
			{
				if (getSubscribtionState(_steamPublishedFileId) == UGCLevelData.SubscribtionState.Subscribed)
				{
					GetDetails();
				}
			}
			if (subscribtionState == UGCLevelData.SubscribtionState.Unsubscribing)
			{
				if (getSubscribtionState(_steamPublishedFileId) == UGCLevelData.SubscribtionState.Unsubscribed)
				{
					setSubscribtionState(UGCLevelData.SubscribtionState.Unsubscribed);
				}
			}
		}

		// Reschedules itself with a delay of 1, independent of time scale, so the check repeats
		// indefinitely.
		_checkSubscriptionStateCallDelayer.DelayCall(checkSubscribtionState, 1, UpdateType.TimeScaleIndependentUpdate);

	}
}
