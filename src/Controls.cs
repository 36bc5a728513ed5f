using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The input layer. Every button is a slot in onButtonDown, onButtonUp, onButtonRepeat and isPressed,
/// numbered by Button; ControlType, Id, ControllerButton, Control, Device and the int constants name
/// slots of that one table. Update reads the devices of controllerToCheck (a ControllerManager
/// entry), else of the player's controller (a hero), else of every controller (the GameManager's
/// Controls), and reports the changes as events; AIControls feeds the same path by hand.
/// </summary>
public class Controls : MonoBehaviour
{
	public delegate void ButtonEventDelegate(Controller controller);

	public enum Button
	{
		AnyButton = 0,
		Jump = 1,
		Fire = 2,
		AltFire = 3,
		AutoFire = 4,
		Menu = 5,
		MenuOk = 6,
		MenuBack = 7,
		MenuDelete = 8,
		MenuInsert = 9,
		UP = 10,
		DOWN = 11,
		LEFT = 12,
		RIGHT = 13,
		BUTTON1 = 14,
		SPACE = 15,
		E = 16,
		DebugStateUp = 17,
		DebugStateDown = 18,
		Dance = 19,
		Suicide = 20,
		KillOthers = 21,
		UnlockAll = 22,
		WipeProgress = 23,
		ClearLog = 24,
		CheatControls = 25,
		SignIn = 26,
		Reset = 27,
		ZoomIn = 28,
		ZoomOut = 29,
		Rotate0 = 30,
		Rotate90 = 31,
		Rotate180 = 32,
		Rotate270 = 33,
		NextLevel = 34,
		PrevLevel = 35,
		TurboLoad = 36,
		PreloadLevels = 37,
		AutoSceneLoad = 38,
		NextSelection = 39,
		PrevSelection = 40,
		ShowLeftMenu = 41,
		ShowRightMenu = 42
	}

	public enum ControlType
	{
		MenuOk = (int)Button.MenuOk,
		MenuBack = (int)Button.MenuBack,
		MenuDelete = (int)Button.MenuDelete,
		MenuInsert = (int)Button.MenuInsert,
		MenuUp = (int)Button.UP,
		MenuDown = (int)Button.DOWN,
		MenuLeft = (int)Button.LEFT,
		MenuRight = (int)Button.RIGHT
	}

	public enum Id
	{
		ButtonClick = (int)Button.BUTTON1,
		ButtonOk = (int)Button.MenuOk,
		ButtonNextSelection = (int)Button.NextSelection,
		ButtonPrevSelection = (int)Button.PrevSelection,
		ButtonScrollUp = (int)Button.UP,
		ButtonScrollDown = (int)Button.DOWN,
		ButtonScrollLeft = (int)Button.LEFT,
		ButtonScrollRight = (int)Button.RIGHT,
		ButtonShowLeftMenu = (int)Button.ShowLeftMenu,
		ButtonShowRightMenu = (int)Button.ShowRightMenu,
		ButtonZoomIn = (int)Button.ZoomIn,
		ButtonZoomOut = (int)Button.ZoomOut
	}

	/// <summary>
	/// How stick vectors (movement and the virtual joystick) are limited: CLAMPED keeps them inside
	/// the unit circle, NORMALIZED puts every non-zero vector on it.
	/// </summary>
	public enum clampType
	{
		NONE = 0,
		CLAMPED = 1,
		NORMALIZED = 2
	}

	public const int DANCE = (int)Button.Dance;
	public const int SHOOT = (int)Button.Fire;
	public const int SUICIDE = (int)Button.Suicide;
	public const int KILLOTHERS = (int)Button.KillOthers;
	public const int UNLOCKALL = (int)Button.UnlockAll;
	public const int WIPEPROGRESS = (int)Button.WipeProgress;

	public const int NUM_BUTTONS = 43;

	// Menus: the first repeat comes after REPEAT_DELAY of holding, then one every REPEAT_INTERVAL
	// (real time, so it also runs while the game is paused).
	private const float REPEAT_DELAY = 0.4f;
	private const float REPEAT_INTERVAL = 0.1f;
	private const float STICK_DEADZONE = 0.25f;
	private const float STICK_BUTTON_THRESHOLD = 0.5f;
	private const float TRIGGER_THRESHOLD = 0.5f;
	private const float HOR_MOVE_THRESHOLD = 0.25f;
	// Unity's "Mouse X"/"Mouse Y" axes report a tenth of the pixels moved.
	private const float MOUSE_AXIS_PIXELS = 10.0f;
	// Mouse travel in pixels (at sensitivity 0.5) that moves the virtual joystick from centre to rim.
	private const float VIRTUAL_JOYSTICK_PIXELS = 100.0f;

	private const int KEYBOARD_NONE = -1;
	private const int KEYBOARD_WHOLE = 0;
	private const int KEYBOARD_LEFT = 1;
	private const int KEYBOARD_RIGHT = 2;

	public static bool GlobalUseSplitKeyboard = true;
	public static float MouseSensitivity = 0.5f;

	public ButtonEventDelegate[] onButtonDown = new ButtonEventDelegate[NUM_BUTTONS];
	public ButtonEventDelegate[] onButtonUp = new ButtonEventDelegate[NUM_BUTTONS];
	public ButtonEventDelegate[] onButtonRepeat = new ButtonEventDelegate[NUM_BUTTONS];

	public clampType clampMode = clampType.CLAMPED;
	/// <summary>
	/// Degrees the movement input is turned back by before horMoveDirection and verMoveDirection
	/// are taken from it, so a tilted body moves along its own axes.
	/// </summary>
	public float horMoveRotation;

	// Properties

	public bool[] isPressed											{ get { return _isPressed; } }

	public Vector2 moveDirection									{ get { return _isEnabled ? _moveDirection : Vector2.zero; } }
	public float moveForce											{ get { return _isEnabled ? _moveForce : 0.0f; } }
	public float horMoveDirection									{ get { return _isEnabled ? _horMoveDirection : 0.0f; } }
	public float verMoveDirection									{ get { return _isEnabled ? _verMoveDirection : 0.0f; } }
	public Vector2 aimDirection										{ get { return _isEnabled ? _aimDirection : Vector2.zero; } }
	public float aimForce											{ get { return _isEnabled ? _aimForce : 0.0f; } }
	public float cheatMoveForce										{ get { return _isEnabled ? _cheatMoveForce : 0.0f; } }
	public Vector3 mousePosition									{ get { return _isEnabled ? _mousePosition : Vector3.zero; } }
	public Vector2 deltaMousePosition								{ get { return _isEnabled ? _deltaMousePosition : Vector2.zero; } }
	public Vector2 virtualJoystickPosition							{ get { return _isEnabled ? _virtualJoystickPosition : Vector2.zero; } }
	public bool useVirtualJoystick									{ get { return _isEnabled && _useVirtualJoystick; } }

	public bool isConnected											{ get { return _isConnected; } }

	public bool isEnabled
	{
		get { return _isEnabled; }
		set
		{
			// Disabling drops every held button without events; enabling again reports buttons
			// still held as new presses.
			if (!value) clearButtons();
			_isEnabled = value;
		}
	}

	public Player player
	{
		get { return _player; }
		set { _player = value; }
	}

	public Controller controllerToCheck
	{
		get { return _controllerToCheck; }
		set { _controllerToCheck = value; }
	}

	// Internals

	protected bool[] _isPressed = new bool[NUM_BUTTONS];

	protected Vector2 _moveDirection;
	protected float _moveForce;
	protected float _horMoveDirection;
	protected float _verMoveDirection;
	protected Vector2 _aimDirection;
	protected float _aimForce;
	protected float _cheatMoveForce;
	protected Vector3 _mousePosition;
	protected Vector2 _deltaMousePosition;
	protected Vector2 _virtualJoystickPosition;
	protected bool _useVirtualJoystick;

	private bool[] _wasPressed = new bool[NUM_BUTTONS];
	private bool[] _buttonDown = new bool[NUM_BUTTONS];
	// Whether the hold in progress was reported with a down event; only those report their release.
	private bool[] _downReported = new bool[NUM_BUTTONS];
	private float[] _repeatTime = new float[NUM_BUTTONS];
	private Controller[] _buttonController = new Controller[NUM_BUTTONS];

	// This frame's reading, gathered from every device before it is applied.
	private bool[] _next = new bool[NUM_BUTTONS];
	private Controller[] _nextController = new Controller[NUM_BUTTONS];
	private Vector2 _frameMove;
	private Vector2 _frameStickAim;
	private Vector2 _framePadAim;
	private bool _framePadAimSet;
	private Vector2 _frameMouseDelta;
	private bool _frameMouseRead;
	private float _frameCheatMove;

	private bool _isEnabled = true;
	private bool _isConnected;
	private bool _suppressEvents;
	private int _lastUpdateFrame = -1;
	private bool _hasMousePosition;
	// The slot the menu key (Escape, or Backspace for the arrows half) took when it went down,
	// per keyboard half; it keeps that slot while held.
	private int[] _menuKeySlot = new int[] { -1, -1, -1 };
	// Enter or Escape held when a text field closed: they count again once let go.
	private HashSet<KeyCode> _textInputKeys = new HashSet<KeyCode>();

	private Player _player;
	private Controller _controllerToCheck;
	private ControlSettings _controlSettings;

	private static readonly bool[] _cheatSlot = makeCheatSlots();
	private static readonly KeyCode[] _textInputEndKeys = new KeyCode[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Escape };

	// Public methods

	/// <summary>
	/// Called by the engine every frame and by Controller to poll outside Update; a second call in
	/// one frame only refreshes isConnected.
	/// </summary>
	public virtual void Update()
	{
		_isConnected = checkConnected();

		if (_lastUpdateFrame == Time.frameCount) return;
		_lastUpdateFrame = Time.frameCount;

		if (!_isEnabled) return;

		Array.Clear(_next, 0, NUM_BUTTONS);
		Array.Clear(_nextController, 0, NUM_BUTTONS);
		_frameMove = Vector2.zero;
		_frameStickAim = Vector2.zero;
		_framePadAim = Vector2.zero;
		_framePadAimSet = false;
		_frameMouseDelta = Vector2.zero;
		_frameMouseRead = false;
		_frameCheatMove = 0.0f;

		// A player's hero takes no presses while the game is paused: buttons held then are
		// recorded silently, so the press that closes a menu does not reach the hero afterwards.
		bool fireEvents = true;
		if (_controllerToCheck == null && _player != null)
		{
			PauseManager pauseManager = ObjectPool.pauseManager;
			fireEvents = (pauseManager == null || !pauseManager.isPaused());
		}

		readDevices();

		for (int i = 1; i < NUM_BUTTONS; i++)
			_setButton((Button)i, _next[i], fireEvents, _nextController[i], false);

		_suppressEvents = !fireEvents;
		_processButtons();
		_suppressEvents = false;
		_saveButtons();

		updateAnalog();
	}

	public void ClampVirtualJoystick(clampType clamp)
	{
		_virtualJoystickPosition = clampVector(_virtualJoystickPosition, clamp);
		if (_useVirtualJoystick) setAim(_virtualJoystickPosition);
	}

	public void ResetVirtualJoystick()
	{
		_virtualJoystickPosition = Vector2.zero;
		if (_useVirtualJoystick) _aimForce = 0.0f;
	}

	// Protected methods (the path AIControls drives as well)

	/// <summary>
	/// Records one button's state. A press on a button that is not held becomes a down event for
	/// _processButtons; releases are found there against the state _saveButtons kept. With
	/// fireEvents false the state changes silently. Cheat buttons only count while cheats are on.
	/// </summary>
	protected void _setButton(Button button, bool pressed, bool fireEvents, Controller controller, bool isCheat)
	{
		int i = (int)button;

		if (!_isEnabled || (pressed && !buttonAllowed(i, isCheat)))
			pressed = false;

		if (fireEvents)
		{
			if (pressed && !_isPressed[i])
			{
				_buttonDown[i] = true;
				_buttonController[i] = (controller != null) ? controller : defaultController();
			}
		}
		else
		{
			if (pressed && !_isPressed[i]) _downReported[i] = false;
			_buttonDown[i] = false;
			_wasPressed[i] = pressed;
			_repeatTime[i] = Time.realtimeSinceStartup + REPEAT_DELAY;
		}

		_isPressed[i] = pressed;
	}

	/// <summary>
	/// Fires the down, repeat and up events, in slot order. AnyButton (slot 0) is held while any
	/// button is held and goes down with each of their presses.
	/// </summary>
	protected void _processButtons()
	{
		float now = Time.realtimeSinceStartup;
		bool fire = _isEnabled && !_suppressEvents;

		bool anyPressed = false;
		bool anyDown = false;
		Controller anyController = null;
		for (int i = 1; i < NUM_BUTTONS; i++)
		{
			if (_isPressed[i]) anyPressed = true;
			if (_buttonDown[i] && !anyDown)
			{
				anyDown = true;
				anyController = _buttonController[i];
			}
		}
		if (anyDown && fire)
		{
			_buttonDown[0] = true;
			_buttonController[0] = anyController;
		}
		_isPressed[0] = anyPressed;

		for (int i = 0; i < NUM_BUTTONS; i++)
		{
			if (_buttonDown[i])
			{
				_buttonDown[i] = false;
				_repeatTime[i] = now + REPEAT_DELAY;
				_downReported[i] = fire;
				if (fire) dispatch(onButtonDown, i);
			}
			else if (_isPressed[i] && _wasPressed[i])
			{
				if (now >= _repeatTime[i])
				{
					_repeatTime[i] = now + REPEAT_INTERVAL;
					if (fire && _downReported[i]) dispatch(onButtonRepeat, i);
				}
			}
			else if (!_isPressed[i] && _wasPressed[i])
			{
				if (fire && _downReported[i]) dispatch(onButtonUp, i);
				_downReported[i] = false;
			}
		}
	}

	/// <summary>
	/// Keeps this state as the one the next changes are compared with.
	/// </summary>
	protected void _saveButtons()
	{
		Array.Copy(_isPressed, _wasPressed, NUM_BUTTONS);
	}

	// Private methods

	private void dispatch(ButtonEventDelegate[] handlers, int i)
	{
		ButtonEventDelegate handler = handlers[i];
		if (handler != null) handler(_buttonController[i]);
	}

	private void clearButtons()
	{
		Array.Clear(_isPressed, 0, NUM_BUTTONS);
		Array.Clear(_wasPressed, 0, NUM_BUTTONS);
		Array.Clear(_buttonDown, 0, NUM_BUTTONS);
		Array.Clear(_downReported, 0, NUM_BUTTONS);
		_hasMousePosition = false;
	}

	private static bool[] makeCheatSlots()
	{
		bool[] slots = new bool[NUM_BUTTONS];
		Button[] cheats = new Button[]
		{
			Button.DebugStateUp, Button.DebugStateDown, Button.Suicide, Button.KillOthers, Button.UnlockAll,
			Button.WipeProgress, Button.ClearLog, Button.Reset, Button.Rotate0, Button.Rotate90, Button.Rotate180,
			Button.Rotate270, Button.NextLevel, Button.PrevLevel, Button.TurboLoad, Button.PreloadLevels,
			Button.AutoSceneLoad
		};
		foreach (Button button in cheats) slots[(int)button] = true;
		return slots;
	}

	private bool buttonAllowed(int i, bool isCheat)
	{
		if (i == (int)Button.CheatControls) return cheatToggleAllowed();
		if (isCheat || _cheatSlot[i]) return cheatsEnabled();
		return true;
	}

	/// <summary>
	/// Cheat and debug buttons work only while GameManager has cheating controls on.
	/// </summary>
	private static bool cheatsEnabled()
	{
		GameManager gameManager = ObjectPool.gameManager;
		return gameManager != null && gameManager.cheatingControlsEnabled;
	}

	/// <summary>
	/// The cheat toggle works in debug builds and when cheatsMode is not DISABLED.
	/// </summary>
	private static bool cheatToggleAllowed()
	{
		GameManager gameManager = ObjectPool.gameManager;
		return gameManager != null && (Debug.isDebugBuild || gameManager.cheatsMode != GameManager.cheatsModeType.DISABLED);
	}

	/// <summary>
	/// Zoom is a debug control in play, and the level creator's zoom.
	/// </summary>
	private static bool zoomAllowed()
	{
		return cheatsEnabled() || UnityEngine.Object.FindObjectOfType(typeof(LevelCreator)) != null;
	}

	private Controller defaultController()
	{
		if (_controllerToCheck != null) return _controllerToCheck;
		return (_player != null) ? _player.controller : null;
	}

	private ControlSettings controlSettings()
	{
		if (_controlSettings == null)
		{
			GameManager gameManager = ObjectPool.gameManager;
			if (gameManager != null) _controlSettings = gameManager.GetComponent<ControlSettings>();
		}
		return _controlSettings;
	}

	private void press(Button button, Controller controller)
	{
		int i = (int)button;
		if (!_next[i])
		{
			_next[i] = true;
			_nextController[i] = controller;
		}
	}

	// Devices

	private bool checkConnected()
	{
		if (_controllerToCheck != null) return deviceConnected(_controllerToCheck);
		if (_player != null) return _player.controller != null && deviceConnected(_player.controller);
		return true;
	}

	private static bool deviceConnected(Controller controller)
	{
		switch (controller.controllerType)
		{
			case Controller.ControllerType.All:					return true;
			case Controller.ControllerType.KeyboardAndMouse:	return keyboardSide(controller.controllerNumber) != KEYBOARD_NONE;
			case Controller.ControllerType.Joystick:			return tinyAPI.Controllers.GetConnectStatus(controller.controllerNumber);
		}
		return false;
	}

	/// <summary>
	/// Keyboard controller 1 has the whole keyboard and the mouse; with the split keyboard it keeps
	/// the WASD half and the mouse, and keyboard controller 2 gets the arrows half.
	/// </summary>
	private static int keyboardSide(int controllerNumber)
	{
		if (!GlobalUseSplitKeyboard) return (controllerNumber <= 1) ? KEYBOARD_WHOLE : KEYBOARD_NONE;
		if (controllerNumber <= 1) return KEYBOARD_LEFT;
		return (controllerNumber == 2) ? KEYBOARD_RIGHT : KEYBOARD_NONE;
	}

	private void readDevices()
	{
		if (_controllerToCheck != null)
		{
			readController(_controllerToCheck);
		}
		else if (_player != null)
		{
			if (_player.controller != null) readController(_player.controller);
		}
		else
		{
			// No controller of its own (the GameManager's Controls): every controller, each press
			// reported with the controller it came from.
			ControllerManager controllerManager = ObjectPool.controllerManager;
			if (controllerManager != null && controllerManager.controllers.Length > 0)
			{
				for (int i = 0; i < controllerManager.controllers.Length; i++)
					readController(controllerManager.controllers[i]);
			}
			else
			{
				readEveryDevice(null);
			}
		}
	}

	private void readController(Controller controller)
	{
		switch (controller.controllerType)
		{
			case Controller.ControllerType.All:
				readEveryDevice(controller);
				break;

			case Controller.ControllerType.KeyboardAndMouse:
				int side = keyboardSide(controller.controllerNumber);
				if (side != KEYBOARD_NONE) readKeyboard(side, controller);
				break;

			case Controller.ControllerType.Joystick:
				readPad(controller.controllerNumber, controller);
				break;
		}
	}

	/// <summary>
	/// The whole keyboard, the mouse and every pad.
	/// </summary>
	private void readEveryDevice(Controller controller)
	{
		readKeyboard(KEYBOARD_WHOLE, controller);
		for (int i = 1; i <= tinyAPI.Controllers.maxControllers; i++)
			readPad(i, controller);
	}

	/// <summary>
	/// WASD half: WASD move, Space or W jump, Space signs in and confirms, Escape opens the menu
	/// (backs out while a menu is open), X deletes, H inserts, Left Shift dances, Q/E hold the level
	/// creator's menus, Tab or C and Z change its selection, +/- zoom; the mouse aims, left click fires
	/// and clicks, right click is the alternative fire. Arrows half: arrows move, Up jumps, Enter
	/// signs in and confirms, Right Ctrl fires, Right Alt is the alternative fire, Right Shift dances,
	/// Delete/Insert delete/insert, Backspace is its menu key.
	/// </summary>
	private void readKeyboard(int side, Controller controller)
	{
		bool leftHalf = (side != KEYBOARD_RIGHT);
		bool rightHalf = (side != KEYBOARD_LEFT);

		GameManager gameManager = ObjectPool.gameManager;
		if (gameManager != null && gameManager.controlsTextInputEnabled)
		{
			// A text field takes the typing: keys only end it (Enter) or cancel it (Escape).
			if (Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.KeypadEnter)) press(Button.SPACE, controller);
			if (Input.GetKey(KeyCode.Escape)) press(Button.E, controller);
			_menuKeySlot[side] = -1;
			foreach (KeyCode key in _textInputEndKeys)
				if (Input.GetKey(key)) _textInputKeys.Add(key);
		}
		else
		{
			Vector2 move = Vector2.zero;
			_textInputKeys.RemoveWhere(key => !Input.GetKey(key));

			if (leftHalf)
			{
				move += readKeyDirections(KeyCode.A, KeyCode.D, KeyCode.S, KeyCode.W, controller);

				if (Input.GetKey(KeyCode.Space))
				{
					press(Button.Jump, controller);
					press(Button.SignIn, controller);
					press(Button.MenuOk, controller);
					press(Button.SPACE, controller);
				}
				if (Input.GetKey(KeyCode.W)) press(Button.Jump, controller);
				readMenuKey(keyHeld(KeyCode.Escape), side, controller);
				if (Input.GetKey(KeyCode.X)) press(Button.MenuDelete, controller);
				if (Input.GetKey(KeyCode.H)) press(Button.MenuInsert, controller);
				if (Input.GetKey(KeyCode.LeftShift)) press(Button.Dance, controller);
				if (Input.GetKey(KeyCode.E))
				{
					press(Button.E, controller);
					press(Button.ShowRightMenu, controller);
				}
				if (Input.GetKey(KeyCode.Q)) press(Button.ShowLeftMenu, controller);
				if (Input.GetKey(KeyCode.Tab) || Input.GetKey(KeyCode.C)) press(Button.NextSelection, controller);
				if (Input.GetKey(KeyCode.Z)) press(Button.PrevSelection, controller);

				bool zoomIn = Input.GetKey(KeyCode.Equals) || Input.GetKey(KeyCode.KeypadPlus);
				bool zoomOut = Input.GetKey(KeyCode.Minus) || Input.GetKey(KeyCode.KeypadMinus);
				if ((zoomIn || zoomOut) && zoomAllowed())
				{
					if (zoomIn) press(Button.ZoomIn, controller);
					if (zoomOut) press(Button.ZoomOut, controller);
				}
			}

			if (rightHalf)
			{
				Vector2 arrows = readKeyDirections(KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.UpArrow, controller);
				move += arrows;

				if (Input.GetKey(KeyCode.UpArrow)) press(Button.Jump, controller);
				if (keyHeld(KeyCode.Return) || keyHeld(KeyCode.KeypadEnter))
				{
					press(Button.SignIn, controller);
					press(Button.MenuOk, controller);
				}
				if (Input.GetKey(KeyCode.RightControl)) press(Button.Fire, controller);
				if (Input.GetKey(KeyCode.RightAlt)) press(Button.AltFire, controller);
				if (Input.GetKey(KeyCode.RightShift)) press(Button.Dance, controller);
				if (Input.GetKey(KeyCode.Delete)) press(Button.MenuDelete, controller);
				if (Input.GetKey(KeyCode.Insert)) press(Button.MenuInsert, controller);
				if (side == KEYBOARD_RIGHT) readMenuKey(Input.GetKey(KeyCode.Backspace), side, controller);
			}

			// Until the mouse moves (and always on the arrows half) the keys aim where they move.
			_frameMove += Vector2.ClampMagnitude(move, 1.0f);
			_frameStickAim += Vector2.ClampMagnitude(move, 1.0f);
		}

		if (leftHalf) readMouse(controller);
	}

	private bool keyHeld(KeyCode key)
	{
		return Input.GetKey(key) && !_textInputKeys.Contains(key);
	}

	private Vector2 readKeyDirections(KeyCode left, KeyCode right, KeyCode down, KeyCode up, Controller controller)
	{
		Vector2 direction = Vector2.zero;
		if (Input.GetKey(left))		{ direction.x -= 1.0f; press(Button.LEFT, controller); }
		if (Input.GetKey(right))	{ direction.x += 1.0f; press(Button.RIGHT, controller); }
		if (Input.GetKey(down))		{ direction.y -= 1.0f; press(Button.DOWN, controller); }
		if (Input.GetKey(up))		{ direction.y += 1.0f; press(Button.UP, controller); }
		return (direction.sqrMagnitude > 0.0f) ? direction.normalized : direction;
	}

	/// <summary>
	/// The menu key is Menu, or MenuBack when it goes down while a menu holds the user pause.
	/// </summary>
	private void readMenuKey(bool held, int side, Controller controller)
	{
		if (!held)
		{
			_menuKeySlot[side] = -1;
			return;
		}

		if (_menuKeySlot[side] < 0)
		{
			PauseManager pauseManager = ObjectPool.pauseManager;
			bool inMenu = pauseManager != null && pauseManager.isPaused(PauseManager.PauseType.User);
			_menuKeySlot[side] = (int)(inMenu ? Button.MenuBack : Button.Menu);
		}
		press((Button)_menuKeySlot[side], controller);
	}

	private void readMouse(Controller controller)
	{
		if (Input.GetMouseButton(0))
		{
			press(Button.BUTTON1, controller);
			press(Button.Fire, controller);
		}
		if (Input.GetMouseButton(1))
		{
			press(Button.AltFire, controller);
			press(Button.NextSelection, controller);
		}

		float wheel = Input.GetAxis("Mouse ScrollWheel");
		if (wheel != 0.0f && zoomAllowed())
			press((wheel > 0.0f) ? Button.ZoomIn : Button.ZoomOut, controller);

		if (_frameMouseRead) return;
		_frameMouseRead = true;

		// The movement is the pointer's; while the cursor is locked the pointer stays put and the
		// mouse axes give it.
		Vector3 position = Input.mousePosition;
		Vector2 delta = _hasMousePosition ? (Vector2)(position - _mousePosition) : Vector2.zero;
		if (delta == Vector2.zero)
			delta = new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y")) * MOUSE_AXIS_PIXELS;

		_mousePosition = position;
		_hasMousePosition = true;
		_frameMouseDelta += delta;
	}

	/// <summary>
	/// A: jump, sign in, confirm. B: back, dance. X: alternative fire, delete. Y: fire, insert.
	/// Left bumper: auto fire, previous selection. Right bumper: next selection. Start: menu.
	/// Triggers hold the level creator's menus. D-pad or left stick: move and menu directions;
	/// right stick: aim. Left + right bumper + Back toggles cheats. Holding X + Y with cheats on
	/// gives the combos of DebugOverlay's chart instead.
	/// </summary>
	private void readPad(int number, Controller controller)
	{
		if (!tinyAPI.Controllers.GetConnectStatus(number)) return;

		bool a = tinyAPI.Controllers.GetButton(tinyAPI.Controllers.XboxButton.A, number);
		bool b = tinyAPI.Controllers.GetButton(tinyAPI.Controllers.XboxButton.B, number);
		bool x = tinyAPI.Controllers.GetButton(tinyAPI.Controllers.XboxButton.X, number);
		bool y = tinyAPI.Controllers.GetButton(tinyAPI.Controllers.XboxButton.Y, number);
		bool leftBumper = tinyAPI.Controllers.GetButton(tinyAPI.Controllers.XboxButton.LB, number);
		bool rightBumper = tinyAPI.Controllers.GetButton(tinyAPI.Controllers.XboxButton.RB, number);
		bool back = tinyAPI.Controllers.GetButton(tinyAPI.Controllers.XboxButton.Back, number);
		bool start = tinyAPI.Controllers.GetButton(tinyAPI.Controllers.XboxButton.Start, number);
		bool up = tinyAPI.Controllers.GetDPad(tinyAPI.Controllers.XboxDPad.Up, number);
		bool down = tinyAPI.Controllers.GetDPad(tinyAPI.Controllers.XboxDPad.Down, number);
		bool left = tinyAPI.Controllers.GetDPad(tinyAPI.Controllers.XboxDPad.Left, number);
		bool right = tinyAPI.Controllers.GetDPad(tinyAPI.Controllers.XboxDPad.Right, number);
		Vector2 stick = deadZone(new Vector2(
			tinyAPI.Controllers.GetAxis(tinyAPI.Controllers.XboxAxis.LeftStickX, number),
			tinyAPI.Controllers.GetAxis(tinyAPI.Controllers.XboxAxis.LeftStickY, number)));
		Vector2 aimStick = deadZone(new Vector2(
			tinyAPI.Controllers.GetAxis(tinyAPI.Controllers.XboxAxis.RightStickX, number),
			tinyAPI.Controllers.GetAxis(tinyAPI.Controllers.XboxAxis.RightStickY, number)));
		bool leftTrigger = tinyAPI.Controllers.GetAxis(tinyAPI.Controllers.XboxAxis.LeftTrigger, number) > TRIGGER_THRESHOLD;
		bool rightTrigger = tinyAPI.Controllers.GetAxis(tinyAPI.Controllers.XboxAxis.RightTrigger, number) > TRIGGER_THRESHOLD;

		if (y) press(Button.Fire, controller);
		if (x) press(Button.AltFire, controller);

		Vector2 move = stick;

		if (x && y && cheatsEnabled())
		{
			_frameCheatMove = Mathf.Max(_frameCheatMove, stick.magnitude);
			readCheatCombo(a, b, leftBumper, rightBumper, back, start, leftTrigger, up, down, left, right, controller);
		}
		else
		{
			Vector2 dpad = new Vector2((right ? 1.0f : 0.0f) - (left ? 1.0f : 0.0f), (up ? 1.0f : 0.0f) - (down ? 1.0f : 0.0f));
			if (dpad != Vector2.zero) move = dpad.normalized;

			if (move.x < -STICK_BUTTON_THRESHOLD) press(Button.LEFT, controller);
			if (move.x > STICK_BUTTON_THRESHOLD) press(Button.RIGHT, controller);
			if (move.y < -STICK_BUTTON_THRESHOLD) press(Button.DOWN, controller);
			if (move.y > STICK_BUTTON_THRESHOLD) press(Button.UP, controller);

			if (a)
			{
				press(Button.Jump, controller);
				press(Button.SignIn, controller);
				press(Button.MenuOk, controller);
			}
			if (b)
			{
				press(Button.MenuBack, controller);
				press(Button.Dance, controller);
			}
			if (x) press(Button.MenuDelete, controller);
			if (y) press(Button.MenuInsert, controller);
			if (leftBumper)
			{
				press(Button.AutoFire, controller);
				press(Button.PrevSelection, controller);
			}
			if (rightBumper) press(Button.NextSelection, controller);
			if (start) press(Button.Menu, controller);
			if (leftTrigger) press(Button.ShowLeftMenu, controller);
			if (rightTrigger) press(Button.ShowRightMenu, controller);
			if (leftBumper && rightBumper && back) press(Button.CheatControls, controller);

			// ControlSettings: pushing the stick up far enough jumps, pushing the aim stick far
			// enough auto-fires.
			ControlSettings settings = controlSettings();
			if (settings != null)
			{
				if (settings.autoJump && stick.y > settings.autoJumpThreshold) press(Button.Jump, controller);
				if (settings.autoFire && aimStick.magnitude > settings.autoFireThreshold) press(Button.AutoFire, controller);
			}
		}

		_frameMove += move;

		// The right stick aims; at rest the left stick does.
		if (aimStick != Vector2.zero)
		{
			_framePadAim += aimStick;
			_framePadAimSet = true;
		}
		else
		{
			_frameStickAim += move;
		}
	}

	/// <summary>
	/// X + Y held: with neither A nor B the d-pad changes level and Start clears the log; with A the
	/// d-pad steps the debug pages and toggles turbo load and preloading; with A + B the d-pad
	/// right toggles auto scene load, Back is suicide, Start kills everything else and the bumpers
	/// wipe or unlock progress; with B the left trigger and bumper zoom, the d-pad rotates the
	/// level and Back resets the game.
	/// </summary>
	private void readCheatCombo(bool a, bool b, bool leftBumper, bool rightBumper, bool back, bool start, bool leftTrigger,
		bool up, bool down, bool left, bool right, Controller controller)
	{
		if (!a && !b)
		{
			if (right) press(Button.NextLevel, controller);
			if (left) press(Button.PrevLevel, controller);
			if (start) press(Button.ClearLog, controller);
		}
		else if (a && !b)
		{
			if (up) press(Button.DebugStateUp, controller);
			if (down) press(Button.DebugStateDown, controller);
			if (left) press(Button.TurboLoad, controller);
			if (right) press(Button.PreloadLevels, controller);
		}
		else if (a && b)
		{
			if (right) press(Button.AutoSceneLoad, controller);
			if (back) press(Button.Suicide, controller);
			if (start) press(Button.KillOthers, controller);
			if (leftBumper) press(Button.WipeProgress, controller);
			if (rightBumper) press(Button.UnlockAll, controller);
		}
		else
		{
			if (leftTrigger) press(Button.ZoomIn, controller);
			if (leftBumper) press(Button.ZoomOut, controller);
			if (up) press(Button.Rotate0, controller);
			if (right) press(Button.Rotate90, controller);
			if (down) press(Button.Rotate180, controller);
			if (left) press(Button.Rotate270, controller);
			if (back) press(Button.Reset, controller);
		}
	}

	private static Vector2 deadZone(Vector2 stick)
	{
		return (stick.magnitude < STICK_DEADZONE) ? Vector2.zero : Vector2.ClampMagnitude(stick, 1.0f);
	}

	private static Vector2 clampVector(Vector2 vector, clampType clamp)
	{
		switch (clamp)
		{
			case clampType.CLAMPED:		return Vector2.ClampMagnitude(vector, 1.0f);
			case clampType.NORMALIZED:	return (vector.sqrMagnitude > 0.0f) ? vector.normalized : vector;
		}
		return vector;
	}

	private void setAim(Vector2 aim)
	{
		_aimForce = aim.magnitude;
		if (_aimForce > 0.0f) _aimDirection = aim / _aimForce;
	}

	/// <summary>
	/// Turns this frame's reading into the analog state. Movement gives a unit direction and a
	/// force; horMoveDirection is -1, 0 or 1 and verMoveDirection the vertical part, both after
	/// turning back by horMoveRotation. Aim comes from the right stick, else from the mouse's
	/// virtual joystick once the mouse has moved, else from the movement; at rest it keeps its
	/// direction with no force.
	/// </summary>
	private void updateAnalog()
	{
		Vector2 move = clampVector(Vector2.ClampMagnitude(_frameMove, 1.0f), clampMode);
		_moveForce = move.magnitude;
		_moveDirection = (_moveForce > 0.0f) ? move / _moveForce : Vector2.zero;

		float angle = horMoveRotation * Mathf.Deg2Rad;
		float cos = Mathf.Cos(angle);
		float sin = Mathf.Sin(angle);
		float horizontal = _moveDirection.x * cos + _moveDirection.y * sin;
		_verMoveDirection = -_moveDirection.x * sin + _moveDirection.y * cos;
		_horMoveDirection = (horizontal > HOR_MOVE_THRESHOLD) ? 1.0f : ((horizontal < -HOR_MOVE_THRESHOLD) ? -1.0f : 0.0f);

		_cheatMoveForce = _frameCheatMove;

		_deltaMousePosition = _frameMouseDelta * (MouseSensitivity * 2.0f);
		if (_deltaMousePosition != Vector2.zero)
		{
			_virtualJoystickPosition += _deltaMousePosition / VIRTUAL_JOYSTICK_PIXELS;
			_useVirtualJoystick = true;
		}
		_virtualJoystickPosition = clampVector(_virtualJoystickPosition, clampMode);

		if (_framePadAimSet)
		{
			_useVirtualJoystick = false;
			setAim(clampVector(Vector2.ClampMagnitude(_framePadAim, 1.0f), clampMode));
		}
		else if (_useVirtualJoystick && _frameMouseRead)
		{
			setAim(_virtualJoystickPosition);
		}
		else
		{
			setAim(clampVector(Vector2.ClampMagnitude(_frameStickAim, 1.0f), clampMode));
		}
	}
}
