/*
 * Tracks one local player slot: the controller it is paired with, the user signed in on that
 * controller or the guest user, whether it has joined, and its hat choice. Pair, Unpair, Join and
 * Leave change that state and raise matching events. Every user change goes through getUser, which
 * drops the old user's event handlers and attaches the new user's, so progress events are relayed
 * only for the current user. Manager references come from ObjectPool in Awake, which must run
 * before the other methods. Joining starts a session with a fresh SessionId, and leaving or
 * switching user ends it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class Player
{
	public delegate void PlayerEventDelegate(Player player);
	public event PlayerEventDelegate onPair;
	public event PlayerEventDelegate onUnpair;
	public event PlayerEventDelegate onControllerDisconnected;
	public event PlayerEventDelegate onJoin;
	public event PlayerEventDelegate onLeave;
	public event PlayerEventDelegate onUserSwitch;
	public event PlayerEventDelegate onUserSignOut;
	public delegate void PlayerUserProgressConditionalEventDelegate(Player player, bool success);
	public event PlayerUserProgressConditionalEventDelegate onUserProgressInitialized;
	public event PlayerUserProgressConditionalEventDelegate onUserProgressSaved;
	public event PlayerEventDelegate onUserProgressUpdated;
	public delegate void PlayerHatChangedEventDelegate(Player player, int hat);
	public event PlayerHatChangedEventDelegate onPlayerHatChanged;
	
	public enum Presence
	{
		None = 0,
		Away,
		CurrentActivity,
		Started,
		Stopped
	};

	[SerializeField]
	public int controllerId;
	
	private Controller _controller;
	
	[SerializeField]
	public Hero.HeroType currentHeroType;
	public Hero hero;

	public Guid SessionId;
	[HideInInspector]
	public Presence presence;

	private GameManager _gameManager;
	private PauseManager _pauseManager;
	private ControllerManager _controllerManager;
	private PlayerManager _playerManager;
	private UserManager _userManager;
	private EventManager _eventManager;

	private bool _isJoined;
	private int _number;
	private string _name;
	private User _user;
	
	// Hats
	private int _currentHat = HatsManager.MIN_HAT_NUM;
	
	public Controller controller
	{
		get { return _controller; }
	}
	public PlayerManager manager
	{
		get { return _playerManager; }
	}
	public bool isJoined
	{
		get { return _isJoined; }
	}
	public bool isPaired
	{
		get { return _controller != null; }
	}
	public int number
	{
		get { return _number; }
	}
	public string name
	{
		get { return _name; }
	}
	public string niceName
	{
		// Falls back to the slot name, such as "Player 2", when there is no user or the user's
		// name is empty.
		get { return (user != null && user.name.Length > 0) ? user.name : _name; }
	}

	public User user
	{
		get { return _user; }
	}

	public int currentHat
	{
		get { return _currentHat; }
		set
		{
			setHat(value);
		}
	}

	public override string ToString()
	{
		return "[Player](" + _name + ")";
	}

	public void Awake()
	{
		_gameManager = ObjectPool.gameManager;
		_pauseManager = ObjectPool.pauseManager;
		_controllerManager = ObjectPool.controllerManager;
		_playerManager = ObjectPool.playerManager;
		_userManager = ObjectPool.userManager;
		_eventManager = ObjectPool.eventManager;
		
		// A negative controllerId means the slot starts unpaired.
		if (controllerId < 0)
		{
			_controller = null;
		}
		else
		{
			_controller = _controllerManager.controllers[controllerId];
		}
		
		// The number is the 1-based position in the player manager's array. A player missing from
		// the array gets -1 + 1 = 0 and the name "Player 0".
		int index = Array.IndexOf(_playerManager.players, this);
		_number = index + 1;
		_name = "Player " + _number;
	}
	
	public void OnDestroy()
	{
		_userManager.onUserSwitch -= handleUserSwitch;

		resetUser();
	}
	
	public void SaveState()
	{
		if (_isJoined)
		{
			_eventManager.SendStatsUpdate(this);

			_eventManager.SendGameProgress(this);

			if (_user != null)
			{
				_user.SaveState();
			}
		}
	}

	public void Start()
	{
		_userManager.onUserSwitch += handleUserSwitch;
	}
	
	public void Update()
	{
		// Disconnect checks are skipped while the game is constrained or suspended.
		if (_pauseManager.executionState == PauseManager.ExecutionState.Running)
		{
			if (controller != null)
			{
				if (!_controller.isConnected)
				{
					Unpair();
					
					if (onControllerDisconnected != null)
					{
						onControllerDisconnected(this);
					}
				}
			}
		}
	}

	void startSession()
	{
		SessionId = Guid.NewGuid();
		
		_eventManager.SetPresence(this, Presence.Started);
	}
	
	void endSession()
	{
		_eventManager.SetPresence(this, Presence.Stopped);
	}

	/// <summary>
	/// Each handler is removed before it is added, so repeated calls for the same user never add
	/// duplicate subscriptions; cancel only removes them.
	/// </summary>
	void setupUserEvents(bool cancel = false)
	{
		if (_user != null)
		{
			_user.onSignOutStarted -= handleUserSignOut;
			_user.progress.onInitialized -= handleUserProgressInitialized;
			_user.progress.onSaved -= handleUserProgressSaved;
			_user.progress.onUpdated -= handleUserProgressUpdated;
			_user.progress.onLevelCompleted -= handleUserProgressLevelCompleted;
			
			if (!cancel)
			{
				_user.onSignOutStarted += handleUserSignOut;
				_user.progress.onInitialized += handleUserProgressInitialized;
				_user.progress.onSaved += handleUserProgressSaved;
				_user.progress.onUpdated += handleUserProgressUpdated;
				_user.progress.onLevelCompleted += handleUserProgressLevelCompleted;
			}
		}
	}
	
	void handleUserSwitch(Player player)
	{
		// The user manager announces switches for any player, and only the affected one reacts. It
		// ends the old user's session before fetching the new user and starting a new one.
		if (player == this)
		{
			endSession();
			
			getUser();
			
			startSession();
			
			if (onUserSwitch != null)
			{
				onUserSwitch(this);
			}
		}
	}
	
	void handleUserSignOut()
	{
		// Cleared before getUser reads the controller's activeUserId.
		_controller.ResetActiveUserId();
		
		getUser();

		if (onUserSignOut != null)
		{
			onUserSignOut(this);
		}
	}
	
	void handleUserProgressInitialized(User user, bool success)
	{
		// Progress events carry their user, and events from a user this player no longer holds are
		// ignored.
		if (user == _user)
		{
			setHat();
			
			if (onUserProgressInitialized != null)
			{
				onUserProgressInitialized(this, success);
			}
		}
	}
	
	void handleUserProgressSaved(User user, bool success)
	{
		if (user == _user)
		{
			if (onUserProgressSaved != null)
			{
				onUserProgressSaved(this, success);
			}
		}
	}
	
	void handleUserProgressUpdated(User user)
	{
		if (user == _user)
		{
			if (_isJoined)
			{
				_eventManager.SendStatsUpdate(this);
				
				_eventManager.SendGameProgress(this);
			}
			
			if (onUserProgressUpdated != null)
			{
				onUserProgressUpdated(this);
			}
		}
	}
	
	void handleUserProgressLevelCompleted(User user, Player player, Hero hero, string levelName, UserAchievement.LevelAchievementData achievementData)
	{
		if (user == _user && _isJoined)
		{
			// Achievements are unlocked only when the level supplies data, but completion is
			// reported for any joined player.
			if (achievementData != null)
			{
				user.progress.UnlockAchievements(player, hero, levelName, achievementData);
			}
			
			_eventManager.SendLevelCompleted(this, levelName);
		}
	}

	void resetUser()
	{
		if (_user != null)
		{
			setupUserEvents(true);
			
			_user = null;
		}
	}
	
	void getUser()
	{
		// Detaches the previous user first, so handlers never stay attached to two users.
		resetUser();
		
		// An absent controller or an activeUserId of 0 means no signed-in user, so the shared
		// guest user is used.
		if (_controller != null && _controller.activeUserId > 0)
		{
			_user = _userManager.GetUser(controller.activeUserId);
		}
		else
		{
			_user = _userManager.guestUser;
		}
		
		_user.Awake();
		
		setupUserEvents();
	}

	void setController(Controller controller)
	{
		if (controller != null)
		{
			_controller = controller;
			
			controller.SignIn();
		}
	}
	
	void resetController()
	{
		if (_controller != null)
		{
			_controller.SignOut();
			
			_controller = null;
		}
	}
	
	void setHat()
	{
		// Decides which hat to report without changing _currentHat. The stored hat is kept for a
		// guest in demo mode, while progress is not yet loaded, or once it is collected; otherwise
		// MIN_HAT_NUM is reported. For example, an uncollected stored hat 5 reports MIN_HAT_NUM
		// while 5 stays stored.
		int currentHat = HatsManager.MIN_HAT_NUM;
		
		if (_user.isGuest && _gameManager.inDemoMode)
		{
			currentHat = _currentHat;
		}
		else if (!_user.progress.isInitialized || _user.progress.HatCollected(_currentHat))
		{
			currentHat = _currentHat;
		}
		
		if (onPlayerHatChanged != null)
		{
			onPlayerHatChanged(this, currentHat);
		}
	}
	
	void setHat(int hat)
	{
		_currentHat = hat;
		
		setHat();
	}
	
	/// <summary>
	/// Pairs only an unpaired player, and only with a connected controller no other player uses. It
	/// returns whether a controller is paired afterwards, so an already paired player gets true
	/// with no change.
	/// </summary>
	public bool Pair(Controller controller)
	{
		if (_controller == null)
		{
			if (controller.isConnected && !controller.InUseByOtherPlayer(this))
			{
				setController(controller);
			
				getUser();
				
				if (onPair != null)
				{
					onPair(this);
				}
			}
		}
		
		return (_controller != null);
	}
	
	public void Unpair()
	{
		if (_controller != null)
		{
			resetController();
			
			getUser();
			
			if (onUnpair != null)
			{
				onUnpair(this);
			}
		}
	}
	
	public void Join()
	{
		if (!_isJoined)
		{
			_isJoined = true;
			
			setHat();
			
			startSession();
			
			if (onJoin != null)
			{
				onJoin(this);
			}
		}
	}

	public void Leave(bool force)
	{
		// The last joined player leaves only when forced, as Reset does.
		if (_playerManager.joinedPlayers.Count > 1 || force)
		{
			if (_isJoined)
			{
				if (user != null)
				{
					user.progress.Save();
				}
				
				if (hero != null)
				{
					hero.Remove();
					hero = null;
				}
				
				endSession();
				
				// Unpaired only now: unpairing turns the player into the guest, and the leaving
				// user is the one saved above and reported as stopped.
				Unpair();
				
				resetController();
				
				getUser();
				
				_isJoined = false;
				
				if (onLeave != null)
				{
					onLeave(this);
				}
			}
		}
	}
	
	public void Leave()
	{
		Leave(false);
	}
	
	/// <summary>
	/// Returns the connected controllers not held by another player whose paired user is userId,
	/// refreshing the active user id of each match. A userId of 0 gives an empty list.
	/// </summary>
	public List<Controller> GetAlternativeControllers(ulong userId)
	{
		List<Controller> alternativeControllers = new List<Controller>();
		
		if (userId != 0)
		{
			string str = "Possible alternative controllers: ";
			
			foreach (Controller controller in _controllerManager.controllers)
			{
				if (controller.isConnected && !controller.InUseByOtherPlayer(this))
				{
					str += controller.name + "=" + controller.activeUserId + "," + controller.pairedUserId + " ";
					
					if (controller.pairedUserId == userId)
					{
						alternativeControllers.Add(controller);
						
						controller.RefreshActiveUserId();
					}
				}
			}
			
			Debug.Log(str);
		}
		
		return alternativeControllers;
	}
	
	public void RecoverController()
	{
		_userManager.StartControllerRecovery(this, true);
	}
	
	public void RecoverUser()
	{
		_userManager.StartUserRecovery(this, true);
	}

	public void Reset()
	{
		// Forces a leave even for the last player, then clears controller and user so the slot
		// ends with neither.
		Leave(true);
		
		resetController();
		
		resetUser();
	}
}
