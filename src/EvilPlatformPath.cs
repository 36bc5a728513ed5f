using UnityEngine;

/// <summary>
/// A jump from tile fromIndex of the EvilPlatform it sits on to tile toIndex of toPlatform.
/// </summary>
[RequireComponent(typeof(EvilPlatform))]
public class EvilPlatformPath : MonoBehaviour
{
	public EvilPlatform toPlatform;
	public int fromIndex;
	public int toIndex;
	/// <summary>
	/// How far the middle of the jump rises above the straight line between the two tiles.
	/// </summary>
	public float height = 3f;

	/// <summary>
	/// The point of the jump's arc at progress 0 (the take-off tile) to 1 (the landing tile).
	/// </summary>
	public Vector2 GetPointOnPath(float progress)
	{
		Vector2 from = (Vector2)transform.position + new Vector2(fromIndex, 0);
		Vector2 to = (Vector2)toPlatform.transform.position + new Vector2(toIndex, 0);
		Vector2 point = Vector2.Lerp(from, to, progress);
		point.y += 4f * height * progress * (1f - progress);
		return point;
	}

	/// <summary>
	/// Whether this path starts from the given platform.
	/// </summary>
	public bool isSamePlatform(EvilPlatform platform)
	{
		return platform != null && platform.gameObject == gameObject;
	}
}
