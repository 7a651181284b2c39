// Stands in for the studio's JSON object (insertion-ordered members).
using System.Collections;
using System.Collections.Generic;

namespace LitJson
{
	public class JObject : JValue, IEnumerable<KeyValuePair<string, JValue>>
	{
		private readonly List<string> _keys = new List<string>();
		private readonly Dictionary<string, JValue> _members = new Dictionary<string, JValue>();

		public JValue this[string key]
		{
			get
			{
				JValue v;
				_members.TryGetValue(key, out v);
				return v;
			}
			set
			{
				if (!_members.ContainsKey(key))
				{
					_keys.Add(key);
				}
				_members[key] = value;
			}
		}

		public new int Count
		{
			get { return _keys.Count; }
		}

		public bool ContainsKey(string key)
		{
			return _members.ContainsKey(key);
		}

		public bool TryGetValue(string key, out JValue value)
		{
			return _members.TryGetValue(key, out value);
		}

		public bool Remove(string key)
		{
			return _members.Remove(key) && _keys.Remove(key);
		}

		public IEnumerator<KeyValuePair<string, JValue>> GetEnumerator()
		{
			foreach (var key in _keys)
			{
				yield return new KeyValuePair<string, JValue>(key, _members[key]);
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
