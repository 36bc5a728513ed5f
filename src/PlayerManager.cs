/*
 * Drives a fixed, serialized array of Player objects that are not components themselves: Awake
 * initializes each one, subscribes to its events and resets it, while Start and Update forward to
 * each player's Start and Update through updatePlayers. Player events come back through the
 * handlers, which keep the joined list in step with join and leave, choose between leaving and
 * recovery when a controller or user is lost, and re-raise them as manager events. SaveState
 * queues the joined players, and onStateSaved fires once their successful progress saves have
 * emptied that queue. OnDestroy detaches every handler before calling each player's OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Owns the Player entries, drives their Awake, Start and Update, and relays their events.
/// </summary>
public class PlayerManager : MonoBehaviour
{
	/// <summary>
	/// Read only for the demo-mode check in handlePlayerJoin.
	/// </summary>
	private GameManager _gameManager;

	public delegate void PlayerManagerEventDelegate();
	public event PlayerManagerEventDelegate onStateSaved;

	public delegate void PlayerManagerPlayerEventDelegate(Player player);
	public event PlayerManagerPlayerEventDelegate onPlayerPair;
	public event PlayerManagerPlayerEventDelegate onPlayerUnpair;
	public event PlayerManagerPlayerEventDelegate onPlayerControllerDisconnected;
	public event PlayerManagerPlayerEventDelegate onPlayerJoin;
	public event PlayerManagerPlayerEventDelegate onPlayerLeave;
	public event PlayerManagerPlayerEventDelegate onPlayerUserSwitch;
	public event PlayerManagerPlayerEventDelegate onPlayerUserProgressInitialized;
	public event PlayerManagerPlayerEventDelegate onPlayerUserProgressSaved;
	public event PlayerManagerPlayerEventDelegate onPlayerUserProgressUpdated;

	/// <summary>
	/// Order matters: Player.Awake looks itself up here, so index 0 becomes "Player 1". The loops
	/// below call members on each entry without checking for null.
	/// </summary>
	[SerializeField]
	public Player[] players = new Player[0];

	/// <summary>
	/// Changed only by handlePlayerJoin and handlePlayerLeave, so it follows the players' own
	/// onJoin and onLeave events and keeps join order.
	/// </summary>
	private List<Player> _joinedPlayers = new List<Player>();

	public List<Player> joinedPlayers
	{
		get { return _joinedPlayers; }
	}

	/// <summary>
	/// Builds a new list on every read; a user held by several joined players appears once, and
	/// players with no user are skipped.
	/// </summary>
	public List<User> joinedUsers
	{
		get
		{
			List<User> users = new List<User>();

			for (int i = 0; i < _joinedPlayers.Count; i++)
			{
				if (_joinedPlayers[i].user != null && !users.Contains(_joinedPlayers[i].user))
				{
					users.Add(_joinedPlayers[i].user);
				}
			}

			return users;
		}
	}

	/// <summary>
	/// Players whose successful save is still awaited since the last SaveState call.
	/// </summary>
	private List<Player> _stateSavingPlayers = new List<Player>();
	
	private void Awake()
	{
		_gameManager = ObjectPool.gameManager;

		// Players are plain serialized objects, not components, so the manager calls their
		// lifecycle methods itself.
		for (int i = 0; i < players.Length; i++)
		{
			players[i].Awake();
			
			players[i].onPair += handlePlayerPair;
			players[i].onUnpair += handlePlayerUnpair;
			players[i].onControllerDisconnected += handlePlayerControllerDisconnected;
			players[i].onJoin += handlePlayerJoin;
			players[i].onLeave += handlePlayerLeave;
			
			players[i].onUserSwitch += handlePlayerUserSwitch;
			players[i].onUserSignOut += handlePlayerUserSignOut;
			players[i].onUserProgressInitialized += handlePlayerUserProgressInitialized;
			players[i].onUserProgressSaved += handlePlayerUserProgressSaved;
			players[i].onUserProgressUpdated += handlePlayerUserProgressUpdated;
		}
		
		// Runs after subscribing. Player.Awake may have taken a controller from controllerId, and
		// Reset's resetController signs that controller out and clears it, so every player starts
		// unpaired and with no user.
		Reset();
	}
	
	private void OnDestroy()
	{
		for (int i = 0; i < players.Length; i++)
		{
			players[i].onPair -= handlePlayerPair;
			players[i].onUnpair -= handlePlayerUnpair;
			players[i].onControllerDisconnected -= handlePlayerControllerDisconnected;
			players[i].onJoin -= handlePlayerJoin;
			players[i].onLeave -= handlePlayerLeave;
			
			players[i].onUserSwitch -= handlePlayerUserSwitch;
			players[i].onUserSignOut -= handlePlayerUserSignOut;
			players[i].onUserProgressInitialized -= handlePlayerUserProgressInitialized;
			players[i].onUserProgressSaved -= handlePlayerUserProgressSaved;
			players[i].onUserProgressUpdated -= handlePlayerUserProgressUpdated;
			
			players[i].OnDestroy();
		}
	}
	
	private void OnApplicationQuit()
	{
		SaveState();
	}
	
	private void Start()
	{
		// Each player's Start subscribes to the user manager's user-switch event; later frames
		// call Update, which checks for lost controllers.
		updatePlayers(true);
	}

	private void Update()
	{
		updatePlayers();
	}
	
	private void updatePlayers(bool start = false)
	{
		for (int i = 0; i < players.Length; i++)
		{
			if (start)
			{
				players[i].Start();
			}
			else
			{
				players[i].Update();
			}
		}
	}
	
	void handlePlayerPair(Player player)
	{
		// controller is not null here, because Pair raises onPair only after setController has
		// stored it.
		Debug.Log(player.name + " paired to " + player.controller.name);

		if (onPlayerPair != null)
		{
			onPlayerPair(player);
		}
	}
	
	void handlePlayerUnpair(Player player)
	{
		Debug.Log(player.name + " unpaired");
		
		if (onPlayerUnpair != null)
		{
			onPlayerUnpair(player);
		}
	}
	
	void handlePlayerControllerDisconnected(Player player)
	{
		Debug.Log(player.name + " lost controller connection");

		// With other players still joined the disconnected one leaves; the last player keeps the
		// slot and starts controller recovery.
		if (_joinedPlayers.Count > 1)
		{
			player.Leave();
		}
		else
		{
			player.RecoverController();
		}
		
		if (onPlayerControllerDisconnected != null)
		{
			onPlayerControllerDisconnected(player);
		}
	}

	void handlePlayerJoin(Player player)
	{
		Debug.Log(player.name + " joined game");
		
		// Keeps a player from being listed twice if onJoin is raised again.
		if (!_joinedPlayers.Contains(player))
		{
			_joinedPlayers.Add(player);
		}
		
		if (onPlayerJoin != null)
		{
			onPlayerJoin(player);

			// In demo mode every joiner after the first gets a random hat; MAX_HAT_NUM + 1 makes
			// the int range include MAX_HAT_NUM. This only happens when onPlayerJoin has a
			// subscriber.
			if (_gameManager.inDemoMode && _joinedPlayers.Count > 1)
			{
				player.currentHat = Random.Range(HatsManager.MIN_HAT_NUM, HatsManager.MAX_HAT_NUM + 1);
			}
		}
	}
	
	void handlePlayerLeave(Player player)
	{
		Debug.Log(player.name + " left game");
		
		if (_joinedPlayers.Contains(player))
		{
			_joinedPlayers.Remove(player);
		}
		
		if (onPlayerLeave != null)
		{
			onPlayerLeave(player);
		}
	}
	
	void handlePlayerUserSwitch(Player player)
	{
		// user is dereferenced without a check; Player's handleUserSwitch calls getUser, which
		// always assigns a user, before raising this event.
		Debug.Log(player.name + " switched to user " + player.user.id + " (" + player.user.niceName + ")");
		
		if (onPlayerUserSwitch != null)
		{
			onPlayerUserSwitch(player);
		}
	}
	
	void handlePlayerUserProgressInitialized(Player player, bool success)
	{
		// Failed initializations are not relayed.
		if (success)
		{
			if (onPlayerUserProgressInitialized != null)
			{
				onPlayerUserProgressInitialized(player);
			}
		}
	}
	
	void handlePlayerUserSignOut(Player player)
	{
		Debug.Log(player.name + " user signed out");
		
		if (_joinedPlayers.Count > 1)
		{
			player.Leave();
		}
		else
		{
			player.RecoverUser();
		}
		
		// Always send User Switch, because if R2 is guest, then don't recover, guest logout, then R2 signs in
		if (onPlayerUserSwitch != null)
		{
			onPlayerUserSwitch(player);
		}
	}
	
	void handlePlayerUserProgressSaved(Player player, bool success)
	{
		if (success)
		{
			if (onPlayerUserProgressSaved != null)
			{
				onPlayerUserProgressSaved(player);
			}
			
			// onStateSaved fires once when the last player queued by SaveState reports a
			// successful save; failed saves stay queued.
			if (_stateSavingPlayers.Count > 0)
			{
				// With two players queued, the first successful save leaves one and the second
				// leaves zero and fires onStateSaved. A save from a player who is not queued
				// removes nothing.
				_stateSavingPlayers.Remove(player);
				
				if (_stateSavingPlayers.Count <= 0 && onStateSaved != null)
				{
					onStateSaved();
				}
			}
		}
	}
	
	void handlePlayerUserProgressUpdated(Player player)
	{
		if (onPlayerUserProgressUpdated != null)
		{
			onPlayerUserProgressUpdated(player);
		}
	}

	public void Reset()
	{
		for (int i = 0; i < players.Length; i++)
		{
			players[i].Reset();
		}
	}
	
	public void RefreshDisplayInfo()
	{
		for (int i = 0; i < _joinedPlayers.Count; i++)
		{
			_joinedPlayers[i].user.RefreshDisplayInfo();
		}
	}
	
	/// <summary>
	/// With no joined players the list stays empty and onStateSaved never fires.
	/// </summary>
	public void SaveState()
	{
		// Drops players still pending from an earlier call, so only the latest round can fire
		// onStateSaved.
		_stateSavingPlayers.Clear();
		
		for (int i = 0; i < _joinedPlayers.Count; i++)
		{
			// Queued before its SaveState runs, so a save that completes during that call already
			// finds the player in the list.
			_stateSavingPlayers.Add(_joinedPlayers[i]);
			
			_joinedPlayers[i].SaveState();
		}
	}
}
