// Stand-in for Unity's Mesh: keeps vertices, uvs, triangles and normals (copied in and out, as Unity does) and works out bounds and normals.
using System;

namespace UnityEngine
{
	public class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];
		Vector3[] _normals = new Vector3[0];
		Vector2[] _uv = new Vector2[0];
		int[] _triangles = new int[0];
		Bounds _bounds;

		public Mesh()
		{
			name = "";
		}

		static T[] Copy<T>(T[] source) { return source == null ? new T[0] : (T[])source.Clone(); }

		public Vector3[] vertices { get { return Copy(_vertices); } set { _vertices = Copy(value); } }
		public Vector3[] normals { get { return Copy(_normals); } set { _normals = Copy(value); } }
		public Vector2[] uv { get { return Copy(_uv); } set { _uv = Copy(value); } }
		// Setting the triangles also works out the bounds again, as Unity does.
		public int[] triangles
		{
			get { return Copy(_triangles); }
			set
			{
				_triangles = Copy(value);
				RecalculateBounds();
			}
		}

		public int vertexCount { get { return _vertices.Length; } }
		public Bounds bounds { get { return _bounds; } set { _bounds = value; } }

		public void Clear()
		{
			_vertices = new Vector3[0];
			_normals = new Vector3[0];
			_uv = new Vector2[0];
			_triangles = new int[0];
			_bounds = new Bounds();
		}

		// The smallest box around the vertices.
		public void RecalculateBounds()
		{
			if (_vertices.Length == 0)
			{
				_bounds = new Bounds();
				return;
			}
			Bounds b = new Bounds(_vertices[0], Vector3.zero);
			for (int i = 1; i < _vertices.Length; i++)
				b.Encapsulate(_vertices[i]);
			_bounds = b;
		}

		// Each vertex's normal is the normalised sum of the normals of the triangles that use it (Unity's winding is clockwise).
		public void RecalculateNormals()
		{
			Vector3[] sums = new Vector3[_vertices.Length];
			for (int i = 0; i + 2 < _triangles.Length; i += 3)
			{
				int a = _triangles[i], b = _triangles[i + 1], c = _triangles[i + 2];
				if (a >= sums.Length || b >= sums.Length || c >= sums.Length)
					continue;
				Vector3 face = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]);
				sums[a] += face;
				sums[b] += face;
				sums[c] += face;
			}
			for (int i = 0; i < sums.Length; i++)
				sums[i] = sums[i].normalized;
			_normals = sums;
		}
	}
}
