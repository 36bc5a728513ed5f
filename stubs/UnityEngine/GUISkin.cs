// Stand-in for Unity's GUISkin: the set of styles that the GUI calls use by default.
namespace UnityEngine
{
	public class GUISkin : ScriptableObject
	{
		GUIStyle _box = new GUIStyle();
		GUIStyle _label = new GUIStyle();
		GUIStyle _button = new GUIStyle();

		public GUIStyle box { get { return _box; } set { _box = value; } }
		public GUIStyle label { get { return _label; } set { _label = value; } }
		public GUIStyle button { get { return _button; } set { _button = value; } }
	}
}
