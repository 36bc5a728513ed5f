using UnityEngine;

public class TestBoss : Boss
{
	/// <summary>
	/// Assumes a target always exists; with no hero the lookup result is dereferenced without a
	/// check.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		Vector2 target = (Vector2)findClosestTarget().position;
		Vector2 pos = (Vector2)transform.position;

		// Closes in at 1 unit per second.
		pos = Vector2.MoveTowards(pos, target, Time.deltaTime);

		transform.position = new Vector3(pos.x, pos.y, transform.position.z);
	}
}
