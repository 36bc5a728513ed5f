// Stand-in for Unity's PolygonCollider2D: one or more paths of local points; each path is taken as a convex polygon.
using System.Collections.Generic;

namespace UnityEngine
{
	public class PolygonCollider2D : Collider2D
	{
		// Every path's points one after the other, and each path's length (serialized, so Instantiate copies all paths).
		[SerializeField] private Vector2[] _points = {
			new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f)
		};
		[SerializeField] private int[] _pathLengths = { 4 };

		// The first path.
		public Vector2[] points {
			get { return GetPath(0); }
			set { SetPath(0, value); }
		}

		public int pathCount {
			get { return _pathLengths.Length; }
			set {
				List<Vector2[]> paths = split();
				while (paths.Count < value) {
					paths.Add(new Vector2[0]);
				}
				join(paths.GetRange(0, value));
			}
		}

		public Vector2[] GetPath(int index)
		{
			return split()[index];
		}

		public void SetPath(int index, Vector2[] points)
		{
			List<Vector2[]> paths = split();
			while (paths.Count <= index) {
				paths.Add(new Vector2[0]);
			}
			paths[index] = (Vector2[])points.Clone();
			join(paths);
		}

		private List<Vector2[]> split()
		{
			List<Vector2[]> paths = new List<Vector2[]>();
			int start = 0;
			foreach (int length in _pathLengths) {
				Vector2[] path = new Vector2[length];
				System.Array.Copy(_points, start, path, 0, length);
				paths.Add(path);
				start += length;
			}
			return paths;
		}

		private void join(List<Vector2[]> paths)
		{
			List<Vector2> all = new List<Vector2>();
			_pathLengths = new int[paths.Count];
			for (int i = 0; i < paths.Count; i++) {
				all.AddRange(paths[i]);
				_pathLengths[i] = paths[i].Length;
			}
			_points = all.ToArray();
			ShapeChanged();
		}

		internal override void BuildShape(ColliderShape2D shape, Vector2 p, Vector2 ex, Vector2 ey, float scale)
		{
			shape.SetPieceCount(_pathLengths.Length);
			int start = 0;
			for (int i = 0; i < _pathLengths.Length; i++) {
				Vector2[] v = shape.PieceBuffer(i, _pathLengths[i]);
				for (int j = 0; j < _pathLengths[i]; j++) {
					v[j] = Map(p, ex, ey, _points[start + j].x, _points[start + j].y);
				}
				start += _pathLengths[i];
			}
		}
	}
}
