using System.Collections;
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

public class ShopItem : MonoBehaviour
{
	[SerializeField] protected int startAmount;

	protected JObject config
	{
		get { throw new System.NotImplementedException(); }
	}

	protected JObject configW
	{
		get { throw new System.NotImplementedException(); }
	}

	protected Shop shop
	{
		get { throw new System.NotImplementedException(); }
	}

	public virtual int amount
	{
		get { throw new System.NotImplementedException(); }
	}

	public virtual bool isSoldOut
	{
		get { throw new System.NotImplementedException(); }
	}

	public virtual bool hasAmountLabel
	{
		get { throw new System.NotImplementedException(); }
	}

	public virtual void DecreaseAmount(int value)
	{
		throw new System.NotImplementedException();
	}

	public virtual void Activate()
	{
		throw new System.NotImplementedException();
	}

	public virtual ShopItemIconInfo GetIcon()
	{
		throw new System.NotImplementedException();
	}

	public virtual string GetComment()
	{
		throw new System.NotImplementedException();
	}

	public virtual int GetCost()
	{
		throw new System.NotImplementedException();
	}

	public virtual bool CanBeBought()
	{
		throw new System.NotImplementedException();
	}

	public virtual IEnumerator Buy()
	{
		throw new System.NotImplementedException();
	}

	public virtual bool HasHint()
	{
		throw new System.NotImplementedException();
	}

	public virtual IEnumerator ShowHint()
	{
		throw new System.NotImplementedException();
	}
}
