// Stand-in for Unity's GUIStyle: how GUI text and boxes look; keeps what is set.
namespace UnityEngine
{
	public class GUIStyle
	{
		GUIStyleState _normal = new GUIStyleState();
		GUIStyleState _hover = new GUIStyleState();
		GUIStyleState _active = new GUIStyleState();
		TextAnchor _alignment = TextAnchor.UpperLeft;
		FontStyle _fontStyle = FontStyle.Normal;
		int _fontSize;
		bool _wordWrap;
		bool _richText = true;

		public GUIStyle()
		{
			name = "";
		}

		// A copy of other, with copies of its states.
		public GUIStyle(GUIStyle other)
		{
			name = other.name;
			_normal = new GUIStyleState(other._normal);
			_hover = new GUIStyleState(other._hover);
			_active = new GUIStyleState(other._active);
			_alignment = other._alignment;
			_fontStyle = other._fontStyle;
			_fontSize = other._fontSize;
			_wordWrap = other._wordWrap;
			_richText = other._richText;
		}

		public string name { get; set; }
		public GUIStyleState normal { get { return _normal; } set { _normal = value; } }
		public GUIStyleState hover { get { return _hover; } set { _hover = value; } }
		public GUIStyleState active { get { return _active; } set { _active = value; } }
		public TextAnchor alignment { get { return _alignment; } set { _alignment = value; } }
		public FontStyle fontStyle { get { return _fontStyle; } set { _fontStyle = value; } }
		public int fontSize { get { return _fontSize; } set { _fontSize = value; } }
		public bool wordWrap { get { return _wordWrap; } set { _wordWrap = value; } }
		public bool richText { get { return _richText; } set { _richText = value; } }
	}
}
