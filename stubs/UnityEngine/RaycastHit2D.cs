// Stand-in for Unity's RaycastHit2D: what a 2D ray query hit (no collider when nothing was hit).
namespace UnityEngine
{
	public struct RaycastHit2D
	{
		public Vector2 point { get; set; }
		public Vector2 normal { get; set; }
		public float distance { get; set; }
		public Collider2D collider { get; internal set; }
	}
}
