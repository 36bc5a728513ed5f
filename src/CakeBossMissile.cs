/*
 * Runs one missile strike as a timed chain on a shared CallDelayer. Fire restarts the launcher
 * animation and calls ResetFirst on the explosion's trigger. Then load runs after 1 s, takeoff
 * after 1 s more, and drop after 3 s more. drop places the drop animator on the ground under a
 * random target, and that animation's completion calls explode. explode shows the explosion and
 * hides everything a second later. Every step checks _isKilled, and the explosion's first trigger
 * applies 0.5 damage to any Health it touches.
 */
using Holoville.HOTween;
using UnityEngine;

public class CakeBossMissile : Boss {

	public LayerMask solidGround;
	
	public AudioClip loadSound;
	public AudioClip takeoffSound;
	public AudioClip explosionSound;
	public AudioClip dingSound;

	private tk2dSpriteAnimator _animator;
	private tk2dSpriteAnimator _blast;
	private tk2dSpriteAnimator _drop;
	private tk2dSpriteAnimator _explosion;
	
	private ColliderTrigger _colliderTrigger;
	
	private Transform _target;
	
	private CallDelayer _callDelayer;
	
	private bool _isKilled;

	protected override void Awake () {
		base.Awake();
		
		_animator = GetComponent<tk2dSpriteAnimator>();
		_blast = findClip("Blastoff");
		_drop = findClip("Drop");
		// The explosion animator is searched for under the drop object, not under the missile
		// root.
		_explosion = findClip("ExplosionSpark", _drop);
		
		_colliderTrigger = _explosion.gameObject.GetComponent<ColliderTrigger>();
		
		_callDelayer = new CallDelayer();
		
		setAnimators();
		
		_animator.AnimationEventTriggered += handleAnimationEvent;
		_drop.AnimationCompleted += explode;
		
		_colliderTrigger.onFirstTrigger += handleCollision;
	}
	
	protected override void OnDestroy() {
		base.OnDestroy();
		
		// Cancels the delayer shared by the launch chain and unhooks every handler added in Awake.
		_callDelayer.Cancel();
		
		_animator.AnimationEventTriggered -= handleAnimationEvent;
		_drop.AnimationCompleted -= explode;
		
		_colliderTrigger.onFirstTrigger -= handleCollision;
	}
	
	/// <summary>
	/// Returns the first animator, on obj itself or its children, whose default clip name matches.
	/// It searches this when obj is null and returns null when nothing matches.
	/// </summary>
	private tk2dSpriteAnimator findClip(string clip, MonoBehaviour obj = null) {
		if (obj == null) { obj = this; }
		tk2dSpriteAnimator[] animators = obj.GetComponentsInChildren<tk2dSpriteAnimator>();
		for (int i=0; i < animators.Length; i++) {
			if (animators[i].DefaultClip.name == clip) { return animators[i]; }
		}
		return null;
	}
	
	/// <summary>
	/// Every part defaults to hidden, so a call with no arguments hides all three.
	/// </summary>
	private void setAnimators(bool blast = false, bool drop = false, bool explosion = false) {
		_blast.gameObject.SetActive(blast);
		_drop.gameObject.SetActive(drop);
		_explosion.gameObject.SetActive(explosion);
	}
	
	private void handleAnimationEvent(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frame) {
		// The launcher's "blast" frame event shows only the blast part; drop and explosion stay
		// hidden.
		if (!_isKilled && clip.GetFrame(frame).eventInfo == "blast") {
			setAnimators(true);
			_blast.Play();
		}
	}	
		
	private void handleCollision(Collider2D collider) {
		if (!_isKilled) {
			Health health = collider.gameObject.GetComponent<Health>();
			if (health != null) {
				health.ApplyDamage(0.5f);
			}
		}
	}
	
	private void load() {
		if (!_isKilled) {
			_soundManager.PlaySoundEffect (loadSound);
			_callDelayer.DelayCall(takeoff, 1f);
		}
	}

	private void takeoff() {
		if (!_isKilled) {
			_soundManager.PlaySoundEffect (takeoffSound);
			_callDelayer.DelayCall(drop, 3f);
		}
	}

	private void drop() {		
		if (!_isKilled) {
			_target = findRandomTarget();
			if (_target != null) {
				// Moving the drop animator under the level detaches it, so placing it at the
				// ground point doesn't drag it along with the missile.
				_drop.transform.parent = _level.transform;
				Vector3 pos = findGround(new Vector3(_target.position.x, _target.position.y, _drop.transform.position.z), solidGround);
				// A zero vector from findGround is treated as no ground. Nothing plays then, and
				// the chain stops, because only the drop animation's completion leads on to
				// explode.
				if (pos != Vector3.zero) {
					_drop.transform.position = new Vector3(pos.x, pos.y, _drop.transform.position.z);
					
					_soundManager.PlaySoundEffect(dingSound);
					
					setAnimators(true, true);
					_drop.Play();
				}
			}
			else {
				setAnimators();
			}
		}
	}
	
	private void explode(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) {
		if (!_isKilled) {
			_gameCam.shakeChannels[GameCam.SHAKECHANNEL_EXPLOSION].FadeOut(0.25f, 0.25f, 0f);
			_soundManager.PlaySoundEffect(explosionSound);
			
			// Blast and drop stay visible alongside the explosion until exploded hides all of them
			// one second later.
			setAnimators(true, true, true);
			_explosion.Play();
			_callDelayer.DelayCall(exploded, 1f);
		}
	}
	
	private void exploded() {
		if (!_isKilled) {
			setAnimators();
		}
	}

	public void Fire() {
		if (!_isKilled) {
			setAnimators();
			_animator.Play();
			_colliderTrigger.ResetFirst();
			
			_callDelayer.DelayCall(load, 1f);
		}
	}
	
	public void Kill() {
		if (!_isKilled) {
			// Nothing clears this flag, so a killed missile ignores every later Fire call and
			// pending step.
			_isKilled = true;
			
			setAnimators();
		}
	}
}
