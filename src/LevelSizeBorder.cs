using UnityEngine;

/// <summary>
/// Marks one of LevelSizeCursor's edges; the level creator finds it under the mouse by its collider.
/// </summary>
public class LevelSizeBorder : MonoBehaviour
{
}
