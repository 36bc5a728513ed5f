// Stand-in for Unity's GUIStyle: how GUI text and boxes look; keeps what is set.
namespace UnityEngine
{
	public class GUIStyle
	{
		GUIStyleState _normal = new GUIStyleState();
		TextAnchor _alignment = TextAnchor.UpperLeft;
		FontStyle _fontStyle = FontStyle.Normal;
		int _fontSize;
		bool _wordWrap;

		public GUIStyle()
		{
		}

		// A copy of other, with a copy of its state.
		public GUIStyle(GUIStyle other)
		{
			_normal = new GUIStyleState(other._normal);
			_alignment = other._alignment;
			_fontStyle = other._fontStyle;
			_fontSize = other._fontSize;
			_wordWrap = other._wordWrap;
		}

		public GUIStyleState normal { get { return _normal; } }
		public TextAnchor alignment { get { return _alignment; } set { _alignment = value; } }
		public FontStyle fontStyle { get { return _fontStyle; } set { _fontStyle = value; } }
		public int fontSize { get { return _fontSize; } set { _fontSize = value; } }
		public bool wordWrap { get { return _wordWrap; } set { _wordWrap = value; } }
	}
}
