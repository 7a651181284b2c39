/*
 * The player attributes that item bonuses name; bonuses are saved under these names.
 */
namespace Braveland.GameData
{
	public enum PlayerAttribute
	{
		Leadership,
		Attack
	}
}
