// Stand-in for SimpleJSON's JSONNode: the base of every JSON value (object, array, string/number, missing key).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public class JSONNode : IEnumerable
	{
		public virtual JSONNode this[string aKey]
		{
			get { return new JSONMissing(this, aKey); }
			set { }
		}

		public virtual JSONNode this[int aIndex]
		{
			get { return new JSONMissing(null, null); }
			set { }
		}

		public virtual string Value
		{
			get { return string.Empty; }
			set { }
		}

		public virtual int Count
		{
			get { return 0; }
		}

		public virtual void Add(string aKey, JSONNode aItem)
		{
		}

		public virtual void Add(JSONNode aItem)
		{
			Add(null, aItem);
		}

		public virtual JSONNode Remove(string aKey)
		{
			return null;
		}

		public virtual JSONNode Remove(int aIndex)
		{
			return null;
		}

		public virtual JSONNode Remove(JSONNode aNode)
		{
			return aNode;
		}

		public virtual IEnumerable<JSONNode> Childs
		{
			get { yield break; }
		}

		public virtual IEnumerable<string> Keys
		{
			get { yield break; }
		}

		public virtual IEnumerator GetEnumerator()
		{
			foreach (JSONNode child in Childs)
			{
				yield return child;
			}
		}

		public virtual int AsInt
		{
			get
			{
				// Goes through the double, so "1.5" gives 1 here, where SimpleJSON's int parse
				// gives 0.
				double d = AsDouble;
				if (d >= int.MaxValue) return int.MaxValue;
				if (d <= int.MinValue) return int.MinValue;
				return (int)d;
			}
			set { setLiteral(value.ToString(CultureInfo.InvariantCulture)); }
		}

		public virtual float AsFloat
		{
			get { return (float)AsDouble; }
			set { setLiteral(value.ToString("R", CultureInfo.InvariantCulture)); }
		}

		public virtual double AsDouble
		{
			get
			{
				double d;
				if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				{
					return d;
				}
				bool b;
				if (bool.TryParse(Value, out b))
				{
					return b ? 1 : 0;
				}
				return 0;
			}
			set { setLiteral(value.ToString("R", CultureInfo.InvariantCulture)); }
		}

		public virtual bool AsBool
		{
			// "0" gives false here; SimpleJSON's AsBool is true for any non-empty text other than
			// true or false.
			get
			{
				bool b;
				if (bool.TryParse(Value, out b))
				{
					return b;
				}
				double d;
				if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				{
					return d != 0;
				}
				return false;
			}
			set { setLiteral(value ? "true" : "false"); }
		}

		// Number and true/false setter: a value node keeps the text unquoted; a missing node becomes one.
		protected virtual void setLiteral(string text)
		{
			Value = text;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			WriteTo(sb);
			return sb.ToString();
		}

		internal virtual void WriteTo(StringBuilder sb)
		{
			sb.Append("null");
		}

		internal static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < ' ')
						{
							sb.Append("\\u").Append(((int)c).ToString("x4"));
						}
						else
						{
							sb.Append(c);
						}
						break;
				}
			}
			sb.Append('"');
		}

		public static implicit operator JSONNode(string s)
		{
			return s == null ? null : new JSONData(s);
		}

		public static implicit operator string(JSONNode d)
		{
			return ((object)d == null || d is JSONMissing) ? null : d.Value;
		}

		// A missing key's node compares equal to null, as a real null does.
		public static bool operator ==(JSONNode a, object b)
		{
			if (ReferenceEquals(a, b))
			{
				return true;
			}
			bool aNull = (object)a == null || a is JSONMissing;
			bool bNull = b == null || b is JSONMissing;
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			string s = b as string;
			if (s != null)
			{
				return a is JSONData && a.Value == s;
			}
			return false;
		}

		public static bool operator !=(JSONNode a, object b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return this == obj;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
