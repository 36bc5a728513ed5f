using System.Collections.Generic;
using System.Text;
using Steamworks;
using UnityEngine;
using Xunit;

/// <summary>
/// The level creator, driven with the mouse (its cursor follows the mouse's movement) and keys.
/// </summary>
public class LevelCreatorTests : GameTest
{
	private LevelCreator _creator;
	private UserGeneratedLevel _level;
	private CreatorMenu _menu;
	/// <summary>
	/// Kept across calls, because the cursor follows the mouse's movement, not its position.
	/// </summary>
	private Vector3 _mouse = new Vector3(640f, 360f, 0f);

	private void openCreator()
	{
		GameHost.Boot();
		Assert.True(GameHost.RunUntilLevelStarted());
		Assert.True(GameHost.JoinWithKeyboard());
		Level previous = GameHost.currentLevel;
		// Pause menu, "Player levels", "Create new level".
		GameHost.gameGUI.pauseMenu.Show(GameHost.playerManager.joinedPlayers[0], MenuOption.Action.ShowUserGeneratedLevels);
		EngineHost.RunFrames(30);
		GameHost.Tap(KeyCode.Space);
		GameHost.Tap(KeyCode.Space);
		Assert.True(GameHost.RunUntilLevelStarted(previous));
		findCreator();
	}

	private void findCreator()
	{
		_creator = GameHost.currentLevel.GetComponent<LevelCreator>();
		Assert.NotNull(_creator);
		_level = _creator.GetComponent<UserGeneratedLevel>();
		_menu = _creator.menu;
		EngineHost.SetMousePosition(_mouse);
		EngineHost.RunFrames(2);
	}

	private void pointAt(Vector2 screen)
	{
		// Each step adds the remaining gap to the mouse, up to 4 tries, until the cursor is within
		// 0.5 px of the target.
		for (int i = 0; i < 4 && (screen - _creator.cursor.screenPositon).magnitude > 0.5f; i++) {
			Vector2 delta = screen - _creator.cursor.screenPositon;
			_mouse += new Vector3(delta.x, delta.y, 0f);
			EngineHost.SetMousePosition(_mouse);
			EngineHost.RunFrames(2);
		}
	}

	private void button(bool down)
	{
		// Two frames let the editor see the press or release on a frame of its own.
		EngineHost.SetMouseButton(0, down);
		EngineHost.RunFrames(2);
	}

	private void click()
	{
		button(true);
		button(false);
	}

	private void clickItem(CreatorMenuItem item)
	{
		pointAt(_creator.guiCam.WorldToScreenPoint(item.transform.position));
		click();
	}

	private void choose(CreatorMenuItem item, string subItem)
	{
		clickItem(item);
		// Find gives null for an unknown sub item name, and clickItem then throws on
		// item.transform.
		clickItem(item.subItems.Find(s => s.name == subItem));
	}

	private Vector2 cell(int x, int y)
	{
		// The +0.5 aims at the cell's centre; for example, cell(10, 5) points at world (10.5,
		// 5.5).
		return _creator.gameCam.camera.WorldToScreenPoint(new Vector3(x + 0.5f, y + 0.5f, 0f));
	}

	private void clickCell(int x, int y)
	{
		pointAt(cell(x, y));
		click();
	}

	private TerrainTile.Shape shape(TerrainGenerator terrain, int x, int y)
	{
		return terrain.GetTile(x, y).shape;
	}

	/// <summary>
	/// Drags a border of the size outline by (dx, dy) pixels, in steps the editor follows.
	/// </summary>
	private void dragBorder(LevelSizeBorder border, float dx, float dy)
	{
		pointAt(_creator.guiCam.WorldToScreenPoint(border.transform.position));
		button(true);
		for (int i = 0; i < 20; i++) {
			// Twenty equal steps; a 2000 px drag moves 100 px per step.
			_mouse += new Vector3(dx / 20f, dy / 20f, 0f);
			EngineHost.SetMousePosition(_mouse);
			EngineHost.RunFrames(2);
		}
		button(false);
		// The checks after a drag read the size only after these frames.
		EngineHost.RunFrames(40);
	}

	private void type(string text, KeyCode end)
	{
		EngineHost.TypeText(text);
		EngineHost.RunFrames(2);
		GameHost.Tap(end);
	}

	private static string sprite(CreatorMenuItem item)
	{
		return item.sprite.CurrentSprite.name;
	}

	[Fact]
	public void PaintingPlacingAndErasingEditTheGrid()
	{
		openCreator();

		// The first tile (layer A, full) paints every cell the held button passes.
		clickItem(_menu.tileItem);
		pointAt(cell(10, 5));
		button(true);
		// Moving with the button held paints cells 11 to 14 as well as 10.
		for (int x = 11; x <= 14; x++) pointAt(cell(x, 5));
		button(false);
		for (int x = 10; x <= 14; x++) Assert.Equal(TerrainTile.Shape.Full, shape(_level.terrainGeneratorA, x, 5));
		Assert.Equal(TerrainTile.Shape.Full, shape(_level.terrainGeneratorAVisible, 12, 5));

		// A slope on layer B leaves layer A the matching other half of the cell.
		choose(_menu.tileItem, "Tile2_TopSlopeUp");
		clickCell(12, 5);
		Assert.Equal(TerrainTile.Shape.TopSlopeUp, shape(_level.terrainGeneratorB, 12, 5));
		// A top slope on B leaves A the bottom slope of the same cell.
		Assert.Equal(TerrainTile.Shape.BottomSlopeUp, shape(_level.terrainGeneratorA, 12, 5));

		choose(_menu.itemItem, "Water");
		clickCell(16, 8);
		Assert.Equal(TerrainTile.Shape.Full, shape(_level.waterTerrainGenerator, 16, 8));
		// Items go on empty cells only.
		choose(_menu.itemItem, "SpikesUp");
		clickCell(13, 5);
		// Cell 13,5 holds painted tile, so the spikes are refused there.
		Assert.Null(_creator.itemsGenerator.GetItemAtPosition(13, 5));
		clickCell(11, 6);
		Assert.Equal(ItemsGenerator.ItemType.SpikesUp, _creator.itemsGenerator.GetItemAtPosition(11, 6).itemData.itemType);

		// The hero needs a clear 3x3 area: next to the spikes it is refused.
		clickItem(_menu.heroItem);
		clickCell(11, 7);
		Assert.False(_level.heroPositioner.enabled);
		clickCell(18, 9);
		Assert.True(_level.heroPositioner.enabled);
		Assert.Equal(new Vector2(18, 9), new Vector2(_level.heroPositioner.x, _level.heroPositioner.y));
		clickItem(_menu.exitPortalItem);
		clickCell(14, 5);
		// Cell 14,5 is part of the floor, so the portal is refused there.
		Assert.False(_level.exitPortalPositioner.enabled);
		clickCell(20, 6);
		Assert.True(_level.exitPortalPositioner.enabled);

		clickItem(_menu.deleteItem);
		clickCell(10, 5);
		clickCell(11, 6);
		clickCell(16, 8);
		clickCell(20, 6);
		EngineHost.RunFrames(2);
		Assert.Equal(TerrainTile.Shape.Empty, shape(_level.terrainGeneratorA, 10, 5));
		Assert.Equal(TerrainTile.Shape.Empty, shape(_level.terrainGeneratorAVisible, 10, 5));
		Assert.Null(_creator.itemsGenerator.GetItemAtPosition(11, 6));
		Assert.Equal(TerrainTile.Shape.Empty, shape(_level.waterTerrainGenerator, 16, 8));
		Assert.False(_level.exitPortalPositioner.enabled);
		// Deleting spikes, water and portal leaves the hero in place.
		Assert.True(_level.heroPositioner.enabled);
	}

	[Fact]
	public void DraggingTheBordersResizesWithinTheLimits()
	{
		openCreator();
		clickItem(_menu.tileItem);
		clickCell(12, 8);
		clickItem(_menu.heroItem);
		clickCell(16, 8);
		// Zoomed out the whole level and room around it is on screen.
		GameHost.Tap(KeyCode.Minus);
		GameHost.Tap(KeyCode.Minus);
		EngineHost.RunFrames(40);
		LevelSizeCursor size = _creator.levelSizeCursor;
		// Pixels per cell at the current zoom, so drags are measured in cells.
		float unit = cell(1, 0).x - cell(0, 0).x;

		// Growing to the left moves the content right, so the grid still starts at 0.
		dragBorder(size.leftBorder, -3f * unit, 0f);
		// Three cells were added: the tile at 12 is now at 15, and the hero at 16 is now at 19.
		Assert.Equal(32, _level.levelWidth);
		Assert.Equal(TerrainTile.Shape.Full, shape(_level.terrainGeneratorA, 15, 8));
		Assert.Equal(TerrainTile.Shape.Empty, shape(_level.terrainGeneratorA, 12, 8));
		Assert.Equal(19, _level.heroPositioner.x);

		// Far up, then far right: the width is capped so the level holds at most 2000 tiles.
		dragBorder(size.topBorder, 0f, 2000f);
		int height = _level.levelHeight;
		Assert.True(height > 18);
		dragBorder(size.rightBorder, 2000f, 0f);
		// With a height of 40, for example, 2000 / 40 gives a width of 50.
		Assert.Equal(Mathf.RoundToInt(2000f / height), _level.levelWidth);
		Assert.Equal(_level.levelWidth, _level.terrainGeneratorA.width);

		// Far down: no lower than 18.
		dragBorder(size.topBorder, 0f, -4000f);
		Assert.Equal(18, _level.levelHeight);
		Assert.Equal(18, _level.terrainGeneratorAVisible.height);
	}

	[Fact]
	public void ChoosingAWorldReloadsTheEditorAndKeepsItsState()
	{
		openCreator();
		clickItem(_menu.tileItem);
		clickCell(12, 8);
		GameHost.Tap(KeyCode.Minus);
		EngineHost.RunFrames(40);
		Vector3 view = _creator.camFollowPoint.transform.position;
		GameHost.Tap(KeyCode.D);
		GameHost.Tap(KeyCode.W);
		// Each tap of D or W moves the view one unit right or up.
		view += new Vector3(1f, 1f, 0f);
		Assert.Equal(view, _creator.camFollowPoint.transform.position);
		float zoomedSize = _creator.gameCam.camera.orthographicSize;
		Level previous = GameHost.currentLevel;

		choose(_menu.titleItem, "Snow");
		Assert.True(GameHost.RunUntilLevelStarted(previous));
		findCreator();
		Assert.Equal(LevelData.Environment.Snow, _level.background.environment);
		Assert.Equal(TerrainGenerator.TileType.Snow, _level.terrainGeneratorAVisible.tileType);
		Assert.Equal(TerrainTile.Shape.Full, shape(_level.terrainGeneratorA, 12, 8));
		// After the reload the title item is still the active one.
		Assert.Equal(_menu.titleItem, _menu.GetActivatedItem());
		EngineHost.RunFrames(40);
		// The zoom is compared to two decimals, after 40 frames for it to settle.
		Assert.Equal(zoomedSize, _creator.gameCam.camera.orthographicSize, 2);
		Assert.Equal(view, _creator.camFollowPoint.transform.position);
	}

	[Fact]
	public void TitleAndDescriptionKeepAllowedCharactersUpToTheirLength()
	{
		openCreator();
		choose(_menu.titleItem, "Title");
		Assert.True(GameHost.gameManager.controlsTextInputEnabled);
		type("My  <great> level!", KeyCode.Return);
		// The angle brackets are dropped, and the doubled space becomes one.
		Assert.Equal("My great level!", _creator.titleSubMenuItem.text);
		Assert.False(GameHost.gameManager.controlsTextInputEnabled);
		// With only a title set, the item shows "Settings"; it shows "SettingsOk" once the
		// description is set too.
		Assert.Equal("Settings", sprite(_menu.titleItem));

		// Escape gives the text back as it was.
		choose(_menu.titleItem, "Title");
		type("changed", KeyCode.Escape);
		Assert.Equal("My great level!", _creator.titleSubMenuItem.text);

		choose(_menu.titleItem, "Description");
		type(new string('a', 300), KeyCode.Return);
		// 300 characters are cut to 256, and an ellipsis is added.
		Assert.Equal(new string('a', 256) + "\u2026", _creator.descriptionSubMenuItem.text);
		Assert.Equal("SettingsOk", sprite(_menu.titleItem));
		// Neither key went on to the game once the field was closed.
		Assert.False(GameHost.pauseManager.isPaused());
		Assert.Single(GameHost.playerManager.joinedPlayers);
	}

	/// <summary>
	/// A floor with the hero at its left and the exit portal at its right.
	/// </summary>
	private void buildWalkableLevel()
	{
		clickItem(_menu.tileItem);
		pointAt(cell(10, 5));
		button(true);
		for (int x = 11; x <= 20; x++) pointAt(cell(x, 5));
		button(false);
		clickItem(_menu.heroItem);
		clickCell(11, 7);
		clickItem(_menu.exitPortalItem);
		clickCell(17, 6);
	}

	[Fact]
	public void PlayTestRunsTheLevelAndItsExitReturnsToTheEditor()
	{
		openCreator();
		buildWalkableLevel();
		Assert.Equal("PlayTest", sprite(_menu.playItem));
		Level editor = GameHost.currentLevel;

		clickItem(_menu.playItem);
		Assert.True(GameHost.RunUntilLevelStarted(editor));
		UserGeneratedLevel played = (UserGeneratedLevel)GameHost.currentLevel;
		Assert.Null(played.GetComponent<LevelCreator>());
		Assert.True(played.levelData.playTesting);
		// The played level has an empty border of two tiles.
		Assert.Equal(TerrainTile.Shape.Full, shape(played.terrainGeneratorA, 12, 7));
		Assert.True(EngineHost.RunUntil(() => played.heroes.Count > 0, 600));

		EngineHost.SetKey(KeyCode.D, true);
		// Holding D walks the hero right into the portal; 1800 frames are allowed for that.
		bool back = GameHost.RunUntilLevelStarted(played, 1800);
		EngineHost.SetKey(KeyCode.D, false);
		Assert.True(back);
		findCreator();
		Assert.True(_level.levelData.canBeCompleted);
		Assert.Equal("PlayTestOk", sprite(_menu.playItem));
		// Back in the editor, coordinates are again without the border.
		Assert.Equal(TerrainTile.Shape.Full, shape(_level.terrainGeneratorA, 20, 5));
		Assert.Equal(new Vector2(17, 6), new Vector2(_level.exitPortalPositioner.x, _level.exitPortalPositioner.y));

		// Any edit means the level has to be beaten again, also for the saved level.
		clickItem(_menu.tileItem);
		clickCell(14, 9);
		Assert.Equal("PlayTest", sprite(_menu.playItem));
		clickItem(_menu.saveLevelItem);
		string meta = cloudFiles().Find(f => f.EndsWith("/m"));
		Assert.False(SimpleJSON.JSON.Parse(cloudText(meta))["cbc"].AsBool);
	}

	private static List<string> cloudFiles()
	{
		List<string> files = new List<string>();
		for (int i = 0; i < SteamRemoteStorage.GetFileCount(); i++) {
			int size;
			// Backslashes become '/', so the EndsWith("/m") style checks match either separator.
			files.Add(SteamRemoteStorage.GetFileNameAndSize(i, out size).Replace('\\', '/'));
		}
		return files;
	}

	private static string cloudText(string file)
	{
		return Encoding.UTF8.GetString(PlatformTools.SteamCloudReadBytes(file));
	}

	[Fact]
	public void SavingWritesTheCloudFilesAndEditingLoadsTheLevelBackEqual()
	{
		openCreator();
		buildWalkableLevel();
		choose(_menu.itemItem, "Mine");
		clickCell(14, 8);
		choose(_menu.titleItem, "Title");
		type("Long walk", KeyCode.Return);
		choose(_menu.titleItem, "Description");
		type("Walk to the portal", KeyCode.Return);

		clickItem(_menu.saveLevelItem);
		// Waiting for "pv" comes before "ld" and "m" are read.
		Assert.True(EngineHost.RunUntil(() => cloudFiles().Exists(f => f.EndsWith("/pv")), 300));
		string folder = cloudFiles().Find(f => f.EndsWith("/ld")).Replace("/ld", "");
		Assert.Matches("^ugl/[0-9]+$", folder);
		Assert.Contains(folder + "/m", cloudFiles());
		string saved = LevelData.ConvertToJSON(_level.levelData);
		LevelData loaded = LevelData.ConvertFromJSON(cloudText(folder + "/ld"), cloudText(folder + "/m"));
		Assert.Equal(saved, LevelData.ConvertToJSON(loaded));
		Assert.Equal("Long walk", loaded.levelName);
		Assert.Equal("Walk to the portal", loaded.description);
		// Substring(4) drops "ugl/", leaving the number, for example 12 from "ugl/12".
		Assert.Equal(folder.Substring(4), loaded.localFileName);
		Assert.Equal(SteamUser.GetSteamID().m_SteamID, loaded.steamAuthorId);
		Assert.False(loaded.canBeCompleted);

		// "My levels" opens on the saved level; its second button edits it.
		UserGeneratedLevelsMenu levels = GameHost.gameGUI.userGeneratedLevelsMenu;
		Assert.True(EngineHost.RunUntil(() => levels.isActive, 120));
		EngineHost.RunFrames(30);
		Level editor = GameHost.currentLevel;
		// S moves to the level's second button, and Space presses it.
		GameHost.Tap(KeyCode.S);
		GameHost.Tap(KeyCode.Space);
		Assert.True(GameHost.RunUntilLevelStarted(editor));
		findCreator();
		// The reloaded editor must rebuild exactly the JSON that was saved.
		Assert.Equal(saved, LevelData.ConvertToJSON(_level.GenerateLevelData()));
		Assert.Equal("Long walk", _creator.titleSubMenuItem.text);
		Assert.Equal(ItemsGenerator.ItemType.Mine, _creator.itemsGenerator.itemData.Find(i => i.x == 14 && i.y == 8).itemType);
	}
}
