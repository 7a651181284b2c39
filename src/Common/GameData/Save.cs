using System.IO;
using LitJson;
using UnityEngine;

namespace Braveland.GameData
{
	/// <summary>
	/// The current product's saved game: player, progress and free variables in one JSON file.
	/// </summary>
	public class Save
	{
		private static Save current;

		public static Save Current
		{
			get
			{
				return current ?? (current = Load());
			}
		}

		public Player Player { get; private set; }

		public Progress Progress { get; private set; }

		public Variables Variables { get; private set; }

		private static string FilePath
		{
			get
			{
				return Path.Combine(Application.persistentDataPath, "save" + ProductsManager.CurrentProductId + ".json");
			}
		}

		/// <summary>
		/// Drops the loaded save; the next use of Current reads the file again.
		/// </summary>
		public static void Reload()
		{
			current = null;
		}

		public void Store()
		{
			var data = new JObject();
			data["player"] = Player.ToElementary();
			data["progress"] = Progress.ToElementary();
			data["variables"] = Variables.Data;
			File.WriteAllText(FilePath, data.ToJson());
		}

		private static Save Load()
		{
			var save = new Save();
			var player = new Book3.GameData.Player(0, 0);
			save.Player = player;
			save.Progress = new Book3.GameData.Progress();
			if (File.Exists(FilePath))
			{
				var data = (JObject)JValue.Parse(File.ReadAllText(FilePath));
				player.FromElementary(data.Object("player"));
				save.Progress.FromElementary(data.Object("progress"));
				save.Variables = new Variables(data.Object("variables"));
			}
			else
			{
				player.NewGame();
				save.Progress.FromElementary(new JObject());
				save.Variables = new Variables(new JObject());
			}
			return save;
		}
	}
}
