/*
 * Runs the top-level user-generated levels menu, whose options come from an assigned array copied
 * into the base menu's option list on Awake and on each Show. Selecting an option does one of four
 * things: opens the level creator with a fresh LevelData, opens the Workshop page in the Steam
 * overlay, goes back to the main menu, or hides this menu and shows the "userGeneratedLevels"
 * submenu with the chosen listing action. Hide with back set reopens the main menu; the other
 * paths hide with back false so it stays closed.
 */
using System;

public class UserGeneratedLevelsMainMenu : GameMenu {
	private const string STEAM_APP_ID = "YOUR_STEAM_APP_ID";
	
	public MenuOption[] menuOptions;
	
	private MusicManager _musicManager;
	private SoundManager _soundManager;
	
	private UnityEngine.AudioClip _audioClip;
	
	private SceneManager _sceneManager;
	
	protected override void Awake() {
		base.Awake();
		
		_sceneManager = ObjectPool.sceneManager;
		
		getMenuOptions();
	}
	
	private void getMenuOptions() {
		// Re-run in Show so the base menu always works on the current array.
		_menuOptions = menuOptions;
	}

	public override void Show( Player player ) {
		// Ignored while the menu is already showing.
		if( !_isActive ) {
			setCurrentPlayer( player );
			
			getMenuOptions();
			
			base.Show( _currentPlayer );
		}
	}
	
	public override void Hide( bool back = true, bool force = false ) {
		// force lets the base hide run even when the menu is not active.
		if( _isActive || force ) {
			base.Hide( back, force );
			
			if( back ) {
				_mainMenu.Show( _currentPlayer, MenuOption.Action.ShowUserGeneratedLevels );
			}
		}
	}

	protected override void activateMenuOption( Controller controller ) {
		MenuOption menuOption = _menuOptions[_selectedOption];
		
		switch( menuOption.action ) {
		
		case MenuOption.Action.CreateNewLevel:
			_sceneManager.GoToLevelCreator( new LevelData(), SceneManager.TransitionEffect.FadeToBlack );
			Hide( false, false );		
			break;
			
		case MenuOption.Action.ShowMostPopularLevels:
			showUserGeneratedLevelsMenu( MenuOption.Action.ShowMostPopularLevels );
			break;
			
		case MenuOption.Action.ShowMostRecentLevels:
			showUserGeneratedLevelsMenu( MenuOption.Action.ShowMostRecentLevels );
			break;
			
		case MenuOption.Action.ShowMostSubscribedLevels:
			showUserGeneratedLevelsMenu( MenuOption.Action.ShowMostSubscribedLevels );
			break;
			
		case MenuOption.Action.ShowMyLevels:
			showUserGeneratedLevelsMenu( MenuOption.Action.ShowMyLevels );
			break;
			
		case MenuOption.Action.ShowMyPublishedLevels:
			showUserGeneratedLevelsMenu( MenuOption.Action.ShowMyPublishedLevels );
			break;
			
		case MenuOption.Action.ShowSubscribedLevels:
			showUserGeneratedLevelsMenu( MenuOption.Action.ShowSubscribedLevels );
			break;

		case MenuOption.Action.Back:
			// The base handles Back first, then this menu hides and returns to the main menu.
			base.activateMenuOption( controller );
			Hide( true, false );
			break;	

		case MenuOption.Action.OpenWorkshopPage:
			// Opens the Workshop page for the app id constant in the Steam overlay.
			Steamworks.SteamFriends.ActivateGameOverlayToWebPage( "http://steamcommunity.com/app/" + STEAM_APP_ID + "/workshop/" );
			Hide( false, false );		
			break;

		}
	}
	
	private void showUserGeneratedLevelsMenu( MenuOption.Action action ) {
		// Hidden with back false so the main menu is not reopened under the submenu.
		Hide( false, false );
		
		_subMenus["userGeneratedLevels"].Show( _currentPlayer, action );
	}
}
