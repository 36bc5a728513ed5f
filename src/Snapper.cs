/*
 * Snaps this object's local x and y either to whole units or, with offsetGrid, to half-unit cell
 * centres, leaving z unchanged.
 */
using UnityEngine;

public class Snapper : MonoBehaviour
{
    public Snapper()
    {
    }

    public void SnapToGrid(bool offsetGrid)
    {
        // Example: x 3.4 becomes 3.5 with the offset and 3 without it.
        if (offsetGrid)
            transform.localPosition = new Vector3(Mathf.Round(transform.localPosition.x - 0.5f) + 0.5f, Mathf.Round(transform.localPosition.y - 0.5f) + 0.5f, transform.localPosition.z);
        else
            transform.localPosition = new Vector3(Mathf.Round(transform.localPosition.x), Mathf.Round(transform.localPosition.y), transform.localPosition.z);
    }
}
