/*
 * Owns the configured Controller array and gives each one its own Controls component on this
 * GameObject. It forwards Unity lifecycle calls to them, and every frame it rebuilds connection
 * counts and keyboard and joystick flags. It also handles cursor lock from input and the pause
 * state.
 */
using UnityEngine;

[System.Serializable]
public class ControllerManager : MonoBehaviour
{
	// External inspector settings

	[SerializeField]
	public Controller[]		controllers				= new Controller[0];

	// Properties

	public bool				cursorLocked			{ get { return _cursorLocked; } }

	public int				connnectedControllers 	{ get { return _connectedControllers; } }
	public int				availableControllers	{ get { return _availableControllers; } }
	
	public bool				hasKeyboard				{ get { return _hasKeyboard; } }
	public bool				hasJoystick				{ get { return _hasJoystick; } }
	
	// Internals

	private int				_connectedControllers;
	private int				_availableControllers;

	private bool			_hasKeyboard;
	private bool			_hasJoystick;

	private bool			_cursorWantsToBeLocked;
	private bool			_cursorLocked;

	private PauseManager	_pauseManager;
	
	// Private methods
	
	private void Awake()
	{
		_pauseManager = ObjectPool.pauseManager;
		
		// Setup controllers array

		for (int i = 0; i < controllers.Length; i++)
			controllers[i].Awake(gameObject.AddComponent<Controls>());
		
		// Setup static controls flags

		Controls.GlobalUseSplitKeyboard  = PlayerPrefs.GetInt("UseSplitKeyboard", 1) == 1;
		// Split keyboard defaults to on (stored as 1); mouse sensitivity defaults to 0.5.
		Controls.MouseSensitivity		 = PlayerPrefs.GetFloat("MouseSensitivity", 0.5f);
		
		// Initialize

		Reset();
	}
	
	private void OnDestroy() { for (int i = 0; i < controllers.Length; i++) controllers[i].OnDestroy(); }
	
	private void Start() { updateControllers(true); }

	private void Update()
	{
		updateControllers();

		// The value reflects requests up to last frame, before this frame's input below.
		_cursorLocked = _cursorWantsToBeLocked;

		// Escape unlocks only while paused; releasing the left mouse button locks only while
		// running.
		if (_pauseManager.isPaused())
		{
			if (Input.GetKeyDown(KeyCode.Escape)) lockCursor(false);
		}
		else
		{
			if (Input.GetMouseButtonUp(0)) lockCursor(true);
		}
	}
	
	public void LockCursor(bool l) { lockCursor(l); }
	
	private void lockCursor(bool lockCursor)
	{
		Screen.lockCursor = lockCursor;
		_cursorWantsToBeLocked = lockCursor;
	}
	
	/// <summary>
	/// Counts are rebuilt from zero each call. Available means connected and not signed in: three
	/// connected with one signed in gives 3 and 2.
	/// </summary>
	private void updateControllers(bool start = false)
	{
		_connectedControllers 	= 0;
		_availableControllers 	= 0;

		_hasKeyboard			= false;
		_hasJoystick			= false;

		for (int i = 0; i < controllers.Length; i++)
		{
			if (start)
				 controllers[i].Start();
			else controllers[i].Update();

			if (controllers[i].isConnected)
			{
				_connectedControllers++;
				if (!controllers[i].isSignedIn) _availableControllers++;

				if (controllers[i].controllerType == Controller.ControllerType.KeyboardAndMouse) _hasKeyboard = true;
				else
				if (controllers[i].controllerType == Controller.ControllerType.Joystick)		 _hasJoystick = true;
			}
		}
	}
	
	/// <summary>
	/// Because Awake calls this, any controller with sign-in already enabled starts its two-second
	/// block.
	/// </summary>
	public void Reset()
	{
		for (int i = 0; i < controllers.Length; i++)
			controllers[i].SignOut();
	}
	
	/// <summary>
	/// The per-controller change results are discarded; this only refreshes the state, skipping the
	/// pause check.
	/// </summary>
	public void RefreshConnectionStatus()
	{
		for (int i = 0; i < controllers.Length; i++)
			controllers[i].ConnectionStatusChanged();
	}
}
