/*
 * A sea world map that starts battles and hands their results back. LoadBattle stores the active
 * scene name before loading the battle. When the map starts again with BattleScene.missionNode
 * set, Start sends a win flag to the event with that node and name, then clears both fields so the
 * result is delivered only once. SeaBattleUtilityEvent passes such results to SeaRandomEvents as a
 * coroutine.
 */
using Braveland.Book3;
using LitJson;
using UnityEngine.SceneManagement;

public class SeaWorldMap : WorldMap
{
	public WorldMapScript script;
	public PPTextureBundleBase imagesBundle;

	/// <summary>
	/// Back from a battle: hands its outcome to the event that started it.
	/// </summary>
	private void Start()
	{
		if (BattleScene.missionNode == null)
		{
			return;
		}
		var notification = new JObject();
		notification["win"] = BattleResult.win;
		FindEvent(BattleScene.missionNode, BattleScene.missionEvent).ProcessNotification(notification);
		BattleScene.missionNode = null;
		BattleScene.missionEvent = null;
	}

	public Chat OpenChat()
	{
		return Chat.Open();
	}

	public WorldMapEvent FindEvent(string node, string name)
	{
		// Searches inactive children too, and gives null when no event matches.
		foreach (var e in GetComponentsInChildren<WorldMapEvent>(true))
		{
			if (e.name == name && e.node.name == node)
			{
				return e;
			}
		}
		return null;
	}

	public void LoadBattle(string scene)
	{
		BattleScene.previousScene = SceneManager.GetActiveScene().name;
		SceneManager.LoadScene(scene);
	}
}

public class SeaBattleUtilityEvent : WorldMapEvent
{
	public override void ProcessNotification(JValue notification)
	{
		StartCoroutine(SeaRandomEvents.ProcessNotification(this, notification));
	}
}
