/*
 * Builds a flat strip of textured quads as a lava surface, lowers it by one height, raises it back
 * over three seconds, and scrolls its texture sideways every frame so the lava seems to flow.
 */
using UnityEngine;
using Holoville.HOTween;

public class LavaWave : MonoBehaviour {

	private float _width = 50;
	private float _height = 10;
	private int _segments = 10;

	private void Awake() {
		// Each of the _segments quads gets its own four vertices, none shared; with the defaults
		// that is 40 vertices, 20 triangles and quads 5 units wide (50 / 10).
		int numVerts = 4 * _segments;
		int numTriangles = 2 * _segments;
		
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		Mesh mesh = new Mesh();
		meshFilter.mesh = mesh;
		
		Vector3[] vertices = new Vector3[numVerts];
		for (int i = 0; i < _segments; i++) {
			vertices[4 * i + 0] = new Vector3(i * (_width / _segments), 0, 0);
			vertices[4 * i + 1] = new Vector3(i * (_width / _segments), _height, 0);
			vertices[4 * i + 2] = new Vector3((i + 1) * (_width / _segments), 0, 0);
			vertices[4 * i + 3] = new Vector3((i + 1) * (_width / _segments), _height, 0);
		}
		mesh.vertices = vertices;
		
		int[] triangles = new int[numTriangles * 3];
		for (int i = 0; i < _segments; i++) {
			// Each quad's corners are bottom-left, top-left, bottom-right and top-right, split
			// into triangles (0,1,2) and (3,2,1).
			triangles[6 * i + 0] = 4 * i;
			triangles[6 * i + 1] = 4 * i + 1;
			triangles[6 * i + 2] = 4 * i + 2;
			triangles[6 * i + 3] = 4 * i + 3;
			triangles[6 * i + 4] = 4 * i + 2;
			triangles[6 * i + 5] = 4 * i + 1;
		}
		mesh.triangles = triangles;
		
		Vector3[] normals = new Vector3[numVerts];
		for (int i = 0; i < numVerts; i++) {
			normals[i] = -Vector3.forward;
		}
		mesh.normals = normals;
		
		Vector2[] uv = new Vector2[numVerts];
		for (int i = 0; i < _segments; i++) {
			// Every quad maps the whole texture from 0 to 1, so the texture repeats once per
			// segment rather than stretching over the strip.
			uv[4 * i + 0] = new Vector2(0, 0);
			uv[4 * i + 1] = new Vector2(0, 1);
			uv[4 * i + 2] = new Vector2(1, 0);
			uv[4 * i + 3] = new Vector2(1, 1);
		}
		mesh.uv = uv;

		// This drop and the relative tween in Start cancel out, so the strip ends at the height it
		// was placed.
		transform.position -= new Vector3(0, _height, 0);
	}

	private void Start() {
		HOTween.To(transform, 3, new TweenParms().Prop("position", new Vector3(0, _height, 0), true).Ease(EaseType.Linear));
	}

	private void Update () {
		float x = renderer.material.mainTextureOffset.x;
		x -= 0.5f * Time.deltaTime;
		// Wraps the offset into 0..1: for example 0.1 minus 0.5 × 0.4 s gives -0.1, which becomes
		// 0.9.
		while (x < 0) {
			x++;
		}
		renderer.material.mainTextureOffset = new Vector2(x, 0);
	}

}
