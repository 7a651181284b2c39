/*
 * Tests creature shop slots built by OpenShop. Each slot is a pirate CreaturePoolShopItem under a
 * Shop, starting with 3 in stock, with its labels and button on its own object; one frame runs so
 * Start fills them. Purchases go through Shop.Tap. The tests read back army counts, gold, labels
 * and the progress creature pool, whose sold count and per-slot additions set the stock.
 */
using Braveland.Book3;
using Braveland.GameData;
using UnityEngine;
using Xunit;

namespace Braveland.Tests
{
	public class ShopTests : GameTest
	{
		private static Player Hero
		{
			get { return Save.Current.Player; }
		}

		// A shop as a host builds it, one creature slot per name; Start runs on the next frame.
		private static CreaturePoolShopItem[] OpenShop(params string[] slots)
		{
			var shop = new GameObject("Shop").AddComponent<Shop>();
			var items = new CreaturePoolShopItem[slots.Length];
			for (var i = 0; i < slots.Length; i++)
			{
				var go = new GameObject(slots[i]);
				go.transform.parent = shop.transform;
				items[i] = go.AddComponent<CreaturePoolShopItem>();
				items[i].creature = CreatureMetadata.Find("Pirate");
				items[i].startAmount = 3;
				items[i].icon = go.AddComponent<PPSprite>();
				// From this height the test expects an icon offset.y of 4.
				items[i].icon.size = new Vector2(0f, 8f);
				items[i].costLabel = go.AddComponent<PPTextMesh>();
				items[i].amountLabel = new GameObject().AddComponent<PPTextMesh>();
				items[i].commentLabel = go.AddComponent<PPTextMesh>();
				items[i].increaseLabel = go.AddComponent<PPTextMesh>();
				items[i].buyButton = go.AddComponent<PPButtonBase>();
				// Starts inactive, so activeSelf later shows whether the shop played the unlock.
				items[i].unlockEffect = new GameObject();
				items[i].unlockEffect.SetActive(false);
			}
			Host.RunFrame();
			return items;
		}

		private static void Tap(ShopItem item)
		{
			// Buys through the slot's parent shop, as a tap on its button would.
			item.transform.parent.GetComponent<Shop>().Tap(item);
		}

		[Fact]
		public void BuyingACreatureAndReadingItsInfo()
		{
			Hero.AddCreatures(CreatureMetadata.Find("Pirate"), 1);
			var item = OpenShop("Pirate")[0];
			var shop = item.transform.parent.GetComponent<Shop>();
			// One pirate in the army unlocks the slot: cost 40, stock 3, 1 of a cap of 6 shown,
			// button enabled, unlock played.
			Assert.Equal(("icon_pirate", 4f, "40", "3", "<color=#fff>1</color>/6", true, true), (item.icon.spriteName, item.icon.offset.y, item.costLabel.text, item.amountLabel.text, item.commentLabel.text, item.buyButton.IsEnabled, item.unlockEffect.activeSelf));

			shop.Tap(item);
			Assert.Equal(2, Hero.AvailableArmy[0].Count);
			// 100 - 40 = 60 gold.
			Assert.Equal(60, Hero.Gold);
			Assert.Equal(("2", "<color=#fff>2</color>/6"), (item.amountLabel.text, item.commentLabel.text));

			shop.TapHint(item);
			var popup = Object.FindObjectOfType<AlertPopup>();
			Assert.Equal("Pirate", popup.titleMesh.text);
			Assert.Equal("A sturdy fighter of the crew.", popup.textMesh.text);
			Assert.True(Host.RunUntil(() => popup.isReady));
			// While the hint popup is open, the tap buys nothing. Once the popup is closed and a
			// frame has passed, it buys again, leaving 20 gold.
			shop.Tap(item);
			Assert.Equal(2, Hero.AvailableArmy[0].Count);
			popup.okButton.UserTap();
			Assert.True(Host.RunUntil(() => !popup));
			Host.RunFrame();
			shop.Tap(item);
			Assert.Equal(3, Hero.AvailableArmy[0].Count);

			Save.Reload();
			Assert.Equal(20, Hero.Gold);
			Assert.Equal(3, Hero.AvailableArmy[0].Count);
			Assert.Equal(2, Braveland.Book3.GameData.Progress.Current.GetCreaturePool("pirate").Int("sold"));
			// Unlocked and played once: the next opening plays no unlock.
			Assert.False(OpenShop("Pirate")[0].unlockEffect.activeSelf);
		}

		[Fact]
		public void StockIsThePoolLessWhatWasSoldAddedOncePerSlot()
		{
			var pool = Braveland.Book3.GameData.Progress.Current.GetCreaturePool("pirate");
			var first = new GameObject("Shop").AddComponent<Shop>();
			// Never started, the slot reports 0 in stock and not sold out.
			var never = new GameObject("Pirate").AddComponent<CreaturePoolShopItem>();
			never.transform.parent = first.transform;
			never.creature = CreatureMetadata.Find("Pirate");
			Assert.Equal(0, never.amount);
			Assert.False(never.isSoldOut);
			Object.Destroy(first.gameObject);

			var items = OpenShop("Pirate", "Pirate2");
			// First opening: two slots at 3 each give 6, with no increase shown.
			Assert.Equal(6, items[0].amount);
			Assert.Null(items[0].increaseLabel.text);
			Assert.False(items[0].isSoldOut);

			// Shown once: the gain of a later opening.
			Assert.Equal("+3", OpenShop("Pirate", "Pirate3")[1].increaseLabel.text);
			Assert.Equal(9, items[0].amount);
			Assert.Null(OpenShop("Pirate")[0].increaseLabel.text);

			pool["sold"] = 12;
			// 12 sold against 9 added leaves 0, so the slot is sold out.
			Assert.Equal(0, items[0].amount);
			Assert.True(items[0].isSoldOut);

			// A sold-out slot is not sold, though it is unlocked and under the cap.
			Hero.AddCreatures(CreatureMetadata.Find("Pirate"), 1);
			items[0].Activate();
			Tap(items[0]);
			Assert.Equal(1, Hero.AvailableArmy[0].Count);
		}

		[Fact]
		public void BuyingNeedsTheCreatureInTheArmyGoldAndRoomUnderTheCap()
		{
			var item = OpenShop("Pirate")[0];
			// A new game has no pirates, so the slot is locked, gives no hint, and buys nothing.
			Assert.False(item.isUnlocked);
			Assert.False(item.HasHint());
			Tap(item);
			Assert.Empty(Hero.AvailableArmy);

			Hero.AddCreatures(CreatureMetadata.Find("Pirate"), 5);
			Tap(item);
			// Adding pirates does not unlock a slot already open. A reopened slot unlocks on
			// Activate.
			Assert.Equal(5, Hero.AvailableArmy[0].Count);
			item = OpenShop("Pirate")[0];
			Hero.AvailableArmy.Clear();
			item.Activate();
			Assert.True(item.isUnlocked);
			Hero.AddCreatures(CreatureMetadata.Find("Pirate"), 5);

			Hero.Gold = 39;
			// 39 gold is short of 40, so nothing is bought; 40 buys the sixth pirate.
			Tap(item);
			Assert.Equal(5, Hero.AvailableArmy[0].Count);
			Hero.Gold = 40;
			Tap(item);
			Assert.Equal(6, Hero.AvailableArmy[0].Count);
			// At the cap of 6 the count turns green and the button is disabled.
			Assert.Equal(("<color=#6f6>6</color>/6", false), (item.commentLabel.text, item.buyButton.IsEnabled));

			// Buying at the cap is refused and costs nothing.
			Hero.Gold = 100;
			Tap(item);
			Assert.Equal(6, Hero.AvailableArmy[0].Count);
			Assert.Equal(100, Hero.Gold);
		}
	}
}
