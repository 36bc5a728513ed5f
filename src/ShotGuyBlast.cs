/*
 * A blast effect hidden at first. On Play it detaches from its parent, moves to the given point
 * while keeping its own z, turns to face the aim direction, plays a big shot sound and its
 * animation, flashes each circle sprite and fades a camera shake. Managers are found by scene
 * search in Start, so Play needs Start to have run.
 */
using UnityEngine;

public class ShotGuyBlast : MonoBehaviour
{
	public tk2dSprite[] blastCircleSprites;
	
	private tk2dSpriteAnimator _animator;
	private SoundManager _soundManager;
	public AudioClip gunShotBigClip;
	private GameCam _gameCam;
	
	private void Awake()
	{
		_animator = GetComponent<tk2dSpriteAnimator>();
		_animator.renderer.enabled = false;
		foreach (tk2dSprite sprite in blastCircleSprites)
		{
			sprite.color = new Color(1f, 1f, 1f, 0f);
		}
	}

	private void Start()
	{
		_gameCam = FindObjectOfType(typeof(GameCam)) as GameCam;
		_soundManager = FindObjectOfType(typeof(SoundManager)) as SoundManager;
	}
	
	public void Play(Vector3 position, Vector2 aimDirection)
	{
		_soundManager.PlaySoundEffect(gunShotBigClip);
		// Unparented so the blast stays where it was fired instead of following the shooter.
		transform.parent = null;
		transform.position = new Vector3(position.x, position.y, transform.position.z);
		transform.localEulerAngles = new Vector3(0, 0, MathLap.RotationVec2ToAngleInDegrees(aimDirection));
		_animator.renderer.enabled = true;
		_animator.PlayFrom(0f);
		foreach (tk2dSprite sprite in blastCircleSprites)
		{
			sprite.color = new Color(1f, 1f, 1f, 1f);
			Holoville.HOTween.Sequence blastCircleSequence = new Holoville.HOTween.Sequence();
			// Each circle holds white for 3/36 s (about 0.083), snaps to black, then fades to
			// transparent over 7/24 s (about 0.29), about 0.375 s in all.
			blastCircleSequence.Append(Holoville.HOTween.HOTween.To(sprite, 3f/36f, new Holoville.HOTween.TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f))));
			blastCircleSequence.Append(Holoville.HOTween.HOTween.To(sprite, 0f, new Holoville.HOTween.TweenParms().Prop("color", new Color(0f, 0f, 0f, 1f))));
			blastCircleSequence.Append(Holoville.HOTween.HOTween.To(sprite, 7f/24f, new Holoville.HOTween.TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f))));
			blastCircleSequence.Play();
		}
		_gameCam.shakeChannels[GameCam.SHAKECHANNEL_BEAM].FadeOut(0.5f, 0.25f, 0, false);
	}
	
	private void Update()
	{
	}
}
