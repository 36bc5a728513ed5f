/*
 * Represents a level stored in a Steam Cloud folder and drives its publishing to the Workshop.
 * GetDetails reads the folder's "m" file as JSON, caches it in _metaNode, and passes it to the
 * base class setters. It then loads the "pv" bytes as the preview. Publish starts the base publish
 * flow, whose create and submit callbacks land in the overrides here. Subscribe and Unsubscribe
 * read _metaNode, so GetDetails must have run first.
 */
using Steamworks;
using System.IO;
using System.Text;
using SimpleJSON;
using UnityEngine;

public class RemoteStorageUGCLevelData : UGCLevelData
{
	private string _remoteStorageFolderName;
	private JSONNode _metaNode;

	/// <summary>
	/// Set by updateItem and read only after a successful submit, to build the overlay page
	/// address.
	/// </summary>
	private ulong _steamPublishedFileId;

	public RemoteStorageUGCLevelData(string remoteStorageFolderName)
	{
		_remoteStorageFolderName = remoteStorageFolderName;
	}

	public string remoteStorageFolderName
	{
		get
		{
			return  _remoteStorageFolderName;
		}
	}

	public override string getTypeString()
	{
		return "remstor";
	}

	public override void GetDetails(uint priority)
	{
		base.GetDetails(priority);
	
		getMetaNode();

		setTitle(_metaNode);
		setDescription(_metaNode);
		setAuthor(_metaNode);
		setSubscribtionState(_metaNode);
		setRemoteStorageState(_metaNode);

		// A missing preview file leaves the preview unset, so onAllDetailsSet does not fire.
		string filename = Path.Combine(_remoteStorageFolderName, "pv");
		byte[] data = PlatformTools.SteamCloudReadBytes(filename);
		if (data != null)
		{
			setPreview(data);
		}

		setCanBeCompletedState(_metaNode);
	}

	private void getMetaNode()
	{
		string metaFile = Path.Combine (_remoteStorageFolderName, "m");				
		byte[] metaData = PlatformTools.SteamCloudReadBytes(metaFile);
		// Starts from an empty object, so a missing file still gives the setters a node to query.
		_metaNode = JSON.Parse ("{}");
		if (metaData != null)
		{
			_metaNode = JSON.Parse (Encoding.UTF8.GetString (metaData));
		}
	}

	public override void Subscribe()
	{
		subscribe(_metaNode);
	}

	public override void Unsubscribe()
	{
		unsubscribe(_metaNode);
	}

	public override void Publish()
	{
		Debug.Log ("publish item...");
		publish(_remoteStorageFolderName);
	}

	protected override void onItemCreated(CreateItemResult_t result, bool fail)
	{
		Debug.Log ("on item created " + result.m_eResult.ToString());

		// A new item has no content yet; updateItem fills it and submits it. On failure, both
		// states are recomputed from the cached metadata, which replaces the Publishing state that
		// publish set.
		if (result.m_eResult == EResult.k_EResultOK && fail == false)
		{
			updateItem(result.m_nPublishedFileId, _remoteStorageFolderName);
		}
		else
		{
			setSubscribtionState(_metaNode);
			setRemoteStorageState(_metaNode);
		}
	}

	protected override void updateItem(PublishedFileId_t publishedFileId, string remoteStorageFolderName)
	{
		Debug.Log ("update item...");

		_steamPublishedFileId = publishedFileId.m_PublishedFileId;

		base.updateItem (publishedFileId, remoteStorageFolderName);
	}

	protected override void onSubmitItemUpdateResult(SubmitItemUpdateResult_t result, bool fail)
	{
		Debug.Log ("on submit item update result " + result.m_eResult.ToString());

		// Reloaded because the base updateItem rewrote the cloud file with the new id and a "p" of
		// True.
		getMetaNode();

		if (result.m_eResult == EResult.k_EResultOK && fail == false)
		{
			SteamFriends.ActivateGameOverlayToWebPage ("steam://url/CommunityFilePage/" + _steamPublishedFileId);
		}
		else
		{
			// On failure, "p" is rewritten as False in both the cloud file and the cache, so the
			// next state check gives PublishedButChanged.
			byte[] metaBytes = PlatformTools.SteamCloudReadBytes (Path.Combine (remoteStorageFolderName, "m"));
			if (metaBytes == null)
			{
				metaBytes = new byte[0];
			}
			string metaString = Encoding.UTF8.GetString(metaBytes);
			if (metaString == string.Empty)
			{
				metaString = "{}";
			}
			JSONNode metaNode = JSON.Parse(metaString);
			metaNode["p"] = false.ToString();
			_metaNode = metaNode;
			metaString = metaNode.ToString();
			metaBytes = Encoding.UTF8.GetBytes(metaString);
			PlatformTools.SteamCloudWriteBytes(Path.Combine (remoteStorageFolderName, "m"), metaBytes);
		}

		setSubscribtionState(_metaNode);
		setRemoteStorageState(_metaNode);
	}

	public override LevelData GetLevelData()
	{
		string ldFilename = Path.Combine (_remoteStorageFolderName, "ld");
		byte[] ldData = PlatformTools.SteamCloudReadBytes(ldFilename);

		string metaFilename = Path.Combine (_remoteStorageFolderName, "m");
		byte[] metaData = PlatformTools.SteamCloudReadBytes(metaFilename);

		// Missing level data gives a fresh LevelData; missing metadata becomes "{}".
		if (ldData != null)
		{
			return getLevelData(Encoding.UTF8.GetString(ldData), metaData != null ? Encoding.UTF8.GetString(metaData) : "{}");
		}
		else
		{
			Debug.LogWarning("New level data returned!");
			return new LevelData();
		}
	}
}
