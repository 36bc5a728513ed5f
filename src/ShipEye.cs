using UnityEngine;

public class ShipEye : Boss
{
	private Vector2 _basePos;

	protected override void Start()
	{
		base.Start();
		// Rest position in parent space; the eye is only moved relative to it.
		_basePos = transform.localPosition;
	}

	protected override void Update()
	{
		base.Update();

		Transform closest = findClosestTarget();
		if (closest != null)
		{
			// shift eye slightly towards target
			Vector2 dir = ((Vector2)transform.position - (Vector2)closest.position).normalized;
			// Moves the eye half a unit from its rest position toward the closest target.
			Vector2 p = _basePos - dir * 0.5f;
			transform.localPosition = new Vector3(p.x, p.y, transform.localPosition.z);
		}
	}
}
