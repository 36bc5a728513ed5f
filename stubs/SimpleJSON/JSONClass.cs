// Stand-in for SimpleJSON's JSONClass: a JSON object that keeps its keys in the order they were added.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
	public class JSONClass : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
	{
		private List<string> _keys = new List<string>();
		private Dictionary<string, JSONNode> _dict = new Dictionary<string, JSONNode>();

		public override JSONNode this[string aKey]
		{
			get
			{
				JSONNode node;
				if (aKey != null && _dict.TryGetValue(aKey, out node))
				{
					return node;
				}
				return new JSONMissing(this, aKey);
			}
			set { Add(aKey, value); }
		}

		public override JSONNode this[int aIndex]
		{
			get
			{
				if (aIndex < 0 || aIndex >= _keys.Count)
				{
					return new JSONMissing(null, null);
				}
				return _dict[_keys[aIndex]];
			}
			set
			{
				if (aIndex < 0 || aIndex >= _keys.Count)
				{
					Add(null, value);
				}
				else
				{
					_dict[_keys[aIndex]] = value;
				}
			}
		}

		public override int Count
		{
			get { return _keys.Count; }
		}

		// An existing key keeps its place and gets the new value; a key-less item gets a fresh key.
		public override void Add(string aKey, JSONNode aItem)
		{
			if (string.IsNullOrEmpty(aKey))
			{
				// Takes the lowest free number counting up from the key count, e.g. "2" with keys
				// "a" and "b". SimpleJSON keys such an item with a new GUID instead.
				int n = _keys.Count;
				while (_dict.ContainsKey(n.ToString()))
				{
					n++;
				}
				aKey = n.ToString();
			}
			if (!_dict.ContainsKey(aKey))
			{
				_keys.Add(aKey);
			}
			_dict[aKey] = aItem;
		}

		public override JSONNode Remove(string aKey)
		{
			JSONNode node;
			if (aKey == null || !_dict.TryGetValue(aKey, out node))
			{
				return null;
			}
			_dict.Remove(aKey);
			_keys.Remove(aKey);
			return node;
		}

		public override JSONNode Remove(int aIndex)
		{
			if (aIndex < 0 || aIndex >= _keys.Count)
			{
				return null;
			}
			return Remove(_keys[aIndex]);
		}

		public override JSONNode Remove(JSONNode aNode)
		{
			foreach (string key in _keys)
			{
				if (ReferenceEquals(_dict[key], aNode))
				{
					return Remove(key);
				}
			}
			return null;
		}

		public override IEnumerable<JSONNode> Childs
		{
			get
			{
				List<JSONNode> childs = new List<JSONNode>();
				foreach (string key in _keys)
				{
					childs.Add(_dict[key]);
				}
				return childs;
			}
		}

		public override IEnumerable<string> Keys
		{
			get { return _keys.ToArray(); }
		}

		public new IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
		{
			List<KeyValuePair<string, JSONNode>> pairs = new List<KeyValuePair<string, JSONNode>>();
			foreach (string key in _keys)
			{
				pairs.Add(new KeyValuePair<string, JSONNode>(key, _dict[key]));
			}
			return pairs.GetEnumerator();
		}

		IEnumerator<KeyValuePair<string, JSONNode>> IEnumerable<KeyValuePair<string, JSONNode>>.GetEnumerator()
		{
			return GetEnumerator();
		}

		internal override void WriteTo(StringBuilder sb)
		{
			sb.Append('{');
			for (int i = 0; i < _keys.Count; i++)
			{
				if (i > 0)
				{
					sb.Append(',');
				}
				WriteString(sb, _keys[i]);
				sb.Append(':');
				JSONNode node = _dict[_keys[i]];
				if ((object)node == null)
				{
					sb.Append("null");
				}
				else
				{
					node.WriteTo(sb);
				}
			}
			sb.Append('}');
		}
	}
}
