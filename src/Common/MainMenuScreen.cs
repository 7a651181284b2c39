using UnityEngine;

public class MainMenuScreen : MonoBehaviour
{
	[SerializeField] protected PPBackground background;
	[SerializeField] protected PPButtonBase settingsButton;

	private void Start()
	{
		ConfigureSpecial();
	}

	protected virtual void ConfigureSpecial()
	{
	}
}
