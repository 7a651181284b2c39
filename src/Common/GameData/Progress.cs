/*
 * Tutorial progress saved with the game: a flag that turns tutorials off and the names of finished
 * tutorials. ToElementary writes only values that differ from the defaults, so an empty object
 * stands for no progress, and FromElementary clears the list before refilling it from the saved
 * array.
 */
using System.Collections.Generic;
using LitJson;

namespace Braveland.GameData
{
	public class Progress
	{
		public bool disableTutorial { get; set; }

		public List<string> completedTutorials { get; private set; } = new List<string>();

		public virtual void FromElementary(JValue data)
		{
			disableTutorial = data.Bool("disableTutorial");
			completedTutorials.Clear();
			var tutorials = data.Array("completedTutorials");
			if (tutorials != null)
			{
				for (var i = 0; i < tutorials.Count; i++)
				{
					completedTutorials.Add(tutorials.String(i));
				}
			}
		}

		public virtual JValue ToElementary()
		{
			var data = new JObject();
			if (disableTutorial)
			{
				data["disableTutorial"] = true;
			}
			if (completedTutorials.Count > 0)
			{
				var tutorials = new JArray(completedTutorials.Count);
				foreach (var tutorial in completedTutorials)
				{
					tutorials.Add(tutorial);
				}
				data["completedTutorials"] = tutorials;
			}
			return data;
		}
	}
}
