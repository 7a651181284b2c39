// Stands in for the studio's JSON value model (base value), text through the LitJson package.
using System;

namespace LitJson
{
	public class JValue
	{
		// bool, int, long, double or string; null for objects, arrays and JSON null
		private readonly object _value;

		protected JValue()
		{
		}

		private JValue(object value)
		{
			_value = value;
		}

		public static implicit operator JValue(bool value)
		{
			return new JValue(value);
		}

		public static implicit operator JValue(int value)
		{
			return new JValue(value);
		}

		public static implicit operator JValue(string value)
		{
			return new JValue(value);
		}

		public static explicit operator int(JValue v)
		{
			return ToInt(v, 0);
		}

		public static explicit operator bool(JValue v)
		{
			return v != null && v._value is bool && (bool)v._value;
		}

		public static explicit operator string(JValue v)
		{
			return v == null ? null : v._value as string;
		}

		private static int ToInt(JValue v, int defaultValue)
		{
			if (v == null || v._value == null || v._value is string)
			{
				return defaultValue;
			}
			return v._value is bool ? ((bool)v._value ? 1 : 0) : Convert.ToInt32(v._value);
		}

		private JValue Member(string key)
		{
			var o = this as JObject;
			JValue v;
			return o != null && o.TryGetValue(key, out v) ? v : null;
		}

		public bool Bool(string key)
		{
			return (bool)Member(key);
		}

		public int Int(string key, int defaultValue = 0)
		{
			return ToInt(Member(key), defaultValue);
		}

		public string String(string key)
		{
			return (string)Member(key);
		}

		public JObject Object(string key)
		{
			return Member(key) as JObject;
		}

		public JArray Array(string key)
		{
			return Member(key) as JArray;
		}

		public int Count()
		{
			var o = this as JObject;
			var a = this as JArray;
			return o != null ? o.Count : a != null ? a.Count : 0;
		}

		public static JValue Parse(string json)
		{
			var reader = new JsonReader(json);
			reader.Read();
			return Read(reader);
		}

		private static JValue Read(JsonReader reader)
		{
			switch (reader.Token)
			{
				case JsonToken.ObjectStart:
					var o = new JObject();
					while (reader.Read() && reader.Token != JsonToken.ObjectEnd)
					{
						var key = (string)reader.Value;
						reader.Read();
						o[key] = Read(reader);
					}
					return o;
				case JsonToken.ArrayStart:
					var a = new JArray();
					while (reader.Read() && reader.Token != JsonToken.ArrayEnd)
					{
						a.Add(Read(reader));
					}
					return a;
				case JsonToken.Null:
					return null;
				default:
					return new JValue(reader.Value);
			}
		}

		public string ToJson()
		{
			var writer = new JsonWriter();
			Write(writer, this);
			return writer.ToString();
		}

		private static void Write(JsonWriter writer, JValue v)
		{
			if (v is JObject)
			{
				writer.WriteObjectStart();
				foreach (var pair in (JObject)v)
				{
					writer.WritePropertyName(pair.Key);
					Write(writer, pair.Value);
				}
				writer.WriteObjectEnd();
			}
			else if (v is JArray)
			{
				writer.WriteArrayStart();
				foreach (var item in (JArray)v)
				{
					Write(writer, item);
				}
				writer.WriteArrayEnd();
			}
			else
			{
				var value = v == null ? null : v._value;
				if (value is bool) writer.Write((bool)value);
				else if (value is int) writer.Write((int)value);
				else if (value is long) writer.Write((long)value);
				else if (value is double) writer.Write((double)value);
				else writer.Write((string)value);
			}
		}
	}
}
