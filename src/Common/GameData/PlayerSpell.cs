/*
 * Wraps the Spell in one of the player's spell slots.
 */
namespace Braveland.GameData
{
	public class PlayerSpell
	{
		public PlayerSpell(Spell spell)
		{
			Spell = spell;
		}

		public Spell Spell { get; private set; }
	}
}
