// Stand-in for Unity's Texture2D: a texture with real pixel storage (row by row from the bottom left); LoadImage takes the image's size from its header.
using System;

namespace UnityEngine
{
	public class Texture2D : Texture
	{
		int _width;
		int _height;
		Color[] _pixels;

		public Texture2D(int width, int height)
		{
			_width = Math.Max(0, width);
			_height = Math.Max(0, height);
			_pixels = new Color[_width * _height];
			name = "";
		}

		public override int width { get { return _width; } }
		public override int height { get { return _height; } }

		// Outside the texture, coordinates repeat or are clamped as the wrap mode says.
		int Index(int x, int y)
		{
			if (wrapMode == TextureWrapMode.Repeat)
			{
				x = ((x % _width) + _width) % _width;
				y = ((y % _height) + _height) % _height;
			}
			else
			{
				x = Mathf.Clamp(x, 0, _width - 1);
				y = Mathf.Clamp(y, 0, _height - 1);
			}
			return y * _width + x;
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (_pixels.Length != 0)
				_pixels[Index(x, y)] = color;
		}

		public Color32[] GetPixels32()
		{
			Color32[] result = new Color32[_pixels.Length];
			for (int i = 0; i < _pixels.Length; i++)
				result[i] = _pixels[i];
			return result;
		}

		// Uploads to the graphics card in Unity; here the pixels are already where they are read.
		public void Apply() { }

		// New size; the pixels become blank.
		public bool Resize(int width, int height)
		{
			_width = Math.Max(0, width);
			_height = Math.Max(0, height);
			_pixels = new Color[_width * _height];
			return true;
		}

		// Copies the source rectangle of the active render target (RenderTexture.active, else the blank screen) to (destX, destY).
		public void ReadPixels(Rect source, int destX, int destY)
		{
			RenderTexture target = RenderTexture.active;
			int sourceWidth = target != null ? target.width : Screen.width;
			int sourceHeight = target != null ? target.height : Screen.height;
			Color[] sourcePixels = target != null ? target.GetPixelBuffer() : null;
			int x0 = (int)source.x, y0 = (int)source.y, w = (int)source.width, h = (int)source.height;
			for (int j = 0; j < h; j++)
			{
				for (int i = 0; i < w; i++)
				{
					int sx = x0 + i, sy = y0 + j, dx = destX + i, dy = destY + j;
					if (sx < 0 || sy < 0 || sx >= sourceWidth || sy >= sourceHeight || dx < 0 || dy < 0 || dx >= _width || dy >= _height)
						continue;
					_pixels[dy * _width + dx] = sourcePixels != null ? sourcePixels[sy * sourceWidth + sx] : Color.black;
				}
			}
		}

		// Takes the size of a PNG or JPEG image from its header; the pixels are not decoded and stay blank.
		// True for any non-empty data.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0)
				return false;
			int w, h;
			if (TryReadImageSize(data, out w, out h))
				Resize(w, h);
			return true;
		}

		static bool TryReadImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			// PNG: signature, then the IHDR chunk with big-endian width and height.
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return w > 0 && h > 0;
			}
			// JPEG: walk the segments to a start-of-frame marker, which holds height then width.
			if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < d.Length)
				{
					if (d[i] != 0xFF)
						return false;
					byte marker = d[i + 1];
					if (marker == 0xFF)
					{
						i++;
						continue;
					}
					int length = (d[i + 2] << 8) | d[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						h = (d[i + 5] << 8) | d[i + 6];
						w = (d[i + 7] << 8) | d[i + 8];
						return w > 0 && h > 0;
					}
					i += 2 + length;
				}
			}
			return false;
		}
	}
}
