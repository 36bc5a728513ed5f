// Stand-in for Unity's BoxCollider2D: a box of the given size around center (Unity 4 names), in the object's local space.
namespace UnityEngine
{
	public class BoxCollider2D : Collider2D
	{
		private Vector2 _size = new Vector2(1f, 1f);
		private Vector2 _center;

		public Vector2 size {
			get { return _size; }
			set { _size = value; ShapeChanged(); }
		}

		public Vector2 center {
			get { return _center; }
			set { _center = value; ShapeChanged(); }
		}

		internal override void BuildShape(ColliderShape2D shape, Vector2 p, Vector2 ex, Vector2 ey, float scale)
		{
			float x0 = _center.x - _size.x / 2f, x1 = _center.x + _size.x / 2f;
			float y0 = _center.y - _size.y / 2f, y1 = _center.y + _size.y / 2f;
			shape.SetPieceCount(1);
			Vector2[] v = shape.PieceBuffer(0, 4);
			v[0] = Map(p, ex, ey, x0, y0);
			v[1] = Map(p, ex, ey, x1, y0);
			v[2] = Map(p, ex, ey, x1, y1);
			v[3] = Map(p, ex, ey, x0, y1);
		}
	}
}
