/*
 * A falling rock spawned by the boss's rock attack: on Start it picks a sprite, a spin and a
 * random target, and a tween on posY drops it from the high point to the low point over 2 s while
 * Update copies posX, posY and the spin onto the transform. A Health kill, a Danger hit or the
 * collider trigger all end in kill, which hides the rock and destroys it 2 s later.
 */
using UnityEngine;
using Holoville.HOTween;

[RequireComponent(typeof(ColliderTrigger))]
[RequireComponent(typeof(Danger))]
public class WeaselRock : Boss {

	public GameObject explosion;
	public Health health;
	public AudioClip hitSound;
	public AudioClip rubbleSound;
	public Transform highPoint;
	public Transform lowPoint;
	public Transform leftPoint;
	public Transform rightPoint;

	private tk2dSprite _sprite;
	private Danger _danger;
	private ColliderTrigger _colliderTrigger;
	private Transform _target;
	public float posX;
	public float posY;
	private float _rotation;
	private float _rotationSpeed;
	private bool _isAttacking;
	private bool _isKilled;

	protected override void Awake() {
		base.Awake();
		_sprite = GetComponent<tk2dSprite>();
		_danger = GetComponent<Danger>();
		_colliderTrigger = GetComponent<ColliderTrigger>();
		_danger.onHit += handleOnHit;
		_colliderTrigger.onFirstTrigger += handleOnColliderTrigger;
		health.onKilled += handleOnKilled;
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		_danger.onHit -= handleOnHit;
		_colliderTrigger.onFirstTrigger -= handleOnColliderTrigger;
		health.onKilled -= handleOnKilled;
	}

	protected override void Start() {
		base.Start();
		// Integer Random.Range excludes the maximum, so shape is 1, 2 or 3.
		setShape(Random.Range(1,4));
		_rotationSpeed = Random.Range(-2f, 2f);
		// Pushes the speed away from zero, so -2..2 becomes 1..3 or -3..-1 degrees per frame and
		// every rock spins visibly.
		_rotationSpeed = _rotationSpeed > 0 ? _rotationSpeed + 1f : _rotationSpeed - 1f;
		attack();
	}

	protected override void Update() {
		base.Update();
		if (!_isKilled && _isAttacking) {
			transform.position = new Vector3(posX, posY, transform.position.z);
			transform.localEulerAngles = new Vector3(0, 0, _rotation);
			_rotation += _rotationSpeed;
		}
	}

	private void destroy() {
		Destroy(gameObject);
	}

	private void kill() {
		_isKilled = true;
		_soundManager.PlaySoundEffect(hitSound);
		explosion.SetActive(true);
		renderer.enabled = false;
		// Stops the posY tween, and _isKilled keeps Update from moving the hidden rock.
		HOTween.Kill(this);
		collider2D.enabled = false;
		health.gameObject.SetActive(false);
		new CallDelayer().DelayCall(destroy, 2);
	}

	private void rubble() {
		_gameCam.shakeChannels[GameCam.SHAKECHANNEL_CINEMATIC].FadeOut(.5f, .5f, 0, false);
		_soundManager.PlaySoundEffect(rubbleSound);
	}

	private void handleOnKilled(Health health) {
		kill();
	}

	private void handleOnColliderTrigger(Collider2D collider) {
		rubble();
		kill();
	}

	private void handleOnHit() {
		kill();
	}

	private void setShape(int shape) {
		_sprite.SetSprite("Weasel_Boss_Rockdrop_0000" + shape);
	}

	private void attack() {
		_target = findRandomTarget();
		if (_target != null) {
			// The rock falls within -4..4 whole units of the target, clamped between leftPoint and
			// rightPoint; with no target it never starts falling.
			posX = _target.position.x + Random.Range(-4, 5);
			posY = highPoint.position.y;
			if (posX > rightPoint.position.x) {
				posX = rightPoint.position.x;
			}
			if (posX < leftPoint.position.x) {
				posX = leftPoint.position.x;
			}
			// Tweens the public posY field rather than the transform, since Update writes both
			// coordinates each frame.
			HOTween.To(this, 2, new TweenParms().Prop("posY", lowPoint.position.y).Ease(EaseType.EaseInQuad));
			_isAttacking = true;
		}
	}

}
