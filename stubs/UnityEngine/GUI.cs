// Stand-in for Unity's immediate-mode GUI: keeps its settings; the drawing calls draw nothing and buttons are never pressed.
namespace UnityEngine
{
	public static class GUI
	{
		static GUISkin _skin;
		static int _depth;
		static Color _color = Color.white;
		static Color _backgroundColor = Color.white;
		static Color _contentColor = Color.white;
		static bool _enabled = true;

		static GUI()
		{
			EngineHost.onReset += () =>
			{
				_skin = null;
				_depth = 0;
				_color = Color.white;
				_backgroundColor = Color.white;
				_contentColor = Color.white;
				_enabled = true;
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
			set { _skin = value; }
		}

		public static int depth { get { return _depth; } set { _depth = value; } }
		public static Color color { get { return _color; } set { _color = value; } }
		public static Color backgroundColor { get { return _backgroundColor; } set { _backgroundColor = value; } }
		public static Color contentColor { get { return _contentColor; } set { _contentColor = value; } }
		public static bool enabled { get { return _enabled; } set { _enabled = value; } }

		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Label(Rect position, GUIContent content) { }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { }
		public static void Box(Rect position, string text) { }
		public static void Box(Rect position, string text, GUIStyle style) { }
		public static void Box(Rect position, GUIContent content) { }
		public static void Box(Rect position, GUIContent content, GUIStyle style) { }
		public static void DrawTexture(Rect position, Texture image) { }
		public static bool Button(Rect position, string text) { return false; }
		public static bool Button(Rect position, string text, GUIStyle style) { return false; }
	}
}
