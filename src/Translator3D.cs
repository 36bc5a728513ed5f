using UnityEngine;

/// <summary>
/// Moves the object by translation (world units) every second.
/// </summary>
public class Translator3D : MonoBehaviour
{
	public Vector3 translation;

	private void Update()
	{
		transform.position += translation * Time.deltaTime;
	}
}
