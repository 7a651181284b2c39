/*
 * One row of the level table, holding the leadership value for that level.
 */
namespace Braveland.GameData
{
	public class LevelInfo
	{
		public int Leadership;
	}
}
