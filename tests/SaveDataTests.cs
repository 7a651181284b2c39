/*
 * Exercises the save model: the player, progress and variables sections, slot item generation,
 * hero items and the battle player built from a save. Most tests start from the new game that
 * GameTest provides. Load replaces that game by writing a save file and calling Save.Reload, so a
 * test can set exact fields. Round trips go through Save.Current.Store and then Save.Reload.
 * Player.Current is read again after each reload.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Braveland.Book3;
using Braveland.Book3.GameData;
using Braveland.GameData;
using LitJson;
using UnityEngine;
using Xunit;
using Player = Braveland.Book3.GameData.Player;
using Progress = Braveland.Book3.GameData.Progress;

namespace Braveland.Tests
{
	public class SaveDataTests : GameTest
	{
		// Writes the current product's save file with this player and these variables, then reloads.
		void Load(string player, string variables = "{}")
		{
			// Progress is always written empty, so anything kept there starts fresh.
			File.WriteAllText(Path.Combine(Application.persistentDataPath, "save2.json"), "{'player':" + player + ",'progress':{},'variables':" + variables + "}");
			Save.Reload();
		}

		[Fact]
		public void NewGameLevelsUpAndKeepsSkillsAndPointsOverAReload()
		{
			var p = Player.Current;
			// A new game starts with 100 gold, no skills, no points and level 1.
			Assert.Equal((100, 0, 0, 1), (p.Gold, p.Skills.Count, p.AvailableSkillPoints, p.Level));
			Assert.True(p.LevelUp(3));
			Assert.True(p.LevelUp(-2));
			Assert.True(p.NotifyHero);
			p.Skills.Add("PowerCritical");
			Save.Current.Store();
			Save.Reload();
			p = Player.Current;
			// From level 1, the two LevelUp calls end at level 3 with 3 skill points. These
			// survive the reload along with the added skill.
			Assert.Equal((3, 3, true), (p.Level, p.AvailableSkillPoints, p.Skills.Contains("PowerCritical")));

			Load("{'level':15}");
			// Loaded at level 15, LevelUp(2) is refused and changes neither level nor points.
			Assert.False(Player.Current.LevelUp(2));
			Assert.Equal((15, 0), (Player.Current.Level, Player.Current.AvailableSkillPoints));

			// Every field of a save comes back from it, and goes out again, as written.
			var save = "{'level':4,'gold':7,'army':[{'creature':'Pirate','count':3}],'spells':['Rum','','','','','','','','',''],'items':['Cutlass'],'equipped':{'Weapon':'Cutlass'},'state':['SeaStorm'],'attributeBonuses':{'Leadership':5},'skillPoints':2,'hasCurse':true,'hasBlessing':false,'skills':['PowerCritical']}";
			Load(save);
			Save.Current.Store();
			Save.Reload();
			// Both sides go through ToJson, so the single quotes of the source drop out, but the
			// field order must match as written.
			Assert.Equal(JValue.Parse(save).ToJson(), Player.Current.ToElementary().ToJson());
		}

		[Fact]
		public void ArmyTakesFourSlotsAndGoldIsNotSpentWhenShort()
		{
			var p = Player.Current;
			foreach (var name in new[] { "Pirate", "Archer", "Pirate", "Ghost", "Shipboy", "Possessed" })
			{
				p.AddCreatures(CreatureMetadata.Find(name), 2);
			}
			// Pirate's second add merges to 4, and Possessed, a fifth kind, is left out of the
			// four slots.
			Assert.Equal(new[] { "pirate 4", "archer 2", "ghost 2", "shipboy 2" }, p.AvailableArmy.Select(s => s.Creature.className + " " + s.Count));
			// 101 against 100 gold is refused and spends nothing; exactly 100 leaves 0.
			Assert.False(p.SpendGold(101));
			Assert.True(p.SpendGold(100));
			Assert.Equal(0, p.Gold);
		}

		[Fact]
		public void NewProgressGeneratesItemSlotsOnceAndKeepsThem()
		{
			var slots = ItemGeneration.Groups.SelectMany(g => g.Slots).Select(s => s.Name).ToArray();
			var before = slots.Select(s => Progress.Current.GetGeneratedItem(s)?.name).ToArray();
			// A new game leaves 16 slots with no generated item.
			Assert.Equal(16, before.Count(n => n == null));
			Save.Current.Store();
			Save.Reload();
			// Reseeding before the second read shows that the names come from the save, not from a
			// new roll.
			UnityEngine.Random.InitState(99);
			Assert.Equal(before, slots.Select(s => Progress.Current.GetGeneratedItem(s)?.name));
		}

		[Fact]
		public void GenerateSlotsFillsRequiredSlotsWithDistinctItemsOfTheirTiers()
		{
			var save = new JObject();
			ItemGeneration.GenerateSlots(save);
			foreach (var g in ItemGeneration.Groups)
			{
				var filled = g.Slots.Where(s => save.ContainsKey(s.Name)).ToArray();
				// A group fills Required slots, or every slot when Required is 0 or less, each
				// with an item whose tier is inside the slot's range.
				Assert.Equal(g.Required <= 0 ? g.Slots.Length : g.Required, filled.Length);
				foreach (var s in filled)
				{
					Assert.InRange(((HeroPirateItem)Item.Find(save.String(s.Name))).tier, s.MinTier, s.MaxTier);
				}
			}
			// The number of distinct names equals the number of filled slots, so no item is used
			// twice.
			Assert.Equal(save.Count, save.Select(pair => (string)pair.Value).Distinct().Count());
		}

		[Fact]
		public void SlotAttributeListsItsGroupsSlotsInOrder()
		{
			var names = new List<string>();
			new ItemGenerationSlotAttribute("chest").FillItems(names);
			Assert.Equal(Enumerable.Range(1, 8).Select(i => "chest" + i), names);
		}

		[Fact]
		public void HeroItemAddsAnIconPerBonusAndModifiesTheHeroInPlace()
		{
			var icons = new List<ItemAttributeIcon>();
			Item.Find("CaptainHat").FillAttributeIcons(icons);
			var blade = (HeroPirateItem)Item.Find("CursedBlade");
			blade.FillAttributeIcons(icons);
			// Icons come in call order, one per bonus, as icon, signed value and extra offset.
			// CaptainHat gives one; CursedBlade gives three.
			Assert.Equal(new[] { "Leadership +20 0", "attr_initiative +1 0", "attr_damage +7 25", "attr_hp -10 40" }, icons.Select(i => i.icon + " " + i.value + " " + i.extraOffset));

			var attributes = new CreatureAttributes { maxHitPoints = 30 };
			var damage = new ActionDamage { minValue = 5, maxValue = 8 };
			blade.ModifyHero(attributes, ref damage);
			// The blade changes the passed values: hit points 30 - 10 = 20, and damage 5-8 plus 7
			// becomes 12-15.
			Assert.Equal((20, 12, 15), (attributes.maxHitPoints, damage.minValue, damage.maxValue));
		}

		[Fact]
		public void HeroAttributesComeFromLevelSkillsStateVariablesAndEquipment()
		{
			Load("{'level':2,'skills':['EnduranceTough','EnduranceEnchanted','PowerCritical'],'state':['MagicDamage'],'equipped':{'Weapon':'Cutlass','Head':'Tricorne'}}", "{'HeroHealthBonus':20}");
			var attributes = new CreatureAttributes();
			var damage = new ActionDamage { criticalPercent = 10 };
			// Base attributes first, then bonuses. Together the level, the skills, MagicDamage,
			// the equipment and the HeroHealthBonus variable give 80 hit points, 10 in each
			// defense, magical 5-8 damage, and critical 10 raised to 20.
			Player.Current.BuildHeroBaseAttributes(attributes, ref damage);
			Player.Current.ApplyHeroAttributeBonuses(attributes, ref damage);
			Assert.Equal((80, 10, 10), (attributes.maxHitPoints, attributes.physicalDefense, attributes.magicalDefense));
			Assert.Equal((5, 8, ActionDamageType.Magical, 20), (damage.minValue, damage.maxValue, damage.type, damage.criticalPercent));
		}

		[Fact]
		public void AttributeValueIsRebuiltOnlyWhenBonusesOrEquipmentChanged()
		{
			// Level 0 counts as level 1 (leadership 30); Tricorne gives 10.
			Load("{'level':0,'equipped':{'Head':'Tricorne'},'attributeBonuses':{'Leadership':5}}");
			var p = Player.Current;
			Assert.Equal(45, p.GetAttributeValue(PlayerAttribute.Leadership));
			Assert.Equal(0, p.GetAttributeValue(PlayerAttribute.Attack));
			// Changing the item alone leaves the cached 45. Changing the player's bonus forces a
			// rebuild, which picks up both: 30 + 100 + 6 = 136.
			Item.Find("Tricorne").attributeBonuses[0].value = 100;
			Assert.Equal(45, p.GetAttributeValue(PlayerAttribute.Leadership));
			p.AttributeBonuses[PlayerAttribute.Leadership] = 6;
			Assert.Equal(136, p.GetAttributeValue(PlayerAttribute.Leadership));
		}

		[Fact]
		public void EnduranceGeneralAddsTwoStarsAndArmyPowerAddsLeadershipByCoolness()
		{
			Assert.Equal(12, Player.Current.MaxStars);
			Load("{'level':2,'skills':['EnduranceGeneral'],'army':[{'creature':'Pirate','count':3}]}");
			Assert.Equal(14, Player.Current.MaxStars);
			// Three pirates at 40 each, plus 40 * 1.08, gives 163.2, compared to three decimals.
			Assert.Equal(3 * 40 + 40 * 1.08, Player.Current.ArmyPower, 3);
		}

		[Fact]
		public void BattlePlayerGetsCappedCourageAndClonesOfTheKnownSpells()
		{
			var battlePlayer = Player.Current.CreateBattlePlayer(new GameObject("b"));
			// Without skills or state, courage is 3 out of 20; the loaded save below raises this
			// to 8 out of 25.
			Assert.Equal((3, 20), (battlePlayer.courage, battlePlayer.maxCourage));

			Load("{'skills':['CourageCourage'],'state':['BoardingBoots','SeaStorm'],'spells':['','Rum']}");
			var go = new GameObject("b");
			battlePlayer = Player.Current.CreateBattlePlayer(go);
			Assert.Equal((8, 25), (battlePlayer.courage, battlePlayer.maxCourage));
			// An empty spell name leaves a null entry. Rum is a fresh copy, not the shared
			// Spell.Find object, and it is parented under the given object.
			Assert.Null(battlePlayer.availableSpells[0]);
			var rum = battlePlayer.availableSpells[1];
			Assert.NotSame(Spell.Find("Rum"), rum);
			Assert.Equal(("rum", go.transform), (rum.className, rum.transform.parent));
		}

		[Fact]
		public void GlobalEffectChangedIsRaisedOnlyOnAChange()
		{
			var p = Player.Current;
			var raised = 0;
			p.GlobalEffectChanged += (sender, e) => raised++;
			// Counted: blessing on (change), on again (none), curse off while already off (none),
			// curse on (change), blessing off (change), for 3 in all.
			p.HasBlessing = true;
			p.HasBlessing = true;
			p.HasCurse = false;
			p.HasCurse = true;
			p.HasBlessing = false;
			Assert.Equal(3, raised);
		}

		[Fact]
		public void CreaturePoolsAreKeptAndWrittenOnlyWhileOneIsNotEmpty()
		{
			var pool = Progress.Current.GetCreaturePool("pirate");
			// The same pool object is returned each time. While the pool is empty, progress writes
			// no creaturePools key; once amount is set, the pool survives Store and Reload.
			Assert.Same(pool, Progress.Current.GetCreaturePool("pirate"));
			Assert.False(((JObject)Progress.Current.ToElementary()).ContainsKey("creaturePools"));
			pool["amount"] = 4;
			Save.Current.Store();
			Save.Reload();
			Assert.Equal(4, Progress.Current.GetCreaturePool("pirate").Int("amount"));
		}

		[Fact]
		public void WideningGivesATier12SlotATier3ItemWhenLowerTiersAreUsedUp()
		{
			// One tier-1 item (A), one tier-4 item (D, for shop_tanos2) and plenty of tier 3: of the three
			// tier 1-2 shop slots one gets A and the widening gives one a tier-3 item.
			var root = Resources.root;
			// Item files written under the temporary save folder become the whole item set; the
			// finally block restores the real root for other tests.
			Resources.root = saveFolder;
			try
			{
				var dir = Directory.CreateDirectory(Path.Combine(saveFolder, "Book 3/Items")).FullName;
				// Writes A at tier 1, D at tier 4 and C0 to C9 at tier 3.
				foreach (var (name, tier) in new[] { ("A", 1), ("D", 4) }.Concat(Enumerable.Range(0, 10).Select(i => ("C" + i, 3))))
				{
					File.WriteAllText(Path.Combine(dir, name + ".json"), "{'tier':" + tier + "}");
				}
				var save = new JObject();
				ItemGeneration.GenerateSlots(save);
				// Sorted by name, so A comes first when present.
				var low = new[] { "shop_tortuga1", "shop_tortuga2", "shop_breton1" }.Where(save.ContainsKey).Select(save.String).OrderBy(n => n).ToArray();
				Assert.Equal(2, low.Length);
				Assert.Equal("A", low[0]);
				Assert.StartsWith("C", low[1]);
			}
			finally
			{
				Resources.root = root;
			}
		}
	}
}
