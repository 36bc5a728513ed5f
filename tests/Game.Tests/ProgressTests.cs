using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;
using Order = LevelOrderManager.LevelOrder;
using Pads = tinyAPI.Controllers;

/// <summary>
/// What the tests of playing a level share: booting and joining as a player does, walking a hero
/// into the exit portal, the Steam Cloud files and the log lines.
/// </summary>
internal static class Play
{
	public const string LEVEL = "10-010-World10Level1";

	public static string Cloud(string dataFolder, string file)
	{
		return Path.Combine(dataFolder, "steam", "cloud", file);
	}

	public static void WriteCloud(string dataFolder, string file, byte[] data)
	{
		Directory.CreateDirectory(Path.Combine(dataFolder, "steam", "cloud"));
		File.WriteAllBytes(Cloud(dataFolder, file), data);
	}

	/// <summary>
	/// Boots, joins from the keyboard (Space) and waits for the hero and the loaded progress.
	/// </summary>
	public static Player BootAndJoin(Order order, string startLevel = null)
	{
		GameHost.Boot(order, startLevel);
		Assert.True(GameHost.RunUntilLevelStarted());
		Assert.True(GameHost.JoinWithKeyboard());
		Player player = GameHost.playerManager.joinedPlayers[0];
		Assert.True(EngineHost.RunUntil(() => player.hero != null && player.hero.gameObject.activeInHierarchy && player.user.progress.isInitialized, 600));
		return player;
	}

	/// <summary>
	/// Joins a player with a sign-in key (Space or Return, the keyboard's two halves) and waits
	/// until the player's hero has come in and settled.
	/// </summary>
	public static Player Join(KeyCode key)
	{
		int joined = GameHost.playerManager.joinedPlayers.Count;
		Assert.True(GameHost.JoinWithKeyboard(key));
		Player player = GameHost.playerManager.joinedPlayers[joined];
		Assert.True(EngineHost.RunUntil(() => player.hero != null && player.hero.gameObject.activeInHierarchy, 120));
		EngineHost.RunFrames(30);
		return player;
	}

	/// <summary>
	/// Holds right (D, or the pad's stick) until the player's user has finished the level through
	/// the exit portal.
	/// </summary>
	public static bool WalkToExit(Player player, int pad = 0)
	{
		bool completed = false;
		UserProgress.UserProgressLevelCompletedEventDelegate handler = delegate { completed = true; };
		UserProgress progress = player.user.progress;
		progress.onLevelCompleted += handler;
		hold(pad, true);
		EngineHost.RunUntil(() => completed, 60 * 20);
		hold(pad, false);
		progress.onLevelCompleted -= handler;
		return completed;
	}

	private static void hold(int pad, bool down)
	{
		if (pad > 0) Pads.SetAxis(Pads.XboxAxis.LeftStickX, pad, down ? 1f : 0f);
		else EngineHost.SetKey(KeyCode.D, down);
	}
}

/// <summary>
/// Everything written to the log (the console) while it is open.
/// </summary>
internal sealed class LogCapture : IDisposable
{
	private readonly TextWriter _console = Console.Out;
	private readonly StringWriter _log = new StringWriter();

	public LogCapture()
	{
		Console.SetOut(_log);
	}

	public string text { get { return _log.ToString(); } }

	/// <summary>
	/// The lines that start with start and hold every one of parts.
	/// </summary>
	public int Count(string start, params string[] parts)
	{
		int count = 0;
		foreach (string line in text.Split('\n')) {
			if (line.StartsWith(start) && Array.TrueForAll(parts, line.Contains)) count++;
		}
		return count;
	}

	public void Clear()
	{
		_log.GetStringBuilder().Clear();
	}

	public void Dispose()
	{
		Console.SetOut(_console);
	}
}

public class ProgressTests : GameTest
{
	[Fact]
	public void ExitCompletesTheLevelAndTheProgressLoadsBackAfterARestart()
	{
		Player player = Play.BootAndJoin(Order.TestScene, Play.LEVEL);
		ulong userId = player.user.id;
		Assert.False(player.user.isGuest);

		Assert.True(Play.WalkToExit(player));

		Assert.True(player.user.progress.LevelCompleted(Play.LEVEL));
		Assert.Equal(0.8f, player.user.progress.gameProgress, 4);
		Assert.Equal(new string[] { Play.LEVEL }, ArraySerializer.BytesToStringArray(File.ReadAllBytes(Play.Cloud(dataFolder, "completedLevels-TestScene"))));
		Assert.True(File.Exists(Play.Cloud(dataFolder, "collectedHats-TestScene")));
		float[] stats = ArraySerializer.BytesToFloatArray(File.ReadAllBytes(Play.Cloud(dataFolder, "floatStats-" + userId)));
		Assert.Equal(1f, stats[0]);

		player = Play.BootAndJoin(Order.TestScene, Play.LEVEL);

		Assert.Equal(userId, player.user.id);
		Assert.True(player.user.progress.LevelCompleted(Play.LEVEL));
		Assert.Equal(0.8f, player.user.progress.gameProgress, 4);
		Assert.Equal(1, player.user.progress.totalTimeTravels);
	}

	[Fact]
	public void LoadKeepsOnlyKnownCompletableLevelsAndHatsInRangeAndWeighsThem()
	{
		// A cloud save from an older build: a level that no longer exists, one that can't be
		// completed, a repeat, hats out of range and a cut-short tail on both files.
		List<byte> levels = new List<byte>(ArraySerializer.StringArrayToBytes(new string[] {
			"03-010-World3Level1", "99-010-Gone", "00-000-HubLevel", "10-010-World10Level1", "03-010-World3Level1" }));
		levels.AddRange(new byte[] { 30, 0, 0, 0, 49, 48 });
		Play.WriteCloud(dataFolder, "completedLevels-Story", levels.ToArray());
		List<byte> hats = new List<byte>(ArraySerializer.IntArrayToBytes(new int[] { 1, 5, 0, 61, 36, 5 }));
		hats.AddRange(new byte[] { 7, 0 });
		Play.WriteCloud(dataFolder, "collectedHats-Story", hats.ToArray());

		Player player = Play.BootAndJoin(Order.Story, Play.LEVEL);
		UserProgress progress = player.user.progress;

		// 13 completable story levels (05-140, 07-010 and 14-010 move on without completing), 59 hats to find (hat 1 is everyone's).
		Assert.Equal(2, progress.TotalLevelsCompleted());
		Assert.True(progress.LevelCompleted("03-010-World3Level1") && progress.LevelCompleted(Play.LEVEL));
		Assert.Equal(3, progress.TotalHatsCollected());
		Assert.True(progress.HatCollected(36) && !progress.HatCollected(61) && !progress.HatCollected(0));
		Assert.Equal(2f / 13f, progress.levelsProgress, 4);
		Assert.Equal(2f / 59f, progress.hatsProgress, 4);
		Assert.Equal(0.8f * 2f / 13f + 0.2f * 2f / 59f, progress.gameProgress, 4);
	}

	[Fact]
	public void TheOldSteamSaveIsMigratedForTheStoryWhereNoNewFileExists()
	{
		Play.WriteCloud(dataFolder, "NoTimeSave", Encoding.ASCII.GetBytes("new Save! wo3 wo8 woRUN h5 h12 h36"));
		Play.WriteCloud(dataFolder, "collectedHats-Story", ArraySerializer.IntArrayToBytes(new int[] { 7 }));

		Player player = Play.BootAndJoin(Order.Story, Play.LEVEL);
		UserProgress progress = player.user.progress;

		// World tags: wo3 is world 03, wo8 world 10, woRUN world 14; the hats file is new, so the
		// old hat tags are not read. 14-010 moves on without completing, so it is not kept.
		Assert.Equal(11, progress.TotalLevelsCompleted());
		Assert.True(progress.LevelCompleted("03-010-World3Level1") && progress.LevelCompleted("10-100-World10Level10"));
		Assert.False(progress.LevelCompleted("05-130-World5Level13") || progress.LevelCompleted("14-010-World14Level1"));
		Assert.Equal(1, progress.TotalHatsCollected());
		Assert.True(progress.HatCollected(7) && !progress.HatCollected(5));
		Assert.False(progress.LevelCompleted(Order.TestScene, Play.LEVEL));

		// Saving copies the migrated story into the new files.
		GameHost.playerManager.SaveState();
		Assert.Equal(11, ArraySerializer.BytesToStringArray(File.ReadAllBytes(Play.Cloud(dataFolder, "completedLevels-Story"))).Length);

		// Without the marker the old save is not read; the hat tags alone (h1 is not taken from h12).
		File.Delete(Play.Cloud(dataFolder, "completedLevels-Story"));
		File.Delete(Play.Cloud(dataFolder, "collectedHats-Story"));
		Play.WriteCloud(dataFolder, "NoTimeSave", Encoding.ASCII.GetBytes("old Save wo3 h5"));
		Assert.Equal(0, Play.BootAndJoin(Order.Story, Play.LEVEL).user.progress.TotalLevelsCompleted());
		Play.WriteCloud(dataFolder, "NoTimeSave", Encoding.ASCII.GetBytes("new Save! h12 h36"));
		progress = Play.BootAndJoin(Order.Story, Play.LEVEL).user.progress;
		Assert.Equal(2, progress.TotalHatsCollected());
		Assert.True(progress.HatCollected(12) && progress.HatCollected(36) && !progress.HatCollected(2));
	}

	/// <summary>
	/// Off Steam a pad's user saves to PlayerPrefs under keys that carry the user id.
	/// </summary>
	[Fact]
	public void OffSteamProgressIsKeptInPlayerPrefs()
	{
		Player player = joinOffSteam(42);
		Assert.Equal(42UL, player.user.id);

		Assert.True(Play.WalkToExit(player, 1));

		Assert.Equal(new string[] { Play.LEVEL }, ArraySerializer.StringToStringArray(PlayerPrefs.GetString("completedLevels-42-TestScene")));
		Assert.Equal(1f, ArraySerializer.StringToFloatArray(PlayerPrefs.GetString("floatStats-42"))[0]);
		Assert.False(File.Exists(Play.Cloud(dataFolder, "completedLevels-TestScene")));

		player = joinOffSteam(42);
		Assert.True(player.user.progress.LevelCompleted(Play.LEVEL));
		Assert.Equal(1, player.user.progress.totalTimeTravels);
	}

	[Fact]
	public void AFailedLoadIsRetriedFiveTimesThenGivenUpUntilTheNextSave()
	{
		PlayerPrefs.SetString("collectedHats-42-TestScene", "5,five");
		PlayerPrefs.Save();

		using (LogCapture log = new LogCapture()) {
			Player player = joinOffSteam(42, false);
			EngineHost.RunSeconds(7f);

			Assert.False(player.user.progress.isInitialized);
			Assert.Equal(5, log.Count("Warning: Failed to load progress data for TestScene. Will retry..."));
			Assert.Equal(1, log.Count("Error: Failed to load progress data for TestScene. Giving up..."));

			// Once the data reads again, the next save loads it first.
			PlayerPrefs.SetString("collectedHats-42-TestScene", "5");
			GameHost.playerManager.SaveState();
			Assert.True(player.user.progress.isInitialized);
			Assert.True(player.user.progress.HatCollected(5));
		}
	}

	[Fact]
	public void AFailedCloudSaveIsRetriedFiveTimesAndALaterSaveStillWrites()
	{
		Player player = Play.BootAndJoin(Order.TestScene, Play.LEVEL);
		string file = Play.Cloud(dataFolder, "completedLevels-TestScene");
		Directory.CreateDirectory(file);
		List<bool> saved = new List<bool>();
		player.onUserProgressSaved += (p, success) => saved.Add(success);

		using (LogCapture log = new LogCapture()) {
			Assert.True(Play.WalkToExit(player));
			EngineHost.RunSeconds(7f);

			Assert.Equal(5, log.Count("Warning: Failed to save progress data for TestScene. Will retry..."));
			Assert.Equal(new bool[] { false }, saved.ToArray());
		}

		Directory.Delete(file);
		GameHost.playerManager.SaveState();
		Assert.Equal(new bool[] { false, true }, saved.ToArray());
		Assert.Equal(new string[] { Play.LEVEL }, ArraySerializer.BytesToStringArray(File.ReadAllBytes(file)));
	}

	/// <summary>
	/// Boots with Steam turned off and joins from pad 1, whose user is userId.
	/// </summary>
	private static Player joinOffSteam(ulong userId, bool waitForProgress = true)
	{
		GameHost.Boot(Order.TestScene, Play.LEVEL);
		tinyAPI.Platform.Disable(tinyAPI.Platform.Steam);
		Assert.True(GameHost.RunUntilLevelStarted());
		Pads.Plug(1, userId);
		EngineHost.RunFrames(3);
		Assert.True(PadInput.Join(1));
		Player player = GameHost.playerManager.joinedPlayers[0];
		Assert.True(EngineHost.RunUntil(() => player.hero != null && player.hero.gameObject.activeInHierarchy && (player.user.progress.isInitialized || !waitForProgress), 600));
		return player;
	}
}
