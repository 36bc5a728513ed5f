// Stand-in for Unity's RenderTexture: a texture that cameras would draw into; it has its own pixel buffer, blank unless written.
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		static RenderTexture _active;

		readonly int _width;
		readonly int _height;
		Color[] _pixels;

		static RenderTexture()
		{
			EngineHost.onReset += () => _active = null;
		}

		public RenderTexture(int width, int height, int depth)
		{
			_width = width;
			_height = height;
			name = "";
		}

		// The render target that Texture2D.ReadPixels reads (null: the screen).
		public static RenderTexture active { get { return _active; } set { _active = value; } }

		public override int width { get { return _width; } }
		public override int height { get { return _height; } }

		// Row by row from the bottom-left pixel.
		internal Color[] GetPixelBuffer()
		{
			if (_pixels == null)
				_pixels = new Color[_width * _height];
			return _pixels;
		}
	}
}
