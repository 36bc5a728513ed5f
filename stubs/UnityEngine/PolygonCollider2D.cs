// Stand-in for Unity's PolygonCollider2D: one or more paths of local points; each path is taken as a convex polygon.
namespace UnityEngine
{
	public class PolygonCollider2D : Collider2D
	{
		private Vector2[][] _paths = {
			new Vector2[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) }
		};

		// The first path.
		public Vector2[] points {
			get { return (Vector2[])_paths[0].Clone(); }
			set { _paths = new Vector2[][] { (Vector2[])value.Clone() }; ShapeChanged(); }
		}

		public int pathCount {
			get { return _paths.Length; }
			set {
				int old = _paths.Length;
				System.Array.Resize(ref _paths, value);
				for (int i = old; i < value; i++) {
					_paths[i] = new Vector2[0];
				}
				ShapeChanged();
			}
		}

		public Vector2[] GetPath(int index)
		{
			return (Vector2[])_paths[index].Clone();
		}

		public void SetPath(int index, Vector2[] points)
		{
			if (index >= _paths.Length) {
				pathCount = index + 1;
			}
			_paths[index] = (Vector2[])points.Clone();
			ShapeChanged();
		}

		internal override void BuildShape(ColliderShape2D shape, Vector2 p, Vector2 ex, Vector2 ey, float scale)
		{
			shape.SetPieceCount(_paths.Length);
			for (int i = 0; i < _paths.Length; i++) {
				Vector2[] path = _paths[i];
				Vector2[] v = shape.PieceBuffer(i, path.Length);
				for (int j = 0; j < path.Length; j++) {
					v[j] = Map(p, ex, ey, path[j].x, path[j].y);
				}
			}
		}
	}
}
