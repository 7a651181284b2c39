using System.Collections.Generic;
using PPTech;
using UnityEngine;

public abstract class BattleTutorialLogic : MonoBehaviour
{
	private IEnumerator<BattleTutorialState> _logic;

	protected BattleScene scene
	{
		get { return BattleScene.current; }
	}

	protected string GetMessage(string key)
	{
		return Localization.GetMessage(key);
	}

	public abstract IEnumerator<BattleTutorialState> Logic();

	/// <summary>
	/// Asks the current state about the phase, moving on to the next state while one is done;
	/// true = the scene waits a frame and asks again. Once Logic() ends the scene's tutorial is
	/// cleared.
	/// </summary>
	public bool ProcessPhase(BattleScene scene, BattleTutorialPhase phase)
	{
		if (_logic == null)
		{
			_logic = Logic();
			if (!MoveOn(scene))
			{
				return false;
			}
		}
		while (true)
		{
			bool done;
			var wait = _logic.Current.ProcessPhase(scene, phase, out done);
			if (!done)
			{
				return wait;
			}
			if (!MoveOn(scene))
			{
				return false;
			}
		}
	}

	private bool MoveOn(BattleScene scene)
	{
		if (_logic.MoveNext())
		{
			return true;
		}
		scene.tutorial = null;
		return false;
	}
}
