using UnityEngine;

/// <summary>
/// A platform in the evil twin's map: width tiles of one unit, the first at this object's position
/// and the others to its right. The jumps that leave it are the EvilPlatformPaths on the same object.
/// </summary>
public class EvilPlatform : MonoBehaviour
{
	public int width = 1;
	/// <summary>
	/// Whether the boss may choose it as a place to go to when it evades or follows.
	/// </summary>
	public bool isDesiredPlatform = true;
	/// <summary>
	/// Whether any path leads to it; unreachable platforms are never chosen as a target.
	/// </summary>
	public bool isReachablePlatform = true;
}
