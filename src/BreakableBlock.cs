/*
 * A pooled block item that breaks when its Health reports it killed: it plays the explode
 * animation and break sound, turns off its collider and tells the level's safe-spots generator.
 * Reset restores health, the idle animation and the collider only during play, but always picks a
 * random quarter-turn rotation.
 */
using UnityEngine;
using System;

/// <summary>
/// 
/// Breakable block
/// 
/// </summary>
[RequireComponent (typeof (Collider2D))]
[RequireComponent (typeof (Health))]
[RequireComponent (typeof (tk2dSpriteAnimator))]
public class BreakableBlock : Item
{
	private tk2dSpriteAnimator _spriteAnimator;
	private Health _health;
	private Collider2D _collider;
	public AudioClip breakSound;
	private SoundManager _soundManager;
	
	private void Awake()
	{
		_spriteAnimator = GetComponent<tk2dSpriteAnimator>();
		_soundManager = ObjectPool.soundManager;
		_health = GetComponent<Health>();
		_collider = GetComponent<Collider2D>();
		_health.onKilled += handleOnKilled;
	}
	
	private void OnDestroy()
	{
		_health.onKilled -= handleOnKilled;
	}
	
	public override void Reset()
	{
		base.Reset();
		if (Application.isPlaying)
		{
			_health.Reset();
			_spriteAnimator.Play("Idle", false);
			_collider.enabled = true;
		}
		// Random.Range with ints excludes the maximum, so the angle is 0, 90 or 180 degrees and
		// never 270.
		transform.eulerAngles = new Vector3(0f, 0f, 90f * UnityEngine.Random.Range(0, 3));
	}
	
	private void handleOnKilled(Health health)
	{
		_spriteAnimator.Play("Explode", false);
		_soundManager.PlaySoundEffect(breakSound);
		_collider.enabled = false;
		itemsGenerator.level.safeSpotsGenerator.OnBreakableBlockDestroyed(this);
	}
}
