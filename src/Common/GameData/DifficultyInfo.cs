/*
 * An empty per-difficulty record; Player.Configure receives these but does not keep them.
 */
namespace Braveland.GameData
{
	public class DifficultyInfo
	{
	}
}
