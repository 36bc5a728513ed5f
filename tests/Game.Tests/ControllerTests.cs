using UnityEngine;
using Xunit;
using Pads = tinyAPI.Controllers;

/// <summary>
/// A key or pad press joins a player, a lost controller pauses the game until one signs in.
/// </summary>
public class ControllerTests : GameTest
{
	private const ulong PAD_USER = 555;

	[Fact]
	public void SpaceJoinsTheFirstPlayerAtTheSignInPrompt()
	{
		GameHost.Boot(LevelOrderManager.LevelOrder.TestScene, Play.LEVEL);
		Assert.True(GameHost.RunUntilLevelStarted());
		EngineHost.RunSeconds(0.5f);
		GameGUIOSD osd = GameHost.gameGUI.OSD;
		Assert.Equal("Press Space to start", osd.midScreenMessage.text);
		Assert.True(GameHost.pauseManager.isPaused(PauseManager.PauseType.Dialog));
		Assert.Equal(0f, Time.timeScale);

		Assert.True(GameHost.JoinWithKeyboard());
		EngineHost.RunSeconds(0.6f);
		Player player = GameHost.playerManager.joinedPlayers[0];
		Assert.Same(GameHost.playerManager.players[0], player);
		Assert.Equal("Keyboard 1", player.controller.name);
		// On Steam the keyboard player is the Steam account.
		Assert.Equal(Steamworks.SteamUser.GetSteamID().m_SteamID, player.user.id);
		Assert.NotNull(player.hero);
		Assert.Equal("", osd.midScreenMessage.text);
		Assert.False(GameHost.pauseManager.isPaused());
		Assert.Equal(1f, Time.timeScale);
		Assert.Contains("P1 - " + player.user.niceName, osd.playerIndication.text);
		Assert.Contains("P2 - Press Space to join", osd.playerIndication.text);
	}

	[Fact]
	public void EnterJoinsASecondPlayerOnlyWithTheSplitKeyboard()
	{
		GameHost.Boot(LevelOrderManager.LevelOrder.TestScene, Play.LEVEL);
		Assert.True(GameHost.RunUntilLevelStarted());
		Assert.True(GameHost.JoinWithKeyboard());
		GameHost.Tap(KeyCode.Return);
		Assert.True(EngineHost.RunUntil(() => GameHost.playerManager.joinedPlayers.Count == 2, 60));
		Player second = GameHost.playerManager.joinedPlayers[1];
		Assert.Equal("Keyboard 2", second.controller.name);
		// Steam has one account: it went to the first player.
		Assert.True(second.user.isGuest);
		Assert.True(EngineHost.RunUntil(() => second.hero != null, 60));

		// Without the split keyboard, keyboard 1 has all the keys: Enter joins on it, and there is
		// no second keyboard player.
		PlayerPrefs.SetInt("UseSplitKeyboard", 0);
		PlayerPrefs.Save();
		GameHost.Boot(LevelOrderManager.LevelOrder.TestScene, Play.LEVEL);
		Assert.True(GameHost.RunUntilLevelStarted());
		Assert.False(GameHost.controllerManager.controllers[1].isConnected);
		GameHost.Tap(KeyCode.Return);
		Assert.True(EngineHost.RunUntil(() => GameHost.playerManager.joinedPlayers.Count == 1, 60));
		Assert.Equal("Keyboard 1", GameHost.playerManager.joinedPlayers[0].controller.name);
		GameHost.Tap(KeyCode.Space);
		EngineHost.RunFrames(30);
		Assert.Single(GameHost.playerManager.joinedPlayers);
	}

	[Fact]
	public void AClickInPlayLocksTheCursorAndEscapeFreesIt()
	{
		GameHost.Boot(LevelOrderManager.LevelOrder.TestScene, Play.LEVEL);
		Assert.True(GameHost.RunUntilLevelStarted());
		Assert.True(GameHost.JoinWithKeyboard());
		EngineHost.RunSeconds(0.6f);
		GameHost.Click(3);
		Assert.True(Screen.lockCursor);
		Assert.True(GameHost.controllerManager.cursorLocked);

		GameHost.Tap(KeyCode.Escape);
		Assert.True(GameHost.gameGUI.pauseMenu.isActive);
		Assert.False(Screen.lockCursor);
		GameHost.Click(3);
		Assert.False(Screen.lockCursor);
		GameHost.Tap(KeyCode.Escape);
		EngineHost.RunSeconds(0.6f);
		GameHost.Click(3);
		Assert.True(Screen.lockCursor);
	}

	[Fact]
	public void APadButtonJoinsWithTheUserSignedInOnThePad()
	{
		GameHost.Boot(LevelOrderManager.LevelOrder.TestScene, Play.LEVEL);
		Assert.True(GameHost.RunUntilLevelStarted());
		Pads.Plug(1, PAD_USER);
		EngineHost.RunFrames(2);
		Assert.Contains("or Space to start", GameHost.gameGUI.OSD.midScreenMessage.text);

		Assert.True(PadInput.Join(1));
		Player player = GameHost.playerManager.joinedPlayers[0];
		Assert.Equal("Gamepad 1", player.controller.name);
		Assert.Equal(PAD_USER, player.user.id);

		// A keyboard player joining now is a guest: the pad's user holds the one Steam sign-in.
		Assert.True(GameHost.JoinWithKeyboard());
		Assert.True(GameHost.playerManager.joinedPlayers[1].user.isGuest);
	}

	[Fact]
	public void TheLastPlayersLostPadPausesUntilAControllerSignsIn()
	{
		GameHost.Boot(LevelOrderManager.LevelOrder.TestScene, Play.LEVEL);
		Assert.True(GameHost.RunUntilLevelStarted());
		Pads.Plug(1, PAD_USER);
		Assert.True(PadInput.Join(1));
		Player player = GameHost.playerManager.joinedPlayers[0];
		EngineHost.RunSeconds(0.6f);

		Pads.Unplug(1);
		EngineHost.RunSeconds(0.6f);
		Assert.True(player.isJoined);
		Assert.False(player.isPaired);
		Assert.True(GameHost.pauseManager.isPaused(PauseManager.PauseType.Dialog));
		Assert.Equal(0f, Time.timeScale);
		Assert.StartsWith("Player 1 lost controller!\n", GameHost.gameGUI.OSD.midScreenMessage.text);
		Assert.EndsWith("to continue", GameHost.gameGUI.OSD.midScreenMessage.text);

		// The pad signs in again once it is back (sign-in waits 2 s after a sign-out).
		Pads.Plug(1, PAD_USER);
		EngineHost.RunSeconds(2f);
		PadInput.Tap(1, Pads.XboxButton.A);
		EngineHost.RunSeconds(0.6f);
		Assert.Equal("Gamepad 1", player.controller.name);
		Assert.Equal(PAD_USER, player.user.id);
		Assert.Equal("", GameHost.gameGUI.OSD.midScreenMessage.text);
		Assert.False(GameHost.pauseManager.isPaused());
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void ALostPadInterruptsTheLevelThatOnlyItsUserUnlocked()
	{
		GameHost.Boot(LevelOrderManager.LevelOrder.Story, GameHost.STORY_LEVELS[8]);
		Assert.True(GameHost.RunUntilLevelStarted());
		Level level = GameHost.currentLevel;
		Pads.Plug(1, PAD_USER);
		Assert.True(PadInput.Join(1));
		Player padPlayer = GameHost.playerManager.joinedPlayers[0];
		padPlayer.user.progress.UnlockAllLevelsAndHats(padPlayer);
		Assert.True(GameHost.JoinWithKeyboard());
		EngineHost.RunSeconds(2f);
		GameInterruptedOverlay overlay = GameHost.gameGUI.gameInterruptedOverlay;
		Assert.False(overlay.isShowing);

		// The pad's player leaves; the guest left behind has not unlocked the level.
		Pads.Unplug(1);
		Assert.True(EngineHost.RunUntil(() => overlay.isShowing, 120));
		Assert.False(padPlayer.isJoined);
		Assert.True(GameHost.pauseManager.isPaused(PauseManager.PauseType.Level));
		// It lists the users who played the level, checked while they are in the game.
		string rows = "";
		foreach (GameInterruptedOverlayUser row in overlay.GetComponentsInChildren<GameInterruptedOverlayUser>()) {
			rows += row.GetComponentInChildren<tk2dTextMesh>().text + ":" + row.GetComponentInChildren<tk2dSprite>().CurrentSprite.name + " ";
		}
		Assert.Equal(PAD_USER + ":checkmark_off Guest:checkmark_on ", rows);
		EngineHost.RunSeconds(0.6f);
		Assert.Equal(0f, Time.timeScale);

		Pads.Plug(1, PAD_USER);
		EngineHost.RunSeconds(2f);
		Assert.True(PadInput.Join(1));
		Assert.False(overlay.isShowing);
		EngineHost.RunSeconds(2f);
		Assert.False(GameHost.pauseManager.isPaused());
		Assert.Equal(1f, Time.timeScale);
		Assert.Same(level, GameHost.currentLevel);

		// The players left behind may also give up and go to level select (X).
		Pads.Unplug(1);
		Assert.True(EngineHost.RunUntil(() => overlay.isShowing, 120));
		GameHost.Tap(KeyCode.X);
		Assert.True(GameHost.RunUntilLevelStarted(level));
		Assert.Equal(GameHost.HUB_LEVEL, GameHost.currentLevelName);
		Assert.False(overlay.isShowing);
	}
}

/// <summary>
/// Game pad presses, as GameHost.Tap presses keys.
/// </summary>
internal static class PadInput
{
	/// <summary>
	/// Presses the buttons together for 6 frames, then lets them go for as many.
	/// </summary>
	public static void Tap(int pad, params Pads.XboxButton[] buttons)
	{
		foreach (Pads.XboxButton button in buttons) Pads.SetButton(button, pad, true);
		EngineHost.RunFrames(6);
		foreach (Pads.XboxButton button in buttons) Pads.SetButton(button, pad, false);
		EngineHost.RunFrames(6);
	}

	/// <summary>
	/// Presses A on a plugged pad and runs until a player has joined on it.
	/// </summary>
	public static bool Join(int pad, int maxFrames = 60)
	{
		int joined = GameHost.playerManager.joinedPlayers.Count;
		Tap(pad, Pads.XboxButton.A);
		return EngineHost.RunUntil(() => GameHost.playerManager.joinedPlayers.Count > joined, maxFrames);
	}
}
