/*
 * Extends saved progress with two JSON sections: generated item slots and per-creature pools.
 * Loading keeps the saved slots or rolls new ones through ItemGeneration.GenerateSlots when the
 * save has none. Saving writes each section back only when it holds data.
 */
using Braveland.GameData;
using LitJson;

namespace Braveland.Book3.GameData
{
	public class Progress : global::Braveland.GameData.Progress
	{
		private JObject _itemSlots;
		private JObject _creaturePools;

		public static Progress Current
		{
			get
			{
				return (Progress)global::Braveland.GameData.Save.Current.Progress;
			}
		}

		/// <summary>
		/// Gets the item in random generated slot.
		/// </summary>
		/// <returns>The generated item.</returns>
		/// <param name="slot">Slot.</param>
		public Item GetGeneratedItem(string slot)
		{
			// Relies on FromElementary having set _itemSlots; a slot with no stored item name
			// yields null.
			var key = _itemSlots.String(slot);
			return string.IsNullOrEmpty(key) ? null : Item.Find(key);
		}

		public JObject GetCreaturePool(string name)
		{
			if (_creaturePools == null)
			{
				_creaturePools = new JObject();
			}
			JValue pool;
			// Pools are created on first request and stored at once, so callers write counters
			// straight into the saved object.
			if (!_creaturePools.TryGetValue(name, out pool))
			{
				_creaturePools[name] = pool = new JObject();
			}
			return (JObject) pool;
		}

		/// <summary>
		/// Fills the model from elementary data.
		/// </summary>
		/// <param name="data">Data.</param>
		public override void FromElementary(JValue data)
		{
			base.FromElementary(data);

			_itemSlots = data.Object("itemSlots");
			if (_itemSlots == null)
			{
				_itemSlots = new JObject();
				ItemGeneration.GenerateSlots(_itemSlots);
			}

			_creaturePools = data.Object("creaturePools");
		}

		/// <summary>
		/// Converts model to elementary data type.
		/// </summary>
		/// <returns>Elementary data.</returns>
		public override JValue ToElementary()
		{
			var data = (JObject) base.ToElementary();

			if (_itemSlots != null && _itemSlots.Count > 0)
			{
				data["itemSlots"] = _itemSlots;
			}

			if (_creaturePools != null && _creaturePools.Count > 0)
			{
				foreach (var pool in _creaturePools)
				{
					// Pools stay out of the save until at least one holds a value, since
					// GetCreaturePool adds an empty pool for each new name it is asked for.
					if (pool.Value.Count() > 0)
					{
						data["creaturePools"] = _creaturePools;
						break;
					}
				}
			}

			return data;
		}
	}
}
