/*
 * Launches the hero opposite the aim direction when a fire button is pressed, then grants fading
 * steering in the air. Presses only set a flag, which both update methods check each frame. A shot
 * fires if the hero has touched ground since the last shot or is in a gravity field. It calls
 * onTakeOff with SHOTGUNFORCE scaled by the reversed aim and notifies beamMover and onShoot.
 * Steering then starts at full power, and UpdateInAir lowers it over three seconds.
 */
using UnityEngine;

public class ShotgunMover : HeroMover {
    
    public delegate void OnShootDelegate(Vector2 aimDirection);
    public event OnShootDelegate onShoot;

    private readonly Vector2 SHOTGUNFORCE = new Vector2(23.0f,23.0f);
	private readonly Vector2 STEERINGFORCE = new Vector2(10.0f,2.0f);
	private readonly float STEERINGDAMPTIME = 3.0f;

    private float _steeringPower = 0.0f;
	
	private bool _fireButtonPressed = false;
	private bool _isFlying = false;
	private bool _isInGravityField = false;
	/// <summary>
	/// Set by every ground frame and cleared by a shot, so the hero gets one shot per landing
	/// unless inside a gravity field.
	/// </summary>
	private bool _readyToFire = false;

    //only one needs to be true
    public bool useFireTrigger = true;

    public bool useAltFireTrigger = true;

    public bool useAutoFireTrigger = false;

    public BeamMover beamMover;
	
	public override int moveIndex { get { return 51; } }
	
	public bool isFlying { get { return _isFlying; } }
	public bool isInGravityField { set { _isInGravityField = value; } }
	
	void Awake() {
		_controls = GetComponent<Controls>();
        if (useFireTrigger)
            _controls.onButtonDown[(int)ControllerButton.Y] += handlePressedFire;

        if (useAltFireTrigger)
            _controls.onButtonDown[(int)ControllerButton.X] += handlePressedFire;

        if (useAutoFireTrigger)
            _controls.onButtonDown[(int)ControllerButton.LBumper] += handlePressedFire;//Auto trigger

        Reset();
	}
	
	private void handlePressedFire(Controller controller) {
		_fireButtonPressed = true;
	}
	
	private void checkFireButtonPressed() {
		if (_fireButtonPressed) {
			_fireButtonPressed = false;
			
			if (_readyToFire || _isInGravityField) {
				if (onTakeOff != null) {
					// The force points opposite the aim; e.g. aim (1,0) gives (-23,0).
					onTakeOff(Vector2.Scale(SHOTGUNFORCE, -_controls.aimDirection), true, 0.25f);
                    if (beamMover != null)
                        beamMover.ShotgunDrownOut();
                    if (onShoot != null)
                        onShoot(-_controls.aimDirection);
				}
				
				// Steering and readiness change even when onTakeOff has no listener.
				_steeringPower = 1.0f;
				_isFlying = true;
				_readyToFire = false;
			}
		}
	}
	
	public override void UpdateOnGround(ref float onGroundVelocity) {
		_steeringPower = 0.0f;
		_readyToFire = true;
		_isFlying = false;
		checkFireButtonPressed();
	}
	
	public override void UpdateInAir(ref Vector2 inAirVelocity, ref Vector2 airControlVelocity) {
		checkFireButtonPressed();
		
		if (_steeringPower > 0.0f) {
			// Power falls by one third per second, so full steering fades out after three seconds.
			_steeringPower -= Time.deltaTime * (1.0f/STEERINGDAMPTIME);
			// Steering adds to air velocity, weighted per axis by STEERINGFORCE, so horizontal
			// input counts five times as much as vertical.
			inAirVelocity += Time.deltaTime * _steeringPower * Vector2.Scale(STEERINGFORCE, _controls.moveForce * _controls.moveDirection);
		}
	}
	
	/// <summary>
	/// Awake calls this, so the hero cannot fire until first grounded unless it is in a gravity
	/// field.
	/// </summary>
	public override void Reset() {
		_steeringPower = 0.0f;
		_fireButtonPressed = false;
		_isFlying = false;
		_isInGravityField = false;
		_readyToFire = false;
	}
}
