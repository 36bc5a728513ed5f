// Stand-in for the Steam client's local state: the user, the Workshop item store and the achievements, kept under <data>/steam/.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using SimpleJSON;
using UnityEngine;

namespace Steamworks
{
	internal class WorkshopItem
	{
		public ulong id;
		public ulong owner;
		public string ownerName = string.Empty;
		public uint app;
		public string title = string.Empty;
		public string description = string.Empty;
		public ERemoteStoragePublishedFileVisibility visibility = ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPrivate;
		public long created;
		public ulong previewHandle;
		public Dictionary<ulong, bool> votes = new Dictionary<ulong, bool>();
		public List<ulong> subscribers = new List<ulong>();
		public List<ulong> everSubscribed = new List<ulong>();

		public string contentFolder
		{
			get { return Path.Combine(SteamStore.workshopRoot, "items", id.ToString()); }
		}

		public string previewFile
		{
			get { return Path.Combine(SteamStore.workshopRoot, "previews", id.ToString()); }
		}

		public uint votesUp
		{
			get { uint n = 0; foreach (bool up in votes.Values) if (up) n++; return n; }
		}

		public uint votesDown
		{
			get { return (uint)votes.Count - votesUp; }
		}

		public JSONNode ToJSON()
		{
			JSONClass node = new JSONClass();
			node["id"] = id.ToString();
			node["owner"] = owner.ToString();
			node["ownerName"] = ownerName;
			node["app"] = app.ToString();
			node["title"] = title;
			node["description"] = description;
			node["visibility"].AsInt = (int)visibility;
			node["created"] = created.ToString();
			node["previewHandle"] = previewHandle.ToString();
			JSONClass voteNode = new JSONClass();
			foreach (KeyValuePair<ulong, bool> vote in votes)
			{
				voteNode[vote.Key.ToString()].AsBool = vote.Value;
			}
			node["votes"] = voteNode;
			node["subscribers"] = idList(subscribers);
			node["everSubscribed"] = idList(everSubscribed);
			return node;
		}

		public static WorkshopItem FromJSON(JSONNode node)
		{
			WorkshopItem item = new WorkshopItem();
			item.id = parseULong(node["id"]);
			item.owner = parseULong(node["owner"]);
			item.ownerName = node["ownerName"].Value;
			item.app = (uint)parseULong(node["app"]);
			item.title = node["title"].Value;
			item.description = node["description"].Value;
			item.visibility = (ERemoteStoragePublishedFileVisibility)node["visibility"].AsInt;
			item.created = (long)parseULong(node["created"]);
			item.previewHandle = parseULong(node["previewHandle"]);
			foreach (string voter in node["votes"].Keys)
			{
				item.votes[parseULong(voter)] = node["votes"][voter].AsBool;
			}
			foreach (JSONNode s in node["subscribers"].Childs)
			{
				item.subscribers.Add(parseULong(s));
			}
			foreach (JSONNode s in node["everSubscribed"].Childs)
			{
				item.everSubscribed.Add(parseULong(s));
			}
			return item;
		}

		private static JSONArray idList(List<ulong> ids)
		{
			JSONArray array = new JSONArray();
			foreach (ulong id in ids)
			{
				array.Add(id.ToString());
			}
			return array;
		}

		internal static ulong parseULong(string s)
		{
			ulong value;
			ulong.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
			return value;
		}
	}

	internal static class SteamStore
	{
		// A made-up app id for this local build (no real product uses it).
		public const uint APP_ID = 100000001;
		private const ulong INDIVIDUAL_ACCOUNT_BASE = 76561197960265728UL;

		private static ulong _userId;
		private static string _userName;
		private static List<WorkshopItem> _items;
		private static ulong _nextItemId;
		private static ulong _nextHandle;
		private static HashSet<string> _achievements;

		public static string root
		{
			get { return Path.Combine(Application.persistentDataPath, "steam"); }
		}

		public static string cloudRoot
		{
			get { return Path.Combine(root, "cloud"); }
		}

		public static string workshopRoot
		{
			get { return Path.Combine(root, "workshop"); }
		}

		private static string indexFile
		{
			get { return Path.Combine(workshopRoot, "index.json"); }
		}

		private static string achievementsFile
		{
			get { return Path.Combine(root, "achievements.txt"); }
		}

		public static void Reset()
		{
			_userId = 0;
			_userName = null;
			_items = null;
			_achievements = null;
			SteamRemoteStorage.ResetMemory();
			SteamUGC.ResetMemory();
			SteamFriends.ResetMemory();
		}

		// The local user: made once (id and name) and kept in <data>/steam/user.txt.
		public static ulong userId
		{
			get { loadUser(); return _userId; }
		}

		public static string userName
		{
			get { loadUser(); return _userName; }
		}

		private static void loadUser()
		{
			SteamAPI.Hook();
			if (_userId != 0)
			{
				return;
			}
			string file = Path.Combine(root, "user.txt");
			if (File.Exists(file))
			{
				string[] lines = File.ReadAllLines(file);
				if (lines.Length > 0)
				{
					_userId = WorkshopItem.parseULong(lines[0].Trim());
					_userName = lines.Length > 1 ? lines[1] : string.Empty;
				}
			}
			if (_userId == 0)
			{
				_userId = INDIVIDUAL_ACCOUNT_BASE + (ulong)new System.Random().Next(1, int.MaxValue);
				_userName = Environment.GetEnvironmentVariable("USER");
				if (string.IsNullOrEmpty(_userName))
				{
					_userName = "Player";
				}
				Directory.CreateDirectory(root);
				File.WriteAllLines(file, new string[] { _userId.ToString(), _userName });
			}
		}

		// Names of the users this client knows: the local user and the owners of stored Workshop items.
		public static string PersonaName(ulong steamId)
		{
			if (steamId == userId)
			{
				return userName;
			}
			foreach (WorkshopItem item in items)
			{
				if (item.owner == steamId && item.owner != 0)
				{
					return item.ownerName;
				}
			}
			return null;
		}

		public static List<WorkshopItem> items
		{
			get
			{
				SteamAPI.Hook();
				if (_items == null)
				{
					loadItems();
				}
				return _items;
			}
		}

		public static WorkshopItem FindItem(ulong id)
		{
			return items.Find(item => item.id == id);
		}

		private static void loadItems()
		{
			_items = new List<WorkshopItem>();
			_nextItemId = 1;
			_nextHandle = 1;
			if (!File.Exists(indexFile))
			{
				return;
			}
			JSONNode index = JSON.Parse(File.ReadAllText(indexFile));
			_nextItemId = Math.Max(1, WorkshopItem.parseULong(index["nextId"]));
			_nextHandle = Math.Max(1, WorkshopItem.parseULong(index["nextHandle"]));
			foreach (JSONNode node in index["items"].Childs)
			{
				_items.Add(WorkshopItem.FromJSON(node));
			}
		}

		public static void SaveItems()
		{
			JSONClass index = new JSONClass();
			index["nextId"] = _nextItemId.ToString();
			index["nextHandle"] = _nextHandle.ToString();
			JSONArray list = new JSONArray();
			foreach (WorkshopItem item in items)
			{
				list.Add(item.ToJSON());
			}
			index["items"] = list;
			Directory.CreateDirectory(workshopRoot);
			File.WriteAllText(indexFile, index.ToString());
		}

		public static WorkshopItem NewItem(uint app)
		{
			if (_items == null)
			{
				loadItems();
			}
			WorkshopItem item = new WorkshopItem();
			item.id = _nextItemId++;
			item.owner = userId;
			item.ownerName = userName;
			item.app = app;
			item.created = DateTime.UtcNow.Ticks;
			_items.Add(item);
			SaveItems();
			return item;
		}

		public static ulong NewHandle()
		{
			if (_items == null)
			{
				loadItems();
			}
			return _nextHandle++;
		}

		// Achievements: the names of the unlocked ones, one a line in <data>/steam/achievements.txt.
		public static HashSet<string> achievements
		{
			get
			{
				SteamAPI.Hook();
				if (_achievements == null)
				{
					_achievements = new HashSet<string>();
					if (File.Exists(achievementsFile))
					{
						foreach (string line in File.ReadAllLines(achievementsFile))
						{
							if (line.Length > 0)
							{
								_achievements.Add(line);
							}
						}
					}
				}
				return _achievements;
			}
		}

		public static void SaveAchievements()
		{
			List<string> names = new List<string>(achievements);
			names.Sort(StringComparer.Ordinal);
			Directory.CreateDirectory(root);
			File.WriteAllLines(achievementsFile, names);
		}
	}
}
