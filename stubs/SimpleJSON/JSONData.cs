// Stand-in for SimpleJSON's JSONData: a string, number, true/false or null value.
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public class JSONData : JSONNode
	{
		private string _data;
		// Numbers, true/false and null are written without quotes.
		private bool _isLiteral;

		public JSONData(string aData)
		{
			_data = aData ?? string.Empty;
		}

		public JSONData(int aData)
		{
			AsInt = aData;
		}

		public JSONData(float aData)
		{
			AsFloat = aData;
		}

		public JSONData(double aData)
		{
			AsDouble = aData;
		}

		public JSONData(bool aData)
		{
			AsBool = aData;
		}

		internal static JSONData Literal(string text)
		{
			JSONData data = new JSONData(text);
			data._isLiteral = true;
			return data;
		}

		public override string Value
		{
			get { return _data; }
			set
			{
				_data = value ?? string.Empty;
				_isLiteral = false;
			}
		}

		protected override void setLiteral(string text)
		{
			_data = text;
			_isLiteral = true;
		}

		internal override void WriteTo(StringBuilder sb)
		{
			if (_isLiteral)
			{
				sb.Append(_data);
			}
			else
			{
				WriteString(sb, _data);
			}
		}
	}
}
