// Stand-in for Unity's Collider2D: the base of the 2D collider components; keeps its world shape for the 2D physics stand-in.
namespace UnityEngine
{
	public abstract class Collider2D : Behaviour
	{
		private bool _isTrigger;

		// Physics bookkeeping (PhysicsWorld2D): id, where the collider is kept and its cached world shape.
		internal readonly ColliderShape2D _shape = new ColliderShape2D();
		internal int _physId;
		internal PhysicsWorld2D.Place _place;
		internal bool _moved;
		internal int _stillSteps;
		internal int _stamp;
		internal int _cellX0, _cellY0, _cellX1, _cellY1;
		internal Rigidbody2D _stepBody;
		private bool _shapeValid;
		private float _px, _py, _exX, _exY, _eyX, _eyY, _scale;

		protected Collider2D()
		{
			PhysicsWorld2D.Register(this);
		}

		public bool isTrigger {
			get { return _isTrigger; }
			set { _isTrigger = value; }
		}

		public Rigidbody2D attachedRigidbody {
			get {
				Transform t = transform;
				while (t != null) {
					Rigidbody2D body = t.GetComponent<Rigidbody2D>();
					if (body != null) {
						return body;
					}
					t = t.parent;
				}
				return null;
			}
		}

		public Bounds bounds {
			get {
				UpdateShape();
				return new Bounds(new Vector3((_shape.minX + _shape.maxX) / 2f, (_shape.minY + _shape.maxY) / 2f, transform.position.z),
					new Vector3(_shape.width, _shape.height, 0f));
			}
		}

		// Builds the shape in world space from local points mapped by p + ex * x + ey * y; a circle's radius is scaled by scale.
		internal abstract void BuildShape(ColliderShape2D shape, Vector2 p, Vector2 ex, Vector2 ey, float scale);

		// Called by the subclasses when size, center, radius or points change.
		internal void ShapeChanged()
		{
			_shapeValid = false;
			PhysicsWorld2D.MarkDirty(this);
		}

		// Refreshes the world shape from the Transform; true when it changed.
		internal bool UpdateShape()
		{
			Transform t = transform;
			Vector3 p = t.position;
			Quaternion r = t.rotation;
			Vector3 s = t.lossyScale;
			Vector3 ex = r * new Vector3(s.x, 0f, 0f);
			Vector3 ey = r * new Vector3(0f, s.y, 0f);
			float scale = System.Math.Max(System.Math.Abs(s.x), System.Math.Abs(s.y));
			if (_shapeValid && p.x == _px && p.y == _py && ex.x == _exX && ex.y == _exY && ey.x == _eyX && ey.y == _eyY && scale == _scale) {
				return false;
			}
			_px = p.x; _py = p.y; _exX = ex.x; _exY = ex.y; _eyX = ey.x; _eyY = ey.y; _scale = scale;
			_shapeValid = true;
			BuildShape(_shape, new Vector2(p.x, p.y), new Vector2(ex.x, ex.y), new Vector2(ey.x, ey.y), scale);
			_shape.Finish();
			return true;
		}

		// Moves the cached shape with its body (the body's Transform was moved by the same amount).
		internal void TranslateShape(float dx, float dy)
		{
			_shape.Translate(dx, dy);
			_px += dx;
			_py += dy;
		}

		internal static Vector2 Map(Vector2 p, Vector2 ex, Vector2 ey, float x, float y)
		{
			return new Vector2(p.x + ex.x * x + ey.x * y, p.y + ex.y * x + ey.y * y);
		}
	}
}
