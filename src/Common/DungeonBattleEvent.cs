using Braveland.Book3.GameData;
using Braveland.GameData;
using LitJson;
using UnityEngine;

public class DungeonBattleEvent
{
	/// <summary>
	/// Picks one enemy set of the dungeon for the next battle, another than the config's
	/// "lastSetIndex" when the dungeon has more than one.
	/// </summary>
	public static void ConfigureDungeonBattle(int dungeonIndex, JObject config)
	{
		var dungeon = Tables.Dungeons[dungeonIndex];
		var last = config.Int("lastSetIndex", -1);
		int set;
		do
		{
			set = Random.Range(0, dungeon.EnemySets.Length);
		}
		while (set == last && dungeon.EnemySets.Length > 1);
		DungeonSession.dungeon = dungeon;
		DungeonSession.setIndex = set;
	}
}

public static class DungeonSession
{
	public static int setIndex;
	// The dungeon whose set the next battle puts on the right side; the battle clears it.
	public static DungeonInfo dungeon;
}
