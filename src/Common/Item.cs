using System;
using System.Collections.Generic;
using Braveland.Book3;
using Braveland.GameData;
using UnityEngine;

public class Item : MonoBehaviour
{
	public ItemSlot slot;
	public ItemAttributeBonus[] attributeBonuses;

	/// <summary>
	/// The item asset of that name, or null. This book's item assets are hero items, the same
	/// objects item generation loads.
	/// </summary>
	public static Item Find(string name)
	{
		return Array.Find(Resources.LoadAll<HeroPirateItem>("Book 3/Items"), item => item.name == name);
	}

	/// <summary>
	/// One icon per attribute bonus: the attribute's name and the signed value ("+3", "-2").
	/// </summary>
	public virtual void FillAttributeIcons(List<ItemAttributeIcon> target)
	{
		if (attributeBonuses == null)
		{
			return;
		}
		foreach (var bonus in attributeBonuses)
		{
			target.Add(new ItemAttributeIcon
			{
				icon = bonus.attribute.ToString(),
				value = bonus.value <= 0 ? bonus.value.ToString() : "+" + bonus.value
			});
		}
	}
}
