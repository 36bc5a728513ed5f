// Stand-in for Unity's GUIContent: the text that a GUI element shows.
namespace UnityEngine
{
	public class GUIContent
	{
		public GUIContent(string text)
		{
			this.text = text;
		}

		public static GUIContent none { get { return new GUIContent(""); } }

		public string text { get; set; }
	}
}
