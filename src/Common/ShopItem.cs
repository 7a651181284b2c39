using System.Collections;
using Braveland.GameData;
using LitJson;
using UnityEngine;

public enum ShopItemIconPosition
{
	Bottom
}

public class ShopItemIconInfo
{
	public ShopItemIconPosition position;
	public string sprite;
	public PPTextureBundleBase bundle;
}

/// <summary>
/// One slot of a shop; its state is an object in the save's variables, keyed by shop and slot name.
/// </summary>
public class ShopItem : MonoBehaviour
{
	public int startAmount;
	// The slot's view, set by its prefab.
	public PPSprite icon;
	public PPTextMesh costLabel;
	public PPTextMesh amountLabel;
	public PPTextMesh commentLabel;
	public PPTextMesh increaseLabel;
	public PPButtonBase buyButton;
	public GameObject unlockEffect;

	protected JObject config
	{
		get { return configW; }
	}

	protected JObject configW
	{
		get { return Save.Current.Variables.GetObject(shop.name + "/" + name); }
	}

	// Slots sit directly under their shop.
	protected Shop shop
	{
		get { return transform.parent.GetComponent<Shop>(); }
	}

	public virtual int amount
	{
		get { return config.Int("amount"); }
	}

	public virtual bool isSoldOut
	{
		get { return amount == 0; }
	}

	public virtual bool hasAmountLabel
	{
		get { return false; }
	}

	public virtual void DecreaseAmount(int value)
	{
		configW["amount"] = config.Int("amount") - value;
	}

	public virtual void Activate()
	{
	}

	public virtual ShopItemIconInfo GetIcon()
	{
		return new ShopItemIconInfo();
	}

	public virtual string GetComment()
	{
		return null;
	}

	public virtual int GetCost()
	{
		return 0;
	}

	public virtual bool CanBeBought()
	{
		return !isSoldOut;
	}

	public virtual IEnumerator Buy()
	{
		Save.Current.Player.SpendGold(GetCost());
		DecreaseAmount(1);
		Save.Current.Store();
		yield break;
	}

	public virtual bool HasHint()
	{
		return false;
	}

	public virtual IEnumerator ShowHint()
	{
		yield break;
	}
}
