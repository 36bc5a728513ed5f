using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class WavingFlag : MonoBehaviour
{
	public float width;
	public float height;
	public int widthSegments;
	public int heightSegments;
	
	public Texture texture;
	
	private Vector3[] _vertices;
	private Mesh _mesh;
	
	public float waveOffset = 0.2f;
	public float waveLength = 0.5f;
	public float speed = 2;
	
	private void Awake()
	{
		createFlag();
	}

	private void OnDestroy()
	{
		Destroy(renderer.material);
	}
	
	private void createFlag()
	{
		_mesh = new Mesh();
		_mesh.name = "WavingFlag";
		
		// A grid of n segments has n + 1 vertices per side, so 4 by 2 segments give 15 vertices.
		int numVertices = (widthSegments + 1) * (heightSegments + 1);
		_vertices = new Vector3[numVertices];
		Vector2[] uv = new Vector2[numVertices];
		
		// Each cell is two triangles of three indices, so 4 by 2 segments give 48 indices.
		int numTriangles = widthSegments * heightSegments * 6;
		int[] triangleIndices = new int[numTriangles];
		
		int currentIndex = 0;
		// Float counters keep x / widthSegments from being integer division, so UVs run from 0 to
		// 1.
		for (float y = 0; y < heightSegments + 1; ++y)
		{
			for (float x = 0; x < widthSegments + 1; ++x)
			{
				_vertices[currentIndex] = new Vector3(width * x / widthSegments, height * y / heightSegments, 0);
				uv[currentIndex] = new Vector2(x / widthSegments, y / heightSegments);
				++currentIndex;
			}
		}
		currentIndex = 0;
		for (int y = 0; y < heightSegments; ++y)
		{
			for (int x = 0; x < widthSegments; ++x)
			{
				// Each cell is split into two triangles, lower-left and upper-right, wound in the
				// same order.
				triangleIndices[currentIndex + 0] = y * (widthSegments + 1) + x;
				triangleIndices[currentIndex + 1] = (y + 1) * (widthSegments + 1) + x;
				triangleIndices[currentIndex + 2] = y * (widthSegments + 1) + x + 1;
				triangleIndices[currentIndex + 3] = (y + 1) * (widthSegments + 1) + x;
				triangleIndices[currentIndex + 4] = (y + 1) * (widthSegments + 1) + x + 1;
				triangleIndices[currentIndex + 5] = y * (widthSegments + 1) + x + 1;
				currentIndex += 6;
			}
		}
		
		_mesh.vertices = _vertices;
		_mesh.uv = uv;
		_mesh.triangles = triangleIndices;
		_mesh.RecalculateNormals();
		
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		meshFilter.mesh = _mesh;
		_mesh.RecalculateBounds();
		
		MeshRenderer renderer = GetComponent<MeshRenderer>();
		// Accessing renderer.material creates a per-object material instance, and OnDestroy
		// destroys it.
		renderer.material.mainTexture = texture;
	}
	
	void Update()
	{
		// The rest positions in _vertices are never changed; each frame builds fresh positions
		// from them.
		Vector3[] vertices = new Vector3[_vertices.Length];
		
		for (int i = 0; i < _vertices.Length; i++)
		{
			// Wave height grows with x, so vertices at x = 0, the pole edge, stay fixed.
			vertices[i] = _vertices[i] + new Vector3(0, waveOffset * _vertices[i].x * Mathf.Sin(speed * Time.time + waveLength * _vertices[i].x), 0);
		}
		_mesh.vertices = vertices;
		_mesh.RecalculateNormals();
	}
}
