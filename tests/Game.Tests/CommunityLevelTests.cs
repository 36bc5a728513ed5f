using System.Collections.Generic;
using System.IO;
using System.Text;
using SimpleJSON;
using Steamworks;
using UnityEngine;
using Xunit;

/// <summary>
/// The community levels: the player's cloud levels and the Workshop (the Steam stand-ins), through
/// the player levels menus, driven with keys.
/// </summary>
public class CommunityLevelTests : GameTest
{
	private static readonly byte[] PREVIEW = new JPGEncoder(new Texture2D(8, 8), 50).GetBytes();

	private void boot()
	{
		GameHost.Boot();
		Assert.True(GameHost.RunUntilLevelStarted());
		Assert.True(GameHost.JoinWithKeyboard());
	}

	/// <summary>
	/// A 29x18 level with a floor on its bottom row, the hero at its left and the exit a few tiles
	/// on.
	/// </summary>
	private static LevelData walkableLevel()
	{
		LevelData data = new LevelData();
		data.levelWidth = 29;
		data.levelHeight = 18;
		for (int i = 0; i < 29 * 18; i++) data.tiles.Add(i < 29 ? 1 : 0);
		data.heroData = new LevelData.HeroData(Hero.HeroType.RegularGuy, 3, 2, true);
		data.exitPortalData = new LevelData.ExitPortalData(8, 1, true);
		return data;
	}

	private static string meta(string title, string description, bool canBeCompleted, ulong publishedFileId = 0)
	{
		JSONNode node = JSON.Parse("{}");
		node["t"] = title;
		node["d"] = description;
		node["a"] = SteamUser.GetSteamID().m_SteamID.ToString();
		node["p"] = (publishedFileId != 0).ToString();
		node["cbc"] = canBeCompleted.ToString();
		if (publishedFileId != 0) node["pfid"] = publishedFileId.ToString();
		return node.ToString();
	}

	/// <summary>
	/// A level in the player's cloud, as the level creator saves it.
	/// </summary>
	private static string saveCloudLevel(string folder, string title, string description, bool canBeCompleted)
	{
		string path = "ugl/" + folder;
		PlatformTools.SteamCloudWriteBytes(path + "/ld", Encoding.UTF8.GetBytes(LevelData.ConvertToJSON(walkableLevel())));
		PlatformTools.SteamCloudWriteBytes(path + "/m", Encoding.UTF8.GetBytes(meta(title, description, canBeCompleted)));
		PlatformTools.SteamCloudWriteBytes(path + "/pv", PREVIEW);
		return path;
	}

	/// <summary>
	/// A public Workshop item with a level's files, as published from another player's cloud.
	/// </summary>
	private ulong publishItem(string title)
	{
		ulong id = 0;
		CallResult<CreateItemResult_t> created = CallResult<CreateItemResult_t>.Create((result, failed) => id = result.m_nPublishedFileId.m_PublishedFileId);
		created.Set(SteamUGC.CreateItem(SteamUtils.GetAppID(), EWorkshopFileType.k_EWorkshopFileTypeFirst));
		Assert.True(EngineHost.RunUntil(() => id != 0, 10));
		string folder = Path.Combine(dataFolder, "upload", id.ToString());
		Directory.CreateDirectory(folder);
		File.WriteAllText(Path.Combine(folder, "ld"), LevelData.ConvertToJSON(walkableLevel()));
		File.WriteAllText(Path.Combine(folder, "m"), meta(title, "by someone", true, id));
		File.WriteAllBytes(Path.Combine(folder, "pv"), PREVIEW);
		UGCUpdateHandle_t update = SteamUGC.StartItemUpdate(SteamUtils.GetAppID(), new PublishedFileId_t(id));
		SteamUGC.SetItemTitle(update, title);
		SteamUGC.SetItemContent(update, folder);
		SteamUGC.SetItemPreview(update, Path.Combine(folder, "pv"));
		SteamUGC.SetItemVisibility(update, ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPublic);
		SteamUGC.SubmitItemUpdate(update, string.Empty);
		EngineHost.RunFrames(2);
		return id;
	}

	private static SteamUGCDetails_t workshopDetails(ulong id)
	{
		UGCQueryHandle_t query = SteamUGC.CreateQueryAllUGCRequest(EUGCQuery.k_EUGCQuery_RankedByPublicationDate, EUGCMatchingUGCType.k_EUGCMatchingUGCType_UsableInGame, SteamUtils.GetAppID(), SteamUtils.GetAppID(), 1);
		SteamUGC.SendQueryUGCRequest(query);
		SteamUGCDetails_t details;
		for (uint i = 0; SteamUGC.GetQueryUGCResult(query, i, out details); i++) {
			if (details.m_nPublishedFileId.m_PublishedFileId == id) return details;
		}
		return new SteamUGCDetails_t();
	}

	/// <summary>
	/// Pause menu, "Player levels", then the entry that many rows down the player levels menu
	/// (1 my levels, 3 subscribed, 4 most popular, 5 most recent); runs until every card is filled.
	/// </summary>
	private List<UserGeneratedLevelMenuOption> openList(int row, int count)
	{
		GameHost.gameGUI.pauseMenu.Show(GameHost.playerManager.joinedPlayers[0], MenuOption.Action.ShowUserGeneratedLevels);
		EngineHost.RunFrames(30);
		GameHost.Tap(KeyCode.Space);
		Assert.True(GameHost.gameGUI.userGeneratedLevelsMainMenu.isActive);
		for (int i = 0; i < row; i++) GameHost.Tap(KeyCode.S);
		GameHost.Tap(KeyCode.Space);
		Assert.True(GameHost.gameGUI.userGeneratedLevelsMenu.isActive);
		Assert.True(EngineHost.RunUntil(() => {
			List<UserGeneratedLevelMenuOption> filled = cards();
			return filled.Count == count && filled.TrueForAll(card => card.ugcLevelData.allDetailsSet);
		}, 600));
		EngineHost.RunFrames(30);
		return cards();
	}

	private static List<UserGeneratedLevelMenuOption> cards()
	{
		List<UserGeneratedLevelMenuOption> cards = new List<UserGeneratedLevelMenuOption>(GameHost.gameGUI.userGeneratedLevelsMenu.menuOptionsHolder.GetComponentsInChildren<UserGeneratedLevelMenuOption>());
		cards.RemoveAll(card => card.ugcLevelData == null);
		cards.Sort((a, b) => a.screenPos.CompareTo(b.screenPos));
		return cards;
	}

	private static List<string> titles(List<UserGeneratedLevelMenuOption> cards)
	{
		return cards.ConvertAll(card => card.ugcLevelData.title);
	}

	private static bool shows(tk2dTextMesh button)
	{
		return button.gameObject.activeSelf;
	}

	/// <summary>
	/// Right to the card at index, down to its button at row, and OK.
	/// </summary>
	private static void activate(int index, int row)
	{
		for (int i = 0; i < index; i++) GameHost.Tap(KeyCode.D);
		for (int i = 0; i < row; i++) GameHost.Tap(KeyCode.S);
		GameHost.Tap(KeyCode.Space);
	}

	[Fact]
	public void MyLevelsListsTheCloudLevelsAndPlaysOne()
	{
		boot();
		saveCloudLevel("100", "First", "Short", false);
		saveCloudLevel("200", "Second", "Long", false);

		List<UserGeneratedLevelMenuOption> list = openList(1, 3);
		Assert.Equal(new[] { "New level", "First", "Second" }, titles(list));
		Assert.True(shows(list[0].createButton));
		Assert.True(shows(list[1].playButton) && shows(list[1].editButton) && shows(list[1].deleteLevelButton));
		Assert.False(shows(list[1].subscribeButton));
		Assert.Equal("NotPublished", list[1].stateSprite.CurrentSprite.name);

		Level hub = GameHost.currentLevel;
		// Down to Delete on the last card, away and back: the card is selected on Play again.
		foreach (KeyCode key in new[] { KeyCode.D, KeyCode.D, KeyCode.S, KeyCode.S, KeyCode.A }) GameHost.Tap(key);
		activate(1, 0);
		Assert.True(GameHost.RunUntilLevelStarted(hub));
		UserGeneratedLevel played = (UserGeneratedLevel)GameHost.currentLevel;
		Assert.Null(played.GetComponent<LevelCreator>());
		Assert.Equal("Second", played.levelData.levelName);
		Assert.False(played.levelData.playTesting);
		// The floor, inside the played level's empty border of two tiles.
		Assert.Equal(TerrainTile.Shape.Full, played.terrainGeneratorA.GetTile(2, 2).shape);
		Assert.Equal(TerrainTile.Shape.Full, played.terrainGeneratorA.GetTile(30, 2).shape);
		Assert.Equal(TerrainTile.Shape.Empty, played.terrainGeneratorA.GetTile(1, 2).shape);
		Assert.Equal(33, played.levelWidth);
	}

	[Fact]
	public void OnlyTitledBeatenLevelsPublishAndDeleteRemovesTheFiles()
	{
		boot();
		string ready = saveCloudLevel("100", "Ready", "Beaten", true);
		saveCloudLevel("200", "Untested", "Not beaten", false);
		string untitled = saveCloudLevel("300", "", "Beaten", true);

		List<UserGeneratedLevelMenuOption> list = openList(1, 4);
		Assert.Equal(new[] { "New level", "Ready", "Untested", "" }, titles(list));
		Assert.True(shows(list[1].publishButton));
		Assert.False(shows(list[2].publishButton));
		Assert.False(shows(list[3].publishButton));

		// Play, edit, publish.
		activate(1, 2);
		Assert.True(EngineHost.RunUntil(() => list[1].ugcLevelData.remoteStorageState == UGCLevelData.RemoteStorageState.Published, 300));
		JSONNode published = JSON.Parse(Encoding.UTF8.GetString(PlatformTools.SteamCloudReadBytes(ready + "/m")));
		ulong id = ulong.Parse(published["pfid"].Value);
		Assert.Equal("True", published["p"].Value);
		Assert.Equal("Ready", workshopDetails(id).m_rgchTitle);
		Assert.Contains("steam://url/CommunityFilePage/" + id, SteamFriends.overlayRequests);
		Assert.False(shows(list[1].deleteLevelButton));

		// Play, edit, delete on the untitled level.
		EngineHost.RunFrames(30);
		activate(2, 2);
		EngineHost.RunFrames(30);
		Assert.Null(PlatformTools.SteamCloudReadBytes(untitled + "/ld"));
		Assert.Null(PlatformTools.SteamCloudReadBytes(untitled + "/m"));
		Assert.Null(PlatformTools.SteamCloudReadBytes(untitled + "/pv"));
		Assert.Equal(new[] { "New level", "Ready", "Untested" }, titles(cards()));
	}

	[Fact]
	public void WorkshopListsRankTheItemsAndSubscribingInstallsOne()
	{
		boot();
		publishItem("First");
		ulong second = publishItem("Second");
		publishItem("Third");
		SteamRemoteStorage.UpdateUserPublishedItemVote(new PublishedFileId_t(second), true);

		Assert.Equal(new[] { "Third", "Second", "First" }, titles(openList(5, 3)));
		GameHost.Tap(KeyCode.Escape);
		GameHost.Tap(KeyCode.Escape);
		EngineHost.RunFrames(30);
		List<UserGeneratedLevelMenuOption> popular = openList(4, 3);
		Assert.Equal(new[] { "Second", "Third", "First" }, titles(popular));
		Assert.True(shows(popular[0].subscribeButton));
		Assert.False(shows(popular[0].playButton));

		activate(0, 0);
		Assert.True(EngineHost.RunUntil(() => popular[0].ugcLevelData.subscribtionState == UGCLevelData.SubscribtionState.Subscribed, 300));
		Assert.Equal(1u, SteamUGC.GetNumSubscribedItems());
		EngineHost.RunFrames(30);
		Assert.True(shows(popular[0].playButton) && shows(popular[0].unsubscribeButton));

		GameHost.Tap(KeyCode.Escape);
		GameHost.Tap(KeyCode.Escape);
		EngineHost.RunFrames(30);
		List<UserGeneratedLevelMenuOption> subscribed = openList(3, 1);
		Assert.Equal(new[] { "Second" }, titles(subscribed));
		// Play, unsubscribe.
		activate(0, 1);
		Assert.True(EngineHost.RunUntil(() => subscribed[0].ugcLevelData.subscribtionState == UGCLevelData.SubscribtionState.Unsubscribed, 300));
		Assert.Equal(0u, SteamUGC.GetNumSubscribedItems());
	}

	[Fact]
	public void FinishingAWorkshopLevelAsksForAVoteThatCounts()
	{
		boot();
		ulong id = publishItem("Rated");
		SteamUGC.SubscribeItem(new PublishedFileId_t(id));
		ulong size;
		string folder;
		bool legacy;
		Assert.True(SteamUGC.GetItemInstallInfo(new PublishedFileId_t(id), out size, out folder, 1024, out legacy));
		LevelData levelData = LevelData.ConvertFromJSON(File.ReadAllText(Path.Combine(folder, "ld")), File.ReadAllText(Path.Combine(folder, "m")));

		Level hub = GameHost.currentLevel;
		GameHost.sceneManager.GoToUserLevel(levelData, SceneManager.TransitionEffect.HardCut);
		Assert.True(GameHost.RunUntilLevelStarted(hub));
		Level played = GameHost.currentLevel;
		Assert.True(EngineHost.RunUntil(() => played.heroes.Count > 0, 600));
		RateLevelMenu rate = GameHost.gameGUI.rateLevelMenu;
		EngineHost.SetKey(KeyCode.D, true);
		bool asked = EngineHost.RunUntil(() => rate.isActive, 1200);
		EngineHost.SetKey(KeyCode.D, false);
		Assert.True(asked);
		EngineHost.RunFrames(30);

		GameHost.Tap(KeyCode.Space);
		EngineHost.RunFrames(10);
		Assert.Equal(1u, workshopDetails(id).m_unVotesUp);
		Assert.True(GameHost.gameGUI.userGeneratedLevelsMenu.isActive);

		// A later vote down replaces it.
		rate.Show(GameHost.playerManager.joinedPlayers[0], levelData, true);
		EngineHost.RunFrames(30);
		GameHost.Tap(KeyCode.S);
		GameHost.Tap(KeyCode.Space);
		EngineHost.RunFrames(10);
		Assert.Equal(0u, workshopDetails(id).m_unVotesUp);
		Assert.Equal(1u, workshopDetails(id).m_unVotesDown);
	}
}
