/*
 * Shows a grid of hat options with a back button below it and lets one player move a selection
 * with a controller or the cursor. Confirming an unlocked hat sets it as that player's hat.
 * Selection is kept as a column and a row, where the row one past the last grid row means the back
 * button. setSelectedOption clamps these, turns them into an option index (-1 for back) and
 * updates the highlights. Hiding with back returns to the main menu; choosing a hat hides without
 * it.
 */
using UnityEngine;

public class HatsMenu : GameMenu
{
    public MenuOption backButton;
    public int menuOptionsWidth = 3, menuOptionsHeight = 2;
    
    private int _selectedOptionX, _selectedOptionY;
    private HatMenuOption[] _hatMenuOptions;
    
    protected override void Awake ()
    {
        base.Awake();
        // The first HatMenuOption under this object, inactive ones included, is the template; the
        // rest are clones parented to the menu, so one must exist.
        _hatMenuOptions = new HatMenuOption[menuOptionsWidth * menuOptionsHeight];
        for (int i = 0; i < _hatMenuOptions.Length; i++)
        {
            if (i == 0)
                _hatMenuOptions[i] = GetComponentsInChildren<HatMenuOption>(true)[0];
            else
            {
                _hatMenuOptions[i] = Instantiate(_hatMenuOptions[0]) as HatMenuOption;
                _hatMenuOptions[i].gameObject.transform.parent = transform;
            }
        }
	}
	
    protected override void handlePlayerLeave(Player player)
    {
        base.handlePlayerLeave(player);
        if (_currentPlayer != null && _currentPlayer == player && _isActive)
        {
            Hide(true);
        }
    }
    
    public override void Show (Player player, int selectedOption)
	{
        if (!_isActive)
        {
            setCurrentPlayer(player);
			base.Show (_currentPlayer, selectedOption);
			backButton.transform.localPosition = new Vector3(0, -menuOptionsHeight * .3f, 0);
			backButton.Show(player, false, 0.4f);

			int xPos = 0, yPos = 0;
			// Centers the grid: for 3x2 the offset is (-0.6, 0.6), so columns sit at x -0.6, 0,
			// 0.6 and rows at y 0.6 and 0, with the back button at y -0.6.
			Vector3 offset = new Vector3(-(menuOptionsWidth - 1) * .3f, menuOptionsHeight * .3f, 0);
			for (int i = 0; i < _hatMenuOptions.Length; i++)
			{
				_hatMenuOptions[i].transform.localPosition = new Vector3(xPos * .6f, -yPos * .6f, 0) + offset;
				_hatMenuOptions[i].Show(player, false, 0.4f);
				// Option i shows hat i + 1. A guest in demo mode sees every hat and others only
				// collected ones; the rest get sprite 0, which isLocked reads as locked.
				if ((player.user.isGuest && _gameManager.inDemoMode) || player.user.progress.HatCollected(i + 1))
					_hatMenuOptions[i].SetHat(i + 1);
				else
					_hatMenuOptions[i].SetIsLocked();
				_hatMenuOptions[i].Show(player, i == _selectedOption, 0.4f);
				
				if (i == _selectedOption)
				{
					_selectedOptionX = xPos;
					_selectedOptionY = yPos;
				}
				
				xPos++;
				if (xPos >= menuOptionsWidth)
				{
					xPos = 0;
					yPos ++;
				}
			}
		}
	}
    
    public override void Show (Player player)
    {
        // Hat numbers start at 1, so hat 1 preselects option 0.
        Show(player, player.currentHat - 1);
    }
	
    public override void Hide (bool back = true, bool force = false)
    {
        if (_isActive || force)
        {
            base.Hide (back, force);
			backButton.Hide();
			for (int i = 0; i < _hatMenuOptions.Length; i++)
			{
				if (_hatMenuOptions[i] != null)
				{
					_hatMenuOptions[i].Hide();
				}
			}
			// Only a back-out returns to the main menu; confirming a hat passes false.
			if (back)
				_mainMenu.Show(_currentPlayer, MenuOption.Action.RequestUserSignIn);
        }
	}
    
    protected override void handleMenuUp (Controller controller)
    {
        if (controllerAllowed(controller))
        {
			_selectedOptionY --;
			setSelectedOption();
        }
	}

	protected override void handleMenuDown (Controller controller)
    {
        if (controllerAllowed(controller))
        {
			_selectedOptionY ++;
			setSelectedOption();
        }
	}

    protected override void handleMenuLeft (Controller controller)
    {
        if (controllerAllowed(controller))
        {
			// On the back row the column is left as is, so moving up lands in the same column
			// again.
			if (_selectedOptionY < menuOptionsHeight)
				_selectedOptionX --;
			setSelectedOption();
        }
	}

    protected override void handleMenuRight (Controller controller)
    {
        if (controllerAllowed(controller))
        {
			if (_selectedOptionY < menuOptionsHeight)
				_selectedOptionX ++;
			setSelectedOption();
        }
	}

    protected override void handleMenuOk (Controller controller)
    {
        if (controllerAllowed(controller))
        {
			if (_selectedOption >= 0)
			{
				// Locked hats ignore confirm; an unlocked one becomes the player's hat (index +
				// 1).
				if (_currentPlayer != null && !_hatMenuOptions[_selectedOption].isLocked)
				{
					_hatMenuOptions[_selectedOption].Activate();
					if (_currentPlayer != null)
						_currentPlayer.currentHat = _selectedOption + 1;
					Hide(false);
				}
			}
			else
				Hide(true);
        }
	}

    protected override void handleMenuCursorPositionChanged (Vector2 menuCursorPosition)
    {
        if (_isActive)
        {
			Debug.LogWarning(menuCursorPosition);
			if (_hatMenuOptions != null)
			{
				Debug.Log("_hatmenuoptions !+ null!" + menuCursorPosition);
				for (int i = 0; i < _hatMenuOptions.Length; i++)
				{
					if (i == 3)
					{
						Debug.Log("hat menu 3 position = " + _hatMenuOptions[i].transform.position);
					}
					// Each option takes a 0.6-wide square around its world position; index 4 in a
					// 3-wide grid gives row 1, column 1.
					if (menuCursorPosition.x > _hatMenuOptions[i].transform.position.x - .3f)
						if (menuCursorPosition.x < _hatMenuOptions[i].transform.position.x + .3f)
							if (menuCursorPosition.y > _hatMenuOptions[i].transform.position.y - .3f)
								if (menuCursorPosition.y < _hatMenuOptions[i].transform.position.y + .3f)
								{
									_selectedOptionY = Mathf.FloorToInt((float)i/(float)menuOptionsWidth);
									_selectedOptionX = i - (_selectedOptionY * menuOptionsWidth);
									setSelectedOption();
								}
			    }
				// Checked after the grid, so a cursor near the back button wins over any hat it
				// also hits.
				if (menuCursorPosition.y < backButton.transform.position.y + .5f)
				{
					_selectedOptionY = menuOptionsHeight;
					setSelectedOption();
				}
			}
        }
	}

    protected override void handleMenuCursorClick (Controller controller, Vector2 cursorPosition)
    {
        handleMenuOk(controller);
	}
    
    /// <summary>
    /// Clamps the column to 0..width-1 and the row to 0..height, with row == height meaning back;
    /// column 2, row 1 gives option 2 + 3*1 = 5.
    /// </summary>
    private void setSelectedOption()
    {
        if (_selectedOptionY < 0)
            _selectedOptionY = 0;
        if (_selectedOptionX < 0)
            _selectedOptionX = 0;
        if (_selectedOptionX > menuOptionsWidth - 1)
            _selectedOptionX = menuOptionsWidth - 1;
        if (_selectedOptionY > menuOptionsHeight)
            _selectedOptionY = menuOptionsHeight;
        if (_selectedOptionY < menuOptionsHeight)
            _selectedOption = _selectedOptionX + menuOptionsWidth * _selectedOptionY;
        else
            _selectedOption = -1;
        for (int i = 0; i < _hatMenuOptions.Length; i++)
        {
			if (i == _selectedOption)
				_hatMenuOptions[i].Select();
			else
				_hatMenuOptions[i].Deselect();
		}
		if (_selectedOption == -1)
			backButton.Select();
		else
			backButton.Deselect();
    }
}
