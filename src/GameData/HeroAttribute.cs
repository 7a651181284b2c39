/*
 * Hero stat kinds; Tables.HeroAttributes lists their icons in this order.
 */
namespace Braveland.Book3.GameData
{
	public enum HeroAttribute
	{
		HitPoints,
		Damage,
		Speed,
		Initiative,
		PhysicalDefense,
		MagicalDefense
	}
}
