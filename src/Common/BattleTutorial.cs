public enum BattleTutorialPhase
{
	SelectStart,
	SelectEnd,
	SpecialPopupStart,
	SpecialPopupEnd
}

public enum BattleTutorialCommand
{
	Move,
	EndTurn,
	Action,
	SelectSpecial
}

public abstract class BattleTutorialState
{
	public abstract bool ProcessPhase(BattleScene scene, BattleTutorialPhase phase, out bool done);
}

public static class BattleTutorial
{
	public static BattleTutorialState SkipUntil(CreatureStack stack, BattleTutorialPhase phase = BattleTutorialPhase.SelectStart)
	{
		throw new System.NotImplementedException();
	}

	public static BattleTutorialState WaitUntil(CreatureStack stack, BattleTutorialPhase phase)
	{
		throw new System.NotImplementedException();
	}

	public static BattleTutorialState Command(BattleTutorialCommand command, FieldTile tile = null)
	{
		throw new System.NotImplementedException();
	}

	public static BattleTutorialState WaitForUser(BattleTutorialCommand command, FieldTile tile, bool exclusive)
	{
		throw new System.NotImplementedException();
	}

	public static BattleTutorialState Wait(float seconds)
	{
		throw new System.NotImplementedException();
	}
}
