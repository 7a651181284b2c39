using UnityEngine;

[System.Serializable]
public class SpecialAction
{
	public bool isLocked;
	// The armed special multiplies the attack it is used on.
	public int damageFactor;
}

public class Creature : MonoBehaviour
{
	public CreatureMetadata metadata;
	public PPSprite sprite;
	public SpecialAction[] specialActions = new SpecialAction[0];

	public CreatureStack stack { get; set; }
}
