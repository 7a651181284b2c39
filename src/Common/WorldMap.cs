using LitJson;
using UnityEngine;

public class WorldMap : SingletonBehaviour<WorldMap>
{
	public BattleTutorialMessage tutorialMessagePrototype;
}

public class WorldMapNode : MonoBehaviour
{
	public WorldMap map;
}

public class WorldMapEvent : MonoBehaviour
{
	public WorldMapNode node;

	public JObject config
	{
		get { throw new System.NotImplementedException(); }
	}

	public JObject configW
	{
		get { throw new System.NotImplementedException(); }
	}
}
