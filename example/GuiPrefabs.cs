using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The GameGUI of the boot scene and the menu and overlay prefabs that its Awake instantiates, each
/// with the children and components that its own Awake, Reset and Show read. No art: blank sprites,
/// text meshes holding their labels, animators with blank clips of the frame counts the code sets.
/// </summary>
internal static class GuiPrefabs
{
	/// <summary>
	/// Where the GUI camera looks, away from any level.
	/// </summary>
	private static readonly Vector3 GUI_POSITION = new Vector3(0f, 1000f, 0f);

	/// <summary>
	/// The camera the menus and overlays are seen through, drawn over the level's.
	/// </summary>
	public static Camera BuildCamera()
	{
		GameObject cameraObject = new GameObject("GUICamera");
		cameraObject.transform.position = GUI_POSITION + new Vector3(0f, 0f, -10f);
		Camera camera = HostParts.OrthographicCamera(cameraObject, 5f);
		camera.depth = 10f;
		camera.clearFlags = CameraClearFlags.Depth;
		return camera;
	}

	public static GameGUI BuildGameGUI(Camera camera)
	{
		GameObject target = new GameObject("GUITarget");
		target.transform.position = GUI_POSITION;

		GameObject menuCursor = new GameObject("MenuCursor");
		menuCursor.transform.position = GUI_POSITION + new Vector3(0f, 0f, -1f);
		HostParts.Sprite(menuCursor);

		GameObject go = new GameObject("GameGUI");
		GameGUI gameGUI = go.AddComponent<GameGUI>();
		gameGUI.camera = camera;
		gameGUI.targetTransform = target.transform;
		gameGUI.menuCursor = menuCursor;

		gameGUI.pauseMenuPrefab = pauseMenu();
		gameGUI.optionsMenuPrefab = optionsMenu();
		gameGUI.hatsMenuPrefab = hatsMenu();
		gameGUI.userGeneratedLevelsMainMenuPrefab = userGeneratedLevelsMainMenu();
		gameGUI.userGeneratedLevelsMenuPrefab = userGeneratedLevelsMenu();
		gameGUI.rateLevelMenuPrefab = rateLevelMenu();
		gameGUI.gameGUIOSDPrefab = osd();
		gameGUI.gameGUISystemMenuPrefab = EngineHost.CreatePrefab("GameGUISystemMenu", p => p.AddComponent<GameGUISystemMenu>()).GetComponent<GameGUISystemMenu>();
		gameGUI.playerIndicatorsOverlayPrefab = playerIndicatorsOverlay();
		gameGUI.playerCrossHairsOverlayPrefab = playerCrossHairsOverlay();
		gameGUI.skipVideoIndicatorPrefab = skipVideoIndicator();
		gameGUI.controlsIndicatorsPrefab = controlsIndicators();
		gameGUI.loadIconPrefab = loadIcon();
		gameGUI.hatCollectedOverlayPrefab = hatCollectedOverlay();
		gameGUI.gameInterruptedOverlayPrefab = gameInterruptedOverlay();
		return gameGUI;
	}

	// ---- Menus ----

	/// <summary>
	/// A menu option: its label on a text mesh child, and (for the options that show a setting) an
	/// animator child whose frames the menu sets.
	/// </summary>
	private static T option<T>(GameObject menu, MenuOption.Action action, string label, int sliderFrames = 0) where T : MenuOption
	{
		GameObject go = HostParts.Child(menu, "Option" + action);
		HostParts.Text(go, "Label", label);
		if (sliderFrames > 0) {
			HostParts.Animator(go, "Setting", HostParts.Clip("Setting", sliderFrames, 30f, tk2dSpriteAnimationClip.WrapMode.Single));
		}
		T menuOption = go.AddComponent<T>();
		menuOption.action = action;
		menuOption.label = label;
		menuOption.multiplayerElements = new GameObject[0];
		return menuOption;
	}

	private static MenuOption option(GameObject menu, MenuOption.Action action, string label, int sliderFrames = 0)
	{
		return option<MenuOption>(menu, action, label, sliderFrames);
	}

	/// <summary>
	/// The header is the sign-in row: the player's name, arrows to the other players (shown with
	/// more than one player), and the keys to remove a player and to pick a hat.
	/// </summary>
	private static PauseMenu pauseMenu()
	{
		return EngineHost.CreatePrefab("PauseMenu", go => {
			MenuOption header = option(go, MenuOption.Action.RequestUserSignIn, "");
			header.isHeader = true;
			header.multiplayerElements = new GameObject[] {
				HostParts.Sprite(header.gameObject, "PreviousPlayer").gameObject,
				HostParts.Sprite(header.gameObject, "NextPlayer").gameObject
			};
			header.deleteButton = HostParts.Sprite(header.gameObject, "DeleteButton");
			header.insertButton = HostParts.Sprite(header.gameObject, "InsertButton");

			PauseMenu menu = go.AddComponent<PauseMenu>();
			menu.headerMenuOption = header;
			menu.menuOptions = new MenuOption[] {
				header,
				option(go, MenuOption.Action.Resume, "Resume"),
				option(go, MenuOption.Action.Restart, "Restart"),
				option(go, MenuOption.Action.GoToLevelSelect, "Select level"),
				option(go, MenuOption.Action.ShowUserGeneratedLevels, "Player levels"),
				option(go, MenuOption.Action.GoToLevelCreator, "Level editor"),
				option(go, MenuOption.Action.ShowHatsMenu, "Hats"),
				option(go, MenuOption.Action.ShowOptionsMenu, "Options"),
				option(go, MenuOption.Action.ShowHelp, "Help"),
				option(go, MenuOption.Action.Quit, "Quit")
			};
		}).GetComponent<PauseMenu>();
	}

	/// <summary>
	/// Volumes run 0..1 in fifths (6 frames), the mouse sensitivity in tenths (11 frames), the
	/// switches have two frames.
	/// </summary>
	private static OptionsMenu optionsMenu()
	{
		return EngineHost.CreatePrefab("OptionsMenu", go => {
			OptionsMenu menu = go.AddComponent<OptionsMenu>();
			menu.menuOptions = new MenuOption[] {
				option(go, MenuOption.Action.MusicVolume, "Music", 6),
				option(go, MenuOption.Action.SFXVolume, "Sound effects", 6),
				option(go, MenuOption.Action.ToggleFullscreen, "Fullscreen", 2),
				option(go, MenuOption.Action.MouseSensitivity, "Mouse sensitivity", 11),
				option(go, MenuOption.Action.UseSplitKeyboard, "Split keyboard", 2),
				option(go, MenuOption.Action.Back, "Back")
			};
		}).GetComponent<OptionsMenu>();
	}

	/// <summary>
	/// One hat option (a sprite showing the hat), which the menu copies into its grid: ten by six,
	/// room for every hat (1 to HatsManager.MAX_HAT_NUM).
	/// </summary>
	private static HatsMenu hatsMenu()
	{
		return EngineHost.CreatePrefab("HatsMenu", go => {
			HatMenuOption hat = option<HatMenuOption>(go, MenuOption.Action.ShowHatsMenu, "");
			HostParts.Sprite(hat.gameObject, "Hat");
			HatsMenu menu = go.AddComponent<HatsMenu>();
			menu.menuOptionsWidth = 10;
			menu.menuOptionsHeight = 6;
			menu.backButton = option(go, MenuOption.Action.Back, "Back");
		}).GetComponent<HatsMenu>();
	}

	private static UserGeneratedLevelsMainMenu userGeneratedLevelsMainMenu()
	{
		return EngineHost.CreatePrefab("UserGeneratedLevelsMainMenu", go => {
			UserGeneratedLevelsMainMenu menu = go.AddComponent<UserGeneratedLevelsMainMenu>();
			menu.menuOptions = new MenuOption[] {
				option(go, MenuOption.Action.CreateNewLevel, "Create new level"),
				option(go, MenuOption.Action.ShowMyLevels, "My levels"),
				option(go, MenuOption.Action.ShowMyPublishedLevels, "My published levels"),
				option(go, MenuOption.Action.ShowSubscribedLevels, "Subscribed levels"),
				option(go, MenuOption.Action.ShowMostPopularLevels, "Most popular"),
				option(go, MenuOption.Action.ShowMostRecentLevels, "Most recent"),
				option(go, MenuOption.Action.ShowMostSubscribedLevels, "Most subscribed"),
				option(go, MenuOption.Action.OpenWorkshopPage, "Workshop page"),
				option(go, MenuOption.Action.Back, "Back")
			};
		}).GetComponent<UserGeneratedLevelsMainMenu>();
	}

	private static UserGeneratedLevelsMenu userGeneratedLevelsMenu()
	{
		UserGeneratedLevelMenuOption optionPrefab = userGeneratedLevelMenuOption();
		return EngineHost.CreatePrefab("UserGeneratedLevelsMenu", go => {
			UserGeneratedLevelsMenu menu = go.AddComponent<UserGeneratedLevelsMenu>();
			menu.menuOptionsHolder = HostParts.Child(go, "MenuOptions").transform;
			menu.leftTransform = HostParts.Child(go, "Left", -6f, 0f).transform;
			menu.rightTransform = HostParts.Child(go, "Right", 6f, 0f).transform;
			menu.backTextMesh = HostParts.Text(go, "Back", "Back");
			menu.UGLMenuOptionPrefab = optionPrefab;
		}).GetComponent<UserGeneratedLevelsMenu>();
	}

	/// <summary>
	/// One level card of the player levels list: a loading spinner, a preview quad, title, author
	/// and description, a state sprite and the buttons the card may show.
	/// </summary>
	private static UserGeneratedLevelMenuOption userGeneratedLevelMenuOption()
	{
		return EngineHost.CreatePrefab("UGLMenuOption", go => {
			tk2dSpriteAnimator loadingIcon = HostParts.Animator(go, "LoadingIcon", HostParts.Clip("Loading", 8, 15f, tk2dSpriteAnimationClip.WrapMode.Loop));
			GameObject preview = HostParts.Child(go, "Preview");
			MeshRenderer previewQuad = HostParts.Renderer(preview);
			UserGeneratedLevelMenuOption card = go.AddComponent<UserGeneratedLevelMenuOption>();
			card.loadingIcon = loadingIcon;
			card.previewQuad = previewQuad;
			card.testTextMesh = HostParts.Text(go, "Test", "");
			card.testTextMesh2 = HostParts.Text(go, "Test2", "");
			card.titleTextMesh = HostParts.Text(go, "Title", "");
			card.authorTextMesh = HostParts.Text(go, "Author", "");
			card.descriptionTextMesh = HostParts.Text(go, "Description", "");
			card.stateSprite = HostParts.Sprite(go, "State");
			card.agreeButton = HostParts.Text(go, "Agree", "Agree");
			card.createButton = HostParts.Text(go, "Create", "Create");
			card.editButton = HostParts.Text(go, "Edit", "Edit");
			card.playButton = HostParts.Text(go, "Play", "Play");
			card.publishButton = HostParts.Text(go, "Publish", "Publish");
			card.subscribeButton = HostParts.Text(go, "Subscribe", "Subscribe");
			card.unsubscribeButton = HostParts.Text(go, "Unsubscribe", "Unsubscribe");
			card.deleteLevelButton = HostParts.Text(go, "Delete", "Delete");
			card.multiplayerElements = new GameObject[0];
		}).GetComponent<UserGeneratedLevelMenuOption>();
	}

	private static RateLevelMenu rateLevelMenu()
	{
		return EngineHost.CreatePrefab("RateLevelMenu", go => {
			RateLevelMenu menu = go.AddComponent<RateLevelMenu>();
			menu.menuOptions = new MenuOption[] {
				option(go, MenuOption.Action.RateUp, "Thumbs up"),
				option(go, MenuOption.Action.RateDown, "Thumbs down"),
				option(go, MenuOption.Action.Back, "Back")
			};
		}).GetComponent<RateLevelMenu>();
	}

	// ---- Overlays ----

	private static GameGUIOSD osd()
	{
		return EngineHost.CreatePrefab("GameGUIOSD", go => {
			GameGUIOSD osd = go.AddComponent<GameGUIOSD>();
			osd.midScreenMessage = HostParts.Text(go, "MidScreenMessage", "");
			osd.midScreenMessage.gameObject.AddComponent<tk2dCameraAnchor>();
			osd.playerIndication = HostParts.Text(go, "PlayerIndication", "");
			osd.playerIndication.gameObject.AddComponent<tk2dCameraAnchor>();
		}).GetComponent<GameGUIOSD>();
	}

	/// <summary>
	/// One indicator for each of the four players (playerId is the player's index).
	/// </summary>
	private static PlayerIndicatorsOverlay playerIndicatorsOverlay()
	{
		return EngineHost.CreatePrefab("PlayerIndicatorsOverlay", go => {
			PlayerIndicatorsOverlay overlay = go.AddComponent<PlayerIndicatorsOverlay>();
			overlay.playerIndicators = new List<PlayerIndicator>();
			for (int i = 0; i < 4; i++) {
				GameObject child = HostParts.Child(go, "PlayerIndicator" + (i + 1));
				PlayerIndicator indicator = child.AddComponent<PlayerIndicator>();
				indicator.indicator = HostParts.Sprite(child, "Indicator");
				indicator.playerId = i;
				overlay.playerIndicators.Add(indicator);
			}
		}).GetComponent<PlayerIndicatorsOverlay>();
	}

	/// <summary>
	/// One crosshair for each of the four players; the crosshair opens over 17 frames.
	/// </summary>
	private static PlayerCrossHairsOverlay playerCrossHairsOverlay()
	{
		return EngineHost.CreatePrefab("PlayerCrossHairsOverlay", go => {
			PlayerCrossHairsOverlay overlay = go.AddComponent<PlayerCrossHairsOverlay>();
			overlay.playerCrossHairs = new List<PlayerCrossHair>();
			for (int i = 0; i < 4; i++) {
				GameObject child = HostParts.Child(go, "PlayerCrossHair" + (i + 1));
				PlayerCrossHair crossHair = child.AddComponent<PlayerCrossHair>();
				crossHair.playerCrossHair = HostParts.Animator(child, "CrossHair", HostParts.Clip("CrossHair", 17, 30f, tk2dSpriteAnimationClip.WrapMode.Single));
				crossHair.playerId = i;
				overlay.playerCrossHairs.Add(crossHair);
			}
		}).GetComponent<PlayerCrossHairsOverlay>();
	}

	private static SkipVideoIndicator skipVideoIndicator()
	{
		return EngineHost.CreatePrefab("SkipVideoIndicator", go => {
			HostParts.Text(go, "Label", "Skip");
			SkipVideoIndicator indicator = go.AddComponent<SkipVideoIndicator>();
			indicator.escKey = HostParts.Sprite(go, "EscKey");
			indicator.menuButton = HostParts.Sprite(go, "MenuButton");
			indicator.startButton = HostParts.Sprite(go, "StartButton");
			go.AddComponent<tk2dCameraAnchor>();
		}).GetComponent<SkipVideoIndicator>();
	}

	private static ControlsIndicators controlsIndicators()
	{
		return EngineHost.CreatePrefab("ControlsIndicators", go => {
			ControlsIndicators indicators = go.AddComponent<ControlsIndicators>();
			indicators.textMesh = HostParts.Text(go, "Text", "");
		}).GetComponent<ControlsIndicators>();
	}

	/// <summary>
	/// ShowPercentage shows frames 0..49.
	/// </summary>
	private static LoadIcon loadIcon()
	{
		return EngineHost.CreatePrefab("LoadIcon", go => {
			LoadIcon icon = go.AddComponent<LoadIcon>();
			icon.animator = HostParts.Animator(go, "Icon", HostParts.Clip("Load", 50, 30f, tk2dSpriteAnimationClip.WrapMode.Single));
			icon.animator.gameObject.AddComponent<tk2dCameraAnchor>();
		}).GetComponent<LoadIcon>();
	}

	private static HatCollectedOverlay hatCollectedOverlay()
	{
		return EngineHost.CreatePrefab("HatCollectedOverlay", go => {
			HatCollectedOverlay overlay = go.AddComponent<HatCollectedOverlay>();
			overlay.popup = HostParts.Child(go, "Popup");
			overlay.popup.AddComponent<tk2dCameraAnchor>();
			overlay.hat = HostParts.Sprite(overlay.popup, "Hat").gameObject;
			overlay.hatIcon = HostParts.Sprite(overlay.popup, "HatIcon");
			overlay.smallExplosion = HostParts.Animator(overlay.popup, "SmallExplosion", HostParts.Clip("SmallExplosion", 10));
			overlay.shine = HostParts.Animator(go, "Shine", HostParts.Clip("Shine", 10));
		}).GetComponent<HatCollectedOverlay>();
	}

	/// <summary>
	/// A darkening backdrop, the key to leave, and one line (name and check mark) per user.
	/// </summary>
	private static GameInterruptedOverlay gameInterruptedOverlay()
	{
		return EngineHost.CreatePrefab("GameInterruptedOverlay", go => {
			GameObject backdrop = HostParts.Child(go, "Backdrop");
			HostParts.Renderer(backdrop);
			backdrop.AddComponent<FullScreenQuad>();
			HostParts.Text(go, "Message", "Game interrupted");
			GameInterruptedOverlay overlay = go.AddComponent<GameInterruptedOverlay>();
			overlay.deleteButton = HostParts.Sprite(go, "DeleteButton");
			for (int i = 0; i < 4; i++) {
				GameObject user = HostParts.Child(go, "User" + (i + 1), 0f, -0.5f * i);
				HostParts.Text(user, "Name", "");
				HostParts.Sprite(user, "CheckMark");
				user.AddComponent<GameInterruptedOverlayUser>();
			}
		}).GetComponent<GameInterruptedOverlay>();
	}
}
