using LitJson;

namespace Braveland.GameData
{
	public class Variables
	{
		public Variables(JObject data)
		{
			Data = data;
		}

		public JObject Data { get; private set; }

		/// <summary>
		/// The object kept under key, made on first use.
		/// </summary>
		public JObject GetObject(string key)
		{
			JValue value;
			if (!Data.TryGetValue(key, out value))
			{
				Data[key] = value = new JObject();
			}
			return (JObject)value;
		}
	}
}
