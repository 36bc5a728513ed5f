using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The rainbow gun: a player wearing Hat.HAT_KEYS at full game progress shoots pooled
/// rainbows with the fire button, and each level that spawns such a hero spawns ten rainbow
/// enemies for it.
/// </summary>
public class RainbowTests : GameTest
{
	private static Level level { get { return GameHost.currentLevel; } }

	private static Rainbow[] rainbows()
	{
		return UnityEngine.Object.FindObjectsOfType<Rainbow>();
	}

	private static RainbowEnemy[] enemies()
	{
		return UnityEngine.Object.FindObjectsOfType<RainbowEnemy>();
	}

	private static void restartLevel()
	{
		Level before = level;
		before.Restart();
		Assert.True(GameHost.RunUntilLevelStarted(before, 600));
		EngineHost.RunFrames(60);
	}

	[Fact]
	public void TheArmedHeroShootsPooledRainbowsAndEveryLevelSpawnsItsEnemies()
	{
		GameHost.Boot(LevelOrderManager.LevelOrder.TestScene, Play.LEVEL);
		Assert.True(GameHost.RunUntilLevelStarted());
		Player armed = Play.Join(KeyCode.Space);
		Player guest = Play.Join(KeyCode.Return);
		Assert.Empty(enemies());
		armed.user.progress.UnlockAllLevelsAndHats(armed);
		armed.currentHat = Hat.HAT_KEYS;

		// The next level (here the same, restarted) spawns ten enemies for the one armed hero.
		restartLevel();
		Assert.True(armed.hero.canShoot);
		Assert.False(guest.hero.canShoot);
		RainbowEnemy[] spawned = enemies();
		Assert.Equal(10, spawned.Length);
		Rect bounds = level.safeArea.safeAreaBounds[0].bounds;
		foreach (RainbowEnemy enemy in spawned) {
			Assert.Same(level.transform, enemy.transform.parent);
			Assert.True(bounds.Contains(enemy.transform.position));
		}

		// Fire (the left mouse button) shoots one rainbow from the hero per press; it hurts the
		// enemy in its way.
		Hero hero = armed.hero;
		Health target = spawned[0].GetComponent<Health>();
		spawned[0].transform.position = hero.transform.position + new Vector3(2.5f, 0f, 0f);
		EngineHost.SetMouseButton(0, true);
		EngineHost.RunFrames(30);
		Rainbow first = Assert.Single(rainbows());
		Assert.Equal(hero.transform.position.x, first.transform.position.x);
		Assert.True(target.health < 1f);
		EngineHost.SetMouseButton(0, false);
		EngineHost.RunFrames(6);
		GameHost.Click();
		Assert.Equal(2, rainbows().Length);

		// After five seconds they fade back into the pool, and the next shot takes one from it.
		EngineHost.RunSeconds(6f);
		Assert.Empty(rainbows());
		GameHost.Click();
		Rainbow again = Assert.Single(rainbows());
		Assert.Contains(again, new Rainbow[] { first });
	}

	[Fact]
	public void WithoutTheHatOrFullProgressNoRainbowsAndNoEnemies()
	{
		GameHost.Boot(LevelOrderManager.LevelOrder.TestScene, Play.LEVEL);
		Assert.True(GameHost.RunUntilLevelStarted());
		Player player = Play.Join(KeyCode.Space);

		// The hat, but no progress.
		player.currentHat = Hat.HAT_KEYS;
		GameHost.Click();
		Assert.False(player.hero.canShoot);
		Assert.Empty(rainbows());

		// Full progress, but another hat: nothing either, in this level or the next.
		player.user.progress.UnlockAllLevelsAndHats(player);
		player.currentHat = Hat.HAT_KEYS - 1;
		GameHost.Click();
		Assert.Empty(rainbows());
		restartLevel();
		Assert.False(player.hero.canShoot);
		Assert.Empty(enemies());
		GameHost.Click();
		Assert.Empty(rainbows());

		// Putting the hat on arms the hero at once.
		player.currentHat = Hat.HAT_KEYS;
		GameHost.Click();
		Assert.True(player.hero.canShoot);
		Assert.Single(rainbows());
	}
}
