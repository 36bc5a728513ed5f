using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using Order = LevelOrderManager.LevelOrder;

public class AchievementTests : GameTest
{
	/// <summary>
	/// A story save that has reached world 10 (the last completable level before it is done) and
	/// owns hat 36.
	/// </summary>
	private void saveReachedWorld10()
	{
		Play.WriteCloud(dataFolder, "completedLevels-Story", ArraySerializer.StringArrayToBytes(new string[] { "05-130-World5Level13" }));
		Play.WriteCloud(dataFolder, "collectedHats-Story", ArraySerializer.IntArrayToBytes(new int[] { 36 }));
	}

	[Fact]
	public void SteedrunUnlocksAfterWorld10WithHat36AndNoLifeLost()
	{
		saveReachedWorld10();
		Player player = Play.BootAndJoin(Order.Story, Play.LEVEL);
		player.currentHat = 36;

		for (int i = 1; i <= 10; i++) {
			Assert.False(unlocked("Steedrun"));
			Level level = GameHost.currentLevel;
			Assert.Equal(string.Format("10-{0:000}-World10Level{1}", i * 10, i), level.sceneName);
			Assert.True(Play.WalkToExit(player));
			Assert.True(GameHost.RunUntilLevelStarted(level));
			Assert.True(EngineHost.RunUntil(() => player.hero != null && player.hero.gameObject.activeInHierarchy, 600));
		}

		Assert.True(unlocked("Steedrun"));
		// The walk to each exit eats the level's cake: Greedrun too.
		Assert.True(unlocked("Speedrun") && unlocked("Dinorun") && unlocked("HatersGonnaHate") && unlocked("Greedrun"));
		Assert.False(unlocked("MmyesIndeedrun"));
		Assert.Contains("Steedrun", File.ReadAllLines(Path.Combine(dataFolder, "steam", "achievements.txt")));
	}

	/// <summary>
	/// The percentage that the last SendAchievementStatus line in the log gave the achievement.
	/// </summary>
	private static int lastPercent(LogCapture log, string achievement)
	{
		string[] lines = log.text.Split('\n');
		for (int i = lines.Length - 1; i >= 0; i--) {
			if (lines[i].StartsWith("SendAchievementStatus: ") && lines[i].Contains(", " + achievement + ", ")) {
				string line = lines[i].Trim();
				return int.Parse(line.Substring(line.LastIndexOf(", ") + 2).TrimEnd('%'));
			}
		}
		return -1;
	}

	[Fact]
	public void ALostLifeOrAMissingHatKeepsSteedrunAtZeroAndLevel1StartsANewRun()
	{
		saveReachedWorld10();
		Player player = Play.BootAndJoin(Order.Story, Play.LEVEL);
		player.currentHat = 36;

		using (LogCapture log = new LogCapture()) {
			Level level1 = GameHost.currentLevel;
			Assert.True(Play.WalkToExit(player));
			Assert.Equal(10, lastPercent(log, "Steedrun"));
			Assert.Equal(10, lastPercent(log, "Dinorun"));

			// World 10, level 2: the hero dies once, then finishes.
			Assert.True(GameHost.RunUntilLevelStarted(level1));
			Level level2 = GameHost.currentLevel;
			Assert.True(EngineHost.RunUntil(() => player.hero != null && player.hero.gameObject.activeInHierarchy, 600));
			player.hero.Die();
			Assert.Equal(0, lastPercent(log, "Steedrun"));
			EngineHost.RunSeconds(2f);
			Assert.True(EngineHost.RunUntil(() => player.hero != null && player.hero.gameObject.activeInHierarchy && !player.hero.isDying, 600));
			Assert.Same(level2, GameHost.currentLevel);
			Assert.True(Play.WalkToExit(player));
			Assert.Equal(0, lastPercent(log, "Steedrun"));
			Assert.Equal(20, lastPercent(log, "Dinorun"));
			Assert.Equal(20, lastPercent(log, "Speedrun"));

			// Back to level 1 without the hat: a new run, which the hat keeps at zero.
			Assert.True(GameHost.RunUntilLevelStarted(level2));
			Level level3 = GameHost.currentLevel;
			EngineHost.RunSeconds(2f);
			GameHost.sceneManager.TransitionToLevel(GameHost.sceneManager.GetLevelIndexesByName(Play.LEVEL)[0], SceneManager.TransitionEffect.FadeToBlack);
			Assert.True(GameHost.RunUntilLevelStarted(level3));
			Assert.True(EngineHost.RunUntil(() => player.hero != null && player.hero.gameObject.activeInHierarchy, 600));
			player.currentHat = 1;
			Assert.True(Play.WalkToExit(player));
			Assert.Equal(10, lastPercent(log, "Dinorun"));
			Assert.Equal(0, lastPercent(log, "Steedrun"));
			Assert.False(unlocked("Steedrun"));
		}
	}

	/// <summary>
	/// "That was it." at every story level, "Hatsamingo" at half the hats, not before.
	/// </summary>
	[Fact]
	public void TheSteamProgressAchievementsUnlockAtTheirThresholds()
	{
		List<string> levels = new List<string>();
		foreach (string level in GameHost.STORY_LEVELS) {
			if (!level.StartsWith("00-") && level != Play.LEVEL) levels.Add(level);
		}
		Play.WriteCloud(dataFolder, "completedLevels-Story", ArraySerializer.StringArrayToBytes(levels.ToArray()));
		List<int> hats = new List<int>();
		for (int hat = 2; hat <= 30; hat++) hats.Add(hat);
		Play.WriteCloud(dataFolder, "collectedHats-Story", ArraySerializer.IntArrayToBytes(hats.ToArray()));

		Player player = Play.BootAndJoin(Order.Story, Play.LEVEL);
		Assert.False(unlocked("That was it.") || unlocked("Hatsamingo") || unlocked("Hatsamungojungo"));

		ObjectPool.hatsManager.CollectHat(player, player.hero, new HatsManager.Hat { hatNum = 31, level = Play.LEVEL });
		Assert.True(unlocked("Hatsamingo"));
		Assert.False(unlocked("That was it.") || unlocked("Hatsamungojungo"));

		Assert.True(Play.WalkToExit(player));
		Assert.True(unlocked("That was it."));
		Assert.False(unlocked("Hatsamungojungo"));
	}

	/// <summary>
	/// The pad's cheats (debug build): Left and Right Bumper with Back turn them on; with X and Y
	/// held, A, B and Right Bumper unlock everything, A, B and Left Bumper wipe it.
	/// </summary>
	[Fact]
	public void UnlockingAllGivesEveryAchievementAndTheWipeResetsThemAndTheSave()
	{
		GameHost.Boot(Order.Story, Play.LEVEL);
		EngineHost.isDebugBuild = true;
		Assert.True(GameHost.RunUntilLevelStarted());
		tinyAPI.Controllers.Plug(1, 555);
		EngineHost.RunFrames(3);
		PadInput.Tap(1, tinyAPI.Controllers.XboxButton.A);
		Player player = GameHost.playerManager.players[0];
		Assert.True(EngineHost.RunUntil(() => player.hero != null && player.hero.gameObject.activeInHierarchy && player.user.progress.isInitialized, 600));
		Assert.Equal(555UL, player.user.id);
		PadInput.Tap(1, tinyAPI.Controllers.XboxButton.LB, tinyAPI.Controllers.XboxButton.RB, tinyAPI.Controllers.XboxButton.Back);

		PadInput.Tap(1, tinyAPI.Controllers.XboxButton.X, tinyAPI.Controllers.XboxButton.Y, tinyAPI.Controllers.XboxButton.A, tinyAPI.Controllers.XboxButton.B, tinyAPI.Controllers.XboxButton.RB);
		Assert.Equal(1f, player.user.progress.gameProgress, 4);
		Assert.True(unlocked("That was it.") && unlocked("Hatsamingo") && unlocked("Hatsamungojungo"));

		PadInput.Tap(1, tinyAPI.Controllers.XboxButton.X, tinyAPI.Controllers.XboxButton.Y, tinyAPI.Controllers.XboxButton.A, tinyAPI.Controllers.XboxButton.B, tinyAPI.Controllers.XboxButton.LB);
		Assert.Equal(0f, player.user.progress.gameProgress, 4);
		Assert.False(unlocked("That was it.") || unlocked("Hatsamingo") || unlocked("Hatsamungojungo"));
		Assert.Empty(File.ReadAllLines(Path.Combine(dataFolder, "steam", "achievements.txt")));

		// The wiped progress is what the next start loads.
		Player again = Play.BootAndJoin(Order.Story, Play.LEVEL);
		Assert.Equal(0, again.user.progress.TotalLevelsCompleted());
		Assert.Equal(0f, again.user.progress.gameProgress, 4);
	}
}
