/*
 * Startup screen: sets the product and loads localization, then opens the main menu.
 */
using Braveland.GameData;
using UnityEngine;

public class LoaderBookScreen : MonoBehaviour
{
	protected virtual void Awake()
	{
		ProductsManager.Initialize();
		Loader.FinishLoadingMain();
	}

	private void Start()
	{
		ProductsManager.LoadLevel("mainmenu");
	}
}
