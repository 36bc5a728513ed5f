// Stand-in for Unity's CircleCollider2D: a circle of the given radius around center, in the object's local space.
namespace UnityEngine
{
	public class CircleCollider2D : Collider2D
	{
		private float _radius = 0.5f;
		private Vector2 _center;

		public float radius {
			get { return _radius; }
			set { _radius = value; ShapeChanged(); }
		}

		public Vector2 center {
			get { return _center; }
			set { _center = value; ShapeChanged(); }
		}

		internal override void BuildShape(ColliderShape2D shape, Vector2 p, Vector2 ex, Vector2 ey, float scale)
		{
			Vector2 c = Map(p, ex, ey, _center.x, _center.y);
			shape.SetCircle(c.x, c.y, _radius * scale);
		}
	}
}
