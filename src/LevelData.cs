using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// A user level as the level creator edits it, the user level plays it and the cloud or Workshop
/// keeps it. It is stored in two files: the level file ("ld", ConvertToJSON) with the grid, items,
/// hero and exit portal, and the metadata file ("m", written by LevelCreator and UGCLevelData) with
/// the title (t), folder (f), author (a), description (d), published flag (p), can-be-completed
/// flag (cbc) and Workshop id (pfid). ConvertFromJSON reads both back into one LevelData.
/// </summary>
[Serializable]
public class LevelData
{
	/// <summary>
	/// The world a user level is set in. Forest (the editor's name), Grass (the terrain's name) and
	/// Factory (the spikes' name) are one and the same default world.
	/// </summary>
	public enum Environment
	{
		Forest = 0,
		Grass = Forest,
		Factory = Forest,
		Snow = 1,
		Cave = 2,
		Cake = 3,
		Spaceship = 4,
		Lair = 5,
		Guts = 6,
		Final = 7
	}

	[Serializable]
	public class HeroData
	{
		public Hero.HeroType heroType;
		public int x;
		public int y;
		public bool enabled;

		public HeroData(Hero.HeroType heroType, int x, int y, bool enabled)
		{
			this.heroType = heroType;
			this.x = x;
			this.y = y;
			this.enabled = enabled;
		}
	}

	[Serializable]
	public class ExitPortalData
	{
		public int x;
		public int y;
		public bool enabled;

		public ExitPortalData(int x, int y, bool enabled)
		{
			this.x = x;
			this.y = y;
			this.enabled = enabled;
		}
	}

	/// <summary>
	/// An item by its saved name (ItemsGenerator.itemTypeToItemName), so the item follows the
	/// level's world when it is loaded.
	/// </summary>
	[Serializable]
	public class ItemData
	{
		public string itemName;
		public int x;
		public int y;

		public ItemData(string itemName, int x, int y)
		{
			this.itemName = itemName;
			this.x = x;
			this.y = y;
		}
	}

	public string levelName = string.Empty;
	public string description = string.Empty;
	// Empty until the level is first saved; LevelCreator then names its cloud folder.
	public string localFileName = string.Empty;

	public int levelWidth;
	public int levelHeight;
	public Environment environment = Environment.Forest;

	// One entry a cell, row by row from the bottom-left: ones = layer A shape, tens = layer B
	// shape, hundreds = water (see UserGeneratedLevel).
	public List<int> tiles = new List<int>();
	public List<ItemData> items = new List<ItemData>();
	public HeroData heroData = new HeroData(Hero.HeroType.RegularGuy, 0, 0, false);
	public ExitPortalData exitPortalData = new ExitPortalData(0, 0, false);

	public bool canBeCompleted;
	// Set for a play-test run from the editor only; it is not saved.
	public bool playTesting;

	public ulong steamAuthorId;
	public ulong steamPublishedFileId;

	/// <summary>
	/// The level file: every field that the metadata file doesn't hold, except playTesting.
	/// </summary>
	public static string ConvertToJSON(LevelData levelData)
	{
		JSONClass json = new JSONClass();
		json["levelWidth"] = new JSONData(levelData.levelWidth);
		json["levelHeight"] = new JSONData(levelData.levelHeight);
		json["environment"] = levelData.environment.ToString();

		JSONArray tiles = new JSONArray();
		foreach (int tile in levelData.tiles)
		{
			tiles.Add(new JSONData(tile));
		}
		json["tiles"] = tiles;

		JSONArray items = new JSONArray();
		foreach (ItemData itemData in levelData.items)
		{
			JSONClass item = new JSONClass();
			item["itemName"] = itemData.itemName ?? string.Empty;
			item["x"] = new JSONData(itemData.x);
			item["y"] = new JSONData(itemData.y);
			items.Add(item);
		}
		json["items"] = items;

		JSONClass hero = new JSONClass();
		hero["heroType"] = levelData.heroData.heroType.ToString();
		hero["x"] = new JSONData(levelData.heroData.x);
		hero["y"] = new JSONData(levelData.heroData.y);
		hero["enabled"] = new JSONData(levelData.heroData.enabled);
		json["heroData"] = hero;

		JSONClass exitPortal = new JSONClass();
		exitPortal["x"] = new JSONData(levelData.exitPortalData.x);
		exitPortal["y"] = new JSONData(levelData.exitPortalData.y);
		exitPortal["enabled"] = new JSONData(levelData.exitPortalData.enabled);
		json["exitPortalData"] = exitPortal;

		return json.ToString();
	}

	/// <summary>
	/// A missing key keeps the field's default, so an empty metadata text gives an untitled level.
	/// </summary>
	public static LevelData ConvertFromJSON(string levelJson, string metaJson)
	{
		LevelData levelData = new LevelData();

		JSONNode json = JSON.Parse(levelJson);
		levelData.levelWidth = json["levelWidth"].AsInt;
		levelData.levelHeight = json["levelHeight"].AsInt;
		levelData.environment = parseEnum(json["environment"].Value, Environment.Forest);

		foreach (JSONNode tile in json["tiles"].Childs)
		{
			levelData.tiles.Add(tile.AsInt);
		}

		foreach (JSONNode item in json["items"].Childs)
		{
			levelData.items.Add(new ItemData(item["itemName"].Value, item["x"].AsInt, item["y"].AsInt));
		}

		JSONNode hero = json["heroData"];
		levelData.heroData = new HeroData(parseEnum(hero["heroType"].Value, Hero.HeroType.RegularGuy), hero["x"].AsInt, hero["y"].AsInt, hero["enabled"].AsBool);

		JSONNode exitPortal = json["exitPortalData"];
		levelData.exitPortalData = new ExitPortalData(exitPortal["x"].AsInt, exitPortal["y"].AsInt, exitPortal["enabled"].AsBool);

		JSONNode meta = JSON.Parse(metaJson);
		levelData.levelName = meta["t"].Value;
		levelData.localFileName = meta["f"].Value;
		levelData.description = meta["d"].Value;
		ulong.TryParse(meta["a"].Value, out levelData.steamAuthorId);
		ulong.TryParse(meta["pfid"].Value, out levelData.steamPublishedFileId);
		bool.TryParse(meta["cbc"].Value, out levelData.canBeCompleted);

		return levelData;
	}

	// A name or number of the enum; anything else gives the fallback.
	private static T parseEnum<T>(string value, T fallback) where T : struct
	{
		T result;
		if (Enum.TryParse<T>(value, true, out result))
		{
			return result;
		}
		return fallback;
	}
}
