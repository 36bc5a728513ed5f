// Stand-in for Unity's PolygonCollider2D: a path of local points, taken as a convex polygon.
namespace UnityEngine
{
	public class PolygonCollider2D : Collider2D
	{
		// Serialized, so Instantiate copies the path.
		[SerializeField] private Vector2[] _points = {
			new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f)
		};

		public Vector2[] points {
			get { return (Vector2[])_points.Clone(); }
			set {
				_points = (Vector2[])value.Clone();
				ShapeChanged();
			}
		}

		internal override void BuildShape(ColliderShape2D shape, Vector2 p, Vector2 ex, Vector2 ey, float scale)
		{
			shape.SetPieceCount(1);
			Vector2[] v = shape.PieceBuffer(0, _points.Length);
			for (int j = 0; j < _points.Length; j++) {
				v[j] = Map(p, ex, ey, _points[j].x, _points[j].y);
			}
		}
	}
}
