public class BattleTutorialMessage : Popup
{
	public PPTextMesh textMesh;

	public void SetLocalizedText(string key, string text)
	{
		textMesh.text = text;
	}
}

/// <summary>
/// A hint whose corner (right, down) sits at its position, or centred over it; it closes when
/// its button is tapped.
/// </summary>
public class BattleTutorialMessageCorner : BattleTutorialMessage
{
	public bool right;
	public bool down;
	public bool centred;
	public PPButtonBase button;

	protected override void OnAppear()
	{
		button.Tap = Close;
	}

	public BattleTutorialState WaitTutorial()
	{
		return new WaitClosedState { message = this };
	}

	private class WaitClosedState : BattleTutorialState
	{
		public BattleTutorialMessage message;

		public override bool ProcessPhase(BattleScene scene, BattleTutorialPhase phase, out bool done)
		{
			done = !message;
			return !done;
		}
	}
}

// Closes only when the tutorial closes it.
public class BattleTutorialMessageArrow : BattleTutorialMessageCorner
{
	protected override void OnAppear()
	{
	}
}
