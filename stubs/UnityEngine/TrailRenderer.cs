// Stand-in for Unity's TrailRenderer: keeps how long the trail lasts; nothing is drawn.
namespace UnityEngine
{
	public class TrailRenderer : Renderer
	{
		float _time = 5f;

		public float time { get { return _time; } set { _time = value; } }
	}
}
