/*
 * A hero driven by a shotgun mover. It re-raises the mover's shoot event as its own, and after
 * each physics step it takes its flying state from the mover and passes the gravity-field state
 * back to it. It gets up in 0.375 seconds.
 */
using UnityEngine;

[RequireComponent (typeof (ShotgunMover))]
public class ShotGunHero : Hero
{
	public delegate void OnShootDelegate(Vector2 aimDirection);
	public event OnShootDelegate onShoot;
	
	protected override float GETUPTIME
	{
		get
		{
			return 0.375f;
		}
	}
	
	private ShotgunMover _shotgunMover;
	
	protected override void awake()
	{
		_shotgunMover = GetComponent<ShotgunMover>();
		_shotgunMover.onShoot += handleonShoot;
	}
	
	private void handleonShoot(Vector2 aimDirection)
	{
		// Skipped when nothing is subscribed.
		if (onShoot != null)
		{
			onShoot(aimDirection);
		}
	}
	
	protected override void fixedUpdate()
	{
		base.fixedUpdate();
		
		_isFlying = _shotgunMover.isFlying;
		_shotgunMover.isInGravityField = _isInGravityField;
	}
}
