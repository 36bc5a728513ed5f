using System;
using UnityEngine;
using Xunit;

public class BossTests : GameTest
{
	/// <summary>
	/// A level with nothing of its own, where the tests build the bosses of other levels.
	/// </summary>
	private const string PLAIN_LEVEL = "10-010-World10Level1";

	/// <summary>
	/// Starts the level as the program does with --level and joins from the keyboard; unlockAll
	/// completes every level first (the story's levels are locked until the one before is done).
	/// </summary>
	private static Hero startLevel(string sceneName, LevelOrderManager.LevelOrder order = LevelOrderManager.LevelOrder.Story, bool unlockAll = true)
	{
		GameHost.Boot(order, sceneName);
		Assert.True(GameHost.RunUntilLevelStarted());
		Assert.True(GameHost.JoinWithKeyboard());
		Player player = GameHost.playerManager.joinedPlayers[0];
		if (unlockAll) player.user.progress.UnlockAllLevelsAndHats(player);
		Assert.True(EngineHost.RunUntil(() => GameHost.currentLevel.heroes.Count > 0 && GameHost.currentLevel.heroes[0].gameObject.activeSelf, 300));
		return GameHost.currentLevel.heroes[0];
	}

	private static Vector3 _mousePosition;

	/// <summary>
	/// Moves the mouse a long way in direction: the hero aims where the mouse went.
	/// </summary>
	private static void aim(Vector2 direction)
	{
		_mousePosition += (Vector3)(direction.normalized * 1000f);
		EngineHost.SetMousePosition(_mousePosition);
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

	private static T find<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	/// <summary>
	/// A boss fight of the TestScene order, started with --order TestScene --level by a new user:
	/// no fight is locked.
	/// </summary>
	private static Hero startFight(string sceneName)
	{
		return startLevel(sceneName, LevelOrderManager.LevelOrder.TestScene, false);
	}

	/// <summary>
	/// Holds a walking key until done or maxSeconds; true when done.
	/// </summary>
	private static bool walk(KeyCode key, Func<bool> done, float maxSeconds)
	{
		EngineHost.SetKey(key, true);
		bool result = EngineHost.RunUntil(done, (int)(maxSeconds / EngineHost.frameTime));
		EngineHost.SetKey(key, false);
		return result;
	}

	[Fact]
	public void ABlastHurtsTheHeroOnlyWhileItsDangerIsOn()
	{
		Hero hero = startFight("00-170-BrachioBlasterFight");
		BrachioBlaster brachio = find<BrachioBlaster>();
		bool hit = false;
		brachio.blastDanger.onHit += () => hit = true;
		// The blast, six wide, goes off at the head, which recoils to three right of its goal.
		Assert.True(walk(KeyCode.D, () => hero.transform.position.x > brachio.goalPos.x - 0.5f, 8f));
		Assert.True(EngineHost.RunUntil(() => !brachio.blastDanger.collider2D.enabled, 60));
		Assert.False(hit);
		Assert.False(hero.isDying);
		Assert.True(EngineHost.RunUntil(() => hit, 60 * 5));
		Assert.True(EngineHost.RunUntil(() => hero.isDying, 10));
	}

	[Fact]
	public void EvilTwinLosesItsShieldBurnsAndWalksToThePortal()
	{
		Hero hero = startFight("00-150-EvilYouFight");
		Level level = GameHost.currentLevel;
		EvilYouBoss boss = find<EvilYouBoss>();
		bool exited = false;
		boss.onExit += () => exited = true;
		Assert.True(beam(hero, boss.transform, () => boss.evilShieldHealth.health <= 0f, 4f));
		Assert.Equal(EvilYouBoss.Mode.Evade, boss._mode);
		Assert.False(boss.evilShield.collider.enabled);
		Assert.True(beam(hero, boss.transform, () => boss._isDead, 6f));
		Assert.Equal(EvilYouBoss.Mode.ToPortal, boss._mode);
		Assert.True(EngineHost.RunUntil(() => exited, 60 * 6));
		Assert.True(GameHost.RunUntilLevelStarted(level, 60 * 6));
		Assert.Equal("00-160-FutureHeroChase", GameHost.currentLevelName);
	}

	/// <summary>
	/// The terrordactyl of the scene passes the jet hero about when the future hero jumps in, and
	/// takes him.
	/// </summary>
	[Fact]
	public void FutureHeroRunsToTheHeroAndJumpsIntoThePortalItOpensThere()
	{
		Hero hero = startFight("00-160-FutureHeroChase");
		Level level = GameHost.currentLevel;
		EntranceExitPoint exit = level.entranceExitPoints[1];
		FutureHeroBoss boss = find<FutureHeroBoss>();
		float x = boss.transform.position.x;
		Assert.True(EngineHost.RunUntil(() => boss.hero.isEnteringPortal, 60 * 12));
		Assert.True(Vector2.Distance(exit.portal.transform.position, hero.transform.position) < 2f);
		Assert.True(boss.transform.position.x < x);
		Terrordactyl terrordactyl = find<Terrordactyl>();
		Assert.True(EngineHost.RunUntil(() => !boss.gameObject.activeSelf, 60 * 2));
		Assert.True(terrordactyl.transform.position.x >= terrordactyl.jetHero.transform.position.x);
		Assert.True(GameHost.RunUntilLevelStarted(level, 60 * 3));
	}

	/// <summary>
	/// Each dinosaur in its own fight: its attack, then its death through its Health.
	/// </summary>
	[Fact]
	public void DinosaursAttackAndAreBeatenThroughTheirHealth()
	{
		startFight("00-170-BrachioBlasterFight");
		BrachioBlaster brachio = find<BrachioBlaster>();
		Assert.True(EngineHost.RunUntil(() => brachio.blastDanger.collider2D.enabled, 60 * 2));
		brachio.health.ApplyDamage(1f);
		Assert.False(brachio.gameObject.activeSelf);
		Assert.True(brachio.explosion.activeSelf);

		startFight("00-180-MegaceratopsFight");
		Megaceratops mega = find<Megaceratops>();
		Assert.True(EngineHost.RunUntil(() => mega.leftDanger.gameObject.activeSelf, 60 * 3));
		Assert.Equal(3, copies(mega.level, "Rocket"));
		mega.health.ApplyDamage(1f);
		Assert.True(EngineHost.RunUntil(() => mega.explosion.activeSelf, 60 * 2));
		Assert.False(mega.headAnimator.gameObject.activeSelf);

		startFight("00-190-RaptorRexFight");
		RaptorRex rex = find<RaptorRex>();
		Assert.True(copies(rex.level, "Missile") > 0);
		rex.health.ApplyDamage(1f);
		Assert.False(rex.health.gameObject.activeSelf);
		Assert.False(rex.danger.gameObject.activeSelf);

		startFight("00-200-RaptorRexPhase2Fight");
		RaptorRexPhase2 rex2 = find<RaptorRexPhase2>();
		rex2.health.ApplyDamage(1f);
		Assert.True(EngineHost.RunUntil(() => !rex2.gameObject.activeSelf, 60));
		Assert.True(rex2.bigExplosions[0].activeSelf);

		Hero hero = startFight("00-210-TinyBiteyFight");
		TinyBitey bitey = find<TinyBitey>();
		Assert.Equal(hero.transform, bitey.target);
		Assert.True(EngineHost.RunUntil(() => Vector2.Distance(bitey.transform.position, hero.transform.position) < 1.5f, 60 * 2));
		bitey.health.ApplyDamage(1f);
		Assert.False(bitey.gameObject.activeSelf);
		Assert.True(bitey.explosion.activeSelf);

		startFight("00-220-CrocoFight");
		Croco croco = find<Croco>();
		croco.health.ApplyDamage(1f);
		Assert.False(croco.gameObject.activeSelf);
		Assert.True(croco.explosion.activeSelf);
	}

	private static int copies(Transform parent, string name)
	{
		int count = 0;
		foreach (Transform child in parent) {
			if (child.name.StartsWith(name, StringComparison.Ordinal) && child.gameObject.activeSelf) count++;
		}
		return count;
	}

	[Fact]
	public void WeaselLosesABeamDuelOnceItsBellyBreaksAndDiesInTheSecondLeavingTheExit()
	{
		Hero hero = startFight("00-130-WeaselFight");
		Weasel weasel = find<Weasel>();
		WeaselEye eye = weasel.Eye1.GetComponentInChildren<WeaselEye>();
		Health belly = weasel.belly.GetComponent<Health>();
		bool killed = false, lava = false;
		weasel.onKilled += () => killed = true;
		weasel.onLava += () => lava = true;
		EngineHost.RunSeconds(5.5f);
		belly.ApplyDamage(1f);
		Assert.True(EngineHost.RunUntil(() => eye.beamAnimator.isFiring, 60 * 4));
		Assert.True(beam(hero, weasel.Eye1, () => !eye.beamAnimator.isFiring, 10f));
		Assert.True(lava);
		Assert.False(killed);
		Assert.True(hero.gameObject.activeSelf);

		Assert.True(EngineHost.RunUntil(() => weasel.belly.activeSelf, 60));
		belly.ApplyDamage(1f);
		Assert.True(EngineHost.RunUntil(() => eye.beamAnimator.isFiring, 60 * 4));
		weasel.torchOnKilled();
		Assert.True(killed);
		Assert.True(EngineHost.RunUntil(() => weasel.exit.activeSelf, 60 * 4));
		Assert.True(weasel.explosion.activeSelf);
	}

	/// <summary>
	/// The scene starts the attack when the first hero comes in.
	/// </summary>
	[Fact]
	public void ShipBoostersHoldUntilTheAttackThenTheShipFallsWhenAllAreShot()
	{
		GameHost.Boot(LevelOrderManager.LevelOrder.TestScene, "00-140-ShipFight");
		Assert.True(GameHost.RunUntilLevelStarted());
		Ship ship = find<Ship>();
		ShipBooster first = ship.boosters[0];
		first.GetComponent<Health>().ApplyDamage(1f);
		EngineHost.RunFrame();
		Assert.True(first.renderer.enabled);
		Assert.Equal(1f, first.GetComponent<Health>().amount);

		Hero hero = startFight("00-140-ShipFight");
		ship = find<Ship>();
		first = ship.boosters[0];
		bool killed = false;
		ship.onKilled += () => killed = true;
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

	/// <summary>
	/// The scene starts the attack when the first hero comes in.
	/// </summary>
	[Fact]
	public void GutsBossLosesItsShieldToTheBeamAndItsHeadAfterEightLives()
	{
		Hero hero = startFight("00-120-GutsBossFight");
		GutsBoss boss = find<GutsBoss>();
		bool killed = false, exited = false;
		boss.onKilled += () => killed = true;
		boss.onExit += () => exited = true;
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

	/// <summary>
	/// The hero gets fat on the scene's cake on the way to the weak spot.
	/// </summary>
	[Fact]
	public void CakeBossOpensToAFatHeroOnItsWeakSpotAndDiesAfterThreeBrains()
	{
		Hero hero = startFight("00-110-CakeBossFight");
		CakeBoss boss = find<CakeBoss>();
		bool killed = false;
		boss.onKilled += () => killed = true;
		Assert.True(EngineHost.RunUntil(() => Mathf.Abs(boss.transform.position.y - boss.spikesHover.position.y) < 0.1f, 60 * 8));
		Health brain = boss.brain;
		Assert.False(beam(hero, brain.transform, () => brain.amount < 1f, 0.5f));

		Assert.True(walk(KeyCode.D, () => brain.collider2D.enabled, 12f));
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
		startLevel("14-010-World14Level1");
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

		// The platform comes round again with its bomb reset, and that bomb goes off as well.
		Assert.True(EngineHost.RunUntil(() => platform.collider2D.enabled, 60 * 20));
		EngineHost.RunSeconds(4f); // past the boss's 4 s guard after a hit
		platform.platformSpecial = RunnerPlatform.PlatformSpecial.Bomb;
		platform.transform.position = boss.transform.position + new Vector3(3f, -1f, 0f);
		Assert.True(EngineHost.RunUntil(() => boss.health.amount < 40f, 60));
		Assert.Equal(30f, boss.health.amount);

		boss.health.ApplyDamage(30f);
		Assert.True(GameHost.RunUntilLevelStarted(level, 60 * 15));
	}

	[Fact]
	public void CrabClawsAndThrowsFireOnceDamagedThenDiesInItsLastStage()
	{
		Hero hero = startLevel(PLAIN_LEVEL);
		Crab crab = spawn(p => BossScenes.crab(p, 24f, 4f));
		CrabHealth crabHealth = crab.crabHealth;
		Health health = crabHealth.GetComponent<Health>();
		bool killed = false;
		crab.onKilled += () => killed = true;
		crab.StartAttacking();
		Assert.True(beam(hero, health.transform, () => crabHealth.crabState == CrabHealth.CrabState.Damaged, 6f));
		Assert.InRange(health.amount, 10f, 11.25f);
		Assert.True(crabHealth.spikesColliderTrigger.gameObject.activeSelf);
		Assert.True(EngineHost.RunUntil(() => crab.attackClaw.danger.gameObject.activeSelf, 60 * 6));
		Assert.True(EngineHost.RunUntil(() => UnityEngine.Object.FindObjectsOfType<FireBall>().Length == 11, 60 * 5));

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
		float y = crab.crabBody.transform.position.y;
		EngineHost.RunSeconds(1f);
		Assert.True(crab.crabBody.transform.position.y < y - 0.5f);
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
		// The camera shows the arena up to the octopus's head at y 21, so the hero's beam reaches it.
		Assert.True(beam(hero, script.octoShark.head.transform, () => script.sharkShip.gameObject.activeSelf, 3f));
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
		// Of its eight panels, the fourth one shot down explodes the shield (InnershipBossShield).
		Health[] panels = boss.shield.GetComponentsInChildren<Health>();
		for (int i = 0; i < 3; i++) {
			panels[i].ApplyDamage(1f);
		}
		Assert.True(boss.shield.isActive);
		panels[3].ApplyDamage(1f);
		Assert.False(boss.shield.isActive);
		for (int i = 0; i < 6; i++) {
			boss.core.ApplyDamage(1f);
		}
		Assert.True(EngineHost.RunUntil(() => killed, 60));
		JetHero jetHero = (JetHero)script.jetHero;
		Assert.True(EngineHost.RunUntil(() => jetHero.normalHeroesOnBack.Contains(hero), 60 * 8));
		Assert.True(script.futureHero.gameObject.activeSelf);
		spawn(p => BossScenes.terrordactyl(p, jetHero, jetHero.transform.position.x - 10f, 10f));
		Assert.True(EngineHost.RunUntil(() => !script.futureHero.gameObject.activeSelf, 60));
		Assert.DoesNotContain(script.futureHero, jetHero.normalHeroesOnBack);
		Assert.True(GameHost.RunUntilLevelStarted(level, 60 * 20));
		Assert.Equal("05-140-World5Level14", GameHost.currentLevelName);
	}

	/// <summary>
	/// A hero beside the middle of the core (where one comes back after a piece killed it beneath)
	/// beams straight up: the beam wears down the turning shield and, once it is down, hits the core.
	/// </summary>
	[Fact]
	public void ABeamStraightUpThatBreaksTheInnershipShieldHitsTheCore()
	{
		Hero hero = startLevel("05-130-World5Level13");
		InnershipBoss boss = find<World5Level13>().innershipBoss;
		// The pieces the core throws all fall at the left end, away from the hero.
		boss.PieceRight.position = boss.PieceLeft.position;
		boss.core.ApplyDamage(1f);
		boss.core.ApplyDamage(1f);
		Assert.True(EngineHost.RunUntil(() => boss.shield.isActive, 60));
		hero.SetPosition(new Vector2(boss.transform.position.x + 1.5f, hero.transform.position.y));
		bool coreHit = false;
		boss.core.onLosingHealth += (health, amount) => coreHit = true;
		Transform above = new GameObject("Above").transform;
		above.position = hero.transform.position + Vector3.up * 10f;
		Assert.True(beam(hero, above, () => !boss.shield.isActive, 30f));
		Assert.True(beam(hero, above, () => coreHit, 3f));
	}

	[Fact]
	public void ALandedInnershipPieceBreaksWhenAnotherLandsOnIt()
	{
		startLevel("05-130-World5Level13");
		InnershipBoss boss = find<World5Level13>().innershipBoss;
		boss.core.ApplyDamage(1f);
		boss.core.ApplyDamage(1f);
		InnershipPiece landed = null, falling = null;
		Assert.True(EngineHost.RunUntil(() => (landed = find<InnershipPiece>()) != null, 60 * 3));
		Assert.True(EngineHost.RunUntil(() => (falling = Array.Find(UnityEngine.Object.FindObjectsOfType<InnershipPiece>(), p => p != landed)) != null, 60 * 3));
		// Once it has picked its own x (in Start), the next piece comes down where the first one lies.
		EngineHost.RunFrame();
		falling.posX = landed.posX;
		Assert.True(EngineHost.RunUntil(() => !landed.renderer.enabled, 60 * 3));
	}

	[Fact]
	public void TheFutureHeroOfTheShipDiesAsAnyHero()
	{
		startLevel("05-130-World5Level13");
		Hero futureHero = find<World5Level13>().futureHero;
		futureHero.gameObject.SetActive(true);
		EngineHost.RunFrame();
		futureHero.Die();
		EngineHost.RunFrames(2);
		Assert.Equal("Die", futureHero.GetComponentInChildren<HeroBodyAnimator>().GetComponent<tk2dSpriteAnimator>().CurrentClip.name);
	}

	[Fact]
	public void HeroesRideTheWalkingCastleBreakItsDoorAndWalkIntoTheNextLevel()
	{
		// World 5's last level moves on by itself, completing nothing: the hero comes in as a
		// joined player does, whose save has the story done up to 05-130.
		Play.WriteCloud(dataFolder, "completedLevels-Story", ArraySerializer.StringArrayToBytes(new string[] { "05-130-World5Level13" }));
		startLevel("05-140-World5Level14", LevelOrderManager.LevelOrder.Story, false);
		Assert.True(GameHost.RunUntilLevelStarted(GameHost.currentLevel, 60 * 15));
		Assert.Equal("07-010-WalkingCastle", GameHost.currentLevelName);
		WalkingCastle castle = find<WalkingCastle>();
		Hero hero = null;
		Assert.True(EngineHost.RunUntil(() => (hero = GameHost.playerManager.joinedPlayers[0].hero) != null && hero.gameObject.activeInHierarchy, 120));
		// It rides the castle's walkway as the castle walks left.
		float x = castle.transform.position.x;
		float onCastle = hero.transform.position.x - x;
		EngineHost.RunSeconds(1f);
		Assert.True(castle.transform.position.x < x - 4f);
		Assert.InRange(hero.transform.position.x - castle.transform.position.x, onCastle - 0.1f, onCastle + 0.1f);
		// The castle carries it through the level's hat; the progress that updates leaves the level
		// open, so the door leads on rather than back to the hub.
		Assert.True(EngineHost.RunUntil(() => hero.player.user.progress.HatCollected(35), 60));

		Assert.True(beam(hero, castle.door.transform, () => !castle.door.gameObject.activeSelf, 3f));
		Level level = GameHost.currentLevel;
		EngineHost.SetKey(KeyCode.D, true);
		Assert.True(GameHost.RunUntilLevelStarted(level, 60 * 5));
		EngineHost.SetKey(KeyCode.D, false);
		Assert.Equal("00-030-HubDisk2Intro", GameHost.currentLevelName);
	}
}
