// Stand-in for Unity's Physics2D: the fixed step and the ray and overlap queries against the 2D colliders.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics2D
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		private static readonly List<Collider2D> _candidates = new List<Collider2D>();
		// What the last overlap query found; the callers copy it out.
		private static readonly List<Collider2D> _found = new List<Collider2D>();
		private static readonly List<RaycastHit2D> _hits = new List<RaycastHit2D>();
		private static readonly ColliderShape2D _area = new ColliderShape2D();

		// Runs one physics step: moves the bodies, stops them at solid colliders and sends the
		// trigger and collision messages. The frame loop calls it after each FixedUpdate pass.
		public static bool Simulate(float step)
		{
			PhysicsWorld2D.Step(step);
			return true;
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			raycast(origin, direction, distance, layerMask, true);
			return _hits.Count > 0 ? _hits[0] : new RaycastHit2D();
		}

		// Fills results with the hits nearest first; returns how many were stored.
		public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			raycast(origin, direction, distance, layerMask, false);
			return copy(_hits, results);
		}

		public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
		{
			List<Collider2D> found = overlapPoint(point, layerMask);
			return found.Count > 0 ? found[0] : null;
		}

		public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
		{
			return overlapPoint(point, layerMask).ToArray();
		}

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			_area.SetCircle(point.x, point.y, radius);
			return overlapShape(layerMask).ToArray();
		}

		public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers)
		{
			_area.SetCircle(point.x, point.y, radius);
			return copy(overlapShape(layerMask), results);
		}

		// The box with corners pointA and pointB (either order).
		public static int OverlapAreaNonAlloc(Vector2 pointA, Vector2 pointB, Collider2D[] results, int layerMask = DefaultRaycastLayers)
		{
			_area.SetBox(System.Math.Min(pointA.x, pointB.x), System.Math.Min(pointA.y, pointB.y), System.Math.Max(pointA.x, pointB.x), System.Math.Max(pointA.y, pointB.y));
			return copy(overlapShape(layerMask), results);
		}

		private static int copy<T>(List<T> found, T[] results)
		{
			int count = System.Math.Min(found.Count, results.Length);
			for (int i = 0; i < count; i++) {
				results[i] = found[i];
			}
			return count;
		}

		private static bool inMask(Collider2D collider, int layerMask)
		{
			return (layerMask & (1 << collider.gameObject.layer)) != 0;
		}

		// Found colliders come in the order they were created.
		private static void sortById(List<Collider2D> list)
		{
			list.Sort((a, b) => a._physId.CompareTo(b._physId));
		}

		private static List<Collider2D> overlapPoint(Vector2 point, int layerMask)
		{
			_candidates.Clear();
			PhysicsWorld2D.Collect(point.x, point.y, point.x, point.y, _candidates, true);
			_found.Clear();
			foreach (Collider2D c in _candidates) {
				if (inMask(c, layerMask) && c._shape.ContainsPoint(point.x, point.y)) {
					_found.Add(c);
				}
			}
			sortById(_found);
			return _found;
		}

		// Colliders that touch or overlap the query shape in _area.
		private static List<Collider2D> overlapShape(int layerMask)
		{
			_candidates.Clear();
			PhysicsWorld2D.Collect(_area.minX, _area.minY, _area.maxX, _area.maxY, _candidates, true);
			_found.Clear();
			foreach (Collider2D c in _candidates) {
				float nx, ny;
				if (inMask(c, layerMask) && ColliderShape2D.Depth(_area, c._shape, out nx, out ny) >= 0f) {
					_found.Add(c);
				}
			}
			sortById(_found);
			return _found;
		}

		// Fills _hits with the hits along the ray, nearest first (only the nearest is sure to be there with nearestOnly).
		private static void raycast(Vector2 origin, Vector2 direction, float distance, int layerMask, bool nearestOnly)
		{
			_hits.Clear();
			float length = (float)System.Math.Sqrt(direction.x * direction.x + direction.y * direction.y);
			if (length == 0f || distance < 0f) {
				return;
			}
			PhysicsWorld2D.Raycast(origin.x, origin.y, direction.x / length, direction.y / length, distance, layerMask, _hits, nearestOnly);
			_hits.Sort((a, b) => a.distance != b.distance ? a.distance.CompareTo(b.distance) : a.collider._physId.CompareTo(b.collider._physId));
		}
	}
}
