/*
 * Lets the hero aim a crosshair and pull itself toward it with a whip. Fire button down and up
 * events only set flags, which UpdateOnGround and UpdateInAir consume each frame. While aiming is
 * allowed, the crosshair follows the aim input up to seven units from the hero. A press freezes
 * the crosshair in world space and starts the whip, and on the ground it also gives a small
 * takeoff. While whipping in the air, velocity is pulled toward the crosshair until release, until
 * the hero comes within two units, or until noWhipColliderTrigger fires.
 */
using UnityEngine;
using Holoville.HOTween;

public class WhipMover : HeroMover {
    
    public delegate void StartWhipDelegate();
    public delegate void StopWhipDelegate(bool plop = true);

    public StartWhipDelegate onStartWhip;
    public StopWhipDelegate onStopWhip;

    private readonly float TWEEN_DURATION = 0.1f;
	private readonly float CROSSHAIRDISTANCE = 7.0f;
	private readonly Vector2 WHIPJUMPFORCE = new Vector2(5.0f,5.0f);
	private readonly float WHIPFORCE = 70.0f;
	
	/// <summary>
	/// A world position that stays fixed once aiming stops, while _offset is recomputed from it as
	/// the hero moves.
	/// </summary>
	private Vector2 _crossHairPosition = Vector2.zero;
	
	[HideInInspector]
	public float crossHairSize = 1.0f;
	
	private bool _readyToAim = true;
	private bool _fireButtonPressed = false;
	private bool _fireButtonReleased = false;

	private float _rotationSpeed = 0.0f;
	
	private bool _isFlying = false;
	private bool _isWhipping = false;

    public ColliderTrigger noWhipColliderTrigger;

    public LayerMask whipLayerMask;

	/// <summary>
	/// Crosshair position relative to the hero, smoothed toward the aim while aiming is allowed.
	/// </summary>
	private Vector2 _offset;

    //only one needs to be true
    public bool useFireTrigger = true;
    public bool useAltFireTrigger = true;
    public bool useAutoFireTrigger = false;
	
	public Vector2 crossHairPosition { get { return _crossHairPosition; } }
	public float rotationSpeed { get { return _rotationSpeed; } }

	public bool isFlying { get { return _isFlying; } }
	public bool isWhipping { get { return _isWhipping; } }
	
	void Awake() {
		_controls = GetComponent<Controls>();
        if (useFireTrigger)
        {
            _controls.onButtonDown[(int)ControllerButton.Y] += handlePressedFire;
            _controls.onButtonUp[(int)ControllerButton.Y] += handleReleasedFire;
        }

        if (useAltFireTrigger)
        {
            _controls.onButtonDown[(int)ControllerButton.X] += handlePressedFire;
            _controls.onButtonUp[(int)ControllerButton.X] += handleReleasedFire;
        }

        if (useAutoFireTrigger)
        {
            _controls.onButtonDown[(int)ControllerButton.LBumper] += handlePressedFire;
            _controls.onButtonUp[(int)ControllerButton.LBumper] += handleReleasedFire;
        }
    }
	
	private void handlePressedFire(Controller controller) {
		_fireButtonPressed = true;
	}
	
	private void handleReleasedFire(Controller controller) {
		_fireButtonReleased = true;
	}
	
	public override void Reset() {
		// Passes false to the stop listener, unlike stopWhip, which uses the default of true.
		if (onStopWhip != null)
			onStopWhip(false);

		_isWhipping = false;
		
		_readyToAim = true;
		
		_offset = Vector2.zero;
		// With a zero offset the crosshair sits on the hero.
		_crossHairPosition = (Vector2)transform.position + _offset;
		crossHairSize = 1.0f;
		
		_fireButtonPressed = false;
		_fireButtonReleased = false;

	}

	public override void UpdateOnGround(ref float onGroundVelocity) {
		_isFlying = false;
		if (_fireButtonReleased) {
			_fireButtonReleased = false;
			_readyToAim = true;
		}
		
		if (_fireButtonPressed) {
			_fireButtonPressed = false;
			_readyToAim = false;
			
			// Killing tweens on this object first keeps a running size tween from fighting the new
			// one.
			HOTween.Kill(this);
			HOTween.To(this, TWEEN_DURATION, new TweenParms().Prop("crossHairSize", 0.75f).Ease(EaseType.EaseOutQuad));

			// No takeoff or whip starts while noWhipColliderTrigger is triggered, yet aiming stays
			// locked until release.
			if (onTakeOff != null && !noWhipColliderTrigger.isTriggered) {
				// A small hop along the aim; e.g. aim (0.6,0.8) gives (3,4).
				onTakeOff(Vector2.Scale(WHIPJUMPFORCE, _controls.aimDirection), true, 0.25f);
				startWhip();
			}
			
			_offset = _crossHairPosition - (Vector2)transform.position;
		}
		else {
			// Without a press, any whip ends on each ground frame.
			stopWhip();
			updateCrossHair();
		}
	}
	
	private void updateCrossHair() {
		if (_readyToAim) {
			float aimForce = _controls.aimForce * CROSSHAIRDISTANCE;
			
			// The Lerp factor of 25 times frame time closes part of the gap each frame; e.g. at
			// 0.02 seconds it covers half. Frames of 0.04 seconds or longer snap straight to the
			// target, because Lerp clamps the factor.
			_offset = Vector2.Lerp(_offset, _controls.aimDirection * aimForce, Time.deltaTime * 25.0f);
			_crossHairPosition = (Vector2)transform.position + _offset;
			
			// Restarts the size tween on every aiming frame, heading back to 1.
			HOTween.Kill(this);
			HOTween.To(this, TWEEN_DURATION, new TweenParms().Prop("crossHairSize", 1.0f).Ease(EaseType.EaseOutQuad));
		}
		else {
			// When locked, the offset follows the frozen world position.
			_offset = _crossHairPosition - (Vector2)transform.position;
		}
	}
	
	public override void UpdateInAir(ref Vector2 inAirVelocity, ref Vector2 airControlVelocity) {
		if (_fireButtonReleased) {
			_fireButtonReleased = false;
			_readyToAim = true;
			
			stopWhip();
		}

		if (_fireButtonPressed) {
			_fireButtonPressed = false;
			_fireButtonPressed = false;
			
			startWhip();
			_readyToAim = false;
		}
		
		// Within two units of the crosshair the whip ends, even in the same frame a press started
		// it.
		if (Vector2.Distance((Vector2)transform.position, _crossHairPosition) < 2.0f) {
			stopWhip();
		}
		
        if (_isWhipping)
        {
            if (!noWhipColliderTrigger.isTriggered)
            {
                // The pull adds 70 units per second of velocity each second toward the crosshair,
                // at any distance, because the direction is normalized.
                inAirVelocity += WHIPFORCE * ((_crossHairPosition - (Vector2)transform.position).normalized) * Time.deltaTime;
            }
            else
            {
                stopWhip();
            }

            _offset = _crossHairPosition - (Vector2)transform.position;
        }
        else
        {
            updateCrossHair();
        }
    }
	
	private void startWhip() {
		// The guard keeps onStartWhip from firing again on repeated presses.
		if (!_isWhipping) {
			if (onStartWhip != null)
				onStartWhip();
			
			_isWhipping = true;
			_isFlying = true;
			// Spin comes from the horizontal distance to the crosshair; e.g. a crosshair 3 units
			// to the right gives -210.
			_rotationSpeed = (((_crossHairPosition - (Vector2)transform.position).x * -WHIPFORCE));
		}
	}
	
	private void stopWhip() {
		if (_isWhipping) {
			if (onStopWhip != null)
				onStopWhip();

			_isWhipping = false;
		}
	}
}
