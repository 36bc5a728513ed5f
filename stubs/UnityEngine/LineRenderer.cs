// Stand-in for Unity's LineRenderer: keeps its points; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class LineRenderer : Renderer
	{
		readonly List<Vector3> _positions = new List<Vector3> { Vector3.zero, Vector3.zero };

		public void SetVertexCount(int count)
		{
			if (count < 0)
				count = 0;
			while (_positions.Count > count)
				_positions.RemoveAt(_positions.Count - 1);
			while (_positions.Count < count)
				_positions.Add(Vector3.zero);
		}

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= _positions.Count)
			{
				Debug.LogError("LineRenderer.SetPosition index out of bounds!");
				return;
			}
			_positions[index] = position;
		}
	}
}
