using UnityEngine;

/// <summary>
/// Circles the object around the point where it would otherwise be; tweenSize.x and tweenSize.y are
/// the radii along x and y (tweened by name).
/// </summary>
public class RotateAroundPoint : MonoBehaviour
{
	public Vector3 tweenSize;
	/// <summary>
	/// Degrees per second.
	/// </summary>
	public float speed = 90f;

	private float _angle;
	private Vector3 _lastOffset;

	private void Update()
	{
		_angle += speed * Time.deltaTime;

		// Only the change is applied, so other movements of the object keep their effect.
		float radians = _angle * Mathf.Deg2Rad;
		Vector3 offset = Vector3.Scale(tweenSize, new Vector3(Mathf.Cos(radians), Mathf.Sin(radians), 0f));
		transform.localPosition += offset - _lastOffset;
		_lastOffset = offset;
	}
}
