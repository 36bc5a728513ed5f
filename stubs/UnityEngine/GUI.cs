// Stand-in for Unity's immediate-mode GUI: keeps its skin and depth; the drawing calls draw nothing.
namespace UnityEngine
{
	public static class GUI
	{
		static GUISkin _skin;
		static int _depth;

		static GUI()
		{
			EngineHost.onReset += () =>
			{
				_skin = null;
				_depth = 0;
			};
		}

		public static GUISkin skin
		{
			get
			{
				if (_skin == null)
					_skin = ScriptableObject.CreateInstance<GUISkin>();
				return _skin;
			}
		}

		public static int depth { get { return _depth; } set { _depth = value; } }

		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Box(Rect position, GUIContent content) { }
		public static void DrawTexture(Rect position, Texture image) { }
	}
}
