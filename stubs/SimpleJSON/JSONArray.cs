// Stand-in for SimpleJSON's JSONArray: an ordered list of nodes.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
	public class JSONArray : JSONNode, IEnumerable<JSONNode>
	{
		private List<JSONNode> _list = new List<JSONNode>();

		public override JSONNode this[int aIndex]
		{
			get
			{
				if (aIndex < 0 || aIndex >= _list.Count)
				{
					return new JSONMissing(this, null);
				}
				return _list[aIndex];
			}
			set
			{
				if (aIndex < 0 || aIndex >= _list.Count)
				{
					_list.Add(value);
				}
				else
				{
					_list[aIndex] = value;
				}
			}
		}

		public override JSONNode this[string aKey]
		{
			get { return new JSONMissing(this, null); }
			set { _list.Add(value); }
		}

		public override int Count
		{
			get { return _list.Count; }
		}

		public override void Add(string aKey, JSONNode aItem)
		{
			_list.Add(aItem);
		}

		public override JSONNode Remove(int aIndex)
		{
			if (aIndex < 0 || aIndex >= _list.Count)
			{
				return null;
			}
			JSONNode node = _list[aIndex];
			_list.RemoveAt(aIndex);
			return node;
		}

		public override JSONNode Remove(JSONNode aNode)
		{
			_list.Remove(aNode);
			return aNode;
		}

		public override IEnumerable<JSONNode> Childs
		{
			get { return _list.ToArray(); }
		}

		public new IEnumerator<JSONNode> GetEnumerator()
		{
			return ((IEnumerable<JSONNode>)_list.ToArray()).GetEnumerator();
		}

		IEnumerator<JSONNode> IEnumerable<JSONNode>.GetEnumerator()
		{
			return GetEnumerator();
		}

		internal override void WriteTo(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < _list.Count; i++)
			{
				if (i > 0)
				{
					sb.Append(',');
				}
				if ((object)_list[i] == null)
				{
					sb.Append("null");
				}
				else
				{
					_list[i].WriteTo(sb);
				}
			}
			sb.Append(']');
		}
	}
}
