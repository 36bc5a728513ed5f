using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Pads = tinyAPI.Controllers;

/// <summary>
/// Boots the game as GameHost.Boot does, with a level order of the test's choosing (the same list
/// in every LevelOrder), as a debug build or not, with every level open (none completable) or not.
/// With shape, the levels of the order are plain levels (LevelScenes.level) whose inspector values
/// shape sets before their Awake.
/// </summary>
internal static class FlowHost
{
	public static void Boot(LevelOrderManager.LevelOrder levelOrder, string hubLevel, string[] levels, string startLevelName = null, bool debugBuild = false, bool allOpen = false, Action<Level> shape = null)
	{
		EngineHost.Reset();
		EngineHost.isDebugBuild = debugBuild;
		List<LevelOrderManager.OrderedLevel> orderedLevels = new List<LevelOrderManager.OrderedLevel>();
		// The same list goes into every order, so the chosen order finds it whatever its value.
		foreach (LevelOrderManager.LevelOrder order in Enum.GetValues(typeof(LevelOrderManager.LevelOrder))) {
			orderedLevels.Add(GameHost.orderedLevel(order, hubLevel, levels));
		}
		GameHost.LevelOrderSetup setup = GameHost.levelOrderSetup(levelOrder, startLevelName, orderedLevels);
		// All false, one per scene name: every level is open and none is completable.
		if (allOpen) setup.sceneCompletable = new List<bool>(new bool[setup.sceneNames.Count]);
		// Only levels of the list are shaped; the hub and other scenes are built as usual.
		GameHost.Boot(setup, name => build(name, Array.IndexOf(levels, name) >= 0 ? shape : null));
	}

	private static void build(string sceneName, Action<Level> shape)
	{
		if (shape == null) {
			LevelScenes.Build(sceneName);
			return;
		}
		LevelScenes.Parts parts = LevelScenes.level(sceneName);
		// shape runs between level() and finish(), before the level's Awake.
		shape(parts.level);
		LevelScenes.finish(parts);
	}

	/// <summary>
	/// Plugs pad 1 in and presses A: the player joins (the sign-in pause ends).
	/// </summary>
	public static Player JoinWithPad()
	{
		// The new player is appended, so its index is the count before joining.
		int joined = GameHost.playerManager.joinedPlayers.Count;
		Pads.Plug(1, 7);
		EngineHost.RunFrame();
		Assert.True(PadInput.Join(1));
		return GameHost.playerManager.joinedPlayers[joined];
	}

	/// <summary>
	/// Holds X and Y on pad 1 (the cheat combo; with B the rotate combo) and taps the d-pad direction.
	/// </summary>
	public static void CheatDPad(Pads.XboxDPad dpad, bool withB = false)
	{
		Pads.SetButton(Pads.XboxButton.X, 1, true);
		Pads.SetButton(Pads.XboxButton.Y, 1, true);
		Pads.SetButton(Pads.XboxButton.B, 1, withB);
		// X and Y are held a frame before the d-pad, so the combo is already down when the
		// direction arrives.
		EngineHost.RunFrame();
		Pads.SetDPad(dpad, 1, true);
		EngineHost.RunFrames(3);
		Pads.SetDPad(dpad, 1, false);
		Pads.SetButton(Pads.XboxButton.X, 1, false);
		Pads.SetButton(Pads.XboxButton.Y, 1, false);
		// B is released even when it was never pressed, leaving pad 1 with no buttons held.
		Pads.SetButton(Pads.XboxButton.B, 1, false);
		EngineHost.RunFrame();
	}
}

/// <summary>
/// The level order and the loading of levels; turning the level.
/// </summary>
public class LevelFlowTests : GameTest
{
	private const string LEVEL_8 = "10-080-World10Level8";
	private const string LEVEL_9 = "10-090-World10Level9";
	private static readonly string[] THREE_LEVELS = { "10-010-World10Level1", "10-020-World10Level2", "10-030-World10Level3" };

	/// <summary>
	/// Runs action and the frames until the level it goes to has started and the screen is clear
	/// again (a fade takes half a second).
	/// </summary>
	internal static void GoesTo(Action action, string levelName, int levelIndex)
	{
		Level previous = GameHost.currentLevel;
		action();
		Assert.True(GameHost.RunUntilLevelStarted(previous, 600));
		Assert.Equal(levelName, GameHost.currentLevelName);
		Assert.Equal(levelIndex, GameHost.sceneManager.GetCurrentLevelIndex());
		// Unity's == makes a destroyed level equal null, so the old level is gone.
		Assert.True(previous == null);
		// 0.6 s outlasts the half-second fade.
		EngineHost.RunSeconds(0.6f);
	}

	[Fact]
	public void TheSentinelIndexesNameTheHubUserLevelAndCreatorAndBackwardsSwapsNextAndPrevious()
	{
		FlowHost.Boot(LevelOrderManager.LevelOrder.Story, GameHost.HUB_LEVEL, GameHost.STORY_LEVELS, LEVEL_9, false, true);
		Assert.True(GameHost.RunUntilLevelStarted());
		LevelOrderManager order = GameHost.levelOrderManager;
		SceneManager scenes = GameHost.sceneManager;

		Assert.Equal(1024, order.GetPreviousIndex(0));
		// Index 18 is the last of the order; 19 names no level.
		Assert.Equal(1024, order.GetNextIndex(18));
		Assert.Equal(GameHost.HUB_LEVEL, scenes.GetLevelNameByIndex(1024));
		Assert.Equal(GameHost.USER_LEVEL, scenes.GetLevelNameByIndex(1025));
		Assert.Equal(GameHost.USER_LEVEL_CREATOR, scenes.GetLevelNameByIndex(1026));
		Assert.Equal(LevelOrderManager.LEVEL_NAME_NONE, scenes.GetLevelNameByIndex(19));
		Assert.Equal(new int[] { 1026 }, scenes.GetLevelIndexesByName(GameHost.USER_LEVEL_CREATOR));
		Assert.Equal(new int[] { 2 }, scenes.GetLevelIndexesByName("03-010-World3Level1"));

		order.levelProgress = LevelOrderManager.LevelProgress.Backwards;
		// Going backwards from 16, next is 15 and previous is 17.
		Assert.Equal(15, scenes.GetNextLevelIndex());
		Assert.Equal(17, scenes.GetPreviousLevelIndex());
	}

	[Fact]
	public void RestartActivatesThePreloadedCopyOrTheLevelItNamesAndALevelOutsideTheOrderIsRefused()
	{
		FlowHost.Boot(LevelOrderManager.LevelOrder.Story, GameHost.HUB_LEVEL, GameHost.STORY_LEVELS, LEVEL_9, false, true);
		Assert.True(GameHost.RunUntilLevelStarted());
		FlowHost.JoinWithPad();
		SceneManager scenes = GameHost.sceneManager;
		Level level = GameHost.currentLevel;

		// Index 19 is outside the order, so the level stays.
		scenes.TransitionToLevel(19, SceneManager.TransitionEffect.HardCut);
		EngineHost.RunFrames(10);
		Assert.Same(level, GameHost.currentLevel);

		// The loader at 16, the current level's own index, holds the preloaded copy that Restart
		// activates.
		Assert.True(EngineHost.RunUntil(() => scenes.levelLoaders.ContainsKey(16) && scenes.levelLoaders[16].isInitialized, 600));
		Level copy = scenes.levelLoaders[16].level;
		GoesTo(() => level.Restart(), LEVEL_9, 16);
		Assert.Same(copy, GameHost.currentLevel);

		copy.loadDifferentLevelWhenRestart = true;
		copy.customLevelToRestart = LEVEL_8;
		GoesTo(() => copy.Restart(), LEVEL_8, 15);
	}

	[Fact]
	public void ANeighbourIsBuiltBeforeTheLevelThatPreInitializesItAndWithoutAHubTheOrderWraps()
	{
		FlowHost.Boot(LevelOrderManager.LevelOrder.TestScene, LevelOrderManager.LEVEL_NAME_NONE, THREE_LEVELS, null, false, true, level => {
			// Level 0 pre-initializes level 1, and level 1 load-initializes level 2.
			if (level.sceneName == THREE_LEVELS[0]) level.preInitializeNumNextLevels = 1;
			if (level.sceneName == THREE_LEVELS[1]) level.loadInitializeNumNextLevels = 1;
		});
		Assert.True(GameHost.RunUntilLevelStarted());
		SceneManager scenes = GameHost.sceneManager;
		LevelLoader next = scenes.levelLoaders[1];
		Assert.True(next.isInitialized);
		FlowHost.JoinWithPad();

		GoesTo(() => scenes.TransitionToLevel(scenes.GetNextLevelIndex(), SceneManager.TransitionEffect.HardCut), THREE_LEVELS[1], 1);
		Assert.Same(next.level, GameHost.currentLevel);
		Assert.True(EngineHost.RunUntil(() => scenes.levelLoaders.ContainsKey(2) && scenes.levelLoaders[2].isInitialized, 600));
		// Moving to 1 drops the loader of 0.
		Assert.False(scenes.levelLoaders.ContainsKey(0));

		GoesTo(() => scenes.TransitionToLevel(scenes.GetNextLevelIndex(), SceneManager.TransitionEffect.FadeToBlack), THREE_LEVELS[2], 2);
		// Without a hub, next after the last index is 0.
		GoesTo(() => scenes.TransitionToLevel(scenes.GetNextLevelIndex(), SceneManager.TransitionEffect.FadeToBlack), THREE_LEVELS[0], 0);
		// A loader given up while its level loaded took that level away with it.
		Assert.Single(UnityEngine.Object.FindObjectsOfType<Level>());
	}

	[Fact]
	public void JoiningALockedLevelSendsThePlayersBackToLevelSelectPastBonusLevels()
	{
		string[] levels = { THREE_LEVELS[0], "10-015-World10Bonus1", THREE_LEVELS[1] };
		FlowHost.Boot(LevelOrderManager.LevelOrder.TestScene, LevelOrderManager.LEVEL_NAME_NONE, levels, levels[2]);
		Assert.True(GameHost.RunUntilLevelStarted());
		Level level = GameHost.currentLevel;
		// Before anyone joins, the level counts as unlocked; joining locks it.
		Assert.True(level.isUnlocked);

		Player player = FlowHost.JoinWithPad();
		Assert.False(level.isUnlocked);
		Assert.True(GameHost.RunUntilLevelStarted(level, 600));
		// The players land on the first level of the list, not on the bonus level.
		Assert.Equal(levels[0], GameHost.currentLevelName);

		Assert.True(EngineHost.RunUntil(() => player.hero != null && player.hero.gameObject.activeInHierarchy, 300));
		GameHost.currentLevel.HeroCompletedLevel(player.hero);
		Assert.True(GameHost.sceneManager.isUnlocked(1, false));
		// Completing level 0 opens both the bonus level at 1 and the level at 2.
		Assert.True(GameHost.sceneManager.isUnlocked(2, false));
	}

	[Fact]
	public void RotateButtonsAndRotatorBlocksTurnTheCameraAndHeroesAndPickSafeSpotsOfTheRotation()
	{
		FlowHost.Boot(LevelOrderManager.LevelOrder.TestScene, LevelOrderManager.LEVEL_NAME_NONE, THREE_LEVELS, null, true, true, level => {
			level.itemsGenerator.AddItem(level, 10, 2, ItemsGenerator.ItemType.RotatorBlockCCW);
			// This safe spot is for Rotate90 only; it is found only while the level is turned that
			// way.
			level.safeSpotsGenerator.AddSafeSpotData(38, 5, Level.ScreenRotation.Rotate90, SafeSpotsGenerator.SafeSpotData.SafeSpotGroup.Default, false);
		});
		Assert.True(GameHost.RunUntilLevelStarted());
		Player player = FlowHost.JoinWithPad();
		Assert.True(EngineHost.RunUntil(() => player.hero != null && player.hero.gameObject.activeInHierarchy, 300));
		Level level = GameHost.currentLevel;
		Hero hero = player.hero;

		FlowHost.CheatDPad(Pads.XboxDPad.Right, true);
		Assert.Equal(Level.ScreenRotation.Rotate90, level.screenRotation);
		EngineHost.RunSeconds(0.5f);
		// Half a second lets the turn finish; angles are compared to one decimal.
		Assert.Equal(90f, level.gameCam.transform.localEulerAngles.z, 1);
		Assert.Equal(90f, hero.transform.localEulerAngles.z, 1);
		Assert.Equal(38, hero.FindClosestSafeSpot(hero.transform.position).x);

		FlowHost.CheatDPad(Pads.XboxDPad.Up, true);
		EngineHost.RunSeconds(0.5f);
		Assert.Equal(Level.ScreenRotation.Rotate0, level.screenRotation);
		// Back at Rotate0, the Rotate90 spot at 38 is no longer the closest.
		Assert.InRange(hero.FindClosestSafeSpot(hero.transform.position).x, 1, 8);

		Pads.SetAxis(Pads.XboxAxis.LeftStickX, 1, 1f);
		// Walking right reaches the counter-clockwise rotator block, which turns the level to 270.
		Assert.True(EngineHost.RunUntil(() => level.screenRotation != Level.ScreenRotation.Rotate0, 300));
		Pads.SetAxis(Pads.XboxAxis.LeftStickX, 1, 0f);
		Assert.Equal(Level.ScreenRotation.Rotate270, level.screenRotation);
		EngineHost.RunSeconds(0.5f);
		Assert.Equal(270f, level.gameCam.transform.localEulerAngles.z, 1);
		Assert.Equal(270f, hero.transform.localEulerAngles.z, 1);
	}
}
