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
	}
}
