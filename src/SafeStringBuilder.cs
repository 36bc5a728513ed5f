using System;

/// <summary>
/// A string builder on one fixed buffer of maxSize characters, made once and reused after Clear.
/// It never grows: what does not fit any more is left out. Whole numbers are written straight
/// into the buffer.
/// </summary>
public class SafeStringBuilder
{
	private char[] _buffer;
	private int _length;

	public SafeStringBuilder(int maxSize)
	{
		_buffer = new char[Math.Max(0, maxSize)];
		_length = 0;
	}

	public void Append(string value)
	{
		if (value == null)
		{
			return;
		}

		int count = Math.Min(value.Length, _buffer.Length - _length);
		value.CopyTo(0, _buffer, _length, count);
		_length += count;
	}

	public void Append(char value)
	{
		if (_length < _buffer.Length)
		{
			_buffer[_length] = value;
			_length++;
		}
	}

	public void Append(bool value)
	{
		Append(value ? "True" : "False");
	}

	public void Append(int value)
	{
		Append((long)value);
	}

	public void Append(long value)
	{
		if (value < 0)
		{
			Append('-');
			// Negating in unsigned arithmetic also covers long.MinValue.
			appendDigits(unchecked((ulong)(-(value + 1)) + 1));
		}
		else
		{
			appendDigits((ulong)value);
		}
	}

	public void Append(ulong value)
	{
		appendDigits(value);
	}

	public void Append(float value)
	{
		Append(value.ToString());
	}

	public void Append(double value)
	{
		Append(value.ToString());
	}

	public void Append(object value)
	{
		if (value != null)
		{
			Append(value.ToString());
		}
	}

	public void AppendLine()
	{
		Append('\n');
	}

	public void Clear()
	{
		_length = 0;
	}

	public override string ToString()
	{
		return new string(_buffer, 0, _length);
	}

	private void appendDigits(ulong value)
	{
		int numDigits = 1;
		for (ulong rest = value / 10; rest > 0; rest /= 10)
		{
			numDigits++;
		}

		// Digits that do not fit are cut from the end, as with a string.
		int fit = Math.Min(numDigits, _buffer.Length - _length);
		for (int i = numDigits - 1; i >= 0; i--)
		{
			if (i < fit)
			{
				_buffer[_length + i] = (char)('0' + (int)(value % 10));
			}
			value /= 10;
		}
		_length += fit;
	}
}
