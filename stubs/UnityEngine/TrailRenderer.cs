// Stand-in for Unity's TrailRenderer: keeps how long the trail lasts and its widths; nothing is drawn.
namespace UnityEngine
{
	public class TrailRenderer : Renderer
	{
		float _time = 5f;
		float _startWidth = 1f;
		float _endWidth = 1f;
		bool _autodestruct;

		public float time { get { return _time; } set { _time = value; } }
		public float startWidth { get { return _startWidth; } set { _startWidth = value; } }
		public float endWidth { get { return _endWidth; } set { _endWidth = value; } }
		public bool autodestruct { get { return _autodestruct; } set { _autodestruct = value; } }
	}
}
