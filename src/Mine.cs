/*
 * A mine whose Health, once killed, activates its Danger children and plays the explosion sound
 * and the Explode animation. Reset restores health, deactivates the dangers and returns to Idle.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
[RequireComponent(typeof(tk2dSpriteAnimator))]
[RequireComponent(typeof(Health))]
public class Mine : Item
{
	public AudioClip explosionSound;
	
	private SoundManager _soundManager;
	private tk2dSpriteAnimator _spriteAnimator;
	private Health _health;
	private Danger[] _dangers;
	
	void Awake() {
		_soundManager = ObjectPool.soundManager;
		_spriteAnimator = GetComponent<tk2dSpriteAnimator>();
		_health = GetComponent<Health>();
		// Includes inactive children, since Reset keeps the dangers deactivated until the
		// explosion.
		_dangers = GetComponentsInChildren<Danger>(true);
		
		_health.onKilled += handleOnKilled;
	}
	
	void OnDestroy() {
		_health.onKilled -= handleOnKilled;
	}
	
	public override void Reset ()
	{
		base.Reset ();
		if(Application.isPlaying) {
			_health.Reset();
			
			foreach(Danger danger in _dangers) danger.gameObject.SetActive(false);
			
			_spriteAnimator.Play("Idle");
		}
	}
	
	void handleOnKilled(Health health) {
		foreach(Danger danger in _dangers) danger.gameObject.SetActive(true);
		
		_soundManager.PlaySoundEffect(explosionSound);
		_spriteAnimator.Play("Explode");
	}
}
