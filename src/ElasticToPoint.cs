using UnityEngine;

/// <summary>
/// Pulls the object toward goalPos (world x and y) on a damped spring, so it overshoots a little and
/// settles. goalPos is a field so callers can set one coordinate.
/// </summary>
public class ElasticToPoint : MonoBehaviour
{
	public Vector2 goalPos;
	/// <summary>
	/// Acceleration per unit of distance from the goal.
	/// </summary>
	public float stiffness = 10f;
	/// <summary>
	/// Share of the speed kept after one second.
	/// </summary>
	public float damping = 0.05f;

	private Vector2 _velocity;

	private void Awake()
	{
		// Until a goal is set, it stays where it is.
		goalPos = transform.position;
	}

	private void Update()
	{
		Vector2 position = transform.position;
		_velocity += (goalPos - position) * stiffness * Time.deltaTime;
		_velocity *= Mathf.Pow(damping, Time.deltaTime);
		position += _velocity * Time.deltaTime;
		transform.position = new Vector3(position.x, position.y, transform.position.z);
	}
}
