/*
 * The equipment slots; equipped items are keyed by slot and saved under the enum name.
 */
namespace Braveland.GameData
{
	public enum ItemSlot
	{
		Weapon,
		Armor,
		Head,
		Boots,
		Ring,
		Amulet
	}
}
