/*
 * A hero driven by a whip mover, whose aim and whip state it exposes. Gravity is off while
 * whipping, flying comes from the mover, and getting up starts only through PlayWhipGetUpAnimation
 * because getUp does nothing.
 */
using UnityEngine;

public class WhipHero : Hero
{
	protected override float GETUPTIME
	{
		get
		{
			// 266 / 60 is about 4.43 seconds.
			return 266f / 60f;
		}
	}
	
	private WhipMover _whipMover;
	
	public float rotationSpeed
	{
		get
		{
			return _whipMover.rotationSpeed;
		}
	}
	
	public Vector2 crossHairPosition
	{
		get
		{
			return _whipMover.crossHairPosition;
		}
	}
	
	public float crossHairSize
	{
		get
		{
			return _whipMover.crossHairSize;
		}
	}
	
	public bool isWhipping
	{
		get
		{
			return _whipMover.isWhipping;
		}
	}
	
	protected override void awake()
	{
		_whipMover = GetComponent<WhipMover>();
	}
	
	protected override void fixedUpdate()
	{
		// Set before the base step so that step's gravity matches the current whip state.
		_gravityMover.isEnabled = !_whipMover.isWhipping;
		base.fixedUpdate();
		
		_isFlying = _whipMover.isFlying;
	}
	
	public void PlayWhipGetUpAnimation()
	{
		_isGettingUp = true;
	}
	
	protected override void getUp()
	{
	}
}
