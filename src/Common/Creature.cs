using UnityEngine;

[System.Serializable]
public class SpecialAction
{
	public bool isLocked;
}

public class Creature : MonoBehaviour
{
	public CreatureMetadata metadata;
	public PPSprite sprite;
	public SpecialAction[] specialActions = new SpecialAction[0];

	public CreatureStack stack { get; set; }
}
