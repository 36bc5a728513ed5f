// Stand-in for Unity's immediate-mode GUI: keeps its skin and depth and the texts of the last GUI pass; the drawing calls draw nothing.
using System.Collections.Generic;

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

		// Stand-in only: each text that Label wrote in the last frame's GUI pass, once (the host prints them).
		public static readonly List<string> labels = new List<string>();

		public static void Label(Rect position, string text, GUIStyle style)
		{
			if (!labels.Contains(text)) labels.Add(text);
		}

		public static void Box(Rect position, GUIContent content) { }
		public static void DrawTexture(Rect position, Texture image) { }
	}
}
