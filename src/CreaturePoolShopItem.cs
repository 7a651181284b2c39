/*
 * Sells one creature type from a pool whose counters live in the save's progress, not in the shop
 * item. The pool JSON is fetched once by creature class name and cached. The amount, sold,
 * increase, unlocked and unlockPlayed counters are all read and written straight into that saved
 * object. Activate unlocks the pool once the player owns that creature and adds the start amount
 * on first activation. Buying is capped by the player's leadership divided by the creature's
 * leadership, counted over the whole available army.
 */
using System.Collections;
using Braveland.Book3.GameData;
using Braveland.GameData;
using LitJson;
using UnityEngine;

namespace Braveland.Book3
{
	public class CreaturePoolShopItem : ShopItem
	{
		public CreatureMetadata creature;
		private JObject _poolData;

		public override int amount
		{
			get
			{
				// Remaining stock is the total added minus the number sold, floored at zero;
				// amount 5 with sold 7 gives 0.
				return Mathf.Max(0, poolData.Int("amount") - poolData.Int("sold"));
			}
		}

		public override bool isSoldOut
		{
			get
			{
				// An item that was never activated is never reported sold out, whatever its stock.
				return config.Bool("activated") && base.isSoldOut;
			}
		}

		public bool isUnlocked
		{
			get
			{
				return poolData.Bool("unlocked");
			}
		}

		public bool isUnlockPlayed
		{
			get
			{
				return poolData.Bool("unlockPlayed");
			}
			set
			{
				poolData["unlockPlayed"] = value;
			}
		}

		public int amountIncrease
		{
			get
			{
				var increase = poolData.Int("increase");
				// An increase equal to or above the total means the pool holds only its first
				// batch, so no increase is shown: increase 5 with amount 5 gives 0, increase 5
				// with amount 10 gives 5.
				return increase < poolData.Int("amount") ? increase : 0;
			}
		}

		public override bool hasAmountLabel
		{
			get
			{
				return true;
			}
		}

		private JObject poolData
		{
			get
			{
				return _poolData ?? (_poolData = Book3.GameData.Progress.Current.GetCreaturePool(creature.className));
			}
		}

		public void ResetAmountIncrease()
		{
			poolData.Remove("increase");
		}

		public override void DecreaseAmount(int value)
		{
			poolData["sold"] = poolData.Int("sold") + value;
		}

		public override void Activate()
		{
			if (!poolData.Bool("unlocked"))
			{
				var player = Book3.GameData.Player.Current;
				for (var i = 0; i < player.AvailableArmy.Count; i++)
				{
					if (player.AvailableArmy[i].Creature.className == creature.className)
					{
						poolData["unlocked"] = true;
						break;
					}
				}
			}

			if (!config.Bool("activated"))
			{
				configW["activated"] = true;
				// The activated flag is set first, so this runs once per shop config; increase
				// keeps the added stock until ResetAmountIncrease removes it.
				poolData["increase"] = poolData.Int("increase") + startAmount;
				poolData["amount"] = poolData.Int("amount") + startAmount;
			}
		}

		public override ShopItemIconInfo GetIcon()
		{
			var icon = base.GetIcon();
			icon.position = ShopItemIconPosition.Bottom;
			icon.sprite = creature.iconSprite;
			icon.bundle = creature.iconSpriteBundle;
			return icon;
		}

		public override string GetComment()
		{
			// The cap uses integer division: leadership 100 and a creature leadership of 12 give
			// 8.
			var maxAmount = Save.Current.Player.GetAttributeValue(global::Braveland.GameData.PlayerAttribute.Leadership) / creature.leadership;
			var amount = 0;
			foreach (var army in Save.Current.Player.AvailableArmy)
			if (army != null && army.Creature != null && army.Creature.className == creature.className)
			{
				amount += army.Count;
			}

			if (amount >= maxAmount)
			{
				return string.Format("<color=#6f6>{0}</color>/{1}", amount.ToString(), maxAmount.ToString());
			}
			else
			{
				return string.Format("<color=#fff>{0}</color>/{1}", amount.ToString(), maxAmount.ToString());
			}
		}

		public override int GetCost()
		{
			return creature.cost;
		}

		public override bool CanBeBought()
		{
			if (!isUnlocked)
			{
				return false;
			}
			else
			{
				var player = Save.Current.Player;
				var maxAmount = player.GetAttributeValue(global::Braveland.GameData.PlayerAttribute.Leadership) / creature.leadership;
				var amount = 0;
				for (var i = 0; i < player.AvailableArmy.Count; i++)
				{
					var army = player.AvailableArmy[i];
					if (army != null && army.Creature != null && army.Creature.className == creature.className)
					{
						amount += army.Count;
					}
				}
				
				return amount < maxAmount;
			}
		}

		public override IEnumerator Buy()
		{
			Save.Current.Player.AddCreatures(creature, 1);
			return base.Buy();
		}

		public override bool HasHint()
		{
			if (!isUnlocked)
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		public override IEnumerator ShowHint()
		{
			var popup = shop.MakeUnitInfoPopup(creature);
			popup.transform.Translate(0f, 0f, -5f);
			// A destroyed Unity object tests false, so the coroutine ends when the popup closes.
			while (popup)
			{
				yield return null;
			}
		}
	}
}
