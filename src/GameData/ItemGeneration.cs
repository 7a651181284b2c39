/*
 * Assigns hero items from the Book 3 item resources to named loot slots, picking each at random
 * within the slot's tier range and giving no item to two slots. Items are sorted by tier so
 * FindItems can cut the matching range with two binary searches. Each group fills its required
 * count from its slots in random order; all slots are required when Required is zero or less. When
 * a slot's range is used up, it takes a fitting item from an earlier slot and refills that slot,
 * and as a last resort one empty slot takes the nearest tier outside its range. Results are
 * written into the given JSON as slot name to item name.
 */
using System;
using System.Collections.Generic;
using RalteNex;
using UnityEngine;
using LitJson;

namespace Braveland.Book3.GameData
{
	public static class ItemGeneration
	{
		public const int MinTier = 1;
		public const int MaxTier = 4;

		public static readonly GenGroup[] Groups = {
			new GenGroup { Name = "shop", Slots = new[] {
				new GenSlot ( "shop_tortuga1", 1, 2 ),
				new GenSlot ( "shop_tortuga2", 1, 2 ),
				new GenSlot ( "shop_breton1", 1, 2 ),
				new GenSlot ( "shop_breton2", 2, 3 ),
				new GenSlot ( "shop_barbados", 2, 3 ),
				new GenSlot ( "shop_norfolk1", 2, 3 ),
				new GenSlot ( "shop_norfolk2", 2, 4 ),
				new GenSlot ( "shop_efa1", 2, 4 ),
				new GenSlot ( "shop_efa2", 3, 4 ),
				new GenSlot ( "shop_tanos1", 3, 4 ),
				new GenSlot ( "shop_tanos2", 4, 4 ),
			} },
			new GenGroup { Name = "headhunt", Slots = new[] {
				new GenSlot ( "headhunt1", 2, 3 ),
				new GenSlot ( "headhunt2", 3, 4 ),
			} },
			new GenGroup { Name = "event", Slots = new[] {
				new GenSlot ( "event_breton", 2, 2 ),
				new GenSlot ( "event_efa", 3, 3 ),
				new GenSlot ( "event_tanos", 3, 4 ),
			} },
			new GenGroup { Name = "chest", Slots = new[] {
				new GenSlot ( "chest1", 1, 2 ),
				new GenSlot ( "chest2", 1, 2 ),
				new GenSlot ( "chest3", 1, 2 ),
				new GenSlot ( "chest4", 1, 2 ),
				new GenSlot ( "chest5", 1, 2 ),
				new GenSlot ( "chest6", 1, 2 ),
				new GenSlot ( "chest7", 1, 2 ),
				new GenSlot ( "chest8", 1, 3 ),
			}, Required = 1 },
			new GenGroup { Name = "random", Slots = new[] {
				new GenSlot ( "random1", 1, 2 ),
				new GenSlot ( "random2", 1, 2 ),
				new GenSlot ( "random3", 1, 2 ),
				new GenSlot ( "random4", 1, 2 ),
				new GenSlot ( "random5", 1, 2 ),
				new GenSlot ( "random6", 1, 2 ),
				new GenSlot ( "random7", 1, 2 ),
				new GenSlot ( "random8", 1, 2 ),
				new GenSlot ( "random9", 1, 2 ),
				new GenSlot ( "random10", 1, 3 ),
				new GenSlot ( "random11", 1, 3 ),
				new GenSlot ( "random12", 1, 3 ),
			}, Required = 3 },
			new GenGroup { Name = "sea", Slots = new[] {
				new GenSlot ( "sea_oldman", 1, 3 ),
				new GenSlot ( "sea_ghosts", 1, 3 ),
				new GenSlot ( "sea_stranger", 1, 3 ),
			} },
		};

		public static void GenerateSlots(JObject save)
		{
			// BinarySearchItem needs this tier order; chosen items are removed from the list so
			// none repeats.
			var items = new List<HeroPirateItem>(Resources.LoadAll<HeroPirateItem>("Book 3/Items"));
			items.Sort((HeroPirateItem a, HeroPirateItem b) => { return a.tier - b.tier; } );
			var maxSlotsInGroup = 0;
			var maxRequired = 0;
			for (var i = 0; i < Groups.Length; i++)
			{
				// The sum of required counts only sizes the collections below.
				maxRequired += Groups[i].Required <= 0 ? Groups[i].Slots.Length : Groups[i].Required;
				if (Groups[i].Slots.Length > maxSlotsInGroup)
				{
					maxSlotsInGroup = Groups[i].Slots.Length;
				}
			}
			var generatedItems = new Dictionary<IntVector2, HeroPirateItem>(maxRequired);
			var swappableSlots = new List<IntVector2>(maxRequired);

			var allSlots = new List<int>(maxSlotsInGroup);

			var emptySlots = new List<int>(maxSlotsInGroup);

			for (var gi = 0; gi < Groups.Length; gi++)
			{
				var required = Groups[gi].Required <= 0 ? Groups[gi].Slots.Length : Groups[gi].Required;
				for (var i = 0; i < Groups[gi].Slots.Length; i++)
				{
					allSlots.Add(i);
				}

				// Stops once the group has enough items or every slot was tried; slots left
				// untried stay empty.
				while (required > 0 && allSlots.Count > 0)
				{
					var randIndex = UnityEngine.Random.Range(0, allSlots.Count);
					var randSlot = allSlots[randIndex];
					allSlots.RemoveAt(randIndex);
					var slot = Groups[gi].Slots[randSlot];
					var segment = FindItems(items, slot.MinTier, slot.MaxTier);
					if (segment.length > 0)
					{
						var itemIndex = UnityEngine.Random.Range(segment.start, segment.end);
						generatedItems[new IntVector2(gi, randSlot)] = items[itemIndex];
						items.RemoveAt(itemIndex);
						--required;
					}
					else
					{
						// A candidate is a slot already filled with an item that also fits this
						// slot's tiers and whose own tier range still has items left.
						foreach (var generatedItem in generatedItems)
						{
							if (generatedItem.Value.tier < slot.MinTier || generatedItem.Value.tier > slot.MaxTier)
							{
								continue;
							}
							var key = generatedItem.Key;
							var group = Groups[key.x];
							var otherSlot = group.Slots[key.y];
							segment = FindItems(items, otherSlot.MinTier, otherSlot.MaxTier);
							if (segment.length <= 0)
							{
								continue;
							}
							swappableSlots.Add(key);
						}
						if (swappableSlots.Count == 0)
						{
							emptySlots.Add(randSlot);
						}
						else
						{
							var key = swappableSlots[UnityEngine.Random.Range(0, swappableSlots.Count)];
							swappableSlots.Clear();

							var group = Groups[key.x];
							var otherSlot = group.Slots[key.y];
							segment = FindItems(items, otherSlot.MinTier, otherSlot.MaxTier);
							var itemIndex = UnityEngine.Random.Range(segment.start, segment.end);
							// The taken item moves to this slot and its old slot gets a fresh item
							// from its own range, so required still drops by one.
							generatedItems[new IntVector2(gi, randSlot)] = generatedItems[key];
							generatedItems[key] = items[itemIndex];
							items.RemoveAt(itemIndex);
							--required;
						}
					}
				}
				allSlots.Clear();

				// Only one empty slot per group gets this fallback.
				if (required > 0 && emptySlots.Count > 0)
				{
					var emptyIndex = UnityEngine.Random.Range(0, emptySlots.Count);
					var randomEmptySlot = emptySlots[emptyIndex];
					emptySlots.RemoveAt(emptyIndex);

					var emptySlot = Groups[gi].Slots[randomEmptySlot];

					var lastStepOutside = false;
					// Tiers alternate outward from the slot's range, below first, then above. For
					// range 2..3 the loop tries 1, then 4, then finds 0 and 5 both out of range
					// and stops. It ends only after two tiers in a row fall outside
					// MinTier..MaxTier.
					for (var j = 0; ; j++)
					{
						int tier;
						if (j%2 != 0)
						{
							tier = emptySlot.MaxTier + (j/2+1);
						}
						else
						{
							tier = emptySlot.MinTier - (j/2+1);
						}

						if (tier < MinTier || tier > MaxTier)
						{
							if (lastStepOutside)
							{
								break;
							}
							else
							{
								lastStepOutside = true;
								continue;
							}
						}

						lastStepOutside = false;
						var segment = FindItems(items, tier, tier);
						if (segment.length > 0)
						{
							var itemIndex = UnityEngine.Random.Range(segment.start, segment.end);
							generatedItems[new IntVector2(gi, randomEmptySlot)] = items[itemIndex];
							items.RemoveAt(itemIndex);
							--required;
							break;
						}
					}
				}
				emptySlots.Clear();
			}
			
			foreach (var genSlot in generatedItems)
			{
				var slot = genSlot.Key;
				// Keys hold a group index and a slot index, so each entry maps back to its slot
				// name.
				save[Groups[slot.x].Slots[slot.y].Name] = genSlot.Value.name;
			}
		}

		private static IntSegment FindItems(List<HeroPirateItem> list, int minTier, int maxTier)
		{
			// The result is the half-open range from the first item with tier at least minTier up
			// to the first with tier above maxTier. For tiers 1,1,2,3,3,4 and span 2..3, that is
			// start 2 with length 3.
			var i0 = BinarySearchItem(list, minTier);
			if (i0 < 0)
			{
				i0 = ~i0;
			}
			var i1 = BinarySearchItem(list, maxTier + 1);
			if (i1 < 0)
			{
				i1 = ~i1;
			}
			return new IntSegment(i0, i1 - i0);
		}

		/// <summary>
		/// Lower-bound search on the tier-sorted list: hi ends at the first index whose tier is not
		/// below the target. It is returned as is when that tier matches and bitwise-complemented
		/// otherwise, with ~Count when every tier is lower.
		/// </summary>
		private static int BinarySearchItem(List<HeroPirateItem> list, int tier)
		{
			int lo = -1, hi = list.Count;
			while (lo + 1 != hi)
			{
				var mid = (lo + hi) / 2;
				if (list[mid].tier < tier)
				{
					lo = mid;
				}
				else
				{
					hi = mid;
				}
			}
			if (hi >= list.Count)
			{
				return ~list.Count;
			}
			if (list[hi].tier != tier)
			{
				return ~hi;
			}
			return hi;
		}

		public struct GenSlot
		{
			public string Name;
			public int MinTier;
			public int MaxTier;

			public GenSlot(string name, int min, int max)
			{
				Name = name;
				MinTier = min;
				MaxTier = max;
			}
		}

		public struct GenGroup
		{
			public string Name;
			public GenSlot[] Slots;
			public int Required;
		}
	}

	/// <summary>
	/// Lets a string field offer the slot names of one ItemGeneration group; an unknown group name
	/// yields no choices.
	/// </summary>
	public class ItemGenerationSlotAttribute : StringSelectAttribute
	{
		private readonly string groupName;

		public ItemGenerationSlotAttribute(string groupName)
		{
			this.groupName = groupName;
		}

		/// <summary>
		/// Adds the slot names of the group, in order.
		/// </summary>
		public override void FillItems(List<string> items)
		{
			foreach (var group in ItemGeneration.Groups)
			{
				if (group.Name == groupName)
				{
					foreach (var slot in group.Slots)
					{
						items.Add(slot.Name);
					}
				}
			}
		}
	}
}
