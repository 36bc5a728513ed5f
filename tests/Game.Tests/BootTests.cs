using UnityEngine;
using Xunit;

public class BootTests : GameTest
{
	[Fact]
	public void BootLoadsInitializesAndActivatesTheFirstLevel()
	{
		GameHost.Boot();

		Assert.True(GameHost.RunUntilLevelStarted());
		Level level = GameHost.currentLevel;
		Assert.Equal(GameHost.STORY_LEVELS[0], level.sceneName);
		Assert.True(GameHost.sceneManager.currentLevelLoader.isInitialized);
		Assert.True(level.gameObject.activeInHierarchy);
		Assert.Equal(0, GameHost.sceneManager.GetCurrentLevelIndex());
	}
}
