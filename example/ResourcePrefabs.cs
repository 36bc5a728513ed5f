using System;
using UnityEngine;

/// <summary>
/// Every path the code loads from Resources, each registered as a prefab holding the components its
/// callers ask for: the heroes (Hero/New*), the hero spawn burst (Items/TimeBurst), the items
/// (Items/&lt;ItemType&gt;), the portals, the safe spot marker, the rainbow shot and its enemy, a
/// sound effect and the new level icon. Prefabs are made when first loaded.
/// </summary>
internal static class ResourcePrefabs
{
	/// <summary>
	/// Unnamed layers the host gives meaning to: hero triggers (on Ignore Raycast, so they neither
	/// stop rays nor count as heroes), gravity fields and acid.
	/// </summary>
	public const int HERO_TRIGGER_LAYER = 2;
	public const int GRAVITY_FIELD_LAYER = 11;
	public const int ACID_LAYER = 12;

	public static void Register()
	{
		prefab("Items/TimeBurst", timeBurst);
		prefab("Portal", go => portal(go, go.AddComponent<Portal>()));
		prefab("PortalBall", portalBall);
		prefab("SafeSpot/SafeSpot", safeSpot);
		prefab("Rainbow", rainbow);
		prefab("Enemies/RainbowEnemy", rainbowEnemy);
		EngineHost.RegisterResource("SoundEffects/break", () => HostParts.Silence("break"));
		EngineHost.RegisterResource("LevelCreator/CreateNewLevelIcon", () => new Texture2D(64, 64));

		prefab("Hero/NewRegularHero", go => beamHero<RegularHero>(go));
		prefab("Hero/NewRichHero", go => beamHero<RegularHero>(go));
		prefab("Hero/NewRussianHero", go => beamHero<RegularHero>(go));
		prefab("Hero/NewWorkerHero", go => beamHero<RegularHero>(go));
		prefab("Hero/NewOfficeWorkerHero", go => beamHero<RegularHero>(go));
		prefab("Hero/NewArtHero", go => beamHero<RegularHero>(go));
		prefab("Hero/NewRunnerHero", runnerHero);
		prefab("Hero/NewShotGunHero", go => beamHero<ShotGunHero>(go));
		prefab("Hero/NewFrogHero", frogHero);
		prefab("Hero/NewWhipHero", whipHero);
		prefab("Hero/NewFusionHero", fusionHero);

		ItemPrefabs.Register();
	}

	public static void prefab(string path, Action<GameObject> build)
	{
		string name = path.Substring(path.LastIndexOf('/') + 1);
		EngineHost.RegisterResource(path, () => EngineHost.CreatePrefab(name, build));
	}

	// ---- Heroes ----

	/// <summary>
	/// A beam hero (RegularHero, RunnerHero...): the body with its movers, controls and colliders;
	/// the body, head and arms animators; the beam; and the triggers the hero listens to.
	/// </summary>
	internal static void beamHero<T>(GameObject go, Type controlsType = null) where T : Hero
	{
		Hero hero = heroBody<T>(go, null, controlsType);

		RegularHeroAnimator animator = go.AddComponent<RegularHeroAnimator>();
		animator.animatorGameObject = HostParts.Child(go, "Animator");
		animator.headAnimator = heroHead(animator.animatorGameObject);
		animator.bodyAnimator = heroBodyAnimator(animator.animatorGameObject, animator.headAnimator);
		animator.armsAnimator = heroArms(animator.animatorGameObject);
		animator.beamAnimator = heroBeam(go);
		animator.getUpSounds = new AudioClip[0];

		RegularHero regularHero = hero as RegularHero;
		if (regularHero != null) regularHero.beamAnimator = animator.beamAnimator;
		RunnerHero runnerHero = hero as RunnerHero;
		if (runnerHero != null) runnerHero.beamAnimator = animator.beamAnimator;
		ShotgunMover shotgunMover = go.GetComponent<ShotgunMover>();
		if (shotgunMover != null) shotgunMover.beamMover = go.GetComponent<BeamMover>();
	}

	/// <summary>
	/// The runner of world 14: a beam hero that RunnerMover keeps running towards its goal.
	/// </summary>
	private static void runnerHero(GameObject go)
	{
		beamHero<RunnerHero>(go);
		go.AddComponent<RunnerMover>();
	}

	/// <summary>
	/// The frog: its whip is its tongue (FrogWhipMover), and it lands on its feet trigger.
	/// </summary>
	private static void frogHero(GameObject go)
	{
		FrogHero frog = (FrogHero)heroBody<FrogHero>(go, typeof(FrogWhipMover));
		frog.frogFeetColliderTrigger = heroTrigger<ColliderTrigger>(go, "FeetTrigger", HostParts.solidGroundMask);
		frog.landLayerMask = HostParts.solidGroundMask;
		whipMover(go, go.GetComponent<FrogWhipMover>());
		whipAnimator(go, go.GetComponent<FrogWhipMover>());
	}

	/// <summary>
	/// The whip hero: WhipMover and WhipHeroAnimator with the whip's arrow, beam and glow.
	/// </summary>
	private static void whipHero(GameObject go)
	{
		heroBody<WhipHero>(go, typeof(WhipMover));
		whipMover(go, go.GetComponent<WhipMover>());
		whipAnimator(go, go.GetComponent<WhipMover>());
	}

	private static void whipMover(GameObject go, WhipMover mover)
	{
		mover.noWhipColliderTrigger = heroTrigger<ColliderTrigger>(go, "NoWhipTrigger", HostParts.solidGroundMask);
		mover.whipLayerMask = HostParts.solidGroundMask;
	}

	private static void whipAnimator(GameObject go, WhipMover mover)
	{
		if (go.GetComponent<WhipHero>() == null) return;
		WhipHeroAnimator animator = go.AddComponent<WhipHeroAnimator>();
		animator.animationsGO = HostParts.Child(go, "Animator");
		animator.headAnimator = heroHead(animator.animationsGO);
		animator.bodyAnimator = heroBodyAnimator(animator.animationsGO, animator.headAnimator);
		GameObject arrow = HostParts.Child(go, "WhipArrow");
		HostParts.Sprite(arrow);
		animator.whipArrowAnimator = arrow.AddComponent<WhipArrowAnimator>();
		animator.whipBeam = HostParts.Sprite(go, "WhipBeam").gameObject;
		animator.groundParticlesAnimators = new HeroGroundParticlesAnimator[0];
		animator.glow = HostParts.Sprite(go, "Glow");
		animator.whipMover = mover;
	}

	/// <summary>
	/// The fusion hero shoots a shotgun blast and a beam: ShotgunMover and BeamMover, and
	/// FusionHeroAnimator with both arms, the beam and the blast.
	/// </summary>
	private static void fusionHero(GameObject go)
	{
		FusionHero hero = (FusionHero)heroBody<FusionHero>(go, typeof(BeamMover));
		FusionHeroAnimator animator = go.AddComponent<FusionHeroAnimator>();
		animator.animatorGameObject = HostParts.Child(go, "Animator");
		animator.headAnimator = heroHead(animator.animatorGameObject);
		animator.bodyAnimator = heroBodyAnimator(animator.animatorGameObject, animator.headAnimator);
		animator.armsAnimator = heroArms(animator.animatorGameObject);
		animator.shotGunArmsAnimator = HostParts.Sprite(animator.animatorGameObject, "ShotGunArms").gameObject;
		animator.beamAnimator = heroBeam(go);
		animator.blastAnimator = HostParts.Animator(go, "Blast", HostParts.Clip("Blast", 8));
		animator.blastCircleRenderer = HostParts.Renderer(HostParts.Child(go, "BlastCircle"));
		animator.tauntSounds = new AudioClip[] { HostParts.Silence("Taunt") };
		animator.getUpSounds = new AudioClip[] { HostParts.Silence("GetUp") };
		animator.solidGroundLayerMask = HostParts.solidGroundMask;
		hero.beamAnimator = animator.beamAnimator;
		go.GetComponent<ShotgunMover>().beamMover = go.GetComponent<BeamMover>();
	}

	/// <summary>
	/// What Hero reads: Controls, the movers ([RequireComponent]), a rigidbody moved by the hero
	/// itself (no engine gravity), its collider, the triggers and the fire collider.
	/// </summary>
	private static Hero heroBody<T>(GameObject go, Type mover = null, Type controlsType = null) where T : Hero
	{
		go.layer = HostParts.HERO_LAYER;
		Rigidbody2D body = go.AddComponent<Rigidbody2D>();
		body.gravityScale = 0f;
		CircleCollider2D circle = go.AddComponent<CircleCollider2D>();
		circle.radius = 0.5f;
		go.AddComponent(controlsType ?? typeof(Controls));
		if (mover != null) go.AddComponent(mover);
		T hero = go.AddComponent<T>();
		hero.groundLayerMask = HostParts.solidGroundMask;
		HostParts.ZLayer(go, ZLayerGroup.ZLayerGroupName.Heroes);
		go.AddComponent<HeroBeamTarget>().hero = hero;

		hero.dangerColliderTrigger = heroTrigger<DangerColliderTrigger>(go, "DangerTrigger", LayerMask.GetMask("Danger"));
		hero.waterColliderTrigger = heroTrigger<ColliderTrigger>(go, "WaterTrigger", LayerMask.GetMask("Water"));
		hero.gravityFieldColliderTrigger = heroTrigger<ColliderTrigger>(go, "GravityFieldTrigger", 1 << GRAVITY_FIELD_LAYER);
		hero.fatColliderTrigger = heroTrigger<ColliderTrigger>(go, "FatTrigger", HostParts.heroMask);
		hero.fatBounceColliderTrigger = heroTrigger<ColliderTrigger>(go, "FatBounceTrigger", HostParts.heroMask);
		hero.acidColliderTrigger = heroTrigger<ColliderTrigger>(go, "AcidTrigger", 1 << ACID_LAYER);

		GameObject fire = HostParts.Child(go, "Fire");
		fire.layer = HERO_TRIGGER_LAYER;
		hero.fire = HostParts.Box(fire, 1f, 1f, true);
		hero.fire.enabled = false;

		WalkMover walkMover = go.GetComponent<WalkMover>();
		walkMover.waterColliderTrigger = hero.waterColliderTrigger;
		walkMover.fire = hero.fire;
		walkMover.leftColliderTrigger = wallTrigger(go, "LeftWallTrigger", -0.5f);
		walkMover.rightColliderTrigger = wallTrigger(go, "RightWallTrigger", 0.5f);
		return hero;
	}

	/// <summary>
	/// A thin trigger at one side of the hero that notes a wall there.
	/// </summary>
	private static ColliderTrigger wallTrigger(GameObject go, string name, float x)
	{
		return HostParts.Trigger(go, name, 0.1f, 0.6f, HostParts.solidGroundMask, x, 0.1f);
	}

	private static T heroTrigger<T>(GameObject go, string name, int layerMask) where T : ColliderTrigger
	{
		return HostParts.Trigger<T>(go, name, 0.8f, 0.9f, layerMask);
	}

	private static HeroHeadAnimator heroHead(GameObject parent)
	{
		GameObject go = HostParts.Child(parent, "Head", 0f, 0.3f);
		HostParts.Sprite(go);
		return go.AddComponent<HeroHeadAnimator>();
	}

	/// <summary>
	/// The body plays its clips by name (HeroBodyAnimator.BodyAnimation): blank clips, the loops
	/// looping, the run with a step on each foot.
	/// </summary>
	private static readonly string[] LOOPED_BODY_CLIPS = new string[] {
		"Stand", "Fly", "Fall", "RunOnFire", "StandOnFire", "StandFat", "RunFat", "FallFat", "RollFat", "Dancing"
	};
	private static readonly string[] ONCE_BODY_CLIPS = new string[] {
		"Jump", "Land", "Die", "GetUp", "DropDead", "TransformToFat", "TransformToNormal", "BurnedUp"
	};

	private static tk2dSpriteAnimationClip[] bodyClips()
	{
		var clips = new System.Collections.Generic.List<tk2dSpriteAnimationClip>();
		tk2dSpriteAnimationClip run = HostParts.Clip("Run", 8, 15f, tk2dSpriteAnimationClip.WrapMode.Loop, "Step", 2);
		HostParts.AddEvent(run, 6, "Step");
		clips.Add(run);
		foreach (string name in LOOPED_BODY_CLIPS) clips.Add(HostParts.Clip(name, 8, 15f, tk2dSpriteAnimationClip.WrapMode.Loop));
		foreach (string name in ONCE_BODY_CLIPS) clips.Add(HostParts.Clip(name, 8, 15f));
		return clips.ToArray();
	}

	private static HeroBodyAnimator heroBodyAnimator(GameObject parent, HeroHeadAnimator head)
	{
		GameObject go = HostParts.Child(parent, "Body");
		tk2dSpriteAnimator animator = HostParts.Animator(go, bodyClips());
		HeroBodyAnimator body = go.AddComponent<HeroBodyAnimator>();
		body.spriteAnimLib = animator.Library;
		body.spriteHDAnimLib = animator.Library;
		body.heroHeadAnimator = head;
		body.walkSounds = new AudioClip[] { HostParts.Silence("Step") };
		body.groundColliderTrigger = heroTrigger<ColliderTrigger>(go, "GroundTrigger", HostParts.solidGroundMask);
		body.waterColliderTrigger = heroTrigger<ColliderTrigger>(go, "WaterTrigger", LayerMask.GetMask("Water"));
		body.smokeParticles = HostParts.Particles(go, "Smoke");
		body.acidParticles = HostParts.Particles(go, "Acid");
		body.smallExplosionSpark = HostParts.Particles(go, "Spark");
		body.bubblePrefab = bubblePrefab();
		return body;
	}

	internal static Bubble bubblePrefab()
	{
		return EngineHost.CreatePrefab("Bubble", go => {
			HostParts.Sprite(go);
			go.AddComponent<Bubble>();
		}).GetComponent<Bubble>();
	}

	private static HeroArmsAnimator heroArms(GameObject parent)
	{
		GameObject go = HostParts.Child(parent, "Arms", 0f, 0.1f);
		HostParts.Sprite(go);
		HeroArmsAnimator arms = go.AddComponent<HeroArmsAnimator>();
		arms.spriteName = "Arms";
		arms.spriteNameHD = "ArmsHD";
		arms.spriteNameOneHanded = "ArmsOneHanded";
		return arms;
	}

	/// <summary>
	/// A hero's beam, with its sound and pop; it ignores its own hero and (the mask that includes
	/// the camera) stops at the screen's edges too.
	/// </summary>
	private static HeroBeamAnimator heroBeam(GameObject go)
	{
		GameObject beamObject = HostParts.Child(go, "Beam");
		HeroBeamAnimator beam = ResourcePrefabs.beam(beamObject, go.GetComponent<HeroBeamTarget>(), 1 << LevelScenes.CAMERA_LAYER, go);
		beam.beamSound = HostParts.Silence("Beam");
		beam.beamPopParticleSystem = HostParts.Particles(beamObject, "BeamPop");
		return beam;
	}

	/// <summary>
	/// A beam (a hero's or a boss's) on go: the mesh with its particles, glow, gun end and shield.
	/// It stops at solid ground and heroes, the mask that includes the camera also at cameraMask,
	/// and ignores the objects given.
	/// </summary>
	internal static HeroBeamAnimator beam(GameObject go, BeamTarget beamTarget, int cameraMask, params GameObject[] ignore)
	{
		HostParts.Renderer(go);
		HeroBeamAnimator beam = go.AddComponent<HeroBeamAnimator>();
		beam.beamTarget = beamTarget;
		beam.beamParticleSystem = HostParts.Particles(go, "BeamParticles");
		beam.radialGlow = HostParts.Renderer(HostParts.Child(go, "RadialGlow"));
		beam.beamGunEndTransform = HostParts.Child(go, "GunEnd", 0.5f, 0f).transform;
		beam.beamLayerMask = HostParts.solidGroundMask | HostParts.heroMask;
		beam.beamLayerMaskInclCamera = beam.beamLayerMask | cameraMask;
		beam.texture1 = new Texture2D(1, 1);
		beam.texture2 = new Texture2D(1, 1);
		beam.gameObjectsToIgnore = ignore;

		GameObject shieldObject = HostParts.Child(go, "Shield");
		shieldObject.layer = HERO_TRIGGER_LAYER;
		HostParts.Box(shieldObject, 0.5f, 1f, true);
		beam.shield = shieldObject.AddComponent<HeroBeamShield>();
		beam.shield.beamTarget = beamTarget;
		return beam;
	}

	// ---- Spawning, portals, safe spots ----

	/// <summary>
	/// The burst a hero appears in: its clip raises "Enter" halfway, when the hero is let in.
	/// </summary>
	private static void timeBurst(GameObject go)
	{
		HostParts.Animator(go, HostParts.Clip("TimeBurst", 16, 30f, tk2dSpriteAnimationClip.WrapMode.Once, "Enter", 8));
		HostParts.ZLayer(go, ZLayerGroup.ZLayerGroupName.TimeBursts);
		go.AddComponent<TimeBurst>();
	}

	/// <summary>
	/// The portal's whirl and flash, the triggers that open it (a hero near), take the hero in (a
	/// hero at its centre) and start loading the next level (a hero on the way), and its particles.
	/// </summary>
	private static void portal(GameObject go, Portal portal)
	{
		HostParts.ZLayer(go, ZLayerGroup.ZLayerGroupName.Portal);
		portal.whirl = HostParts.Animator(go, "Whirl", HostParts.Clip("WhirlOpen", 10, 30f, tk2dSpriteAnimationClip.WrapMode.Loop));
		portal.flash = HostParts.Animator(go, "Flash", HostParts.Clip("FlashOpen", 10), HostParts.Clip("FlashEnter", 10), HostParts.Clip("FlashEnterBack", 10));
		portal.openColliderTrigger = HostParts.Trigger(go, "OpenTrigger", 6f, 6f, HostParts.heroMask);
		portal.enterColliderTrigger = HostParts.Trigger(go, "EnterTrigger", 1f, 1f, HostParts.heroMask);
		portal.loadLevelColliderTrigger = HostParts.Trigger(go, "LoadLevelTrigger", 20f, 20f, HostParts.heroMask);
		portal.particleSystem = HostParts.Particles(go, "Particles");
	}

	/// <summary>
	/// A ball to break (its Health) in front of a portal, with a preview of where it leads and
	/// a hat count per user.
	/// </summary>
	private static void portalBall(GameObject go)
	{
		PortalBall ball = go.AddComponent<PortalBall>();
		portal(go, ball);
		ball.ball = HostParts.Child(go, "Ball");
		HostParts.Box(ball.ball, 2f, 2f);
		ball.health = ball.ball.AddComponent<Health>();
		ball.randomRotator = ball.ball.AddComponent<RandomRotator>();
		ball.bgSprite = HostParts.Sprite(ball.ball, "Background");
		ball.fgSprite = HostParts.Sprite(ball.ball, "Foreground");
		ball.explosion = HostParts.Animator(go, "Explosion", HostParts.Clip("Explosion", 10));
		ball.portal = HostParts.Child(go, "Portal");
		ball.newText = HostParts.Animator(go, "NewText", HostParts.Clip("New", 10, 30f, tk2dSpriteAnimationClip.WrapMode.Loop));
		ball.preview = HostParts.Sprite(go, "Preview");
		for (int i = 0; i < 4; i++) {
			GameObject overlayObject = HostParts.Child(go, "NumHatsCollected" + (i + 1));
			NumHatsCollectedOverlay overlay = overlayObject.AddComponent<NumHatsCollectedOverlay>();
			overlay.userNameTextMesh = HostParts.Text(overlayObject, "UserName", "");
			overlay.numCollectedTextMesh = HostParts.Text(overlayObject, "NumCollected", "");
		}
	}

	/// <summary>
	/// A tile-sized trigger that notes the heroes passing it; like the hero triggers it is on
	/// Ignore Raycast, so it stops no beam.
	/// </summary>
	private static void safeSpot(GameObject go)
	{
		go.layer = HERO_TRIGGER_LAYER;
		HostParts.Box(go, 1f, 1f, true);
		go.AddComponent<ColliderTrigger>().layerMask = HostParts.heroMask;
		go.AddComponent<SafeSpot>();
	}

	// ---- The rainbow gun ----

	/// <summary>
	/// The shot: a sprite heroes can stand on (its collider is solid ground) that hurts enemies,
	/// ahead of the gun along the shot's ray (mirrored with it), clear of the hero who fires.
	/// </summary>
	private static void rainbow(GameObject go)
	{
		GameObject sprite = HostParts.Child(go, "Sprite", 2.1f, 0f);
		HostParts.Animator(sprite, HostParts.Clip("Rainbow", 10));
		sprite.layer = LayerMask.NameToLayer("SolidGround");
		HostParts.Box(sprite, 3f, 0.5f);
		Rainbow rainbow = go.AddComponent<Rainbow>();
		rainbow.enemyLayerMask = LayerMask.GetMask("Danger");
	}

	private static void rainbowEnemy(GameObject go)
	{
		go.layer = LayerMask.NameToLayer("Danger");
		HostParts.Sprite(go);
		HostParts.Box(go, 1f, 1f, true);
		go.AddComponent<RainbowEnemy>();
		go.AddComponent<Danger>();
	}
}
