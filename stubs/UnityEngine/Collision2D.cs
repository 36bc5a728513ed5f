// Stand-in for Unity's Collision2D: the other side of a 2D collision, handed to OnCollisionEnter2D/Stay2D/Exit2D.
namespace UnityEngine
{
	public class Collision2D
	{
		private readonly Collider2D _collider;

		internal Collision2D(Collider2D collider)
		{
			_collider = collider;
		}

		public Collider2D collider {
			get { return _collider; }
		}

		public GameObject gameObject {
			get { return _collider != null ? _collider.gameObject : null; }
		}
	}
}
