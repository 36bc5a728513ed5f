// Stand-in for Unity's GUISkin: the set of styles that the GUI calls use by default.
namespace UnityEngine
{
	public class GUISkin : ScriptableObject
	{
		GUIStyle _box = new GUIStyle();

		public GUIStyle box { get { return _box; } set { _box = value; } }
	}
}
