using UnityEngine;
using Steamworks;

/// <summary>
/// A signed-in user, or the guest when the id is 0, with the progress kept for it. On Steam the id
/// is the Steam id and the name is the Steam persona name; the guest has no name of its own.
/// </summary>
public class User
{
	public delegate void UserEventDelegate();
	// Sign-out only happens on consoles, whose branches are empty here, so nothing raises it on
	// Steam or the desktop.
	public event UserEventDelegate onSignOutStarted;

	private const string GUEST_NAME = "Guest";

	private ulong _id;
	private string _name;
	private string _niceName;
	private UserProgress _progress;
	private bool _isAwake;

	public User(ulong id)
	{
		_id = id;
		_progress = new UserProgress(this);

		RefreshDisplayInfo();
	}

	public ulong id
	{
		get { return _id; }
	}

	public bool isGuest
	{
		get { return _id == 0; }
	}

	/// <summary>
	/// Empty when the user has no name, as the guest never has.
	/// </summary>
	public string name
	{
		get { return _name; }
	}

	/// <summary>
	/// The name, else "Guest" for the guest and the id for a user with no name.
	/// </summary>
	public string niceName
	{
		get { return _niceName; }
	}

	public UserProgress progress
	{
		get { return _progress; }
	}

	/// <summary>
	/// Each player that takes the user calls this; only the first call wakes the progress, so a user
	/// shared by players, like the guest, keeps what it has.
	/// </summary>
	public void Awake()
	{
		RefreshDisplayInfo();

		if (!_isAwake)
		{
			_isAwake = true;

			_progress.Awake();
		}
	}

	public void OnDestroy()
	{
		_isAwake = false;

		_progress.OnDestroy();
	}

	public void SaveState()
	{
		_progress.Save();
	}

	public void RefreshDisplayInfo()
	{
		_name = string.Empty;

		if (!isGuest && tinyAPI.Platform.target == tinyAPI.Platform.Steam && SteamManager.Initialized)
		{
			if (SteamUser.GetSteamID().m_SteamID == _id)
			{
				_name = SteamFriends.GetPersonaName();
			}
			else
			{
				_name = SteamFriends.GetFriendPersonaName(new CSteamID(_id));
			}

			if (_name == null)
			{
				_name = string.Empty;
			}
		}

		if (_name.Length > 0)
		{
			_niceName = _name;
		}
		else
		{
			_niceName = isGuest ? GUEST_NAME : _id.ToString();
		}
	}
}
