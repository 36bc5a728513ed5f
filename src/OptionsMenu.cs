/*
 * Drives the options screen where one player adjusts music volume, sound-effect volume, mouse
 * sensitivity, split keyboard and fullscreen. Show reloads the option list, drops the PC-only
 * entries on consoles, and sets each slider's animator frame from the live setting. Left, right
 * and activate input then route the selected option to one of the option helpers. Each helper
 * computes the new value, updates the slider frame and returns the value, which the caller writes
 * back to the music manager, sound manager or Controls. Update keeps the fullscreen toggle's frame
 * in step with the real screen mode while the menu is open.
 */
using System;
using UnityEngine;


public class OptionsMenu : GameMenu
{
	/// <summary>
	/// Full list of options as set up on the component; Show copies it into the working list each
	/// time it opens.
	/// </summary>
	public MenuOption[] menuOptions;
	private MusicManager _musicManager;
	private SoundManager _soundManager;
	/// <summary>
	/// Sound played when a volume changes, so the player hears the new level.
	/// </summary>
	private AudioClip _audioClip;
	/// <summary>
	/// Filled in by Show when a ToggleFullscreen entry is present; stays null on consoles, where
	/// that entry is removed, so Update skips it.
	/// </summary>
	private MenuOption _fullScreenMenuOption;


	public OptionsMenu()
	{
	}


//	Lifecycle Functions
//	------------------------------
	protected override void Awake()
	{
		base.Awake();
		_musicManager = ObjectPool.musicManager;
		_soundManager = ObjectPool.soundManager;
		_audioClip = Resources.Load<AudioClip>("SoundEffects/break");
		getMenuOptions();
	}


	public void Update()
	{
		if(_isActive && _fullScreenMenuOption != null)
		{
			// Re-read every frame so the toggle shows the actual screen mode, not only the value
			// last requested.
			_fullScreenMenuOption.animator.SetFrame(Screen.fullScreen ? 1 : 0);
		}
	}


	private void getMenuOptions()
	{
		_menuOptions = menuOptions;
	}


	public override void Show(Player player, int selectedOption)
	{
		if(!_isActive)
		{
			setCurrentPlayer(player);
			// Restores the full option list before the console removals below, so entries removed
			// on an earlier Show come back.
			getMenuOptions();

			if(tinyAPI.Platform.target.isConsole)
			{
				removeMenuOption(MenuOption.Action.ToggleFullscreen);
				removeMenuOption(MenuOption.Action.MouseSensitivity);
				removeMenuOption(MenuOption.Action.UseSplitKeyboard);
			}

			// initialize slider bars
			for(int i = 0; i < _menuOptions.Length; i++)
			{
				switch(_menuOptions[i].action)
				{
					case MenuOption.Action.MusicVolume:
						// Volume runs 0 to 1 in fifths, mapped to frames 0 to 5; for example 0.6
						// gives frame 3.
						_menuOptions[i].animator.SetFrame(Mathf.RoundToInt(_musicManager.volume * 5.0F));
						break;

					case MenuOption.Action.SFXVolume:
						_menuOptions[i].animator.SetFrame(Mathf.RoundToInt(_soundManager.volume * 5.0F));
						break;

					case MenuOption.Action.UseSplitKeyboard:
						// Frame 0 means split keyboard is on and frame 1 means off, the same
						// mapping optionUseSplitKeyboard uses.
						_menuOptions[i].animator.SetFrame(Controls.GlobalUseSplitKeyboard ? 0 : 1);
						break;

					case MenuOption.Action.MouseSensitivity:
						// Sensitivity is kept between 0.1 and 0.9 in tenths, so the frames used
						// run from 1 to 9.
						_menuOptions[i].animator.SetFrame(Mathf.RoundToInt(Controls.MouseSensitivity * 10.0F));
						break;

					case MenuOption.Action.ToggleFullscreen:
						_fullScreenMenuOption = _menuOptions[i];
						_menuOptions[i].animator.SetFrame(Screen.fullScreen ? 1 : 0);
						break;
				}
			}

			base.Show(_currentPlayer, selectedOption);

		}
	}


	public override void Hide(bool back = true, bool force = false)
	{
		if(_isActive || force)
		{
			base.Hide(back, force);
			// Going back reopens the main menu with the Options entry selected; back is false when
			// another menu takes over.
			if(back)
			{
				_mainMenu.Show(_currentPlayer, MenuOption.Action.ShowOptionsMenu);
			}
		}
	}
//	------------------------------
//	Lifecycle Functions


//	Input functions
//	------------------------------
	protected override void handleMenuLeft(Controller controller)
	{
		if(controllerAllowed(controller))
		{
			base.handleMenuLeft(controller);
			MenuOption menuOption = _menuOptions[_selectedOption];
			switch(menuOption.action)
			{
				case MenuOption.Action.ToggleFullscreen:
					// Left only ever turns fullscreen off, and right only turns it on, so pressing
					// toward the current state does nothing.
					if(Screen.fullScreen)
					{
						optionSetFullscreen(menuOption, false);
					}
					break;

				case MenuOption.Action.MusicVolume:
					// Left and right clamp at the ends; only activation wraps around.
					_musicManager.volume = optionVolume(_musicManager.volume, menuOption, -0.2F, true);
					break;

				case MenuOption.Action.SFXVolume:
					_soundManager.volume = optionVolume(_soundManager.volume, menuOption, -0.2F, true);
					break;

				case MenuOption.Action.MouseSensitivity:
					Controls.MouseSensitivity = optionMouseSensitivity(Controls.MouseSensitivity, menuOption, -0.1F, true);
					break;

				case MenuOption.Action.UseSplitKeyboard:
					// Left can only switch split keyboard off, so the toggle runs just when it is
					// currently on.
					if(Controls.GlobalUseSplitKeyboard)
					{
						Controls.GlobalUseSplitKeyboard = optionUseSplitKeyboard(Controls.GlobalUseSplitKeyboard, menuOption);
					}
					break;
			}
		}
	}


	protected override void handleMenuRight(Controller controller)
	{
		if(controllerAllowed(controller))
		{
			base.handleMenuLeft(controller);
			MenuOption menuOption = _menuOptions[_selectedOption];
			switch(menuOption.action)
			{
				case MenuOption.Action.ToggleFullscreen:
					if(!Screen.fullScreen)
					{
						optionSetFullscreen(menuOption, true);
					}
					break;

				case MenuOption.Action.MusicVolume:
					_musicManager.volume = optionVolume(_musicManager.volume, menuOption, 0.2F, true);
					break;

				case MenuOption.Action.SFXVolume:
					_soundManager.volume = optionVolume(_soundManager.volume, menuOption, 0.2F, true);
					break;

				case MenuOption.Action.MouseSensitivity:
					Controls.MouseSensitivity = optionMouseSensitivity(Controls.MouseSensitivity, menuOption, 0.1F, true);
					break;

				case MenuOption.Action.UseSplitKeyboard:
					if(!Controls.GlobalUseSplitKeyboard)
					{
						Controls.GlobalUseSplitKeyboard = optionUseSplitKeyboard(Controls.GlobalUseSplitKeyboard, menuOption);
					}
					break;
			}
		}
	}


	protected override void activateMenuOption(Controller controller)
	{
		MenuOption menuOption = _menuOptions[_selectedOption];
		switch(menuOption.action)
		{
			case MenuOption.Action.ToggleFullscreen:
				// Activation flips fullscreen whichever mode is current.
				optionSetFullscreen(menuOption, !Screen.fullScreen);
				break;

			case MenuOption.Action.MusicVolume:
				// Passing cap as false makes repeated presses cycle: 0.8, 1.0, then back to 0.
				_musicManager.volume = optionVolume(_musicManager.volume, menuOption, 0.2F, false);
				break;

			case MenuOption.Action.SFXVolume:
				_soundManager.volume = optionVolume(_soundManager.volume, menuOption, 0.2F, false);
				break;

			case MenuOption.Action.UseSplitKeyboard:
				Controls.GlobalUseSplitKeyboard = optionUseSplitKeyboard(Controls.GlobalUseSplitKeyboard, menuOption);
				break;

			case MenuOption.Action.MouseSensitivity:
				Controls.MouseSensitivity = optionMouseSensitivity(Controls.MouseSensitivity, menuOption, 0.1F, false);
				break;

			case MenuOption.Action.Back:
				base.activateMenuOption(controller);
				Hide(true, false);
				break;
		}
	}
//	------------------------------
//	Input functions


//	Options functions
//	------------------------------
	private void optionSetFullscreen(MenuOption menuOption, bool fullScreen)
	{
		Screen.SetResolution(1280, 720, fullScreen);
	}
	//	------------------------------


	private float optionVolume(float volume, MenuOption menuOption, float deltaVolume, bool cap)
	{
		// Snaps the old volume to the nearest fifth before adding the step; for example 0.55
		// rounds to 0.6, and a step of 0.2 gives 0.8.
		float newVolume = Mathf.Round(volume * 5.0F) / 5.0F + deltaVolume;
		if(cap)
		{
			newVolume = Mathf.Clamp(newVolume, 0.0F, 1.0F);
		}
		else
		{
			if(newVolume > 1.0F)
			{
				newVolume = 0.0F;
			}
			if(newVolume < 0.0F)
			{
				newVolume = 1.0F;
			}
		}

		if(newVolume != volume)
		{
			// The sample plays only when the value actually changes, so pressing right at full
			// volume with capping makes no sound.
			_soundManager.PlaySoundEffect(_audioClip, false, false, true, newVolume);
		}
		menuOption.animator.SetFrame(Mathf.RoundToInt(newVolume * 5.0F));
		return newVolume;
	}
	//	------------------------------


	private bool optionUseSplitKeyboard(bool useSplitKeyboard, MenuOption menuOption)
	{
		// Flips the flag and stores it as 1 or 0 under "UseSplitKeyboard", saving at once.
		useSplitKeyboard = !useSplitKeyboard;
		menuOption.animator.SetFrame(useSplitKeyboard ? 0 : 1);
		PlayerPrefs.SetInt("UseSplitKeyboard", useSplitKeyboard? 1: 0);
		PlayerPrefs.Save();
		return useSplitKeyboard;
	}
	//	------------------------------

	private float optionMouseSensitivity(float mouseSensitivity, MenuOption menuOption, float deltaSensitivity, bool cap)
	{
		// Adds the step and then rounds to tenths; for example 0.45 plus 0.1 gives 0.6, and at the
		// 0.9 limit a capped step stays at 0.9.
		float newMouseSensitivity = Mathf.Round((mouseSensitivity + deltaSensitivity) * 10.0F) / 10.0F;
		if (cap)
		{
			newMouseSensitivity = Mathf.Clamp (newMouseSensitivity, 0.1F, 0.9F);
		}
		else
		{
			if (newMouseSensitivity > 0.9F)
			{
				newMouseSensitivity = 0.1F;
			}
			if (newMouseSensitivity < 0.1F)
			{
				newMouseSensitivity = 0.9F;
			}
		}

		if(newMouseSensitivity != mouseSensitivity)
		{
			Debug.Log("new mouse sensitiy = " + newMouseSensitivity);
			// The frame is set only when the value changes, but the value is written to
			// PlayerPrefs on every call.
			menuOption.animator.SetFrame(Mathf.RoundToInt(newMouseSensitivity * 10.0F));
		}
		PlayerPrefs.SetFloat("MouseSensitivity", newMouseSensitivity);
		PlayerPrefs.Save();
		return newMouseSensitivity;
	}
	//------------------------------
//	Options functions
}
