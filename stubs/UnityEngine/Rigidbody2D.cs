// Stand-in for Unity's Rigidbody2D: a body that the 2D physics step moves by its velocity and gravity and stops at solid colliders.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		// Degrees per second about z.
		public float angularVelocity { get; set; }
		public float gravityScale { get; set; } = 1f;
		public bool isKinematic { get; set; }
		public float drag { get; set; }

		// Physics bookkeeping (PhysicsWorld2D): whether its colliders were looked up, and its colliders in this step.
		internal bool _known;
		internal readonly List<Collider2D> _stepColliders = new List<Collider2D>();

		public Rigidbody2D()
		{
			PhysicsWorld2D.Register(this);
		}
	}
}
