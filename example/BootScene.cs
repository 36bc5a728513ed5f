using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene 0 as the game's first scene holds it: the GameManager object with the managers it
/// requires, the other managers that ObjectPool hands out, and the GameGUI with its camera, cursor
/// and menu prefabs. Objects are made in the order their Awakes need each other (the GUI before the
/// user manager, which reads the GUI's system menu); the pause manager updates first, so a resume
/// asked for during a frame keeps the game paused for the rest of it, but wakes after the Steam
/// manager, since it listens to the Steam overlay once Steam is started.
/// </summary>
internal static class BootScene
{
	public const string NAME = "Boot";

	public static void Build(GameHost.LevelOrderSetup setup)
	{
		Camera guiCamera = GuiPrefabs.BuildCamera();
		GameObject pauseManager = buildPauseManager(guiCamera);
		buildGameManager(setup);
		pauseManager.SetActive(true);
		buildControllerManager();
		buildPlayerManager();
		new GameObject("CarryOverLevelData").AddComponent<CarryOverLevelData>();
		new GameObject("EventManager").AddComponent<EventManager>();
		new GameObject("HatsManager").AddComponent<HatsManager>().hats = storyHats();
		new GameObject("LightManager").AddComponent<LightManager>();
		buildZLayerGroupManager();
		GuiPrefabs.BuildGameGUI(guiCamera);
		new GameObject("UserManager").AddComponent<UserManager>();
	}

	/// <summary>
	/// The pause manager fades a backdrop over the GUI camera's view while a pause asks for it. It
	/// is made inactive: activating it wakes it.
	/// </summary>
	private static GameObject buildPauseManager(Camera guiCamera)
	{
		GameObject go = new GameObject("PauseManager");
		go.SetActive(false);
		GameObject backdrop = HostParts.Child(go, "Background");
		backdrop.transform.position = guiCamera.transform.position + new Vector3(0f, 0f, 5f);
		HostParts.Renderer(backdrop).sharedMaterial.color = new Color(1f, 1f, 1f, 0f);
		FullScreenQuad background = backdrop.AddComponent<FullScreenQuad>();
		background.camera = guiCamera;
		go.AddComponent<PauseManager>().background = background;
		return go;
	}

	/// <summary>
	/// GameManager brings SoundManager, MusicManager, ControlSettings, SceneManager,
	/// LevelOrderManager and Controls with it; DebugOverlay (Controls, SceneManager) and the Steam
	/// manager sit on the same object.
	/// </summary>
	private static void buildGameManager(GameHost.LevelOrderSetup setup)
	{
		GameObject go = new GameObject("GameManager");
		go.AddComponent<GameManager>();
		go.AddComponent<SteamManager>();
		go.AddComponent<DebugOverlay>();
		go.GetComponent<MusicManager>().rainbowMusic = HostParts.Silence("RainbowMusic");

		LevelOrderManager levelOrderManager = go.GetComponent<LevelOrderManager>();
		levelOrderManager.orderedLevels = setup.orderedLevels;
		levelOrderManager.levelOrder = setup.levelOrder;

		SceneManager sceneManager = go.GetComponent<SceneManager>();
		sceneManager.sceneNames = setup.sceneNames.ToArray();
		sceneManager.sceneCompletable = setup.sceneCompletable.ToArray();
		// Static in SceneManager: a level scene opened directly leaves its name there for Start.
		sceneManager.startLevelName = setup.startLevelName;
	}

	/// <summary>
	/// The keyboard as two controllers (the WASD half with the mouse, and the arrows half, or the
	/// whole keyboard on number 1 when the split keyboard is off) and four game pads.
	/// </summary>
	private static void buildControllerManager()
	{
		ControllerManager controllerManager = new GameObject("ControllerManager").AddComponent<ControllerManager>();
		List<Controller> controllers = new List<Controller>();
		controllers.Add(controller("Keyboard 1", Controller.ControllerType.KeyboardAndMouse, 1));
		controllers.Add(controller("Keyboard 2", Controller.ControllerType.KeyboardAndMouse, 2));
		for (int i = 1; i <= 4; i++) {
			controllers.Add(controller("Gamepad " + i, Controller.ControllerType.Joystick, i));
		}
		controllerManager.controllers = controllers.ToArray();
	}

	private static Controller controller(string name, Controller.ControllerType controllerType, int controllerNumber)
	{
		Controller controller = new Controller();
		controller.name = name;
		controller.controllerType = controllerType;
		controller.controllerNumber = controllerNumber;
		return controller;
	}

	/// <summary>
	/// Four players, none paired: signing in pairs the first free player to the controller used.
	/// </summary>
	private static void buildPlayerManager()
	{
		PlayerManager playerManager = new GameObject("PlayerManager").AddComponent<PlayerManager>();
		playerManager.players = new Player[4];
		for (int i = 0; i < playerManager.players.Length; i++) {
			Player player = new Player();
			player.controllerId = -1;
			player.currentHeroType = Hero.HeroType.RegularGuy;
			playerManager.players[i] = player;
		}
	}

	/// <summary>
	/// Steedrun's players wear hat 36 through world 10 (SteedrunAchievement), whose run starts at
	/// its first level.
	/// </summary>
	private const int STEEDRUN_HAT = 36;
	private const string STEEDRUN_FIRST_LEVEL = "10-010-World10Level1";

	/// <summary>
	/// One hat a world level of the story (world 1 and up), numbered one after the other in the
	/// story's order so that Steedrun's hat lies in the first level of its run: collected there, it
	/// can be put on before the level's first achievement update (a death, a cake or the finish).
	/// </summary>
	private static List<HatsManager.Hat> storyHats()
	{
		List<string> worldLevels = new List<string>(Array.FindAll(GameHost.STORY_LEVELS, name => int.Parse(name.Substring(0, 2)) > 0));
		int firstHat = STEEDRUN_HAT - worldLevels.IndexOf(STEEDRUN_FIRST_LEVEL);
		List<HatsManager.Hat> hats = new List<HatsManager.Hat>();
		for (int i = 0; i < worldLevels.Count; i++) {
			HatsManager.Hat hat = new HatsManager.Hat();
			hat.hatNum = firstHat + i;
			hat.level = worldLevels[i];
			hats.Add(hat);
		}
		return hats;
	}

	/// <summary>
	/// One group per ZLayerGroupName, in the enum's order (back to front).
	/// </summary>
	private static void buildZLayerGroupManager()
	{
		ZLayerGroupManager zLayerGroupManager = new GameObject("ZLayerGroupManager").AddComponent<ZLayerGroupManager>();
		Array names = Enum.GetValues(typeof(ZLayerGroup.ZLayerGroupName));
		zLayerGroupManager.zLayerGroups = new ZLayerGroup[names.Length];
		for (int i = 0; i < names.Length; i++) {
			ZLayerGroup group = new ZLayerGroup((ZLayerGroup.ZLayerGroupName)names.GetValue(i));
			group.index = i;
			zLayerGroupManager.zLayerGroups[i] = group;
		}
	}
}
