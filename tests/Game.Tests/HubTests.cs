using UnityEngine;
using Xunit;
using Pads = tinyAPI.Controllers;

/// <summary>
/// The hub's portals and the choice of the level an exit leads to.
/// </summary>
public class HubTests : GameTest
{
	private const string WORLD_3 = "03-010-World3Level1";

	private static PortalBall portalBall(int world)
	{
		return (PortalBall)GameHost.currentLevel.GetComponent<HubLevel>().worldEntrancePoints[world - 1].portal;
	}

	private static Player bootInTheHubAndJoin()
	{
		GameHost.Boot(LevelOrderManager.LevelOrder.Story, GameHost.HUB_LEVEL);
		Assert.True(GameHost.RunUntilLevelStarted());
		Assert.False(portalBall(3).gameObject.activeSelf);
		Player player = FlowHost.JoinWithPad();
		Assert.True(EngineHost.RunUntil(() => player.hero != null && player.hero.gameObject.activeInHierarchy, 300));
		return player;
	}

	/// <summary>
	/// The broken ball shows how many of its world's hats the user has: world 3's one hat, 31.
	/// </summary>
	[Fact]
	public void BreakingAPortalBallAndWalkingIntoItsPortalGoesToThatWorld()
	{
		Play.WriteCloud(dataFolder, "collectedHats-Story", ArraySerializer.IntArrayToBytes(new int[] { 31 }));
		Player player = bootInTheHubAndJoin();
		PortalBall world3 = portalBall(3);
		Assert.True(world3.gameObject.activeSelf);

		// The hero's beam (Y), aimed up to the right, breaks the ball above the floor: none of the
		// portal's triggers stops it.
		Pads.SetAxis(Pads.XboxAxis.RightStickX, 1, 1f);
		Pads.SetAxis(Pads.XboxAxis.RightStickY, 1, 0.15f);
		Pads.SetButton(Pads.XboxButton.Y, 1, true);
		Assert.True(EngineHost.RunUntil(() => world3.portal.activeSelf, 120));
		Pads.SetButton(Pads.XboxButton.Y, 1, false);
		Pads.SetAxis(Pads.XboxAxis.RightStickX, 1, 0f);
		Pads.SetAxis(Pads.XboxAxis.RightStickY, 1, 0f);
		Assert.Equal("1/1", world3.GetComponentsInChildren<NumHatsCollectedOverlay>()[0].numCollectedTextMesh.text);
		// The portal floats above the floor: the hero walks under it and jumps in.
		Pads.SetAxis(Pads.XboxAxis.LeftStickX, 1, 1f);
		Assert.True(EngineHost.RunUntil(() => player.hero.transform.position.x > 11.5f, 300));
		LevelFlowTests.GoesTo(() => Pads.SetButton(Pads.XboxButton.A, 1, true), WORLD_3, 2);

		// Back in the hub, the heroes come out below the portal of the world they played, on the
		// floor: no life is lost.
		Pads.SetAxis(Pads.XboxAxis.LeftStickX, 1, 0f);
		Pads.SetButton(Pads.XboxButton.A, 1, false);
		int livesUsed = player.user.progress.totalLivesUsed;
		LevelFlowTests.GoesTo(() => GameHost.sceneManager.GoToLevelSelect(SceneManager.TransitionEffect.HardCut), GameHost.HUB_LEVEL, 1024);
		HubLevel hub = GameHost.currentLevel.GetComponent<HubLevel>();
		Assert.Equal(hub.worldEntrancePoints[2].transform.position.x, hub.outside1EntrancePoint.transform.position.x);
		EngineHost.RunSeconds(2f);
		Assert.Equal(livesUsed, player.user.progress.totalLivesUsed);
	}

	[Fact]
	public void BallPortalsExistWhileUnlockedAndSayNewUntilTheirLevelIsCompleted()
	{
		Player player = bootInTheHubAndJoin();
		PortalBall world3 = portalBall(3);
		PortalBall world4 = portalBall(4);
		Assert.True(world3.gameObject.activeSelf);
		Assert.True(world3.newText.gameObject.activeSelf);
		Assert.False(world4.gameObject.activeSelf);

		player.user.progress.LevelCompleted(player, player.hero, WORLD_3, true, new UserAchievement.LevelAchievementData());
		Assert.True(EngineHost.RunUntil(() => world4.gameObject.activeSelf && !world3.newText.gameObject.activeSelf, 120));
		Assert.True(world4.newText.gameObject.activeSelf);
	}

	[Fact]
	public void AnExitLeadsWhereItsChoiceSaysAndAPortalToNothingKeepsThePartyInTheLevel()
	{
		FlowHost.Boot(LevelOrderManager.LevelOrder.Story, GameHost.HUB_LEVEL, GameHost.STORY_LEVELS, "10-090-World10Level9", false, true);
		Assert.True(GameHost.RunUntilLevelStarted());
		Player player = FlowHost.JoinWithPad();
		Level level = GameHost.currentLevel;
		EntranceExitPoint exit = level.entranceExitPoints[1];
		exit.customLevelNameToLoad = WORLD_3;

		int[] expected = { 17, 15, 2, 1, 1026, 17 };
		for (int i = 0; i < expected.Length; i++) {
			exit.levelToLoad = (EntranceExitPoint.LevelToLoad)i;
			Assert.Equal(expected[i], exit.levelIndexToLoad);
		}

		Assert.True(EngineHost.RunUntil(() => player.hero != null && player.hero.gameObject.activeInHierarchy, 300));
		Hero hero = player.hero;
		Pads.SetAxis(Pads.XboxAxis.LeftStickX, 1, 1f);
		Assert.True(EngineHost.RunUntil(() => hero == null, 60 * 20));
		EngineHost.RunSeconds(2f);
		Assert.Same(level, GameHost.currentLevel);
	}
}
