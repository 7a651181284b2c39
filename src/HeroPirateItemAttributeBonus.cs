/*
 * A hero stat bonus that an item grants, given as a stat and an amount.
 */
using System;
using Braveland.Book3.GameData;

namespace Braveland.Book3
{
	[Serializable]
	public class HeroPirateItemAttributeBonus
	{
		public HeroAttribute attribute;
		public int value;
	}
}
