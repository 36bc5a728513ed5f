/*
 * Keeps the last 30 messages in a fixed ring of strings. Log overwrites the oldest slot once the
 * ring is full. ToString lists the stored messages newest first, one per line, and reuses a single
 * builder.
 */
using System;

public class Logger
{
    public const int MAX_STRING_SIZE = 32768;
    public const int MAX_LINES = 30;

    private SafeStringBuilder _sb;
    private string[] _lines;
    private int _currentLine;
    private int _numLines;

    public Logger()
    {
        _sb = new SafeStringBuilder(MAX_STRING_SIZE);
        _lines = new string[MAX_LINES];
        Clear();
    }

    public void Clear()
    {
        for (int i = 0; i < _lines.Length; i++ )
        {
            _lines[i] = String.Empty;
        }
        _currentLine = 0;
        _numLines = 0;
    }

    public void Log(string msg)
    {
        _lines[_currentLine] = msg;
        _currentLine++;

        // After the 30th message the write slot wraps from 30 back to 0.
        while (_currentLine >= _lines.Length)
        {
            _currentLine -= _lines.Length;
        }

        _numLines++;
        if (_numLines >= _lines.Length)
        {
            _numLines = _lines.Length;
        }
    }

    public override string ToString()
    {
        _sb.Clear();

        // Starts at the newest message; stepping below slot 0 wraps to slot 29.
        int line = _currentLine - 1;
        // display lines backwards from most recent added message
        for (int i = 0; i < _numLines; i++)
        {
            while (line < 0)
            {
                line += _lines.Length;
            }
            _sb.Append(_lines[line]);
            _sb.AppendLine();
            line--;
        }
        return _sb.ToString();
    }
}
