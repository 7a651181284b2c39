using System.Collections.Generic;
using UnityEngine;

public enum PlayerSide
{
	Left,
	Right
}

public class BattlePlayer : MonoBehaviour
{
	public int courage;
	public int maxCourage;
	public Spell[] availableSpells;
	public PlayerSide side;
	public List<CreatureStack> totalArmy = new List<CreatureStack>();

	public Braveland.Book3.PirateSpellsPopup currentSpellsPopup { get; set; }

	/// <summary>
	/// A new filtered list on every read; adding to or removing from it never changes totalArmy.
	/// </summary>
	public List<CreatureStack> aliveArmy
	{
		get { return totalArmy.FindAll(stack => !stack.isDead); }
	}
}
