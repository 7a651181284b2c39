using System;
using Braveland.GameData;

namespace Braveland.Book3.GameData
{
	/// <summary>
	/// The book's fixed game data.
	/// </summary>
	public static class Tables
	{
		public static PlayerAttribute[] AvailableAttributes = { PlayerAttribute.Leadership };

		/// <summary>
		/// Leadership by player level 0..15.
		/// </summary>
		public static LevelInfo[] Levels = Array.ConvertAll(
			new[] { 0, 30, 40, 50, 60, 70, 85, 100, 115, 130, 150, 170, 190, 215, 240, 270 },
			leadership => new LevelInfo { Leadership = leadership });

		public static DifficultyInfo[] Difficulties = { new DifficultyInfo(), new DifficultyInfo(), new DifficultyInfo() };

		public static ItemSlot[] ItemSlots = {
			ItemSlot.Weapon, ItemSlot.Armor, ItemSlot.Head, ItemSlot.Boots, ItemSlot.Ring, ItemSlot.Amulet
		};

		/// <summary>
		/// Sea battles use 3 (ghosts), 4 (bandits) and 5 (traders, kingdom).
		/// </summary>
		public static DungeonInfo[] Dungeons = {
			Dungeon(Set("Shipboy", 4)),
			Dungeon(Set("Shipboy", 6), Set("Pirate", 3)),
			Dungeon(Set("Pirate", 4, "Archer", 2)),
			Dungeon(Set("Ghost", 4), Set("Ghost", 3, "Possessed", 1)),
			Dungeon(Set("Pirate", 5, "Archer", 3), Set("Pirate", 8)),
			Dungeon(Set("Archer", 4, "Shipboy", 8), Set("Pirate", 6, "Archer", 4)),
		};

		/// <summary>
		/// Hero hit points and damage by player level 0..15.
		/// </summary>
		public static HeroLevelInfo[] HeroLevels = {
			Hero(40, 2, 4), Hero(50, 3, 5), Hero(60, 3, 6), Hero(70, 4, 7),
			Hero(80, 5, 8), Hero(90, 5, 9), Hero(100, 6, 10), Hero(115, 7, 11),
			Hero(130, 8, 12), Hero(145, 9, 14), Hero(160, 10, 15), Hero(180, 11, 17),
			Hero(200, 12, 19), Hero(220, 14, 21), Hero(245, 15, 23), Hero(270, 17, 26),
		};

		/// <summary>
		/// In HeroAttribute order.
		/// </summary>
		public static HeroAttributeInfo[] HeroAttributes = {
			new HeroAttributeInfo { Icon = "attr_hp" },
			new HeroAttributeInfo { Icon = "attr_damage" },
			new HeroAttributeInfo { Icon = "attr_speed" },
			new HeroAttributeInfo { Icon = "attr_initiative" },
			new HeroAttributeInfo { Icon = "attr_pdef" },
			new HeroAttributeInfo { Icon = "attr_mdef" },
		};

		/// <summary>
		/// The skill tree: groups 0 endurance, 1 courage (unlocked by a story variable), 2 power.
		/// Only one skill of a group and tier can be learned, and a tier needs one of the tier below.
		/// </summary>
		public static SkillInfo[] Skills = {
			new SkillInfo { Id = "EnduranceGeneral", Group = 0, Tier = 0, Cost = 1 },
			new SkillInfo { Id = "EnduranceHealth", Group = 0, Tier = 0, Cost = 1,
				OnAchieve = player => Save.Current.Variables.Data["HeroHealthBonus"] = Save.Current.Variables.Data.Int("HeroHealthBonus") + 20 },
			new SkillInfo { Id = "EnduranceTough", Group = 0, Tier = 1, Cost = 2 },
			new SkillInfo { Id = "EnduranceEnchanted", Group = 0, Tier = 1, Cost = 2 },
			new SkillInfo { Id = "CourageCourage", Group = 1, Tier = 0, Cost = 1, Variable = "enableCourageBranch" },
			new SkillInfo { Id = "CourageRage", Group = 1, Tier = 0, Cost = 1, Variable = "enableCourageBranch" },
			new SkillInfo { Id = "PowerCritical", Group = 2, Tier = 0, Cost = 1 },
			new SkillInfo { Id = "PowerFury", Group = 2, Tier = 0, Cost = 1 },
		};

		private static DungeonInfo Dungeon(params DungeonInfo.EnemySet[] sets)
		{
			return new DungeonInfo { EnemySets = sets };
		}

		private static DungeonInfo.EnemySet Set(string creature, int count)
		{
			return new DungeonInfo.EnemySet { Creatures = new[] { creature }, Counts = new[] { count } };
		}

		private static DungeonInfo.EnemySet Set(string creature1, int count1, string creature2, int count2)
		{
			return new DungeonInfo.EnemySet { Creatures = new[] { creature1, creature2 }, Counts = new[] { count1, count2 } };
		}

		private static HeroLevelInfo Hero(int hp, int minDamage, int maxDamage)
		{
			return new HeroLevelInfo { HP = hp, MinDamage = minDamage, MaxDamage = maxDamage };
		}

		public class HeroLevelInfo
		{
			public int HP;
			public int MinDamage;
			public int MaxDamage;
		}

		public class HeroAttributeInfo
		{
			public string Icon;
		}

		public class SkillInfo
		{
			public string Id;
			public int Group;
			public int Tier;
			public int Cost;
			/// <summary>
			/// A save variable that must be set before the skill can be learned; null for none.
			/// </summary>
			public string Variable;
			public Action<Player> OnAchieve;
		}
	}
}
