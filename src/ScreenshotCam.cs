using UnityEngine;

/// <summary>
/// The camera that takes a user level's preview picture: it renders into renderTexture, and
/// foregroundQuad, in front of it, carries the picture laid over the level (the level creator puts
/// the hero there). What is not set in the scene is made here: a 16:9 texture and a quad with a
/// transparent material.
/// </summary>
[RequireComponent(typeof(Camera))]
public class ScreenshotCam : MonoBehaviour
{
	public RenderTexture renderTexture;
	public Renderer foregroundQuad;

	public int textureWidth = 320;
	public int textureHeight = 180;

	private void Awake()
	{
		if (renderTexture == null)
		{
			renderTexture = new RenderTexture(textureWidth, textureHeight, 24);
			renderTexture.name = "ScreenshotCam";
		}
		camera.targetTexture = renderTexture;

		if (foregroundQuad == null)
		{
			foregroundQuad = createQuad();
		}
		if (foregroundQuad.sharedMaterial == null)
		{
			foregroundQuad.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
		}
	}

	// A quad filling the camera's view, just in front of it.
	private Renderer createQuad()
	{
		GameObject quad = new GameObject("ForegroundQuad", typeof(MeshFilter), typeof(MeshRenderer));
		quad.layer = gameObject.layer;
		quad.transform.parent = transform;
		quad.transform.localRotation = Quaternion.identity;
		quad.transform.localScale = Vector3.one;
		float distance = camera.nearClipPlane + 0.01f;
		quad.transform.localPosition = new Vector3(0f, 0f, distance);

		float halfHeight = camera.orthographic ? camera.orthographicSize : Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
		float halfWidth = halfHeight * textureWidth / (float)textureHeight;

		Mesh mesh = new Mesh();
		mesh.name = "ForegroundQuad";
		mesh.vertices = new Vector3[] {
			new Vector3(-halfWidth, -halfHeight, 0f),
			new Vector3(halfWidth, -halfHeight, 0f),
			new Vector3(halfWidth, halfHeight, 0f),
			new Vector3(-halfWidth, halfHeight, 0f)
		};
		mesh.uv = new Vector2[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(1f, 1f), new Vector2(0f, 1f) };
		mesh.triangles = new int[] { 0, 2, 1, 0, 3, 2 };
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		quad.GetComponent<MeshFilter>().sharedMesh = mesh;

		return quad.GetComponent<Renderer>();
	}
}
