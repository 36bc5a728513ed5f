// Stand-in for Unity's RaycastHit2D: what a 2D ray query hit; converts to false when nothing was hit.
namespace UnityEngine
{
	public struct RaycastHit2D
	{
		public Vector2 point { get; set; }
		public Vector2 normal { get; set; }
		public float distance { get; set; }
		public float fraction { get; set; }
		public Collider2D collider { get; internal set; }

		public Rigidbody2D rigidbody {
			get { return collider != null ? collider.attachedRigidbody : null; }
		}

		public Transform transform {
			get { return collider != null ? collider.transform : null; }
		}

		public static implicit operator bool(RaycastHit2D hit)
		{
			return hit.collider != null;
		}
	}
}
