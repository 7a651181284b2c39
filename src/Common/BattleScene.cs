using UnityEngine;

public enum BattleScenePlayerAction
{
	None,
	Move,
	Action,
	SelectSpecial,
	EndTurn
}

public class BattleScene : SingletonBehaviour<BattleScene>
{
	public static string missionNode;
	public static string missionEvent;
	public static string checkpoint;

	public BattleTutorialLogic tutorial;
	public bool hideWinPopup;
	public string sceneToReturn;
	public PPButtonBase exitButton;
	public PPButtonBase specialButton;
	public PPButtonBase rageButton;
	public BattleTutorialMessage tutorialMessageWaitPrototype;
	public BattleTutorialMessage tutorialMessageArrowPrototype;

	public BattlePlayer userPlayer { get; private set; }
	public BattlePlayer cpuPlayer { get; private set; }
	public BattlePlayer currentPlayer { get; private set; }
	public CreatureStack currentStack { get; private set; }
	public BattleScenePlayerAction playerAction { get; set; }
	public bool skipPhase { get; set; }

	public BattleTutorialMessageCorner ShowTutorialMessageWaitLocalized(FieldTile tile, string key, string text)
	{
		throw new System.NotImplementedException();
	}

	public BattleTutorialMessageCorner ShowTutorialMessageCenterLocalized(FieldTile tile, string key, string text)
	{
		throw new System.NotImplementedException();
	}

	public BattleTutorialMessageArrow ShowTutorialMessageArrowLocalized(FieldTile tile, string key, string text, bool down = false)
	{
		throw new System.NotImplementedException();
	}

	public BattleTutorialMessage ShowTutorialMessageLocalized(BattleTutorialMessage prototype, Vector3 position, string key, string text, Transform parent)
	{
		throw new System.NotImplementedException();
	}

	public Chat OpenChat()
	{
		return Chat.Open();
	}

	public CreatureStack InstantiateCreature(Creature prototype, BattlePlayer player, FieldTile tile, int count)
	{
		throw new System.NotImplementedException();
	}

	public Popup ShowInfo(string title, string description, PPTextureBundleBase bundle, string sprite)
	{
		throw new System.NotImplementedException();
	}
}
