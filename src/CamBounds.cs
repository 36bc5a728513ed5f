using UnityEngine;

/// <summary>
/// One region for a FollowCam, which may carry several. While the followed point lies inside
/// bounds, the camera follows it on the axes marked follow, keeps its view inside bounds on the
/// clamped sides, and sits at horizontalSnapPos instead of following horizontally when that is
/// not None.
/// </summary>
public class CamBounds : MonoBehaviour {
	public enum HorizontalSnapPos {
		None,
		Left,
		Center,
		Right,
	}

	public Rect bounds;
	public bool followHorizontal = true;
	public bool followVertical = true;
	public bool clampLeft = true;
	public bool clampRight = true;
	public bool clampTop = true;
	public bool clampBottom = true;
	public HorizontalSnapPos horizontalSnapPos = HorizontalSnapPos.None;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
