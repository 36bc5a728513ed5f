using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Playing a level: heroes come in through time bursts, run and jump with the keys, die on
/// dangers or outside the safe area and come back as the level's die action says; each hero type
/// moves through its own mover; the level's game tick.
/// </summary>
public class PlayTests : GameTest
{
	private static Level level { get { return GameHost.currentLevel; } }

	/// <summary>
	/// Boots the test order's level and joins a player from the keyboard's left half, who gets the
	/// entrance's hero type.
	/// </summary>
	private static Hero startAs(Hero.HeroType heroType)
	{
		GameHost.Boot(LevelOrderManager.LevelOrder.TestScene, Play.LEVEL);
		Assert.True(GameHost.RunUntilLevelStarted());
		level.entranceExitPoints[0].heroType = heroType;
		return join(KeyCode.Space).hero;
	}

	/// <summary>
	/// Presses a sign-in key and waits until the player's hero has come in and stands.
	/// </summary>
	private static Player join(KeyCode key)
	{
		Player player = Play.Join(key);
		Assert.True(player.hero.isGrounded);
		return player;
	}

	/// <summary>
	/// Runs frames and returns the highest point the hero reached.
	/// </summary>
	private static float apex(Hero hero, int frames)
	{
		float top = hero.transform.position.y;
		for (int i = 0; i < frames; i++) {
			EngineHost.RunFrame();
			top = Math.Max(top, hero.transform.position.y);
		}
		return top;
	}

	/// <summary>
	/// A one-tile danger (a trigger on the Danger layer) in the level at position.
	/// </summary>
	private static Danger dangerAt(Vector2 position)
	{
		GameObject go = HostParts.Child(level.gameObject, "Danger");
		go.transform.position = position;
		HostParts.Box(go, 1f, 1f, true);
		return go.AddComponent<Danger>();
	}

	private static bool onSafeSpot(Hero hero)
	{
		Vector2 position = hero.transform.position;
		return level.safeSpotsGenerator.safeSpots.Exists(spot => spot.x + 0.5f == position.x && spot.y + 0.5f == position.y);
	}

	[Fact]
	public void JoinersComeInThroughTimeBurstsNearTheHeroesAndRunAndJumpWithTheKeys()
	{
		Hero hero = startAs(Hero.HeroType.RegularGuy);
		Assert.IsType<RegularHero>(hero);
		Assert.Single(level.timeBursts);
		Assert.Same(hero, level.timeBursts[0].hero);
		Assert.True(level.timeBursts[0].hasSpawnedHero);
		// The first joiner has nobody to join: it comes in on the safe spot closest to the origin.
		Assert.Equal(new Vector2(1.5f, 2.5f), (Vector2)hero.transform.position);

		EngineHost.SetKey(KeyCode.D, true);
		EngineHost.RunSeconds(1f);
		EngineHost.SetKey(KeyCode.D, false);
		Assert.InRange(hero.transform.position.x, 4.5f, 5.5f);
		Assert.True(hero.isGrounded);
		EngineHost.RunFrames(30);
		float x = hero.transform.position.x;

		EngineHost.SetKey(KeyCode.W, true);
		float top = apex(hero, 60);
		EngineHost.SetKey(KeyCode.W, false);
		Assert.InRange(top, 4.3f, 4.7f);
		Assert.True(EngineHost.RunUntil(() => hero.isGrounded, 60));
		Assert.Equal(2.5f, hero.transform.position.y, 3);
		Assert.Equal(x, hero.transform.position.x, 3);

		// A late joiner (the keyboard's right half) comes in beside the heroes already there.
		Player second = join(KeyCode.Return);
		Assert.NotSame(hero, second.hero);
		Assert.Equal(2, level.timeBursts.Count);
		Assert.True(level.timeBursts[1].hasSpawnedHero);
		Assert.InRange(Vector2.Distance(second.hero.transform.position, hero.transform.position), 0f, 1.5f);
	}

	[Fact]
	public void DieActionRespawnBringsTheHeroBackOnTheClosestSafeSpot()
	{
		Hero hero = startAs(Hero.HeroType.RegularGuy);
		UserProgress progress = hero.player.user.progress;
		int livesUsed = progress.totalLivesUsed;
		Assert.Equal(Level.DieAction.Respawn, level.dieAction);

		// Walking off the level's left end leaves the safe area.
		EngineHost.SetKey(KeyCode.A, true);
		Assert.True(EngineHost.RunUntil(() => hero.isDying, 120));
		EngineHost.SetKey(KeyCode.A, false);
		Assert.True(hero.transform.position.x < -1f);
		Assert.True(EngineHost.RunUntil(() => !hero.isDying, 60));
		Assert.True(onSafeSpot(hero));
		Assert.InRange(hero.transform.position.x, 1.5f, 2.5f);
		Assert.True(hero.isInvincible);
		Assert.Equal(livesUsed + 1, progress.totalLivesUsed);

		// A danger on the way: the hero dies on it and comes back on a free safe spot next to it.
		EngineHost.RunUntil(() => !hero.isInvincible, 120);
		dangerAt(new Vector2(8.5f, 2.5f));
		EngineHost.SetKey(KeyCode.D, true);
		Assert.True(EngineHost.RunUntil(() => hero.isDying, 240));
		EngineHost.SetKey(KeyCode.D, false);
		float diedAt = hero.transform.position.x;
		Assert.InRange(diedAt, 7f, 8f);
		Assert.True(EngineHost.RunUntil(() => !hero.isDying, 60));
		Assert.True(onSafeSpot(hero));
		Assert.InRange(hero.transform.position.x, diedAt - 2f, diedAt + 2f);
		Assert.Equal(livesUsed + 2, progress.totalLivesUsed);
		EngineHost.RunSeconds(1.5f);
		Assert.False(hero.isDying);
	}

	[Fact]
	public void DieActionRestartRetriesAtTheRetryPointThenRestartsTheLevelAtTheEntrance()
	{
		Hero hero = startAs(Hero.HeroType.RegularGuy);
		Player player = hero.player;
		Player second = join(KeyCode.Return);
		Level first = level;
		first.dieAction = Level.DieAction.Restart;
		RetryPoint retryPoint = spawn(holder => {
			RetryPoint point = BossScenes.retryPoint(holder, 20.5f, 2.5f);
			point.retriesLeft = 1;
			return point;
		});
		bool restarted = false;
		first.onLevelRestart += () => restarted = true;

		// The first death takes the retry point's one retry: the hero comes back out of it.
		Danger danger = dangerAt(hero.transform.position);
		Assert.True(EngineHost.RunUntil(() => !hero.gameObject.activeSelf, 60));
		UnityEngine.Object.Destroy(danger.gameObject);
		Assert.Equal(0, retryPoint.retriesLeft);
		Assert.True(EngineHost.RunUntil(() => hero.gameObject.activeSelf, 300));
		Assert.Equal(20.5f, hero.transform.position.x, 3);
		Assert.True(hero.isInvincible);

		// Out of retries, a death among several heroes only takes that hero out.
		Hero secondHero = second.hero;
		dangerAt(secondHero.transform.position);
		Assert.True(EngineHost.RunUntil(() => secondHero == null, 120));
		Assert.Same(hero, Assert.Single(first.heroes));
		Assert.False(restarted);

		// The last hero's death restarts the level: both players come in at its entrance, side by
		// side, each through a time burst.
		Assert.True(EngineHost.RunUntil(() => hero.isGrounded && !hero.isInvincible, 300));
		dangerAt(hero.transform.position);
		Assert.True(GameHost.RunUntilLevelStarted(first, 600));
		Assert.True(restarted);
		Hero[] heroes = new Hero[] { player.hero, second.hero };
		foreach (Hero entering in heroes) {
			Assert.False(entering.gameObject.activeSelf);
			Assert.False(level.timeBursts.Find(burst => burst.hero == entering).hasSpawnedHero);
		}
		Assert.True(EngineHost.RunUntil(() => Array.TrueForAll(heroes, entering => entering.gameObject.activeSelf), 60));
		Assert.True(level.timeBursts.TrueForAll(burst => burst.hasSpawnedHero));
		Assert.Equal(new Vector2(3.875f, 2.5f), (Vector2)heroes[0].transform.position);
		Assert.Equal(new Vector2(3.125f, 2.5f), (Vector2)heroes[1].transform.position);
	}

	[Fact]
	public void TheBeamPushesTheRegularGuyAgainstItsAim()
	{
		Hero hero = startAs(Hero.HeroType.RegularGuy);
		BeamMover beamMover = hero.GetComponent<BeamMover>();
		// The RegularGuy's cosmetic variants are RegularHeroes with a beam too.
		Hero.HeroType[] variants = { Hero.HeroType.RichGuy, Hero.HeroType.RussianGuy, Hero.HeroType.WorkerGuy, Hero.HeroType.OfficeWorkerGuy, Hero.HeroType.ArtHero };
		foreach (Hero.HeroType variant in variants) {
			Hero other = level.InitializeHero(null, variant, new Vector2(30f, 3f), false);
			Assert.IsType<RegularHero>(other);
			Assert.NotNull(other.GetComponent<BeamMover>());
			UnityEngine.Object.Destroy(other.gameObject);
		}

		// Jump, then fire (left mouse button) aiming down (S): the beam carries the hero far above
		// a plain jump's top (2 units up), while its force drains; the ground restores it.
		EngineHost.SetKey(KeyCode.W, true);
		EngineHost.RunFrames(3);
		EngineHost.SetKey(KeyCode.W, false);
		EngineHost.SetKey(KeyCode.S, true);
		EngineHost.SetMouseButton(0, true);
		float top = apex(hero, 60);
		Assert.True(beamMover.isFiring);
		Assert.True(top > 2.5f + 4f);
		Assert.True(beamMover.beamForce < 1f);
		EngineHost.SetMouseButton(0, false);
		EngineHost.SetKey(KeyCode.S, false);
		Assert.True(EngineHost.RunUntil(() => hero.isGrounded, 180));
		EngineHost.RunFrames(2);
		Assert.Equal(1f, beamMover.beamForce);
	}

	[Fact]
	public void ShotgunBlastsLaunchTheShotGuyAgainstTheAimOncePerLanding()
	{
		Hero hero = startAs(Hero.HeroType.ShotGuy);
		Assert.IsType<ShotGunHero>(hero);

		// A blast aimed down throws it up; a second one in the air does nothing.
		EngineHost.SetKey(KeyCode.S, true);
		EngineHost.RunFrames(2);
		EngineHost.SetMouseButton(0, true);
		EngineHost.RunFrames(6);
		Assert.True(hero.isFlying);
		float vy = hero.rigidbody2D.velocity.y;
		Assert.InRange(vy, 18f, 23f);
		EngineHost.SetMouseButton(0, false);
		EngineHost.RunFrames(3);
		EngineHost.SetMouseButton(0, true);
		EngineHost.RunFrames(6);
		Assert.True(hero.rigidbody2D.velocity.y < vy);
		EngineHost.SetMouseButton(0, false);

		// Landing (and getting up after the flight) arms it again.
		Assert.True(EngineHost.RunUntil(() => hero.isGrounded && !hero.isGettingUp, 240));
		EngineHost.RunFrames(2);
		Assert.False(hero.isFlying);
		EngineHost.SetMouseButton(0, true);
		EngineHost.RunFrames(6);
		EngineHost.SetMouseButton(0, false);
		Assert.True(hero.rigidbody2D.velocity.y > 15f);
		EngineHost.SetKey(KeyCode.S, false);
	}

	[Fact]
	public void TheFusionHerosBlastDrownsItsBeamOutForAMoment()
	{
		FusionHero hero = (FusionHero)startAs(Hero.HeroType.FusionHero);

		// One press aimed down: the blast throws it up, and the beam takes over half a second later.
		EngineHost.SetKey(KeyCode.S, true);
		EngineHost.RunFrames(2);
		EngineHost.SetMouseButton(0, true);
		EngineHost.RunFrames(6);
		Assert.True(hero.isFlying);
		Assert.True(hero.rigidbody2D.velocity.y > 15f);
		Assert.False(hero.isFiring);
		int frames = 0;
		Assert.True(EngineHost.RunUntil(() => ++frames > 0 && hero.isFiring, 40));
		Assert.InRange(frames, 20, 30);
		Assert.False(hero.isFlying);
		float y = hero.transform.position.y;
		EngineHost.RunFrames(30);
		Assert.True(hero.transform.position.y > y + 1f);
		EngineHost.SetMouseButton(0, false);
		EngineHost.SetKey(KeyCode.S, false);
	}

	[Fact]
	public void TheWhipPullsTheWhipGuyToItsCrossHair()
	{
		WhipHero hero = (WhipHero)startAs(Hero.HeroType.WhipGuy);

		// D and W aim up and right (and W jumps); the whip then pulls the hero to the cross hair
		// seven units along the aim, with no gravity on the way.
		EngineHost.SetKey(KeyCode.D, true);
		EngineHost.SetKey(KeyCode.W, true);
		EngineHost.RunFrames(6);
		EngineHost.SetKey(KeyCode.W, false);
		Vector2 start = hero.transform.position;
		EngineHost.SetMouseButton(0, true);
		Assert.True(EngineHost.RunUntil(() => hero.isWhipping, 10));
		Vector2 crossHair = hero.crossHairPosition;
		Assert.InRange(crossHair.x - start.x, 3f, 6f);
		Assert.InRange(crossHair.y - start.y, 3f, 6f);
		Assert.True(hero.isFlying);
		Assert.True(EngineHost.RunUntil(() => !hero.isWhipping, 60));
		Assert.InRange(Vector2.Distance(hero.transform.position, crossHair), 0f, 2.5f);
		EngineHost.SetMouseButton(0, false);
		EngineHost.SetKey(KeyCode.D, false);
	}

	[Fact]
	public void TheFrogsTongueFlingsItOntoAWallItLandsOn()
	{
		FrogHero hero = (FrogHero)startAs(Hero.HeroType.FrogHero);
		GameObject wall = HostParts.Child(level.gameObject, "Wall", 8.5f, 7f);
		wall.layer = LayerMask.NameToLayer("SolidGround");
		HostParts.Box(wall, 1f, 10f);

		EngineHost.SetKey(KeyCode.D, true);
		EngineHost.SetKey(KeyCode.W, true);
		EngineHost.RunFrames(6);
		EngineHost.SetKey(KeyCode.W, false);
		EngineHost.SetMouseButton(0, true);
		Assert.True(EngineHost.RunUntil(() => hero.isWhipping, 10));
		Assert.True(hero.isFlying);
		// Flown (and still pushed) into the wall, it turns to it and stands on its side.
		Assert.True(EngineHost.RunUntil(() => hero.isGrounded && Mathf.Abs(hero.transform.eulerAngles.z - 90f) < 1f, 90));
		EngineHost.SetMouseButton(0, false);
		EngineHost.SetKey(KeyCode.D, false);
		EngineHost.RunFrames(30);
		Assert.True(hero.isGrounded);
		Assert.Equal(7.5f, hero.transform.position.x, 2);
		Assert.Equal(90f, hero.transform.eulerAngles.z, 1);
	}

	[Fact]
	public void TheRunnerRunsToItsGoalByItself()
	{
		RunnerHero hero = (RunnerHero)startAs(Hero.HeroType.RunnerHero);
		float x = hero.transform.position.x;
		Assert.True(x < hero.goalX - 2f);

		EngineHost.RunSeconds(1f);
		Assert.Equal(x + 1f, hero.transform.position.x, 1);
		// The walking keys don't steer it.
		EngineHost.SetKey(KeyCode.A, true);
		EngineHost.RunSeconds(1f);
		EngineHost.SetKey(KeyCode.A, false);
		Assert.Equal(x + 2f, hero.transform.position.x, 1);
		EngineHost.RunSeconds(2f);
		Assert.Equal(hero.goalX, hero.transform.position.x, 1);
		Assert.True(hero.isGrounded);
	}

	[Fact]
	public void TheJetHeroFliesWithTheKeys()
	{
		GameHost.Boot(LevelOrderManager.LevelOrder.TestScene, Play.LEVEL);
		Assert.True(GameHost.RunUntilLevelStarted());
		Player player = join(KeyCode.Space);
		// Levels don't spawn jet heroes from an entrance...
		Exception error = Assert.ThrowsAny<Exception>(() => level.InitializeHero(player, Hero.HeroType.World6JetHero, Vector2.zero, false));
		Assert.Contains("not implemented", error.Message);

		// ...their scenes hold one, which the player is handed.
		GameObject go = new GameObject("JetHero");
		go.SetActive(false);
		ResourcePrefabs.beamHero<JetHero>(go);
		go.AddComponent<JetGuyMover>();
		go.transform.parent = level.transform;
		go.transform.position = new Vector3(10f, 6f, 0f);
		JetHero hero = go.GetComponent<JetHero>();
		hero.level = level;
		go.SetActive(true);
		level.DestroyHero(player.hero);
		hero.player = player;

		EngineHost.RunSeconds(0.5f);
		Assert.Equal(new Vector2(10f, 6f), (Vector2)hero.transform.position);
		EngineHost.SetKey(KeyCode.W, true);
		EngineHost.RunSeconds(1f);
		EngineHost.SetKey(KeyCode.W, false);
		Assert.Equal(10f, hero.transform.position.y, 1);
		EngineHost.SetKey(KeyCode.S, true);
		EngineHost.RunSeconds(0.5f);
		EngineHost.SetKey(KeyCode.S, false);
		Assert.Equal(8f, hero.transform.position.y, 1);
		Assert.False(hero.isGrounded);
	}

	[Fact]
	public void TheGameTicksEverySecondUntilTheLevelIsCompleted()
	{
		Hero hero = startAs(Hero.HeroType.RegularGuy);
		List<int> ticks = new List<int>();
		level.onGameTick += ticks.Add;

		EngineHost.RunSeconds(3.01f);
		Assert.Equal(3, ticks.Count);
		Assert.Equal(ticks[0] + 1, ticks[1]);
		Assert.Equal(ticks[0] + 2, ticks[2]);

		level.HeroCompletedLevel(hero);
		EngineHost.RunSeconds(2f);
		Assert.Equal(3, ticks.Count);
	}
}
