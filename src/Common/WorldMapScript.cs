using System.Collections;
using UnityEngine;

public class WorldMapScript : MonoBehaviour
{
	public PPTextureBundleBase attributeRewardsBundle;

	public IEnumerator AddItem(Item item, string text)
	{
		throw new System.NotImplementedException();
	}

	public IEnumerator JoinCommon(string creature, int count, string text)
	{
		throw new System.NotImplementedException();
	}
}
