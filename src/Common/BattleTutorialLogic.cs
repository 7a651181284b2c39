using System.Collections.Generic;
using PPTech;
using UnityEngine;

public abstract class BattleTutorialLogic : MonoBehaviour
{
	protected BattleScene scene
	{
		get { return BattleScene.current; }
	}

	protected string GetMessage(string key)
	{
		return Localization.GetMessage(key);
	}

	public abstract IEnumerator<BattleTutorialState> Logic();

	public bool ProcessPhase(BattleScene scene, BattleTutorialPhase phase)
	{
		throw new System.NotImplementedException();
	}
}
