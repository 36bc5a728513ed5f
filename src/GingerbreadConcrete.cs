/*
 * A breakable item: Explode turns off its collider, plays the break sound and the explode
 * animation, and Reset re-enables the collider and plays idle.
 */
using UnityEngine;

public class GingerbreadConcrete : Item {
	
	public AudioClip breakSound;
	private Collider2D _collider;
	private tk2dSpriteAnimator _animator;
	private SoundManager _soundManager;
	
	private void Awake()
	{
		_collider = GetComponent<Collider2D>();
		_animator = GetComponent<tk2dSpriteAnimator>();
		_soundManager = ObjectPool.soundManager;
	}
	
	public override void Reset()
	{
		base.Reset();
		// Looked up again here so Reset works even if Awake has not run yet.
		_collider = GetComponent<Collider2D>();
		_animator = GetComponent<tk2dSpriteAnimator>();
		_collider.enabled = true;
		_animator.Play("Idle", false);
	}
	
	public void Explode()
	{
		_collider.enabled = false;
		_soundManager.PlaySoundEffect(breakSound);
		_animator.Play("Explode", false);
	}
}
