using System.Collections;
using UnityEngine;

public static class BattleResult
{
	public static int xp;
	public static int goldMinus;
	public static int goldPlus;
	public static bool isConfigured;
	// The outcome the battle leaves for its missionNode/missionEvent.
	public static bool win;
}

public class BattleSceneScript : MonoBehaviour
{
	protected virtual IEnumerator OnConfigure()
	{
		return null;
	}

	protected virtual IEnumerator OnConfigureBattleResult()
	{
		return null;
	}

	protected virtual IEnumerator OnShow()
	{
		return null;
	}

	protected virtual IEnumerator OnWin()
	{
		return null;
	}

	protected virtual IEnumerator OnLose()
	{
		return null;
	}

	protected virtual IEnumerator OnReturnToWorldMap()
	{
		return null;
	}
}
