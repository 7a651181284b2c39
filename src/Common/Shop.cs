using System.Collections;
using Braveland.Book3;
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
			var pool = item as CreaturePoolShopItem;
			if (pool != null)
			{
				// The "+N" gain shows once, and an unlock plays once.
				pool.increaseLabel.text = pool.amountIncrease > 0 ? "+" + pool.amountIncrease : null;
				pool.ResetAmountIncrease();
				if (pool.isUnlocked && !pool.isUnlockPlayed)
				{
					pool.unlockEffect.SetActive(true);
					pool.isUnlockPlayed = true;
				}
			}
		}
		Save.Current.Store();
		Show();
	}

	public void Tap(ShopItem item)
	{
		if (!busy && CanBuy(item))
		{
			StartCoroutine(Run(item.Buy()));
		}
	}

	private bool CanBuy(ShopItem item)
	{
		return !item.isSoldOut && item.CanBeBought() && Save.Current.Player.Gold >= item.GetCost();
	}

	// Each slot shows its icon, price, stock, comment and whether it can be bought.
	private void Show()
	{
		foreach (var item in GetComponentsInChildren<ShopItem>())
		{
			var icon = item.GetIcon();
			item.icon.ChangeBundle(icon.bundle);
			item.icon.Play(icon.sprite);
			// Bottom: the icon stands on the slot's base line.
			item.icon.offset = new Vector2(0f, icon.position == ShopItemIconPosition.Bottom ? item.icon.size.y / 2f : 0f);
			item.costLabel.text = item.GetCost().ToString();
			item.amountLabel.gameObject.SetActive(item.hasAmountLabel);
			item.amountLabel.text = item.amount.ToString();
			item.commentLabel.text = item.GetComment();
			item.buyButton.IsEnabled = CanBuy(item);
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
		Show();
	}

	public Popup MakeUnitInfoPopup(CreatureMetadata creature)
	{
		var popup = AlertPopup.Create((int)transform.position.z, creature.description);
		popup.SetTitle(creature.title);
		popup.SetImage(creature.iconSpriteBundle, creature.iconSprite);
		return popup;
	}
}
