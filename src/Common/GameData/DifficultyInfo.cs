namespace Braveland.GameData
{
	public class DifficultyInfo
	{
		public string Name;
	}
}
