using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scripted world levels: each scene is the common level plus what its script reads (its
/// triggers, animators and the actors it drives), each actor with the children its own Awake and
/// Start read. No layout and no art: actors are placed only where the script moves them from.
/// </summary>
internal static class BossScenes
{
	private static readonly int SOLID_GROUND = LayerMask.NameToLayer("SolidGround");

	private static T part<T>(GameObject parent, string name, float x = 0f, float y = 0f) where T : Component
	{
		return HostParts.Child(parent, name, x, y).AddComponent<T>();
	}

	private static Danger danger(GameObject parent, string name, float width = 1f, float height = 1f)
	{
		GameObject go = HostParts.Child(parent, name);
		HostParts.Box(go, width, height, true);
		return go.AddComponent<Danger>();
	}

	private static Health health(GameObject go, float width = 1f, float height = 1f)
	{
		HostParts.Box(go, width, height);
		return go.AddComponent<Health>();
	}

	private static GameObject inactive(GameObject go)
	{
		go.SetActive(false);
		return go;
	}

	private static tk2dSpriteAnimator explosion(GameObject parent, string name = "Explosion")
	{
		return HostParts.Animator(parent, name, HostParts.Clip("Explosion", 8));
	}

	private static tk2dSpriteAnimator[] explosions(GameObject parent, string name, int count)
	{
		tk2dSpriteAnimator[] result = new tk2dSpriteAnimator[count];
		for (int i = 0; i < count; i++) {
			result[i] = explosion(parent, name + (i + 1));
		}
		return result;
	}

	// ---- World 3, level 1: the car that turns heroes into shot guys ----

	/// <summary>
	/// A car drives up when a hero comes near, kicks the heroes who touch its bumper out of the
	/// level and lets shot guys out (the heroes waiting without a player at the shot guy entrances);
	/// the car's door clip raises "Complete" when they may come out.
	/// </summary>
	public static LevelScenes.Parts world3Level1(string sceneName)
	{
		LevelScenes.Parts parts = LevelScenes.level(sceneName);
		parts.level.treatAllEntrancePointsAsSpawned = true;
		World3Level1 script = parts.root.AddComponent<World3Level1>();
		script.initialEntranceExitPoint = parts.entrance;
		script.shotguyEntrancePoint = waitingEntrance(parts, "ShotguyEntrance", 20f, 1);
		script.otherShotguysEntrancePoint = waitingEntrance(parts, "OtherShotguysEntrance", 24f, 3);
		List<EntranceExitPoint> points = new List<EntranceExitPoint>(parts.level.entranceExitPoints);
		points.Insert(1, script.shotguyEntrancePoint);
		points.Insert(2, script.otherShotguysEntrancePoint);
		parts.level.entranceExitPoints = points.ToArray();

		// The car drives in to x 7.25 (World3Level1 moves it there), its bumper sweeping the heroes
		// who are at the trigger.
		script.carColliderTrigger = HostParts.Trigger(parts.root, "CarTrigger", 1f, 4f, HostParts.heroMask, 7f, 4f);
		script.car = HostParts.Animator(parts.root, "Car", HostParts.Clip("OpenDoor", 12, 15f, tk2dSpriteAnimationClip.WrapMode.Once, "Complete", 11));
		script.car.transform.localPosition = new Vector3(-6f, 3f, 0f);
		script.carBumperColliderTrigger = HostParts.Trigger(script.car.gameObject, "BumperTrigger", 3f, 2f, HostParts.heroMask, 1.5f, 0f);
		script.enterHoleColliderTrigger = HostParts.Trigger(parts.root, "EnterHoleTrigger", 2f, 2f, HostParts.heroMask, 30f, 3f);
		script.consistantShark = part<ConsistantClaw>(parts.root, "ConsistantShark", 30f, 8f);
		script.consistantShark.randomClips = new AudioClip[] { HostParts.Silence("Claw") };
		script.consistantShark.particleSystems = new ParticleSystem[] { HostParts.Particles(script.consistantShark.gameObject, "Bubbles") };
		script.shotGunFans = HostParts.Child(parts.root, "ShotGunFans");
		script.shotGunFans.SetActive(false);
		// The regular heroes are kicked out before they get far: the hat lies on the shot guys'
		// way from their entrance to the hole.
		parts.hatX = 25;
		return parts;
	}

	/// <summary>
	/// An entrance where heroes without a player wait for the script to hand them a player.
	/// </summary>
	private static EntranceExitPoint waitingEntrance(LevelScenes.Parts parts, string name, float x, int heroes)
	{
		EntranceExitPoint point = LevelScenes.entranceExitPoint(parts, name, EntranceExitPoint.EntranceOrExit.Entrance, x);
		point.heroType = Hero.HeroType.ShotGuy;
		point.numHeroesWithoutPlayer = heroes;
		point.numPlayersToSpawn = 0;
		point.autoSpawnEnabled = false;
		return point;
	}

	// ---- World 4, level 7: the shark, the bomb shark and the octopus shark ----

	/// <summary>
	/// The shark boss fight: the shark attacks until killed, then the octopus shark, whose death
	/// brings the shark ship that beams the heroes up and leaves for the next level.
	/// </summary>
	public static LevelScenes.Parts world4Level7(string sceneName)
	{
		LevelScenes.Parts parts = LevelScenes.level(sceneName, null, 2, false, 34);
		// The octopus holds its head at y 21 (World4Level7): the camera shows the arena up to y 24,
		// which is wider than the floor, so walls close the floor's ends.
		parts.followCam.camera.orthographicSize = 12f;
		parts.camBounds.bounds = new Rect(0f, 0f, parts.width, 24f);
		for (int y = 2; y < parts.height; y++) {
			parts.terrain.GetTile(0, y).shape = TerrainTile.Shape.Full;
			parts.terrain.GetTile(parts.width - 1, y).shape = TerrainTile.Shape.Full;
		}
		World4Level7 script = parts.root.AddComponent<World4Level7>();
		script.silenceClip = HostParts.Silence("Silence");
		script.face = HostParts.Animator(parts.root, "Face");
		script.faceHit = HostParts.Animator(parts.root, "FaceHit");
		script.cornerLeft = HostParts.Child(parts.root, "CornerLeft", 2f, 2f).transform;
		script.cornerRight = HostParts.Child(parts.root, "CornerRight", 32f, 2f).transform;
		script.leftPokeCollider = danger(script.cornerLeft.gameObject, "Poke").GetComponent<Collider2D>();
		script.rightPokeCollider = danger(script.cornerRight.gameObject, "Poke").GetComponent<Collider2D>();

		script.shark = shark(parts);
		script.sharkHealth = script.shark.health;
		script.bombShark = bombShark(parts);
		script.octoShark = octoShark(parts);
		script.octoHealth = script.octoShark.health;

		script.sharkShip = part<SharkShip>(parts.root, "SharkShip", 17f, 20f);
		script.sharkShip.beam = HostParts.Animator(script.sharkShip.gameObject, "Beam", HostParts.Clip("Beam", 8, 15f, tk2dSpriteAnimationClip.WrapMode.Loop), HostParts.Clip("StopBeam", 8));
		script.sharkShip.beam.gameObject.SetActive(false);
		script.sharkShip.octoShark = script.octoShark;
		script.sharkShip.shipCam = LevelScenes.followCam(parts, "ShipCam", 17f, 20f);
		return parts;
	}

	private static Shark shark(LevelScenes.Parts parts)
	{
		Shark shark = part<Shark>(parts.root, "Shark", 17f, -10f);
		shark.animator = HostParts.Animator(shark.gameObject, "Body", HostParts.Clip("Jump", 9, 15f, tk2dSpriteAnimationClip.WrapMode.Single));
		shark.health = health(shark.animator.gameObject, 3f, 2f);
		shark.blink = HostParts.Sprite(shark.gameObject, "Blink").gameObject.AddComponent<Blink>();
		shark.danger = danger(shark.gameObject, "Danger", 3f, 2f);
		shark.bubbles = HostParts.Child(parts.root, "Bubbles", 0f, 1f).transform;
		shark.bubblePrefab = ResourcePrefabs.bubblePrefab();
		return shark;
	}

	private static BombShark bombShark(LevelScenes.Parts parts)
	{
		BombShark bombShark = part<BombShark>(parts.root, "BombShark", 17f, 0f);
		bombShark.body = HostParts.Child(bombShark.gameObject, "Body", 0f, -13f);
		bombShark.bodySprite = HostParts.Sprite(bombShark.body);
		bombShark.followCamBounds = parts.camBounds;
		bombShark.missile = HostParts.Sprite(bombShark.gameObject, "Missile").gameObject;
		bombShark.missileExplosion = missileExplosion(bombShark.gameObject);
		bombShark.explosionDanger = danger(bombShark.gameObject, "ExplosionDanger", 4f, 4f);
		return bombShark;
	}

	private static SharkMissileExplosion missileExplosion(GameObject parent)
	{
		SharkMissileExplosion explosion = part<SharkMissileExplosion>(parent, "MissileExplosion", 0f, 15f);
		explosion.bigExplosion = BossScenes.explosion(explosion.gameObject, "Big");
		explosion.smallExplosion1 = explosions(explosion.gameObject, "Small1_", 2);
		explosion.smallExplosion2 = explosions(explosion.gameObject, "Small2_", 2);
		explosion.smallExplosion3 = explosions(explosion.gameObject, "Small3_", 2);
		explosion.smallExplosion4 = explosions(explosion.gameObject, "Small4_", 2);
		explosion.smallExplosion5 = explosions(explosion.gameObject, "Small5_", 2);
		return explosion;
	}

	/// <summary>
	/// The octopus shark: a head, four legs (two line renderers each) reaching for the corners, a
	/// missile.
	/// </summary>
	private static OctoShark octoShark(LevelScenes.Parts parts)
	{
		OctoShark octo = part<OctoShark>(parts.root, "OctoShark", 17f, -10f);
		octo.head = HostParts.Sprite(octo.gameObject, "Head").gameObject;
		octo.danger = danger(octo.head, "Danger", 4f, 3f);
		octo.health = health(HostParts.Child(octo.head, "Health"), 4f, 3f);
		octo.leg1 = sharkLeg(octo.gameObject, "Leg1");
		octo.leg2 = sharkLeg(octo.gameObject, "Leg2");
		octo.leg3 = sharkLeg(octo.gameObject, "Leg3");
		octo.leg4 = sharkLeg(octo.gameObject, "Leg4");
		octo.leg1Transform = HostParts.Child(octo.gameObject, "Leg1Root", -2f, 0f).transform;
		octo.leg2Transform = HostParts.Child(octo.gameObject, "Leg2Root", -1f, 0f).transform;
		octo.leg3Transform = HostParts.Child(octo.gameObject, "Leg3Root", 1f, 0f).transform;
		octo.leg4Transform = HostParts.Child(octo.gameObject, "Leg4Root", 2f, 0f).transform;
		octo.corner1 = HostParts.Child(parts.root, "Corner1", 0f, 2f).transform;
		octo.corner2 = HostParts.Child(parts.root, "Corner2", 0f, 14f).transform;
		octo.corner3 = HostParts.Child(parts.root, "Corner3", 34f, 14f).transform;
		octo.corner4 = HostParts.Child(parts.root, "Corner4", 34f, 2f).transform;
		octo.missile = HostParts.Sprite(octo.gameObject, "Missile").gameObject;
		octo.missileExplosion = missileExplosion(octo.gameObject);
		octo.explosionDanger = danger(octo.gameObject, "ExplosionDanger", 4f, 4f);
		return octo;
	}

	private static SharkLeg sharkLeg(GameObject parent, string name)
	{
		SharkLeg leg = part<SharkLeg>(parent, name);
		for (int i = 0; i < 2; i++) {
			LineRenderer line = HostParts.Child(leg.gameObject, "Line" + i).AddComponent<LineRenderer>();
			line.SetVertexCount(40);
		}
		return leg;
	}

	// ---- World 5, level 13: inside the ship ----

	/// <summary>
	/// The ship's core behind its shield throws pieces at the heroes; when it dies the future hero
	/// and the jet hero come through time bursts, the jet hero picks everybody up and flies them
	/// into the exit portal, which opens then.
	/// </summary>
	public static LevelScenes.Parts world5Level13(string sceneName)
	{
		LevelScenes.Parts parts = LevelScenes.level(sceneName);
		parts.exit.portalActive = false;
		World5Level13 script = parts.root.AddComponent<World5Level13>();
		script.exitPoint = parts.exit;
		script.innershipBoss = innershipBoss(parts);
		script.abductedCrab = HostParts.Sprite(parts.root, "AbductedCrab").gameObject;
		script.abductedCrabBackground = HostParts.Sprite(parts.root, "AbductedCrabBackground").gameObject;
		script.crabHigh = HostParts.Child(parts.root, "CrabHigh", 0f, 20f).transform;

		script.futureHeroTimeBurst = timeBurst(parts, "FutureHeroTimeBurst", 25f);
		script.futureHero = sceneHero<RegularHero>(parts, "FutureHero", 25f);
		script.jetHeroTimeBurst = timeBurst(parts, "JetHeroTimeBurst", 28f);
		JetHero jetHero = sceneHero<JetHero>(parts, "JetHero", 28f);
		jetHero.futureHero = script.futureHero;
		script.jetHero = jetHero;
		script.jetHeroBoss = jetHero.gameObject.AddComponent<JetHeroBoss>();
		return parts;
	}

	private static tk2dSpriteAnimator timeBurst(LevelScenes.Parts parts, string name, float x)
	{
		tk2dSpriteAnimator burst = HostParts.Animator(parts.root, name, HostParts.Clip("TimeBurst", 16, 30f, tk2dSpriteAnimationClip.WrapMode.Once, "Enter", 8));
		burst.transform.localPosition = new Vector3(x, 3f, 0f);
		burst.gameObject.SetActive(false);
		return burst;
	}

	/// <summary>
	/// A hero that belongs to the scene rather than to a player; it waits inactive.
	/// </summary>
	private static T sceneHero<T>(LevelScenes.Parts parts, string name, float x) where T : Hero
	{
		GameObject go = HostParts.Child(parts.root, name, x, 3f);
		ResourcePrefabs.beamHero<T>(go);
		T hero = go.GetComponent<T>();
		hero.level = parts.level;
		// As a scene's hero, its body knows the level too (a spawned hero's gets it on LateAwake).
		go.GetComponentInChildren<HeroBodyAnimator>().level = parts.level;
		go.SetActive(false);
		return hero;
	}

	/// <summary>
	/// The core (its Health and animator), its danger and hit sprite, the shield (panels in rows),
	/// the piece it throws, the red alert and the electric floor, and the points it moves between.
	/// The core is as wide as its shield's panels reach as they turn (3 from its middle), so a beam
	/// that wears the shield down hits the core once the shield is gone. It slams down to just above
	/// the heroes' heads, clear of the safe spots beneath, and lies on the floor when it dies.
	/// </summary>
	private static InnershipBoss innershipBoss(LevelScenes.Parts parts)
	{
		InnershipBoss boss = part<InnershipBoss>(parts.root, "InnershipBoss", 20f, 10f);
		GameObject core = HostParts.Child(boss.gameObject, "Core");
		HostParts.Animator(core, HostParts.Clip("Undamaged", 1), HostParts.Clip("Damaged", 1), HostParts.Clip("Open", 8), HostParts.Clip("Powerdown", 8));
		boss.core = health(core, 6f, 6f);
		boss.coreDanger = danger(boss.gameObject, "CoreDanger", 6f, 6f).gameObject;
		boss.coreHit = HostParts.Sprite(boss.gameObject, "CoreHit").gameObject;
		boss.shield = innershipShield(boss.gameObject);
		boss.innershipPiecePrefab = innershipPiece();
		boss.redAlert = HostParts.Sprite(parts.root, "RedAlert").gameObject;
		boss.redAlert.SetActive(false);
		boss.electricFloor = HostParts.Animator(parts.root, "ElectricFloor", HostParts.Clip("Electric", 8, 15f, tk2dSpriteAnimationClip.WrapMode.Loop));
		boss.electricFloorDanger = danger(parts.root, "ElectricFloorDanger", parts.width, 0.5f).gameObject;
		boss.CoreCrashed = HostParts.Child(parts.root, "CoreCrashed", 20f, 5f).transform;
		boss.CoreFloor = HostParts.Child(parts.root, "CoreFloor", 20f, 6.5f).transform;
		boss.CoreWarning = HostParts.Child(parts.root, "CoreWarning", 20f, 12f).transform;
		boss.PieceFloor = HostParts.Child(parts.root, "PieceFloor", 20f, 2.2f).transform;
		boss.PieceHigh = HostParts.Child(parts.root, "PieceHigh", 20f, 14f).transform;
		boss.PieceLeft = HostParts.Child(parts.root, "PieceLeft", 2f, 2.5f).transform;
		boss.PieceRight = HostParts.Child(parts.root, "PieceRight", 38f, 2.5f).transform;
		return boss;
	}

	/// <summary>
	/// Shield, then a ring, then rows, then the panels (each panel's Health on a round collider):
	/// eight panels in two rows of four, so the fourth one shot down explodes the shield
	/// (InnershipBossShield.handlePanelKilled).
	/// </summary>
	private static InnershipBossShield innershipShield(GameObject parent)
	{
		InnershipBossShield shield = part<InnershipBossShield>(parent, "Shield");
		shield.explosion = explosion(shield.gameObject);
		GameObject ring = HostParts.Child(shield.gameObject, "Ring");
		for (int r = 0; r < 2; r++) {
			GameObject row = HostParts.Child(ring, "Row" + r, 0f, r == 0 ? 2f : -2f);
			for (int p = 0; p < 4; p++) {
				GameObject panel = HostParts.Child(row, "Panel" + p, p - 1.5f, 0f);
				HostParts.Sprite(panel);
				GameObject panelHealth = HostParts.Child(panel, "Health");
				panelHealth.AddComponent<CircleCollider2D>().radius = 0.5f;
				panelHealth.AddComponent<Health>();
				panel.AddComponent<InnershipBossShieldPanel>();
			}
		}
		return shield;
	}

	private static InnershipPiece innershipPiece()
	{
		return EngineHost.CreatePrefab("InnershipPiece", go => {
			HostParts.Sprite(go);
			// A flat piece that beams hit as it falls (raycasts meet triggers); landed, it lies on the
			// floor (PieceFloor) below a standing hero's gun. A trigger, it neither shoves the heroes it
			// falls on nor walls them in where it lies.
			health(go, 1f, 0.4f).GetComponent<BoxCollider2D>().isTrigger = true;
			HostParts.Particles(go, "Smoke");
			InnershipPiece piece = go.AddComponent<InnershipPiece>();
			piece.explosion = explosion(go).gameObject;
			piece.danger = danger(go, "Danger").gameObject;
			// It notes the ground and the other pieces' PieceColliders (on the trigger layer): a
			// landed piece that another one lands on breaks (InnershipPiece.handleCollission).
			piece.pieceCollider = HostParts.Trigger(go, "PieceCollider", 1f, 1f, HostParts.solidGroundMask | 1 << ResourcePrefabs.HERO_TRIGGER_LAYER).gameObject;
			piece.smoke = go.transform.Find("Smoke").gameObject;
		}).GetComponent<InnershipPiece>();
	}

	// ---- World 5, level 14: the ship falls ----

	/// <summary>
	/// The ship falls and explodes while the camera zooms out; a world 5 hero and the crab fight
	/// until the level moves on by itself.
	/// </summary>
	public static LevelScenes.Parts world5Level14(string sceneName)
	{
		LevelScenes.Parts parts = LevelScenes.level(sceneName, null, 2, false);
		World5Level14 script = parts.root.AddComponent<World5Level14>();
		script.zoomCam = LevelScenes.followCam(parts, "ZoomCam", 20f, 10f);
		script.ship = HostParts.Sprite(parts.root, "Ship").gameObject;
		script.ship.transform.localPosition = new Vector3(20f, 20f, 0f);
		script.shipExplosions = part<ShipExplosions>(script.ship, "Explosions");
		explosions(script.shipExplosions.gameObject, "Explosion", 4);
		script.shipBigExplosion = inactive(explosion(script.ship, "BigExplosion").gameObject);
		script.silenceClip = HostParts.Silence("Silence");

		GameObject heroObject = HostParts.Child(parts.root, "World5Hero", 36f, 3f);
		ResourcePrefabs.beamHero<RegularHero>(heroObject, typeof(AIControls));
		heroObject.GetComponent<Hero>().level = parts.level;
		script.hero = heroObject.AddComponent<World5Hero>();
		script.crab = crab(parts.root, 30f, 4f);
		script.hero.target = script.crab.gameObject;
		return parts;
	}

	/// <summary>
	/// The crab: its body (walking on leg walkers, wobbling), its health with the spikes on its
	/// back, the claw it attacks with, the right claw it swings, and the fire balls it throws.
	/// </summary>
	internal static Crab crab(GameObject parent, float x, float y)
	{
		Crab crab = part<Crab>(parent, "Crab", x, y);
		crab.rightClaw = HostParts.Sprite(crab.gameObject, "RightClaw").transform;
		crab.bottomProtection = HostParts.Child(crab.gameObject, "BottomProtection", 0f, -1f);
		HostParts.Box(crab.bottomProtection, 3f, 0.5f);
		crab.fireBallSpawnPoint = HostParts.Child(crab.gameObject, "FireBallSpawnPoint", 0f, 2f).transform;
		// A fire ball is thrown (its rigidbody) and arms its collider and danger after a moment.
		crab.fireBallPrefab = EngineHost.CreatePrefab("FireBall", go => {
			HostParts.Sprite(go);
			go.AddComponent<ParticleSystem>();
			go.AddComponent<Rigidbody2D>();
			go.AddComponent<CircleCollider2D>().enabled = false;
			FireBall fireBall = go.AddComponent<FireBall>();
			fireBall.danger = danger(go, "Danger");
			fireBall.explosion = inactive(explosion(go).gameObject);
		}).GetComponent<FireBall>();

		// The body walks; its sprite (the Health object) moves with it and is larger than its
		// collider, so beams reach the Health first.
		GameObject bodyObject = HostParts.Child(crab.gameObject, "Body");
		HostParts.Sprite(bodyObject);
		HostParts.Box(bodyObject, 2f, 1f);
		bodyObject.AddComponent<Wobble>();
		crab.crabBody = bodyObject.AddComponent<CrabBody>();
		crab.crabBody.solidGround = HostParts.solidGroundMask;
		crab.crabBody.legWalkers = new CrabLegWalker[] {
			part<CrabLegWalker>(bodyObject, "LegWalkerLeft", -1f, -1f),
			part<CrabLegWalker>(bodyObject, "LegWalkerRight", 1f, -1f)
		};

		// CrabHealth's stages are thresholds of an amount of 15 (300 / 20).
		GameObject healthObject = HostParts.Child(bodyObject, "Health");
		HostParts.Animator(healthObject, HostParts.Clip("Idle", 1));
		health(healthObject, 3f, 2f).maxAmount = 15f;
		CrabHealth crabHealth = healthObject.AddComponent<CrabHealth>();
		crabHealth.clawRight = HostParts.Animator(healthObject, "ClawRight", HostParts.Clip("Idle", 1));
		crabHealth.hitAnimator = HostParts.Animator(healthObject, "Hit", HostParts.Clip("Hit", 4));
		crabHealth.explosions = explosions(healthObject, "Explosion", 3);
		crabHealth.warningLight = HostParts.Animator(healthObject, "WarningLight", HostParts.Clip("Warning", 4, 15f, tk2dSpriteAnimationClip.WrapMode.Loop));
		crabHealth.fire = HostParts.Animator(healthObject, "Fire", HostParts.Clip("Fire", 4, 15f, tk2dSpriteAnimationClip.WrapMode.Loop));
		crabHealth.smokeParticles = new ParticleSystem[] { HostParts.Particles(healthObject, "Smoke") };
		crabHealth.bigExplosion = explosion(healthObject, "BigExplosion");
		crabHealth.spikesColliderTrigger = HostParts.Trigger(healthObject, "SpikesTrigger", 3f, 1f, HostParts.heroMask, 0f, 1.5f);
		GameObject bottom = HostParts.Child(healthObject, "Bottom", 0f, -1f);
		crabHealth.bottomCollider = HostParts.Box(bottom, 3f, 0.5f);
		crab.crabHealth = crabHealth;

		CrabSpikes spikes = healthObject.AddComponent<CrabSpikes>();
		spikes.colliderTrigger = crabHealth.spikesColliderTrigger;
		spikes.spikesFront = HostParts.Animator(healthObject, "SpikesFront", HostParts.Clip("Spikes", 4));
		spikes.spikesBack = HostParts.Animator(healthObject, "SpikesBack", HostParts.Clip("Spikes", 4));
		spikes.danger = danger(healthObject, "SpikesDanger", 3f, 0.5f);
		crab.crabSpikes = spikes;

		GameObject clawObject = HostParts.Child(crab.gameObject, "AttackClaw", -2f, 0f);
		HostParts.Box(clawObject, 1f, 1f, true);
		HostParts.Animator(clawObject, "Claw", HostParts.Clip("AttackClawSnap", 8, 15f, tk2dSpriteAnimationClip.WrapMode.Once, "Chop", 4),
			HostParts.Clip("AttackClawSnapDouble", 8, 15f, tk2dSpriteAnimationClip.WrapMode.Once, "Chop", 2));
		crab.attackClaw = clawObject.AddComponent<AttackClaw>();
		crab.attackClaw.danger = danger(clawObject, "Danger");
		return crab;
	}

	// ---- World 14, level 1: the endless run ----

	/// <summary>
	/// The platforms run past the runner hero on three floors and are recycled when they leave the
	/// screen; speed lines show the speed.
	/// </summary>
	public static LevelScenes.Parts world14Level1(string sceneName)
	{
		LevelScenes.Parts parts = LevelScenes.level(sceneName, null, 2, false);
		parts.entrance.heroType = Hero.HeroType.RunnerHero;
		parts.entrance.overrideCurrentHeroType = false;
		// The runner hero keeps to x 4 (RunnerHero.goalX): the hat lies there.
		parts.hatX = 4;
		GameObject platforms = HostParts.Child(parts.root, "Platforms");
		for (int floor = 0; floor < 3; floor++) {
			for (int i = 0; i < 20; i++) {
				runnerPlatform(platforms, floor, i * 2f);
			}
		}
		World14Level1 script = parts.root.AddComponent<World14Level1>();
		script.speedLines = part<SpeedLines>(parts.gameCam.gameObject, "SpeedLines");
		for (int i = 0; i < 8; i++) {
			HostParts.Sprite(script.speedLines.gameObject, "Line" + i);
		}
		runnerBoss(parts, script);
		return parts;
	}

	/// <summary>
	/// The boss chasing the runners from behind: it eats the platforms its mouth touches and takes
	/// 10 of its 50 health from each bomb that goes off beside it; when dead it falls, explodes and
	/// the next level follows.
	/// </summary>
	private static RunnerBoss runnerBoss(LevelScenes.Parts parts, World14Level1 script)
	{
		RunnerBoss boss = part<RunnerBoss>(parts.root, "RunnerBoss", -3f, 4f);
		HostParts.Animator(boss.gameObject, HostParts.Clip("Boss", 1));
		boss.world14Level1 = script;
		boss.runnerBossTransform = HostParts.Child(parts.root, "RunnerBossPoint", -3f, 4f).transform;
		boss.health = health(boss.gameObject, 3f, 3f);
		boss.health.maxAmount = 50f;
		boss.bladeRotator = HostParts.Sprite(boss.gameObject, "Blade").gameObject.AddComponent<Rotator>();
		boss.bladeSwoosh = HostParts.Sprite(boss.gameObject, "BladeSwoosh");
		boss.mouthTrigger = HostParts.Trigger(boss.gameObject, "Mouth", 1f, 2f, HostParts.solidGroundMask, 2f, 0f);
		boss.grassParticles = HostParts.Particles(boss.gameObject, "Grass");
		boss.rocksParticles = HostParts.Particles(boss.gameObject, "Rocks");
		boss.cloudParticles = HostParts.Particles(boss.gameObject, "Clouds");
		boss.explosion = explosion(boss.gameObject);
		inactive(boss.explosion.gameObject);
		return boss;
	}

	private static void runnerPlatform(GameObject parent, int floor, float x)
	{
		GameObject go = HostParts.Child(parent, "Platform" + floor + "_" + x, x, 4f + floor * 4f);
		go.layer = SOLID_GROUND;
		HostParts.Box(go, 2f, 0.5f);
		RunnerPlatform platform = go.AddComponent<RunnerPlatform>();
		platform.floor = floor;
		platform.spriteAnimator = HostParts.Animator(go, "Tile");
		platform.booster = HostParts.Sprite(go, "Booster").gameObject;
		GameObject snowMan = HostParts.Child(go, "SnowMan", 0f, 1f);
		HostParts.Box(snowMan, 1f, 1f, true);
		snowMan.AddComponent<ColliderTrigger>().layerMask = HostParts.heroMask;
		platform.snowMan = snowMan.AddComponent<SnowMan>();
		GameObject bomb = HostParts.Child(go, "Bomb", 0f, 1f);
		HostParts.Box(bomb, 1f, 1f, true);
		platform.bomb = bomb.AddComponent<RunnerBomb>();
		platform.bomb.runnerPlatform = platform;
		platform.bomb.explosion = explosion(bomb).gameObject.AddComponent<RunnerBombExplosion>();
		platform.bomb.explosion.gameObject.SetActive(false);
	}

	// ---- The walking castle ----

	/// <summary>
	/// A castle walks left on four legs (their clips shake the camera) carrying the heroes on its
	/// walkway (solid ground at y 10: WalkingCastle moves the grounded heroes above y 10 with it).
	/// The heroes come in on the walkway in front of the door; once it is broken, walking through
	/// it into the castle leads to the next level. The level is long enough for the walk.
	/// </summary>
	public static LevelScenes.Parts walkingCastle(string sceneName)
	{
		LevelScenes.Parts parts = LevelScenes.level(sceneName, null, 2, false, 60);
		WalkingCastle castle = part<WalkingCastle>(parts.root, "WalkingCastle", 50f, 12f);
		castle.level = parts.level;
		castle.walk = true;
		castle.leg1 = castleLeg(castle.gameObject, "Leg1");
		castle.leg2 = castleLeg(castle.gameObject, "Leg2");
		castle.leg4 = castleLeg(castle.gameObject, "Leg4");
		castle.leg5 = castleLeg(castle.gameObject, "Leg5");
		castle.castleBodyMeshRenderer = HostParts.Renderer(HostParts.Child(castle.gameObject, "Body"));
		GameObject walkway = HostParts.Child(castle.gameObject, "Walkway", 0f, -2.5f);
		walkway.layer = SOLID_GROUND;
		HostParts.Box(walkway, 16f, 1f);
		GameObject door = HostParts.Child(castle.gameObject, "Door", 4f, -1f);
		HostParts.Sprite(door);
		castle.door = health(door, 1f, 2f);
		castle.blinkDoor = HostParts.Sprite(castle.gameObject, "BlinkDoor").gameObject;
		castle.nextLevelColliderTrigger = HostParts.Trigger(castle.gameObject, "NextLevelTrigger", 1f, 2f, HostParts.heroMask, 6f, -1f);
		// The entrance stands on the walkway where the castle starts; the hat hangs at the walkway's
		// height a little ahead, where the castle carries the heroes past it.
		parts.entrance.transform.localPosition = new Vector3(46f, 10.5f, 0f);
		parts.hatX = 40;
		parts.hatY = 10;
		return parts;
	}

	/// <summary>
	/// A leg's walk cycle: 200 frames, the feet shaking the ground now and then.
	/// </summary>
	private static tk2dSpriteAnimator castleLeg(GameObject parent, string name)
	{
		tk2dSpriteAnimationClip walk = HostParts.Clip("Walk", 200, 30f, tk2dSpriteAnimationClip.WrapMode.Loop, "Shake", 40);
		HostParts.AddEvent(walk, 140, "Shake");
		return HostParts.Animator(parent, name, walk);
	}

	// ---- The boss fights of the TestScene order ----

	/// <summary>
	/// A plain level with the boss that the script part of its name ("CakeBossFight"...) names,
	/// built below. No script of the code starts the guts boss's or the ship's attack or names the
	/// biter's prey: the scene does, for the first hero that comes in. The dinosaurs that move to
	/// fixed points (x 20 to 40) get a wider level; the twin leads on by itself, so its level has
	/// no exit.
	/// </summary>
	public static LevelScenes.Parts fight(string sceneName, string script)
	{
		LevelScenes.Parts parts = script.StartsWith("Megaceratops") || script.StartsWith("RaptorRex")
			? LevelScenes.level(sceneName, null, 2, true, 48) : LevelScenes.level(sceneName, null, 2, script != "EvilYouFight");
		switch (script) {
			case "CakeBossFight":
				cakeBoss(parts.root, 20f, 2f);
				// The cakes that make a hero fat enough to press the weak spot.
				parts.items.AddItem(parts.level, 8, 2, ItemsGenerator.ItemType.Cake);
				parts.items.AddItem(parts.level, 10, 2, ItemsGenerator.ItemType.Cake);
				break;
			case "GutsBossFight":
				GutsBoss guts = gutsBoss(parts.root, 20f, 6f);
				onFirstHero(parts, hero => guts.Attack());
				break;
			case "WeaselFight":
				// Low enough that a hero's level beam meets both its belly and its eye.
				weasel(parts.root, 20f, 0.8f);
				break;
			case "ShipFight":
				Ship ship = BossScenes.ship(parts.root, 20f, 10f);
				onFirstHero(parts, hero => ship.StartAttacking());
				break;
			case "EvilYouFight":
				evilYouBoss(parts.root, parts.level, 20f, 2.5f);
				break;
			case "FutureHeroChase":
				futureHeroChase(parts);
				break;
			case "BrachioBlasterFight":
				brachioBlaster(parts.root, 24f, 3f);
				break;
			case "MegaceratopsFight":
				megaceratops(parts.root, 30f, 3f);
				break;
			case "RaptorRexFight":
				raptorRex(parts.root, 40f, 8f);
				break;
			case "RaptorRexPhase2Fight":
				raptorRexPhase2(parts.root, parts.level, 34f, 16f);
				break;
			case "TinyBiteyFight":
				TinyBitey bitey = tinyBitey(parts.root, null, 20f, 8f);
				bitey.gameObject.SetActive(false);
				onFirstHero(parts, hero => {
					bitey.target = hero.transform;
					bitey.gameObject.SetActive(true);
				});
				break;
			case "CrocoFight":
				croco(parts.root, 10f, 3f);
				break;
		}
		return parts;
	}

	/// <summary>
	/// The future hero runs to the heroes with the level's exit portal; a jet hero hovers with him as
	/// its future hero, and the terrordactyl flies at it from far left, to pass it about when the
	/// future hero reaches a hero at the entrance.
	/// </summary>
	private static void futureHeroChase(LevelScenes.Parts parts)
	{
		FutureHeroBoss boss = futureHeroBoss(parts.root, parts.level, parts.exit, 28f, 3f);
		JetHero jetHero = sceneHero<JetHero>(parts, "JetHero", 12f);
		jetHero.transform.localPosition = new Vector3(12f, 10f, 0f);
		jetHero.gameObject.AddComponent<JetHeroBoss>();
		jetHero.futureHero = boss.hero;
		jetHero.gameObject.SetActive(true);
		terrordactyl(parts.root, jetHero, -200f, 10f);
	}

	private static void onFirstHero(LevelScenes.Parts parts, System.Action<Hero> action)
	{
		Level.SpawnedHeroDelegate handler = null;
		handler = delegate (Hero hero) {
			parts.level.onHeroSpawned -= handler;
			action(hero);
		};
		parts.level.onHeroSpawned += handler;
	}

	private static readonly System.Type[] BOSS_TYPES = new System.Type[] {
		typeof(CakeBoss), typeof(GutsBoss), typeof(Weasel), typeof(Ship), typeof(EvilYouBoss), typeof(FutureHeroBoss), typeof(JetHero),
		typeof(Terrordactyl), typeof(BrachioBlaster), typeof(Megaceratops), typeof(RaptorRex), typeof(RaptorRexPhase2), typeof(TinyBitey), typeof(Croco)
	};

	/// <summary>
	/// What `status` shows of a level's bosses, which have no art to be seen by: where each is, what
	/// is left of each Health that no player's hero carries, the dangers and boss beams that are on,
	/// what the bosses have spawned and the exit a boss opened.
	/// </summary>
	internal static IEnumerable<string> status(Level level)
	{
		if (level == null) yield break;
		foreach (MonoBehaviour boss in level.GetComponentsInChildren<MonoBehaviour>(true)) {
			if (System.Array.IndexOf(BOSS_TYPES, boss.GetType()) < 0) continue;
			Hero hero = boss.GetComponent<Hero>();
			yield return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} at ({1:0.00}, {2:0.00}){3}{4}{5}", boss.GetType().Name,
				boss.transform.position.x, boss.transform.position.y, boss.gameObject.activeInHierarchy ? "" : ", inactive",
				hero != null && hero.isOnFire ? ", on fire" : "", hero != null && hero.isEnteringPortal ? ", entering the portal" : "");
		}
		foreach (Health health in level.GetComponentsInChildren<Health>(true)) {
			Hero hero = health.GetComponentInParent<Hero>();
			if (hero != null && hero.player != null) continue;
			string state = !health.gameObject.activeInHierarchy ? ", inactive" : health.collider2D != null && !health.collider2D.enabled ? ", shut" : "";
			yield return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}/{1}: health {2:0.00}{3}", health.transform.parent.name, health.name, health.amount, state);
		}
		foreach (Danger danger in level.GetComponentsInChildren<Danger>()) {
			if (danger.collider2D != null && danger.collider2D.enabled) yield return "danger on: " + danger.transform.parent.name + "/" + danger.name;
		}
		foreach (HeroBeamAnimator beam in level.GetComponentsInChildren<HeroBeamAnimator>()) {
			Hero hero = beam.GetComponentInParent<Hero>();
			if (beam.isFiring && (hero == null || hero.player == null)) yield return "beam firing: " + beam.transform.parent.name + "/" + beam.name;
		}
		Dictionary<string, int> spawned = new Dictionary<string, int>();
		foreach (Transform part in level.GetComponentsInChildren<Transform>()) {
			if (part.name.EndsWith("(Clone)") && part.GetComponentInParent<Hero>() == null && part.GetComponentInParent<Portal>() == null
				&& part.GetComponent<TimeBurst>() == null && part.GetComponent<Item>() == null && part.GetComponent<RetryPointSprite>() == null) {
				int count;
				spawned.TryGetValue(part.name, out count);
				spawned[part.name] = count + 1;
			}
		}
		foreach (KeyValuePair<string, int> pair in spawned) yield return "spawned: " + pair.Value + " " + pair.Key;
		foreach (ColliderTrigger trigger in level.GetComponentsInChildren<ColliderTrigger>()) {
			if (trigger.name == "Exit") yield return "exit open: " + trigger.transform.parent.name + "/" + trigger.name;
		}
	}

	// ---- Bosses of levels that are not among these scenes ----
	// Each is built under parent around (x, y), with the parts its code reads; the fight scenes
	// above put them into a plain level.

	private static Transform point(GameObject parent, string name, float x, float y)
	{
		return HostParts.Child(parent, name, x, y).transform;
	}

	/// <summary>
	/// The cake boss dives from the sky to hover over the spikes; a fat hero pressing the weak spot
	/// under it opens its lid and lays bare its brain, whose every death costs the body a stage.
	/// </summary>
	internal static CakeBoss cakeBoss(GameObject parent, float x, float y)
	{
		GameObject go = HostParts.Child(parent, "CakeBossLevel", x, y);
		CakeBoss boss = part<CakeBoss>(go, "CakeBoss", 0f, 12f);
		boss.sky = point(go, "Sky", 0f, 12f);
		boss.spikesHigh = point(go, "SpikesHigh", 0f, -0.5f);
		boss.spikesHover = point(go, "SpikesHover", 0f, 0f);
		boss.spikesLow = point(go, "SpikesLow", 0f, -1f);

		GameObject body = HostParts.Child(boss.gameObject, "Body", 0f, 2.5f);
		HostParts.Animator(body, HostParts.Clip("High", 1));
		HostParts.Box(body, 2f, 1f);
		boss.body = body.AddComponent<CakeBossBody>();
		boss.body.explosion1 = explosion(body, "Explosion1");
		boss.body.explosion2 = explosion(body, "Explosion2");
		boss.body.explosion3 = explosion(body, "Explosion3");
		boss.body.bigExplosion = explosion(body, "BigExplosion");

		GameObject brain = HostParts.Child(boss.gameObject, "Brain", 0f, 5f);
		boss.brain = health(brain, 2f, 1f);
		boss.brainHit = HostParts.Sprite(brain, "Hit").gameObject;
		boss.brainFire = HostParts.Child(brain, "Fire");
		HostParts.Animator(boss.brainFire, "Flame", HostParts.Clip("Flame", 4));
		boss.brainGlow = HostParts.Sprite(brain, "Glow");

		// The weak spot sits low in front of the hovering boss (which faces left at scale -1).
		GameObject weakness = HostParts.Child(boss.gameObject, "Weakness", 1.5f, 0.5f);
		HostParts.Animator(weakness, HostParts.Clip("YellowOn", 1));
		HostParts.Box(weakness, 1f, 1f);
		boss.weakness = weakness.AddComponent<CakeBossWeakness>();
		boss.weakness.layerMask = HostParts.heroMask;

		boss.lid = HostParts.Sprite(boss.gameObject, "Lid").gameObject.AddComponent<CakeBossLid>();
		boss.lid.body = boss.body;
		boss.jets = HostParts.Sprite(boss.gameObject, "Jets").gameObject.AddComponent<CakeBossJets>();
		boss.backpack = HostParts.Child(boss.gameObject, "Backpack").AddComponent<CakeBossBackpack>();
		boss.backpack.body = boss.body;
		boss.backpack.back = HostParts.Sprite(boss.backpack.gameObject, "Back");
		boss.backpack.front = HostParts.Sprite(boss.backpack.gameObject, "Front");
		boss.backpack.missiles = new CakeBossMissile[] { cakeBossMissile(boss.backpack.gameObject) };
		return boss;
	}

	/// <summary>
	/// A missile's launch clip raises "blast"; its blast, its drop to the ground and the drop's
	/// explosion are found by their default clips. The explosion's Danger burns the heroes it
	/// goes off on (its trigger only hurts a Health, which heroes don't have); the drop takes a
	/// second to fall, so a hero that keeps moving gets away from it.
	/// </summary>
	private static CakeBossMissile cakeBossMissile(GameObject parent)
	{
		GameObject go = HostParts.Child(parent, "Missile");
		HostParts.Animator(go, HostParts.Clip("Launch", 8, 30f, tk2dSpriteAnimationClip.WrapMode.Once, "blast", 4));
		HostParts.Animator(go, "Blast", HostParts.Clip("Blastoff", 8));
		GameObject drop = HostParts.Animator(go, "Drop", HostParts.Clip("Drop", 30)).gameObject;
		GameObject spark = HostParts.Animator(drop, "Spark", HostParts.Clip("ExplosionSpark", 8)).gameObject;
		spark.layer = ResourcePrefabs.HERO_TRIGGER_LAYER;
		HostParts.Box(spark, 2f, 2f, true);
		spark.AddComponent<ColliderTrigger>().layerMask = HostParts.heroMask;
		danger(spark, "Danger", 2f, 2f);
		CakeBossMissile missile = go.AddComponent<CakeBossMissile>();
		missile.solidGround = HostParts.solidGroundMask;
		return missile;
	}

	/// <summary>
	/// The guts boss: a head with eight lives behind a shield, an axe it swings, the acid it drops,
	/// and the points it moves between. The head and shield are triggers that beams meet, so the
	/// low sweep carries the axe through a hero instead of shoving the hero ahead.
	/// </summary>
	internal static GutsBoss gutsBoss(GameObject parent, float x, float y)
	{
		GameObject go = HostParts.Child(parent, "GutsBossLevel", x, y);
		GutsBoss boss = part<GutsBoss>(go, "GutsBoss", 0f, 10f);
		boss.idlePosition = point(go, "Idle", 0f, 0f);
		boss.upPosition = point(go, "Up", 0f, 6f);
		boss.dropLeftPosition = point(go, "DropLeft", -8f, 4f);
		boss.dropRightPosition = point(go, "DropRight", 8f, 4f);
		boss.sweepLeftPosition = point(go, "SweepLeft", -8f, -3f);
		boss.sweepRightPosition = point(go, "SweepRight", 8f, -3f);
		boss.explosion = explosion(boss.gameObject);
		inactive(boss.explosion.gameObject);

		GameObject head = HostParts.Child(boss.gameObject, "Head");
		HostParts.Sprite(head);
		health(head, 2f, 2f).collider2D.isTrigger = true;
		GutsBossHead gutsHead = head.AddComponent<GutsBossHead>();
		gutsHead.hit = HostParts.Sprite(head, "Hit").gameObject;
		gutsHead.heart = HostParts.Animator(head, "Heart", HostParts.Clip("Beat", 8, 24f, tk2dSpriteAnimationClip.WrapMode.Loop));
		gutsHead.explosion = explosion(head);
		inactive(gutsHead.explosion.gameObject);
		boss.head = gutsHead;

		// The shield is larger than the head, so beams meet it first.
		GameObject shield = HostParts.Child(boss.gameObject, "Shield");
		HostParts.Sprite(shield);
		health(shield, 3f, 3f).collider2D.isTrigger = true;
		shield.AddComponent<Blink>();
		boss.shield = shield.AddComponent<GutsBossShield>();

		boss.axe = danger(boss.gameObject, "Axe", 1f, 2f).gameObject;
		HostParts.Sprite(boss.axe);
		boss.axe.AddComponent<GutsBossAxe>();
		boss.acidDropPrefab = EngineHost.CreatePrefab("AcidDrop", acid => {
			HostParts.Sprite(acid);
			HostParts.Box(acid, 0.5f, 0.5f, true);
			// It bursts on the floor, not on the boss's own Health boxes, which are on the
			// heroes' layer; its Danger kills a hero it falls through.
			acid.AddComponent<ColliderTrigger>().layerMask = HostParts.solidGroundMask;
			AcidDrop drop = acid.AddComponent<AcidDrop>();
			drop.acidPop = HostParts.Particles(acid, "Pop");
		}).GetComponent<AcidDrop>();
		return boss;
	}

	/// <summary>
	/// The spaceship: a swinging body, three boosters to shoot down, the fire whose clip raises
	/// "Warn" and "ShowBeam", the eye, the explosions and the shipettes it launches.
	/// </summary>
	internal static Ship ship(GameObject parent, float x, float y)
	{
		Ship ship = part<Ship>(parent, "Ship", x, y);
		GameObject body = HostParts.Child(ship.gameObject, "Body");
		HostParts.Box(body, 6f, 2f);
		ship.shipBody = body.AddComponent<ShipBody>();
		ship.goBlackSprites = new tk2dSprite[] { HostParts.Sprite(body) };
		ship.boosters = new ShipBooster[3];
		for (int i = 0; i < 3; i++) {
			GameObject booster = HostParts.Child(ship.gameObject, "Booster" + i, i * 2f - 2f, -1.5f);
			HostParts.Sprite(booster);
			health(booster, 1f, 1f);
			ship.boosters[i] = booster.AddComponent<ShipBooster>();
			ship.boosters[i].explosion = inactive(explosion(booster).gameObject);
		}

		tk2dSpriteAnimationClip fireClip = HostParts.Clip("Fire", 20, 30f, tk2dSpriteAnimationClip.WrapMode.Once, "Warn", 2);
		HostParts.AddEvent(fireClip, 10, "ShowBeam");
		GameObject fire = HostParts.Animator(ship.gameObject, "Fire", fireClip).gameObject;
		ship.shipFire = fire.AddComponent<ShipFire>();
		ship.shipFire.beam = HostParts.Animator(fire, "Beam", HostParts.Clip("Beam", 30)).gameObject;
		ship.shipFire.flash = HostParts.Sprite(fire, "Flash").gameObject;
		ship.shipFire.beamParticles = HostParts.Particles(fire, "BeamParticles");
		ship.shipFire.danger = danger(fire, "Danger", 1f, 20f);
		ship.shipFire.solidGround = HostParts.solidGroundMask;

		ship.eye = HostParts.Animator(ship.gameObject, "Eye", HostParts.Clip("Eye", 8));
		ship.eye.gameObject.AddComponent<ShipEye>();
		ship.shipExplosions = part<ShipExplosions>(ship.gameObject, "Explosions");
		explosions(ship.shipExplosions.gameObject, "Explosion", 3);
		ship.bigExplosion = inactive(explosion(ship.gameObject, "BigExplosion").gameObject);
		ship.shipetteSpawnPoint = point(ship.gameObject, "ShipetteSpawnPoint", 0f, -1f);
		ship.shipettePrefab = EngineHost.CreatePrefab("Shipette", go => {
			HostParts.Sprite(go);
			HostParts.Box(go, 0.5f, 0.5f, true);
			go.AddComponent<TrailRenderer>();
			go.AddComponent<ColliderTrigger>().layerMask = HostParts.solidGroundMask;
			Shipette shipette = go.AddComponent<Shipette>();
			shipette.health = health(HostParts.Child(go, "Health"), 0.5f, 0.5f);
			shipette.explosion = inactive(explosion(go).gameObject);
		});
		return ship;
	}

	/// <summary>
	/// The weasel's cave: the points it rolls, jumps and drops rocks between, its belly and torch
	/// (their Health), its danger, the eye that beams (a beam like a hero's, which a hero's beam
	/// duels), the exit it leaves when dead, and the level's retry point it listens to.
	/// </summary>
	internal static Weasel weasel(GameObject parent, float x, float y)
	{
		GameObject go = HostParts.Child(parent, "WeaselLevel", x, y);
		Weasel weasel = part<Weasel>(go, "Weasel", -12f, 2f);
		HostParts.Animator(weasel.gameObject, HostParts.Clip("Idle", 1));
		HostParts.Box(weasel.gameObject, 1f, 1f);
		weasel.Ceiling = point(go, "Ceiling", 0f, 12f);
		weasel.PitLeft = point(go, "PitLeft", -6f, -2f);
		weasel.PitRight = point(go, "PitRight", 6f, -2f);
		weasel.PlatformCenter = point(go, "PlatformCenter", 0f, 1f);
		weasel.PlatformLeft = point(go, "PlatformLeft", -8f, 1f);
		weasel.PlatformRight = point(go, "PlatformRight", 8f, 1f);
		weasel.WallLeft = point(go, "WallLeft", -12f, 2f);
		weasel.WallRight = point(go, "WallRight", 12f, 2f);

		weasel.belly = HostParts.Sprite(weasel.gameObject, "Belly").gameObject;
		health(weasel.belly, 2f, 1.5f);
		weasel.torch = HostParts.Child(weasel.gameObject, "Torch");
		weasel.torch.AddComponent<Health>();
		weasel.danger = HostParts.Animator(weasel.gameObject, "Danger", HostParts.Clip("Idle", 1)).gameObject;
		HostParts.Box(weasel.danger, 3f, 1f).center = new Vector2(0f, -1f);
		weasel.danger.AddComponent<Danger>();
		weasel.beamCollider = HostParts.Child(weasel.gameObject, "BeamCollider");
		weasel.explosion = inactive(explosion(weasel.gameObject).gameObject);
		weasel.rockRubble = HostParts.Particles(weasel.gameObject, "Rubble");
		weasel.exit = inactive(HostParts.Trigger(go, "Exit", 2f, 2f, HostParts.heroMask, 0f, 1f).gameObject);

		weasel.Eye1 = HostParts.Child(weasel.gameObject, "Eye1", -1f, 1f).transform;
		HostParts.Box(weasel.Eye1.gameObject, 0.8f, 0.8f);
		BossBeamTarget eyeTarget = weasel.Eye1.gameObject.AddComponent<BossBeamTarget>();
		GameObject beamObject = HostParts.Child(weasel.Eye1.gameObject, "Beam");
		WeaselEye eye = beamObject.AddComponent<WeaselEye>();
		eye.weasel = weasel;
		eye.beamAnimator = ResourcePrefabs.beam(beamObject, eyeTarget, 0, weasel.gameObject, weasel.Eye1.gameObject);
		// Weaker than a hero's beam (1), so a hero holding its beam on the eye wins the duel.
		eye.beamAnimator.beamDuelForce = 0.5f;
		eyeTarget.boss = eye;
		weasel.Eye2 = HostParts.Child(weasel.gameObject, "Eye2", -0.5f, 1f).transform;
		HostParts.Sprite(weasel.Eye2.gameObject, "Glow");

		weasel.weaselRockPrefab = EngineHost.CreatePrefab("WeaselRock", rock => {
			HostParts.Sprite(rock);
			HostParts.Box(rock, 1f, 1f, true);
			rock.AddComponent<ColliderTrigger>().layerMask = HostParts.solidGroundMask;
			WeaselRock weaselRock = rock.AddComponent<WeaselRock>();
			weaselRock.health = health(HostParts.Child(rock, "Health"), 1f, 1f);
			weaselRock.explosion = inactive(explosion(rock).gameObject);
		}).GetComponent<WeaselRock>();

		// At a standing hero's height on the floor (y 2.5), so a hero comes back standing.
		retryPoint(go, 0f, 1.7f);
		return weasel;
	}

	/// <summary>
	/// A retry point as a level holds one: its animator, the orbiting sprites (one a retry) and the
	/// bursts the hero comes back through.
	/// </summary>
	internal static RetryPoint retryPoint(GameObject parent, float x, float y)
	{
		GameObject go = HostParts.Animator(parent, "RetryPoint", HostParts.Clip("Open", 8)).gameObject;
		go.transform.localPosition = new Vector3(x, y, 0f);
		RetryPoint retryPoint = go.AddComponent<RetryPoint>();
		retryPoint.retryPointSpritePrefab = EngineHost.CreatePrefab("RetryPointSprite", sprite => {
			HostParts.Sprite(sprite);
			sprite.AddComponent<RetryPointSprite>();
		}).GetComponent<RetryPointSprite>();
		retryPoint.burstAnimator = HostParts.Animator(go, "Burst", HostParts.Clip("Burst", 8));
		retryPoint.burst2Animator = HostParts.Animator(go, "Burst2", HostParts.Clip("Burst", 8));
		retryPoint.burstSound = HostParts.Silence("Burst");
		return retryPoint;
	}

	/// <summary>
	/// The evil twin: a hero driven by AIControls, with its shield, on a map of two platforms it
	/// jumps between; when it dies it walks to the right one and the next level follows.
	/// </summary>
	internal static EvilYouBoss evilYouBoss(GameObject parent, Level level, float x, float y)
	{
		GameObject go = HostParts.Child(parent, "EvilYouLevel", x, y);
		GameObject platforms = HostParts.Child(go, "Platforms");
		EvilPlatform left = evilPlatform(platforms, "Left", -8f, 8);
		EvilPlatform right = evilPlatform(platforms, "Right", 2f, 8);
		evilPath(left, right, 7, 0);
		evilPath(right, left, 0, 7);

		GameObject heroObject = HostParts.Child(go, "EvilYou", 0f, 0f);
		ResourcePrefabs.beamHero<EvilHero>(heroObject, typeof(AIControls));
		EvilHero hero = heroObject.GetComponent<EvilHero>();
		hero.level = level;
		hero.beamAnimator = heroObject.GetComponent<RegularHeroAnimator>().beamAnimator;
		EvilYouBoss boss = heroObject.AddComponent<EvilYouBoss>();
		boss.evilPlatformsHolder = platforms;
		boss.portalPlatform = right;
		boss.solidGroundLayerMask = HostParts.solidGroundMask;

		GameObject shieldObject = HostParts.Child(heroObject, "Shield");
		EvilShield shield = shieldObject.AddComponent<EvilShield>();
		shield.shieldAnimation = HostParts.Animator(shieldObject, HostParts.Clip("Shield", 1));
		shield.hitOverlay = HostParts.Sprite(shieldObject, "HitOverlay").gameObject;
		shield.health = shieldObject.AddComponent<Health>();
		CircleCollider2D circle = shieldObject.AddComponent<CircleCollider2D>();
		circle.radius = 1f;
		circle.isTrigger = true;
		shield.collider = circle;
		shield.colliderTrigger = shieldObject.AddComponent<ColliderTrigger>();
		shield.colliderTrigger.layerMask = HostParts.heroMask;
		shield.beamTargetRef = shieldObject.AddComponent<BeamTargetRef>();
		shield.beamTargetRef.beamTarget = heroObject.GetComponent<HeroBeamTarget>();
		hero.beamAnimator.gameObjectsToIgnore = new GameObject[] { heroObject, shieldObject };
		hero.evilShield = shield;
		boss.evilShield = shield;
		boss.evilShieldHealth = shield.health;
		return boss;
	}

	private static EvilPlatform evilPlatform(GameObject parent, string name, float x, int width)
	{
		EvilPlatform platform = part<EvilPlatform>(parent, name, x, 0f);
		platform.width = width;
		return platform;
	}

	private static void evilPath(EvilPlatform from, EvilPlatform to, int fromIndex, int toIndex)
	{
		EvilPlatformPath path = from.gameObject.AddComponent<EvilPlatformPath>();
		path.toPlatform = to;
		path.fromIndex = fromIndex;
		path.toIndex = toIndex;
	}

	/// <summary>
	/// The future hero of the chase: a hero of the scene that lands, points and runs to the
	/// heroes; the first one it reaches gets the exit portal, which it jumps into.
	/// </summary>
	internal static FutureHeroBoss futureHeroBoss(GameObject parent, Level level, EntranceExitPoint exitPoint, float x, float y)
	{
		GameObject go = HostParts.Child(parent, "FutureHero", x, y);
		ResourcePrefabs.beamHero<RegularHero>(go, typeof(AIControls));
		Hero hero = go.GetComponent<Hero>();
		hero.level = level;
		FutureHeroBoss boss = go.AddComponent<FutureHeroBoss>();
		boss.hero = hero;
		boss.walkMover = go.GetComponent<WalkMover>();
		boss.spriteAnimator = HostParts.Animator(go, "FutureGuy",
			HostParts.Clip("FutureGuyJump", 4), HostParts.Clip("FutureGuyLand", 4), HostParts.Clip("FutureGuyPoint", 4),
			HostParts.Clip("FutureGuyRunning", 8, 15f, tk2dSpriteAnimationClip.WrapMode.Loop, "Step", 2));
		boss.trigger = HostParts.Trigger(go, "Trigger", 1.5f, 1.5f, HostParts.heroMask);
		boss.exitPoint = exitPoint;
		return boss;
	}

	/// <summary>
	/// The flyer that snatches the future hero off the jet hero's back.
	/// </summary>
	internal static Terrordactyl terrordactyl(GameObject parent, JetHero jetHero, float x, float y)
	{
		Terrordactyl terrordactyl = part<Terrordactyl>(parent, "Terrordactyl", x, y);
		terrordactyl.animator = HostParts.Animator(terrordactyl.gameObject, HostParts.Clip("Snatch", 8));
		terrordactyl.target = jetHero.gameObject;
		terrordactyl.jetHero = jetHero;
		terrordactyl.jetHeroBoss = jetHero.GetComponent<JetHeroBoss>();
		terrordactyl.futureHero = jetHero.futureHero;
		return terrordactyl;
	}

	// ---- Dinosaurs ----

	/// <summary>
	/// The blaster: its head clip raises an event where it blasts (the blast's danger on for a
	/// moment), its health, the explosion left when it dies.
	/// </summary>
	internal static BrachioBlaster brachioBlaster(GameObject parent, float x, float y)
	{
		GameObject go = HostParts.Child(parent, "BrachioBlaster", x, y);
		HostParts.Sprite(go);
		BrachioBlaster boss = go.AddComponent<BrachioBlaster>();
		boss.goalPos = new Vector2(x, y);
		boss.level = parent.transform;
		boss.headAnimator = HostParts.Animator(go, "Head", HostParts.Clip("Head", 20, 30f, tk2dSpriteAnimationClip.WrapMode.Once, "Blast", 10));
		boss.headBlinkAnimator = HostParts.Animator(go, "HeadBlink", HostParts.Clip("Head", 20));
		boss.headBlink = boss.headBlinkAnimator.gameObject.AddComponent<Blink>();
		boss.blastAnimator = HostParts.Animator(go, "Blast", HostParts.Clip("Blast", 8));
		boss.blastTransform = boss.blastAnimator.transform;
		boss.blastDanger = danger(boss.blastAnimator.gameObject, "Danger", 6f, 1f);
		boss.health = health(HostParts.Child(go, "Health"), 2f, 2f);
		boss.explosion = inactive(explosion(go).gameObject);
		return boss;
	}

	/// <summary>
	/// The horned one: its head clip raises "Rocket1" to "Rocket3" (copies of the inactive
	/// rockets, launched up and to the left at 15, 30 and 45 degrees, so they come down 10 to 21
	/// left of it) and ends, then the lasers sweep, their clips raising "StartDanger". Its Health
	/// is a trigger that beams meet: it walls no hero off from the lasers under it, and the body
	/// that slides away when it dies pushes nobody.
	/// </summary>
	internal static Megaceratops megaceratops(GameObject parent, float x, float y)
	{
		GameObject go = HostParts.Child(parent, "Megaceratops", x, y);
		Megaceratops boss = go.AddComponent<Megaceratops>();
		boss.level = parent.transform;
		tk2dSpriteAnimationClip head = HostParts.Clip("Head", 30, 30f, tk2dSpriteAnimationClip.WrapMode.Once, "Rocket1", 5);
		for (int i = 2; i <= 3; i++) {
			HostParts.AddEvent(head, i * 5 + 5, "Rocket" + i);
		}
		boss.headAnimator = HostParts.Animator(go, "Head", head);
		boss.headWhiteAnimator = HostParts.Animator(go, "HeadWhite", HostParts.Clip("Head", 30));
		boss.health = health(HostParts.Child(go, "Health"), 3f, 2f);
		boss.health.collider2D.isTrigger = true;
		boss.explosion = inactive(explosion(go).gameObject);
		boss.laserGlowLeft = HostParts.Animator(go, "LaserGlowLeft", HostParts.Clip("Glow", 8));
		boss.laserLeft = HostParts.Animator(go, "LaserLeft", laserClip());
		boss.leftDanger = danger(boss.laserLeft.gameObject, "Danger", 1f, 10f);
		boss.laserGlowRight = HostParts.Animator(go, "LaserGlowRight", HostParts.Clip("Glow", 8));
		boss.laserRight = HostParts.Animator(go, "LaserRight", laserClip());
		boss.rightDanger = danger(boss.laserRight.gameObject, "Danger", 1f, 10f);
		boss.rocket1 = missile(go, "Rocket1", boss.level, -1f, 1f, 15f);
		boss.rocket2 = missile(go, "Rocket2", boss.level, -1f, 1f, 30f);
		boss.rocket3 = missile(go, "Rocket3", boss.level, -1f, 1f, 45f);
		return boss;
	}

	/// <summary>
	/// An inactive missile at (x, y) turned by angle (its sprite faces up): a copy flies from there
	/// under gravity, and explodes into the level when its Danger meets a hero or a beam ends its
	/// Health (a trigger, so it shoves no hero it flies through).
	/// </summary>
	private static GameObject missile(GameObject parent, string name, Transform level, float x, float y, float angle)
	{
		GameObject go = HostParts.Sprite(parent, name).gameObject;
		go.transform.localPosition = new Vector3(x, y, 0f);
		go.transform.localEulerAngles = new Vector3(0f, 0f, angle);
		Missile missile = go.AddComponent<Missile>();
		missile.level = level;
		missile.health = health(HostParts.Child(go, "Health"), 0.5f, 0.5f);
		missile.health.collider2D.isTrigger = true;
		missile.danger = danger(go, "Danger", 0.5f, 0.5f);
		missile.explosion = inactive(explosion(go).gameObject);
		return inactive(go);
	}

	private static tk2dSpriteAnimationClip laserClip()
	{
		tk2dSpriteAnimationClip clip = HostParts.Clip("Laser", 40, 30f, tk2dSpriteAnimationClip.WrapMode.Once, "StartDanger", 10);
		HostParts.AddEvent(clip, 35, "StopDanger");
		return clip;
	}

	/// <summary>
	/// The raptor with the bazooka, whose clip raises an event for each missile (copies of the
	/// inactive one, which the bazooka holds pointing left: as it tilts, they come down 15 to 25
	/// left of it).
	/// </summary>
	internal static RaptorRex raptorRex(GameObject parent, float x, float y)
	{
		GameObject go = HostParts.Child(parent, "RaptorRex", x, y);
		RaptorRex boss = go.AddComponent<RaptorRex>();
		boss.level = parent.transform;
		boss.bodyAnimator = HostParts.Animator(go, "Body", HostParts.Clip("RaptorRexRunning", 8, 15f, tk2dSpriteAnimationClip.WrapMode.Loop));
		boss.bazookaAnimator = HostParts.Animator(go, "Bazooka", HostParts.Clip("Bazooka", 20, 30f, tk2dSpriteAnimationClip.WrapMode.Loop, "Shoot", 10));
		// Nothing in the code starts the bazooka: it plays from the start, as a scene animator set
		// to play automatically does.
		boss.bazookaAnimator.Play();
		boss.missile = missile(boss.bazookaAnimator.gameObject, "Missile", boss.level, 0f, 0f, 90f);
		boss.danger = danger(go, "Danger", 3f, 2f);
		boss.health = health(HostParts.Child(go, "Health"), 3f, 2f);
		boss.blink = HostParts.Sprite(go, "Blink").gameObject.AddComponent<Blink>();
		return boss;
	}

	/// <summary>
	/// The raptor's second form: bullet rings (copies of the inactive bullet), a swirl, and a
	/// dying clip that raises "Die". The bullets and the swirl are dangers; the swirl grows
	/// beneath it, down to the heroes on the floor (it holds its body at y 12).
	/// </summary>
	internal static RaptorRexPhase2 raptorRexPhase2(GameObject parent, Level level, float x, float y)
	{
		GameObject go = HostParts.Child(parent, "RaptorRexPhase2", x, y);
		RaptorRexPhase2 boss = go.AddComponent<RaptorRexPhase2>();
		boss.level = level;
		boss.animator = HostParts.Animator(go, "Body", HostParts.Clip("RaptorRexPhase2Standing", 1),
			HostParts.Clip("RaptorRexPhase2Dying", 20, 30f, tk2dSpriteAnimationClip.WrapMode.Once, "Die", 15));
		boss.blinkAnimator = HostParts.Animator(go, "BodyWhite", HostParts.Clip("RaptorRexPhase2StandingWhite", 1));
		boss.hit = HostParts.Sprite(go, "Hit").gameObject.AddComponent<Blink>();
		boss.health = health(HostParts.Child(go, "Health"), 3f, 3f);
		boss.danger = danger(go, "Danger", 3f, 3f);
		GameObject bullet = HostParts.Sprite(go, "Bullet").gameObject;
		bullet.AddComponent<BulletHellBullet>();
		danger(bullet, "Danger", 0.5f, 0.5f);
		boss.bulletHellBullet = inactive(bullet);
		boss.swirl = HostParts.Animator(go, "Swirl", HostParts.Clip("Swirl", 8));
		boss.swirl.transform.localPosition = new Vector3(0f, -8f, 0f);
		HostParts.Box(boss.swirl.gameObject, 4f, 4f, true).enabled = false;
		boss.swirl.gameObject.AddComponent<Danger>();
		boss.explosions = new GameObject[9];
		for (int i = 0; i < boss.explosions.Length; i++) {
			boss.explosions[i] = inactive(explosion(go, "Explosion" + i).gameObject);
		}
		boss.bigExplosions = new GameObject[] { inactive(explosion(go, "BigExplosion").gameObject) };
		return boss;
	}

	/// <summary>
	/// The small biter chasing its target (it latches on when its trigger meets the target's
	/// collider, a unit from its centre, and bites it there), trailing a tail. Its trigger stops no
	/// beam, so beams reach its Health.
	/// </summary>
	internal static TinyBitey tinyBitey(GameObject parent, Transform target, float x, float y)
	{
		GameObject go = HostParts.Child(parent, "TinyBitey", x, y);
		go.layer = ResourcePrefabs.HERO_TRIGGER_LAYER;
		HostParts.Box(go, 0.5f, 0.5f, true);
		TinyBitey bitey = go.AddComponent<TinyBitey>();
		bitey.target = target;
		bitey.colliderTrigger = go.AddComponent<ColliderTrigger>();
		bitey.colliderTrigger.layerMask = HostParts.heroMask;
		bitey.animator = HostParts.Animator(go, "Body", HostParts.Clip("Bite", 4));
		bitey.blood = HostParts.Particles(go, "Blood");
		bitey.danger = danger(go, "Danger", 1.5f, 1.5f);
		bitey.danger.gameObject.SetActive(false);
		bitey.health = health(HostParts.Child(go, "Health"), 0.5f, 0.5f);
		bitey.trail = go.AddComponent<TrailRenderer>();
		bitey.lineRenderer = HostParts.Child(go, "Tail").AddComponent<LineRenderer>();
		bitey.lineRenderer.SetVertexCount(100);
		bitey.explosion = inactive(explosion(go).gameObject);
		return bitey;
	}

	internal static Croco croco(GameObject parent, float x, float y)
	{
		GameObject go = HostParts.Child(parent, "Croco", x, y);
		HostParts.Sprite(go);
		Croco croco = go.AddComponent<Croco>();
		croco.rotateAroundPoint = go.AddComponent<RotateAroundPoint>();
		croco.rotateAroundPoint.tweenSize = new Vector3(1f, 1f, 0f);
		croco.health = health(HostParts.Child(go, "Health"), 1f, 1f);
		croco.explosion = inactive(explosion(go).gameObject);
		return croco;
	}
}
