/*
 * Tracks one input device's connection and sign-in state on top of a Controls component. It is not
 * a Unity component: its owner calls Awake, Start, Update and OnDestroy, and Awake must run first
 * because the other methods use the references it stores. Signing in sets the flag, looks up a
 * paired user id, then raises onSignIn. Signing out clears the id and, if sign-in was allowed,
 * blocks it for two seconds of unscaled time.
 */
using System;
using UnityEngine;

[Serializable]
public class Controller
{
	[Serializable]
	public enum ControllerType { None, All, KeyboardAndMouse, Joystick }

	public delegate void ControllerEventDelegate(Controller controller);
	public event ControllerEventDelegate onSignIn;

	public event ControllerEventDelegate onSignInButton;

	[SerializeField]
	public string				name;
	[SerializeField]
	public ControllerType		controllerType;
	[SerializeField]
	public int					controllerNumber;

	// Properties

	public bool isConnected												{ get { return _isConnected; } }
	public bool isSignedIn												{ get { return _isSignedIn; } }

	public ulong id
	{
		// Non-zero only for a connected joystick; keyboard and mouse always report 0.
		get { return (_isConnected && controllerType == ControllerType.Joystick) ? tinyAPI.Controllers.GetControllerId(controllerNumber) : 0L; }
	}

	public ulong activeUserId											{ get { return _activeUserId; } }

	public ulong pairedUserId											{ get { return getPairedUserId(); } }
	
	// Internals

	private GameManager 		_gameManager;
	private PauseManager		_pauseManager;
	private PlayerManager		_playerManager;

	private Controls 			_controls;

	private CallDelayer 		_callDelayer;
	
	private bool 				_readyToSignIn;

	private bool 				_isConnected;
	private bool				_isSignedIn;
	private ulong 				_activeUserId;

	// Public methods

	public override string ToString()
	{
		return "[Controller](" + name + ")";
	}
	/// <summary>
	/// Points the controls at this controller and routes sign-in button releases to handleSignIn,
	/// which OnDestroy later unhooks.
	/// </summary>
	public void	Awake(Controls controls)
	{
		_gameManager	= ObjectPool.gameManager;
		_pauseManager 	= ObjectPool.pauseManager;
		_playerManager	= ObjectPool.playerManager;

		_controls 					= controls;
		_controls.controllerToCheck	= this;
		_controls.onButtonUp[(int)Controls.Button.SignIn] 	+= handleSignIn;

		_callDelayer 				= new CallDelayer();
	}

	public void OnDestroy()
	{
		_controls.onButtonUp[(int)Controls.Button.SignIn] -= handleSignIn;
		_callDelayer.Cancel();
	}

	/// <summary>
	/// Connection is polled only while execution is Running, so isConnected stays stale during a
	/// pause until ConnectionStatusChanged is called.
	/// </summary>
	public void Start() { if (_pauseManager.executionState == PauseManager.ExecutionState.Running) checkConnectionStatus(); }

	public void Update() { if (_pauseManager.executionState == PauseManager.ExecutionState.Running) checkConnectionStatus(); }

	/// <summary>
	/// Returns true only on the call that sees the state flip.
	/// </summary>
	private bool checkConnectionStatus()
	{
		if (_isConnected != _controls.isConnected)
		{
			_isConnected = _controls.isConnected;

			if (_isConnected)	Debug.Log("Controller connected: " + name);
			else				Debug.Log("Controller disconnected: " + name);

			return true;
		}

		return false;
	}
	
	/// <summary>
	/// onSignInButton fires on every release, even when sign-in is disabled or already done.
	/// </summary>
	private void handleSignIn(Controller controller)
	{
		if (onSignInButton != null) onSignInButton(this);

		if (_readyToSignIn && !_isSignedIn)
			SignIn();
	}
	
	/// <summary>
	/// Demo mode gives mode 0, which never exceeds the non-guest count, so _activeUserId is kept.
	/// On Steam with no non-guest users, 1 &gt; 0 and a platform id is fetched; with one such user,
	/// 1 &gt; 1 fails and the current id is kept.
	/// </summary>
	private ulong getPairedUserId()
	{
		ulong steamID 	= _activeUserId;
		int   mode 		= (_gameManager.inDemoMode) ? 0 : ((tinyAPI.Platform.target == tinyAPI.Platform.Steam) ? 1 : -1);
		int   numUsers	= 0;

		for (int i = 0; i < _playerManager.joinedUsers.Count; i++)
		{
			if (!_playerManager.joinedUsers[i].isGuest) numUsers++;
		}

		if (mode < 0 || mode > numUsers)
		{
			if 		(controllerType 	 == ControllerType.Joystick)				steamID = tinyAPI.Controllers.GetUserId(controllerNumber);
			else if (tinyAPI.Platform.target == tinyAPI.Platform.Steam)				steamID = Steamworks.SteamUser.GetSteamID().m_SteamID;
		}

		return steamID;
	}
	
	public void ResetActiveUserId()
	{
		_activeUserId = 0;
	}

	/// <summary>
	/// Resetting first means demo mode or a signed-out controller ends with id 0.
	/// </summary>
	public void RefreshActiveUserId()
	{
		ResetActiveUserId();

		if (_isSignedIn)
			_activeUserId = getPairedUserId();
	}

	public void EnableSignIn(bool enable = true)
	{
		_readyToSignIn 	= enable;
	}

	public void SignIn()
	{
		if (!_isSignedIn)
		{
			_isSignedIn = true;
			
			RefreshActiveUserId();

			if (onSignIn != null) onSignIn(this);
		}
	}
	
	public void SignOut()
	{
		if (_isSignedIn)
		{
			_isSignedIn = false;
			
			ResetActiveUserId();
		}

		if (_readyToSignIn)
		{
			EnableSignIn(false);
			// The re-enable uses time-scale-independent updates, so a paused time scale does not
			// delay it.
			_callDelayer.DelayCall(() => EnableSignIn(), 2f, Holoville.HOTween.UpdateType.TimeScaleIndependentUpdate);
		}
	}

	public bool InUseByPlayer(Player player)
	{
		return player.controller == this;
	}

	public bool InUseByOtherPlayer(Player player)
	{
		for (int i = 0; i < _playerManager.players.Length; i++)
		{
			Player player2 = _playerManager.players[i];
			if (player2 != player && InUseByPlayer(player2)) return true;
		}

		return false;
	}
	
	/// <summary>
	/// Forces a controls update and a check regardless of the pause state.
	/// </summary>
	public bool ConnectionStatusChanged()
	{
		_controls.Update();
		
		return checkConnectionStatus();
	}
	
	public bool UserPairingChanged()
	{
		return (_isConnected && _activeUserId != getPairedUserId());
	}
}
