using UnityEngine;

/// <summary>
/// Steps a crab leg at the speed the body sets: the foot swings forward lifted and pushes back on the
/// ground, one stride per step.
/// </summary>
public class CrabLegWalker : MonoBehaviour
{
	/// <summary>
	/// Units per second along x; negative walks left.
	/// </summary>
	public float speed;
	public float stepLength = 1f;
	public float stepHeight = 0.5f;
	/// <summary>
	/// Where in its step (0..1) the leg starts, so the legs don't all step together.
	/// </summary>
	public float stepOffset;

	private float _phase;
	private Vector3 _lastOffset;

	private void Awake()
	{
		_phase = stepOffset * 2f * Mathf.PI;
		_lastOffset = stepOffsetAt(_phase);
	}

	private void Update()
	{
		// Half a turn of the phase moves the foot one stride, so the planted foot keeps pace
		// with the ground.
		if (stepLength > 0f)
		{
			_phase += Mathf.PI * speed / stepLength * Time.deltaTime;
		}

		// Only the change is applied, so whatever else moves the leg keeps its effect.
		Vector3 offset = stepOffsetAt(_phase);
		transform.localPosition += offset - _lastOffset;
		_lastOffset = offset;
	}

	/// <summary>
	/// First half of a turn: lifted, swinging forward. Second half: on the ground, moving back.
	/// </summary>
	private Vector3 stepOffsetAt(float phase)
	{
		return new Vector3(-Mathf.Cos(phase) * stepLength / 2f, Mathf.Max(0f, Mathf.Sin(phase)) * stepHeight, 0f);
	}
}
