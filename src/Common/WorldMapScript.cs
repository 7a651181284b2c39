/*
 * Reward actions for world map scripts: each one changes the saved player at once, before the
 * returned popup coroutine runs, and that coroutine finishes when the popup closes.
 */
using System.Collections;
using Braveland.GameData;
using UnityEngine;

public class WorldMapScript : MonoBehaviour
{
	public PPTextureBundleBase attributeRewardsBundle;

	public IEnumerator AddItem(Item item, string text)
	{
		Save.Current.Player.Items.Add(item);
		// The item's picture is the sprite of its name.
		return WorldMap.current.ShowReward(text, null, item.name);
	}

	public IEnumerator JoinCommon(string creature, int count, string text)
	{
		var metadata = CreatureMetadata.Find(creature);
		Save.Current.Player.AddCreatures(metadata, count);
		return WorldMap.current.ShowReward(text, metadata.iconSpriteBundle, metadata.iconSprite);
	}
}
