/*
 * Shows a sideways-scrolling list of user-made levels of one kind, chosen by the action passed to
 * Show. The kinds are the player's own Steam Cloud levels, subscribed Workshop items, or Workshop
 * items ranked by votes, subscriptions or publication date. Ranked results are fetched
 * asynchronously one page at a time. A fixed pool of 15 option widgets is recycled across the
 * whole list. Each widget's screenPos is an index into _UGCLevelDataObjects, and a widget that
 * falls 10 or more places behind or ahead of the selection jumps 15 places and loads that entry.
 * The holder slides by 1.5 units per index so the selected entry sits at a fixed spot, and play,
 * edit and create requests go to SceneManager before the menu hides.
 */
using UnityEngine;
using Holoville.HOTween;
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using SimpleJSON;

public class UserGeneratedLevelsMenu : GameMenu
{
	public Transform menuOptionsHolder;
	public Transform leftTransform;
	public Transform rightTransform;
	public UserGeneratedLevelMenuOption UGLMenuOptionPrefab;
	
	/// <summary>
	/// This is the action that opened the menu. It picks _uglType and is passed back to the main
	/// submenu when the menu hides with back set.
	/// </summary>
	private MenuOption.Action _action;
	/// <summary>
	/// _selectedLevelIndex is an index into _UGCLevelDataObjects, and _selectedMenuOption is the
	/// index in _UGLMenuOptions of the widget that shows that level.
	/// </summary>
	private int _selectedLevelIndex;
	private int _selectedMenuOption;
	
	/// <summary>
	/// This is always the selected index plus 1, and the holder's x is set to -_holderIndex * 1.5.
	/// For example, index 3 gives 4, so x is -6.
	/// </summary>
	private int _holderIndex = 1;
	private bool _backSelected;
	/// <summary>
	/// -1 means the cursor is left of leftTransform, 1 means right of rightTransform, and 0 means
	/// between them. handleMenuCursorClick reads it.
	/// </summary>
	private int _screenSideSelected;
	public tk2dTextMesh backTextMesh;
	
	/// <summary>
	/// This stops scrolling from starting another fetch while one is under way. It is set at the
	/// start of createUGCLevelDataObjects and cleared only in onUGCQueryCompleted.
	/// </summary>
	private bool _isCreatingNewUGCLevelDataObjects;
	
	private CarryOverLevelData _carryOverLevelData;
	private SceneManager _sceneManager;
	
	enum UGLType{MyLevels, MyPublishedLevels, Subscribed, MostPopular, MostSubscribed, MostRecent, Friends};
	private UGLType _uglType;
	
	/// <summary>
	/// This is the last page requested, and a ranked query raises it by one before sending. The
	/// page count starts at uint.MaxValue so the first page check does not block, and it is
	/// replaced once a query reports its total.
	/// </summary>
	private uint _currentResultPage = 0;
	private uint _numResultPages = uint.MaxValue;
	
	/// <summary>
	/// This is a running total across pages, compared with the total of matching results to decide
	/// whether to request another page.
	/// </summary>
	private uint _numResultsReturned = 0;
	
	/// <summary>
	/// This is the pending ranked query. Hide cancels the call result and releases the handle.
	/// </summary>
	private Steamworks.CallResult<Steamworks.SteamUGCQueryCompleted_t> _ugcQueryResult;
	private Steamworks.UGCQueryHandle_t _ugcQueryHandle;
	
	private List<UGCLevelData> _UGCLevelDataObjects = new List<UGCLevelData>();
	private List<UserGeneratedLevelMenuOption> _UGLMenuOptions = new List<UserGeneratedLevelMenuOption>();
	
	/// <summary>
	/// When it is not empty, the MyLevels listing preselects the folder whose name ends with it.
	/// Hide clears it.
	/// </summary>
	private string _initialFolderName = string.Empty;
	
	protected override void Awake ()
	{
		// The back label starts fully transparent, and Show fades it in.
		backTextMesh.color = new Color(1f, 1f, 1f, 0f);
		
		base.Awake ();
	
		_sceneManager = ObjectPool.sceneManager;
		_carryOverLevelData = ObjectPool.carryOverLevelData;
		
		// The base menu gets no options of its own, because this class handles navigation through
		// its own widgets.
		_menuOptions = new MenuOption[0];
		
		// The 15 widgets are created once here and reused by every later Show.
		createMenuOptions ();
	}
	
	protected override void Start ()
	{
		base.Start ();
	}
	
	public void Update()
	{
		string levelListing = string.Empty;
		for(int index=0; index<_UGCLevelDataObjects.Count; index++)
			levelListing += index + " " + _UGCLevelDataObjects[index].title + "\n";
	}
	
	/// <summary>
	/// Stores the folder name before Show, because Show builds the listing and reads it there.
	/// </summary>
	public void ShowInitialFolderName(Controller controller, MenuOption.Action action, string initialFolderName = "")
	{
		_initialFolderName = initialFolderName;
		
		Show(controller, action);
	}
	
	public override void Show (Controller controller, MenuOption.Action action)
	{
		Show(getPlayer(controller), action);
	}
	
	public override void Show (Player player, MenuOption.Action action)
	{
		// The listing is rebuilt only when the menu is inactive. Showing an active menu just fades
		// the back label again.
		if(_isActive == false)
		{
			setBackSelected(false);
			
			_UGCLevelDataObjects.Clear();
			
			_selectedLevelIndex = 0;
			_selectedMenuOption = 0;
			
			_holderIndex = _selectedLevelIndex + 1;
			menuOptionsHolder.transform.localPosition = new Vector3(-_holderIndex * 1.5f, menuOptionsHolder.transform.localPosition.y, menuOptionsHolder.transform.localPosition.z);
			
			// Clearing each widget's data keeps entries from an earlier showing from being shown.
			for(int index=0; index<_UGLMenuOptions.Count; index++)
				_UGLMenuOptions[index].ugcLevelData = null;
			
			setCurrentPlayer(player);
			
			_action = action;
			
			base.Show(_currentPlayer);
			
			// An action not listed here leaves _uglType as it was from the previous showing.
			if(_action == MenuOption.Action.ShowFriendsLevels)
				_uglType = UGLType.Friends;
			else if(_action == MenuOption.Action.ShowMostPopularLevels)
				_uglType = UGLType.MostPopular;
			else if(_action == MenuOption.Action.ShowMostRecentLevels)
				_uglType = UGLType.MostRecent;
			else if(_action == MenuOption.Action.ShowMostSubscribedLevels)
				_uglType = UGLType.MostSubscribed;
			else if(_action == MenuOption.Action.ShowMyLevels)
				_uglType = UGLType.MyLevels;
			else if(_action == MenuOption.Action.ShowSubscribedLevels)
				_uglType = UGLType.Subscribed;
			else if(_action == MenuOption.Action.ShowMyPublishedLevels)
				_uglType = UGLType.MyPublishedLevels;
			
			// Starting at 0 makes a ranked query's first increment request page 1.
			_currentResultPage = 0;
			createUGCLevelDataObjects();
		}
		
		// Any running fade is stopped, the label is made transparent, and it fades after 0.5 s to
		// full alpha if Back is selected or 0.5 if not. The time-scale-independent update lets it
		// run while the game is paused.
		HOTween.Kill(backTextMesh);
		Color color = _backSelected ? new Color(1f, 1f, 1f, 1f) : new Color(1f, 1f, 1f, 0.5f);
		backTextMesh.color = new Color(1f, 1f, 1f, 0f);
		HOTween.To(backTextMesh, 0.25f, new TweenParms().Delay(0.5f).Prop("color", color).UpdateType(UpdateType.TimeScaleIndependentUpdate));
	}
	
	public override void Hide (bool back = true, bool force = false)
	{
		if(_isActive || force)
		{
			base.Hide(back, force);
			
			// Hiding with back set returns to the "userGeneratedLevelsMain" submenu. The play,
			// edit and create paths pass false because a scene change follows.
			if(back)
				_subMenus["userGeneratedLevelsMain"].Show(_currentPlayer, _action);
			
			for(int index=0; index<_UGLMenuOptions.Count; index++)
				_UGLMenuOptions[index].Hide(0f);
			
			HOTween.Kill(backTextMesh);
			HOTween.To(backTextMesh, 0.25f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)).UpdateType(UpdateType.TimeScaleIndependentUpdate));
			
			// A pending query is cancelled so its results are not added after the menu is hidden.
			if(tinyAPI.Platform.target == tinyAPI.Platform.Steam && SteamManager.Initialized)
			{
				if(_ugcQueryResult != null)
					_ugcQueryResult.Cancel();
				Steamworks.SteamUGC.ReleaseQueryUGCRequest(_ugcQueryHandle);
			}
			
			_initialFolderName = string.Empty;
		}
	}
	
	/// <summary>
	/// Appends entries for the current list type. For ranked types each call requests one further
	/// page, so scrolling and query completion both call it again.
	/// </summary>
	private void createUGCLevelDataObjects()
	{
		_isCreatingNewUGCLevelDataObjects = true;
		
		if(_uglType == UGLType.MyLevels)
		{
			if(tinyAPI.Platform.target == tinyAPI.Platform.Steam && SteamManager.Initialized)
			{
				// Local and subscribed lists come in one go, so setting current page equal to page
				// count stops setSelectedOption from asking for more.
				_currentResultPage = 1;
				_numResultPages = 1;
				
				if(_uglType == UGLType.MyLevels)
				{
					// A NewLevelData entry always takes index 0, ahead of the saved levels.
					NewLevelData newLevelData = new NewLevelData();
					_UGCLevelDataObjects.Add (newLevelData);
				}
				
				int fileCount = Steamworks.SteamRemoteStorage.GetFileCount();
				for(int index=0; index<fileCount; index++)
				{
					int fileSize;
					string fileName = Steamworks.SteamRemoteStorage.GetFileNameAndSize(index, out fileSize);
					
					// Only cloud files whose names start with "ugl" and end with "ld" are used,
					// and the "m" file in the same folder is read beside each one.
					if(fileName.StartsWith("ugl", StringComparison.Ordinal) && fileName.EndsWith("ld", StringComparison.Ordinal))
					{
						string folderName = Path.GetDirectoryName(fileName);
						string metaFilePath = Path.Combine(folderName, "m");
						
						byte[] buffer = PlatformTools.SteamCloudReadBytes(metaFilePath);
						JSONNode node = JSON.Parse("{}");
						// A folder whose "m" file cannot be read gets no entry.
						if(buffer != null)
						{
							node = JSON.Parse(Encoding.UTF8.GetString(buffer));
							ulong workshopFileId = 0;
							ulong.TryParse(node["pfid"].Value, out workshopFileId);
							
							if(_uglType == UGLType.MyLevels)
							{
								RemoteStorageUGCLevelData remoteStorageUGCLevelData = new RemoteStorageUGCLevelData(folderName);
								_UGCLevelDataObjects.Add (remoteStorageUGCLevelData);
								
								// For example, if _initialFolderName is "7" and the folder is
								// "ugl7", the selection becomes that entry's index.
								if(string.CompareOrdinal(_initialFolderName, string.Empty) != 0 && folderName.EndsWith(_initialFolderName, StringComparison.Ordinal))
									_selectedLevelIndex = _UGCLevelDataObjects.Count - 1;
							}
						}
					}
				}
			}
			
			setInitialSelectedOption();
		}
		
		if(_uglType == UGLType.Subscribed)
		{
			if(tinyAPI.Platform.target == tinyAPI.Platform.Steam && SteamManager.Initialized)
			{
				_currentResultPage = 1;
				_numResultPages = 1;
				
				// The subscribed ids are read at once into an array sized by the item count.
				uint numSubscribedItems = Steamworks.SteamUGC.GetNumSubscribedItems();
				Steamworks.PublishedFileId_t[] publishedFileIds = new Steamworks.PublishedFileId_t[numSubscribedItems];
				Steamworks.SteamUGC.GetSubscribedItems(publishedFileIds, numSubscribedItems);
				
				for(int index=0; index<publishedFileIds.Length; index++)
				{
					Steamworks.PublishedFileId_t publishedFileId = publishedFileIds[index];
					
					ulong sizeOnDisk;
					string folder;
					bool installed;
					Steamworks.SteamUGC.GetItemInstallInfo(publishedFileId, out sizeOnDisk, out folder, 1024, out installed);
					
					UGCLevelData ugcLevelData = new SubscribedUGCLevelData(publishedFileId);
					_UGCLevelDataObjects.Add (ugcLevelData);
					
					// A widget whose screenPos equals the new entry's index gets the data at once,
					// with its own widget index as the preview priority.
					for(int index2=0; index2<_UGLMenuOptions.Count; index2++)
					{
						if(_UGLMenuOptions[index2].screenPos == _UGCLevelDataObjects.Count - 1)
						{
							_UGLMenuOptions[index2].ugcLevelData = ugcLevelData;
							
							_UGLMenuOptions[index2].GetDetails((uint)index2);
							
							_UGLMenuOptions[index2].Show(_currentPlayer, index2 == _selectedLevelIndex, 0.4f);
						}
					}
				}
			}
			
			setInitialSelectedOption();
		}
		
		if(_uglType == UGLType.MostPopular || _uglType == UGLType.MostRecent || _uglType == UGLType.MostSubscribed)
		{
			if(tinyAPI.Platform.target == tinyAPI.Platform.Steam && SteamManager.Initialized)
			{
				// Cancelling any earlier call result means only the newest query reaches
				// onUGCQueryCompleted.
				if(_ugcQueryResult != null)
					_ugcQueryResult.Cancel();
				
				_ugcQueryResult = Steamworks.CallResult<Steamworks.SteamUGCQueryCompleted_t>.Create(onUGCQueryCompleted);
				_currentResultPage++;
			
				// Publication date is the default, and the lines after it override it for the
				// other two ranked kinds.
				Steamworks.EUGCQuery eUGCQueryType = Steamworks.EUGCQuery.k_EUGCQuery_RankedByPublicationDate;
				if(_uglType == UGLType.MostPopular) eUGCQueryType = Steamworks.EUGCQuery.k_EUGCQuery_RankedByVotesUp;
				if(_uglType == UGLType.MostSubscribed) eUGCQueryType = Steamworks.EUGCQuery.k_EUGCQuery_RankedByTotalUniqueSubscriptions;
				if(_uglType == UGLType.MostRecent) eUGCQueryType = Steamworks.EUGCQuery.k_EUGCQuery_RankedByPublicationDate;
				
				// The query asks for items usable in game for this app id, at the page just
				// incremented. Results arrive later in onUGCQueryCompleted.
				_ugcQueryHandle = Steamworks.SteamUGC.CreateQueryAllUGCRequest(eUGCQueryType, Steamworks.EUGCMatchingUGCType.k_EUGCMatchingUGCType_UsableInGame, Steamworks.SteamUtils.GetAppID(), Steamworks.SteamUtils.GetAppID(), _currentResultPage);
				Steamworks.SteamAPICall_t steamAPICall_t = Steamworks.SteamUGC.SendQueryUGCRequest(_ugcQueryHandle);
				_ugcQueryResult.Set(steamAPICall_t);
			}
		}
		
		// For ranked types the list may still be empty here, so widgets past its end get no data
		// until results arrive.
		setInitialSelectedOption();
	}
	
	/// <summary>
	/// Receives one page of ranked results, appends them, wires any widget whose slot they fill,
	/// and chains the next page request.
	/// </summary>
	private void onUGCQueryCompleted(Steamworks.SteamUGCQueryCompleted_t result, bool fail)
	{
		if(fail)
		{
			Debug.Log ("Failed!");
			return;
		}
		
		uint totalMatchingResults = result.m_unTotalMatchingResults;
		
		const int numResultsPerPage = 50;
		// The page count assumes 50 results per page. For example, 120 matches gives 2.4, which
		// rounds up to 3 pages.
		_numResultPages = (uint)(Mathf.CeilToInt((float)totalMatchingResults / (float)numResultsPerPage));
		
		uint numResultsReturned = result.m_unNumResultsReturned;
		_numResultsReturned += numResultsReturned;
		
		for(uint resultIndex=0; resultIndex<numResultsReturned; resultIndex++)
		{
			Steamworks.SteamUGCDetails_t details;
			Steamworks.SteamUGC.GetQueryUGCResult(result.m_handle, resultIndex, out details);
			
			Debug.LogWarning ("Got result!" + details.m_eResult.ToString());
			
			// Only results with an OK status are added, so the list can grow by less than the
			// number returned.
			if(details.m_eResult == Steamworks.EResult.k_EResultOK)
			{
				ulong sizeOnDisk;
				string folder;
				bool installed;
				Steamworks.PublishedFileId_t publishedFileId = details.m_nPublishedFileId;
				Steamworks.SteamUGC.GetItemInstallInfo(publishedFileId, out sizeOnDisk, out folder, 1024, out installed);
				
				UGCLevelData ugcLevelData = new WorkshopUGCLevelData(details);
				_UGCLevelDataObjects.Add (ugcLevelData);
				
				for(int index2=0; index2<_UGLMenuOptions.Count; index2++)
				{
					if(_UGLMenuOptions[index2].screenPos == _UGCLevelDataObjects.Count - 1)
					{
						_UGLMenuOptions[index2].ugcLevelData = ugcLevelData;
						
						_UGLMenuOptions[index2].GetDetails((uint)index2);
						
						_UGLMenuOptions[index2].Show(_currentPlayer, index2 == _selectedLevelIndex, 0.4f);
					}
				}
			}
		}
		// The handle is released after all results for this page are read.
		Steamworks.SteamUGC.ReleaseQueryUGCRequest(_ugcQueryHandle);
		
		_isCreatingNewUGCLevelDataObjects = false;
		
		// This chains page requests until the running total reaches the total number of matches.
		// For example, with 120 matches it stops after three pages, at 50, 100 and 120.
		if(_numResultsReturned < totalMatchingResults)
			createUGCLevelDataObjects();
		
		// This re-runs the widget recycling and selection now that there are more entries.
		setSelectedOption();
	}
	
	/// <summary>
	/// Creates the 15 widgets under the holder with screenPos 0 to 14, and gives each one a
	/// reference back to this menu.
	/// </summary>
	private void createMenuOptions()
	{
		_UGLMenuOptions.Clear();
		
		for(int index=0; index<15; index++)
		{
			UserGeneratedLevelMenuOption option = (UserGeneratedLevelMenuOption) GameObject.Instantiate(UGLMenuOptionPrefab);
			option.gameObject.transform.parent = menuOptionsHolder;
			option.screenPos = index;
			option.uglMenu = this;
			_UGLMenuOptions.Add(option);
		}
	}
	
	/// <summary>
	/// Left and right are ignored while Back is highlighted. setSelectedOption clamps the changed
	/// index.
	/// </summary>
	protected override void handleMenuLeft (Controller controller)
	{
		base.handleMenuLeft(controller);
		
		if(_backSelected)
			return;
	
		_selectedLevelIndex --;
		setSelectedOption();
	}
	
	protected override void handleMenuRight (Controller controller)
	{
		base.handleMenuRight(controller);
		
		if(_backSelected)
			return;
		
		_selectedLevelIndex ++;
		setSelectedOption();
	}
	
	protected override void handleMenuUp (Controller controller)
	{
		base.handleMenuUp(controller);
		
		// MoveUp's return value becomes the Back-highlighted state.
		setBackSelected(_UGLMenuOptions[_selectedMenuOption].MoveUp());
	}
	
	protected override void handleMenuDown (Controller controller)
	{
		base.handleMenuDown(controller);
		
		if(_backSelected)
			return;
		
		if(_UGLMenuOptions[_selectedMenuOption] != null)
			setBackSelected(_UGLMenuOptions[_selectedMenuOption].MoveDown());
	}
	
	/// <summary>
	/// If Back is highlighted, OK hides the menu and returns to the main submenu. Otherwise it
	/// activates the selected widget.
	/// </summary>
	protected override void handleMenuOk (Controller controller)
	{
		if(_backSelected)
			Hide();
		else
			_UGLMenuOptions[_selectedMenuOption].Activate();
	}
	
	private void setBackSelected(bool selected)
	{
		_backSelected = selected;
		
		// The Back label fades to full alpha when highlighted and to 0.5 when not.
		Color color = _backSelected ? new Color(1f, 1f, 1f, 1f) : new Color(1f, 1f, 1f, 0.5f);
		HOTween.To(backTextMesh, 0.25f, new TweenParms().Prop("color", color).UpdateType(UpdateType.TimeScaleIndependentUpdate));
	}
	
	/// <summary>
	/// Clamps the selection, moves the holder at once with no tween, and places every widget in a
	/// window around the selection. For example, with 30 entries and selection 20, widget 0 goes
	/// from 0 to 15, widget 10 goes from 10 to 25, and widget 14 stays at 14.
	/// </summary>
	private void setInitialSelectedOption()
	{
		if(_selectedLevelIndex < 0)
			_selectedLevelIndex = 0;
		
		if(_UGCLevelDataObjects.Count > 0 && _selectedLevelIndex > _UGCLevelDataObjects.Count - 1)
			_selectedLevelIndex = _UGCLevelDataObjects.Count - 1;
		
		_holderIndex = _selectedLevelIndex + 1;
		menuOptionsHolder.transform.localPosition = new Vector3(-_holderIndex * 1.5f, menuOptionsHolder.transform.localPosition.y, menuOptionsHolder.transform.localPosition.z);
		
		for(int index=0; index<_UGLMenuOptions.Count; index++)
		{
			UserGeneratedLevelMenuOption option = _UGLMenuOptions[index];
			option.screenPos = index;
			
			// The while loops can jump a widget by 15 more than once, because the selection may be
			// far from its starting slot.
			while(option.screenPos - _selectedLevelIndex <= -10 && option.screenPos + 15 <= _UGCLevelDataObjects.Count - 1)
				_UGLMenuOptions[index].screenPos += 15;
			
			while(option.screenPos - _selectedLevelIndex >= 10 && option.screenPos - 15 >= 0)
				_UGLMenuOptions[index].screenPos -= 15;
			
			// Widgets past the end of the list get no data and are not shown.
			if(option.screenPos < _UGCLevelDataObjects.Count)
			{
				option.ugcLevelData = _UGCLevelDataObjects[option.screenPos];
				option.GetDetails();
				
				if(option.screenPos == _selectedLevelIndex)
					_selectedMenuOption = index;
				
				option.Show (_currentPlayer, option.screenPos == _selectedLevelIndex, 0.4f);
			}
		}
	}
	
	/// <summary>
	/// Clamps the selection, tweens the holder, and moves each widget by at most one 15-step per
	/// call, which is enough for moves of one place.
	/// </summary>
	private void setSelectedOption()
	{
		if(_selectedLevelIndex < 0)
			_selectedLevelIndex = 0;
		
		if(_UGCLevelDataObjects.Count > 0 && _selectedLevelIndex > _UGCLevelDataObjects.Count - 1)
			_selectedLevelIndex = _UGCLevelDataObjects.Count - 1;
	
		_holderIndex = _selectedLevelIndex + 1;
		HOTween.To(menuOptionsHolder.transform, 0.25f, new TweenParms().Prop("localPosition", new Vector3(-_holderIndex * 1.5f, menuOptionsHolder.transform.localPosition.y, menuOptionsHolder.transform.localPosition.z)).UpdateType(UpdateType.TimeScaleIndependentUpdate));
		
		for(int index=0; index<_UGLMenuOptions.Count; index++)
		{
			// For example, with 30 entries, when the selection goes from 9 to 10 the widget at 0
			// (0 - 10 = -10) moves to 15 and loads entry 15.
			if(_UGLMenuOptions[index].screenPos - _selectedLevelIndex <= -10)
			{
				if(_UGLMenuOptions[index].screenPos + 15 <= _UGCLevelDataObjects.Count - 1)
				{
					_UGLMenuOptions[index].screenPos += 15;
					_UGLMenuOptions[index].ugcLevelData = _UGCLevelDataObjects[_UGLMenuOptions[index].screenPos];
					_UGLMenuOptions[index].GetDetails();	
				}
				else
				{
					// If no entry exists 15 places ahead, another page is requested, but only when
					// no fetch is under way and pages remain.
					if(_isCreatingNewUGCLevelDataObjects == false && _currentResultPage < _numResultPages)
						createUGCLevelDataObjects();
				}
			}
			else if(_UGLMenuOptions[index].screenPos - _selectedLevelIndex >= 10 && _UGLMenuOptions[index].screenPos - 15 >= 0)
			{
				_UGLMenuOptions[index].screenPos -= 15;
				_UGLMenuOptions[index].ugcLevelData = _UGCLevelDataObjects[_UGLMenuOptions[index].screenPos];
				_UGLMenuOptions[index].GetDetails();
			}
			
			// Only widgets that hold data are selected or deselected.
			if(_UGLMenuOptions[index].ugcLevelData != null)
			{
				if(_UGLMenuOptions[index].screenPos == _selectedLevelIndex)
				{
					_UGLMenuOptions[index].Select();
					_selectedMenuOption = index;
				}
				else
					_UGLMenuOptions[index].Deselect();
			}
		}
	}
	
	/// <summary>
	/// Hands the level to SceneManager and hides without going back to the main submenu.
	/// </summary>
	public void PlayLevel(LevelData levelData)
	{
		_sceneManager.GoToUserLevel(levelData, SceneManager.TransitionEffect.FadeToBlack);
		Hide(false);
	}
	
	public void EditLevel(LevelData levelData)
	{
		_sceneManager.GoToLevelCreator(levelData, SceneManager.TransitionEffect.FadeToBlack);
		Hide(false);
	}
	
	/// <summary>
	/// Removes a saved level from the list and from Steam Cloud. The list and the files change only
	/// if some widget is showing that level.
	/// </summary>
	public void DeleteLevel(RemoteStorageUGCLevelData ugcLevelData)
	{
		string folderPath = ugcLevelData.remoteStorageFolderName;
		string metaFilePath = Path.Combine(folderPath, "m");
		string levelDataFilePath = Path.Combine(folderPath, "ld");
		string previewFilePath = Path.Combine(folderPath, "pv");
		
		int menuOptionToDelete = -1;
		for(int index=0; index<_UGLMenuOptions.Count; index++)
		{
			if(_UGLMenuOptions[index].ugcLevelData == ugcLevelData)
			{
				menuOptionToDelete = index;
				_UGLMenuOptions[index].ugcLevelData = null;
			}
		}
		
		if(menuOptionToDelete != -1)
		{
			_UGCLevelDataObjects.Remove(ugcLevelData);
			
			for(int index=0; index<_UGLMenuOptions.Count; index++)
			{
				// Every widget to the right of the deleted one slides one place left. For example,
				// screenPos 5 and 6 become 4 and 5.
				if(_UGLMenuOptions[index].screenPos > _UGLMenuOptions[menuOptionToDelete].screenPos)
					_UGLMenuOptions[index].tweenToScreenPos(_UGLMenuOptions[index].screenPos - 1);
			}
			
			int screenPos = -1;
			// The freed widget is then placed just after the highest screenPos, and it loads that
			// entry if one exists.
			for(int index=0; index<_UGLMenuOptions.Count; index++)
			{
				if(_UGLMenuOptions[index].screenPos > screenPos)
					screenPos = _UGLMenuOptions[index].screenPos;
			}
			
			if(screenPos != -1)
			{
				_UGLMenuOptions[menuOptionToDelete].screenPos = screenPos + 1;
				if(_UGLMenuOptions[menuOptionToDelete].screenPos < _UGCLevelDataObjects.Count)
				{
					_UGLMenuOptions[menuOptionToDelete].ugcLevelData = _UGCLevelDataObjects[_UGLMenuOptions[menuOptionToDelete].screenPos];
					_UGLMenuOptions[menuOptionToDelete].GetDetails();
				}
			}
			
			// The "m", "ld" and "pv" files in the level's folder are removed.
			PlatformTools.SteamCloudRemoveFile(metaFilePath);
			PlatformTools.SteamCloudRemoveFile(levelDataFilePath);
			PlatformTools.SteamCloudRemoveFile(previewFilePath);
		}
	}
	
	protected override void handleMenuCursorPositionChanged (Vector2 menuCursorPosition)
	{
		if(menuCursorPosition.x < leftTransform.position.x)
			_screenSideSelected = -1;
		else if(menuCursorPosition.x > rightTransform.position.x)
			_screenSideSelected = 1;
		else
		{
			_screenSideSelected = 0;
			
			// The cursor counts as on Back when it is within 0.2 units above or below the label's
			// y.
			bool back = (menuCursorPosition.y > backTextMesh.transform.position.y - 0.2f && menuCursorPosition.y < backTextMesh.transform.position.y + 0.2f);
			
			if(back)
				_UGLMenuOptions[_selectedMenuOption].SelectBack();
			else
				_UGLMenuOptions[_selectedMenuOption].UpdateMouseCursorPosition(menuCursorPosition);
			
			setBackSelected(back);
		}
	}
	
	/// <summary>
	/// A click acts like OK, left or right, depending on the side last set by the cursor position.
	/// </summary>
	protected override void handleMenuCursorClick (Controller controller, Vector2 cursorPosition)
	{
		if(_screenSideSelected == 0)
			handleMenuOk(controller);
		else if(_screenSideSelected == -1)
			handleMenuLeft(controller);
		else if(_screenSideSelected == 1)
			handleMenuRight(controller);
	}
	
	public void CreateNewLevel()
	{		
		// The "LevelData" key is set to null before the level creator scene opens.
		_carryOverLevelData.SetParameter("LevelData", null);
		
		_sceneManager.TransitionToLevel(_sceneManager.GetUserLevelCreatorIndex(), SceneManager.TransitionEffect.FadeToBlack);
		Hide(false);
	}
}
