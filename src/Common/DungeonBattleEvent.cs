using Braveland.GameData;
using LitJson;

public class DungeonBattleEvent
{
	public static void ConfigureDungeonBattle(int dungeonIndex, JObject config)
	{
		throw new System.NotImplementedException();
	}
}

public static class DungeonSession
{
	public static int setIndex;
	// The dungeon whose set the next battle puts on the right side; the battle clears it.
	public static DungeonInfo dungeon;
}
