// Stand-in for SimpleJSON's JSON: parses JSON text into JSONClass / JSONArray / JSONData nodes.
using System;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public static class JSON
	{
		// Empty text gives a missing node (Value "", == null); malformed text throws a FormatException.
		public static JSONNode Parse(string aJSON)
		{
			if (aJSON == null || aJSON.Trim().Length == 0)
			{
				return new JSONMissing(null, null);
			}
			int pos = 0;
			JSONNode node = parseValue(aJSON, ref pos);
			skipWhite(aJSON, ref pos);
			if (pos < aJSON.Length)
			{
				throw error(aJSON, pos, "unexpected text after the value");
			}
			return node;
		}

		private static FormatException error(string s, int pos, string what)
		{
			return new FormatException("JSON Parse: " + what + " at " + pos);
		}

		private static void skipWhite(string s, ref int pos)
		{
			while (pos < s.Length && char.IsWhiteSpace(s[pos]))
			{
				pos++;
			}
		}

		private static JSONNode parseValue(string s, ref int pos)
		{
			skipWhite(s, ref pos);
			if (pos >= s.Length)
			{
				throw error(s, pos, "value expected");
			}
			char c = s[pos];
			if (c == '{')
			{
				return parseObject(s, ref pos);
			}
			if (c == '[')
			{
				return parseArray(s, ref pos);
			}
			if (c == '"')
			{
				return new JSONData(parseString(s, ref pos));
			}
			return parseLiteral(s, ref pos);
		}

		private static JSONClass parseObject(string s, ref int pos)
		{
			JSONClass obj = new JSONClass();
			pos++;
			skipWhite(s, ref pos);
			if (pos < s.Length && s[pos] == '}')
			{
				pos++;
				return obj;
			}
			while (true)
			{
				skipWhite(s, ref pos);
				if (pos >= s.Length || s[pos] != '"')
				{
					throw error(s, pos, "key expected");
				}
				string key = parseString(s, ref pos);
				skipWhite(s, ref pos);
				if (pos >= s.Length || s[pos] != ':')
				{
					throw error(s, pos, "':' expected");
				}
				pos++;
				obj.Add(key, parseValue(s, ref pos));
				skipWhite(s, ref pos);
				if (pos < s.Length && s[pos] == ',')
				{
					pos++;
					continue;
				}
				if (pos < s.Length && s[pos] == '}')
				{
					pos++;
					return obj;
				}
				throw error(s, pos, "',' or '}' expected");
			}
		}

		private static JSONArray parseArray(string s, ref int pos)
		{
			JSONArray array = new JSONArray();
			pos++;
			skipWhite(s, ref pos);
			if (pos < s.Length && s[pos] == ']')
			{
				pos++;
				return array;
			}
			while (true)
			{
				array.Add(parseValue(s, ref pos));
				skipWhite(s, ref pos);
				if (pos < s.Length && s[pos] == ',')
				{
					pos++;
					continue;
				}
				if (pos < s.Length && s[pos] == ']')
				{
					pos++;
					return array;
				}
				throw error(s, pos, "',' or ']' expected");
			}
		}

		private static string parseString(string s, ref int pos)
		{
			StringBuilder sb = new StringBuilder();
			pos++;
			while (pos < s.Length)
			{
				char c = s[pos++];
				if (c == '"')
				{
					return sb.ToString();
				}
				if (c != '\\')
				{
					sb.Append(c);
					continue;
				}
				if (pos >= s.Length)
				{
					break;
				}
				char e = s[pos++];
				switch (e)
				{
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'u':
						int code;
						if (pos + 4 > s.Length || !int.TryParse(s.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
						{
							throw error(s, pos, "bad \\u escape");
						}
						sb.Append((char)code);
						pos += 4;
						break;
					default: sb.Append(e); break;
				}
			}
			throw error(s, pos, "unterminated string");
		}

		// Numbers, true, false and null.
		private static JSONNode parseLiteral(string s, ref int pos)
		{
			int start = pos;
			while (pos < s.Length && (char.IsLetterOrDigit(s[pos]) || s[pos] == '-' || s[pos] == '+' || s[pos] == '.'))
			{
				pos++;
			}
			string token = s.Substring(start, pos - start);
			double number;
			if (token == "true" || token == "false" || token == "null"
				|| (token.Length > 0 && double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out number)))
			{
				return JSONData.Literal(token);
			}
			// An unquoted word that is neither a number nor true, false or null throws here.
			// SimpleJSON's own parser keeps such text as a string value.
			throw error(s, start, "unexpected '" + (token.Length > 0 ? token : s[start].ToString()) + "'");
		}
	}
}
