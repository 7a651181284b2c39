// Stands in for the studio's JSON array.
using System.Collections;
using System.Collections.Generic;

namespace LitJson
{
	public class JArray : JValue, IEnumerable<JValue>
	{
		private readonly List<JValue> _items;

		public JArray()
		{
			_items = new List<JValue>();
		}

		public JArray(int capacity)
		{
			_items = new List<JValue>(capacity);
		}

		public JValue this[int index]
		{
			get { return _items[index]; }
		}

		public new int Count
		{
			get { return _items.Count; }
		}

		public void Add(JValue value)
		{
			_items.Add(value);
		}

		public string String(int index)
		{
			return (string)_items[index];
		}

		public int Int(int index)
		{
			return (int)_items[index];
		}

		public JObject Object(int index)
		{
			return _items[index] as JObject;
		}

		public IEnumerator<JValue> GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
