using UnityEngine;

/// <summary>
/// Pulls the hero down in its own rotated frame while it is in the air. Hero owns the rigidbody's
/// velocity and sets it on every physics step, so the engine's own gravity is switched off on the
/// rigidbody; it would otherwise be counted twice.
/// </summary>
public class GravityMover : HeroMover
{
	/// <summary>
	/// Units per second squared.
	/// </summary>
	private readonly float GRAVITY = 20.0f;

	private bool _isEnabled = true;

	/// <summary>
	/// Reset leaves it alone, so a hero that flies (JetHero) or is carried keeps it off.
	/// </summary>
	public bool isEnabled
	{
		get { return _isEnabled; }
		set { _isEnabled = value; }
	}

	protected override void awake()
	{
		if (rigidbody2D != null)
		{
			rigidbody2D.gravityScale = 0f;
		}
	}

	public override void UpdateInAir(ref Vector2 inAirVelocity, ref Vector2 airControlVelocity)
	{
		if (_isEnabled)
		{
			inAirVelocity.y -= GRAVITY * Time.deltaTime;
		}
	}
}
