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

/// <summary>
/// A battle scene's own steps; the scene runs them (a null routine takes no frame).
/// </summary>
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

	// The steps are protected; BattleScene calls them through these.
	internal IEnumerator Configure()
	{
		return OnConfigure();
	}

	internal IEnumerator ConfigureBattleResult()
	{
		return OnConfigureBattleResult();
	}

	internal IEnumerator Show()
	{
		return OnShow();
	}

	internal IEnumerator End(bool win)
	{
		return win ? OnWin() : OnLose();
	}

	internal IEnumerator ReturnToWorldMap()
	{
		return OnReturnToWorldMap();
	}
}
