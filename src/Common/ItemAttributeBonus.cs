/*
 * One player attribute bonus an item grants, shown as a signed icon value.
 */
using System;
using Braveland.GameData;

[Serializable]
public class ItemAttributeBonus
{
	public PlayerAttribute attribute;
	public int value;
}
