using UnityEngine;

/// <summary>
/// Spins the object about z at rotationSpeed degrees per second (tweened by name), from a random
/// angle and in a random direction.
/// </summary>
public class RandomRotator : MonoBehaviour
{
	public float rotationSpeed;

	private float _direction;

	private void Start()
	{
		_direction = Random.value < 0.5f ? -1f : 1f;
		Vector3 eulerAngles = transform.localEulerAngles;
		transform.localEulerAngles = new Vector3(eulerAngles.x, eulerAngles.y, Random.Range(0f, 360f));
	}

	private void Update()
	{
		Vector3 eulerAngles = transform.localEulerAngles;
		transform.localEulerAngles = new Vector3(eulerAngles.x, eulerAngles.y, eulerAngles.z + _direction * rotationSpeed * Time.deltaTime);
	}
}
