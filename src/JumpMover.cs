/*
 * Turns jump requests into takeoff calls for the hero. Button presses and Jump() only set a
 * pending flag, and the per-frame UpdateOnGround or UpdateInAir consumes it by calling onTakeOff
 * with the scaled JUMPFORCE. On the ground, holding the vertical move input for more than a
 * quarter second also fires a zero-force takeoff. In the air, one normal jump is still allowed
 * while falling within the window after leaving ground. Further presses spend air jumps up to
 * numMaxDoubleJumps, and every ground frame refills them.
 */
using UnityEngine;

public class JumpMover : HeroMover {
	
	private bool _jumpButtonPressed = false;
	
	private bool _allowJumping = true;
	public bool isFrogJumpMover;
	/// <summary>
	/// Each takeoff scales this by jumpForceMultiplier and the jump speed; e.g. multiplier 1.5 and
	/// speed 2 give an upward force of 27.
	/// </summary>
	private readonly Vector2 JUMPFORCE = new Vector2(0.0f,9.0f);
    private float _timeAfterLeavingGround = 0.0f;
	/// <summary>
	/// _timeAfterLeavingGround stops growing once it passes this limit.
	/// </summary>
	private readonly float TIMETOJUMPAFTERLEAVINGGROUND = 10.2f;

	/// <summary>
	/// Set once a takeoff has happened since the last grounding or AllowAirJump(true); it blocks
	/// the falling jump in UpdateInAir.
	/// </summary>
	private bool _hasJumped = false;

	private float _verMoveTime = 0f;

    public float numMaxDoubleJumps = 0;
    /// <summary>
    /// Counts air jumps used and is compared with numMaxDoubleJumps, so with the default of 0 only
    /// the falling jump is possible in the air.
    /// </summary>
    private float _numDoubleJumps = 0;

	public float jumpForceMultiplier = 1.0f;
    private float _jumpSpeed = 1.0f;

	public bool useJumpTrigger = true;
	public bool useAltFireTrigger = false;


    private BeamMover _beamMover;
    private Hero _hero;

    public bool allowJumping { 
		set { 
			_allowJumping = value;
		}
	}

    public override int moveIndex { get { return 50; } }

	void Awake() {
		_controls = GetComponent<Controls>();
		
		if (useJumpTrigger)
			_controls.onButtonDown[(int)ControllerButton.A] += handleJump;

		if (useAltFireTrigger)
			_controls.onButtonDown[(int)ControllerButton.X] += handleJump;
        
        _beamMover = GetComponent<BeamMover>();
        _hero = GetComponent<Hero>();
	}

	private void handleJump(Controller controller) {
        // Button presses always use full speed, replacing any speed set earlier by Jump().
        _jumpSpeed = 1.0f;
        _jumpButtonPressed = true;
	}

    //Double jump
    public void AllowAirJump(bool allow = true)
    {
        // Passing true reopens the falling jump by clearing the timer and _hasJumped; passing
        // false marks a jump as used, so only air jumps remain.
        if (allow)
        {
            _timeAfterLeavingGround = 0.0f;
            _hasJumped = false;

            if (_beamMover != null)
                _beamMover.ResetFiring();
        }
        else
        {
            _hasJumped = true;
        }
    }

	public void Jump(float jumpSpeed = 1.0f)
	{
		_jumpButtonPressed = true;
		_jumpSpeed = jumpSpeed;
	}

	public override void UpdateOnGround(ref float onGroundVelocity) {
		_timeAfterLeavingGround = 0.0f;
   		_hasJumped = false;
		
		if (_jumpButtonPressed) {
			// The request is consumed even when jumping is disallowed or has no listener, so it
			// does not carry over into the air.
			_jumpButtonPressed = false;
			
			if (_allowJumping && onTakeOff != null) {
				onTakeOff(jumpForceMultiplier * JUMPFORCE * _jumpSpeed, false, (0.25f * _jumpSpeed));
                _hasJumped = true;
			}
		}

		// Needs move force, vertical input above 0.5 and a nonzero rounded horizontal rotation
		// held for over 0.25 seconds; dropping any of them restarts the count.
		if (_controls.moveForce > 0 && _controls.verMoveDirection > 0.5f && Mathf.RoundToInt(_controls.horMoveRotation) != 0)
		{
			_verMoveTime += Time.deltaTime;
			if (_verMoveTime > 0.25f)
			{
				_verMoveTime = 0.0f;

				_jumpButtonPressed = false;
				
				if (_allowJumping && onTakeOff != null) {
					onTakeOff(Vector2.zero, false, (0.25f * _jumpSpeed));
					_numDoubleJumps = 0;
                    _hasJumped = true;
                }
			}
		}
		else
		{
			_verMoveTime = 0.0f;
		}

        //reset double jumps if grounded
        _numDoubleJumps = 0;

        base.UpdateOnGround(ref onGroundVelocity);
    }
	
	public override void UpdateInAir(ref Vector2 inAirVelocity, ref Vector2 airControlVelocity) {
        if (_timeAfterLeavingGround <= TIMETOJUMPAFTERLEAVINGGROUND)
        {
            _timeAfterLeavingGround += Time.deltaTime;
        }

		if (_jumpButtonPressed) {
			_jumpButtonPressed = false;

			// A press just after walking off an edge gets the normal takeoff rather than an air
			// jump, provided no jump was taken since grounding.
			if (_hero.isFalling && !_hasJumped && _timeAfterLeavingGround < TIMETOJUMPAFTERLEAVINGGROUND)
			{
				onTakeOff(jumpForceMultiplier * JUMPFORCE * _jumpSpeed, false, (0.25f * _jumpSpeed));
                _hasJumped = true;
				_numDoubleJumps = 0;
            }
			else if (_numDoubleJumps < numMaxDoubleJumps)
			{
				// Otherwise each press spends one air jump and passes true as the second takeoff
				// argument; e.g. numMaxDoubleJumps 2 allows two presses before landing.
				onTakeOff(jumpForceMultiplier * JUMPFORCE * _jumpSpeed, true, (0.25f * _jumpSpeed));
				_numDoubleJumps += 1;
                _hasJumped = true;
            }
		}
	}

}
