using UnityEngine;

/// <summary>
/// A number of one creature on a tile; hitPoints is what its top creature has left.
/// </summary>
public class CreatureStack : MonoBehaviour
{
	public Creature creature;
	public FieldTile tile;
	public int count;

	public BattlePlayer player { get; set; }

	public int hitPoints { get; set; }

	public bool isDead
	{
		get { return count <= 0; }
	}

	/// <summary>
	/// Takes the damage from the stack's hit points; at none left it is dead and leaves its tile.
	/// </summary>
	public void Damage(int damage)
	{
		var max = creature.metadata.hitPoints;
		var left = (count - 1) * max + hitPoints - damage;
		count = left > 0 ? (left + max - 1) / max : 0;
		hitPoints = left > 0 ? left - (count - 1) * max : 0;
		if (isDead)
		{
			tile.creature = null;
		}
	}
}
