// Stand-in for Unity's GUIContent: the text, image and tooltip that a GUI element shows.
namespace UnityEngine
{
	public class GUIContent
	{
		public GUIContent()
		{
			text = "";
			tooltip = "";
		}

		public GUIContent(string text) : this()
		{
			this.text = text;
		}

		public GUIContent(Texture image) : this()
		{
			this.image = image;
		}

		public GUIContent(string text, Texture image) : this(text)
		{
			this.image = image;
		}

		public GUIContent(GUIContent src)
		{
			text = src.text;
			image = src.image;
			tooltip = src.tooltip;
		}

		public static GUIContent none { get { return new GUIContent(""); } }

		public string text { get; set; }
		public Texture image { get; set; }
		public string tooltip { get; set; }
	}
}
