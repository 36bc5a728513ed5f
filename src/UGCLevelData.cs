/*
 * Base class that gathers a user-made level's display details and Steam Workshop state, and runs
 * the shared subscribe, unsubscribe and publish calls. Each of seven details has a value and a set
 * flag. Every setter stores its value, raises its flag and calls sendEventWhenAllDetailsAreSet,
 * which fires onAllDetailsSet once all flags are up; the three state setters also fire
 * onStateChange. The author name arrives later through a persona-change callback, and a downloaded
 * preview through a call result. Publishing runs publish, then either updateItem directly or
 * CreateItem followed by the subclass's onItemCreated, and ends in the subclass's
 * onSubmitItemUpdateResult.
 */
using System;
using System.IO;
using System.Text;
using Steamworks;
using SimpleJSON;
using UnityEngine;

public class UGCLevelData
{
	/// <summary>
	/// One flag per detail; allDetailsSet and sendEventWhenAllDetailsAreSet require all seven.
	/// </summary>
	private bool _titleSet;
	private bool _descriptionSet;
	private bool _authorSet;
	private bool _previewSet;
	private bool _subscribtionStateSet;
	private bool _remoteStorageStateSet;
	private bool _canBeCompletedStateSet;

	/// <summary>
	/// Created up front so that setPreview(byte[]) always has a texture to load into.
	/// </summary>
	private Texture2D _preview = new Texture2D(10,10);
	private string _title;
	private string _description;
	private string _author;
	private SubscribtionState _subscribtionState;
	private RemoteStorageState _remoteStorageState;
	private CanBeCompletedState _canBeCompletedState;

	protected SteamUGCDetails_t _steamDetails;
	private CSteamID _steamAuthorId;
	private Callback<PersonaStateChange_t> _personaStateChangeCallback;
	private CallResult<RemoteStorageDownloadUGCResult_t> _UGCPreviewDownloadCallResult;
	/// <summary>
	/// Each call result is kept in a field so the pending Steam result stays referenced until its
	/// handler runs; a new call replaces the field.
	/// </summary>
	private CallResult<RemoteStorageSubscribePublishedFileResult_t> _subscribeItemCallResult;
	private CallResult<RemoteStorageUnsubscribePublishedFileResult_t> _unsubscribeItemCallResult;
	private CallResult<CreateItemResult_t> _createItemCallResult;
	private CallResult<SubmitItemUpdateResult_t> _submitItemUpdateCallResult;

	public delegate void AllDetailsSet();
	/// <summary>
	/// Invoked from every detail setter once all flags are true, so it fires again on each later
	/// setter call, not only the first time.
	/// </summary>
	public AllDetailsSet onAllDetailsSet;

	public delegate void StateChange();
	/// <summary>
	/// Invoked after every subscription, remote storage or can-be-completed state assignment, even
	/// when the value is unchanged.
	/// </summary>
	public StateChange onStateChange;

	public enum SubscribtionState {
		Unknown,
		NotApplicable,
		Subscribing,
		Subscribed,
		Unsubscribing,
		Unsubscribed
	};

	public enum RemoteStorageState {
		Unknown,
		NotApplicable,
		NotPublished,
		Publishing,
		Published,
		PublishedButChanged
	};

	public enum CanBeCompletedState {
		Unknown,
		NotApplicable,
		CanBeCompleted,
		CannotBeCompleted
	};

	public UGCLevelData ()
	{

	}

	public Texture2D preview
    {
    	get
    	{
    		return _preview;
    	}
    }

    public string title
    {
    	get
    	{
    		return _title;
    	}
    }

    public string author
    {
    	get
    	{
    		return _author;
    	}
    }

    public string description
    {
    	get
    	{
    		return _description;
    	}
    }

    public SubscribtionState subscribtionState
    {
    	get
    	{
    		return _subscribtionState;
    	}
    }

    public RemoteStorageState remoteStorageState
    {
    	get
    	{
    		return _remoteStorageState;
    	}
    }

    public CanBeCompletedState canBeCompletedState
    {
    	get
    	{
    		return _canBeCompletedState;
    	}
    }

    public bool allDetailsSet
    {
    	get
    	{
    		// The same test as sendEventWhenAllDetailsAreSet, exposed for polling.
    		return _titleSet && _descriptionSet && _authorSet && _previewSet && _subscribtionStateSet && _remoteStorageStateSet && _canBeCompletedStateSet;
    	}
    }

    public virtual string getTypeString()
	{
		return "UGCLD";
	}

	public virtual void ResetDetails()
    {
    	_titleSet = false;
        _descriptionSet = false;
    	_authorSet = false;
        _previewSet = false;
        _subscribtionStateSet = false;
        _remoteStorageStateSet = false;
    }

    /// <summary>
    /// Priority 0 overload; the subscription polling in SubscribedUGCLevelData calls it.
    /// </summary>
    public void GetDetails()
    {
    	GetDetails(0);
    }

    public virtual void GetDetails(uint priority)
    {

    }

    protected void setTitle(string title)
    {
    	// A null title is stored as empty, so readers never see null.
    	_title = title == null ? string.Empty : title;

    	_titleSet = true;
    	sendEventWhenAllDetailsAreSet();
    }

    protected void setTitle(JSONNode metaNode)
    {
    	setTitle (metaNode["t"].Value);
    }

    protected void setDescription(string description)
    {
    	_description = description == null ? string.Empty : description;

    	_descriptionSet = true;
    	sendEventWhenAllDetailsAreSet();
    }

    protected void setDescription(JSONNode metaNode)
    {
    	setDescription (metaNode["d"].Value);
    }

    protected void setAuthor(CSteamID authorId)
    {
    	_steamAuthorId = authorId;

    	// With true, only the name is requested, and the call returns true while the data is still
    	// being fetched. In that case the name comes through the persona callback; otherwise it is
    	// read at once.
    	bool isNameRequestPending = SteamFriends.RequestUserInformation (authorId, true);

    	if (isNameRequestPending)
    	{
    		// The callback stays registered, so each later persona change for this author sets the
    		// name again.
    		_personaStateChangeCallback = Callback<PersonaStateChange_t>.Create (onSteamPersonaStateChange);
		}
		else
		{
			setAuthor(SteamFriends.GetFriendPersonaName (authorId));
		}
    }

    private void onSteamPersonaStateChange(PersonaStateChange_t personaStateChange)
	{
		if (personaStateChange.m_ulSteamID == _steamAuthorId.m_SteamID)
		{
			setAuthor(SteamFriends.GetFriendPersonaName (_steamAuthorId));
		}
	}

    protected void setAuthor(string author)
    {
    	_author = author == null ? string.Empty : author;

    	_authorSet = true;
    	sendEventWhenAllDetailsAreSet();
    }

    protected void setAuthor(JSONNode metaNode)
    {
    	// A missing or non-numeric "a" leaves the id at 0, and the name lookup still runs for that
    	// id.
    	ulong authorSteamId = 0;
		ulong.TryParse(metaNode["a"], out authorSteamId);
		setAuthor(new CSteamID(authorSteamId));
    }

    protected void setPreview(UGCHandle_t previewHandle, uint priority)
    {
    	_UGCPreviewDownloadCallResult = CallResult<RemoteStorageDownloadUGCResult_t>.Create(onUGCPreviewDownload);
		SteamAPICall_t apiCall = SteamRemoteStorage.UGCDownload(previewHandle, priority);
		_UGCPreviewDownloadCallResult.Set(apiCall);
    }
	
	private void onUGCPreviewDownload(RemoteStorageDownloadUGCResult_t result, bool fail)
	{
		if (fail == false)
		{
			// Reads the whole file in one call, from offset 0, into a buffer of the reported size,
			// and closes the handle. A failed call leaves the preview unset.
			byte[] previewData = new byte[result.m_nSizeInBytes];
			SteamRemoteStorage.UGCRead(result.m_hFile, previewData, previewData.Length, 0, EUGCReadAction.k_EUGCRead_Close);
            setPreview(previewData);
		}
	}	

    protected void setPreview(byte[] data)
    {
    	// Null becomes an empty array. The flag is raised whatever LoadImage makes of the bytes,
    	// so a missing preview still counts as set.
    	if (data == null)
		{
			data = new byte[0];
		}

    	_preview.LoadImage(data);
    	
    	_previewSet = true;
    	sendEventWhenAllDetailsAreSet();
    }

    protected void setPreview(Texture2D texture2D)
    {
    	_preview = texture2D;

    	_previewSet = true;
    	sendEventWhenAllDetailsAreSet();
    }

    protected void setSubscribtionState(PublishedFileId_t publishedFileId)
    {
		setSubscribtionState(getSubscribtionState(publishedFileId));
    }

	protected UGCLevelData.SubscribtionState getSubscribtionState(PublishedFileId_t publishedFileId)
	{
		if (this.GetType() == typeof(RemoteStorageUGCLevelData))
		{
			return SubscribtionState.NotApplicable;
		}

    	// Builds an array of exactly the subscribed count, fills it, and looks the id up by value.
    	// For example, with subscriptions {7, 42}, id 42 gives Subscribed and 8 gives
    	// Unsubscribed.
    	uint numberOfSubscribedItems = SteamUGC.GetNumSubscribedItems();
    	
    	PublishedFileId_t[] subscribedItems = new PublishedFileId_t[numberOfSubscribedItems];
    	SteamUGC.GetSubscribedItems(subscribedItems, numberOfSubscribedItems);

		if (Array.IndexOf(subscribedItems, publishedFileId) != -1)
		{
			return SubscribtionState.Subscribed;
		}
		else
		{
			return SubscribtionState.Unsubscribed;
		}
	}	

    protected void setSubscribtionState(JSONNode metaNode)
    {
    	// The type check runs before any metadata is read, so for cloud-folder levels the node's
    	// contents do not matter.
    	if (this.GetType() == typeof(RemoteStorageUGCLevelData))
		{
			setSubscribtionState(SubscribtionState.NotApplicable);
			return;
		}

		// An absent or unparsable "pfid" leaves 0, the same value setRemoteStorageState treats as
		// NotPublished, so no subscription lookup happens.
		ulong workshopFileId = 0;
		ulong.TryParse(metaNode["pfid"].Value, out workshopFileId);

    	if (workshopFileId == 0)
    	{
    		setSubscribtionState(SubscribtionState.NotApplicable);
    	}
    	else
    	{
    		setSubscribtionState(new PublishedFileId_t(workshopFileId));
		}
    }

    protected void setSubscribtionState(SubscribtionState state)
    {
    	_subscribtionState = state;
    	_subscribtionStateSet = true;
    	sendEventWhenAllDetailsAreSet();

    	if (onStateChange != null)
    	{
    		onStateChange();
    	}
    }

    protected void setRemoteStorageState(JSONNode metaNode)
    {
    	// Installed and subscribed items get NotApplicable; only other types read the metadata
    	// below.
    	if (this.GetType() == typeof(WorkshopUGCLevelData) || this.GetType() == typeof(SubscribedUGCLevelData))
		{
			setRemoteStorageState(RemoteStorageState.NotApplicable);
			return;
		}

		ulong workshopFileId = 0;
		ulong.TryParse(metaNode["pfid"].Value, out workshopFileId);
		ulong creatorSteamId = 0;
		ulong.TryParse(metaNode["a"].Value, out creatorSteamId);

    	// Only the creator gets a publish state. Example: your own id in "a", "pfid" 42 and "p"
    	// True give Published; "p" False or missing gives PublishedButChanged; "pfid" missing
    	// gives NotPublished.
    	if (SteamUser.GetSteamID().m_SteamID == creatorSteamId)
    	{
    		if (workshopFileId == 0)
    		{
    			setRemoteStorageState(RemoteStorageState.NotPublished);
    		}
    		else
    		{
    			bool publishedState = false;
    			bool.TryParse(metaNode["p"], out publishedState);
    			if (publishedState)
    			{
    				setRemoteStorageState(RemoteStorageState.Published);
    			}
    			else
    			{
    				setRemoteStorageState(RemoteStorageState.PublishedButChanged);
    			}
    		}
    	}
    	else
    	{
    		setRemoteStorageState(RemoteStorageState.NotApplicable);
    	}
    }

    protected void setRemoteStorageState(PublishedFileId_t publishedFileId)
    {
    	if (this.GetType() == typeof(WorkshopUGCLevelData) || this.GetType() == typeof(SubscribedUGCLevelData))
		{
			setRemoteStorageState(RemoteStorageState.NotApplicable);
			return;
		}

		bool fileIdFound = false;
		bool publishState = false;
		// Scans every cloud file whose name starts with "ugl" and ends with "ld", and reads the
		// "m" file in the same directory. It stops at the first file whose "pfid" equals the given
		// id, where "p" chooses Published or PublishedButChanged; no match gives NotApplicable.
		int numberOfFiles = SteamRemoteStorage.GetFileCount();
		int fileSize;
		for (int i = 0; i < numberOfFiles; ++i)
		{
			string fileName = SteamRemoteStorage.GetFileNameAndSize(i, out fileSize);
			if (fileName.StartsWith("ugl") && fileName.EndsWith("ld"))
			{
                string uglFolderName = Path.GetDirectoryName(fileName);
                byte[] metaData = PlatformTools.SteamCloudReadBytes(Path.Combine(uglFolderName, "m"));
                if (metaData != null)
                {
                    JSONNode json = JSON.Parse(Encoding.UTF8.GetString(metaData));
                    ulong workshopFileId = 0;
                    ulong.TryParse(json["pfid"], out workshopFileId);
                    if (workshopFileId == publishedFileId.m_PublishedFileId)
                    {
                        fileIdFound = true;
                        bool pState = false;
                        bool.TryParse(json["p"], out pState);
                        if (pState)
                        {
                            publishState = true;
                        }
                        break;
                    }
                }
			}
		}

		if (fileIdFound)
		{
			if (publishState)
			{
				setRemoteStorageState(RemoteStorageState.Published);
			}
			else
			{
				setRemoteStorageState(RemoteStorageState.PublishedButChanged);
			}
		}
		else
		{
			setRemoteStorageState(RemoteStorageState.NotApplicable);
		}
    }

    protected void setRemoteStorageState(RemoteStorageState state)
    {
    	_remoteStorageState = state;
    	_remoteStorageStateSet = true;
    	sendEventWhenAllDetailsAreSet();

    	if (onStateChange != null)
    	{
    		onStateChange();
    	}
    }

    protected void setCanBeCompletedState(JSONNode metaNode)
    {
    	bool canBeCompleted = false;
        // A missing or unparsable "cbc" counts as false, which gives CannotBeCompleted.
        bool.TryParse(metaNode["cbc"].Value, out canBeCompleted);
        
        if (canBeCompleted)
        {        
            setCanBeCompletedState(CanBeCompletedState.CanBeCompleted);
        }
        else
        {
			setCanBeCompletedState(CanBeCompletedState.CannotBeCompleted);
        }
    }

    protected void setCanBeCompletedState(CanBeCompletedState state)
    {
    	_canBeCompletedState = state;
    	_canBeCompletedStateSet = true;
    	sendEventWhenAllDetailsAreSet();

    	if (onStateChange != null)
    	{
    		onStateChange();
    	}
    }

    private void sendEventWhenAllDetailsAreSet()
    {
    	if (_titleSet == true && _descriptionSet == true && _authorSet == true && _previewSet == true && _subscribtionStateSet == true && _remoteStorageStateSet == true && _canBeCompletedStateSet == true)
    	{
    		if (onAllDetailsSet != null)
    		{
    			onAllDetailsSet();
    		}
    	}
    }

    public virtual void Subscribe()
    {

    }

    protected void subscribe(PublishedFileId_t publishedFileId)
	{
		// Subscribing is set before the request, so listeners see the pending state at once.
		setSubscribtionState(UGCLevelData.SubscribtionState.Subscribing);
		_subscribeItemCallResult = CallResult<RemoteStorageSubscribePublishedFileResult_t>.Create(onSubscribedItem);
		SteamAPICall_t apiCall = SteamUGC.SubscribeItem(publishedFileId);
		_subscribeItemCallResult.Set(apiCall);
	}

	protected void subscribe(JSONNode metaNode)
	{
		ulong workshopFileId = 0;
		ulong.TryParse(metaNode["pfid"].Value, out workshopFileId);
		
		// A level with no published id makes no request and leaves the state unchanged.
		if (workshopFileId != 0)
		{
			subscribe(new PublishedFileId_t(workshopFileId));
		}
	}

	private void onSubscribedItem(RemoteStorageSubscribePublishedFileResult_t result, bool fail)
	{
		Debug.Log ("on subscribed item " + result.m_eResult.ToString() + ", " + fail);

		// Success leaves Subscribing in place for a later subscription-list check to settle;
		// failure recomputes both states from Steam's current data.
		if (result.m_eResult == EResult.k_EResultOK && fail == false)
		{

		}
		else
		{
			setSubscribtionState(result.m_nPublishedFileId);
			setRemoteStorageState(result.m_nPublishedFileId);
		}
	}

	public virtual void Unsubscribe()
	{

	}

	protected void unsubscribe(PublishedFileId_t publishedFileId)
	{
		setSubscribtionState(UGCLevelData.SubscribtionState.Unsubscribing);
		_unsubscribeItemCallResult = CallResult<RemoteStorageUnsubscribePublishedFileResult_t>.Create(onUnsubscribeItem);
		SteamAPICall_t apiCall = SteamUGC.UnsubscribeItem(publishedFileId);
		_unsubscribeItemCallResult.Set(apiCall);
	}

	protected void unsubscribe(JSONNode metaNode)
	{
		ulong workshopFileId = 0;
		ulong.TryParse(metaNode["pfid"].Value, out workshopFileId);
		
		if (workshopFileId != 0)
		{
			unsubscribe(new PublishedFileId_t(workshopFileId));
		}
	}

	protected virtual void onUnsubscribeItem(RemoteStorageUnsubscribePublishedFileResult_t result, bool fail)
	{		
		// Same handling as onSubscribedItem; virtual so that subclasses can replace it.
		if (result.m_eResult == EResult.k_EResultOK && fail == false)
		{

		}
		else
		{
			setSubscribtionState(result.m_nPublishedFileId);
			setRemoteStorageState(result.m_nPublishedFileId);
		}
	}

	public virtual void Publish()
	{

	}

	public virtual void Delete()
	{
		
	}

	protected void publish(string remoteStorageFolderName)
	{
		// The old state is captured before Publishing is set because it picks the path. Published
		// or PublishedButChanged update the existing item using the "pfid" in the cloud metadata,
		// and NotPublished creates a new item first. Any other old state makes no Steam call.
		RemoteStorageState oldState = _remoteStorageState;
		setRemoteStorageState(RemoteStorageState.Publishing);

		if (oldState == RemoteStorageState.Published || oldState == RemoteStorageState.PublishedButChanged)
		{
			string metaFile = Path.Combine (remoteStorageFolderName, "m");				
			byte[] metaData = PlatformTools.SteamCloudReadBytes(metaFile);

			JSONNode metaNode = JSON.Parse ("{}");
			// Without a metadata file, no update is started.
			if (metaData != null)
			{
				metaNode = JSON.Parse (Encoding.UTF8.GetString (metaData));

				ulong workshopFileId = 0;
				ulong.TryParse(metaNode["pfid"], out workshopFileId);

				updateItem(new PublishedFileId_t(workshopFileId), remoteStorageFolderName);
			}
		}
		else if (oldState == RemoteStorageState.NotPublished)
		{
			_createItemCallResult = CallResult<CreateItemResult_t>.Create(onItemCreated);
			// The base onItemCreated is empty, so going on to updateItem after creation is up to
			// the subclass.
			SteamAPICall_t apiCall = SteamUGC.CreateItem (SteamUtils.GetAppID(), EWorkshopFileType.k_EWorkshopFileTypeFirst);
			_createItemCallResult.Set(apiCall);
		}
	}

	protected virtual void onItemCreated(CreateItemResult_t result, bool fail)
	{

	}

	public virtual void UpdateItem()
	{
		
	}

	protected virtual void updateItem(PublishedFileId_t publishedFileId, string remoteStorageFolderName)
	{
		Debug.Log ("update item...");

		// A fresh folder for each call, named by the current UTC tick count, holds the files that
		// become the item's content.
		string temporaryFolderName = Path.Combine(Application.temporaryCachePath, DateTime.UtcNow.Ticks.ToString());
		Directory.CreateDirectory(temporaryFolderName);

		// Preview and level bytes are copied from the cloud folder when present; a missing file is
		// simply left out of the content folder.
		byte[] previewData = PlatformTools.SteamCloudReadBytes(Path.Combine (remoteStorageFolderName, "pv"));
		if (previewData != null)
		{
			Stream previewFile = File.Open(Path.Combine (temporaryFolderName, "pv"), FileMode.Create);
			previewFile.Write (previewData, 0, previewData.Length);
			previewFile.Close ();
		}

		byte[] levelData = PlatformTools.SteamCloudReadBytes(Path.Combine (remoteStorageFolderName, "ld"));
		if (levelData != null)
		{
			Stream levelFile = File.Open(Path.Combine (temporaryFolderName, "ld"), FileMode.Create);
			levelFile.Write (levelData, 0, levelData.Length);
			levelFile.Close ();
		}

		byte[] metaData = PlatformTools.SteamCloudReadBytes(Path.Combine (remoteStorageFolderName, "m"));

		if (metaData == null)
		{
			metaData = new byte[0];
		}

		// An empty or missing metadata file starts from an empty JSON object.
		string metaString = Encoding.UTF8.GetString(metaData);
		if (metaString == string.Empty)
		{
			metaString = "{}";
		}
		JSONNode metaNode = JSON.Parse(metaString);

		// The id and a "p" of True are written to the cloud file before the submit finishes, so
		// the level reads as Published unless a failure handler resets "p".
		metaNode["pfid"] = publishedFileId.m_PublishedFileId.ToString();
		metaNode["p"] = true.ToString();
		
		metaString = metaNode.ToString();
		metaData = Encoding.UTF8.GetBytes(metaString);

		PlatformTools.SteamCloudWriteBytes(Path.Combine (remoteStorageFolderName, "m"), metaData);

		Stream metaFile = File.Open (Path.Combine (temporaryFolderName, "m"), FileMode.Create);
		metaFile.Write (metaData, 0, metaData.Length);
		metaFile.Close ();

		// Title and description come from "t" and "d", the content is the whole temporary folder,
		// and the item is made public. The submit result goes to onSubmitItemUpdateResult.
		UGCUpdateHandle_t updateHandle = SteamUGC.StartItemUpdate(SteamUtils.GetAppID(), publishedFileId);

		SteamUGC.SetItemTitle(updateHandle, metaNode["t"].Value);
		SteamUGC.SetItemDescription(updateHandle, metaNode["d"].Value);
		SteamUGC.SetItemPreview(updateHandle, Path.Combine (temporaryFolderName, "pv"));
		SteamUGC.SetItemContent(updateHandle, temporaryFolderName);
		SteamUGC.SetItemVisibility(updateHandle, ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPublic);
		
		_submitItemUpdateCallResult = CallResult<SubmitItemUpdateResult_t>.Create(onSubmitItemUpdateResult);
		SteamAPICall_t apiCall = SteamUGC.SubmitItemUpdate (updateHandle, string.Empty);
		_submitItemUpdateCallResult.Set(apiCall);
	}

	protected virtual void onSubmitItemUpdateResult(SubmitItemUpdateResult_t result, bool fail)
	{
		
	}

    public virtual LevelData GetLevelData()
    {
    	return null;
    }

	protected LevelData getLevelData(string levelJSONString, string metaString)
	{
		return LevelData.ConvertFromJSON(levelJSONString, metaString);
	}

	protected LevelData getLevelData(PublishedFileId_t publishedFileId)
	{
		ulong sizeInByte;
		string pchFolder;
		uint cchFolderSize = 1024;
		bool isInstalled;
		SteamUGC.GetItemInstallInfo (publishedFileId, out sizeInByte, out pchFolder, cchFolderSize, out isInstalled);

		// Without an install folder, an empty LevelData is returned and no files are read.
		if (pchFolder == null)
		{
			Debug.LogError ("PchFolder = null!");
			return new LevelData();
		}

		byte[] ldData = null;
		string ldFilename = Path.Combine (pchFolder, "ld");
		if (File.Exists (ldFilename)) {
			ldData = File.ReadAllBytes (ldFilename);
		}
		byte[] metaData = null;
		string metaFilename = Path.Combine (pchFolder, "m");
		if (File.Exists (metaFilename)) {
			metaData = File.ReadAllBytes (metaFilename);
		}
		// A missing "m" file is replaced by "{}".
		return LevelData.ConvertFromJSON(Encoding.UTF8.GetString(ldData), metaData != null ? Encoding.UTF8.GetString(metaData) : "{}");
	}
}
