// Stand-in for Unity's Ray2D: an origin and a normalised direction.
namespace UnityEngine
{
	public struct Ray2D
	{
		private Vector2 _origin;
		private Vector2 _direction;

		public Ray2D(Vector2 origin, Vector2 direction)
		{
			_origin = origin;
			_direction = direction.normalized;
		}

		public Vector2 origin {
			get { return _origin; }
			set { _origin = value; }
		}

		public Vector2 direction {
			get { return _direction; }
			set { _direction = value.normalized; }
		}
	}
}
