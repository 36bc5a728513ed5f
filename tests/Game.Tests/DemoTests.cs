using UnityEngine;
using Xunit;

/// <summary>
/// Demo (kiosk) mode.
/// </summary>
public class DemoTests : GameTest
{
	private static readonly string[] LEVELS = { "10-010-World10Level1", "10-020-World10Level2" };

	[Fact]
	public void TheDemoOrderTurnsSteamOff()
	{
		// Each Boot resets the game. The story order leaves the platform on Steam, and booting
		// again in the demo order turns Steam off.
		GameHost.Boot(LevelOrderManager.LevelOrder.Story);
		Assert.False(GameHost.gameManager.inDemoMode);
		Assert.True(tinyAPI.Platform.target == tinyAPI.Platform.Steam);
		Assert.True(SteamManager.Initialized);

		GameHost.Boot(LevelOrderManager.LevelOrder.Demo);
		Assert.True(GameHost.gameManager.inDemoMode);
		Assert.True(tinyAPI.Platform.target != tinyAPI.Platform.Steam);
		Assert.False(SteamManager.Initialized);
	}

	[Fact]
	public void EveryLevelIsOpenWithoutANewBadgeAndTheGuestWearsAnyHat()
	{
		FlowHost.Boot(LevelOrderManager.LevelOrder.Demo, GameHost.HUB_LEVEL, GameHost.STORY_LEVELS, "10-090-World10Level9");
		Assert.True(GameHost.RunUntilLevelStarted());
		Level level = GameHost.currentLevel;
		Player player = FlowHost.JoinWithPad();
		// Index 16 counts as locked, yet in demo mode the player stays in it after joining and the
		// level reports itself open.
		Assert.False(GameHost.sceneManager.isUnlocked(16, false));
		EngineHost.RunSeconds(2f);
		Assert.Same(level, GameHost.currentLevel);
		Assert.True(level.isUnlocked);

		LevelFlowTests.GoesTo(() => GameHost.sceneManager.GoToLevelSelect(SceneManager.TransitionEffect.HardCut), GameHost.HUB_LEVEL, 1024);
		foreach (EntranceExitPoint point in GameHost.currentLevel.GetComponent<HubLevel>().worldEntrancePoints) {
			if (point == null) continue;
			PortalBall ball = (PortalBall)point.portal;
			Assert.True(ball.gameObject.activeSelf);
			Assert.False(ball.newText.gameObject.activeSelf);
		}

		Assert.True(player.user.isGuest);
		int wornHat = 0;
		player.onPlayerHatChanged += (p, hat) => wornHat = hat;
		// A guest wears hat 40 without owning it; the hat event carries the new number.
		player.currentHat = 40;
		Assert.Equal(40, wornHat);
	}

	[Fact]
	public void AnIdleHeroLeavesAtTheEndOfALevelOrAfter45SecondsAndTheLastOneStartsTheDemoOver()
	{
		// There is no hub, and the demo starts on LEVELS[1], so starting over shows up as a change
		// to LEVELS[0].
		FlowHost.Boot(LevelOrderManager.LevelOrder.Demo, LevelOrderManager.LEVEL_NAME_NONE, LEVELS, LEVELS[1]);
		Assert.True(GameHost.RunUntilLevelStarted());
		Level level = GameHost.currentLevel;
		Player idle = FlowHost.JoinWithPad();
		Assert.True(GameHost.JoinWithKeyboard());
		Player busy = GameHost.playerManager.joinedPlayers[1];
		Assert.True(EngineHost.RunUntil(() => busy.hero != null && busy.hero.gameObject.activeInHierarchy, 300));
		// Only the keyboard player's hero has moved; the pad player's hero stays idle.
		GameHost.Tap(KeyCode.W);
		// The idle limits are long: frames of a tenth of a second.
		EngineHost.frameTime = 0.1f;

		// A level's end removes a player whose hero never moved and idled over 5 s.
		EngineHost.RunSeconds(6f);
		level.HeroCompletedLevel(busy.hero);
		Assert.Equal(new Player[] { busy }, GameHost.playerManager.joinedPlayers);

		// 45 s without a button press: one of two players leaves; the last one starts the demo over.
		EngineHost.RunSeconds(2.5f);
		idle = FlowHost.JoinWithPad();
		// Ten rounds of 5 s make 50 s, past the 45 s limit. The keyboard taps keep that player
		// joined while the pad player idles out.
		for (int i = 0; i < 10 && idle.isJoined; i++) {
			GameHost.Tap(KeyCode.W, 2);
			EngineHost.RunSeconds(5f);
		}
		Assert.False(idle.isJoined);
		Assert.Same(level, GameHost.currentLevel);

		// 1200 frames of 0.1 s make 120 s, room for the last player to idle 45 s and start the
		// demo over.
		Assert.True(GameHost.RunUntilLevelStarted(level, 60 * 20));
		Assert.Equal(LEVELS[0], GameHost.currentLevelName);
		Assert.Empty(GameHost.playerManager.joinedPlayers);
	}
}
