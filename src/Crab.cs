/*
 * Coordinates the crab boss. StartAttacking swings the right claw up; the claw then drops back
 * while the whole crab rises 6 units. When that ends, the body starts walking. After that, a
 * 12-second loop runs: a claw lunge, then 4 seconds later a fireball volley once crabHealth
 * reaches Damaged. Each delayed step checks _isAttacking and _isKilled, so StopAttacking or a kill
 * ends the loop at the next step. CrabHealth's onKilled event drops the body, stops the claw and
 * raises onKilled at most once.
 */
using Holoville.HOTween;
using UnityEngine;

public class Crab : Boss {

	public delegate void KilledDelegate();
	public event KilledDelegate onKilled;

	public AttackClaw attackClaw;
	public Transform rightClaw;
	public CrabHealth crabHealth;
	public CrabSpikes crabSpikes;
	public CrabBody crabBody;
	public GameObject bottomProtection;
	
	public FireBall fireBallPrefab;
	public Transform fireBallSpawnPoint;
	
	public AudioClip fireBallSound;
	public AudioClip swishSound;
	public AudioClip earthSound;

	private bool _isAttacking = false;
	private bool _isKilled = false;
	
	protected override void Awake() {
		base.Awake();
		
		crabHealth.onKilled += handleOnKilled;
	}

	public void StartAttacking() {
		if (!_isAttacking && !_isKilled) {
			_isAttacking = true;
			moveClawUp();
		}
	}
	
	public void StopAttacking() {
		if (_isAttacking && !_isKilled) {
			_isAttacking = false;
			attackClaw.StopAttacking();
			crabBody.StopMoving();
		}
	}
	
	private void moveClawUp() {
		_soundManager.PlaySoundEffect(swishSound);

		HOTween.To(rightClaw, 0.5f, new TweenParms()
			.Prop("localPosition", new Vector3(0f, 5f, 0f), true)
			.Ease(EaseType.EaseOutBack)
			.OnComplete(onMoveClawUpComplete)
		);
	}
	
	private void onMoveClawUpComplete() {
		_soundManager.PlaySoundEffect(earthSound);
		_gameCam.shakeChannels[GameCam.SHAKECHANNEL_CINEMATIC].FadeOut(1f, 0.5f, 0f);

		HOTween.To(rightClaw, 3f, new TweenParms()
			.Prop ("localPosition", new Vector3(0f, -5f, 0f), true)
			.Ease (EaseType.EaseInOutQuad)
		);
		
		HOTween.To(transform, 3f, new TweenParms()
			.Prop ("localPosition", new Vector3(0f, 6f, 0f), true)
			.Ease (EaseType.EaseInOutQuad)
			.OnComplete(startWalking)
		);
	}
	
	private void startWalking() {
		if (_isAttacking && !_isKilled) {
			crabBody.StartMoving();
			new CallDelayer().DelayCall(attack, 3f);
		}
	}
	
	private void attack() {
		if (_isAttacking && !_isKilled) {
			attackClaw.StartAttacking();
			new CallDelayer().DelayCall(fireProjectiles, 4);
		}
	}
	
	private void fireProjectiles() {
		if (_isAttacking && !_isKilled) {
			// Fireballs start only once the crab is Damaged or in a later state.
			if (crabHealth.crabState >= CrabHealth.CrabState.Damaged) {
				// Eleven fireballs fan out, with x velocities from -5 to 5 in steps of 1 and an
				// upward speed of 15.
				for (float i = -5; i <= 5; i++) {
					FireBall fireball = (FireBall)Instantiate(fireBallPrefab, fireBallSpawnPoint.position, Quaternion.identity);
					fireball.rigidbody2D.velocity = new Vector2(i, 15);
				}
				_soundManager.PlaySoundEffect(fireBallSound);
			}
			new CallDelayer().DelayCall(attack, 8f);
		}
	}
	
	private void handleOnKilled() {
		if (!_isKilled) {
			// Both colliders are switched off before the body falls, and _isKilled blocks every
			// pending attack step and later Start/Stop call.
			crabBody.gameObject.collider2D.enabled = false;
			bottomProtection.collider2D.enabled = false;
			
			_isKilled = true;
			
			crabBody.FallDown();
			attackClaw.StopAttacking();
			HOTween.To(rightClaw, 3f, new TweenParms()
				.Prop("localPosition", new Vector3(0f, 4f, 0f), true)
				.Ease(EaseType.EaseOutBack)
			);
			
			if (onKilled != null) {
				onKilled();
			}
		}
	}
}
