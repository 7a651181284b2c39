using System.Collections.Generic;

namespace Braveland.GameData
{
	public class PlayerAttributeBonuses
	{
		private readonly Dictionary<PlayerAttribute, int> values = new Dictionary<PlayerAttribute, int>();

		/// <summary>
		/// Set by every change and at creation; the reader clears it once it has used the values.
		/// </summary>
		public bool IsDirty { get; set; } = true;

		public int this[PlayerAttribute attribute]
		{
			get
			{
				int value;
				values.TryGetValue(attribute, out value);
				return value;
			}
			set
			{
				values[attribute] = value;
				IsDirty = true;
			}
		}
	}
}
