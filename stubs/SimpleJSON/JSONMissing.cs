// Stand-in for SimpleJSON's node for a missing key or index: Value "", == null, and setting through it adds the value to its parent.
using System.Text;

namespace SimpleJSON
{
	public class JSONMissing : JSONNode
	{
		private JSONNode _parent;
		private string _key;

		internal JSONMissing(JSONNode parent, string key)
		{
			_parent = parent;
			_key = key;
		}

		private void attach(JSONNode value)
		{
			if ((object)_parent == null)
			{
				return;
			}
			if (_key == null)
			{
				_parent.Add(value);
			}
			else
			{
				_parent.Add(_key, value);
			}
			_parent = null;
		}

		public override JSONNode this[string aKey]
		{
			get { return new JSONMissing(this, aKey); }
			set { Add(aKey, value); }
		}

		public override JSONNode this[int aIndex]
		{
			get { return new JSONMissing(this, null); }
			set { Add(value); }
		}

		public override void Add(string aKey, JSONNode aItem)
		{
			// A key makes the missing node an object, a plain Add makes it an array.
			JSONNode container = aKey == null ? (JSONNode)new JSONArray() : new JSONClass();
			container.Add(aKey, aItem);
			attach(container);
		}

		public override string Value
		{
			get { return string.Empty; }
			set { attach(new JSONData(value)); }
		}

		protected override void setLiteral(string text)
		{
			attach(JSONData.Literal(text));
		}

		internal override void WriteTo(StringBuilder sb)
		{
			sb.Append("null");
		}

		public override string ToString()
		{
			return string.Empty;
		}
	}
}
