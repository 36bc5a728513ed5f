/*
 * Runs the in-game pause menu for the current player and opens the options, hats and
 * user-generated-level submenus from it. Show closes the submenus, reloads the option list,
 * removes or renames entries for the platform, demo mode, guest users, play-testing and the level
 * creator, then shows the menu. A header option shows the current player's name and switches its
 * multiplayer elements on or off by the joined-player count. It is refreshed when players join,
 * leave or switch users. The sign-in row answers to left, right, insert, delete and cursor clicks,
 * where the click position picks the action.
 */
using System;
using UnityEngine;


public class PauseMenu : GameMenu
{
	public MenuOption[] menuOptions;
	/// <summary>
	/// Header row holding the current player's label and the elements shown only when more than one
	/// player has joined.
	/// </summary>
	public MenuOption headerMenuOption;
	private SceneManager _sceneManager;
	private UserManager _userManager;


	public PauseMenu()
	{
	}


//	Lifecycle functions
//	------------------------------
	protected override void Awake()
	{
		base.Awake();
		_sceneManager = ObjectPool.sceneManager;
		_userManager = ObjectPool.userManager;
		getMenuOptions();
	}


	protected override void handlePlayerJoin(Player player)
	{
		base.handlePlayerJoin(player);
		if(_isActive)
		{
			// A join while the menu is open makes the new player current and refreshes the header.
			showMenuOption(headerMenuOption, true);
			_currentPlayer = player;
			setHeaderInfo();
		}
	}


	protected override void handlePlayerLeave(Player player)
	{
		base.handlePlayerLeave(player);
		if(_isActive && _currentPlayer != null && _currentPlayer == player && _isActive)
		{
			// When the current player leaves, getPlayer picks a replacement and the header is
			// rebuilt for that player.
			_currentPlayer = getPlayer();
			setHeaderInfo();
		}
	}


	private void getMenuOptions()
	{
		_menuOptions = menuOptions;
	}


	private void setHeaderInfo()
	{
		if(_currentPlayer != null)
		{
			// With more than one player joined the label has the form "P2 - name"; with one player
			// it is just the user's name.
			headerMenuOption.label = (_playerManager.joinedPlayers.Count > 1) ? "P" + _currentPlayer.number + " - " + _currentPlayer.user.niceName : _currentPlayer.user.niceName;
			for(int i = 0; i < headerMenuOption.multiplayerElements.Length; i++)
			{
				headerMenuOption.multiplayerElements[i].SetActive(_playerManager.joinedPlayers.Count > 1);
			}
		}
	}


	protected override void handlePlayerUserSwitch(Player player)
	{
		base.handlePlayerUserSwitch(player);
		if(_isActive)
		{
			setHeaderInfo();
		}
	}
	
	
	protected override void setCurrentPlayer(Player player)
	{
		base.setCurrentPlayer(player);
		// Every change of current player also refreshes the header label.
		setHeaderInfo();
	}



	public override void Show(Player player, int selectedOption)
	{
		// Submenus are closed first, even when this menu is already active.
		hideSubMenus(false);
		if(!_isActive)
		{
			setCurrentPlayer(player);
			getMenuOptions();

			string hubLevelName = _sceneManager.GetHubLevelName();
			// Select level is dropped when there is no hub level or when the player is already in
			// the hub.
			if(hubLevelName == "<None>" || hubLevelName == _sceneManager.GetCurrentLevelName())
			{
				removeMenuOption(MenuOption.Action.GoToLevelSelect);
			}

			if(tinyAPI.Platform.target.isConsole || _gameManager.inDemoMode)
			{
				removeMenuOption(MenuOption.Action.ShowUserGeneratedLevels);
			}

			// Help is removed for guests and, separately, on every platform except Xbox One.
			if(_currentPlayer == null || _currentPlayer.user.isGuest)
			{
				removeMenuOption(MenuOption.Action.ShowHelp);
			}

			if(tinyAPI.Platform.target != tinyAPI.Platform.XboxOne)
			{
				removeMenuOption(MenuOption.Action.ShowHelp);
			}

			if(tinyAPI.Platform.target.isConsole)
			{
				removeMenuOption(MenuOption.Action.Quit);
			}

			bool isPlayTesting = false;
			// Play-testing counts only when the current level is the user-level slot and its data
			// has the playTesting flag set.
			if(_sceneManager.GetCurrentLevelIndex() == _sceneManager.GetUserLevelIndex())
			{
				LevelData currentLevelData = _sceneManager.GetCurrentLevelData();
				if(currentLevelData != null && currentLevelData.playTesting)
				{
					isPlayTesting = true;
				}
			}

			if(isPlayTesting)
			{
				removeMenuOption(MenuOption.Action.GoToLevelSelect);
				removeMenuOption(MenuOption.Action.ShowUserGeneratedLevels);
			}
			else
			{
				// The level creator entry is kept only while play-testing; otherwise it is
				// removed.
				removeMenuOption(MenuOption.Action.GoToLevelCreator);
			}

			if(_sceneManager.GetCurrentLevelIndex() == _sceneManager.GetUserLevelCreatorIndex())
			{
				// Inside the level creator, Select level and Resume are renamed for leaving and
				// resuming the editor, and Restart is removed; other levels get the standard
				// labels back.
				renameMenuOption(MenuOption.Action.GoToLevelSelect, "Exit editor");
				renameMenuOption(MenuOption.Action.Resume, "Resume editing");
				removeMenuOption(MenuOption.Action.Restart);
			}
			else
			{
				renameMenuOption(MenuOption.Action.GoToLevelSelect, "Select level");
				renameMenuOption(MenuOption.Action.Resume, "Resume");
			}

			base.Show(_currentPlayer, selectedOption);

		}
	}


	public override void Hide(bool back = true, bool force = false)
	{
		if(_isActive || force)
		{
			base.Hide(back, force);
		}
		// Submenus are closed even when this menu was not active.
		hideSubMenus(force);
	}
//	------------------------------
//	Lifecycle functions


//	Input functions
//	------------------------------
	protected override void handleMenuLeft(Controller controller)
	{
		base.handleMenuLeft(controller);
		if(controllerAllowed(controller))
		{
			MenuOption menuOption = _menuOptions[_selectedOption];
			switch(menuOption.action)
			{
				case MenuOption.Action.RequestUserSignIn:
					// On the sign-in row, left and right pass -1 and 1 to the int overload of
					// setCurrentPlayer, which changes whose header is shown.
					setCurrentPlayer(-1);
					break;
			}
		}
	}


	protected override void handleMenuRight(Controller controller)
	{
		base.handleMenuRight(controller);
		if(controllerAllowed(controller))
		{
			MenuOption menuOption = _menuOptions[_selectedOption];
			switch(menuOption.action)
			{
				case MenuOption.Action.RequestUserSignIn:
					setCurrentPlayer(1);
					break;
			}
		}
	}

	
	protected override void handleMenuDelete(Controller controller)
	{
		base.handleMenuDelete(controller);
		if(controllerAllowed(controller))
		{
			MenuOption menuOption = _menuOptions[_selectedOption];
			switch(menuOption.action)
			{
				case MenuOption.Action.RequestUserSignIn:
					// A player can be removed only while at least two are joined.
					if(_currentPlayer != null && _playerManager.joinedPlayers.Count > 1)
					{
						_currentPlayer.Leave();
		            }
					break;
			}
		}
	}

	
	protected override void handleMenuInsert(Controller controller)
	{
		base.handleMenuInsert(controller);
		if(controllerAllowed(controller))
		{
			MenuOption menuOption = _menuOptions[_selectedOption];
			switch(menuOption.action)
			{
				case MenuOption.Action.RequestUserSignIn:
					// Insert on the sign-in row opens the hats menu for the current player.
					optionShowHatsMenu(controller);
					break;
				}
		}
	}

	
	protected override void handleMenuCursorClick(Controller controller, Vector2 cursorPosition)
	{
		if(_menuOptions[_selectedOption].action == MenuOption.Action.RequestUserSignIn)
		{
			if(getCurrentSelectedOption(cursorPosition) != -1)
			{
		        // The cursor's local x splits the sign-in row into zones: at -2.5 or below it
		        // inserts, up to -1.9 it moves left, up to 1.9 it activates, up to 2.5 it moves
		        // right, and beyond that it deletes. For example, x = -2.0 triggers left and x =
		        // 3.0 deletes.
		        float deltaX = ObjectPool.gameGUI.menuCursor.transform.localPosition.x;
				if(deltaX <= -2.5F)
				{
					handleMenuInsert(controller);
				}
				else if(deltaX <= -1.9F)
				{
					handleMenuLeft(controller);
				}
				else if(deltaX <= 1.9F)
				{
					activateMenuOption(controller);
				}
				else if(deltaX <= 2.5F)
				{
					handleMenuRight(controller);
				}
				else
				{
					handleMenuDelete(controller);
				}
			}
		}
		else
		{
			// Clicks on any other row use the base handling.
			base.handleMenuCursorClick(controller, cursorPosition);
		}
	}
	

	protected override void activateMenuOption(Controller controller)
	{
		base.activateMenuOption(controller);
		MenuOption menuOption = _menuOptions[_selectedOption];
		switch(menuOption.action)
		{
			case MenuOption.Action.RequestUserSignIn:
				optionRequestUserSignIn(controller);
				break;

			case MenuOption.Action.Resume:
				optionResume(controller);
				break;

			case MenuOption.Action.Restart:
				optionRestart(controller);
				break;

			case MenuOption.Action.GoToLevelSelect:
				optionGoToLevelSelect(controller);
				break;

			case MenuOption.Action.ShowOptionsMenu:
				optionShowOptionsMenu(controller);
				break;

			case MenuOption.Action.ShowHatsMenu:
				optionShowHatsMenu(controller);
				break;

			case MenuOption.Action.ShowHelp:
				optionShowHelp(controller);
				break;

			case MenuOption.Action.ShowUserGeneratedLevels:
				optionShowUserGeneratedLevels(controller);
				break;

			case MenuOption.Action.GoToLevelCreator:
				optionGoToLevelCreator(controller);
				break;

			case MenuOption.Action.Quit:
				optionQuit(controller);
				break;
		}
	}
//	------------------------------
//	Input functions


//	Options functions
//	------------------------------
	private void optionRequestUserSignIn(Controller controller)
	{
		if(_currentPlayer != null)
		{
			// Starts a user switch for the current player; does nothing when there is no current
			// player.
			_userManager.StartUserSwitch(_currentPlayer);
		}
	}


	private void optionResume(Controller controller)
	{
		Hide();
	}
	//	------------------------------


	private void optionRestart(Controller controller)
	{
		Hide();
		_sceneManager.RestartLevel(SceneManager.TransitionEffect.FadeToBlack);
	}
	//	------------------------------


	private void optionGoToLevelSelect(Controller controller)
	{
		Hide();
		_sceneManager.GoToLevelSelect(SceneManager.TransitionEffect.FadeToBlack);
	}
	//	------------------------------


	private void optionGoToLevelCreator(Controller controller)
	{
		Hide();
		_sceneManager.GoToLevelCreator(_sceneManager.GetCurrentLevelData(), SceneManager.TransitionEffect.FadeToBlack);
	}
	//	------------------------------


	private void optionShowUserGeneratedLevels(Controller controller)
	{
		Hide();
		_subMenus["userGeneratedLevelsMain"].Show(_currentPlayer);
	}
	//	------------------------------


	private void optionShowOptionsMenu(Controller controller)
	{
		// Hide(false) closes the pause menu without a back step before the options submenu takes
		// over.
		Hide(false);
		_subMenus["options"].Show(_currentPlayer);
	}
	//	------------------------------


	private void optionShowHatsMenu(Controller controller)
	{
		Hide(false);
		_subMenus["hats"].Show(_currentPlayer);
	}
	//	------------------------------


	private void optionShowHelp(Controller controller)
	{ 
		Hide();
		if(tinyAPI.Platform.host == tinyAPI.Platform.XboxOne)
		{
		}
	}
	//	------------------------------
	private void optionQuit(Controller controller)
	{
		// Demo mode and an Xbox One host return to the first level instead of quitting; other
		// hosts besides the Editor quit the application.
		if(_gameManager.inDemoMode || tinyAPI.Platform.host == tinyAPI.Platform.XboxOne)
		{
			Hide();
			_sceneManager.GoToFirstLevel(SceneManager.TransitionEffect.FadeToBlack);
		}
		else if(tinyAPI.Platform.host == tinyAPI.Platform.Editor)
		{
		}
		else
		{
			Application.Quit();
		}
	}
//	------------------------------
//	Options functions
}
