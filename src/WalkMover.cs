/*
 * Computes the hero's horizontal ground speed each frame and adds it to the shared
 * onGroundVelocity. It keeps its own velocity between frames and steers it toward a target that
 * depends on the hero's state. Rolling pushes toward ±50. Walking targets move force times
 * direction times a speed chosen by the water, fire or acid, fat or normal state. Wall triggers on
 * either side zero the velocity when it points into them. SetGroundVelocity and
 * ResetOnGroundVelocity let other code overwrite the stored value, and air frames only clear the
 * walking flag.
 */
using UnityEngine;

public class WalkMover : HeroMover //horizontal
{
    private readonly float MOVESPEED = 4.0f;
	private readonly float MOVEACCELERATION = 16.0f;
	private readonly float ROLLMOVEACCELERATION = 20.0f;
	private readonly float ROLLMOVEDECELERATION = 20.0f;
	private readonly float MINROLLMOVESPEED = 10.0f;
	private readonly float ROLLMOVEDRAG = 5.0f;
	private readonly float MAXROLLMOVESPEED = 50.0f;
	private readonly float FATMOVESPEED = 2.0f;
	private readonly float UNDERWATERMOVESPEED = 2.0f;
	private readonly float ONFIREMOVESPEED = 7.0f;
	private readonly float ONFIREACCELERATION = 30.0f;

    public ColliderTrigger waterColliderTrigger;
	public ColliderTrigger leftColliderTrigger;
	public ColliderTrigger rightColliderTrigger;

    public Collider2D fire;

    private bool _isEnabled = true;
	/// <summary>
	/// When SetGroundVelocity sets this, the walking caps are skipped, though input still moves the
	/// value at the usual acceleration; it stays set until the next call.
	/// </summary>
	private bool _unlimitedSpeed = false;
	private bool _isWalking = false;
	
	private Hero _hero;
	
	/// <summary>
	/// Persists across frames, so each frame's input moves it gradually rather than replacing it.
	/// </summary>
	private float _localOnGroundVelocity = 0.0f;
	private float _oldHorMoveDirection = 0.0f;
	
	public bool isWalking { get { return _isWalking; } }

    public override int moveIndex { get { return 10; } }
    
    public bool isEnabled { set { _isEnabled = value; } }
    
    protected override void awake() {
		_hero = GetComponent<Hero>();
	}

	public override void Reset()
	{
		ResetOnGroundVelocity();
	}

	public void ResetOnGroundVelocity()
	{
		_localOnGroundVelocity = 0;
	}

	public void SetGroundVelocity(float onGroundVelocity, bool unlimitedSpeed = false)
	{
		_unlimitedSpeed = unlimitedSpeed;
		_localOnGroundVelocity = onGroundVelocity;
	}

	public override void UpdateOnGround(ref float onGroundVelocity) {
		if (_isEnabled) {
			float moveForce = _controls.moveForce;
			float horMoveDirection = _controls.horMoveDirection;
			
			// While rolling, velocity moves toward ±50 at 20 per second; with no roll direction it
			// only drags toward zero at low speed.
			if (_hero.isRolling) {
				_isWalking = false;
				if (_hero.rollDirection == Hero.RollDirection.Left) {
					if (_localOnGroundVelocity > 0)
						_localOnGroundVelocity = Mathf.MoveTowards(_localOnGroundVelocity, -MAXROLLMOVESPEED, ROLLMOVEDECELERATION * Time.deltaTime);
					else
						_localOnGroundVelocity = Mathf.MoveTowards(_localOnGroundVelocity, -MAXROLLMOVESPEED, ROLLMOVEACCELERATION * Time.deltaTime);
				}
				else if (_hero.rollDirection == Hero.RollDirection.Right) {
					if (_localOnGroundVelocity < 0)
						_localOnGroundVelocity = Mathf.MoveTowards(_localOnGroundVelocity, MAXROLLMOVESPEED, ROLLMOVEDECELERATION * Time.deltaTime);
					else
						_localOnGroundVelocity = Mathf.MoveTowards(_localOnGroundVelocity, MAXROLLMOVESPEED, ROLLMOVEACCELERATION * Time.deltaTime);
				}
				else if (Mathf.Abs(_localOnGroundVelocity) < MINROLLMOVESPEED) {
					_localOnGroundVelocity = Mathf.MoveTowards(_localOnGroundVelocity, 0, ROLLMOVEDRAG * Time.deltaTime);
				}
				
				// Also keeps values set from outside within the roll range.
				_localOnGroundVelocity = Mathf.Clamp(_localOnGroundVelocity, -MAXROLLMOVESPEED, MAXROLLMOVESPEED);
			}
			else {
				if (!_unlimitedSpeed) {
					// The clamp runs before acceleration, so a fast roll or set velocity drops at
					// once to 4 (or 7 on fire or acid) when normal walking resumes.
					if (_hero.isOnFire || _hero.isOnAcid)
						_localOnGroundVelocity = Mathf.Clamp(_localOnGroundVelocity, -ONFIREMOVESPEED, ONFIREMOVESPEED);
					else
						_localOnGroundVelocity = Mathf.Clamp(_localOnGroundVelocity, -MOVESPEED, MOVESPEED);
				}

				_isWalking = moveForce > 0;
				
				if (_isWalking) {
					// Velocity restarts when the input direction crosses or touches zero; e.g. -1
					// to 1 or 0 to 1 restarts from 0, while 1 to 1 keeps building.
					if ((_oldHorMoveDirection <= 0 && horMoveDirection >= 0) || (_oldHorMoveDirection >= 0 && horMoveDirection <= 0)) {
						_localOnGroundVelocity = 0;
					}

					if (waterColliderTrigger.isTriggered) {
						// Water targets 2 units per second scaled by input and still approaches it
						// at 16 per second.
						_localOnGroundVelocity = Mathf.MoveTowards(_localOnGroundVelocity, (moveForce * horMoveDirection * UNDERWATERMOVESPEED), (MOVEACCELERATION * Time.deltaTime));
					}
					else if (_hero.isOnFire || _hero.isOnAcid) {
						// Fire or acid raises both the target to 7 and the rate to 30 per second;
						// e.g. full input right reaches 7 from 0 in about 0.23 seconds.
						_localOnGroundVelocity = Mathf.MoveTowards(_localOnGroundVelocity, (moveForce * horMoveDirection * ONFIREMOVESPEED), (ONFIREACCELERATION * Time.deltaTime));
					}
					else if (_hero.isFat) {
						_localOnGroundVelocity = Mathf.MoveTowards(_localOnGroundVelocity, (moveForce * horMoveDirection * FATMOVESPEED), (MOVEACCELERATION * Time.deltaTime));
					}
					else {
						_localOnGroundVelocity = Mathf.MoveTowards(_localOnGroundVelocity, (moveForce * horMoveDirection * MOVESPEED), (MOVEACCELERATION * Time.deltaTime));
					}
				}
				else {
					_localOnGroundVelocity = Mathf.MoveTowards(_localOnGroundVelocity, 0.0f, (MOVEACCELERATION * Time.deltaTime));
				}
			}
			
			// Stored only when enabled, so the direction check compares against the last enabled
			// frame.
			_oldHorMoveDirection = horMoveDirection;
		}

        // These checks run even when movement is disabled, in which case the stored velocity is
        // otherwise added unchanged.
        if (leftColliderTrigger != null && leftColliderTrigger.isTriggered && _localOnGroundVelocity < 0) {
			_localOnGroundVelocity = 0.0f;
		}
		else if (rightColliderTrigger != null && rightColliderTrigger.isTriggered && _localOnGroundVelocity > 0) {
			_localOnGroundVelocity = 0.0f;
		}

        // Adds rather than assigns, so other movers' contributions to the shared value are kept.
        onGroundVelocity += _localOnGroundVelocity;
    }
	
	public override void UpdateInAir(ref Vector2 inAirVelocity, ref Vector2 airControlVelocity) {
		// Air frames leave the stored velocity untouched, so ground speed resumes on landing.
		_isWalking = false;
	}
}
