using System;
using UnityEngine;
using Xunit;
using Pads = tinyAPI.Controllers;

/// <summary>
/// The cheat buttons (pad combos with X and Y held) and the debug overlay's pages work only
/// with cheats enabled.
/// </summary>
public class DebugOverlayTests : GameTest
{
	private static readonly Pads.XboxButton[] XY = { Pads.XboxButton.X, Pads.XboxButton.Y };
	private static readonly Pads.XboxButton[] XYA = { Pads.XboxButton.X, Pads.XboxButton.Y, Pads.XboxButton.A };
	private static readonly Pads.XboxButton[] XYAB = { Pads.XboxButton.X, Pads.XboxButton.Y, Pads.XboxButton.A, Pads.XboxButton.B };

	/// <summary>
	/// Boots a debug build (the engine's reset clears the flag, so it is set again right after it)
	/// or a release build, and joins a player on each pad: the sign-in pause holds their presses.
	/// </summary>
	private static void boot(bool debugBuild, int pads, LevelOrderManager.LevelOrder levelOrder = LevelOrderManager.LevelOrder.TestScene)
	{
		Action debug = () => EngineHost.isDebugBuild = debugBuild;
		EngineHost.onReset += debug;
		try {
			GameHost.Boot(levelOrder, levelOrder == LevelOrderManager.LevelOrder.TestScene ? Play.LEVEL : null);
		} finally {
			EngineHost.onReset -= debug;
		}
		Assert.True(GameHost.RunUntilLevelStarted());
		for (int pad = 1; pad <= pads; pad++) {
			Pads.Plug(pad, (ulong)(100 + pad));
			Assert.True(PadInput.Join(pad));
		}
		Assert.True(EngineHost.RunUntil(() => !GameHost.pauseManager.isPaused(), 60));
	}

	/// <summary>
	/// The hero cheats are the heroes' buttons: they work once the heroes have appeared.
	/// </summary>
	private static void waitForHeroes()
	{
		Assert.True(EngineHost.RunUntil(() => GameHost.playerManager.joinedPlayers.TrueForAll(
			player => player.hero != null && player.hero.gameObject.activeInHierarchy), 120));
	}

	/// <summary>
	/// Holds the buttons, then presses one more button (or a d-pad direction) with them.
	/// </summary>
	private static void combo(int pad, Pads.XboxButton[] held, Pads.XboxButton button)
	{
		comboWith(pad, held, () => Pads.SetButton(button, pad, true), () => Pads.SetButton(button, pad, false));
	}

	private static void combo(int pad, Pads.XboxButton[] held, Pads.XboxDPad direction)
	{
		comboWith(pad, held, () => Pads.SetDPad(direction, pad, true), () => Pads.SetDPad(direction, pad, false));
	}

	private static void comboWith(int pad, Pads.XboxButton[] held, Action press, Action release)
	{
		foreach (Pads.XboxButton button in held) {
			Pads.SetButton(button, pad, true);
		}
		EngineHost.RunFrames(2);
		press();
		EngineHost.RunFrames(3);
		release();
		EngineHost.RunFrames(2);
		foreach (Pads.XboxButton button in held) {
			Pads.SetButton(button, pad, false);
		}
		EngineHost.RunFrames(3);
	}

	[Fact]
	public void CheatButtonsUnlockWipeAndToggleInADebugBuild()
	{
		boot(true, 1);
		waitForHeroes();
		Assert.True(GameHost.gameManager.cheatingControlsEnabled);
		UserProgress progress = GameHost.playerManager.joinedPlayers[0].user.progress;
		Assert.Equal(0f, progress.gameProgress);

		combo(1, XYAB, Pads.XboxButton.RB);
		Assert.Equal(1f, progress.gameProgress);
		Assert.True(progress.LevelCompleted(Play.LEVEL));
		Assert.True(progress.HatCollected(HatsManager.MAX_HAT_NUM));
		EngineHost.RunFrames(2);
		Assert.True(unlocked("That was it."));

		combo(1, XYAB, Pads.XboxButton.LB);
		Assert.Equal(0f, progress.gameProgress);
		Assert.False(progress.LevelCompleted(Play.LEVEL));
		Assert.False(unlocked("That was it."));

		SceneManager sceneManager = GameHost.sceneManager;
		bool turbo = sceneManager.turboLoadEnabled;
		bool preload = sceneManager.preloadLevelsEnabled;
		combo(1, XYA, Pads.XboxDPad.Left);
		combo(1, XYA, Pads.XboxDPad.Right);
		combo(1, XYAB, Pads.XboxDPad.Right);
		Assert.Equal(!turbo, sceneManager.turboLoadEnabled);
		Assert.Equal(!preload, sceneManager.preloadLevelsEnabled);
		Assert.True(sceneManager.autoNextSceneEnabled);

		// The zoom keys step the camera's size.
		GameCam gameCam = UnityEngine.Object.FindObjectOfType<GameCam>();
		float zoom = gameCam.zoom;
		GameHost.Tap(KeyCode.Equals);
		Assert.Equal(zoom + 0.25f, gameCam.zoom, 3);
		GameHost.Tap(KeyCode.Minus);
		Assert.Equal(zoom, gameCam.zoom, 3);
	}

	[Fact]
	public void SuicideAndKillOthersKillTheRightHeroes()
	{
		boot(true, 2);
		waitForHeroes();
		Hero first = GameHost.playerManager.joinedPlayers[0].hero;
		Hero second = GameHost.playerManager.joinedPlayers[1].hero;
		combo(2, XYAB, Pads.XboxButton.Start);
		Assert.True(first.isDying);
		Assert.False(second.isDying);
		combo(2, XYAB, Pads.XboxButton.Back);
		Assert.True(second.isDying);
	}

	[Fact]
	public void LevelCheatsGoToTheNextAndPreviousLevelAndStartOver()
	{
		boot(true, 1, LevelOrderManager.LevelOrder.Story);
		Level level = GameHost.currentLevel;
		combo(1, XY, Pads.XboxDPad.Right);
		Assert.True(GameHost.RunUntilLevelStarted(level));
		Assert.Equal(GameHost.STORY_LEVELS[1], GameHost.currentLevelName);
		level = GameHost.currentLevel;
		combo(1, XY, Pads.XboxDPad.Left);
		Assert.True(GameHost.RunUntilLevelStarted(level));
		Assert.Equal(GameHost.STORY_LEVELS[0], GameHost.currentLevelName);

		// Reset starts the game over: the first level, waiting for players to sign in.
		level = GameHost.currentLevel;
		combo(1, XY, Pads.XboxDPad.Right);
		Assert.True(GameHost.RunUntilLevelStarted(level));
		level = GameHost.currentLevel;
		combo(1, new Pads.XboxButton[] { Pads.XboxButton.X, Pads.XboxButton.Y, Pads.XboxButton.B }, Pads.XboxButton.Back);
		Assert.True(GameHost.RunUntilLevelStarted(level));
		Assert.Equal(GameHost.STORY_LEVELS[0], GameHost.currentLevelName);
		Assert.Empty(GameHost.playerManager.joinedPlayers);
		Assert.True(EngineHost.RunUntil(() => GameHost.pauseManager.isPaused(PauseManager.PauseType.Dialog), 60));
	}

	[Fact]
	public void DebugPagesStepBothWaysAndWrapThroughHidden()
	{
		boot(true, 1);
		DebugOverlay overlay = ObjectPool.debugOverlay;
		// A debug build opens on the log page; the last four pages lead to the hidden one.
		Assert.True(overlay.enabled);
		for (int i = 0; i < 4; i++) {
			combo(1, XYA, Pads.XboxDPad.Up);
			Assert.True(overlay.enabled);
		}
		combo(1, XYA, Pads.XboxDPad.Up);
		Assert.False(overlay.enabled);
		combo(1, XYA, Pads.XboxDPad.Down);
		Assert.True(overlay.enabled);
		combo(1, XYA, Pads.XboxDPad.Up);
		Assert.False(overlay.enabled);
		combo(1, XYA, Pads.XboxDPad.Up);
		Assert.True(overlay.enabled);
	}

	[Fact]
	public void ThePagesWriteTheCheatChartAndTheProgress()
	{
		boot(true, 1);
		waitForHeroes();
		// Down from the log page: Controllers, Textures, MaterialLeaks, Materials, ControllerInput, Controls.
		for (int i = 0; i < 6; i++) {
			combo(1, XYA, Pads.XboxDPad.Down);
		}
		Assert.Contains(GUI.labels, text => text.Contains("Progress unlock\t( X + Y + A + B + Right-bumper )"));
		// Nine up, through Log, to Progress.
		for (int i = 0; i < 9; i++) {
			combo(1, XYA, Pads.XboxDPad.Up);
		}
		Assert.Contains(GUI.labels, text => text.Contains("game progress: 0% (levels: 0% , hats: 0%)"));
		combo(1, XYAB, Pads.XboxButton.RB);
		Assert.Contains(GUI.labels, text => text.Contains("game progress: 100% (levels: 100% , hats: 100%)")
			&& text.Contains("completed: True") && text.Contains("World 10: 010,"));
	}

	[Fact]
	public void WithCheatsOffTheCheatButtonsDoNothing()
	{
		boot(false, 1);
		waitForHeroes();
		GameManager gameManager = GameHost.gameManager;
		DebugOverlay overlay = ObjectPool.debugOverlay;
		UserProgress progress = GameHost.playerManager.joinedPlayers[0].user.progress;
		Assert.False(gameManager.cheatingControlsEnabled);
		Assert.False(overlay.enabled);

		combo(1, XYAB, Pads.XboxButton.RB);
		combo(1, XYAB, Pads.XboxDPad.Right);
		combo(1, XYA, Pads.XboxDPad.Up);
		combo(1, XYAB, Pads.XboxButton.Back);
		float zoom = UnityEngine.Object.FindObjectOfType<GameCam>().zoom;
		GameHost.Tap(KeyCode.Equals);
		Assert.Equal(zoom, UnityEngine.Object.FindObjectOfType<GameCam>().zoom);
		Assert.Equal(0f, progress.gameProgress);
		Assert.False(GameHost.sceneManager.autoNextSceneEnabled);
		Assert.False(overlay.enabled);
		Assert.False(GameHost.playerManager.joinedPlayers[0].hero.isDying);

		// Left and right bumper with Back toggle the cheats only where the cheats mode allows it.
		Pads.XboxButton[] bumpers = { Pads.XboxButton.LB, Pads.XboxButton.RB };
		combo(1, bumpers, Pads.XboxButton.Back);
		Assert.False(gameManager.cheatingControlsEnabled);
		gameManager.cheatsMode = GameManager.cheatsModeType.CONTROLS;
		combo(1, bumpers, Pads.XboxButton.Back);
		Assert.True(gameManager.cheatingControlsEnabled);
		combo(1, XYAB, Pads.XboxButton.RB);
		Assert.Equal(1f, progress.gameProgress);
	}
}
