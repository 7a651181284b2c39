using System;
using UnityEngine;

/// <summary>
/// A creature kind's data, loaded from Resources "Book 3/Creatures".
/// </summary>
public class CreatureMetadata : MonoBehaviour
{
	public string className;
	public string title;
	public string description;
	public int cost;
	public int leadership;
	public int maxCreatures;
	public string iconSprite;
	public PPTextureBundleBase iconSpriteBundle;
	public int hitPoints;
	public int initiative;
	public int minDamage;
	public int maxDamage;
	// The kind's special actions, which a creature placed by the battle carries.
	public SpecialAction[] specialActions = new SpecialAction[0];

	/// <summary>
	/// The creature asset of that name ("Shipboy"), or null.
	/// </summary>
	public static CreatureMetadata Find(string name)
	{
		return Array.Find(Resources.LoadAll<CreatureMetadata>("Book 3/Creatures"), creature => creature.name == name);
	}
}
