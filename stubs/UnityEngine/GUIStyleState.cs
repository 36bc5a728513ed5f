// Stand-in for Unity's GUIStyleState: the text colour and background of one state of a GUIStyle.
namespace UnityEngine
{
	public class GUIStyleState
	{
		Color _textColor = Color.black;
		Texture2D _background;

		public GUIStyleState()
		{
		}

		internal GUIStyleState(GUIStyleState other)
		{
			_textColor = other._textColor;
			_background = other._background;
		}

		public Color textColor { get { return _textColor; } set { _textColor = value; } }
		public Texture2D background { get { return _background; } set { _background = value; } }
	}
}
