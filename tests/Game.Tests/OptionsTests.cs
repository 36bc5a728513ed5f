using UnityEngine;
using Xunit;

/// <summary>
/// The options menu changes the volumes, full screen, mouse sensitivity and split keyboard,
/// which are kept in PlayerPrefs and read back by the next start.
/// </summary>
public class OptionsTests : GameTest
{
	private static OptionsMenu optionsMenu { get { return GameHost.gameGUI.optionsMenu; } }

	/// <summary>
	/// Boots the test scene, joins player 1 on the keyboard and opens the options menu through the
	/// pause menu.
	/// </summary>
	private static void bootToOptions()
	{
		GameHost.Boot(LevelOrderManager.LevelOrder.TestScene, Play.LEVEL);
		Assert.True(GameHost.RunUntilLevelStarted());
		Assert.True(GameHost.JoinWithKeyboard());
		GameHost.Tap(KeyCode.Escape);
		MenuKeys.Choose(MenuKeys.Option(GameHost.gameGUI.pauseMenu.menuOptions, MenuOption.Action.ShowOptionsMenu));
		Assert.True(optionsMenu.isActive);
	}

	private static MenuOption option(MenuOption.Action action)
	{
		return MenuKeys.Option(optionsMenu.menuOptions, action);
	}

	/// <summary>
	/// Selects the option and presses each key once.
	/// </summary>
	private static void change(MenuOption.Action action, params KeyCode[] keys)
	{
		MenuKeys.Select(option(action));
		foreach (KeyCode key in keys) {
			GameHost.Tap(key);
		}
	}

	/// <summary>
	/// The frame that the option's setting shows.
	/// </summary>
	private static int shownFrame(MenuOption.Action action)
	{
		// The frame follows the value: volume 0.8 shows 4, 0.6 shows 3 and 0 shows 0, one frame
		// per 0.2; sensitivity 0.6 shows 6.
		return option(action).animator.Sprite.spriteId;
	}

	[Fact]
	public void SettingsAreKeptAndReadBackAfterAFreshBoot()
	{
		bootToOptions();
		change(MenuOption.Action.MusicVolume, KeyCode.A);
		change(MenuOption.Action.SFXVolume, KeyCode.LeftArrow, KeyCode.LeftArrow);
		change(MenuOption.Action.ToggleFullscreen, KeyCode.D);
		change(MenuOption.Action.MouseSensitivity, KeyCode.RightArrow);
		change(MenuOption.Action.UseSplitKeyboard, KeyCode.A);
		Assert.Equal(0.8f, ObjectPool.musicManager.volume, 3);
		Assert.Equal(0.6f, ObjectPool.soundManager.volume, 3);
		Assert.True(Screen.fullScreen);
		Assert.Equal(0.6f, Controls.MouseSensitivity, 3);
		Assert.False(Controls.GlobalUseSplitKeyboard);
		Assert.Equal(4, shownFrame(MenuOption.Action.MusicVolume));
		Assert.Equal(1, shownFrame(MenuOption.Action.UseSplitKeyboard));
		// Turning split keyboard off drops controller 1, the keyboard's second half, only after a
		// couple of frames.
		EngineHost.RunFrames(2);
		Assert.False(GameHost.controllerManager.controllers[1].isConnected);

		// Back returns to the pause menu on the options entry.
		change(MenuOption.Action.Back, KeyCode.Space);
		Assert.False(optionsMenu.isActive);
		Assert.True(GameHost.gameGUI.pauseMenu.isActive);
		// The pause menu's selection is checked after a second of running, not straight after
		// Back.
		EngineHost.RunSeconds(1f);
		Assert.True(MenuKeys.IsSelected(MenuKeys.Option(GameHost.gameGUI.pauseMenu.menuOptions, MenuOption.Action.ShowOptionsMenu)));

		// Overwrite the live values so the next boot has to read them back from PlayerPrefs.
		Controls.GlobalUseSplitKeyboard = true;
		Controls.MouseSensitivity = 0.5f;
		bootToOptions();
		Assert.Equal(0.8f, ObjectPool.musicManager.volume, 3);
		Assert.Equal(0.6f, ObjectPool.soundManager.volume, 3);
		Assert.True(Screen.fullScreen);
		Assert.Equal(0.6f, Controls.MouseSensitivity, 3);
		Assert.False(Controls.GlobalUseSplitKeyboard);
		Assert.Equal(4, shownFrame(MenuOption.Action.MusicVolume));
		Assert.Equal(3, shownFrame(MenuOption.Action.SFXVolume));
		Assert.Equal(1, shownFrame(MenuOption.Action.ToggleFullscreen));
		Assert.Equal(6, shownFrame(MenuOption.Action.MouseSensitivity));
		Assert.Equal(1, shownFrame(MenuOption.Action.UseSplitKeyboard));
	}

	[Fact]
	public void ArrowsStopAtTheEndsAndConfirmingWrapsAround()
	{
		bootToOptions();
		change(MenuOption.Action.MusicVolume, KeyCode.D);
		Assert.Equal(1f, ObjectPool.musicManager.volume, 3);
		GameHost.Tap(KeyCode.Space);
		Assert.Equal(0f, ObjectPool.musicManager.volume, 3);
		Assert.Equal(0, shownFrame(MenuOption.Action.MusicVolume));
		GameHost.Tap(KeyCode.A);
		Assert.Equal(0f, ObjectPool.musicManager.volume, 3);

		// A held key repeats.
		MenuKeys.Select(option(MenuOption.Action.MouseSensitivity));
		EngineHost.SetKey(KeyCode.D, true);
		// After 0.3 s the hold has given one step, to 0.6; the next 0.7 s repeat three more, to
		// 0.9.
		EngineHost.RunSeconds(0.3f);
		Assert.Equal(0.6f, Controls.MouseSensitivity, 3);
		EngineHost.RunSeconds(0.7f);
		EngineHost.SetKey(KeyCode.D, false);
		Assert.Equal(0.9f, Controls.MouseSensitivity, 3);
		// Confirming at 0.9 wraps to 0.1, not 0, and left cannot go below it.
		GameHost.Tap(KeyCode.Space);
		Assert.Equal(0.1f, Controls.MouseSensitivity, 3);
		GameHost.Tap(KeyCode.A);
		Assert.Equal(0.1f, Controls.MouseSensitivity, 3);
		// The fallback of 0 makes this fail unless the value was already written to PlayerPrefs.
		Assert.Equal(0.1f, PlayerPrefs.GetFloat("MouseSensitivity", 0f), 3);

		// Left only turns the switches off, right only on.
		change(MenuOption.Action.ToggleFullscreen, KeyCode.A);
		Assert.False(Screen.fullScreen);
		GameHost.Tap(KeyCode.D);
		GameHost.Tap(KeyCode.D);
		Assert.True(Screen.fullScreen);
		GameHost.Tap(KeyCode.Space);
		Assert.False(Screen.fullScreen);
	}
}
