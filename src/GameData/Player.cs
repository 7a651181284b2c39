using System;
using System.Collections.Generic;
using Braveland.GameData;
using LitJson;
using RalteNex;
using UnityEngine;

namespace Braveland.Book3.GameData
{
	public class Player : global::Braveland.GameData.Player
	{
		public const int SpellCount = 10;

		private int[] attrValues;
		private bool hasBlessing;
		private bool hasCurse;

		/// <summary>
		/// Zero or negative counts fall back to 4 slots and 12 stars.
		/// </summary>
		public Player(int slotCount, int maxStars) : base (slotCount <= 0 ? 4 : slotCount, maxStars <= 0 ? 12 : maxStars, SpellCount)
		{
			Configure(Tables.AvailableAttributes, Tables.Levels, Tables.Difficulties, Tables.ItemSlots, Tables.Dungeons);
			Skills = new HashSet<string>();
			// Cache of combined attribute values, indexed like Attributes and rebuilt lazily in
			// GetAttributeValue.
			attrValues = new int[Attributes.Length];
		}

		public event EventHandler GlobalEffectChanged;

		public static Player Current
		{
			get
			{
				return (Player)Save.Current.Player;
			}
		}

		public override float ItemsSellFactor
		{
			get
			{
				return 0.1f;
			}
		}

		/// <summary>
		/// Gets or sets value indicating amount of skill points available.
		/// </summary>
		/// <value>Available skill points.</value>
		public int AvailableSkillPoints { get; set; }

		/// <summary>
		/// Gets <see cref="HashSet{T}"/> of acquired hero skills.
		/// </summary>
		/// <value><see cref="HashSet{T}"/> of acquired hero skills.</value>
		public HashSet<string> Skills { get; private set; }

		/// <summary>
		/// Gets or sets value indicates if player has global blessing effect.
		/// </summary>
		/// <value><c>true</c> if has blessing; otherwise, <c>false</c>.</value>
		public bool HasBlessing
		{
			get
			{
				return hasBlessing;
			}
			set
			{
				// The event fires only on an actual change.
				if (hasBlessing == value)
				{
					return;
				}
				hasBlessing = value;
				if (GlobalEffectChanged != null)
				{
					GlobalEffectChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets value indicates if player has global curse effect.
		/// </summary>
		/// <value><c>true</c> if has curse; otherwise, <c>false</c>.</value>
		public bool HasCurse
		{
			get
			{
				return hasCurse;
			}
			set
			{
				if (hasCurse == value)
				{
					return;
				}
				hasCurse = value;
				if (GlobalEffectChanged != null)
				{
					GlobalEffectChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets the player's coolness that boosts his strength.
		/// </summary>
		/// <value>Coolness from 1.0 to 1.6.</value>
		public float Coolness
		{
			get
			{
				// Linear in level; level 15 gives 1.6.
				return 1f + Level * 0.04f;
			}
		}

		/// <summary>
		/// Gets the player's army power as the sum of units costs.
		/// </summary>
		/// <value>Army power.</value>
		public override float ArmyPower
		{
			get
			{
				// Adds the level's leadership, scaled by coolness, to the value of the units.
				return base.ArmyPower + LevelTable[Level].Leadership * Coolness;
			}
		}

		public override int MaxStars
		{
			get
			{
				// The EnduranceGeneral skill grants two extra stars.
				return base.MaxStars + (Skills.Contains("EnduranceGeneral") ? 2 : 0);
			}
		}

		/// <summary>
		/// Gets amount of skill points required to level up player from current to target level.
		/// </summary>
		/// <returns>Required amount of skill points.</returns>
		/// <param name="level">The player's level.</param>
		public int GetSkillPointsToLevelUp(int level)
		{
			return 2;
		}

		/// <summary>
		/// Performs leveling up player.
		/// </summary>
		/// <param name="skillPoints">Amount of skill points to refill.</param>
		public bool LevelUp(int skillPoints)
		{
			// If BeginLevelUp refuses, no skill points are granted.
			if (!BeginLevelUp())
			{
				return false;
			}
			
			// Negative grants are ignored.
			AvailableSkillPoints += Mathf.Max(0, skillPoints);

			EndLevelUp();

			return true;
		}

		public override BattlePlayer CreateBattlePlayer(GameObject gameObject)
		{
			var battlePlayer = gameObject.AddComponent<BattlePlayer>();
			// Courage starts at 3, plus 3 with the skill and 2 with the state flag, and is capped
			// at max (20, or 25 in SeaStorm); the most reachable is 8.
			battlePlayer.maxCourage = 20;
			if (State.ContainsKey("SeaStorm"))
			{
				battlePlayer.maxCourage += 5;
			}
			battlePlayer.courage = 3;
			if (Skills.Contains("CourageCourage"))
			{
				battlePlayer.courage += 3;
			}
			if (State.ContainsKey("BoardingBoots"))
			{
				battlePlayer.courage += 2;
			}
			battlePlayer.courage = battlePlayer.maxCourage < battlePlayer.courage ? battlePlayer.maxCourage : battlePlayer.courage;

			battlePlayer.availableSpells = new Spell[SpellCount];
			var t = gameObject.transform;
			for (var i = 0; i < SpellCount; i++)
			if (Spells[i] != null && Spells[i].Spell != null)
			{
				// Each spell is a cloned instance parented to the battle object, so battle changes
				// leave the templates untouched.
				battlePlayer.availableSpells[i] = UnityEngine.Object.Instantiate(Spells[i].Spell);
				battlePlayer.availableSpells[i].transform.parent = t;
			}
			return battlePlayer;
		}

		/// <summary>
		/// Gets player's attribute value.
		/// </summary>
		/// <param name="attr">Attribute.</param>
		public override int GetAttributeValue(PlayerAttribute attr)
		{
			var index = Array.IndexOf(Attributes, attr);
			if (index < 0)
			{
				return 0;
			}

			// Rebuilds the whole cache when either bonus source is dirty; both flags are cleared
			// first.
			if (AttributeBonuses.IsDirty || equippedItemsDirty)
			{
				AttributeBonuses.IsDirty = false;
				equippedItemsDirty = false;

				for (var i = 0; i < Attributes.Length; i++)
				{
					attrValues[i] = AttributeBonuses[Attributes[i]];
				}

				for (var i = 0; i < ItemSlots.Length; i++)
				{
					var item = GetEquippedItem(ItemSlots[i]);
					if (item == null || item.attributeBonuses == null)
					{
						continue;
					}
					foreach (var itemAttributeBonus in item.attributeBonuses)
					{
						var attrIndex = Array.IndexOf(Attributes, itemAttributeBonus.attribute);
						if (attrIndex >= 0)
						{
							attrValues[attrIndex] += itemAttributeBonus.value;
						}
					}
				}
			}

			var value = attrValues[index];

			if (attr == PlayerAttribute.Leadership)
			{
				// Level is clamped to 1..15 for the leadership table lookup, so out-of-range
				// levels still index safely.
				var leadershipLevel = Mathf.Clamp(Level, 1, 15);
				value = value + Tables.Levels[leadershipLevel].Leadership;
			}
			
			return value;
		}

		public override void NewGame()
		{
			base.NewGame();

			Gold = 100;

			Skills.Clear();
			AvailableSkillPoints = 0;
		}

		protected override JObject DoToElementary ()
		{
			var json = base.DoToElementary ();
			json["skillPoints"] = AvailableSkillPoints;
			json["hasCurse"] = hasCurse;
			json["hasBlessing"] = hasBlessing;
			if (Skills.Count > 0)
			{
				var skills = new JArray(Skills.Count);
				foreach (var skill in Skills)
				if (!PPText.IsNullOrWhiteSpace(skill))
				{
					skills.Add(skill);
				}
				if (skills.Count > 0)
				{
					json["skills"] = skills;
				}
			}
			return json;
		}

		protected override void DoFromElementary (JObject data)
		{
			base.DoFromElementary (data);
			// Negative saved points load as zero.
			AvailableSkillPoints = Mathf.Max(0, data.Int("skillPoints"));
			hasCurse = data.Bool("hasCurse");
			hasBlessing = data.Bool("hasBlessing");
			Skills.Clear();
			var skills = data.Array("skills");
			if (skills != null)
			{
				for (var i = skills.Count - 1; i >= 0; i --)
				{
					var skill = skills.String(i);
					if (!PPText.IsNullOrWhiteSpace(skill))
					{
						Skills.Add(skill);
					}
				}
			}
		}

		public void BuildHeroBaseAttributes(CreatureAttributes creatureAttributes, ref ActionDamage actionDamage)
		{
			creatureAttributes.maxHitPoints = Tables.HeroLevels[Level].HP;
			creatureAttributes.maxHitPoints += Save.Current.Variables.Data.Int("HeroHealthBonus");
			if (Skills.Contains("EnduranceTough"))
			{
				// Adds SpellCount, which is 10, as the defense bonus.
				creatureAttributes.physicalDefense += SpellCount;
			}
			if (Skills.Contains("EnduranceEnchanted"))
			{
				creatureAttributes.magicalDefense += SpellCount;
			}

			actionDamage.minValue = Tables.HeroLevels[Level].MinDamage;
			actionDamage.maxValue = Tables.HeroLevels[Level].MaxDamage;
			actionDamage.type = State.ContainsKey("MagicDamage") ? ActionDamageType.Magical : ActionDamageType.Physical;
			if (Skills.Contains("PowerCritical"))
			{
				// Doubles whatever critical percent the caller passed in.
				actionDamage.criticalPercent *= 2;
			}
		}

		public void ApplyHeroAttributeBonuses(CreatureAttributes creatureAttributes, ref ActionDamage actionDamage)
		{
			for (var i = 0; i < ItemSlots.Length; i++)
			{
				var item = GetEquippedItem(ItemSlots[i]);
				if (item)
				{
					HeroPirateItem hpItem;
					// Only HeroPirateItem equipment changes hero stats.
					if (hpItem = item as HeroPirateItem)
					{
						hpItem.ModifyHero(creatureAttributes, ref actionDamage);
					}
				}
			}
		}
	}
}
