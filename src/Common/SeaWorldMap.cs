using System.Collections;

public class SeaWorldMap : WorldMap
{
	public WorldMapScript script;
	public PPTextureBundleBase imagesBundle;

	public Chat OpenChat()
	{
		return Chat.Open();
	}

	public IEnumerator ShowReward(string text, PPTextureBundleBase bundle, string sprite)
	{
		throw new System.NotImplementedException();
	}

	public WorldMapEvent FindEvent(string node, string name)
	{
		throw new System.NotImplementedException();
	}

	public void LoadBattle(string scene)
	{
		throw new System.NotImplementedException();
	}
}

public class SeaBattleUtilityEvent : WorldMapEvent
{
}
