using UnityEngine;

/// <summary>
/// The frog hero's whip: a WhipMover that also reports each whip it starts, and lands the frog when
/// its feet trigger (which FrogHero holds out ahead of it while airborne) touches land, so it can
/// land on walls and ceilings too.
/// </summary>
public class FrogWhipMover : WhipMover
{
	public delegate void WhipDelegate();
	public event WhipDelegate onWhip;

	private FrogHero _frogHero;
	private ColliderTrigger _frogFeetColliderTrigger;

	// WhipMover's own Awake binds the controls, so this hooks up in Start.
	private void Start()
	{
		_frogHero = GetComponent<FrogHero>();
		if (_frogHero != null && _frogHero.frogFeetColliderTrigger != null)
		{
			_frogFeetColliderTrigger = _frogHero.frogFeetColliderTrigger;
			_frogFeetColliderTrigger.onTrigger += handleFrogFeetTrigger;
		}
	}

	private void OnDestroy()
	{
		if (_frogFeetColliderTrigger != null)
		{
			_frogFeetColliderTrigger.onTrigger -= handleFrogFeetTrigger;
		}
	}

	/// <summary>
	/// The feet trigger only reports while it is enabled, which FrogHero allows in the air once the
	/// take-off's landing block has run out; it stays enabled on landing, so contacts on the ground
	/// are left out.
	/// </summary>
	private void handleFrogFeetTrigger(Collider2D otherCollider)
	{
		if (!_frogHero.isGrounded && onLand != null)
		{
			onLand();
		}
	}

	public override void UpdateOnGround(ref float onGroundVelocity)
	{
		bool wasWhipping = isWhipping;
		base.UpdateOnGround(ref onGroundVelocity);
		checkWhipStarted(wasWhipping);
	}

	public override void UpdateInAir(ref Vector2 inAirVelocity, ref Vector2 airControlVelocity)
	{
		bool wasWhipping = isWhipping;
		base.UpdateInAir(ref inAirVelocity, ref airControlVelocity);
		checkWhipStarted(wasWhipping);
	}

	private void checkWhipStarted(bool wasWhipping)
	{
		if (!wasWhipping && isWhipping && onWhip != null)
		{
			onWhip();
		}
	}
}
