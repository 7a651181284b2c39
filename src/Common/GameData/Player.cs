/*
 * Keeps one hero's saved state (level, gold, army stacks, spell slots, owned and equipped items,
 * story flags and attribute bonuses) and converts it to and from a JSON object. Only a subclass
 * can build it: the constructor fixes the army slot cap, star count and spell slot count, and
 * Configure then supplies the attributes, level table and item slots. Configure must run before
 * saving or loading, because both loop over Attributes. Public ToElementary and FromElementary
 * forward to virtual Do methods that subclasses extend, and creatures, spells and items are stored
 * by asset name and looked up again on load.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace Braveland.GameData
{
	/// <summary>
	/// The hero's saved data shared by every book: level, gold, army, spells, items and state.
	/// </summary>
	public class Player
	{
		/// <summary>
		/// Cap on army stacks; AddCreatures ignores a new creature kind once this many stacks
		/// exist, but loading does not check it.
		/// </summary>
		private readonly int slotCount;
		private readonly int maxStars;
		private readonly Dictionary<ItemSlot, Item> equippedItems = new Dictionary<ItemSlot, Item>();

		/// <summary>
		/// Set whenever equipment changes; the attribute cache clears it when it rebuilds.
		/// </summary>
		protected bool equippedItemsDirty = true;

		protected Player(int slotCount, int maxStars, int spellCount)
		{
			this.slotCount = slotCount;
			this.maxStars = maxStars;
			// The spell slots keep this length for the object's life; loading fills them by index.
			Spells = new PlayerSpell[spellCount];
			AvailableArmy = new List<ArmySlot>();
			Items = new List<Item>();
			State = new Dictionary<string, object>();
			AttributeBonuses = new PlayerAttributeBonuses();
		}

		public PlayerAttribute[] Attributes { get; private set; }

		/// <summary>
		/// Only its length is used here, as the cap in BeginLevelUp.
		/// </summary>
		public LevelInfo[] LevelTable { get; private set; }

		public ItemSlot[] ItemSlots { get; private set; }

		public PlayerAttributeBonuses AttributeBonuses { get; private set; }

		/// <summary>
		/// Named flags of the story; only the keys are saved.
		/// </summary>
		public Dictionary<string, object> State { get; private set; }

		public PlayerSpell[] Spells { get; private set; }

		public List<ArmySlot> AvailableArmy { get; private set; }

		/// <summary>
		/// Items the player owns.
		/// </summary>
		public List<Item> Items { get; private set; }

		public int Level { get; private set; }

		public int Gold { get; set; }

		public bool NotifyHero { get; set; }

		public virtual float ItemsSellFactor
		{
			get
			{
				return 0.5f;
			}
		}

		/// <summary>
		/// Sum of cost times count over all stacks, e.g. 4 creatures costing 10 and 2 costing 25
		/// give 90.
		/// </summary>
		public virtual float ArmyPower
		{
			get
			{
				var power = 0f;
				foreach (var slot in AvailableArmy)
				{
					power += slot.Creature.cost * slot.Count;
				}
				return power;
			}
		}

		public virtual int MaxStars
		{
			get
			{
				return maxStars;
			}
		}

		/// <summary>
		/// Difficulties and dungeons are the book's tables; the player does not keep them.
		/// </summary>
		protected void Configure(PlayerAttribute[] attributes, LevelInfo[] levels, DifficultyInfo[] difficulties, ItemSlot[] itemSlots, DungeonInfo[] dungeons)
		{
			Attributes = attributes;
			LevelTable = levels;
			ItemSlots = itemSlots;
		}

		public virtual int GetAttributeValue(PlayerAttribute attr)
		{
			return AttributeBonuses[attr];
		}

		public virtual BattlePlayer CreateBattlePlayer(GameObject gameObject)
		{
			return gameObject.AddComponent<BattlePlayer>();
		}

		/// <summary>
		/// Back to level 1 with no gold, army, items, equipment or flags; the spell slots stay but
		/// are all emptied, and the new bonuses object starts dirty.
		/// </summary>
		public virtual void NewGame()
		{
			Level = 1;
			Gold = 0;
			AvailableArmy.Clear();
			Array.Clear(Spells, 0, Spells.Length);
			Items.Clear();
			equippedItems.Clear();
			equippedItemsDirty = true;
			State.Clear();
			AttributeBonuses = new PlayerAttributeBonuses();
		}

		public Item GetEquippedItem(ItemSlot slot)
		{
			Item item;
			equippedItems.TryGetValue(slot, out item);
			return item;
		}

		/// <summary>
		/// Raises the level unless it is the top of the level table.
		/// </summary>
		protected bool BeginLevelUp()
		{
			// Level starts at 1 and stops at the table length minus one: with the 16-row book
			// table it rises to 15, after which this returns false.
			if (Level >= LevelTable.Length - 1)
			{
				return false;
			}
			Level++;
			return true;
		}

		protected void EndLevelUp()
		{
			NotifyHero = true;
		}

		/// <summary>
		/// Adds to the stack of that creature, else takes a new slot while one is free.
		/// </summary>
		public void AddCreatures(CreatureMetadata creature, int count)
		{
			foreach (var slot in AvailableArmy)
			{
				if (slot.Creature.className == creature.className)
				{
					slot.Count += count;
					return;
				}
			}
			// With every slot taken and no stack of that className, the creatures are not added
			// and nothing signals it.
			if (AvailableArmy.Count < slotCount)
			{
				AvailableArmy.Add(new ArmySlot(creature, count));
			}
		}

		public void AddGold(int amount)
		{
			Gold += amount;
		}

		public void SetGold(int amount)
		{
			Gold = amount;
		}

		public bool SpendGold(int amount)
		{
			// When gold is short, nothing is spent and false is returned; spending the exact
			// balance leaves 0.
			if (Gold < amount)
			{
				return false;
			}
			Gold -= amount;
			return true;
		}

		public JObject ToElementary()
		{
			return DoToElementary();
		}

		public void FromElementary(JObject data)
		{
			DoFromElementary(data);
		}

		/// <summary>
		/// Writes names rather than objects; State saves only its keys, and zero attribute bonuses
		/// are left out.
		/// </summary>
		protected virtual JObject DoToElementary()
		{
			var json = new JObject();
			json["level"] = Level;
			json["gold"] = Gold;
			var army = new JArray(AvailableArmy.Count);
			foreach (var slot in AvailableArmy)
			{
				var entry = new JObject();
				entry["creature"] = slot.Creature.name;
				entry["count"] = slot.Count;
				army.Add(entry);
			}
			json["army"] = army;
			// One entry per spell slot, "" for an empty one.
			var spells = new JArray(Spells.Length);
			foreach (var spell in Spells)
			{
				// A slot whose PlayerSpell holds no Spell is saved as empty as well.
				spells.Add(spell != null && spell.Spell != null ? spell.Spell.name : "");
			}
			json["spells"] = spells;
			var items = new JArray(Items.Count);
			foreach (var item in Items)
			{
				items.Add(item.name);
			}
			json["items"] = items;
			var equipped = new JObject();
			foreach (var pair in equippedItems)
			{
				equipped[pair.Key.ToString()] = pair.Value.name;
			}
			json["equipped"] = equipped;
			var state = new JArray(State.Count);
			foreach (var key in State.Keys)
			{
				state.Add(key);
			}
			json["state"] = state;
			var bonuses = new JObject();
			foreach (var attr in Attributes)
			{
				if (AttributeBonuses[attr] != 0)
				{
					bonuses[attr.ToString()] = AttributeBonuses[attr];
				}
			}
			json["attributeBonuses"] = bonuses;
			return json;
		}

		/// <summary>
		/// Clears each part before refilling it, so a missing array or object leaves that part
		/// empty rather than holding old data.
		/// </summary>
		protected virtual void DoFromElementary(JObject data)
		{
			Level = data.Int("level");
			Gold = data.Int("gold");
			AvailableArmy.Clear();
			var army = data.Array("army");
			if (army != null)
			{
				for (var i = 0; i < army.Count; i++)
				{
					var entry = army.Object(i);
					// Appended as saved, without the merging or slot cap that AddCreatures
					// applies.
					AvailableArmy.Add(new ArmySlot(CreatureMetadata.Find(entry.String("creature")), entry.Int("count")));
				}
			}
			Array.Clear(Spells, 0, Spells.Length);
			var spells = data.Array("spells");
			if (spells != null)
			{
				for (var i = 0; i < spells.Count; i++)
				{
					var name = spells.String(i);
					// Slot i gets saved entry i, and an empty string restores an empty slot.
					Spells[i] = string.IsNullOrEmpty(name) ? null : new PlayerSpell(Spell.Find(name));
				}
			}
			Items.Clear();
			var items = data.Array("items");
			if (items != null)
			{
				for (var i = 0; i < items.Count; i++)
				{
					// Item.Find gives null for a name that no asset has, and that null is still
					// added.
					Items.Add(Item.Find(items.String(i)));
				}
			}
			equippedItems.Clear();
			equippedItemsDirty = true;
			var equipped = data.Object("equipped");
			if (equipped != null)
			{
				foreach (var pair in equipped)
				{
					equippedItems[(ItemSlot)Enum.Parse(typeof(ItemSlot), pair.Key)] = Item.Find((string)pair.Value);
				}
			}
			State.Clear();
			var state = data.Array("state");
			if (state != null)
			{
				for (var i = 0; i < state.Count; i++)
				{
					// Values are not saved, so every restored flag holds true.
					State[state.String(i)] = true;
				}
			}
			AttributeBonuses = new PlayerAttributeBonuses();
			var bonuses = data.Object("attributeBonuses");
			if (bonuses != null)
			{
				// Only attributes listed in Attributes are read back; other saved keys are
				// ignored.
				foreach (var attr in Attributes)
				{
					AttributeBonuses[attr] = bonuses.Int(attr.ToString());
				}
			}
		}
	}
}
