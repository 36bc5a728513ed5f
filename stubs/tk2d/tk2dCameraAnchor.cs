// Stand-in for 2D Toolkit's tk2dCameraAnchor: keeps the camera it anchors to (screen layout is the renderer's, not rebuilt).
using UnityEngine;

public class tk2dCameraAnchor : MonoBehaviour
{
	private Camera _anchorCamera;

	public Camera AnchorCamera
	{
		get { return _anchorCamera; }
		set { _anchorCamera = value; }
	}
}
