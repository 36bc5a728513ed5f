using System;
using UnityEngine;
using Xunit;

public class BossTests : GameTest
{
	/// <summary>
	/// A level with nothing of its own, where the tests build the bosses of other levels.
	/// </summary>
	private const string PLAIN_LEVEL = "10-010-World10Level1";

	private static Hero startLevel(string sceneName)
	{
		GameHost.Boot(LevelOrderManager.LevelOrder.Story, sceneName);
		Assert.True(GameHost.RunUntilLevelStarted());
		Assert.True(GameHost.JoinWithKeyboard());
		Player player = GameHost.playerManager.joinedPlayers[0];
		player.user.progress.UnlockAllLevelsAndHats(player);
		Assert.True(EngineHost.RunUntil(() => GameHost.currentLevel.heroes.Count > 0 && GameHost.currentLevel.heroes[0].gameObject.activeSelf, 300));
		return GameHost.currentLevel.heroes[0];
	}

	private static void aim(Vector2 direction)
	{
		EngineHost.SetMousePosition(new Vector3(500f, 500f, 0f));
		EngineHost.RunFrame();
		EngineHost.SetMousePosition(new Vector3(500f + direction.x * 1000f, 500f + direction.y * 1000f, 0f));
		EngineHost.RunFrame();
	}

	/// <summary>
	/// Holds the fire button (the left mouse button), aiming at target every few frames as a
	/// player would, until done or maxSeconds; true when done.
	/// </summary>
	private static bool beam(Hero hero, Transform target, Func<bool> done, float maxSeconds)
	{
		EngineHost.SetMouseButton(0, true);
		bool result = false;
		for (float t = 0f; t < maxSeconds && !(result = done()); t += 6 * EngineHost.frameTime) {
			aim(target.position - hero.transform.position);
			EngineHost.RunFrames(4);
		}
		EngineHost.SetMouseButton(0, false);
		EngineHost.RunFrame();
		return result;
	}

	/// <summary>
	/// Builds a boss into the level being played: its parts are made inactive, then woken
	/// together as a scene's objects are.
	/// </summary>
	private static T spawn<T>(Func<GameObject, T> build) where T : Component
	{
		GameObject holder = HostParts.Child(GameHost.currentLevel.gameObject, typeof(T).Name);
		holder.SetActive(false);
		T boss = build(holder);
		holder.SetActive(true);
		EngineHost.RunFrame();
		return boss;
	}

	private static T find<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	[Fact]
	public void ShipBoostersHoldUntilTheAttackThenTheShipFallsWhenAllAreShot()
	{
		Hero hero = startLevel(PLAIN_LEVEL);
		Ship ship = spawn(p => BossScenes.ship(p, 20f, 10f));
		bool killed = false;
		ship.onKilled += () => killed = true;
		ShipBooster first = ship.boosters[0];
		Assert.False(beam(hero, first.transform, () => !first.renderer.enabled, 1.5f));

		ship.StartAttacking();
		Assert.True(beam(hero, first.transform, () => !first.renderer.enabled, 1.5f));
		Assert.True(first.explosion.activeSelf);
		ship.boosters[1].GetComponent<Health>().ApplyDamage(1f);
		Assert.True(ship.eye.Playing);
		Assert.False(ship.bigExplosion.activeSelf);
		ship.boosters[2].GetComponent<Health>().ApplyDamage(1f);
		Assert.False(ship.shipBody.collider2D.enabled);
		Assert.True(EngineHost.RunUntil(() => ship.bigExplosion.activeSelf, 60 * 5));
		Assert.False(killed);
		Assert.True(EngineHost.RunUntil(() => killed, 60 * 5));
	}

	[Fact]
	public void GutsBossLosesItsShieldToTheBeamAndItsHeadAfterEightLives()
	{
		Hero hero = startLevel(PLAIN_LEVEL);
		GutsBoss boss = spawn(p => BossScenes.gutsBoss(p, 20f, 8f));
		bool killed = false, exited = false;
		boss.onKilled += () => killed = true;
		boss.onExit += () => exited = true;
		boss.Attack();
		EngineHost.RunSeconds(1f);
		Assert.True(beam(hero, boss.head.transform, () => !boss.shield.gameObject.activeSelf, 2f));

		Health head = boss.head.GetComponent<Health>();
		for (int life = 1; life < boss.head.energy; life++) {
			head.ApplyDamage(1f);
			Assert.Equal(1f, head.amount);
		}
		Assert.False(killed);
		head.ApplyDamage(1f);
		Assert.True(killed);
		Assert.False(boss.axe.collider2D.enabled);
		Assert.True(boss.explosion.gameObject.activeSelf);
		Assert.True(EngineHost.RunUntil(() => exited, 60 * 3));
	}

	[Fact]
	public void CakeBossOpensToAFatHeroOnItsWeakSpotAndDiesAfterThreeBrains()
	{
		Hero hero = startLevel(PLAIN_LEVEL);
		CakeBoss boss = spawn(p => BossScenes.cakeBoss(p, 6f, 2f));
		bool killed = false;
		boss.onKilled += () => killed = true;
		hero.EatCake();
		Assert.True(EngineHost.RunUntil(() => Mathf.Abs(boss.transform.position.y - boss.spikesHover.position.y) < 0.1f, 60 * 8));
		Health brain = boss.brain;
		Assert.False(beam(hero, brain.transform, () => brain.amount < 1f, 0.5f));

		EngineHost.SetKey(KeyCode.D, true);
		Assert.True(EngineHost.RunUntil(() => brain.collider2D.enabled, 60 * 3));
		EngineHost.SetKey(KeyCode.D, false);
		Assert.True(EngineHost.RunUntil(() => !hero.isFat, 60 * 3));
		GameHost.Tap(KeyCode.A, 20);
		int brains = 0;
		brain.onKilled += h => brains++;
		Assert.True(beam(hero, brain.transform, () => brains == 1, 2.5f));
		brain.ApplyDamage(1f);
		Assert.False(killed);
		brain.ApplyDamage(1f);
		Assert.True(killed);
	}

	[Fact]
	public void RunnerBossIsHitByABombAndItsDeathLeadsOn()
	{
		var sw = System.Diagnostics.Stopwatch.StartNew();
		startLevel("14-010-World14Level1");
		Console.WriteLine("start " + sw.ElapsedMilliseconds + " frames " + Time.frameCount);
		Level level = GameHost.currentLevel;
		World14Level1 script = find<World14Level1>();
		RunnerBoss boss = find<RunnerBoss>();
		EngineHost.RunSeconds(1f);
		RunnerPlatform platform = Array.Find(script.platforms, p => p.floor == 0 && p.platformSpecial == RunnerPlatform.PlatformSpecial.None);
		platform.platformSpecial = RunnerPlatform.PlatformSpecial.Bomb;
		platform.transform.position = boss.transform.position + new Vector3(3f, -1f, 0f);
		float speed = script.speed;
		Assert.True(EngineHost.RunUntil(() => boss.health.amount < 50f, 60));
		Assert.Equal(40f, boss.health.amount);
		Assert.True(script.speed < speed);
		Assert.False(platform.collider2D.enabled);

		Console.WriteLine("hit " + sw.ElapsedMilliseconds + " frames " + Time.frameCount);
		boss.health.ApplyDamage(40f);
		Assert.True(GameHost.RunUntilLevelStarted(level, 60 * 15));
		Console.WriteLine("end " + sw.ElapsedMilliseconds + " frames " + Time.frameCount);
		Console.WriteLine(GameHost.currentLevelName);
	}

	[Fact]
	public void CrabTakesTheBeamThroughItsStagesAndFallsWhenKilled()
	{
		Hero hero = startLevel("05-140-World5Level14");
		Crab crab = find<Crab>();
		CrabHealth crabHealth = crab.crabHealth;
		Health health = crabHealth.GetComponent<Health>();
		bool killed = false;
		crab.onKilled += () => killed = true;
		Assert.True(beam(hero, health.transform, () => crabHealth.crabState == CrabHealth.CrabState.Damaged, 6f));
		Assert.InRange(health.amount, 10f, 11.25f);
		Assert.True(crabHealth.spikesColliderTrigger.gameObject.activeSelf);

		// One loss moves the crab one stage at most, however large.
		health.ApplyDamage(health.amount - 1f);
		Assert.Equal(CrabHealth.CrabState.MoreDamaged, crabHealth.crabState);
		health.ApplyDamage(0.1f);
		Assert.Equal(CrabHealth.CrabState.Robot, crabHealth.crabState);
		Assert.True(crabHealth.bottomCollider.enabled);
		Assert.False(crabHealth.spikesColliderTrigger.gameObject.activeSelf);
		health.ApplyDamage(0.1f);
		Assert.Equal(CrabHealth.CrabState.RobotDamaged, crabHealth.crabState);
		Assert.False(killed);
		health.ApplyDamage(1f);
		Assert.True(killed);
		Assert.False(crab.crabBody.collider2D.enabled);
		Assert.True(crabHealth.bigExplosion.renderer.enabled);
	}

	[Fact]
	public void SharkThenOctopusAreBeatenAndTheShipTakesTheHeroesToTheNextLevel()
	{
		Hero hero = startLevel("04-070-World4Level7");
		Level level = GameHost.currentLevel;
		World4Level7 script = find<World4Level7>();
		script.sharkHealth.ApplyDamage(1f);
		Assert.True(EngineHost.RunUntil(() => script.octoShark.octoState == OctoShark.OctoState.AllFours, 60 * 8));
		Assert.False(script.sharkShip.gameObject.activeSelf);
		script.octoHealth.ApplyDamage(1f);
		Assert.True(script.sharkShip.gameObject.activeSelf);
		Assert.True(EngineHost.RunUntil(() => !hero.gameObject.activeSelf, 60 * 10));
		Assert.True(GameHost.RunUntilLevelStarted(level, 60 * 6));
		Assert.Equal("05-130-World5Level13", GameHost.currentLevelName);
	}

	[Fact]
	public void InnershipBossOpensLosesItsShieldDiesAndTheJetHeroFliesTheHeroesOut()
	{
		Hero hero = startLevel("05-130-World5Level13");
		Level level = GameHost.currentLevel;
		World5Level13 script = find<World5Level13>();
		InnershipBoss boss = script.innershipBoss;
		bool opened = false, killed = false;
		boss.onOpen += () => opened = true;
		boss.onKilled += () => killed = true;
		Assert.True(beam(hero, boss.core.transform, () => opened, 3f));
		EngineHost.RunSeconds(1f);
		Assert.True(boss.shield.isActive);
		Health[] panels = boss.shield.GetComponentsInChildren<Health>();
		panels[0].ApplyDamage(1f);
		Assert.True(boss.shield.isActive);
		panels[1].ApplyDamage(1f);
		Assert.False(boss.shield.isActive);
		for (int i = 0; i < 6; i++) {
			boss.core.ApplyDamage(1f);
		}
		Assert.True(EngineHost.RunUntil(() => killed, 60));
		Assert.True(EngineHost.RunUntil(() => ((JetHero)script.jetHero).normalHeroesOnBack.Contains(hero), 60 * 8));
		Assert.True(script.futureHero.gameObject.activeSelf);
		Assert.True(GameHost.RunUntilLevelStarted(level, 60 * 20));
		Assert.Equal("05-140-World5Level14", GameHost.currentLevelName);
	}

}
