/*
 * Calls a scale hook on its first frame; the hook is empty here.
 */
using UnityEngine;

public class MainMenuLogo : MonoBehaviour
{
	private void Start()
	{
		ConfigureScale();
	}

	public virtual void ConfigureScale()
	{
	}
}
