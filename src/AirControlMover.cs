using UnityEngine;

/// <summary>
/// Steers the hero in the air. The air control velocity moves toward the horizontal input of the
/// controls plus a goal velocity that an AI driver sets (EvilYouBoss, JetHeroBoss). The input only
/// adds what the in-air velocity lacks, so jumping off at walking speed is not sped up further.
/// </summary>
public class AirControlMover : HeroMover
{
	private readonly float AIRMOVESPEED = 4.0f;
	private readonly float AIRMOVEACCELERATION = 16.0f;

	private bool _isEnabled = true;
	private Vector2 _goalAirControlVelocity = Vector2.zero;

	public override int moveIndex { get { return 20; } }

	/// <summary>
	/// Reset leaves it alone, so a carried hero stays without air control.
	/// </summary>
	public bool isEnabled
	{
		get { return _isEnabled; }
		set { _isEnabled = value; }
	}

	public void SetGoalAirControlVelocity(Vector2 goalAirControlVelocity)
	{
		_goalAirControlVelocity = goalAirControlVelocity;
	}

	public override void UpdateInAir(ref Vector2 inAirVelocity, ref Vector2 airControlVelocity)
	{
		if (!_isEnabled)
		{
			return;
		}

		float inputVelocity = _controls.moveForce * _controls.horMoveDirection * AIRMOVESPEED;
		// Only the part of the input speed the in-air velocity doesn't already give in that
		// direction is asked for: in-air x 3 with full input right (4) asks for 1.
		if (inputVelocity > 0f && inAirVelocity.x > 0f)
		{
			inputVelocity = Mathf.Max(0f, inputVelocity - inAirVelocity.x);
		}
		else if (inputVelocity < 0f && inAirVelocity.x < 0f)
		{
			inputVelocity = Mathf.Min(0f, inputVelocity - inAirVelocity.x);
		}

		Vector2 goal = new Vector2(inputVelocity, 0f) + _goalAirControlVelocity;
		airControlVelocity = Vector2.MoveTowards(airControlVelocity, goal, AIRMOVEACCELERATION * Time.deltaTime);
	}

	public override void Reset()
	{
		_goalAirControlVelocity = Vector2.zero;
	}
}
