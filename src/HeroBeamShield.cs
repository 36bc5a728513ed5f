using UnityEngine;

/// <summary>
/// Sits near the end of a firing beam (HeroBeamAnimator moves it there) and faces along it. Another
/// beam that hits it head on hits beamTarget, the shield owner's target.
/// </summary>
public class HeroBeamShield : MonoBehaviour
{
	public BeamTarget beamTarget;

	private Vector2 _direction = Vector2.right;

	public Vector2 direction
	{
		get { return _direction; }
		set
		{
			_direction = value.normalized;
			transform.eulerAngles = new Vector3(0f, 0f, MathLap.RotationVec2ToAngleInDegrees(_direction));
		}
	}
}
