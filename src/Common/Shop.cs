using System.Collections;
using Braveland.GameData;
using UnityEngine;

/// <summary>
/// A shop holding its ShopItem slots as children; the host's buttons call Tap and TapHint.
/// </summary>
public class Shop : MonoBehaviour
{
	private bool busy;

	private void Start()
	{
		foreach (var item in GetComponentsInChildren<ShopItem>())
		{
			item.Activate();
		}
	}

	public void Tap(ShopItem item)
	{
		if (!busy && !item.isSoldOut && item.CanBeBought() && Save.Current.Player.Gold >= item.GetCost())
		{
			StartCoroutine(Run(item.Buy()));
		}
	}

	public void TapHint(ShopItem item)
	{
		if (!busy && item.HasHint())
		{
			StartCoroutine(Run(item.ShowHint()));
		}
	}

	// One purchase or hint at a time: taps are ignored until it has finished.
	private IEnumerator Run(IEnumerator action)
	{
		busy = true;
		yield return action;
		busy = false;
	}

	public Popup MakeUnitInfoPopup(CreatureMetadata creature)
	{
		var popup = AlertPopup.Create((int)transform.position.z, creature.description);
		popup.SetTitle(creature.title);
		popup.SetImage(creature.iconSpriteBundle, creature.iconSprite);
		return popup;
	}
}
