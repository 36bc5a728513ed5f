using System;
using UnityEngine;

/// <summary>
/// Small pieces the scenes and prefabs are made of: named children, blank sprites, text meshes,
/// animators with a clip library, colliders and triggers. No art: every renderer gets a blank
/// material of its own.
/// </summary>
internal static class HostParts
{
	/// <summary>
	/// The layer the heroes are on; triggers that wait for a hero listen to it.
	/// </summary>
	public const int HERO_LAYER = 0;
	public static readonly int heroMask = 1 << HERO_LAYER;
	public static readonly int solidGroundMask = LayerMask.GetMask("SolidGround");

	public static GameObject Child(GameObject parent, string name, float x = 0f, float y = 0f)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(x, y, 0f);
		return go;
	}

	public static Material BlankMaterial()
	{
		Material material = new Material(Shader.Find("Unlit/Transparent"));
		material.color = Color.white;
		return material;
	}

	/// <summary>
	/// A MeshRenderer (and MeshFilter) with a blank material of its own.
	/// </summary>
	public static MeshRenderer Renderer(GameObject go)
	{
		MeshRenderer meshRenderer = go.GetComponent<MeshRenderer>() ?? go.AddComponent<MeshRenderer>();
		if (go.GetComponent<MeshFilter>() == null) go.AddComponent<MeshFilter>();
		if (meshRenderer.sharedMaterial == null) meshRenderer.sharedMaterial = BlankMaterial();
		return meshRenderer;
	}

	public static tk2dSprite Sprite(GameObject go)
	{
		tk2dSprite sprite = go.GetComponent<tk2dSprite>() ?? go.AddComponent<tk2dSprite>();
		Renderer(go);
		return sprite;
	}

	public static tk2dSprite Sprite(GameObject parent, string name)
	{
		return Sprite(Child(parent, name));
	}

	public static tk2dTextMesh Text(GameObject go, string text = "")
	{
		tk2dTextMesh textMesh = go.AddComponent<tk2dTextMesh>();
		Renderer(go);
		textMesh.text = text;
		return textMesh;
	}

	public static tk2dTextMesh Text(GameObject parent, string name, string text)
	{
		return Text(Child(parent, name), text);
	}

	/// <summary>
	/// A blank clip of frameCount frames; eventInfo, when given, is raised on eventFrame.
	/// </summary>
	public static tk2dSpriteAnimationClip Clip(string name, int frameCount, float fps = 30f,
		tk2dSpriteAnimationClip.WrapMode wrapMode = tk2dSpriteAnimationClip.WrapMode.Once, string eventInfo = null, int eventFrame = 0)
	{
		tk2dSpriteAnimationClip clip = new tk2dSpriteAnimationClip();
		clip.name = name;
		clip.fps = fps;
		clip.wrapMode = wrapMode;
		clip.frames = new tk2dSpriteAnimationFrame[Math.Max(1, frameCount)];
		for (int i = 0; i < clip.frames.Length; i++) {
			clip.frames[i] = new tk2dSpriteAnimationFrame();
			clip.frames[i].spriteId = i;
		}
		if (eventInfo != null) AddEvent(clip, eventFrame, eventInfo);
		return clip;
	}

	/// <summary>
	/// Raises eventInfo on the clip's frame too.
	/// </summary>
	public static void AddEvent(tk2dSpriteAnimationClip clip, int frame, string eventInfo)
	{
		clip.frames[frame].triggerEvent = true;
		clip.frames[frame].eventInfo = eventInfo;
	}

	/// <summary>
	/// A sprite with an animator whose library (on the same object) holds the clips; the first clip
	/// is the default one.
	/// </summary>
	public static tk2dSpriteAnimator Animator(GameObject go, params tk2dSpriteAnimationClip[] clips)
	{
		Sprite(go);
		tk2dSpriteAnimator animator = go.AddComponent<tk2dSpriteAnimator>();
		if (clips.Length > 0) {
			tk2dSpriteAnimation library = go.AddComponent<tk2dSpriteAnimation>();
			library.clips = clips;
			animator.Library = library;
			animator.DefaultClipId = 0;
		}
		return animator;
	}

	public static tk2dSpriteAnimator Animator(GameObject parent, string name, params tk2dSpriteAnimationClip[] clips)
	{
		return Animator(Child(parent, name), clips);
	}

	public static ParticleSystem Particles(GameObject parent, string name)
	{
		return Child(parent, name).AddComponent<ParticleSystem>();
	}

	public static BoxCollider2D Box(GameObject go, float width, float height, bool isTrigger = false)
	{
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(width, height);
		box.isTrigger = isTrigger;
		return box;
	}

	/// <summary>
	/// A child with a trigger box and a ColliderTrigger of type T listening to layerMask, on
	/// Ignore Raycast (ResourcePrefabs.HERO_TRIGGER_LAYER), so it stops no beam.
	/// </summary>
	public static T Trigger<T>(GameObject parent, string name, float width, float height, int layerMask, float x = 0f, float y = 0f) where T : ColliderTrigger
	{
		GameObject go = Child(parent, name, x, y);
		go.layer = ResourcePrefabs.HERO_TRIGGER_LAYER;
		Box(go, width, height, true);
		T trigger = go.AddComponent<T>();
		trigger.layerMask = layerMask;
		return trigger;
	}

	public static ColliderTrigger Trigger(GameObject parent, string name, float width, float height, int layerMask, float x = 0f, float y = 0f)
	{
		return Trigger<ColliderTrigger>(parent, name, width, height, layerMask, x, y);
	}

	public static ZLayer ZLayer(GameObject go, ZLayerGroup.ZLayerGroupName group)
	{
		ZLayer zLayer = go.AddComponent<ZLayer>();
		zLayer.zLayerGroupName = group.ToString();
		zLayer.childZLayers = new ZLayer[0];
		return zLayer;
	}

	public static Camera OrthographicCamera(GameObject go, float size)
	{
		Camera camera = go.GetComponent<Camera>() ?? go.AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = size;
		return camera;
	}

	/// <summary>
	/// A blank sound (a tenth of a second of silence) for the fields the code plays without a null check.
	/// </summary>
	public static AudioClip Silence(string name)
	{
		return AudioClip.Create(name, 4410, 1, 44100, false);
	}
}
