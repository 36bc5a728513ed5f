// Stand-in for the engine's 2D physics world: the registry of colliders and bodies, a uniform-grid broad phase, the fixed step and the trigger/collision messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class PhysicsWorld2D
	{
		// Where a collider is kept. Loose ones (new, moving, or on a body) are read live by every query;
		// the others sit in the grid (or in the large list when they span too many cells) with a cached
		// shape that each step checks against their Transform.
		internal enum Place { Loose, Grid, Large }

		private sealed class Contact
		{
			public Collider2D a, b;
			public GameObject objectA, objectB;
			public bool trigger;
		}

		private struct Pair
		{
			public Collider2D mine, other;
			public Rigidbody2D otherBody;
			public float area;
		}

		private const float CELL = 2f;
		private const int MAX_CELLS = 256;
		// Solid shapes this close count as touching; smaller penetrations are not resolved.
		private const float SKIN = 0.01f;
		private const float EPS = 1e-5f;
		private const int ITERATIONS = 4;
		private const int MAX_SUBSTEPS = 8;
		// Steps a moved collider must stay still before it goes back into the grid.
		private const int STILL_STEPS = 25;

		private static readonly Vector2 gravity = new Vector2(0f, -9.81f);

		private static bool _hooked;
		private static int _nextId;
		private static int _stamp;
		private static readonly List<Collider2D> _colliders = new List<Collider2D>();
		private static readonly List<Collider2D> _loose = new List<Collider2D>();
		private static readonly List<Collider2D> _large = new List<Collider2D>();
		private static readonly Dictionary<long, List<Collider2D>> _grid = new Dictionary<long, List<Collider2D>>();
		private static int _gridX0 = int.MaxValue, _gridY0 = int.MaxValue, _gridX1 = int.MinValue, _gridY1 = int.MinValue;
		private static readonly List<Rigidbody2D> _bodies = new List<Rigidbody2D>();
		private static Dictionary<long, Contact> _contacts = new Dictionary<long, Contact>();
		private static Dictionary<long, Contact> _nextContacts = new Dictionary<long, Contact>();
		private static readonly List<Collider2D> _stepList = new List<Collider2D>();
		private static readonly List<Pair> _pairs = new List<Pair>();
		private static readonly List<KeyValuePair<int, Contact>> _messages = new List<KeyValuePair<int, Contact>>();
		private static readonly string[] _triggerMessages = { "OnTriggerEnter2D", "OnTriggerStay2D", "OnTriggerExit2D" };
		private static readonly string[] _collisionMessages = { "OnCollisionEnter2D", "OnCollisionStay2D", "OnCollisionExit2D" };

		#region Registry
		internal static void Register(Collider2D collider)
		{
			hook();
			collider._physId = ++_nextId;
			collider._place = Place.Loose;
			_colliders.Add(collider);
			_loose.Add(collider);
		}

		internal static void Register(Rigidbody2D body)
		{
			hook();
			_bodies.Add(body);
		}

		// The collider's shape settings changed: read it live until the next step files it again.
		internal static void MarkDirty(Collider2D collider)
		{
			if (collider._place != Place.Loose) {
				removeStatic(collider);
				collider._place = Place.Loose;
				_loose.Add(collider);
			}
		}

		private static void hook()
		{
			if (!_hooked) {
				_hooked = true;
				EngineHost.onReset += clear;
			}
		}

		private static void clear()
		{
			_colliders.Clear();
			_loose.Clear();
			_large.Clear();
			_grid.Clear();
			_gridX0 = _gridY0 = int.MaxValue;
			_gridX1 = _gridY1 = int.MinValue;
			_bodies.Clear();
			_contacts.Clear();
			_nextContacts.Clear();
		}

		internal static bool IsLive(Collider2D collider)
		{
			if (collider == null || !collider.enabled) {
				return false;
			}
			GameObject go = collider.gameObject;
			return go != null && !go._isAsset && go.activeInHierarchy;
		}

		private static void insertStatic(Collider2D c)
		{
			ColliderShape2D s = c._shape;
			if (float.IsInfinity(s.minX) || float.IsNaN(s.minX) || float.IsInfinity(s.maxX) || float.IsInfinity(s.minY) || float.IsInfinity(s.maxY)) {
				c._place = Place.Large;
				_large.Add(c);
				return;
			}
			int x0 = cell(s.minX), x1 = cell(s.maxX), y0 = cell(s.minY), y1 = cell(s.maxY);
			if ((long)(x1 - x0 + 1) * (y1 - y0 + 1) > MAX_CELLS) {
				c._place = Place.Large;
				_large.Add(c);
				return;
			}
			c._place = Place.Grid;
			c._cellX0 = x0; c._cellX1 = x1; c._cellY0 = y0; c._cellY1 = y1;
			for (int x = x0; x <= x1; x++) {
				for (int y = y0; y <= y1; y++) {
					List<Collider2D> list;
					long key = cellKey(x, y);
					if (!_grid.TryGetValue(key, out list)) {
						list = new List<Collider2D>();
						_grid[key] = list;
					}
					list.Add(c);
				}
			}
			_gridX0 = Math.Min(_gridX0, x0);
			_gridX1 = Math.Max(_gridX1, x1);
			_gridY0 = Math.Min(_gridY0, y0);
			_gridY1 = Math.Max(_gridY1, y1);
		}

		private static void removeStatic(Collider2D c)
		{
			if (c._place == Place.Large) {
				_large.Remove(c);
			} else if (c._place == Place.Grid) {
				for (int x = c._cellX0; x <= c._cellX1; x++) {
					for (int y = c._cellY0; y <= c._cellY1; y++) {
						List<Collider2D> list;
						if (_grid.TryGetValue(cellKey(x, y), out list)) {
							list.Remove(c);
						}
					}
				}
			}
		}

		private static int cell(float v)
		{
			return (int)Math.Floor(v / CELL);
		}

		private static long cellKey(int x, int y)
		{
			return ((long)x << 32) | (uint)y;
		}

		// Brings the registry up to date: drops destroyed colliders and bodies, files new and resting
		// colliders into the grid and takes out those whose Transform moved. Each loose collider
		// notes the body it belongs to for this step.
		private static void sync()
		{
			int w = 0;
			for (int i = 0; i < _bodies.Count; i++) {
				Rigidbody2D body = _bodies[i];
				if (body == null) {
					continue;
				}
				_bodies[w++] = body;
				if (!body._known && body.gameObject != null) {
					// Colliders filed as static before the body came are now part of it.
					body._known = true;
					foreach (Collider2D c in body.gameObject.GetComponentsInChildren<Collider2D>(true)) {
						MarkDirty(c);
					}
				}
			}
			_bodies.RemoveRange(w, _bodies.Count - w);

			w = 0;
			for (int i = 0; i < _colliders.Count; i++) {
				Collider2D c = _colliders[i];
				if (c._destroyed) {
					removeStatic(c);
					continue;
				}
				_colliders[w++] = c;
				if (c._gameObject is null) {
					continue;
				}
				if (c._place != Place.Loose) {
					if (c.UpdateShape()) {
						removeStatic(c);
						c._place = Place.Loose;
						c._moved = true;
						c._stillSteps = 0;
						c._stepBody = c.attachedRigidbody;
					}
				} else {
					c._stepBody = c.attachedRigidbody;
					if (c._stepBody == null) {
						bool changed = c.UpdateShape();
						c._stillSteps = changed ? 0 : c._stillSteps + 1;
						if (!c._moved || c._stillSteps >= STILL_STEPS) {
							insertStatic(c);
						}
					}
				}
			}
			_colliders.RemoveRange(w, _colliders.Count - w);

			_loose.Clear();
			foreach (Collider2D c in _colliders) {
				if (c._place == Place.Loose) {
					_loose.Add(c);
				}
			}
		}
		#endregion

		#region Queries
		// Live colliders whose bounds meet the box; loose ones are first refreshed from their Transform
		// when refreshLoose is set.
		internal static void Collect(float x0, float y0, float x1, float y1, List<Collider2D> into, bool refreshLoose)
		{
			_stamp++;
			if (_gridX0 <= _gridX1) {
				int cx0 = Math.Max(cell(x0), _gridX0), cx1 = Math.Min(cell(x1), _gridX1);
				int cy0 = Math.Max(cell(y0), _gridY0), cy1 = Math.Min(cell(y1), _gridY1);
				for (int x = cx0; x <= cx1; x++) {
					for (int y = cy0; y <= cy1; y++) {
						List<Collider2D> list;
						if (_grid.TryGetValue(cellKey(x, y), out list)) {
							collectFrom(list, x0, y0, x1, y1, into);
						}
					}
				}
			}
			collectFrom(_large, x0, y0, x1, y1, into);
			foreach (Collider2D c in _loose) {
				if (c._stamp != _stamp && IsLive(c)) {
					c._stamp = _stamp;
					if (refreshLoose) {
						c.UpdateShape();
					}
					if (c._shape.BoundsOverlap(x0, y0, x1, y1)) {
						into.Add(c);
					}
				}
			}
		}

		private static void collectFrom(List<Collider2D> list, float x0, float y0, float x1, float y1, List<Collider2D> into)
		{
			foreach (Collider2D c in list) {
				if (c._stamp != _stamp) {
					c._stamp = _stamp;
					if (c._shape.BoundsOverlap(x0, y0, x1, y1) && IsLive(c)) {
						into.Add(c);
					}
				}
			}
		}

		// Adds to hits every live collider on the layers of layerMask that the ray from (ox, oy) along the
		// unit direction (dx, dy) meets within distance. The grid is walked cell by cell along the ray;
		// with nearestOnly the walk stops once a hit lies before the next cell.
		internal static void Raycast(float ox, float oy, float dx, float dy, float distance, int layerMask, List<RaycastHit2D> hits, bool nearestOnly)
		{
			_stamp++;
			foreach (Collider2D c in _large) {
				rayTest(c, ox, oy, dx, dy, distance, layerMask, hits, false);
			}
			foreach (Collider2D c in _loose) {
				rayTest(c, ox, oy, dx, dy, distance, layerMask, hits, true);
			}
			if (_gridX0 > _gridX1) {
				return;
			}
			float t0 = 0f, t1 = distance;
			if (!clipSlab(ox, dx, _gridX0 * CELL, (_gridX1 + 1) * CELL, ref t0, ref t1)
				|| !clipSlab(oy, dy, _gridY0 * CELL, (_gridY1 + 1) * CELL, ref t0, ref t1)) {
				return;
			}
			int cx = Math.Min(Math.Max(cell(ox + dx * t0), _gridX0), _gridX1);
			int cy = Math.Min(Math.Max(cell(oy + dy * t0), _gridY0), _gridY1);
			int stepX = dx > 0f ? 1 : (dx < 0f ? -1 : 0);
			int stepY = dy > 0f ? 1 : (dy < 0f ? -1 : 0);
			float tMaxX = dx > 0f ? ((cx + 1) * CELL - ox) / dx : (dx < 0f ? (cx * CELL - ox) / dx : float.PositiveInfinity);
			float tMaxY = dy > 0f ? ((cy + 1) * CELL - oy) / dy : (dy < 0f ? (cy * CELL - oy) / dy : float.PositiveInfinity);
			float tDeltaX = dx != 0f ? CELL / Math.Abs(dx) : float.PositiveInfinity;
			float tDeltaY = dy != 0f ? CELL / Math.Abs(dy) : float.PositiveInfinity;
			int guard = (_gridX1 - _gridX0) + (_gridY1 - _gridY0) + 4;
			while (guard-- > 0) {
				List<Collider2D> list;
				if (_grid.TryGetValue(cellKey(cx, cy), out list)) {
					foreach (Collider2D c in list) {
						rayTest(c, ox, oy, dx, dy, distance, layerMask, hits, false);
					}
				}
				float cellExit = Math.Min(tMaxX, tMaxY);
				if (cellExit > t1) {
					break;
				}
				if (nearestOnly) {
					bool done = false;
					foreach (RaycastHit2D hit in hits) {
						done = done || hit.distance <= cellExit;
					}
					if (done) {
						break;
					}
				}
				if (tMaxX < tMaxY) {
					cx += stepX;
					tMaxX += tDeltaX;
				} else {
					cy += stepY;
					tMaxY += tDeltaY;
				}
				if (cx < _gridX0 || cx > _gridX1 || cy < _gridY0 || cy > _gridY1) {
					break;
				}
			}
		}

		private static void rayTest(Collider2D c, float ox, float oy, float dx, float dy, float distance, int layerMask, List<RaycastHit2D> hits, bool refresh)
		{
			if (c._stamp == _stamp) {
				return;
			}
			c._stamp = _stamp;
			if (c == null || (layerMask & (1 << c.gameObject.layer)) == 0 || !IsLive(c)) {
				return;
			}
			if (refresh) {
				c.UpdateShape();
			}
			float d, nx, ny;
			if (c._shape.Raycast(ox, oy, dx, dy, distance, out d, out nx, out ny)) {
				RaycastHit2D hit = new RaycastHit2D();
				hit.collider = c;
				hit.point = new Vector2(ox + dx * d, oy + dy * d);
				hit.normal = new Vector2(nx, ny);
				hit.distance = d;
				hits.Add(hit);
			}
		}

		private static bool clipSlab(float o, float d, float min, float max, ref float t0, ref float t1)
		{
			if (d == 0f) {
				return o >= min && o <= max;
			}
			float ta = (min - o) / d, tb = (max - o) / d;
			if (ta > tb) {
				float swap = ta; ta = tb; tb = swap;
			}
			t0 = Math.Max(t0, ta);
			t1 = Math.Min(t1, tb);
			return t0 <= t1;
		}
		#endregion

		#region Step
		internal static void Step(float dt)
		{
			if (!_hooked) {
				return;
			}
			sync();
			foreach (Rigidbody2D body in _bodies) {
				body._stepColliders.Clear();
			}
			foreach (Collider2D c in _loose) {
				if (!IsLive(c)) {
					c._stepBody = null;
				} else {
					c.UpdateShape();
					if (c._stepBody != null) {
						c._stepBody._stepColliders.Add(c);
					}
				}
			}
			foreach (Rigidbody2D body in _bodies) {
				if (!body.isKinematic && body._gameObject is not null && !body._gameObject._isAsset && body._gameObject.activeInHierarchy) {
					move(body, dt);
				}
			}
			updateContacts();
		}

		private static void move(Rigidbody2D body, float dt)
		{
			Vector2 v = body.velocity;
			float vx = v.x + gravity.x * body.gravityScale * dt;
			float vy = v.y + gravity.y * body.gravityScale * dt;
			if (body.drag > 0f) {
				float damping = 1f / (1f + dt * body.drag);
				vx *= damping;
				vy *= damping;
			}
			body.velocity = new Vector2(vx, vy);

			// Fast bodies move in several parts so they don't pass through thin colliders.
			float extent = float.PositiveInfinity;
			foreach (Collider2D c in body._stepColliders) {
				if (!c.isTrigger) {
					extent = Math.Min(extent, Math.Min(c._shape.width, c._shape.height));
				}
			}
			int parts = 1;
			if (!float.IsInfinity(extent) && extent > 0f) {
				float length = (float)Math.Sqrt(vx * vx + vy * vy) * dt;
				parts = Math.Min(Math.Max((int)Math.Ceiling(length / (0.5f * extent)), 1), MAX_SUBSTEPS);
			}
			for (int i = 0; i < parts; i++) {
				Vector2 current = body.velocity;
				translate(body, current.x * dt / parts, current.y * dt / parts);
				if (!float.IsInfinity(extent)) {
					resolve(body);
				}
			}

			if (body.angularVelocity != 0f) {
				Transform t = body.transform;
				t.rotation = Quaternion.Euler(0f, 0f, body.angularVelocity * dt) * t.rotation;
				foreach (Collider2D c in body._stepColliders) {
					c.UpdateShape();
				}
			}
		}

		private static void translate(Rigidbody2D body, float dx, float dy)
		{
			Transform t = body.transform;
			Vector3 p = t.position;
			t.position = new Vector3(p.x + dx, p.y + dy, p.z);
			foreach (Collider2D c in body._stepColliders) {
				c.TranslateShape(dx, dy);
			}
		}

		// Pushes the body out of the solid colliders it overlaps, along the axis of least overlap, and
		// takes away the part of its velocity that goes into them. Larger overlaps go first, so a body
		// sliding over a row of tiles is held up by the tile it stands on rather than stopped by the
		// edge of the next one.
		private static void resolve(Rigidbody2D body)
		{
			for (int iteration = 0; iteration < ITERATIONS; iteration++) {
				_pairs.Clear();
				foreach (Collider2D mine in body._stepColliders) {
					if (mine.isTrigger) {
						continue;
					}
					ColliderShape2D s = mine._shape;
					_stepList.Clear();
					Collect(s.minX, s.minY, s.maxX, s.maxY, _stepList, false);
					foreach (Collider2D other in _stepList) {
						Rigidbody2D otherBody = other._place == Place.Loose ? other._stepBody : null;
						if (other.isTrigger || otherBody == body || other.gameObject == mine.gameObject) {
							continue;
						}
						ColliderShape2D o = other._shape;
						float area = (Math.Min(s.maxX, o.maxX) - Math.Max(s.minX, o.minX)) * (Math.Min(s.maxY, o.maxY) - Math.Max(s.minY, o.minY));
						_pairs.Add(new Pair { mine = mine, other = other, otherBody = otherBody, area = area });
					}
				}
				if (_pairs.Count == 0) {
					return;
				}
				_pairs.Sort((p, q) => q.area.CompareTo(p.area));
				bool pushed = false;
				foreach (Pair pair in _pairs) {
					float nx, ny;
					float depth = ColliderShape2D.Depth(pair.mine._shape, pair.other._shape, out nx, out ny);
					if (depth <= EPS) {
						continue;
					}
					pushed = true;
					Rigidbody2D otherBody = pair.otherBody;
					if (otherBody != null && !otherBody.isKinematic && otherBody.gameObject.activeInHierarchy) {
						// Two moving bodies: each moves half the way and they stop closing in.
						translate(body, nx * depth / 2f, ny * depth / 2f);
						translate(otherBody, -nx * depth / 2f, -ny * depth / 2f);
						Vector2 va = body.velocity, vb = otherBody.velocity;
						float closing = (va.x - vb.x) * nx + (va.y - vb.y) * ny;
						if (closing < 0f) {
							body.velocity = new Vector2(va.x - nx * closing / 2f, va.y - ny * closing / 2f);
							otherBody.velocity = new Vector2(vb.x + nx * closing / 2f, vb.y + ny * closing / 2f);
						}
					} else {
						translate(body, nx * depth, ny * depth);
						Vector2 v = body.velocity;
						float into = v.x * nx + v.y * ny;
						if (into < 0f) {
							body.velocity = new Vector2(v.x - nx * into, v.y - ny * into);
						}
					}
				}
				if (!pushed) {
					return;
				}
			}
		}
		#endregion

		#region Messages
		// Finds the pairs that touch after the step and sends Enter on the first step, Stay while they
		// keep touching and Exit when they part or one of them is disabled, deactivated or destroyed.
		// A pair with a trigger counts when either side has a body or has moved; a solid pair when
		// either side has a body that isn't kinematic.
		private static void updateContacts()
		{
			foreach (Collider2D a in _loose) {
				if (!IsLive(a)) {
					continue;
				}
				ColliderShape2D s = a._shape;
				_stepList.Clear();
				Collect(s.minX - SKIN, s.minY - SKIN, s.maxX + SKIN, s.maxY + SKIN, _stepList, false);
				foreach (Collider2D b in _stepList) {
					if (b == a || (b._place == Place.Loose && b._physId < a._physId) || b.gameObject == a.gameObject) {
						continue;
					}
					Rigidbody2D bodyA = a._stepBody;
					Rigidbody2D bodyB = b._place == Place.Loose ? b._stepBody : null;
					if (bodyA != null && bodyA == bodyB) {
						continue;
					}
					bool trigger = a.isTrigger || b.isTrigger;
					bool counts = trigger
						? bodyA != null || bodyB != null || a._moved || b._moved
						: (bodyA != null && !bodyA.isKinematic) || (bodyB != null && !bodyB.isKinematic);
					if (!counts) {
						continue;
					}
					float nx, ny;
					if (ColliderShape2D.Depth(s, b._shape, out nx, out ny) < (trigger ? 0f : -SKIN)) {
						continue;
					}
					long key = a._physId < b._physId ? ((long)a._physId << 32) | (uint)b._physId : ((long)b._physId << 32) | (uint)a._physId;
					if (_nextContacts.ContainsKey(key)) {
						continue;
					}
					Contact contact;
					if (_contacts.TryGetValue(key, out contact) && contact.trigger == trigger) {
						_contacts.Remove(key);
						_messages.Add(new KeyValuePair<int, Contact>(1, contact));
					} else {
						contact = new Contact { a = a, b = b, objectA = a.gameObject, objectB = b.gameObject, trigger = trigger };
						_messages.Add(new KeyValuePair<int, Contact>(0, contact));
					}
					_nextContacts[key] = contact;
				}
			}
			foreach (Contact ended in _contacts.Values) {
				_messages.Insert(0, new KeyValuePair<int, Contact>(2, ended));
			}
			_contacts.Clear();
			Dictionary<long, Contact> swap = _contacts;
			_contacts = _nextContacts;
			_nextContacts = swap;

			KeyValuePair<int, Contact>[] messages = _messages.ToArray();
			_messages.Clear();
			foreach (KeyValuePair<int, Contact> message in messages) {
				Contact c = message.Value;
				// Every MonoBehaviour of both objects gets the other side, enabled or not, as in the engine.
				if (c.trigger) {
					c.objectA.SendMessage(_triggerMessages[message.Key], c.b);
					c.objectB.SendMessage(_triggerMessages[message.Key], c.a);
				} else {
					c.objectA.SendMessage(_collisionMessages[message.Key], new Collision2D(c.b));
					c.objectB.SendMessage(_collisionMessages[message.Key], new Collision2D(c.a));
				}
			}
		}
		#endregion
	}
}
