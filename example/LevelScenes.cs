using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level scenes: each builds the scene's root object with Level (or the Level subclass the
/// scene uses) and the level script the scene carries, plus the children that Level and the script
/// read. No layout: one floor to stand on, an entrance at its left end and an exit portal at its
/// right end, safe spots along the floor.
/// </summary>
internal static class LevelScenes
{
	/// <summary>
	/// What every level scene holds; the scripted scenes add to it.
	/// </summary>
	internal sealed class Parts
	{
		public GameObject root;
		public Level level;
		public GameCam gameCam;
		public FollowCam followCam;
		public CamBounds camBounds;
		public EntranceExitPoint entrance;
		public EntranceExitPoint exit;
		public TerrainGenerator terrain;
		public ItemsGenerator items;
		public SafeSpotsGenerator safeSpots;
		public SafeArea safeArea;
		public int width;
		public int height;
		/// <summary>
		/// The tile where the level's hat lies, if it has one (HatsManager): on the floor by default.
		/// </summary>
		public int hatX = HAT_X;
		public int hatY = FLOOR_ROWS;
	}

	private const int WIDTH = 40;
	private const int HEIGHT = 16;
	private const int FLOOR_ROWS = 2;
	private const float CAMERA_SIZE = 7f;
	/// <summary>
	/// A few tiles right of the entrance, where the heroes walk first.
	/// </summary>
	private const int HAT_X = 8;
	/// <summary>
	/// An unnamed layer for the camera's edge colliders, which the beams may hit.
	/// </summary>
	public const int CAMERA_LAYER = 10;

	/// <summary>
	/// The scene's script is named by the last part of its name ("WW-LLL-Script").
	/// </summary>
	public static void Build(string sceneName)
	{
		string script = sceneName.Substring(sceneName.LastIndexOf('-') + 1);
		Parts parts;
		switch (script) {
			case "HubIntro": parts = hubIntro(sceneName); break;
			case "HubDisk2Intro": parts = hubDisk2Intro(sceneName); break;
			case "InsidePortalLevel": parts = insidePortalLevel(sceneName); break;
			case "UserGeneratedLevel": parts = userGeneratedLevel(sceneName); break;
			case "HubLevel": parts = hubLevel(sceneName); break;
			case "LevelCreator": parts = levelCreator(sceneName); break;
			case "World3Level1": parts = BossScenes.world3Level1(sceneName); break;
			case "World4Level7": parts = BossScenes.world4Level7(sceneName); break;
			case "World5Level13": parts = BossScenes.world5Level13(sceneName); break;
			case "World5Level14": parts = BossScenes.world5Level14(sceneName); break;
			case "World14Level1": parts = BossScenes.world14Level1(sceneName); break;
			case "WalkingCastle": parts = BossScenes.walkingCastle(sceneName); break;
			case "CakeBossFight":
			case "GutsBossFight":
			case "WeaselFight":
			case "ShipFight":
			case "EvilYouFight":
			case "FutureHeroChase":
			case "BrachioBlasterFight":
			case "MegaceratopsFight":
			case "RaptorRexFight":
			case "RaptorRexPhase2Fight":
			case "TinyBiteyFight":
			case "CrocoFight": parts = BossScenes.fight(sceneName, script); break;
			default:
				parts = level(sceneName);
				// Each level of world 10 holds a cake on the way to the exit (Greedrun counts them).
				if (sceneName.StartsWith("10-", StringComparison.Ordinal)) {
					parts.items.AddItem(parts.level, parts.width - 10, FLOOR_ROWS, ItemsGenerator.ItemType.Cake);
				}
				break;
		}
		finish(parts);
	}

	/// <summary>
	/// Puts the level's hat in its items, if the boot scene's HatsManager gives the scene one, and
	/// hands the level's Z layers to its positioner, numbered one after the other within each group
	/// (as the editor numbers them).
	/// </summary>
	internal static void finish(Parts parts)
	{
		if (ObjectPool.hatsManager.HasHat(parts.level.sceneName)) {
			parts.items.AddItem(parts.level, parts.hatX, parts.hatY, ItemsGenerator.ItemType.Hat);
		}

		ZLayer[] zLayers = parts.root.GetComponentsInChildren<ZLayer>(true);
		Dictionary<string, int> next = new Dictionary<string, int>();
		foreach (ZLayer zLayer in zLayers) {
			int index;
			next.TryGetValue(zLayer.zLayerGroupName, out index);
			zLayer.index = index;
			next[zLayer.zLayerGroupName] = index + 1;
		}
		parts.root.GetComponent<ZLayerPositioner>().zLayers = zLayers;
	}

	// ---- The common part ----

	/// <summary>
	/// The root with its Level (or levelType) and the children Level reads. floorRows 0 leaves the
	/// terrain and the safe spots empty (the level builds them itself); withExit false leaves out
	/// the exit portal.
	/// </summary>
	public static Parts level(string sceneName, Type levelType = null, int floorRows = FLOOR_ROWS, bool withExit = true, int width = WIDTH)
	{
		Parts parts = new Parts();
		parts.width = width;
		parts.height = HEIGHT;
		parts.root = new GameObject(sceneName);
		parts.level = (Level)parts.root.AddComponent(levelType ?? typeof(Level));
		parts.level.sceneName = sceneName;

		gameCam(parts);
		parts.terrain = terrain(parts, "Terrain", floorRows);
		items(parts);
		safeSpots(parts, floorRows);
		safeArea(parts);
		parts.entrance = entranceExitPoint(parts, "Entrance", EntranceExitPoint.EntranceOrExit.Entrance, 3.5f);
		if (withExit) {
			parts.exit = entranceExitPoint(parts, "Exit", EntranceExitPoint.EntranceOrExit.Exit, parts.width - 3.5f);
		}

		Level level = parts.level;
		int world;
		if (int.TryParse(sceneName.Substring(0, 2), out world) && world > 0) {
			// The levels of a world share its theme, which fades in over the last one.
			level.musicClip = worldMusic(world);
			level.fadeMusic = true;
		}
		level.gameCam = parts.gameCam;
		level.followCams = new FollowCam[] { parts.followCam };
		level.terrainGenerators = new TerrainGenerator[] { parts.terrain };
		level.itemsGenerator = parts.items;
		level.safeSpotsGenerator = parts.safeSpots;
		level.safeArea = parts.safeArea;
		level.entranceExitPoints = withExit ? new EntranceExitPoint[] { parts.entrance, parts.exit } : new EntranceExitPoint[] { parts.entrance };

		parts.root.AddComponent<ZLayerPositioner>();
		return parts;
	}

	private static readonly Dictionary<int, AudioClip> _worldMusic = new Dictionary<int, AudioClip>();

	/// <summary>
	/// One blank theme for each world (made again after an engine reset destroyed it).
	/// </summary>
	private static AudioClip worldMusic(int world)
	{
		AudioClip clip;
		if (!_worldMusic.TryGetValue(world, out clip) || clip == null) {
			clip = HostParts.Silence("World" + world + "Music");
			_worldMusic[world] = clip;
		}
		return clip;
	}

	/// <summary>
	/// Adds a script to the level's root after the level is complete (scripts that require Level
	/// find it there).
	/// </summary>
	private static T script<T>(Parts parts) where T : Component
	{
		return parts.root.AddComponent<T>();
	}

	/// <summary>
	/// A full-screen video quad in front of the level camera, playing
	/// StreamingAssets/&lt;moviePath&gt;.ogv of the data folder (null: the level loads one itself).
	/// The movies are art that is not here: without the file the player waits and shows nothing.
	/// </summary>
	private static VideoPlayer videoPlayer(Parts parts, string moviePath = null)
	{
		GameObject go = HostParts.Child(parts.gameCam.gameObject, "VideoPlayer");
		go.transform.localPosition = new Vector3(0f, 0f, 10f);
		HostParts.Renderer(go);
		VideoPlayer player = go.AddComponent<VideoPlayer>();
		player.streamingMoviePath = moviePath;
		return player;
	}

	// ---- The scenes ----

	/// <summary>
	/// The game's intro in the hub: a video plays with its sound and the title over it, the heroes
	/// appear 13.3 s in (HubIntro spawns them, so the entrance does not), and walking out of the
	/// house (the trigger at the right end) goes on to the next level.
	/// </summary>
	private static Parts hubIntro(string sceneName)
	{
		Parts parts = level(sceneName, null, FLOOR_ROWS, false);
		parts.entrance.autoSpawnEnabled = false;
		videoPlayer(parts, "HubIntro");
		GameObject title = HostParts.Sprite(parts.gameCam.gameObject, "Title").gameObject;
		title.transform.localPosition = new Vector3(0f, 2f, 5f);
		title.AddComponent<IntroTitle>();
		HubIntro intro = script<HubIntro>(parts);
		intro.videoAudio = HostParts.Silence("HubIntroAudio");
		intro.outsideTrigger = HostParts.Trigger(parts.root, "OutsideTrigger", 1f, 4f, HostParts.heroMask, parts.width - 2f, FLOOR_ROWS + 2f);
		return parts;
	}

	/// <summary>
	/// The intro of the second disk: as the hub's intro, but walking out only listens for the next
	/// scene load (an exit portal leads on).
	/// </summary>
	private static Parts hubDisk2Intro(string sceneName)
	{
		Parts parts = level(sceneName);
		parts.entrance.autoSpawnEnabled = false;
		videoPlayer(parts, "HubDisk2Intro");
		HubDisk2Intro intro = script<HubDisk2Intro>(parts);
		intro.videoAudio = HostParts.Silence("HubDisk2IntroAudio");
		intro.outsideTrigger = HostParts.Trigger(parts.root, "OutsideTrigger", 1f, 4f, HostParts.heroMask, parts.width / 2f, FLOOR_ROWS + 2f);
		return parts;
	}

	/// <summary>
	/// The trip through a portal: clocks fly by, then the next level comes through a portal effect.
	/// </summary>
	private static Parts insidePortalLevel(string sceneName)
	{
		Parts parts = level(sceneName, null, FLOOR_ROWS, false);
		InsidePortalLevel inside = script<InsidePortalLevel>(parts);
		inside.clockGameObject = HostParts.Child(parts.root, "Clocks");
		inside.clockGameObjects = new PortalClock[6];
		for (int i = 0; i < inside.clockGameObjects.Length; i++) {
			GameObject clock = HostParts.Child(inside.clockGameObject, "Clock" + (i + 1));
			HostParts.Sprite(clock);
			clock.AddComponent<Translator3D>();
			inside.clockGameObjects[i] = clock.AddComponent<PortalClock>();
			clock.SetActive(false);
		}
		return parts;
	}

	/// <summary>
	/// A player's level: UserGeneratedLevel builds its terrain (two visible tile sets on the
	/// terrain grids A and B, and water), items and safe spots from the carried-over level data;
	/// the follow cam has the two bounds it sets up.
	/// </summary>
	private static Parts userGeneratedLevel(string sceneName)
	{
		return userLevelParts(sceneName);
	}

	public static Parts userLevelParts(string sceneName)
	{
		Parts parts = level(sceneName, typeof(UserGeneratedLevel), 0);
		UserGeneratedLevel userLevel = (UserGeneratedLevel)parts.level;
		userLevel.terrainGeneratorA = parts.terrain;
		userLevel.terrainGeneratorB = terrain(parts, "TerrainB", 0);
		userLevel.waterTerrainGenerator = terrain(parts, "Water", 0);
		userLevel.waterTerrainGenerator.isWater = true;
		userLevel.terrainGeneratorAVisible = terrain(parts, "TerrainAVisible", 0);
		userLevel.terrainGeneratorBVisible = terrain(parts, "TerrainBVisible", 0);
		userLevel.terrainGenerators = new TerrainGenerator[] { userLevel.terrainGeneratorA, userLevel.terrainGeneratorB, userLevel.terrainGeneratorAVisible, userLevel.terrainGeneratorBVisible, userLevel.waterTerrainGenerator };
		userLevel.safeAreaBounds = parts.safeArea.GetComponent<SafeAreaBounds>();
		userLevel.heroPositioner = heroPositioner(parts, "HeroPositioner");
		userLevel.exitPortalPositioner = heroPositioner(parts, "ExitPortalPositioner");
		userLevel.entrancePoint = parts.entrance;
		userLevel.exitPoint = parts.exit;
		// A finished user level asks for a rating and goes to the hub (UserGeneratedLevel); a
		// play-test's exit leads back to the editor instead.
		parts.exit.levelToLoad = EntranceExitPoint.LevelToLoad.Nothing;
		GameObject background = HostParts.Child(parts.root, "Background");
		HostParts.Renderer(background);
		HostParts.ZLayer(background, ZLayerGroup.ZLayerGroupName.Background);
		userLevel.background = background.AddComponent<UserLevelBackground>();
		userLevel.initialCamFollowPoint = HostParts.Child(parts.root, "InitialCamFollowPoint").AddComponent<CamFollowPoint>();
		userLevel.titleTextMesh = HostParts.Text(parts.root, "Title", "");
		userLevel.authorTextMesh = HostParts.Text(parts.root, "Author", "");
		parts.followCam.gameObject.AddComponent<CamBounds>();
		return parts;
	}

	/// <summary>
	/// The hub: house 1 on the left (day), house 2 on the right (night) behind a border that opens
	/// when a disk 2 world is unlocked; an entrance inside and outside each house (entrance groups
	/// 1 to 4, as HubLevel picks them), and a ball portal to the first level of each world in the
	/// story, the portal of world n at worldEntrancePoints[n-1], counting the hats of that world's
	/// levels.
	/// </summary>
	private static Parts hubLevel(string sceneName)
	{
		Parts parts = level(sceneName, null, FLOOR_ROWS, false, 2 * WIDTH);
		HubLevel hub = script<HubLevel>(parts);
		float middle = parts.width / 2f;
		hub.followCam = parts.followCam;
		hub.videoPlayer = videoPlayer(parts);

		hub.inside1EntrancePoint = hubEntrance(parts, "Inside1", 1, 4f, 1);
		hub.othersInside1EntrancePoint = hubEntrance(parts, "OthersInside1", 1, 5f, -1);
		hub.outside1EntrancePoint = parts.entrance;
		parts.entrance.gameObject.name = "Outside1";
		parts.entrance.entrancePointGroupNum = 2;
		parts.entrance.transform.localPosition = new Vector3(9f, FLOOR_ROWS + 0.5f, 0f);
		hub.inside2EntrancePoint = hubEntrance(parts, "Inside2", 3, middle + 4f, 1);
		hub.othersInside2EntrancePoint = hubEntrance(parts, "OthersInside2", 3, middle + 5f, -1);
		hub.outside2EntrancePoint = hubEntrance(parts, "Outside2", 4, middle + 9f, -1);
		hub.inside1EntrancePoint.autoSpawnEnabled = hub.inside2EntrancePoint.autoSpawnEnabled = false;
		hub.othersInside1EntrancePoint.autoSpawnEnabled = hub.othersInside2EntrancePoint.autoSpawnEnabled = false;
		addSafeSpots(parts, 2, 7, SafeSpotsGenerator.SafeSpotData.SafeSpotGroup.Special);
		addSafeSpots(parts, (int)middle + 2, (int)middle + 7, SafeSpotsGenerator.SafeSpotData.SafeSpotGroup.Special);
		hub.heroesLeftHouseTrigger = HostParts.Trigger(parts.root, "HeroesLeftHouseTrigger", 1f, 4f, HostParts.heroMask, 7f, FLOOR_ROWS + 2f);

		hub.house1Cam = followCam(parts, "House1Cam", 5f);
		hub.house2Cam = followCam(parts, "House2Cam", middle + 5f);
		hub.house1Inside = HostParts.Sprite(parts.root, "House1Inside").gameObject;
		hub.house1Outside = HostParts.Sprite(parts.root, "House1Outside").gameObject;
		hub.house2Inside = HostParts.Sprite(parts.root, "House2Inside").gameObject;
		hub.house2Outside = HostParts.Sprite(parts.root, "House2Outside").gameObject;
		hub.smashInMaterial1 = HostParts.BlankMaterial();
		hub.smashInMaterial2 = HostParts.BlankMaterial();
		hub.moviePath1 = "SmashIn1";
		hub.moviePath2 = "SmashIn2";
		hub.movieAudio1 = HostParts.Silence("SmashIn1Audio");
		hub.movieAudio2 = HostParts.Silence("SmashIn2Audio");
		hub.silenceMusic = HostParts.Silence("Silence");
		hub.slowMainTheme = HostParts.Silence("SlowMainTheme");
		hub.fullScreenQuadRenderer = HostParts.Renderer(HostParts.Child(parts.gameCam.gameObject, "FullScreenQuad"));

		parts.camBounds.bounds = new Rect(0f, 0f, middle, parts.height);
		CamBounds right = parts.followCam.gameObject.AddComponent<CamBounds>();
		right.bounds = new Rect(middle, 0f, middle, parts.height);
		hub.leftCamBounds = new CamBounds[] { parts.camBounds };
		hub.rightCamBounds = new CamBounds[] { right };
		hub.skyQuadRenderer = HostParts.Renderer(HostParts.Child(parts.root, "Sky"));
		hub.darkOverlayBackground = HostParts.Renderer(HostParts.Child(parts.root, "DarkOverlay"));
		hub.skyDayColor = new Color(0.5f, 0.8f, 1f);
		hub.skyNightColor = new Color(0.1f, 0.1f, 0.3f);
		hub.overlayDayColor = new Color(0f, 0f, 0f, 0f);
		hub.overlayNightColor = new Color(0f, 0f, 0f, 0.5f);

		GameObject border = HostParts.Child(parts.root, "Border", middle, parts.height / 2f);
		border.layer = LayerMask.NameToLayer("SolidGround");
		hub.border = HostParts.Box(border, 1f, parts.height);
		hub.arrows = HostParts.Sprite(parts.root, "Arrows").gameObject;

		List<EntranceExitPoint> points = new List<EntranceExitPoint>(parts.level.entranceExitPoints);
		points.AddRange(new EntranceExitPoint[] {
			hub.inside1EntrancePoint, hub.othersInside1EntrancePoint,
			hub.inside2EntrancePoint, hub.othersInside2EntrancePoint, hub.outside2EntrancePoint
		});
		hub.worldEntrancePoints = new EntranceExitPoint[14];
		List<EntranceExitPoint> disk2Portals = new List<EntranceExitPoint>();
		float x = 12f;
		foreach (string levelName in GameHost.STORY_LEVELS) {
			int world = int.Parse(levelName.Substring(0, 2));
			if (world == 0 || hub.worldEntrancePoints[world - 1] != null) continue;
			EntranceExitPoint portal = entranceExitPoint(parts, "World" + world + "Portal", EntranceExitPoint.EntranceOrExit.Exit, x);
			// Heroes back from the world stand 1.5 below its portal (HubLevel), so it floats that high.
			portal.transform.localPosition += new Vector3(0f, 1.5f, 0f);
			portal.isBallPortal = true;
			portal.ballPortalPreview = world;
			portal.levelToLoad = EntranceExitPoint.LevelToLoad.CustomLevel;
			portal.customLevelNameToLoad = levelName;
			portal.showNEWhenNotCompleted = new string[] { levelName };
			portal.trackHatsFromLevels = Array.FindAll(GameHost.STORY_LEVELS, name => name.StartsWith(levelName.Substring(0, 3), StringComparison.Ordinal));
			hub.worldEntrancePoints[world - 1] = portal;
			points.Add(portal);
			if (world >= 8) disk2Portals.Add(portal);
			x += (x + 4f > middle - 2f && x < middle) ? middle - x + 12f : 4f;
		}
		hub.openBorderOnExitPortals = disk2Portals.ToArray();
		parts.level.entranceExitPoints = points.ToArray();
		return parts;
	}

	private static EntranceExitPoint hubEntrance(Parts parts, string name, int group, float x, int numPlayersToSpawn)
	{
		EntranceExitPoint point = entranceExitPoint(parts, name, EntranceExitPoint.EntranceOrExit.Entrance, x);
		point.entrancePointGroupNum = group;
		point.numPlayersToSpawn = numPlayersToSpawn;
		return point;
	}

	/// <summary>
	/// Another camera target for the game camera to cut or tween to, looking at (x, y); y below 0
	/// means the middle of the level's height.
	/// </summary>
	public static FollowCam followCam(Parts parts, string name, float x, float y = -1f)
	{
		GameObject go = HostParts.Child(parts.root, name, x, y < 0f ? parts.height / 2f : y);
		HostParts.OrthographicCamera(go, CAMERA_SIZE).enabled = false;
		FollowCam cam = go.AddComponent<FollowCam>();
		cam.followHeroCamFollowPoints = false;
		List<FollowCam> cams = new List<FollowCam>(parts.gameCam.followCams);
		cams.Add(cam);
		parts.gameCam.followCams = cams.ToArray();
		return cam;
	}

	/// <summary>
	/// Environments the level editor's settings menu offers (LevelCreator matches these names).
	/// </summary>
	private static readonly string[] CREATOR_ENVIRONMENTS = new string[] { "Forest", "Snow", "Cave", "Cake", "Spaceship", "Lair", "Guts", "Final" };
	private static readonly string[] CREATOR_TILE_SHAPES = new string[] { "Full", "TopSlopeUp", "TopSlopeDown", "BottomSlopeDown", "BottomSlopeUp" };
	private static readonly string[] CREATOR_ITEMS = new string[] {
		"SpikesUp", "SpikesDown", "SpikesLeft", "SpikesRight", "BreakableBlock",
		"BoosterTopLeft", "BoosterTopRight", "BoosterBottomLeft", "BoosterBottomRight",
		"TractorBeamUp", "TractorBeamDown", "TractorBeamLeft", "TractorBeamRight",
		"RotatorBlockCW", "RotatorBlockCCW", "ChangeSpikesUpDown", "ChangeSpikesLeftRight",
		"GingerbreadConcrete", "Mine", "Torch", "Wood", "Cake", "Water"
	};
	private static readonly Vector3 CREATOR_GUI_POSITION = new Vector3(0f, -1000f, 0f);

	/// <summary>
	/// The level editor: the player's level as UserGeneratedLevel shows it (not played: the grid
	/// keeps its size), a camera target the editor moves, its own GUI camera, the cursor, the level
	/// size borders, the screenshot camera and the menu: hero, exit portal, tiles (two tile sets of
	/// five shapes), items, settings (environments, title, description), play, save, delete, back.
	/// </summary>
	private static Parts levelCreator(string sceneName)
	{
		Parts parts = userLevelParts(sceneName);
		UserGeneratedLevel userLevel = (UserGeneratedLevel)parts.level;
		userLevel.playThisLevel = false;
		parts.entrance.autoSpawnEnabled = false;

		LevelCreator creator = script<LevelCreator>(parts);
		creator.gameCam = parts.gameCam;
		creator.terrainGeneratorA = userLevel.terrainGeneratorA;
		creator.terrainGeneratorB = userLevel.terrainGeneratorB;
		creator.waterTerrainGenerator = userLevel.waterTerrainGenerator;
		creator.itemsGenerator = parts.items;
		creator.heroPositioner = userLevel.heroPositioner;
		creator.exitPortalPositioner = userLevel.exitPortalPositioner;
		creator.regularHeroForegroundTexture = new Texture2D(64, 64);

		creator.camFollowPoint = HostParts.Child(parts.root, "CreatorCamFollowPoint").AddComponent<CamFollowPoint>();
		parts.followCam.followHeroCamFollowPoints = false;
		parts.followCam.camFollowPoints = new List<CamFollowPoint> { creator.camFollowPoint };

		GameObject guiCamObject = HostParts.Child(parts.root, "CreatorGUICam");
		guiCamObject.transform.position = CREATOR_GUI_POSITION + new Vector3(0f, 0f, -10f);
		creator.guiCam = HostParts.OrthographicCamera(guiCamObject, 5f);
		creator.guiCam.depth = 5f;

		GameObject cursorObject = HostParts.Child(parts.root, "Cursor");
		cursorObject.transform.position = CREATOR_GUI_POSITION + new Vector3(0f, 0f, -1f);
		HostParts.Sprite(cursorObject);
		creator.cursor = cursorObject.AddComponent<Cursor>();
		creator.cursor.guiCam = creator.guiCam;
		creator.cursor.levelCam = parts.gameCam.camera;
		GameObject grid = HostParts.Child(cursorObject, "Grid");
		creator.cursor.gridSprite = grid.AddComponent<tk2dSlicedSprite>();
		HostParts.Renderer(grid);

		GameObject sizeCursor = HostParts.Child(parts.root, "LevelSizeCursor");
		sizeCursor.transform.position = CREATOR_GUI_POSITION;
		creator.levelSizeCursor = sizeCursor.AddComponent<LevelSizeCursor>();
		creator.levelSizeCursor.levelCam = parts.gameCam.camera;
		creator.levelSizeCursor.guiCam = creator.guiCam;

		GameObject screenshotObject = HostParts.Child(parts.root, "ScreenshotCam", parts.width / 2f, parts.height / 2f);
		HostParts.OrthographicCamera(screenshotObject, CAMERA_SIZE).enabled = false;
		creator.screenshotCam = screenshotObject.AddComponent<ScreenshotCam>();

		creator.menu = creatorMenu(parts, creator);
		creator.titleMenuItem = creator.menu.titleItem;
		// The editor spawns no heroes and shows no portal.
		userLevel.entranceExitPoints = new EntranceExitPoint[0];
		return parts;
	}

	private static CreatorMenu creatorMenu(Parts parts, LevelCreator creator)
	{
		GameObject go = HostParts.Child(parts.root, "CreatorMenu");
		go.transform.position = CREATOR_GUI_POSITION + new Vector3(0f, 0f, -0.5f);
		CreatorMenu menu = go.AddComponent<CreatorMenu>();
		menu.guiCam = creator.guiCam;
		GameObject background = HostParts.Child(go, "Background", -7f, 0f);
		menu.backgroundCollider = HostParts.Box(background, 2f, 10f, true);

		float y = 4f;
		menu.heroItem = creatorItem(go, creator, "Hero", -7f, y--);
		menu.exitPortalItem = creatorItem(go, creator, "ExitPortal", -7f, y--);
		menu.tileItem = creatorItem(go, creator, "Tile", -7f, y--);
		for (int set = 1; set <= 2; set++) {
			foreach (string shape in CREATOR_TILE_SHAPES) {
				menu.tileItem.subItems.Add(creatorItem(go, creator, "Tile" + set + "_" + shape, -6f + menu.tileItem.subItems.Count * 0.6f, 2f));
			}
		}
		menu.itemItem = creatorItem(go, creator, "Item", -7f, y--);
		foreach (string item in CREATOR_ITEMS) {
			menu.itemItem.subItems.Add(creatorItem(go, creator, item, -6f + menu.itemItem.subItems.Count * 0.5f, 1f));
		}
		menu.titleItem = creatorItem(go, creator, "Settings", -7f, y--);
		foreach (string environment in CREATOR_ENVIRONMENTS) {
			menu.titleItem.subItems.Add(creatorItem(go, creator, environment, -6f + menu.titleItem.subItems.Count * 0.6f, 0f));
		}
		creator.titleSubMenuItem = textItem(go, creator, "Title", "Title", -4f, -0.6f, 64);
		creator.descriptionSubMenuItem = textItem(go, creator, "Description", "Description", -4f, -1.2f, 256);
		menu.titleItem.subItems.Add(creator.titleSubMenuItem);
		menu.titleItem.subItems.Add(creator.descriptionSubMenuItem);
		menu.playItem = creatorItem(go, creator, "PlayTest", 7f, 4f);
		menu.saveLevelItem = creatorItem(go, creator, "Save", 7f, 3f);
		menu.deleteItem = creatorItem(go, creator, "Delete", 7f, 2f);
		menu.backItem = creatorItem(go, creator, "Back", 7f, 1f);
		return menu;
	}

	/// <summary>
	/// A menu button the cursor finds by its collider: its icon sprite and a background sprite.
	/// </summary>
	private static CreatorMenuItem creatorItem(GameObject menu, LevelCreator creator, string name, float x, float y)
	{
		GameObject go = HostParts.Child(menu, name, x, y);
		HostParts.Box(go, 0.5f, 0.5f, true);
		HostParts.Sprite(go);
		HostParts.Sprite(go, "Background");
		CreatorMenuItem item = go.AddComponent<CreatorMenuItem>();
		item.cursor = creator.cursor;
		item.guiCam = creator.guiCam;
		item.subItems = new List<CreatorMenuItem>();
		return item;
	}

	private static CreatorMenuItem textItem(GameObject menu, LevelCreator creator, string name, string preview, float x, float y, int maxCharacters)
	{
		CreatorMenuItem item = creatorItem(menu, creator, name, x, y);
		item.isTextInput = true;
		item.allowChangeIcon = false;
		item.textInputMaxCharacter = maxCharacters;
		item._textMesh = HostParts.Text(item.gameObject, "Text", "");
		item.previewTextMesh = HostParts.Text(item.gameObject, "Preview", preview);
		return item;
	}

	private static HeroPositioner heroPositioner(Parts parts, string name)
	{
		GameObject go = HostParts.Child(parts.root, name);
		HeroPositioner positioner = go.AddComponent<HeroPositioner>();
		positioner.icon = HostParts.Sprite(go, "Icon");
		return positioner;
	}

	/// <summary>
	/// The game camera blends its follow cams; it carries the four colliders at the screen's edges.
	/// </summary>
	private static void gameCam(Parts parts)
	{
		GameObject followObject = HostParts.Child(parts.root, "FollowCam", parts.width / 2f, parts.height / 2f);
		Camera followCamera = HostParts.OrthographicCamera(followObject, CAMERA_SIZE);
		followCamera.enabled = false;
		parts.followCam = followObject.AddComponent<FollowCam>();
		parts.camBounds = followObject.AddComponent<CamBounds>();
		parts.camBounds.bounds = new Rect(0f, 0f, parts.width, parts.height);

		GameObject camObject = HostParts.Child(parts.root, "GameCam", parts.width / 2f, parts.height / 2f);
		camObject.layer = CAMERA_LAYER;
		HostParts.OrthographicCamera(camObject, CAMERA_SIZE);
		for (int i = 0; i < 4; i++) {
			HostParts.Box(camObject, 1f, 1f, true);
		}
		parts.gameCam = camObject.AddComponent<GameCam>();
		parts.gameCam.followCams = new FollowCam[] { parts.followCam };
		parts.gameCam.defaultFollowCam = parts.followCam;
	}

	/// <summary>
	/// A terrain grid the size of the level with its bottom rows full.
	/// </summary>
	public static TerrainGenerator terrain(Parts parts, string name, int floorRows)
	{
		GameObject go = HostParts.Child(parts.root, name);
		HostParts.Renderer(go);
		HostParts.ZLayer(go, ZLayerGroup.ZLayerGroupName.ForegroundTerrain);
		TerrainGenerator terrainGenerator = go.AddComponent<TerrainGenerator>();
		terrainGenerator.SetDimensions(parts.width, parts.height);
		for (int y = 0; y < floorRows; y++) {
			for (int x = 0; x < parts.width; x++) {
				terrainGenerator.GetTile(x, y).shape = TerrainTile.Shape.Full;
			}
		}
		return terrainGenerator;
	}

	private static void items(Parts parts)
	{
		GameObject go = HostParts.Child(parts.root, "Items");
		HostParts.ZLayer(go, ZLayerGroup.ZLayerGroupName.Items);
		parts.items = go.AddComponent<ItemsGenerator>();
		parts.items.level = parts.level;
		parts.items.SetDimensions(parts.width, parts.height);
	}

	/// <summary>
	/// A safe spot on every tile of the floor but the outermost ones.
	/// </summary>
	private static void safeSpots(Parts parts, int floorRows)
	{
		GameObject go = HostParts.Child(parts.root, "SafeSpots");
		parts.safeSpots = go.AddComponent<SafeSpotsGenerator>();
		parts.safeSpots.SetDimensions(parts.width, parts.height);
		if (floorRows > 0) {
			addSafeSpots(parts, 1, parts.width - 1, SafeSpotsGenerator.SafeSpotData.SafeSpotGroup.Default);
		}
	}

	public static void addSafeSpots(Parts parts, int fromX, int toX, SafeSpotsGenerator.SafeSpotData.SafeSpotGroup group)
	{
		for (int x = fromX; x < toX; x++) {
			parts.safeSpots.AddSafeSpotData(x, FLOOR_ROWS, Level.ScreenRotation.Rotate0, group, false);
		}
	}

	private static void safeArea(Parts parts)
	{
		GameObject go = HostParts.Child(parts.root, "SafeArea");
		SafeAreaBounds bounds = go.AddComponent<SafeAreaBounds>();
		bounds.bounds = new Rect(-1f, -1f, parts.width + 2f, parts.height + 50f);
		parts.safeArea = go.AddComponent<SafeArea>();
	}

	/// <summary>
	/// An entrance or exit standing on the floor at x.
	/// </summary>
	public static EntranceExitPoint entranceExitPoint(Parts parts, string name, EntranceExitPoint.EntranceOrExit entranceOrExit, float x)
	{
		GameObject go = HostParts.Child(parts.root, name, x, FLOOR_ROWS + 0.5f);
		EntranceExitPoint point = go.AddComponent<EntranceExitPoint>();
		point.entranceOrExit = entranceOrExit;
		point.heroType = Hero.HeroType.RegularGuy;
		point.levelToLoad = EntranceExitPoint.LevelToLoad.NextLevel;
		return point;
	}
}
