/*
 * Moves the object directly each frame by the control direction times the force, scaled by 4 on
 * each axis and by frame time, without physics.
 */
using UnityEngine;

[RequireComponent (typeof (Controls))]
public class JetGuyMover : MonoBehaviour
{
	private Controls _controls;
	private readonly Vector2 JETMOVESPEED = new Vector2(4f, 4f);
	
	private void Awake()
	{
		_controls = GetComponent<Controls>();
	}

	private void Start()
	{
	}

	private void Update()
	{
		transform.position += (Vector3)Vector2.Scale(_controls.moveDirection * _controls.moveForce, JETMOVESPEED) * Time.deltaTime;
	}
}
