// Stand-in for Unity's RenderTexture: a texture that cameras would draw into; it has its own pixel buffer, blank unless written.
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		static RenderTexture _active;

		int _width;
		int _height;
		int _depth;
		Color[] _pixels;

		static RenderTexture()
		{
			EngineHost.onReset += () => _active = null;
		}

		public RenderTexture(int width, int height, int depth)
		{
			_width = width;
			_height = height;
			_depth = depth;
			name = "";
		}

		// The render target that Texture2D.ReadPixels reads (null: the screen).
		public static RenderTexture active { get { return _active; } set { _active = value; } }

		public override int width { get { return _width; } set { _width = value; _pixels = null; } }
		public override int height { get { return _height; } set { _height = value; _pixels = null; } }
		public int depth { get { return _depth; } set { _depth = value; } }

		public bool Create()
		{
			GetPixelBuffer();
			return true;
		}

		public void Release() { _pixels = null; }

		public bool IsCreated() { return _pixels != null; }

		// Row by row from the bottom-left pixel.
		internal Color[] GetPixelBuffer()
		{
			if (_pixels == null)
				_pixels = new Color[_width * _height];
			return _pixels;
		}
	}
}
