using UnityEngine;

/// <summary>
/// Scrolls the object by velocity (local units per second); once it has gone repositionDistance from
/// where it started it jumps back by that distance and raises onReposition, so a row of sprites can
/// scroll without end.
/// </summary>
public class SpriteMover : MonoBehaviour
{
	public delegate void RepositionDelegate(SpriteMover spriteMover);
	public event RepositionDelegate onReposition;

	public Vector2 velocity = new Vector2(-10f, 0f);
	public float repositionDistance = 50f;

	private Vector3 _startPosition;

	private void Awake()
	{
		_startPosition = transform.localPosition;
	}

	private void Update()
	{
		transform.localPosition += (Vector3)(velocity * Time.deltaTime);

		Vector3 moved = transform.localPosition - _startPosition;
		if (repositionDistance > 0f && moved.magnitude >= repositionDistance)
		{
			transform.localPosition -= (Vector3)(velocity.normalized * repositionDistance);

			if (onReposition != null)
			{
				onReposition(this);
			}
		}
	}
}
