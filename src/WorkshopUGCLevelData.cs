/*
 * Wraps one Workshop search result. Its stored details fill the base class's title, description,
 * author and preview, and subscribe, unsubscribe and level loading go through its published file
 * id. A Steam item-installed callback refreshes the details when this item finishes installing.
 * The subscription state is polled once a second through a CallDelayer, which refreshes details
 * after a pending subscribe completes and re-reads the state after a pending unsubscribe
 * completes.
 */
using System.IO;
using Holoville.HOTween;
using SimpleJSON;
using Steamworks;
using UnityEngine;

public class WorkshopUGCLevelData : UGCLevelData
{
	protected PublishedFileId_t _steamPublishedFileId;
	
	private Callback<ItemInstalled_t> _itemInstalledCallback;
	
	private CallDelayer _checkSubscriptionStateCallDelayer = new CallDelayer();
	
	public WorkshopUGCLevelData(SteamUGCDetails_t steamDetails)
	{
		_steamDetails = steamDetails;
		_steamPublishedFileId = steamDetails.m_nPublishedFileId;
		
		// Each instance registers its own callback. It fires for every install, so onItemInstalled
		// filters it.
		_itemInstalledCallback = Callback<ItemInstalled_t>.Create(onItemInstalled);
		
		checkSubscribtionState();
	}
	
	public override string getTypeString ()
	{
		return "workshop";
	}
	
	public override void GetDetails (uint priority)
	{
		setTitle(_steamDetails.m_rgchTitle);
		setDescription(_steamDetails.m_rgchDescription);
		setAuthor(new CSteamID(_steamDetails.m_ulSteamIDOwner));
		setPreview(_steamDetails.m_hPreviewFile, priority);
		
		setSubscribtionState(_steamDetails.m_nPublishedFileId);
		setRemoteStorageState(_steamDetails.m_nPublishedFileId);
		
		// Workshop entries always report that completion does not apply.
		setCanBeCompletedState(CanBeCompletedState.NotApplicable);
	}
	
	public override void Subscribe()
	{
		subscribe(_steamPublishedFileId);
	}
	
	private void onItemInstalled(ItemInstalled_t callback)
	{
		// Only an install event for this app and this published file refreshes the details.
		if(callback.m_unAppID == SteamUtils.GetAppID() && callback.m_nPublishedFileId == _steamPublishedFileId)
			GetDetails(0);
	}
	
	public override void Unsubscribe()
	{
		unsubscribe(_steamPublishedFileId);
	}
	
	public override LevelData GetLevelData()
	{
		return getLevelData(_steamPublishedFileId);
	}
	
	private void checkSubscribtionState()
	{		
		// An id of 0 skips the checks, but the poll is still rescheduled, so the poll goes on for
		// the object's lifetime.
		if(_steamPublishedFileId.m_PublishedFileId != 0)
		{
			if(subscribtionState == SubscribtionState.Subscribing && getSubscribtionState(_steamPublishedFileId) == SubscribtionState.Subscribed)
				GetDetails();
			
			if(subscribtionState == SubscribtionState.Unsubscribing && getSubscribtionState(_steamPublishedFileId) == SubscribtionState.Unsubscribed)
				setSubscribtionState(_steamPublishedFileId);
		}
		
		_checkSubscriptionStateCallDelayer.DelayCall(checkSubscribtionState, 1f, UpdateType.TimeScaleIndependentUpdate);
	}
}
