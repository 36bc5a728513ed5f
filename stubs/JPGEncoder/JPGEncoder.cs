// Stand-in for the JPGEncoder script: takes a copy of a texture's pixels and encodes them as a JPEG on a worker thread with StbImageWriteSharp.
using System;
using System.IO;
using System.Threading.Tasks;
using StbImageWriteSharp;
using UnityEngine;

public class JPGEncoder
{
	private Task<byte[]> _encoding;

	public JPGEncoder(Texture2D texture, float quality)
	{
		int width = texture.width;
		int height = texture.height;
		Color32[] pixels = texture.GetPixels32();
		int jpegQuality = Math.Clamp((int)Math.Round(quality), 1, 100);
		_encoding = Task.Run(() => encode(pixels, width, height, jpegQuality));
	}

	public bool isDone
	{
		get { return _encoding.IsCompleted; }
	}

	// Waits for the encoding when it has not finished yet.
	public byte[] GetBytes()
	{
		return _encoding.Result;
	}

	private static byte[] encode(Color32[] pixels, int width, int height, int quality)
	{
		// Texture rows run from the bottom up, JPEG rows from the top down.
		byte[] rgb = new byte[width * height * 3];
		for (int y = 0; y < height; y++)
		{
			int source = (height - 1 - y) * width;
			int target = y * width * 3;
			for (int x = 0; x < width; x++)
			{
				Color32 c = pixels[source + x];
				rgb[target + x * 3] = c.r;
				rgb[target + x * 3 + 1] = c.g;
				rgb[target + x * 3 + 2] = c.b;
			}
		}
		using (MemoryStream stream = new MemoryStream())
		{
			new ImageWriter().WriteJpg(rgb, width, height, ColorComponents.RedGreenBlue, stream, quality);
			return stream.ToArray();
		}
	}
}
