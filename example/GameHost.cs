using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Does Unity's part for the game: registers the boot scene (scene 0), every level scene that the
/// level orders name and every Resources prefab the code loads with the engine stand-in, then
/// loads scene 0. The program and the tests both boot the game through Boot and drive it with the
/// frame and key helpers below.
/// </summary>
public static class GameHost
{
	public const string HUB_LEVEL = "00-000-HubLevel";
	public const string USER_LEVEL = "00-001-UserGeneratedLevel";
	public const string USER_LEVEL_CREATOR = "00-002-LevelCreator";

	/// <summary>
	/// The story: the hub's intro, the trip through a portal, the scripted levels of worlds 3, 4, 5
	/// and 7, the intro of the second disk, the ten levels of world 10 (the speedrun achievements)
	/// and the first level of world 14. Worlds 1, 2, 6, 8, 9 and the rest of each world are not
	/// here: only levels with a script of their own, or named by the code, are listed.
	/// </summary>
	public static readonly string[] STORY_LEVELS = new string[] {
		"00-010-HubIntro",
		"00-020-InsidePortalLevel",
		"03-010-World3Level1",
		"04-070-World4Level7",
		"05-130-World5Level13",
		"05-140-World5Level14",
		"07-010-WalkingCastle",
		"00-030-HubDisk2Intro",
		"10-010-World10Level1",
		"10-020-World10Level2",
		"10-030-World10Level3",
		"10-040-World10Level4",
		"10-050-World10Level5",
		"10-060-World10Level6",
		"10-070-World10Level7",
		"10-080-World10Level8",
		"10-090-World10Level9",
		"10-100-World10Level10",
		"14-010-World14Level1"
	};

	/// <summary>
	/// Story levels whose script goes on to the next level without completing this one
	/// (World5Level14.gotoNextLevel, WalkingCastle's next-level trigger, RunnerBoss.gotoNextLevel).
	/// </summary>
	private static readonly string[] MOVE_ON_LEVELS = new string[] {
		"05-140-World5Level14",
		"07-010-WalkingCastle",
		"14-010-World14Level1"
	};

	/// <summary>
	/// The test scenes: a fight for each boss that no story level holds, then a level of world 10.
	/// The fights are of world 0, so they complete nothing; with no completable level before them
	/// none of them is locked.
	/// </summary>
	public static readonly string[] TEST_SCENE_LEVELS = new string[] {
		"00-110-CakeBossFight",
		"00-120-GutsBossFight",
		"00-130-WeaselFight",
		"00-140-ShipFight",
		"00-150-EvilYouFight",
		"00-160-FutureHeroChase",
		"00-170-BrachioBlasterFight",
		"00-180-MegaceratopsFight",
		"00-190-RaptorRexFight",
		"00-200-RaptorRexPhase2Fight",
		"00-210-TinyBiteyFight",
		"00-220-CrocoFight",
		"10-010-World10Level1"
	};

	public static readonly string[] DEMO_LEVELS = new string[] {
		"00-010-HubIntro",
		"00-020-InsidePortalLevel",
		"03-010-World3Level1"
	};

	/// <summary>
	/// The inspector values of the level order and the scene list, as the boot scene gets them.
	/// </summary>
	internal sealed class LevelOrderSetup
	{
		public List<LevelOrderManager.OrderedLevel> orderedLevels = new List<LevelOrderManager.OrderedLevel>();
		public LevelOrderManager.LevelOrder levelOrder;
		public string startLevelName;
		public List<string> sceneNames = new List<string>();
		public List<bool> sceneCompletable = new List<bool>();
	}

	// ---- Boot ----

	/// <summary>
	/// Resets the engine, registers the scenes and Resources prefabs and loads scene 0. The boot
	/// scene's SceneManager starts the first level of levelOrder on the first frame, or the level
	/// named startLevelName (as when a level scene is opened directly).
	/// </summary>
	public static void Boot(LevelOrderManager.LevelOrder levelOrder = LevelOrderManager.LevelOrder.Story, string startLevelName = null)
	{
		EngineHost.Reset();
		Boot(levelOrderSetup(levelOrder, startLevelName, new LevelOrderManager.OrderedLevel[] {
			orderedLevel(LevelOrderManager.LevelOrder.Story, HUB_LEVEL, STORY_LEVELS),
			orderedLevel(LevelOrderManager.LevelOrder.TestScene, LevelOrderManager.LEVEL_NAME_NONE, TEST_SCENE_LEVELS),
			orderedLevel(LevelOrderManager.LevelOrder.Demo, LevelOrderManager.LEVEL_NAME_NONE, DEMO_LEVELS)
		}), LevelScenes.Build);
	}

	/// <summary>
	/// After EngineHost.Reset: registers the boot scene of setup and the level scenes it lists (each
	/// built by buildScene) and the Resources prefabs, and loads scene 0.
	/// </summary>
	internal static void Boot(LevelOrderSetup setup, Action<string> buildScene)
	{
		EngineHost.RegisterScene(BootScene.NAME, () => BootScene.Build(setup));
		for (int i = 1; i < setup.sceneNames.Count; i++) {
			string sceneName = setup.sceneNames[i];
			EngineHost.RegisterScene(sceneName, () => buildScene(sceneName));
		}
		ResourcePrefabs.Register();

		EngineHost.LoadFirstScene();
	}

	/// <summary>
	/// The scene list of the level orders: the boot scene, then each level, hub, user level and
	/// level creator that they name, once.
	/// </summary>
	internal static LevelOrderSetup levelOrderSetup(LevelOrderManager.LevelOrder levelOrder, string startLevelName, IEnumerable<LevelOrderManager.OrderedLevel> orderedLevels)
	{
		LevelOrderSetup setup = new LevelOrderSetup();
		setup.levelOrder = levelOrder;
		setup.startLevelName = startLevelName;
		setup.orderedLevels.AddRange(orderedLevels);

		setup.sceneNames.Add(BootScene.NAME);
		setup.sceneCompletable.Add(false);
		foreach (LevelOrderManager.OrderedLevel orderedLevel in setup.orderedLevels) {
			List<string> names = new List<string>(orderedLevel.levels);
			names.Add(orderedLevel.hubLevel);
			names.Add(orderedLevel.userLevel);
			names.Add(orderedLevel.userLevelCreator);
			foreach (string name in names) {
				if (name != LevelOrderManager.LEVEL_NAME_NONE && !setup.sceneNames.Contains(name)) {
					setup.sceneNames.Add(name);
					// World levels (world 1 and up) complete; the hub's scenes, the user levels and the
					// scripted levels that move on by themselves without completing do not.
					setup.sceneCompletable.Add(!name.StartsWith("00-", StringComparison.Ordinal) && Array.IndexOf(MOVE_ON_LEVELS, name) < 0);
				}
			}
		}
		return setup;
	}

	internal static LevelOrderManager.OrderedLevel orderedLevel(LevelOrderManager.LevelOrder levelOrder, string hubLevel, string[] levels)
	{
		LevelOrderManager.OrderedLevel orderedLevel = new LevelOrderManager.OrderedLevel();
		orderedLevel.levelOrder = levelOrder;
		orderedLevel.hubLevel = hubLevel;
		orderedLevel.userLevel = USER_LEVEL;
		orderedLevel.userLevelCreator = USER_LEVEL_CREATOR;
		orderedLevel.levels = new List<string>(levels);
		return orderedLevel;
	}

	// ---- What the tests reach ----

	public static GameManager gameManager { get { return ObjectPool.gameManager; } }
	public static SceneManager sceneManager { get { return ObjectPool.sceneManager; } }
	public static LevelOrderManager levelOrderManager { get { return ObjectPool.levelOrderManager; } }
	public static PlayerManager playerManager { get { return ObjectPool.playerManager; } }
	public static ControllerManager controllerManager { get { return ObjectPool.controllerManager; } }
	public static UserManager userManager { get { return ObjectPool.userManager; } }
	public static PauseManager pauseManager { get { return ObjectPool.pauseManager; } }
	public static GameGUI gameGUI { get { return ObjectPool.gameGUI; } }

	/// <summary>
	/// The level being played (activated by the scene manager), or null before the first one.
	/// </summary>
	public static Level currentLevel
	{
		get
		{
			SceneManager manager = sceneManager;
			if (manager == null || manager.currentLevelLoader == null) return null;
			return manager.currentLevelLoader.level;
		}
	}

	/// <summary>
	/// The scene name of the level being played, or null.
	/// </summary>
	public static string currentLevelName
	{
		get
		{
			Level level = currentLevel;
			return level == null ? null : level.sceneName;
		}
	}

	// ---- Frames ----

	/// <summary>
	/// Runs frames until a level other than previous is the active current level and its Start has
	/// run (one frame after activation). False when that took more than maxFrames.
	/// </summary>
	public static bool RunUntilLevelStarted(Level previous = null, int maxFrames = 60 * 60)
	{
		bool activated = EngineHost.RunUntil(delegate {
			Level level = currentLevel;
			return level != null && level != previous && level.gameObject.activeInHierarchy;
		}, maxFrames);
		if (activated) {
			EngineHost.RunFrame();
		}
		return activated;
	}

	/// <summary>
	/// Presses a key for the given frames (6 by default, a tenth of a second), then lets it go for
	/// as many.
	/// </summary>
	public static void Tap(KeyCode key, int frames = 6)
	{
		EngineHost.SetKey(key, true);
		EngineHost.RunFrames(frames);
		EngineHost.SetKey(key, false);
		EngineHost.RunFrames(frames);
	}

	/// <summary>
	/// Presses the left mouse button for the given frames, then lets it go for as many.
	/// </summary>
	public static void Click(int frames = 6)
	{
		EngineHost.SetMouseButton(0, true);
		EngineHost.RunFrames(frames);
		EngineHost.SetMouseButton(0, false);
		EngineHost.RunFrames(frames);
	}

	/// <summary>
	/// Joins a player from the keyboard (Space on its left half, Return on its right half) and runs
	/// frames until the player has joined. False when nobody joined within maxFrames.
	/// </summary>
	public static bool JoinWithKeyboard(KeyCode key = KeyCode.Space, int maxFrames = 60)
	{
		int joined = playerManager.joinedPlayers.Count;
		Tap(key);
		return EngineHost.RunUntil(() => playerManager.joinedPlayers.Count > joined, maxFrames);
	}
}
