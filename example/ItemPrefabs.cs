using System;
using UnityEngine;

/// <summary>
/// The items a level's item data names (Items/&lt;ItemType&gt;, every ItemsGenerator.ItemType but
/// the None mark), each an Item (or the Item subclass of that kind) one tile in size with the
/// colliders, triggers and animators it reads. Spikes of every setting look alike here (no art).
/// </summary>
internal static class ItemPrefabs
{
	public static void Register()
	{
		foreach (ItemsGenerator.ItemType itemType in Enum.GetValues(typeof(ItemsGenerator.ItemType))) {
			if (itemType == ItemsGenerator.ItemType.None) continue;
			string name = itemType.ToString();
			Action<GameObject> build = builder(name);
			if (build != null) ResourcePrefabs.prefab("Items/" + name, build);
		}
	}

	private static Action<GameObject> builder(string name)
	{
		if (name.StartsWith("Spikes", StringComparison.Ordinal)) return go => spikes(go, direction(name));
		if (name.StartsWith("Booster", StringComparison.Ordinal)) return go => booster(go, name.Substring("Booster".Length));
		if (name.StartsWith("TractorBeam", StringComparison.Ordinal)) return go => tractorBeam(go, direction(name));
		switch (name) {
			case "BreakableBlock": return breakableBlock;
			case "RotatorBlockCW": return go => rotatorBlock(go, Level.ScreenRotationDirection.CW);
			case "RotatorBlockCCW": return go => rotatorBlock(go, Level.ScreenRotationDirection.CCW);
			case "Wood": return wood;
			case "Torch": return torch;
			case "ChangeSpikesUpDown": return go => changeSpikes(go, 0f);
			case "ChangeSpikesLeftRight": return go => changeSpikes(go, 90f);
			case "MinecraftCube": return go => triggerItem<MinecraftCube>(go);
			case "GravBall": return gravBall;
			case "Mine":
			case "GutsMine": return mine;
			case "GingerbreadConcrete": return gingerbreadConcrete;
			case "Cake": return go => triggerItem<Cake>(go);
			case "Hat": return hat;
		}
		return null;
	}

	/// <summary>
	/// The way an item points, as a rotation: up 0, left 90, down 180, right 270 degrees.
	/// </summary>
	private static float direction(string name)
	{
		if (name.EndsWith("Down", StringComparison.Ordinal)) return 180f;
		if (name.EndsWith("Left", StringComparison.Ordinal)) return 90f;
		if (name.EndsWith("Right", StringComparison.Ordinal)) return 270f;
		return 0f;
	}

	private static void solid(GameObject go)
	{
		go.layer = LayerMask.NameToLayer("SolidGround");
		HostParts.Box(go, 1f, 1f);
	}

	private static Danger danger(GameObject parent, string name, float y)
	{
		GameObject go = HostParts.Child(parent, name, 0f, y);
		HostParts.Box(go, 0.9f, 0.4f, true);
		return go.AddComponent<Danger>();
	}

	/// <summary>
	/// A solid block whose pointed side hurts.
	/// </summary>
	private static void spikes(GameObject go, float angle)
	{
		HostParts.Sprite(go);
		solid(go);
		danger(go, "Danger", 0.4f);
		go.AddComponent<Item>();
		go.transform.localEulerAngles = new Vector3(0f, 0f, angle);
	}

	private static void booster(GameObject go, string corner)
	{
		HostParts.Sprite(go);
		HostParts.Box(go, 1f, 1f, true);
		go.AddComponent<ColliderTrigger>().layerMask = HostParts.heroMask;
		go.AddComponent<Item>();
		Booster booster = go.AddComponent<Booster>();
		booster.direction = new Vector2(corner.EndsWith("Left", StringComparison.Ordinal) ? -1f : 1f, corner.StartsWith("Top", StringComparison.Ordinal) ? 1f : -1f).normalized;
	}

	/// <summary>
	/// A beam along the item's facing whose gravity field pulls heroes in.
	/// </summary>
	private static void tractorBeam(GameObject go, float angle)
	{
		HostParts.Sprite(go);
		solid(go);
		TractorBeam beam = go.AddComponent<TractorBeam>();
		beam.layerMask = HostParts.solidGroundMask;
		GameObject field = HostParts.Child(go, "GravityField");
		field.layer = ResourcePrefabs.GRAVITY_FIELD_LAYER;
		HostParts.Renderer(field);
		HostParts.Box(field, 1f, 1f, true);
		beam.gravityField = field.AddComponent<GravityField>();
		go.transform.localEulerAngles = new Vector3(0f, 0f, angle + 90f);
	}

	private static void breakableBlock(GameObject go)
	{
		solid(go);
		HostParts.Animator(go, HostParts.Clip("Idle", 1), HostParts.Clip("Break", 8));
		go.AddComponent<Health>();
		go.AddComponent<BreakableBlock>();
	}

	/// <summary>
	/// A block heroes run into: its collider is a trigger (on a solid ground layer the heroes'
	/// wall triggers would stop them short of touching it), and touching it turns the level.
	/// </summary>
	private static void rotatorBlock(GameObject go, Level.ScreenRotationDirection rotationDirection)
	{
		HostParts.Box(go, 1f, 1f, true);
		HostParts.Animator(go, HostParts.Clip("Idle", 1), HostParts.Clip("Activate", 8));
		go.AddComponent<ColliderTrigger>().layerMask = HostParts.heroMask;
		RotatorBlock block = go.AddComponent<RotatorBlock>();
		block.screenRotationDirection = rotationDirection;
		block.nonActivatedLayer = LayerMask.NameToLayer("Default");
		block.activatedLayer = LayerMask.NameToLayer("Default");
	}

	private static void wood(GameObject go)
	{
		solid(go);
		HostParts.Animator(go, HostParts.Clip("Idle", 1), HostParts.Clip("Burn", 8));
		go.AddComponent<ColliderTrigger>().layerMask = HostParts.heroMask;
		go.AddComponent<WoodBlock>();
	}

	private static void torch(GameObject go)
	{
		HostParts.Animator(go, HostParts.Clip("Burn", 8, 15f, tk2dSpriteAnimationClip.WrapMode.Loop));
		HostParts.Box(go, 1f, 1f, true);
		go.AddComponent<ColliderTrigger>().layerMask = HostParts.heroMask;
		go.AddComponent<Torch>();
	}

	/// <summary>
	/// Spikes that turn between two sides on the level's game tick.
	/// </summary>
	private static void changeSpikes(GameObject go, float angle)
	{
		solid(go);
		HostParts.Animator(go, HostParts.Clip("State1", 4), HostParts.Clip("State2", 4));
		ChangeSpikes spikes = go.AddComponent<ChangeSpikes>();
		spikes.state1Animation = "State1";
		spikes.state2Animation = "State2";
		spikes.danger1 = danger(go, "Danger1", 0.4f);
		spikes.danger2 = danger(go, "Danger2", -0.4f);
		go.transform.localEulerAngles = new Vector3(0f, 0f, angle);
	}

	private static void triggerItem<T>(GameObject go) where T : Item
	{
		HostParts.Sprite(go);
		HostParts.Box(go, 1f, 1f, true);
		go.AddComponent<ColliderTrigger>().layerMask = HostParts.heroMask;
		go.AddComponent<T>();
	}

	private static void gravBall(GameObject go)
	{
		HostParts.Sprite(go);
		go.AddComponent<CircleCollider2D>().radius = 0.5f;
		go.AddComponent<GravBall>();
	}

	private static void mine(GameObject go)
	{
		HostParts.Box(go, 1f, 1f);
		HostParts.Animator(go, HostParts.Clip("Idle", 1), HostParts.Clip("Explode", 8));
		go.AddComponent<Health>();
		danger(go, "Explosion", 0f).GetComponent<BoxCollider2D>().size = new Vector2(3f, 3f);
		go.AddComponent<Mine>();
	}

	private static void gingerbreadConcrete(GameObject go)
	{
		solid(go);
		HostParts.Animator(go, HostParts.Clip("Idle", 1), HostParts.Clip("Break", 8));
		go.AddComponent<GingerbreadConcrete>();
	}

	/// <summary>
	/// The level's hat, bobbing in front of its glow; like the host's triggers it is on Ignore
	/// Raycast, so it stops no beam.
	/// </summary>
	private static void hat(GameObject go)
	{
		go.layer = ResourcePrefabs.HERO_TRIGGER_LAYER;
		HostParts.Animator(go, HostParts.Clip("Hat", 1));
		HostParts.Box(go, 1f, 1f, true);
		go.AddComponent<ColliderTrigger>().layerMask = HostParts.heroMask;
		Hat hat = go.AddComponent<Hat>();
		hat.background = HostParts.Animator(go, "Background", HostParts.Clip("Glow", 8, 15f, tk2dSpriteAnimationClip.WrapMode.Loop));
		hat.sineRadius = 0.1f;
		hat.sineSpeed = 3f;
	}
}
