using UnityEngine;

public class CreatureStack : MonoBehaviour
{
	public Creature creature;
	public FieldTile tile;

	public BattlePlayer player { get; set; }

	public bool isDead
	{
		get { throw new System.NotImplementedException(); }
	}
}
