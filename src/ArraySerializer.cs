using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// Turns float, int and string arrays into bytes (cloud files) or a string (PlayerPrefs) and back;
/// each reader takes exactly what its writer made. A null array is written as an empty one, and
/// empty data reads back as an empty array. The byte readers keep every whole value and drop a
/// cut-short tail, since the cloud loads that call them have no error path; the string readers
/// throw on malformed text, which the PlayerPrefs loads catch and retry.
/// Bytes: floats and ints are 4 little-endian bytes each; each string is its UTF-8 byte count
/// (4 bytes) followed by its UTF-8 bytes.
/// Strings: numbers are comma-separated in invariant culture (floats round-trip); each string is
/// written as its length, a colon and the string itself, so any character may appear in it.
/// </summary>
public static class ArraySerializer
{
	public static byte[] FloatArrayToBytes(float[] array)
	{
		if (array == null)
		{
			return new byte[0];
		}

		byte[] bytes = new byte[array.Length * 4];
		for (int i = 0; i < array.Length; i++)
		{
			writeInt(bytes, i * 4, BitConverter.ToInt32(BitConverter.GetBytes(array[i]), 0));
		}
		return bytes;
	}

	public static float[] BytesToFloatArray(byte[] bytes)
	{
		int[] bits = BytesToIntArray(bytes);
		float[] array = new float[bits.Length];
		for (int i = 0; i < bits.Length; i++)
		{
			array[i] = BitConverter.ToSingle(BitConverter.GetBytes(bits[i]), 0);
		}
		return array;
	}

	public static byte[] IntArrayToBytes(int[] array)
	{
		if (array == null)
		{
			return new byte[0];
		}

		byte[] bytes = new byte[array.Length * 4];
		for (int i = 0; i < array.Length; i++)
		{
			writeInt(bytes, i * 4, array[i]);
		}
		return bytes;
	}

	public static int[] BytesToIntArray(byte[] bytes)
	{
		if (bytes == null)
		{
			return new int[0];
		}
		int[] array = new int[bytes.Length / 4];
		for (int i = 0; i < array.Length; i++)
		{
			array[i] = readInt(bytes, i * 4);
		}
		return array;
	}

	public static byte[] StringArrayToBytes(string[] array)
	{
		List<byte> bytes = new List<byte>();
		if (array != null)
		{
			byte[] length = new byte[4];
			for (int i = 0; i < array.Length; i++)
			{
				byte[] text = Encoding.UTF8.GetBytes(array[i] ?? string.Empty);
				writeInt(length, 0, text.Length);
				bytes.AddRange(length);
				bytes.AddRange(text);
			}
		}
		return bytes.ToArray();
	}

	public static string[] BytesToStringArray(byte[] bytes)
	{
		List<string> array = new List<string>();
		if (bytes != null)
		{
			int position = 0;
			while (position < bytes.Length)
			{
				if (bytes.Length - position < 4)
				{
					break;
				}
				int length = readInt(bytes, position);
				position += 4;
				if (length < 0 || length > bytes.Length - position)
				{
					break;
				}
				array.Add(Encoding.UTF8.GetString(bytes, position, length));
				position += length;
			}
		}
		return array.ToArray();
	}

	public static string FloatArrayToString(float[] array)
	{
		if (array == null)
		{
			return string.Empty;
		}

		string[] parts = new string[array.Length];
		for (int i = 0; i < array.Length; i++)
		{
			parts[i] = array[i].ToString("R", CultureInfo.InvariantCulture);
		}
		return string.Join(",", parts);
	}

	public static float[] StringToFloatArray(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return new float[0];
		}

		string[] parts = text.Split(',');
		float[] array = new float[parts.Length];
		for (int i = 0; i < parts.Length; i++)
		{
			array[i] = float.Parse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture);
		}
		return array;
	}

	public static string IntArrayToString(int[] array)
	{
		if (array == null)
		{
			return string.Empty;
		}

		string[] parts = new string[array.Length];
		for (int i = 0; i < array.Length; i++)
		{
			parts[i] = array[i].ToString(CultureInfo.InvariantCulture);
		}
		return string.Join(",", parts);
	}

	public static int[] StringToIntArray(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return new int[0];
		}

		string[] parts = text.Split(',');
		int[] array = new int[parts.Length];
		for (int i = 0; i < parts.Length; i++)
		{
			array[i] = int.Parse(parts[i], NumberStyles.Integer, CultureInfo.InvariantCulture);
		}
		return array;
	}

	public static string StringArrayToString(string[] array)
	{
		StringBuilder text = new StringBuilder();
		if (array != null)
		{
			for (int i = 0; i < array.Length; i++)
			{
				string value = array[i] ?? string.Empty;
				text.Append(value.Length.ToString(CultureInfo.InvariantCulture));
				text.Append(':');
				text.Append(value);
			}
		}
		return text.ToString();
	}

	public static string[] StringToStringArray(string text)
	{
		List<string> array = new List<string>();
		if (text != null)
		{
			int position = 0;
			while (position < text.Length)
			{
				int colon = text.IndexOf(':', position);
				if (colon < 0)
				{
					throw new FormatException("ArraySerializer: no length before character " + position);
				}
				int length = int.Parse(text.Substring(position, colon - position), NumberStyles.None, CultureInfo.InvariantCulture);
				position = colon + 1;
				if (length > text.Length - position)
				{
					throw new FormatException("ArraySerializer: string of " + length + " characters does not fit at character " + position);
				}
				array.Add(text.Substring(position, length));
				position += length;
			}
		}
		return array.ToArray();
	}

	private static void writeInt(byte[] bytes, int offset, int value)
	{
		bytes[offset] = (byte)value;
		bytes[offset + 1] = (byte)(value >> 8);
		bytes[offset + 2] = (byte)(value >> 16);
		bytes[offset + 3] = (byte)(value >> 24);
	}

	private static int readInt(byte[] bytes, int offset)
	{
		return bytes[offset] | (bytes[offset + 1] << 8) | (bytes[offset + 2] << 16) | (bytes[offset + 3] << 24);
	}
}
