using UnityEngine;
using Xunit;
using Order = LevelOrderManager.LevelOrder;

public class PresenceTests : GameTest
{
	/// <summary>
	/// Player 1 (Space) is the Steam user; player 2 (Enter, the keyboard's other half) is the guest.
	/// </summary>
	[Fact]
	public void AFinishedLevelAndProgressAreReportedForTheSignedInUserAndNeverForTheGuest()
	{
		using (LogCapture log = new LogCapture()) {
			Player player = Play.BootAndJoin(Order.TestScene, Play.LEVEL);
			GameHost.Tap(KeyCode.Return);
			Assert.True(EngineHost.RunUntil(() => GameHost.playerManager.joinedPlayers.Count == 2, 60));
			Player guest = GameHost.playerManager.joinedPlayers[1];
			Assert.True(guest.user.isGuest);
			string name = player.user.niceName;

			Assert.True(Play.WalkToExit(player));

			// The guest's own progress still records the level; only the reporting is left out.
			Assert.True(guest.user.progress.LevelCompleted(Play.LEVEL));
			Assert.Equal(1, log.Count("SendLevelCompleted: Player 1, " + name + ", " + Play.LEVEL));
			Assert.Contains("SendGameProgress: Player 1, " + name + ", 80%, 100%, 0%", log.text);
			Assert.Contains("SendStatsUpdate: Player 1, " + name + ", 1, 0, 0", log.text);
			// Every Send line in the log names Player 1, so nothing is sent for the guest.
			Assert.Equal(0, log.Count("Send") - log.Count("Send", "Player 1, "));
		}
	}

	[Fact]
	public void PresenceStartsOnJoinGoesAwayAfterTenSecondsOfPauseAndStopsOnLeave()
	{
		using (LogCapture log = new LogCapture()) {
			Player player = Play.BootAndJoin(Order.TestScene, Play.LEVEL);
			string presence = "SendPresence: Player 1, " + player.user.niceName + ", , ";
			Assert.Equal(1, log.Count(presence + "Started"));

			// A short pause is not away; a long one is, once; each resume sends the presence again.
			GameHost.Tap(KeyCode.Escape);
			// Nine seconds is under the ten-second away limit, so no Away goes out; resuming sends
			// Started a second time.
			EngineHost.RunSeconds(9f);
			GameHost.Tap(KeyCode.Escape);
			EngineHost.RunSeconds(1f);
			Assert.Equal(0, log.Count("SendPresence", "Away"));
			Assert.Equal(2, log.Count(presence + "Started"));
			GameHost.Tap(KeyCode.Escape);
			// Fifteen seconds sends Away exactly once while the game stays paused.
			EngineHost.RunSeconds(15f);
			Assert.Equal(1, log.Count(presence + "Away"));
			Assert.True(GameHost.pauseManager.isPaused());
			GameHost.Tap(KeyCode.Escape);
			EngineHost.RunSeconds(1f);
			Assert.Equal(3, log.Count(presence + "Started"));

			player.Leave(true);
			Assert.Equal(1, log.Count(presence + "Stopped"));
			Assert.Equal(Player.Presence.Stopped, player.presence);
		}
	}
}
