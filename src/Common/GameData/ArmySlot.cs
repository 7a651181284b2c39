/*
 * One army stack: a creature kind fixed at creation and a count that can change.
 */
namespace Braveland.GameData
{
	public class ArmySlot
	{
		public ArmySlot(CreatureMetadata creature, int count)
		{
			Creature = creature;
			Count = count;
		}

		public CreatureMetadata Creature { get; private set; }

		public int Count { get; set; }
	}
}
