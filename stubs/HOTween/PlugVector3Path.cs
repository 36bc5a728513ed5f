// Stand-in for HOTween's PlugVector3Path: moves a Vector3 member from its start value through the given points, at even speed along the path.
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween.Plugins
{
	public class PlugVector3Path : ABSTweenPlugin
	{
		private const int SAMPLES_PER_SEGMENT = 16;

		private readonly Vector3[] _path;
		private Vector3[] _points;
		// Path length up to each sample, the samples evenly spread over the segments' parameter.
		private float[] _lengths;

		public PlugVector3Path(Vector3[] p_path, PathType p_pathType)
		{
			// Curved is the only path type: a curve through the points.
			_path = p_path;
		}

		/// <summary>Builds the path from the member's start value through the given points.</summary>
		internal void Startup(Vector3 start)
		{
			List<Vector3> points = new List<Vector3>();
			points.Add(start);
			foreach (Vector3 point in _path)
			{
				if (point != points[points.Count - 1])
				{
					points.Add(point);
				}
			}
			_points = points.ToArray();
			int segments = _points.Length - 1;
			_lengths = new float[segments * SAMPLES_PER_SEGMENT + 1];
			Vector3 previous = _points[0];
			for (int i = 1; i < _lengths.Length; i++)
			{
				Vector3 current = pointAt((float)i / SAMPLES_PER_SEGMENT);
				_lengths[i] = _lengths[i - 1] + Vector3.Distance(previous, current);
				previous = current;
			}
		}

		/// <summary>The position at fraction t (0 to 1) of the path's length.</summary>
		internal Vector3 Evaluate(float t)
		{
			if (_points.Length == 1 || t <= 0f)
			{
				return _points[0];
			}
			if (t >= 1f)
			{
				return _points[_points.Length - 1];
			}
			float distance = t * _lengths[_lengths.Length - 1];
			int i = 1;
			while (i < _lengths.Length - 1 && _lengths[i] < distance)
			{
				i++;
			}
			float sampleLength = _lengths[i] - _lengths[i - 1];
			float part = sampleLength > 0f ? (distance - _lengths[i - 1]) / sampleLength : 0f;
			return pointAt((i - 1 + part) / SAMPLES_PER_SEGMENT);
		}

		/// <summary>The point at segment parameter u (segment index plus fraction): a Catmull-Rom curve through the points.</summary>
		private Vector3 pointAt(float u)
		{
			int segment = Mathf.Min(Mathf.FloorToInt(u), _points.Length - 2);
			float t = u - segment;
			Vector3 p1 = _points[segment];
			Vector3 p2 = _points[segment + 1];
			Vector3 p0 = segment > 0 ? _points[segment - 1] : p1;
			Vector3 p3 = segment + 2 < _points.Length ? _points[segment + 2] : p2;
			return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (t * t) + (3f * p1 - p0 - 3f * p2 + p3) * (t * t * t));
		}
	}
}
