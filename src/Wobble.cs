using UnityEngine;

/// <summary>
/// Rocks the object to and fro about its z axis by up to size degrees (size is tweened by name).
/// </summary>
public class Wobble : MonoBehaviour
{
	public float size;
	/// <summary>
	/// Rocks per second.
	/// </summary>
	public float frequency = 1f;

	private float _time;
	private float _lastAngle;

	private void Update()
	{
		_time += Time.deltaTime;

		// Only the change is applied, so other rotations of the object keep their effect.
		float angle = Mathf.Sin(_time * frequency * 2f * Mathf.PI) * size;
		Vector3 eulerAngles = transform.localEulerAngles;
		transform.localEulerAngles = new Vector3(eulerAngles.x, eulerAngles.y, eulerAngles.z + angle - _lastAngle);
		_lastAngle = angle;
	}
}
