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
		// The Transform and its parents with their local values when the shape was built: while none of
		// them changed, the world shape can't have changed either.
		private Transform[] _chain = new Transform[0];
		private float[] _chainValues = new float[0];
		private int _chainLength;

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
			Transform t = _gameObject._transform;
			if (_shapeValid && !chainChanged(t)) {
				return false;
			}
			recordChain(t);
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

		private bool chainChanged(Transform t)
		{
			int i = 0;
			float[] v = _chainValues;
			for (; t is not null; t = t._parent, i++) {
				if (i >= _chainLength || !ReferenceEquals(_chain[i], t)) {
					return true;
				}
				int k = i * 10;
				if (v[k] != t._localPosition.x || v[k + 1] != t._localPosition.y || v[k + 2] != t._localPosition.z
					|| v[k + 3] != t._localRotation.x || v[k + 4] != t._localRotation.y || v[k + 5] != t._localRotation.z || v[k + 6] != t._localRotation.w
					|| v[k + 7] != t._localScale.x || v[k + 8] != t._localScale.y || v[k + 9] != t._localScale.z) {
					return true;
				}
			}
			return i != _chainLength;
		}

		private void recordChain(Transform t)
		{
			int n = 0;
			for (Transform u = t; u is not null; u = u._parent) {
				n++;
			}
			if (_chain.Length < n) {
				_chain = new Transform[n];
				_chainValues = new float[n * 10];
			}
			_chainLength = n;
			for (int i = 0; i < n; i++, t = t._parent) {
				_chain[i] = t;
				int k = i * 10;
				Vector3 lp = t._localPosition, ls = t._localScale;
				Quaternion lr = t._localRotation;
				_chainValues[k] = lp.x; _chainValues[k + 1] = lp.y; _chainValues[k + 2] = lp.z;
				_chainValues[k + 3] = lr.x; _chainValues[k + 4] = lr.y; _chainValues[k + 5] = lr.z; _chainValues[k + 6] = lr.w;
				_chainValues[k + 7] = ls.x; _chainValues[k + 8] = ls.y; _chainValues[k + 9] = ls.z;
			}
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
