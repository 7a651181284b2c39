/*
 * Keeps a serialized list of field tiles used as this mission's targets.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Braveland.Book3
{
	public class Mission_H0_1_Lightnings : MonoBehaviour
	{
		public List<FieldTile> targets = new List<FieldTile>();
	}
}
