using UnityEngine;

/// <summary>
/// A unit quad that covers the whole view of the camera it is given: each frame it moves to the
/// camera's centre (keeping its own z) and scales to the orthographic view, 2 × orthographicSize
/// high and that times the aspect wide. Its renderer's material is the backdrop that callers fade.
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
public class FullScreenQuad : MonoBehaviour {
	[HideInInspector]
	public new Camera camera;

	private void Awake() {
		// The backdrop's art lives in the prefab; without it a plain material stands in.
		if (renderer.sharedMaterial == null) {
			renderer.sharedMaterial = new Material(Shader.Find("Transparent/Diffuse"));
		}
	}

	private void Update() {
		if (camera == null) {
			return;
		}

		float height = camera.orthographicSize * 2f;
		float width = height * camera.aspect;
		Vector3 scale = new Vector3(width, height, 1f);
		if (transform.parent != null) {
			Vector3 parentScale = transform.parent.lossyScale;
			scale = new Vector3(scale.x / parentScale.x, scale.y / parentScale.y, transform.localScale.z);
		}
		transform.localScale = scale;

		Vector3 cameraPosition = camera.transform.position;
		transform.position = new Vector3(cameraPosition.x, cameraPosition.y, transform.position.z);
	}
}
