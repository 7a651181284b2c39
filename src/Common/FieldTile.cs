/*
 * A map tile component holding a reference to one creature stack.
 */
using UnityEngine;

public class FieldTile : MonoBehaviour
{
	public CreatureStack creature { get; set; }
}
