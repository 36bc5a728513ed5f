using UnityEngine;

/// <summary>
/// Turns the object by deltaRotation (Euler degrees) every second.
/// </summary>
public class Rotator : MonoBehaviour
{
	public Vector3 deltaRotation;

	private void Update()
	{
		transform.localEulerAngles += deltaRotation * Time.deltaTime;
	}
}
