public class BattleTutorialMessage : Popup
{
	public void SetLocalizedText(string key, string text)
	{
		throw new System.NotImplementedException();
	}
}

public class BattleTutorialMessageCorner : BattleTutorialMessage
{
	public bool right;
	public bool down;

	public BattleTutorialState WaitTutorial()
	{
		throw new System.NotImplementedException();
	}
}

public class BattleTutorialMessageArrow : BattleTutorialMessageCorner
{
}
