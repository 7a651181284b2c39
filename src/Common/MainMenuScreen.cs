/*
 * Holds menu references and calls an empty setup hook on its first frame.
 */
using UnityEngine;

public class MainMenuScreen : MonoBehaviour
{
	public PPBackground background;
	public PPButtonBase settingsButton;

	private void Start()
	{
		ConfigureSpecial();
	}

	protected virtual void ConfigureSpecial()
	{
	}
}
