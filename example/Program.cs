// The start: plays the host's part (Unity's) for the loader and the main menu.
using System;
using PPTech;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 10: The scene builders set these and Main reads them after its first wait. Each is null until
/// its builder has run.
/// </summary>
class Program
{
	/// <summary>
	/// 18: The camera must exist before LoadScene, since BuildLoader hands it to LoaderMain. Size 5
	/// gives a view 10 high and about 17.78 wide.
	/// </summary>
	static PPBackground loaderBackground;
	/// <summary>
	/// 25: BuildMainMenu creates screen with its background disabled, so this waits until the menu
	/// is built and something enables that background.
	/// </summary>
	static Braveland.Book3.MainMenuScreen screen;
	/// <summary>
	/// 32: "0.###" prints 16/9 as 1.778; the height is 2 × 5 = 10.
	/// </summary>
	static Braveland.Book3.MainMenuLogo logo;

	/// <summary>
	/// 39: FindObjectOfType skips inactive objects, so the template under the inactive Prefabs
	/// object never matches. The assignment inside the lambda keeps the found popup.
	/// </summary>
	static void Main(string[] args)
	{
		// 69: Prefabs stays inactive, so the popup under it only serves as the screen's template.
		bool preview = args.Length > 0 && args[0] == "preview";
		// 98: The container scale of 2 inside the logo's 0.8 puts the cloth 1 × 2 × 0.8 = 1.6
		// units below the logo.
		var core = PPGraphicsCore.current;
		// 99: The mesh gets only four vertices, with the lower edge pushed back to z 0.5, and no
		// triangles.
		core.camera = core.gameObject.AddComponent<Camera>();
		// 947: The Speak routines set face, side and text, clear the answers, then yield each
		// frame until the tap handler sets the flag. Question makes one child button per answer
		// and yields until an answer index arrives, then destroys those buttons. Open puts the tap
		// button on the chat object itself.
		core.camera.aspect = 16f / 9f;
		// 1010: -1 means no answer yet; the loop ends once OnAnswerTap stores an index of 0 or
		// more.
		core.camera.orthographicSize = 5f;

		// 1035: The flag is reset first, so a tap left from an earlier line does not end this one
		// at once.
		SceneManager.Register("loader", () => BuildLoader(preview));
		// 1049: A tap on the second answer button gives 1. A button not in the array gives -1, and
		// the wait goes on.
		SceneManager.Register("mainmenu", BuildMainMenu);
		// 1072: Holds a creature's maximum hit points, speed, initiative and two defense values.
		SceneManager.LoadScene("loader");
		Host.RunUntil(() => screen && screen.background.enabled);

		Console.WriteLine("Loader: " + (preview ? "preview" : "book"));
		Console.WriteLine("Locales kept: " + string.Join(", ", Localization.languages));
		Console.WriteLine("Current locale: " + Localization.currentLocale);
		Console.WriteLine("Localized line: " + string.Format(Localization.GetMessage("B3Chat.Stranger.16"), 3,
			PPText.Decline(3, Localization.GetMessage("B3Chat.Stranger.17"), Localization.GetMessage("B3Chat.Stranger.18"), Localization.GetMessage("B3Chat.Stranger.19"))));
		Console.WriteLine("View: aspect " + core.camera.aspect.ToString("0.###") + ", height " + 2f * core.camera.orthographicSize);
		Console.WriteLine("Loader background: uv " + loaderBackground.uvArea + ", size " + loaderBackground.backgroundSize);
		Console.WriteLine("Menu background: uv " + screen.background.uvArea + ", size " + screen.background.backgroundSize + ", items scale " + screen.backgroundItems.localScale);
		var cloth = logo.clothRenderer;
		Console.WriteLine("Logo cloth: mesh " + cloth.sharedMesh.name + ", position " + cloth.transform.localPosition +
			", container scale " + logo.clothContainer.localScale + ", material " + (cloth.sharedMaterial ? "acquired" : "none"));

		screen.settingsButton.UserTap();
		MainMenuSettingsPopup popup = null;
		Host.RunUntil(() => (popup = UnityEngine.Object.FindObjectOfType<MainMenuSettingsPopup>()) && popup.isReady);
		Console.WriteLine("Settings tapped: popup open at z " + popup.transform.position.z);
	}

	// The loader scene: the book loader (or the preview loader) and the background it fits to the view.
	static void BuildLoader(bool preview)
	{
		var loader = new GameObject("Loader");
		loader.SetActive(false);
		loaderBackground = loader.AddComponent<PPBackground>();
		loaderBackground.size = new Vector2(15f, 10f);
		var main = loader.AddComponent<Braveland.Book3.LoaderMain>();
		main.camera = PPGraphicsCore.current.camera;
		main.background = loaderBackground;
		if (preview)
		{
			loader.AddComponent<Braveland.Book3.LoaderPreviewScreen>();
		}
		else
		{
			loader.AddComponent<Braveland.Book3.LoaderBookScreen>().allowedLanguages = new[] { SystemLanguage.English, SystemLanguage.Russian };
		}
		loader.SetActive(true);
	}

	// The main menu scene: the screen with its background, items, settings button and popup prefab, and the logo.
	static void BuildMainMenu()
	{
		var prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		var popup = new GameObject("SettingsPopup");
		popup.transform.parent = prefabs.transform;
		popup.AddComponent<PPOpacityController>();
		var settingsPopup = popup.AddComponent<MainMenuSettingsPopup>();

		var menu = new GameObject("MainMenu");
		menu.SetActive(false);
		screen = menu.AddComponent<Braveland.Book3.MainMenuScreen>();
		screen.background = menu.AddComponent<PPBackground>();
		screen.background.size = new Vector2(16f, 12f);
		screen.background.enabled = false;
		screen.backgroundItems = new GameObject("BackgroundItems").transform;
		screen.backgroundItems.parent = menu.transform;
		new GameObject("Ship").transform.parent = screen.backgroundItems;
		screen.settingsButton = new GameObject("SettingsButton").AddComponent<PPButtonBase>();
		screen.settingsButton.transform.parent = menu.transform;
		screen.settingsPopup = settingsPopup;

		var logoObject = new GameObject("Logo");
		logoObject.SetActive(false);
		logoObject.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
		logo = logoObject.AddComponent<Braveland.Book3.MainMenuLogo>();
		logo.clothContainer = new GameObject("ClothContainer").transform;
		logo.clothContainer.parent = logoObject.transform;
		logo.clothContainer.localScale = new Vector3(2f, 2f, 1f);
		logo.clothRenderer = new GameObject("Cloth").AddComponent<SkinnedMeshRenderer>();
		logo.clothRenderer.transform.parent = logo.clothContainer;
		logo.clothRenderer.transform.localPosition = new Vector3(0f, -1f, 0f);
		logo.clothMesh = new Mesh { name = "Cloth", vertices = new[] { new Vector3(-1f, 0f, 0f), new Vector3(1f, 0f, 0f), new Vector3(-1f, -1f, 0.5f), new Vector3(1f, -1f, 0.5f) } };
		logo.clothRenderer.sharedMesh = logo.clothMesh;
		logo.textureBundle = logoObject.AddComponent<PPTextureBundleBase>();
		logo.textureBundle.material = new Material { name = "LogoAtlas" };

		menu.SetActive(true);
		logoObject.SetActive(true);
	}
}
