/*
 * A stretchable field whose material texture repeats once per 4 units of x scale, set once in
 * Awake. GetGoalPosition turns a target into the field's rotated frame relative to the parent and
 * returns an offset 4 units back and 6 units to one side, choosing the side by whether the target
 * is above or below.
 */
using UnityEngine;

[RequireComponent (typeof (MeshRenderer))]
public class GravityField : MonoBehaviour
{
	private MeshRenderer _meshRenderer;
	private float _width;
	public TractorBeam tractorBeam;
	private float _sideOffset = 0;
	
	private void Awake()
	{
		_meshRenderer = GetComponent<MeshRenderer>();
		_width = transform.localScale.x;
		_meshRenderer.material.mainTextureScale = new Vector2(_width / 4f, 1f); 
	}
	
	private void Update()
	{
		_width = transform.localScale.x;
	}
	
	public Vector2 GetGoalPosition(Vector2 goalTarget)
	{
		Vector2 goalPosition = Vector2.zero;
		Vector2 goalTargetDistance = goalTarget - (Vector2)(transform.parent.position);
		goalTargetDistance = MathLap.RotateVec2(goalTargetDistance, transform.localEulerAngles.z);		
		Debug.DrawRay(goalTarget, goalTargetDistance, Color.red);
		// Between -0.1 and 0.1 the previous side is kept, so a target near the center line doesn't
		// flip sides on every call.
		if (goalTargetDistance.y > 0.1f)
		{
			_sideOffset = -6f;
		}
		if (goalTargetDistance.y < -0.1f)
		{
			_sideOffset = 6f;
		}
		goalPosition = 1f * MathLap.RotateVec2(new Vector3(-4f, _sideOffset), -transform.localEulerAngles.z);
		return goalPosition;
	}
}
