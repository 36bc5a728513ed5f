/*
 * A falling wreckage piece. Start picks a random sprite and spin and starts a tween that drops
 * posY from highPoint to lowPoint at a random x, and Update copies posX and posY onto the
 * transform. Landing or a kill switches off its danger. Killing and exploding are separately
 * guarded steps, so a landed piece stays as debris until Explode is called or another piece's
 * collider reaches it; it is then destroyed two seconds after exploding.
 */
using Holoville.HOTween;
using UnityEngine;

[RequireComponent(typeof(Health))]
public class InnershipPiece : Boss {

	public GameObject explosion;
	public GameObject danger;
	public GameObject pieceCollider;
	public GameObject smoke;
	public AudioClip hitSound;

	public Transform highPoint;
	public Transform lowPoint;
	public Transform leftPoint;
	public Transform rightPoint;

	private tk2dSprite _sprite;
	private Health _health;
	private Transform _target;
	private ParticleSystem _particleSystem;
	private float _rotation;
	private float _rotationSpeed;
	private bool _isAttacking;
	private bool _isKilled;
	private bool _isExploded;
	private bool _isLanded;
	private CallDelayer _callDelayer;
	private ColliderTrigger _colliderTrigger;

	public float posX;
	public float posY;

    protected override void Awake()
    {
		base.Awake ();

        _particleSystem = GetComponentInChildren<ParticleSystem>();
		_sprite = GetComponent<tk2dSprite>();
		_health = GetComponent<Health>();
		_callDelayer = new CallDelayer();
		_colliderTrigger = pieceCollider.GetComponent<ColliderTrigger>();

		_health.onKilled += handleKilled;
		_colliderTrigger.onFirstTrigger += handleCollission;
    }

	protected override void OnDestroy() {
		base.OnDestroy ();

		_callDelayer.Cancel();
		
		_health.onKilled -= handleKilled;
		_colliderTrigger.onFirstTrigger -= handleCollission;
	}

	protected override void Start ()
	{
		base.Start ();

		// Random.Range with ints excludes the upper bound, so the shape is 1 to 4.
		setShape(Random.Range(1, 5));
		transform.localEulerAngles = new Vector3(0, 0, Random.Range(0f, 360f));
		attack();
	}

	protected override void Update ()
	{
		base.Update ();

		// The tween drives the fields, not the transform, so this write is what actually moves the
		// piece.
		if (transform.position.x != posX || transform.position.y != posY) {
			transform.position = new Vector3(posX, posY, transform.position.z);
		}
	}

	private void destroy() {
		Destroy(gameObject);
	}

	private void handleKilled(Health health) {
		kill();
	}

	private void handleCollission(Collider2D otherCollider) {
		if (_isLanded && otherCollider.gameObject.name == "PieceCollider") {
			kill();
		}
		else {
			// Non-matching contacts re-arm the first-trigger event so a later contact can still be
			// seen.
			_colliderTrigger.ResetFirst();
		}
	}


	private void kill(bool shouldExplode = true) {
		if (!_isKilled) {
			_isKilled = true;

			_particleSystem.Stop();

			_soundManager.PlaySoundEffect(hitSound);
			
			_health.enabled = false;
			danger.SetActive(false);
			
			_callDelayer.DelayCall(disableSmoke, 2f);
		}

		// This runs outside the _isKilled guard, so a piece already killed by landing can still
		// explode later.
		if (shouldExplode) {
			explode();
		}
	}

	private void explode() {
		if (!_isExploded) {
			_isExploded = true;

			_callDelayer.DelayCall(destroy, 2f);
			explosion.SetActive(true);
			collider2D.enabled = false;
			renderer.enabled = false;
			pieceCollider.SetActive(false);
			
			disableSmoke ();
			
			// Stops the posY tween so land is not called on an exploded piece.
			HOTween.Kill(this);
		}
	}

	private void setShape(int shape) {
		_sprite.SetSprite("Broken_ship_piece000" + shape);
	}

	private void attack() {
		if (!_isAttacking) {
			_isAttacking = true;
			
			posX = Random.Range(leftPoint.position.x, rightPoint.position.x);
			posY = highPoint.position.y;
			
			HOTween.To(this, 2f, new TweenParms().Prop("posY", lowPoint.position.y).Ease(EaseType.EaseInQuad).OnComplete(land));
		}
	}

	private void disableSmoke() {
		smoke.SetActive(false);
	}

	private void land() {
		if (!_isLanded) {
			_isLanded = true;

			_gameCam.shakeChannels[GameCam.SHAKECHANNEL_EXPLOSION].FadeOut(0.5f, 0.5f);

			kill(false);
		}
	}

	public void Explode(float delay = 0) {
		if (delay > 0) {
			_callDelayer.DelayCall(explode, delay);
		}
		else {
			explode();
		}
	}

}
