using UnityEngine;
using Xunit;
using Pads = tinyAPI.Controllers;

/// <summary>
/// The menu button pauses, and each option of the pause menu does what it says.
/// </summary>
public class PauseMenuTests : GameTest
{
	private static PauseMenu pauseMenu { get { return GameHost.gameGUI.pauseMenu; } }

	private static void bootAndJoin(LevelOrderManager.LevelOrder levelOrder = LevelOrderManager.LevelOrder.TestScene, string startLevelName = null)
	{
		GameHost.Boot(levelOrder, startLevelName);
		Assert.True(GameHost.RunUntilLevelStarted());
		Assert.True(GameHost.JoinWithKeyboard());
		EngineHost.RunSeconds(0.6f);
	}

	/// <summary>
	/// Opens the pause menu with Escape and confirms the option with Space.
	/// </summary>
	private static void choose(MenuOption.Action action)
	{
		GameHost.Tap(KeyCode.Escape);
		MenuKeys.Choose(MenuKeys.Option(pauseMenu.menuOptions, action));
	}

	[Fact]
	public void EscapePausesAndResumeGoesOn()
	{
		bootAndJoin();
		GameHost.Tap(KeyCode.Escape);
		Assert.True(pauseMenu.isActive);
		Assert.True(GameHost.pauseManager.isPaused(PauseManager.PauseType.User));
		// Time eases to a stop over half a second.
		Assert.InRange(Time.timeScale, 0.01f, 0.99f);
		EngineHost.RunSeconds(0.5f);
		Assert.Equal(0f, Time.timeScale);

		// The menu opens on Resume. The Space that picks it does not reach the hero afterwards.
		MenuOption resume = MenuKeys.Option(pauseMenu.menuOptions, MenuOption.Action.Resume);
		EngineHost.RunSeconds(1f);
		Assert.True(MenuKeys.IsSelected(resume));
		Hero hero = GameHost.playerManager.joinedPlayers[0].hero;
		Assert.True(hero.isGrounded);
		GameHost.Tap(KeyCode.Space);
		Assert.False(pauseMenu.isActive);
		Assert.False(EngineHost.RunUntil(() => !hero.isGrounded, 60));
		Assert.False(GameHost.pauseManager.isPaused());
		Assert.Equal(1f, Time.timeScale);

		// Escape closes the menu it opened.
		GameHost.Tap(KeyCode.Escape);
		Assert.True(pauseMenu.isActive);
		GameHost.Tap(KeyCode.Escape);
		Assert.False(pauseMenu.isActive);
	}

	[Fact]
	public void RestartAndSelectLevelLoadTheirLevels()
	{
		bootAndJoin(LevelOrderManager.LevelOrder.Story, GameHost.STORY_LEVELS[8]);
		Player player = GameHost.playerManager.joinedPlayers[0];
		player.user.progress.UnlockAllLevelsAndHats(player);
		Level level = GameHost.currentLevel;

		choose(MenuOption.Action.Restart);
		Assert.True(GameHost.RunUntilLevelStarted(level));
		Assert.Equal(GameHost.STORY_LEVELS[8], GameHost.currentLevelName);
		Assert.False(pauseMenu.isActive);

		level = GameHost.currentLevel;
		choose(MenuOption.Action.GoToLevelSelect);
		Assert.True(GameHost.RunUntilLevelStarted(level));
		Assert.Equal(GameHost.HUB_LEVEL, GameHost.currentLevelName);

		// There is no level select in the hub itself.
		GameHost.Tap(KeyCode.Escape);
		EngineHost.RunSeconds(1f);
		Assert.False(MenuKeys.IsShown(MenuKeys.Option(pauseMenu.menuOptions, MenuOption.Action.GoToLevelSelect)));
		Assert.True(MenuKeys.IsShown(MenuKeys.Option(pauseMenu.menuOptions, MenuOption.Action.Restart)));
	}

	[Fact]
	public void OptionsHatsAndCommunityLevelsOpenTheirMenusAndComeBack()
	{
		bootAndJoin();
		GameGUI gui = GameHost.gameGUI;
		GameMenu[] subMenus = new GameMenu[] { gui.optionsMenu, gui.hatsMenu, gui.userGeneratedLevelsMainMenu };
		MenuOption.Action[] actions = new MenuOption.Action[] { MenuOption.Action.ShowOptionsMenu, MenuOption.Action.ShowHatsMenu, MenuOption.Action.ShowUserGeneratedLevels };
		for (int i = 0; i < actions.Length; i++) {
			choose(actions[i]);
			Assert.True(subMenus[i].isActive);
			Assert.False(pauseMenu.isActive);
			Assert.True(GameHost.pauseManager.isPaused(PauseManager.PauseType.User));
			GameHost.Tap(KeyCode.Escape);
			Assert.False(subMenus[i].isActive);
			Assert.True(pauseMenu.isActive);
			GameHost.Tap(KeyCode.Escape);
			Assert.False(pauseMenu.isActive);
		}

		// The mouse picks options too: pointing at one selects it, a click opens it.
		GameHost.Tap(KeyCode.Escape);
		EngineHost.RunSeconds(1f);
		MenuOption options = MenuKeys.Option(pauseMenu.menuOptions, MenuOption.Action.ShowOptionsMenu);
		EngineHost.SetMousePosition(gui.camera.WorldToScreenPoint(options.transform.position));
		EngineHost.RunSeconds(0.5f);
		Assert.True(MenuKeys.IsSelected(options));
		EngineHost.SetMouseButton(0, true);
		EngineHost.RunFrames(3);
		EngineHost.SetMouseButton(0, false);
		EngineHost.RunFrames(3);
		Assert.True(gui.optionsMenu.isActive);
	}

	[Fact]
	public void BackToTheEditorIsOfferedOnlyWhilePlayTesting()
	{
		bootAndJoin(LevelOrderManager.LevelOrder.Story, GameHost.HUB_LEVEL);
		GameHost.Tap(KeyCode.Escape);
		EngineHost.RunSeconds(1f);
		MenuOption toEditor = MenuKeys.Option(pauseMenu.menuOptions, MenuOption.Action.GoToLevelCreator);
		Assert.False(MenuKeys.IsShown(toEditor));
		GameHost.Tap(KeyCode.Escape);

		Level level = GameHost.currentLevel;
		LevelData levelData = new LevelData();
		levelData.playTesting = true;
		GameHost.sceneManager.GoToUserLevel(levelData, SceneManager.TransitionEffect.HardCut);
		Assert.True(GameHost.RunUntilLevelStarted(level));
		level = GameHost.currentLevel;
		choose(MenuOption.Action.GoToLevelCreator);
		Assert.True(GameHost.RunUntilLevelStarted(level));
		Assert.Equal(GameHost.USER_LEVEL_CREATOR, GameHost.currentLevelName);

		// In the editor there is no restart, and level select leaves the editor.
		GameHost.Tap(KeyCode.Escape);
		EngineHost.RunSeconds(1f);
		Assert.False(MenuKeys.IsShown(MenuKeys.Option(pauseMenu.menuOptions, MenuOption.Action.Restart)));
		Assert.Equal("Resume editing", MenuKeys.Option(pauseMenu.menuOptions, MenuOption.Action.Resume).label);
		Assert.Equal("Exit editor", MenuKeys.Option(pauseMenu.menuOptions, MenuOption.Action.GoToLevelSelect).label);
	}

	[Fact]
	public void QuitEndsTheGameButADemoStartsOver()
	{
		bootAndJoin();
		choose(MenuOption.Action.Quit);
		Assert.True(EngineHost.quitRequested);

		bootAndJoin(LevelOrderManager.LevelOrder.Demo, GameHost.DEMO_LEVELS[2]);
		GameHost.Tap(KeyCode.Escape);
		EngineHost.RunSeconds(1f);
		Assert.False(MenuKeys.IsShown(MenuKeys.Option(pauseMenu.menuOptions, MenuOption.Action.ShowUserGeneratedLevels)));
		GameHost.Tap(KeyCode.Escape);
		Level level = GameHost.currentLevel;
		choose(MenuOption.Action.Quit);
		Assert.True(GameHost.RunUntilLevelStarted(level));
		Assert.False(EngineHost.quitRequested);
		Assert.Equal(GameHost.DEMO_LEVELS[0], GameHost.currentLevelName);
		Assert.Empty(GameHost.playerManager.joinedPlayers);
	}

	[Fact]
	public void QuitSavesTheStatsAndTheLastSettingForTheNextStart()
	{
		Player player = Play.BootAndJoin(LevelOrderManager.LevelOrder.TestScene);
		// Beam fuel is only saved on quitting, and Fullscreen is the last setting changed.
		EngineHost.SetMouseButton(0, true);
		EngineHost.RunSeconds(2f);
		EngineHost.SetMouseButton(0, false);
		choose(MenuOption.Action.ShowOptionsMenu);
		MenuKeys.Select(MenuKeys.Option(GameHost.gameGUI.optionsMenu.menuOptions, MenuOption.Action.ToggleFullscreen));
		GameHost.Tap(KeyCode.D);
		GameHost.Tap(KeyCode.Escape);
		using (LogCapture log = new LogCapture()) {
			MenuKeys.Choose(MenuKeys.Option(pauseMenu.menuOptions, MenuOption.Action.Quit));
			Assert.True(EngineHost.quitRequested);
			Assert.Equal(0, log.Count("Warning: Error saving stats"));
		}

		player = Play.BootAndJoin(LevelOrderManager.LevelOrder.TestScene);
		Assert.InRange(player.user.progress.totalBeamFuelUsed, 1.9f, 2.1f);
		Assert.True(Screen.fullScreen);
	}

	[Fact]
	public void LosingFocusOpensTheMenuForPlayerOne()
	{
		// Nobody has joined yet, and the sign-in prompt holds the pause: neither focus nor the
		// menu button opens the menu.
		GameHost.Boot(LevelOrderManager.LevelOrder.TestScene, Play.LEVEL);
		Assert.True(GameHost.RunUntilLevelStarted());
		EngineHost.SetFocus(false);
		EngineHost.RunFrames(2);
		Assert.False(pauseMenu.isActive);
		EngineHost.SetFocus(true);
		GameHost.Tap(KeyCode.Escape);
		Assert.False(pauseMenu.isActive);

		Pads.Plug(1, 555);
		Assert.True(PadInput.Join(1));
		Assert.True(GameHost.JoinWithKeyboard());
		EngineHost.RunSeconds(0.6f);
		EngineHost.SetFocus(false);
		EngineHost.RunFrames(2);
		Assert.True(pauseMenu.isActive);
		Assert.True(GameHost.pauseManager.isPaused(PauseManager.PauseType.User));
		Assert.Equal("P1 - 555", MenuKeys.Option(pauseMenu.menuOptions, MenuOption.Action.RequestUserSignIn).label);
	}

	[Fact]
	public void OnlyAJoinedPadDrivesTheMenu()
	{
		bootAndJoin();
		Pads.Plug(1, 555);
		Pads.Plug(2, 556);
		Assert.True(PadInput.Join(1));
		Player padPlayer = GameHost.playerManager.joinedPlayers[1];
		EngineHost.RunSeconds(0.6f);

		// A pad nobody joined with neither opens nor drives the menu.
		PadInput.Tap(2, Pads.XboxButton.Start);
		Assert.False(pauseMenu.isActive);
		PadInput.Tap(1, Pads.XboxButton.Start);
		Assert.True(pauseMenu.isActive);
		Assert.Equal("P2 - " + padPlayer.user.niceName, MenuKeys.Option(pauseMenu.menuOptions, MenuOption.Action.RequestUserSignIn).label);
		PadInput.Tap(2, Pads.XboxButton.B);
		Assert.True(pauseMenu.isActive);
		PadInput.Tap(1, Pads.XboxButton.B);
		Assert.False(pauseMenu.isActive);
	}

	[Fact]
	public void ThePlayerRowSwitchesOwnerRemovesAPlayerAndOpensTheHats()
	{
		bootAndJoin();
		GameHost.Tap(KeyCode.Return);
		Assert.True(EngineHost.RunUntil(() => GameHost.playerManager.joinedPlayers.Count == 2, 60));
		Player second = GameHost.playerManager.joinedPlayers[1];
		EngineHost.RunSeconds(0.6f);
		GameHost.Tap(KeyCode.Escape);
		MenuOption playerRow = MenuKeys.Option(pauseMenu.menuOptions, MenuOption.Action.RequestUserSignIn);
		MenuKeys.Select(playerRow);
		Assert.StartsWith("P1 - ", playerRow.label);
		GameHost.Tap(KeyCode.D);
		Assert.Equal("P2 - " + second.user.niceName, playerRow.label);

		// X removes the player the menu is for, but never the last one.
		GameHost.Tap(KeyCode.X);
		Assert.False(second.isJoined);
		Assert.Equal(GameHost.playerManager.joinedPlayers[0].user.niceName, playerRow.label);
		GameHost.Tap(KeyCode.X);
		Assert.Single(GameHost.playerManager.joinedPlayers);

		GameHost.Tap(KeyCode.H);
		Assert.True(GameHost.gameGUI.hatsMenu.isActive);
	}

	[Fact]
	public void TheSteamOverlayHoldsAConstrainedPause()
	{
		bootAndJoin();
		Steamworks.SteamFriends.ActivateGameOverlayToWebPage("http://example.invalid/");
		Assert.True(EngineHost.RunUntil(() => GameHost.pauseManager.isPaused(PauseManager.PauseType.Constrained), 10));
		Assert.False(pauseMenu.isActive);
		// The overlay closes again on the next Steam callback run.
		Assert.True(EngineHost.RunUntil(() => !GameHost.pauseManager.isPaused(), 10));
		EngineHost.RunSeconds(0.6f);
		Assert.Equal(1f, Time.timeScale);
	}
}

/// <summary>
/// Picks menu options with the keys a player presses; an option's look tells what the menu does
/// with it (a selected option is enlarged, a shown one is visible).
/// </summary>
internal static class MenuKeys
{
	public static MenuOption Option(MenuOption[] options, MenuOption.Action action)
	{
		return System.Array.Find(options, option => option.action == action);
	}

	public static bool IsSelected(MenuOption option)
	{
		return option.transform.localScale.x > 1.1f;
	}

	public static bool IsShown(MenuOption option)
	{
		return option.GetComponentInChildren<tk2dTextMesh>().color.a > 0f;
	}

	/// <summary>
	/// Once the menu has faded in, presses S (down), then W (up), until the option is selected.
	/// </summary>
	public static void Select(MenuOption option)
	{
		EngineHost.RunSeconds(1f);
		for (int i = 0; i < 12 && !IsSelected(option); i++) {
			GameHost.Tap(KeyCode.S);
			EngineHost.RunFrames(6);
		}
		for (int i = 0; i < 12 && !IsSelected(option); i++) {
			GameHost.Tap(KeyCode.W);
			EngineHost.RunFrames(6);
		}
		Assert.True(IsSelected(option), option.action + " can't be selected");
	}

	public static void Choose(MenuOption option)
	{
		Select(option);
		GameHost.Tap(KeyCode.Space);
	}
}
