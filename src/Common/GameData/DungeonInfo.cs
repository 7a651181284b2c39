namespace Braveland.GameData
{
	/// <summary>
	/// A dungeon's enemy armies; a battle there picks one set.
	/// </summary>
	public class DungeonInfo
	{
		public EnemySet[] EnemySets;

		/// <summary>
		/// Creature asset names (as in Resources "Book 3/Creatures") with the count of each.
		/// </summary>
		public class EnemySet
		{
			public string[] Creatures;
			public int[] Counts;
		}
	}
}
