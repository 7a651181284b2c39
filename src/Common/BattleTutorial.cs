using UnityEngine;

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

/// <summary>
/// A step of a tutorial: asked about each phase the scene raises; returns true while the scene
/// must wait, sets done once the tutorial may go on.
/// </summary>
public abstract class BattleTutorialState
{
	public abstract bool ProcessPhase(BattleScene scene, BattleTutorialPhase phase, out bool done);
}

public static class BattleTutorial
{
	// The scene's action for each BattleTutorialCommand, in its order.
	private static readonly BattleScenePlayerAction[] Actions =
	{
		BattleScenePlayerAction.Move,
		BattleScenePlayerAction.EndTurn,
		BattleScenePlayerAction.Action,
		BattleScenePlayerAction.SelectSpecial
	};

	public static BattleTutorialState SkipUntil(CreatureStack stack, BattleTutorialPhase phase = BattleTutorialPhase.SelectStart)
	{
		return new UntilState { stack = stack, phase = phase, skip = true };
	}

	public static BattleTutorialState WaitUntil(CreatureStack stack, BattleTutorialPhase phase)
	{
		return new UntilState { stack = stack, phase = phase };
	}

	public static BattleTutorialState Command(BattleTutorialCommand command, FieldTile tile = null)
	{
		return new CommandState { action = Actions[(int)command], tile = tile };
	}

	public static BattleTutorialState WaitForUser(BattleTutorialCommand command, FieldTile tile, bool exclusive)
	{
		return new WaitForUserState { action = Actions[(int)command], tile = tile, exclusive = exclusive };
	}

	public static BattleTutorialState Wait(float seconds)
	{
		return new WaitState { until = Time.time + seconds };
	}

	// Done when the phase comes with the stack current, or once the stack has died or is gone;
	// meanwhile a skipping one ends the turn of any other stack.
	private class UntilState : BattleTutorialState
	{
		public CreatureStack stack;
		public BattleTutorialPhase phase;
		public bool skip;

		public override bool ProcessPhase(BattleScene scene, BattleTutorialPhase phase, out bool done)
		{
			done = !stack || stack.isDead || phase == this.phase && scene.currentStack == stack;
			if (skip && !done && phase == BattleTutorialPhase.SelectStart && scene.currentStack != stack)
			{
				scene.playerAction = BattleScenePlayerAction.EndTurn;
			}
			return false;
		}
	}

	private class CommandState : BattleTutorialState
	{
		public BattleScenePlayerAction action;
		public FieldTile tile;

		public override bool ProcessPhase(BattleScene scene, BattleTutorialPhase phase, out bool done)
		{
			// An action a command already set in this phase is taken first; this one waits for the
			// next SelectStart.
			done = phase == BattleTutorialPhase.SelectStart && scene.playerAction == BattleScenePlayerAction.None;
			if (done)
			{
				scene.playerAction = action;
				scene.actionTile = tile;
			}
			return false;
		}
	}

	private class WaitForUserState : BattleTutorialState
	{
		public BattleScenePlayerAction action;
		public FieldTile tile;
		public bool exclusive;
		private bool _chosen;

		// A choice taken is done at the next phase, once the scene has carried it out.
		public override bool ProcessPhase(BattleScene scene, BattleTutorialPhase phase, out bool done)
		{
			done = _chosen;
			if (!done && phase == BattleTutorialPhase.SelectEnd)
			{
				_chosen = scene.playerAction == action && (tile == null || scene.actionTile == tile);
				if (!_chosen && exclusive)
				{
					scene.playerAction = BattleScenePlayerAction.None;
				}
			}
			return false;
		}
	}

	private class WaitState : BattleTutorialState
	{
		public float until;

		public override bool ProcessPhase(BattleScene scene, BattleTutorialPhase phase, out bool done)
		{
			done = Time.time >= until;
			return !done;
		}
	}
}
