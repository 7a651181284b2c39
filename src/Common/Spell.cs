using System;
using UnityEngine;

/// <summary>
/// A battle spell paid with courage, loaded from Resources "Book 3/Spells".
/// </summary>
public class Spell : MonoBehaviour
{
	public string className;
	public string title;
	public string description;
	public string iconSprite;
	public PPTextureBundleBase iconSpriteBundle;
	public int cost;
	// What a cast takes from the target stack's hit points.
	public int damage;

	private BattlePlayer player;
	private bool available;

	/// <summary>
	/// The spell asset of that name, or null.
	/// </summary>
	public static Spell Find(string name)
	{
		return Array.Find(Resources.LoadAll<Spell>("Book 3/Spells"), spell => spell.name == name);
	}

	public int GetCost()
	{
		return cost;
	}

	public void SetPlayer(BattlePlayer player)
	{
		this.player = player;
	}

	/// <summary>
	/// Whether the player's courage covers the cost, kept until the next update.
	/// </summary>
	public void UpdateState()
	{
		available = player != null && player.courage >= GetCost();
	}

	public bool IsAvailable()
	{
		return available;
	}
}
