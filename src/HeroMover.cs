using UnityEngine;

/// <summary>
/// Base of the parts that move a hero. Hero collects them with GetComponents, runs them in ascending
/// moveIndex order on every physics step (UpdateOnGround on the ground, UpdateInAir in the air,
/// UpdateEnteringPortal while pulled into a portal) and listens to onTakeOff and onLand. The
/// velocities passed by ref are in the hero's own rotated frame; Hero applies them to its rigidbody.
/// </summary>
public class HeroMover : MonoBehaviour
{
	public delegate void TakeOffDelegate(Vector2 takeOffVelocity, bool resetVelocity, float preventLandTimeOut);
	public delegate void LandDelegate();

	// Fields rather than events, so the movers themselves can invoke them.
	public TakeOffDelegate onTakeOff;
	public LandDelegate onLand;

	protected Controls _controls;

	/// <summary>
	/// Lower indexes run first; each mover gets the velocity as changed by the movers before it.
	/// </summary>
	public virtual int moveIndex
	{
		get { return 0; }
	}

	private void Awake()
	{
		_controls = GetComponent<Controls>();
		awake();
	}

	protected virtual void awake()
	{
	}

	public virtual void UpdateOnGround(ref float onGroundVelocity)
	{
	}

	public virtual void UpdateInAir(ref Vector2 inAirVelocity, ref Vector2 airControlVelocity)
	{
	}

	public virtual void UpdateEnteringPortal()
	{
	}

	/// <summary>
	/// Called by Hero when it is reset or respawned (the engine never calls it).
	/// </summary>
	public virtual void Reset()
	{
	}
}
