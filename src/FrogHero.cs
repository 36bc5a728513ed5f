/*
 * Keeps the frog's body tilted to match the land it stands on or is flying toward. Each physics
 * step while grounded, it casts a one-unit ray below the frog and turns the frog to follow the hit
 * surface's normal. It casts the ray twice because the first turn changes the ray's direction.
 * While airborne, it points the feet trigger along the velocity and tilts toward any land within
 * one unit ahead, or returns upright if none is found. A whip from FrogWhipMover marks the hero as
 * flying. takeOff sets a one-step flag that skips the airborne alignment.
 */
using UnityEngine;

public class FrogHero : Hero 
{
    public ColliderTrigger frogFeetColliderTrigger;
    public LayerMask landLayerMask;

    private FrogWhipMover _whipMover;
    private bool _takeOffFrog;

    protected override float GETUPTIME    { get { return 4.433333f; } }

    protected override void awake()
    {
        _whipMover = GetComponent<FrogWhipMover>();
        // Removed in onDestroy with a new delegate instance; this works because C# delegate
        // removal matches on target and method, not on instance.
        _whipMover.onWhip += new FrogWhipMover.WhipDelegate(handleOnWhip);
        _controls.clampMode = Controls.clampType.NORMALIZED;
    }

    public Vector2 crossHairPosition
    {
        get { return _whipMover.crossHairPosition; }
    }

    public bool isWhipping
    {
        get { return _whipMover.isWhipping; }
    }

    protected override void fixedUpdate()
    {
        // Handed to the controls before the base step so it sees this step's tilt rather than the
        // previous one.
        _controls.horMoveRotation = transform.eulerAngles.z;

        base.fixedUpdate();

        if (isGrounded)
        {
            // Adds 270 to the frog's own z angle so the ray follows the frog's tilt instead of
            // world down, reaching at most one unit onto landLayerMask only.
            Ray2D downwardFacingRay = new Ray2D(transform.position, MathLap.AngleInDegreesToRotationVec2(transform.eulerAngles.z + 270));
            RaycastHit2D downwardFacingHit = Physics2D.Raycast(downwardFacingRay.origin, downwardFacingRay.direction, 1f, landLayerMask.value);

            if (downwardFacingHit.collider != null)
            {
                // The normal turned by 90 degrees runs along the surface, and its angle becomes
                // the frog's z rotation.
                transform.localEulerAngles = new Vector3(0, 0, MathLap.RotationVec2ToAngleInDegrees(MathLap.RotateVec2(downwardFacingHit.normal, 90f)));

                // since frog sprite is a bit deformed, this isnt going to be accurate on first frame. 2nd frame should be.
                Ray2D secondRay = new Ray2D(transform.position, MathLap.AngleInDegreesToRotationVec2(transform.eulerAngles.z + 270));
                RaycastHit2D secondHit = Physics2D.Raycast(secondRay.origin, secondRay.direction, 1f, landLayerMask.value);

                if (secondHit.collider != null)
                {
                    // Refines the angle from the second ray's hit, which was cast using the
                    // rotation set just above.
                    transform.eulerAngles = new Vector3(0, 0, MathLap.RotationVec2ToAngleInDegrees(MathLap.RotateVec2(secondHit.normal, 90f)));
                    Debug.DrawRay(transform.position, MathLap.AngleInDegreesToRotationVec2(transform.eulerAngles.z - 90), Color.blue, 0.1f);
                }
            }
        }
        else
        {
            if (!_isEnteringPortal)
            {
                // Set by takeOff, this skips airborne alignment for exactly one fixed step after
                // launch and then clears itself.
                if (_takeOffFrog)
                {
                    _takeOffFrog = false;
                }
                else
                {
                    // The velocity is turned by the frog's current z angle to get a local
                    // direction for the feet trigger.
                    Vector2 frogFeetPosition = MathLap.RotateVec2(rigidbody2D.velocity, transform.localEulerAngles.z);
                    // isGrounded is already false in this branch, so in practice only an unexpired
                    // _preventLandTimeOut keeps the trigger off.
                    frogFeetColliderTrigger.enabled = !isGrounded && _preventLandTimeOut <= 0;
                    // Places the trigger one unit out along that direction. A zero velocity
                    // normalizes to zero, which leaves the trigger at the frog's centre.
                    frogFeetColliderTrigger.transform.localPosition = frogFeetPosition.normalized * 1f;

                    // Looks one unit along the direction of travel so the frog tilts to meet land
                    // before touching it.
                    Ray2D downwardFacingRay = new Ray2D(transform.position, rigidbody2D.velocity.normalized);
                    RaycastHit2D downwardFacingHit = Physics2D.Raycast(downwardFacingRay.origin, downwardFacingRay.direction, 1f, landLayerMask.value);

                    if (downwardFacingHit.collider != null)
                    {
                        DebugDraw2D.Rect(downwardFacingHit.point.x, downwardFacingHit.point.y, 0.2f, 0.2f, Color.yellow, 0);
                        Debug.DrawRay(downwardFacingHit.point, downwardFacingHit.normal * .5f, Color.yellow, 0);
                        transform.localEulerAngles = new Vector3(0, 0, MathLap.RotationVec2ToAngleInDegrees(MathLap.RotateVec2(downwardFacingHit.normal, 90f)));
                    }
                    else
                    {
                        // With no land within one unit ahead, the frog returns to upright.
                        transform.localEulerAngles = new Vector3(0, 0, 0);
                    }
                }
            }
        }
    }

    protected override void takeOff(Vector2 takeOffVelocity, bool resetVelocity, float preventLandTimeOut)
    {
        base.takeOff(takeOffVelocity, resetVelocity, preventLandTimeOut);
        // Set after the base call so the next fixed step skips the airborne alignment.
        _takeOffFrog = true;
    }

    protected override void reset(bool respawn)
    {
        // Clears the tilt and joystick before the base reset runs.
        transform.localEulerAngles = new Vector3(0, 0, 0);
        _controls.ResetVirtualJoystick();
        base.reset(respawn);
    }

    private void handleOnWhip()
    {
        _isFlying = true;
    }

    void onDestroy()
    {
        _whipMover.onWhip -= new FrogWhipMover.WhipDelegate(handleOnWhip);
    }

    public void PlayWhipGetUpAnimation()
    {
        _isGettingUp = true;
    }

    /// <summary>
    /// Left empty, so the base get-up behaviour never runs for this hero.
    /// </summary>
    protected override void getUp()
    {
        
    }
}
