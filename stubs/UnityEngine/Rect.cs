// Stand-in for Unity's Rect: an axis-aligned 2D rectangle value (x, y, width, height) with Unity's min/max set rules.
using System.Globalization;

namespace UnityEngine
{
	public struct Rect
	{
		float _x;
		float _y;
		float _width;
		float _height;

		public Rect(float left, float top, float width, float height)
		{
			_x = left;
			_y = top;
			_width = width;
			_height = height;
		}

		public Rect(Rect source)
		{
			_x = source._x;
			_y = source._y;
			_width = source._width;
			_height = source._height;
		}

		public float x { get { return _x; } set { _x = value; } }
		public float y { get { return _y; } set { _y = value; } }
		public float width { get { return _width; } set { _width = value; } }
		public float height { get { return _height; } set { _height = value; } }

		public Vector2 center
		{
			get { return new Vector2(_x + _width / 2f, _y + _height / 2f); }
			set { _x = value.x - _width / 2f; _y = value.y - _height / 2f; }
		}

		// Setting a min edge keeps the max edge where it is; setting a max edge keeps the min edge.
		public float xMin
		{
			get { return _x; }
			set { float oldMax = xMax; _x = value; _width = oldMax - _x; }
		}

		public float yMin
		{
			get { return _y; }
			set { float oldMax = yMax; _y = value; _height = oldMax - _y; }
		}

		public float xMax
		{
			get { return _width + _x; }
			set { _width = value - _x; }
		}

		public float yMax
		{
			get { return _height + _y; }
			set { _height = value - _y; }
		}

		// The min edges are inside, the max edges outside.
		public bool Contains(Vector2 point)
		{
			return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		}

		public bool Contains(Vector3 point)
		{
			return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		}

		public static bool operator ==(Rect lhs, Rect rhs)
		{
			return lhs._x == rhs._x && lhs._y == rhs._y && lhs._width == rhs._width && lhs._height == rhs._height;
		}

		public static bool operator !=(Rect lhs, Rect rhs) { return !(lhs == rhs); }

		public override bool Equals(object other) { return other is Rect && this == (Rect)other; }
		public override int GetHashCode() { return _x.GetHashCode() ^ (_width.GetHashCode() << 2) ^ (_y.GetHashCode() >> 2) ^ (_height.GetHashCode() >> 1); }

		public override string ToString()
		{
			CultureInfo c = CultureInfo.InvariantCulture;
			return "(x:" + _x.ToString("F2", c) + ", y:" + _y.ToString("F2", c) + ", width:" + _width.ToString("F2", c) + ", height:" + _height.ToString("F2", c) + ")";
		}
	}
}
