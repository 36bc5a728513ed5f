using UnityEngine;

/// <summary>
/// The beam gun's part in moving the hero. The beam fires while the fire button is held and
/// beaming is allowed; in the air it pushes the hero against the aim, with a force that drains
/// while firing and comes back on the ground or through ResetFiring. A shotgun blast drowns the
/// beam out for a moment, so the blast's recoil is not cancelled by it.
/// </summary>
public class BeamMover : HeroMover
{
	/// <summary>
	/// Push in units per second squared at full beam force.
	/// </summary>
	private readonly float BEAMPUSH = 24.0f;
	/// <summary>
	/// Seconds of firing in the air that drain the beam force from 1 to 0.
	/// </summary>
	private readonly float BEAMFORCEDRAINTIME = 2.0f;
	private readonly float SHOTGUNDROWNOUTTIME = 0.5f;

	private Hero _hero;
	private bool _isEnabled = true;
	private bool _allowBeaming = true;
	private float _beamForce = 1.0f;
	private float _drownOutTime = 0.0f;

	public override int moveIndex { get { return 30; } }

	public bool isEnabled
	{
		get { return _isEnabled; }
		set { _isEnabled = value; }
	}

	public bool allowBeaming
	{
		get { return _allowBeaming; }
		set { _allowBeaming = value; }
	}

	public bool isFiring
	{
		get
		{
			return _isEnabled && _allowBeaming && _drownOutTime <= 0f && _controls.isPressed[(int)Controls.Button.Fire];
		}
	}

	/// <summary>
	/// The share (0 to 1) of the full push the beam gives now.
	/// </summary>
	public float beamForce
	{
		get { return _beamForce; }
	}

	protected override void awake()
	{
		_hero = GetComponent<Hero>();
	}

	public void ResetFiring()
	{
		_beamForce = 1.0f;
		_drownOutTime = 0.0f;
	}

	public void ShotgunDrownOut()
	{
		_drownOutTime = SHOTGUNDROWNOUTTIME;
	}

	public override void UpdateOnGround(ref float onGroundVelocity)
	{
		updateDrownOut();
		_beamForce = 1.0f;
	}

	public override void UpdateInAir(ref Vector2 inAirVelocity, ref Vector2 airControlVelocity)
	{
		updateDrownOut();

		if (isFiring)
		{
			// Aiming straight down at full force gives (0, 24) per second, a little more than
			// gravity, so the hero hovers up for a moment and then sinks as the force drains.
			inAirVelocity -= _hero.aimDirection.normalized * (BEAMPUSH * _beamForce * Time.deltaTime);
			_beamForce = Mathf.MoveTowards(_beamForce, 0f, Time.deltaTime / BEAMFORCEDRAINTIME);
		}
	}

	public override void Reset()
	{
		ResetFiring();
	}

	private void updateDrownOut()
	{
		if (_drownOutTime > 0f)
		{
			_drownOutTime -= Time.deltaTime;
		}
	}
}
