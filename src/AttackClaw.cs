/*
 * Drives a claw that lunges at a target through a chain of HOTween tweens on the public amount
 * field. StartAttacking picks the closest target and calls moveBack. Each tween's completion
 * starts the next step: warningSnap, then moveForward, then moveToCenter. Every step before
 * moveToCenter checks _isAttacking, so StopAttacking ends the chain at the next step. Each frame,
 * Update turns amount and the stored direction into a local offset and a left/right flip.
 */
using Holoville.HOTween;
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class AttackClaw : Boss {
	
	public Danger danger;
	
	public AudioClip chopAudioClip;
	
	/// <summary>
	/// Distance along _direction from the parent; negative values pull the claw away from the
	/// target. HOTween tweens it by its string name, so renaming it breaks every tween here.
	/// </summary>
	[HideInInspector] public float amount = 0f;

	private Vector2 _direction = Vector2.up;
	
	private tk2dSpriteAnimator _animator;
	private Collider2D _collider;
	
	private bool _updateDirection;
	
	private Transform _target;
	private bool _isAttacking;

	protected override void Awake() {
		base.Awake();
		
		_animator = GetComponentInChildren<tk2dSpriteAnimator>();
		_animator.AnimationEventTriggered += handleAnimationEventTriggered;
		
		_collider = collider2D;
	}
	
	protected override void Start() {
		base.Start ();
		
		enableDirectionUpdate(false);
		enableDanger(false);
	}
	
	protected override void Update() {
		base.Update();
		
		if (_target != null) {
			if (_updateDirection) {
				// Aim is measured from the parent rather than the claw, so the claw's own offset
				// never feeds back into its direction.
				_direction = _target.position - gameObject.transform.parent.position;
			}
			
			if (_direction.x < 0) {
				gameObject.transform.localScale = new Vector3(-1, 1, 1);
			}
			else {
				gameObject.transform.localScale = new Vector3(1, 1, 1);
			}
			
			// Example: with amount -2 and direction (3,4), the normalized direction is (0.6,0.8),
			// so the claw sits at (-1.2,-1.6), pulled back from the target. moveForward tweens
			// amount to the direction's length (5), which puts the claw at (3,4), the target's
			// offset from the parent when aiming froze.
			gameObject.transform.localPosition = new Vector3(amount * _direction.normalized.x, amount * _direction.normalized.y, gameObject.transform.localPosition.z);
		}
	}
	
	private void handleAnimationEventTriggered(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frame) {
		// Event text is lower-cased before the comparison, so "Chop" or "CHOP" also plays the
		// sound.
		if (string.Compare(clip.GetFrame(frame).eventInfo.ToLower(), "chop") == 0) {
			_soundManager.PlaySoundEffect(chopAudioClip);
		}
	}
	
	private void enableDirectionUpdate(bool enabled = true) {
		_updateDirection = enabled;
	}
	
	private void enableDanger(bool enabled = true) {
		danger.gameObject.SetActive(enabled);
		_collider.enabled = enabled;
	}
	
	private void moveBack() {
		if (_isAttacking) {
			HOTween.To(this, 1f, new TweenParms()
				.Prop ("amount", -2f)
				.OnComplete(warningSnap)
			);
			
			enableDirectionUpdate();
		}
	}
	
	private void warningSnap() {
		if (_isAttacking) {
			HOTween.To(this, 1f, new TweenParms()
				.Prop ("amount", -2f)
				.OnComplete(moveForward)
			);
			
			_animator.Play("AttackClawSnapDouble");
		}
	}
	
	private void moveForward() {
		if (_isAttacking) {
			HOTween.To(this, 0.5f, new TweenParms()
				.Prop ("amount", _direction.magnitude)
				.OnComplete(moveToCenter)
			);
			
			_animator.Play("AttackClawSnap");
			
			enableDirectionUpdate(false);
			enableDanger();
		}
	}
	
	/// <summary>
	/// Runs without checking _isAttacking, so both a finished lunge and StopAttacking ease the claw
	/// back to zero offset over three seconds and turn the danger off.
	/// </summary>
	private void moveToCenter() {
		HOTween.To(this, 3, new TweenParms()
			.Prop ("amount", 0f)
			.Ease(EaseType.EaseInOutQuad)
		);
		
		enableDanger(false);
		_isAttacking = false;
	}

	public void StartAttacking() {
		if (!_isAttacking) {
			_isAttacking = true;
			
			_target = findClosestTarget();
			moveBack();
		}
	}
	
	public void StopAttacking() {
		if (_isAttacking) {
			_isAttacking = false;
			
			moveToCenter();
		}
	}
}
