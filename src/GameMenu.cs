/*
 * Base behaviour for a vertical pause menu built from MenuOption entries. Show picks the player
 * the menu acts for, lays the options out in a centred column, subscribes to the navigation
 * buttons and the menu cursor, and applies the user pause. Hide undoes those steps and deactivates
 * the object a quarter second later. Button and cursor input move _selectedOption and activate the
 * chosen entry. Subclasses override the virtual handlers for left, right, delete, insert,
 * activation and player join, leave or user switch. Named sub-menus are collected in Start so that
 * a menu can hide all of them together.
 */
using System;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

public class GameMenu : MonoBehaviour
{
    /// <summary>
    /// Holds the delayed calls this menu schedules; showSelectedOption and OnDestroy cancel them.
    /// </summary>
    private GameGUI _gameGUI;
    private CallDelayer _callDelayer;

    protected PauseManager _pauseManager;
    protected PlayerManager _playerManager;
    protected GameManager _gameManager;
    protected ControllerManager _controllerManager;

    protected Boolean _isActive;
    protected MenuOption[] _menuOptions;
    /// <summary>
    /// Index into _menuOptions; up and down keep it within 0 to Length - 1.
    /// </summary>
    protected Int32 _selectedOption;
    /// <summary>
    /// The player the menu acts for, taken from the controller that opened it or else any paired,
    /// joined player.
    /// </summary>
    protected Player _currentPlayer;

    /// <summary>
    /// Set to the pause menu in Awake, for every menu including the pause menu itself.
    /// </summary>
    protected GameMenu _mainMenu;
    protected Dictionary<String, GameMenu> _subMenus;

    public Boolean isActive { get { return _isActive; } }

    protected virtual void Awake()
    {
        _gameGUI = ObjectPool.gameGUI;
        _gameGUI.onMenuCursorPositionChanged += new GameGUI.MenuCursorPostionChanged(handleMenuCursorPositionChanged);
        _callDelayer = new CallDelayer();
        _pauseManager = ObjectPool.pauseManager;
        _playerManager = ObjectPool.playerManager;
        _controllerManager = ObjectPool.controllerManager;
        _gameManager = ObjectPool.gameManager;
        _isActive = false;
        _mainMenu = _gameGUI.pauseMenu;
        _subMenus = new Dictionary<String, GameMenu>();
        _playerManager.onPlayerLeave += new PlayerManager.PlayerManagerPlayerEventDelegate(handlePlayerLeave);
        _playerManager.onPlayerJoin += new PlayerManager.PlayerManagerPlayerEventDelegate(handlePlayerJoin);
        _playerManager.onPlayerUserSwitch += new PlayerManager.PlayerManagerPlayerEventDelegate(handlePlayerUserSwitch);
    }

    protected virtual void OnDestroy()
    {
        // Pending delayed calls are cancelled first so that none of them runs against a destroyed
        // object.
        _callDelayer.Cancel();
        _playerManager.onPlayerLeave -= new PlayerManager.PlayerManagerPlayerEventDelegate(handlePlayerLeave);
        _playerManager.onPlayerJoin -= new PlayerManager.PlayerManagerPlayerEventDelegate(handlePlayerJoin);
        _playerManager.onPlayerUserSwitch -= new PlayerManager.PlayerManagerPlayerEventDelegate(handlePlayerUserSwitch);
        setupControls(true);
    }

    protected virtual void Start()
    {
        // hideSubMenus walks these entries, and the cast to GameMenu means each registered menu is
        // hidden through this class's Hide.
        _subMenus.Add("options", (GameMenu)_gameGUI.optionsMenu);
        _subMenus.Add("hats", (GameMenu)_gameGUI.hatsMenu);
        _subMenus.Add("userGeneratedLevelsMain", (GameMenu)_gameGUI.userGeneratedLevelsMainMenu);
        _subMenus.Add("userGeneratedLevels", (GameMenu)_gameGUI.userGeneratedLevelsMenu);
        _subMenus.Add("rateLevel", (GameMenu)_gameGUI.rateLevelMenu);
        // The object starts inactive unless Show already ran.
        gameObject.SetActive(_isActive);
    }

    /// <summary>
    /// Empty hooks for subclasses; Awake subscribes them to the player manager's events.
    /// </summary>
    protected virtual void handlePlayerLeave(Player player)
    {
    }

    protected virtual void handlePlayerJoin(Player player)
    {
    }

    protected virtual void handlePlayerUserSwitch(Player player)
    {
    }

    /// <summary>
    /// Returns the first joined, paired player whose controller matches, or any joined, paired
    /// player when controller is null; returns null if no player qualifies.
    /// </summary>
    protected Player getPlayer(Controller controller = null)
    {
        Player result = null;

        for (Int32 i = 0; i < _playerManager.joinedPlayers.Count; i++)
        {
            Player player = _playerManager.joinedPlayers[i];
            if ((controller == null) || (player.controller == controller))
            {
                if (player.isPaired)
                {
                    result = player;
                    break;
                }
            }

        }

        return result;
    }

    /// <summary>
    /// A cursor outside every option keeps the current selection, but the highlight is still
    /// redrawn.
    /// </summary>
    protected virtual void handleMenuCursorPositionChanged(Vector2 menuCursorPosition)
    {
        if ((_isActive) && (_menuOptions != null))
        {
            Int32 currentSelectedOption = getCurrentSelectedOption(menuCursorPosition);
            if (currentSelectedOption != -1)
                _selectedOption = currentSelectedOption;
            showSelectedOption(false);
        }
    }

    /// <summary>
    /// The hit box spans 3.5 either side of each option's world position horizontally and 0.2 above
    /// and below it; where boxes overlap, the later option wins. Example: for an option at (0,
    /// 0.5), a cursor at (2, 0.6) selects it, while (4, 0.5) selects nothing and gives -1.
    /// </summary>
    protected virtual Int32 getCurrentSelectedOption(Vector2 menuCursorPosition)
    {
        Int32 currentSelectedOption = -1;
        for (Int32 i = 0; i < _menuOptions.Length; i++)
        {
            Vector2 menuOptionPosition = _menuOptions[i].transform.position;
            if (menuCursorPosition.x > (menuOptionPosition.x - 3.5f) && menuCursorPosition.x < (menuOptionPosition.x + 3.5f) &&
                menuCursorPosition.y > (menuOptionPosition.y - 0.2f) && menuCursorPosition.y < (menuOptionPosition.y + 0.2f))
                currentSelectedOption = i;
        }
        return currentSelectedOption;
    }

    /// <summary>
    /// A click activates the current selection only when the cursor lies on some option.
    /// </summary>
    protected virtual void handleMenuCursorClick(Controller controller, Vector2 menuCursorPosition)
    {
        if (getCurrentSelectedOption(menuCursorPosition) != -1)
            activateMenuOption(controller);
    }

    /// <summary>
    /// Falls back to any paired, joined player when the controller is null or has no player of its
    /// own.
    /// </summary>
    protected void setCurrentPlayer(Controller controller)
    {
        _currentPlayer = null;
        if (controller != null)
            _currentPlayer = getPlayer(controller);
        if (_currentPlayer == null)
            _currentPlayer = getPlayer();
    }

    protected virtual void setCurrentPlayer(Player player)
    {
        _currentPlayer = player;
        if (_currentPlayer == null)
            _currentPlayer = getPlayer();
    }

    /// <summary>
    /// Steps through the players array by delta, wrapping at both ends and skipping slots that
    /// aren't joined. Example: with four slots, current at 3, delta 1 and slot 0 not joined, 4
    /// wraps to 0, which is skipped, and the step lands on 1. Returns true whenever more than one
    /// player is joined, even if the current player isn't found and nothing changes.
    /// </summary>
    protected Boolean setCurrentPlayer(Int32 delta)
    {
        if (_playerManager.joinedPlayers.Count > 1)
        {
            Int32 index = Array.IndexOf<Player>(_playerManager.players, _currentPlayer);
            if (index >= 0)
            {
                do
                {
                    index += delta;
                    // The while loops wrap any delta, even one larger than the number of slots.
                    while (index < 0)
                        index += _playerManager.players.Length;
                    while (index >= _playerManager.players.Length)
                        index -= _playerManager.players.Length;
                } while (!_playerManager.players[index].isJoined);
                // Goes through the virtual Player overload, so subclass overrides see the change.
                setCurrentPlayer(_playerManager.players[index]);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Adds or removes every navigation handler together; up, down, left and right also listen for
    /// held-button repeats.
    /// </summary>
    private void setupControls(Boolean cancel = false)
    {
        if (_gameGUI.controls != null)
        {
            if (cancel)
            {
                _gameGUI.controls.onButtonDown[(Int32)Controls.ControlType.MenuOk] -= new Controls.ButtonEventDelegate(handleMenuOk);
                _gameGUI.controls.onButtonDown[(Int32)Controls.ControlType.MenuBack] -= new Controls.ButtonEventDelegate(handleMenuBack);
                _gameGUI.controls.onButtonDown[(Int32)Controls.ControlType.MenuDelete] -= new Controls.ButtonEventDelegate(handleMenuDelete);
                _gameGUI.controls.onButtonDown[(Int32)Controls.ControlType.MenuInsert] -= new Controls.ButtonEventDelegate(handleMenuInsert);
                _gameGUI.controls.onButtonDown[(Int32)Controls.ControlType.MenuUp] -= new Controls.ButtonEventDelegate(handleMenuUp);
                _gameGUI.controls.onButtonDown[(Int32)Controls.ControlType.MenuDown] -= new Controls.ButtonEventDelegate(handleMenuDown);
                _gameGUI.controls.onButtonDown[(Int32)Controls.ControlType.MenuLeft] -= new Controls.ButtonEventDelegate(handleMenuLeft);
                _gameGUI.controls.onButtonDown[(Int32)Controls.ControlType.MenuRight] -= new Controls.ButtonEventDelegate(handleMenuRight);
                _gameGUI.controls.onButtonRepeat[(Int32)Controls.ControlType.MenuUp] -= new Controls.ButtonEventDelegate(handleMenuUp);
                _gameGUI.controls.onButtonRepeat[(Int32)Controls.ControlType.MenuDown] -= new Controls.ButtonEventDelegate(handleMenuDown);
                _gameGUI.controls.onButtonRepeat[(Int32)Controls.ControlType.MenuLeft] -= new Controls.ButtonEventDelegate(handleMenuLeft);
                _gameGUI.controls.onButtonRepeat[(Int32)Controls.ControlType.MenuRight] -= new Controls.ButtonEventDelegate(handleMenuRight);
                _gameGUI.onMenuCursorPositionChanged -= new GameGUI.MenuCursorPostionChanged(handleMenuCursorPositionChanged);
                _gameGUI.onMenuCursorClick -= new GameGUI.MenuCursorClick(handleMenuCursorClick);
            }
            else
            {
                _gameGUI.controls.onButtonDown[(Int32)Controls.ControlType.MenuOk] += new Controls.ButtonEventDelegate(handleMenuOk);
                _gameGUI.controls.onButtonDown[(Int32)Controls.ControlType.MenuBack] += new Controls.ButtonEventDelegate(handleMenuBack);
                _gameGUI.controls.onButtonDown[(Int32)Controls.ControlType.MenuDelete] += new Controls.ButtonEventDelegate(handleMenuDelete);
                _gameGUI.controls.onButtonDown[(Int32)Controls.ControlType.MenuInsert] += new Controls.ButtonEventDelegate(handleMenuInsert);
                _gameGUI.controls.onButtonDown[(Int32)Controls.ControlType.MenuUp] += new Controls.ButtonEventDelegate(handleMenuUp);
                _gameGUI.controls.onButtonDown[(Int32)Controls.ControlType.MenuDown] += new Controls.ButtonEventDelegate(handleMenuDown);
                _gameGUI.controls.onButtonDown[(Int32)Controls.ControlType.MenuLeft] += new Controls.ButtonEventDelegate(handleMenuLeft);
                _gameGUI.controls.onButtonDown[(Int32)Controls.ControlType.MenuRight] += new Controls.ButtonEventDelegate(handleMenuRight);
                _gameGUI.controls.onButtonRepeat[(Int32)Controls.ControlType.MenuUp] += new Controls.ButtonEventDelegate(handleMenuUp);
                _gameGUI.controls.onButtonRepeat[(Int32)Controls.ControlType.MenuDown] += new Controls.ButtonEventDelegate(handleMenuDown);
                _gameGUI.controls.onButtonRepeat[(Int32)Controls.ControlType.MenuLeft] += new Controls.ButtonEventDelegate(handleMenuLeft);
                _gameGUI.controls.onButtonRepeat[(Int32)Controls.ControlType.MenuRight] += new Controls.ButtonEventDelegate(handleMenuRight);
                _gameGUI.onMenuCursorPositionChanged += new GameGUI.MenuCursorPostionChanged(handleMenuCursorPositionChanged);
                _gameGUI.onMenuCursorClick += new GameGUI.MenuCursorClick(handleMenuCursorClick);
            }
        }
    }

    /// <summary>
    /// Calls Hide with back set to false; force makes inactive sub-menus run their hide steps too.
    /// </summary>
    protected void hideSubMenus(Boolean force = false)
    {
        foreach (GameMenu subMenu in _subMenus.Values)
            subMenu.Hide(false, force);
    }

    /// <summary>
    /// A null controller or any keyboard and mouse may open the menu without a player of its own,
    /// but nothing happens if no paired, joined player exists at all.
    /// </summary>
    public virtual void Show(Controller controller, Int32 selectedOption)
    {
        if (controllerAllowed(controller) && !_isActive)
        {
            setCurrentPlayer(controller);
            if (_currentPlayer != null)
                Show(_currentPlayer, selectedOption);
        }
    }

    /// <summary>
    /// Starts on the first option with that action, or on option 0 if none matches; _menuOptions
    /// must already be set.
    /// </summary>
    public virtual void Show(Controller controller, MenuOption.Action selectedAction)
    {
        Int32 selectedOption = 0;
        for (Int32 i = 0; i < _menuOptions.Length; i++)
            if (_menuOptions[i].action == selectedAction)
            {
                selectedOption = i;
                break;
            }

        Show(controller, selectedOption);
    }

    public virtual void Show(Controller controller)
    {
        Show(controller, 0);
    }

    /// <summary>
    /// Does nothing if the menu is already active, and does not check controllerAllowed.
    /// </summary>
    public virtual void Show(Player player, Int32 selectedOption)
    {
        if (!_isActive)
        {
            setCurrentPlayer(player);
            _selectedOption = selectedOption;
            if (_menuOptions != null)
                for (Int32 i = 0; i < _menuOptions.Length; i++)
                {
                    // Options are spaced 0.5 apart and centred on 0. Example: three options sit at
                    // y 0.5, 0 and -0.5; four sit at 0.75, 0.25, -0.25 and -0.75.
                    _menuOptions[i].transform.localPosition = new Vector3(_menuOptions[i].transform.localPosition.x, 0.5f * ((_menuOptions.Length - 1) / 2.0f - i), 0.0f);
                    _menuOptions[i].Show(player, (i == _selectedOption), 0.5f);
                }
            setupControls();
            // The matching Resume is in Hide.
            _pauseManager.Pause(PauseManager.PauseType.User, true);
            _isActive = true;
            gameObject.SetActive(_isActive);
        }
    }

    public virtual void Show(Player player, MenuOption.Action selectedAction)
    {
        Int32 selectedOption = 0;
        for (Int32 i = 0; i < _menuOptions.Length; i++)
            if (_menuOptions[i].action == selectedAction)
            {
                selectedOption = i;
                break;
            }

        Show(player, selectedOption);
    }

    public virtual void Show(Player player)
    {
        Show(player, 0);
    }

    /// <summary>
    /// force runs the hide steps even when the menu is not active.
    /// </summary>
    public virtual void Hide(Boolean back = true, Boolean force = false)
    {
        if (_isActive || force)
        {
            if (_menuOptions != null)
                for (Int32 i = 0; i < _menuOptions.Length; i++)
                    _menuOptions[i].Hide(0.0f);
            setupControls(true);
            _pauseManager.Resume(PauseManager.PauseType.User, PauseManager.ResumeType.Delayed);
            _isActive = false;
            // The delegate reads _isActive when it fires, so a Show within the 0.25 s leaves the
            // object active instead of switching it off.
            _callDelayer.DelayCall(delegate()
            {
                gameObject.SetActive(_isActive);
            }, 0.25f, UpdateType.TimeScaleIndependentUpdate);
        }
    }

    /// <summary>
    /// Accepts a null controller, any keyboard and mouse, or a controller that belongs to a joined,
    /// paired player; every base handler ignores other controllers.
    /// </summary>
    protected virtual Boolean controllerAllowed(Controller controller)
    {
        return ((controller == null) ||
            (controller.controllerType == Controller.ControllerType.KeyboardAndMouse) ||
            (getPlayer(controller) != null));
    }

    protected virtual void handleMenuUp(Controller controller)
    {
        // Up and down stop at the ends rather than wrapping.
        if (controllerAllowed(controller) && _selectedOption > 0)
        {
            --_selectedOption;
            showSelectedOption(false);
        }
    }

    protected virtual void handleMenuDown(Controller controller)
    {
        if (controllerAllowed(controller) && _selectedOption < _menuOptions.Length - 1)
        {
            ++_selectedOption;
            showSelectedOption(false);
        }
    }

    protected virtual void handleMenuLeft(Controller controller)
    {
    }

    protected virtual void handleMenuRight(Controller controller)
    {
    }

    protected virtual void handleMenuOk(Controller controller)
    {
        if (controllerAllowed(controller))
            activateMenuOption(controller);
    }

    protected virtual void handleMenuBack(Controller controller)
    {
        if (controllerAllowed(controller))
            Hide(true);
    }

    protected virtual void handleMenuDelete(Controller controller)
    {
    }

    protected virtual void handleMenuInsert(Controller controller)
    {
    }

    /// <summary>
    /// Activates the selected option now and sets it back to selected 0.25 s later; the delayed
    /// call uses _selectedOption as it stands when it fires.
    /// </summary>
    private void activateMenuOption()
    {
        if (_menuOptions != null)
        {
            _menuOptions[_selectedOption].Activate(0.0f);
            _callDelayer.DelayCall(delegate()
            {
                _menuOptions[_selectedOption].Select(0.0f);
            }, 0.25f, UpdateType.TimeScaleIndependentUpdate);
        }
    }

    protected virtual void activateMenuOption(Controller controller)
    {
        activateMenuOption();
    }

    /// <summary>
    /// Cancelling first drops a pending delayed Select so that it cannot re-highlight an option
    /// after the selection has moved.
    /// </summary>
    protected virtual void showSelectedOption(Boolean activate)
    {
        _callDelayer.Cancel();
        for (Int32 i = 0; i < _menuOptions.Length; i++)
        {
            if (i == _selectedOption)
            {
                if (activate)
                    activateMenuOption();
                else
                    _menuOptions[i].Select(0.0f);
            }
            else
                _menuOptions[i].Deselect(0.0f);
        }
    }

    /// <summary>
    /// Finds menuOption by reference; the selection is left unchanged if the option isn't in the
    /// list.
    /// </summary>
    protected virtual void showMenuOption(MenuOption menuOption, Boolean activate)
    {
        for (Int32 i = 0; i < _menuOptions.Length; i++)
            if (_menuOptions[i] == menuOption)
            {
                _selectedOption = i;
                showSelectedOption(activate);
                break;
            }
    }

    /// <summary>
    /// Arrays have a fixed size, so the list is rebuilt; List.Remove takes out only the first
    /// matching reference.
    /// </summary>
    protected void removeMenuOption(MenuOption menuOption)
    {
        List<MenuOption> menuOptions = new List<MenuOption>(_menuOptions);
        menuOptions.Remove(menuOption);
        _menuOptions = menuOptions.ToArray();
    }

    protected void removeMenuOption(MenuOption.Action menuOptionAction)
    {
        // foreach reads the array reference once, so it keeps walking the old array while
        // removeMenuOption swaps in new ones, and every option with the action is removed.
        foreach (MenuOption menuOption in _menuOptions)
            if (menuOption.action == menuOptionAction)
                removeMenuOption(menuOption);
    }

    protected void renameMenuOption(MenuOption.Action menuOptionAction, String newLabel)
    {
        // Every option carrying that action gets the new label.
        foreach (MenuOption menuOption in _menuOptions)
            if (menuOption.action == menuOptionAction)
                menuOption.label = newLabel;
    }

    /// <summary>
    /// index may equal the current length to append; a larger one makes List.Insert throw.
    /// </summary>
    protected void insertMenuOption(Int32 index, MenuOption menuOption)
    {
        List<MenuOption> menuOptions = new List<MenuOption>(_menuOptions);
        menuOptions.Insert(index, menuOption);
        _menuOptions = menuOptions.ToArray();
    }
}
