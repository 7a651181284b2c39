using System.Collections;
using Braveland.GameData;
using LitJson;
using UnityEngine;

public class WorldMap : SingletonBehaviour<WorldMap>
{
	public BattleTutorialMessage tutorialMessagePrototype;

	/// <summary>
	/// A reward popup (text and image); runs until the user closes it.
	/// </summary>
	public IEnumerator ShowReward(string text, PPTextureBundleBase bundle, string sprite)
	{
		var popup = AlertPopup.Create(20, text);
		popup.SetImage(bundle, sprite);
		while (popup)
		{
			yield return null;
		}
	}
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
		get { return configW; }
	}

	/// <summary>
	/// The event's own object in the save's variables, made on first use.
	/// </summary>
	public JObject configW
	{
		get { return Save.Current.Variables.GetObject(node.name + "." + name); }
	}

	/// <summary>
	/// Takes the outcome of a battle started from this event.
	/// </summary>
	public virtual void ProcessNotification(JValue notification)
	{
	}
}
