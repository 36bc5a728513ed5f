// Stand-in for the engine's internal 2D collision geometry: a collider's world shape (a circle or convex pieces) with the point, overlap, penetration and ray tests.
using System;

namespace UnityEngine
{
	internal sealed class ColliderShape2D
	{
		public bool isCircle;
		public float cx, cy, radius;
		public int pieceCount;
		public int[] counts = new int[0];
		public Vector2[][] vertices = new Vector2[0][];
		// Outward unit normal of the edge from vertex i to vertex i + 1 ((0, 0) for a zero-length edge).
		public Vector2[][] normals = new Vector2[0][];
		public float minX, minY, maxX, maxY;

		public float width { get { return maxX - minX; } }
		public float height { get { return maxY - minY; } }

		public void SetCircle(float x, float y, float r)
		{
			isCircle = true;
			pieceCount = 0;
			cx = x;
			cy = y;
			radius = r;
			minX = x - r;
			maxX = x + r;
			minY = y - r;
			maxY = y + r;
		}

		public void SetPieceCount(int n)
		{
			isCircle = false;
			pieceCount = n;
			if (vertices.Length < n) {
				Array.Resize(ref vertices, n);
				Array.Resize(ref normals, n);
				Array.Resize(ref counts, n);
			}
		}

		// Makes room for piece i with n vertices; the caller fills vertices[i][0..n-1], then calls Finish.
		public Vector2[] PieceBuffer(int i, int n)
		{
			if (vertices[i] == null || vertices[i].Length < n) {
				vertices[i] = new Vector2[n];
				normals[i] = new Vector2[n];
			}
			counts[i] = n;
			return vertices[i];
		}

		// An axis-aligned box from (x0, y0) to (x1, y1) as one piece (sizes may be zero).
		public void SetBox(float x0, float y0, float x1, float y1)
		{
			SetPieceCount(1);
			Vector2[] v = PieceBuffer(0, 4);
			v[0] = new Vector2(x0, y0);
			v[1] = new Vector2(x1, y0);
			v[2] = new Vector2(x1, y1);
			v[3] = new Vector2(x0, y1);
			Vector2[] n = normals[0];
			n[0] = new Vector2(0f, -1f);
			n[1] = new Vector2(1f, 0f);
			n[2] = new Vector2(0f, 1f);
			n[3] = new Vector2(-1f, 0f);
			minX = x0; minY = y0; maxX = x1; maxY = y1;
		}

		// Computes the outward edge normals and the bounding box after the pieces' vertices were written.
		public void Finish()
		{
			if (isCircle) {
				return;
			}
			minX = minY = float.PositiveInfinity;
			maxX = maxY = float.NegativeInfinity;
			for (int p = 0; p < pieceCount; p++) {
				Vector2[] v = vertices[p];
				Vector2[] n = normals[p];
				int count = counts[p];
				float area = 0f;
				for (int i = 0; i < count; i++) {
					Vector2 a = v[i];
					Vector2 b = v[(i + 1) % count];
					area += a.x * b.y - b.x * a.y;
					if (a.x < minX) minX = a.x;
					if (a.x > maxX) maxX = a.x;
					if (a.y < minY) minY = a.y;
					if (a.y > maxY) maxY = a.y;
				}
				float sign = area >= 0f ? 1f : -1f;
				for (int i = 0; i < count; i++) {
					Vector2 a = v[i];
					Vector2 b = v[(i + 1) % count];
					float ex = b.x - a.x, ey = b.y - a.y;
					float len = (float)Math.Sqrt(ex * ex + ey * ey);
					n[i] = len > 1e-9f ? new Vector2(sign * ey / len, -sign * ex / len) : new Vector2(0f, 0f);
				}
			}
		}

		public void Translate(float dx, float dy)
		{
			cx += dx;
			cy += dy;
			minX += dx; maxX += dx; minY += dy; maxY += dy;
			for (int p = 0; p < pieceCount; p++) {
				Vector2[] v = vertices[p];
				for (int i = 0; i < counts[p]; i++) {
					v[i] = new Vector2(v[i].x + dx, v[i].y + dy);
				}
			}
		}

		public bool BoundsOverlap(float x0, float y0, float x1, float y1)
		{
			return minX <= x1 && maxX >= x0 && minY <= y1 && maxY >= y0;
		}

		public bool ContainsPoint(float x, float y)
		{
			if (isCircle) {
				float dx = x - cx, dy = y - cy;
				return dx * dx + dy * dy <= radius * radius;
			}
			if (!BoundsOverlap(x, y, x, y)) {
				return false;
			}
			for (int p = 0; p < pieceCount; p++) {
				Vector2[] v = vertices[p];
				Vector2[] n = normals[p];
				bool inside = counts[p] >= 3;
				for (int i = 0; i < counts[p] && inside; i++) {
					inside = n[i].x * (x - v[i].x) + n[i].y * (y - v[i].y) <= 1e-6f;
				}
				if (inside) {
					return true;
				}
			}
			return false;
		}

		// Overlap of the two shapes along their separating axis of least overlap: positive when they
		// overlap (the penetration depth), negative when apart. Every pair of pieces is tested; the
		// deepest pair gives the result. (nx, ny) points from b towards a: the way a leaves b.
		public static float Depth(ColliderShape2D a, ColliderShape2D b, out float nx, out float ny)
		{
			float best = float.NegativeInfinity;
			nx = 0f;
			ny = 1f;
			int na = a.isCircle ? 1 : a.pieceCount;
			int nb = b.isCircle ? 1 : b.pieceCount;
			for (int i = 0; i < na; i++) {
				for (int j = 0; j < nb; j++) {
					float px, py;
					float d = PieceDepth(a, a.isCircle ? -1 : i, b, b.isCircle ? -1 : j, out px, out py);
					if (d > best) {
						best = d;
						nx = px;
						ny = py;
					}
				}
			}
			return best;
		}

		// Separating-axis test between piece ia of a and piece ib of b (-1 = the shape's circle).
		public static float PieceDepth(ColliderShape2D a, int ia, ColliderShape2D b, int ib, out float nx, out float ny)
		{
			nx = 0f;
			ny = 1f;
			if (ia < 0 && ib < 0) {
				float dx = a.cx - b.cx, dy = a.cy - b.cy;
				float dist = (float)Math.Sqrt(dx * dx + dy * dy);
				if (dist > 1e-9f) {
					nx = dx / dist;
					ny = dy / dist;
				}
				return a.radius + b.radius - dist;
			}
			float best = float.PositiveInfinity;
			if (ia >= 0) {
				testAxes(a, ia, b, ib, a.normals[ia], a.counts[ia], ref best, ref nx, ref ny);
			}
			if (ib >= 0) {
				testAxes(a, ia, b, ib, b.normals[ib], b.counts[ib], ref best, ref nx, ref ny);
			}
			// A circle against a polygon also needs the axis from the polygon's nearest vertex to the centre.
			if (ia < 0 || ib < 0) {
				ColliderShape2D circle = ia < 0 ? a : b;
				ColliderShape2D poly = ia < 0 ? b : a;
				int piece = ia < 0 ? ib : ia;
				Vector2[] v = poly.vertices[piece];
				float bestDist = float.PositiveInfinity, ax = 0f, ay = 0f;
				for (int i = 0; i < poly.counts[piece]; i++) {
					float dx = circle.cx - v[i].x, dy = circle.cy - v[i].y;
					float d2 = dx * dx + dy * dy;
					if (d2 < bestDist) {
						bestDist = d2;
						ax = dx;
						ay = dy;
					}
				}
				float len = (float)Math.Sqrt(bestDist);
				if (len > 1e-9f) {
					Vector2[] axis = { new Vector2(ax / len, ay / len) };
					testAxes(a, ia, b, ib, axis, 1, ref best, ref nx, ref ny);
				}
			}
			return best;
		}

		private static void testAxes(ColliderShape2D a, int ia, ColliderShape2D b, int ib, Vector2[] axes, int count, ref float best, ref float nx, ref float ny)
		{
			for (int i = 0; i < count; i++) {
				float ax = axes[i].x, ay = axes[i].y;
				if (ax == 0f && ay == 0f) {
					continue;
				}
				float a0, a1, b0, b1;
				project(a, ia, ax, ay, out a0, out a1);
				project(b, ib, ax, ay, out b0, out b1);
				float pushNegative = a1 - b0;
				float pushPositive = b1 - a0;
				float depth = Math.Min(pushNegative, pushPositive);
				if (depth < best) {
					best = depth;
					if (pushPositive <= pushNegative) {
						nx = ax;
						ny = ay;
					} else {
						nx = -ax;
						ny = -ay;
					}
				}
			}
		}

		private static void project(ColliderShape2D s, int piece, float ax, float ay, out float min, out float max)
		{
			if (piece < 0) {
				float c = s.cx * ax + s.cy * ay;
				min = c - s.radius;
				max = c + s.radius;
				return;
			}
			Vector2[] v = s.vertices[piece];
			min = float.PositiveInfinity;
			max = float.NegativeInfinity;
			for (int i = 0; i < s.counts[piece]; i++) {
				float d = v[i].x * ax + v[i].y * ay;
				if (d < min) min = d;
				if (d > max) max = d;
			}
		}

		// Distance along the unit direction (dx, dy) from (ox, oy) to the shape, within maxDistance.
		// A ray that starts inside hits at distance 0 with the normal against the ray.
		public bool Raycast(float ox, float oy, float dx, float dy, float maxDistance, out float distance, out float nx, out float ny)
		{
			distance = float.PositiveInfinity;
			nx = ny = 0f;
			bool hit = false;
			if (isCircle) {
				float mx = ox - cx, my = oy - cy;
				float b = mx * dx + my * dy;
				float c = mx * mx + my * my - radius * radius;
				if (c <= 0f) {
					distance = 0f;
					nx = -dx;
					ny = -dy;
					return true;
				}
				float disc = b * b - c;
				if (disc < 0f) {
					return false;
				}
				float t = -b - (float)Math.Sqrt(disc);
				if (t < 0f || t > maxDistance) {
					return false;
				}
				distance = t;
				nx = (ox + dx * t - cx) / radius;
				ny = (oy + dy * t - cy) / radius;
				return true;
			}
			for (int p = 0; p < pieceCount; p++) {
				if (counts[p] < 3) {
					continue;
				}
				Vector2[] v = vertices[p];
				Vector2[] n = normals[p];
				float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
				float enx = 0f, eny = 0f;
				bool miss = false;
				for (int i = 0; i < counts[p] && !miss; i++) {
					if (n[i].x == 0f && n[i].y == 0f) {
						continue;
					}
					float s = n[i].x * (ox - v[i].x) + n[i].y * (oy - v[i].y);
					float k = n[i].x * dx + n[i].y * dy;
					if (k == 0f) {
						miss = s > 0f;
					} else if (k < 0f) {
						float t = -s / k;
						if (t > tEnter) {
							tEnter = t;
							enx = n[i].x;
							eny = n[i].y;
						}
					} else {
						tExit = Math.Min(tExit, -s / k);
					}
					miss = miss || tEnter > tExit;
				}
				if (miss || tExit < 0f) {
					continue;
				}
				float tHit = tEnter;
				if (tHit <= 0f) {
					tHit = 0f;
					enx = -dx;
					eny = -dy;
				}
				if (tHit <= maxDistance && tHit < distance) {
					distance = tHit;
					nx = enx;
					ny = eny;
					hit = true;
				}
			}
			return hit;
		}
	}
}
