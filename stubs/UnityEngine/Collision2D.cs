// Stand-in for Unity's Collision2D: the other side of a 2D collision, handed to OnCollisionEnter2D/Stay2D/Exit2D.
namespace UnityEngine
{
	public class Collision2D
	{
		private readonly Collider2D _collider;
		private readonly Rigidbody2D _rigidbody;

		internal Collision2D(Collider2D collider, Rigidbody2D rigidbody)
		{
			_collider = collider;
			_rigidbody = rigidbody;
		}

		public Collider2D collider {
			get { return _collider; }
		}

		public Rigidbody2D rigidbody {
			get { return _rigidbody; }
		}

		public GameObject gameObject {
			get { return _collider != null ? _collider.gameObject : null; }
		}
	}
}
