/*
 * Snaps each direct child onto half-unit cell centres, for example x 1.2 becomes 1.5, and logs
 * each result.
 */
using UnityEngine;

public class ChildSnapper : MonoBehaviour
{
	public ChildSnapper()
	{
	}

	public void SnapChildrenToGrid()
	{
		foreach(Transform child in transform)
		{
			child.localPosition = new Vector3(Mathf.Round(child.localPosition.x - 0.5f) + 0.5f, Mathf.Round(child.localPosition.y - 0.5f) + 0.5f, child.localPosition.z);
			Debug.Log(child.localPosition);
		}
	}
}
