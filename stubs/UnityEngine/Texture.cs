// Stand-in for Unity's Texture: the base of texture assets, with a size and sampling settings.
namespace UnityEngine
{
	public class Texture : Object
	{
		FilterMode _filterMode = FilterMode.Bilinear;
		TextureWrapMode _wrapMode = TextureWrapMode.Repeat;

		protected Texture()
		{
		}

		public virtual int width { get { return 0; } }
		public virtual int height { get { return 0; } }

		public FilterMode filterMode { get { return _filterMode; } set { _filterMode = value; } }
		public TextureWrapMode wrapMode { get { return _wrapMode; } set { _wrapMode = value; } }
	}
}
