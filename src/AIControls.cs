/*
 * Lets code drive a Controls object directly: buttons go through the base class's set, process and
 * save steps, while movement and aim values are written straight into inherited fields.
 */
using UnityEngine;

public class AIControls : Controls
{
	public AIControls()
	{}

	public void SetButton(Button button, bool pressed)
	{
		_isPressed[(int)button] = false;
        _setButton(button, pressed, true, null, false);
        _processButtons();
        _saveButtons();
	}

	public void SetHorMove(float horMoveDirection, float moveForce)
	{
		_horMoveDirection = horMoveDirection;
		_moveForce = moveForce;
	}

	public void SetAim(Vector2 aimDirection, float aimForce)
	{
		_aimDirection = aimDirection;
		_aimForce = aimForce;
    }

    public void SetAim(Vector2 aimDirection, float aimForce, float maxDistanceDelta)
    {
        // Turns the current aim toward the target by at most maxDistanceDelta per second instead
        // of snapping to it.
        _aimDirection = Vector2.MoveTowards(_aimDirection, aimDirection, maxDistanceDelta * Time.deltaTime);
        _aimForce = aimForce;
    }

    public void Update()
    { }
}
