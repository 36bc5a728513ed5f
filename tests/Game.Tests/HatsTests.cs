using System.IO;
using UnityEngine;
using Xunit;
using Order = LevelOrderManager.LevelOrder;

public class HatsTests : GameTest
{
	/// <summary>
	/// The hat of the TestScene order's level (10-010-World10Level1), the one Steedrun asks for.
	/// </summary>
	private const int HAT = 36;

	/// <summary>
	/// The level's own hat, which its scene puts in the hero's way a few tiles to the right of the
	/// entrance. A level built before anybody joined counts it as collected: the player restarts
	/// the level from the pause menu (Escape, S to Restart, Space).
	/// </summary>
	private static Hat restartForTheLevelHat(Player player)
	{
		Level level = GameHost.currentLevel;
		GameHost.Tap(KeyCode.Escape);
		GameHost.Tap(KeyCode.S);
		GameHost.Tap(KeyCode.Space);
		Assert.True(GameHost.RunUntilLevelStarted(level));
		Assert.True(EngineHost.RunUntil(() => player.hero != null && player.hero.gameObject.activeInHierarchy, 600));
		return (Hat)GameHost.currentLevel.itemsGenerator.GetItems(ItemsGenerator.ItemType.Hat)[0];
	}

	[Fact]
	public void PickingUpAHatRecordsItAndShowsTheOverlay()
	{
		Player player = Play.BootAndJoin(Order.TestScene, Play.LEVEL);
		Assert.Equal(Vector3.one, restartForTheLevelHat(player).transform.localScale);
		HatCollectedOverlay overlay = GameHost.gameGUI.hatCollectedOverlay;

		EngineHost.SetKey(KeyCode.D, true);
		bool collected = EngineHost.RunUntil(() => player.user.progress.HatCollected(HAT), 600);
		EngineHost.SetKey(KeyCode.D, false);

		Assert.True(collected);
		Assert.Equal(new int[] { HAT }, ArraySerializer.BytesToIntArray(File.ReadAllBytes(Play.Cloud(dataFolder, "collectedHats-TestScene"))));
		Assert.Equal(1f / 59f, player.user.progress.hatsProgress, 4);
		EngineHost.RunSeconds(1f);
		Assert.Equal(Vector3.one, overlay.popup.transform.localScale);
		Assert.Equal(HAT, overlay.hatIcon.spriteId);
	}

	/// <summary>
	/// Escape opens the pause menu (on Resume), W goes up to the player's row, H opens the hats
	/// there, A/D/W/S move over the grid of ten a row, Space chooses.
	/// </summary>
	[Fact]
	public void TheHatsMenuChangesTheWornHatToOwnedHatsOnly()
	{
		Play.WriteCloud(dataFolder, "collectedHats-TestScene", ArraySerializer.IntArrayToBytes(new int[] { 12 }));
		Player player = Play.BootAndJoin(Order.TestScene, Play.LEVEL);
		int worn = 0;
		player.onPlayerHatChanged += (p, hat) => worn = hat;
		HatsMenu menu = GameHost.gameGUI.hatsMenu;

		GameHost.Tap(KeyCode.Escape);
		GameHost.Tap(KeyCode.W);
		GameHost.Tap(KeyCode.H);
		Assert.True(menu.isActive);

		// Hat 2 is locked: choosing it does nothing.
		GameHost.Tap(KeyCode.D);
		GameHost.Tap(KeyCode.Space);
		Assert.True(menu.isActive);
		Assert.Equal(1, player.currentHat);

		// Hat 12, a row down.
		GameHost.Tap(KeyCode.S);
		GameHost.Tap(KeyCode.Space);
		Assert.False(menu.isActive);
		Assert.Equal(12, player.currentHat);
		Assert.Equal(12, worn);

		// Hat 1 is always owned; the menu opens on the hat worn.
		GameHost.Tap(KeyCode.Escape);
		GameHost.Tap(KeyCode.W);
		GameHost.Tap(KeyCode.H);
		GameHost.Tap(KeyCode.W);
		GameHost.Tap(KeyCode.A);
		GameHost.Tap(KeyCode.Space);
		Assert.Equal(1, player.currentHat);
		Assert.Equal(1, worn);
	}

	[Fact]
	public void AnOwnedHatStaysHiddenAndHatsCollectedTogetherShowOneAfterTheOther()
	{
		Play.WriteCloud(dataFolder, "collectedHats-TestScene", ArraySerializer.IntArrayToBytes(new int[] { HAT }));
		Player player = Play.BootAndJoin(Order.TestScene, Play.LEVEL);
		Hat hat = restartForTheLevelHat(player);
		HatCollectedOverlay overlay = GameHost.gameGUI.hatCollectedOverlay;

		EngineHost.SetKey(KeyCode.D, true);
		EngineHost.RunUntil(() => player.hero.transform.position.x > hat.transform.position.x + 2f, 600);
		EngineHost.SetKey(KeyCode.D, false);
		Assert.Equal(new Vector3(0f, 0f, 1f), hat.transform.localScale);
		Assert.Equal(new Vector3(0f, 0f, 1f), overlay.popup.transform.localScale);

		// A second hat while the first is on screen waits for it.
		HatsManager hatsManager = ObjectPool.hatsManager;
		hatsManager.CollectHat(player, player.hero, new HatsManager.Hat { hatNum = 7 });
		hatsManager.CollectHat(player, player.hero, new HatsManager.Hat { hatNum = 9 });
		EngineHost.RunSeconds(4f);
		Assert.Equal(7, overlay.hatIcon.spriteId);
		EngineHost.RunSeconds(6f);
		Assert.Equal(9, overlay.hatIcon.spriteId);
		Assert.Equal(Vector3.one, overlay.popup.transform.localScale);
		Assert.Equal(3, player.user.progress.TotalHatsCollected());
	}
}
