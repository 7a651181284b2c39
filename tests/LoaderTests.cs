/*
 * Checks the loader screens, the main menu and its logo. Each test builds the component on a
 * GameObject, drives frames through Host and asserts on the state left behind. Components that
 * read their fields when they wake are added to an inactive object from Off, filled in, and only
 * then activated. Scene changes are seen through SceneManager.Register and the active scene's
 * name. Layout results are compared with AssertRect. The two logo tests share Logo, which builds
 * one cloth hierarchy at a chosen scale and runs a frame.
 */
using Braveland.GameData;
using PPTech;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Braveland.Tests
{
	public class LoaderTests : GameTest
	{
		/// <summary>
		/// Returns an inactive object, so components added to it do not start until the caller has
		/// set their fields and calls SetActive(true).
		/// </summary>
		static GameObject Off(string name)
		{
			var g = new GameObject(name);
			g.SetActive(false);
			return g;
		}

		static void AssertRect(Rect r, float x, float y, float width, float height)
		{
			// All four fields are compared at once, each within 1e-4, because values such as 1/6
			// and 2/3 are not exact in float.
			Assert.Equal(new[] { x, y, width, height }, new[] { r.x, r.y, r.width, r.height }, (a, b) => Mathf.Abs(a - b) < 1e-4f);
		}

		/// <summary>
		/// With Russian allowed, the key resolves to Russian text; with no allowed language,
		/// GetMessage returns the key itself. In both cases the product id moves from 1 to 2.
		/// </summary>
		[Theory]
		[InlineData(new[] { SystemLanguage.Russian }, "золотых монет")]
		[InlineData(new SystemLanguage[0], "B3Chat.Stranger.19")]
		public void BookLoaderKeepsAllowedLocalesAndOpensMainMenu(SystemLanguage[] allowed, string text)
		{
			SceneManager.Register("mainmenu", () => { });
			ProductsManager.CurrentProductId = 1;
			var g = Off("Loader");
			g.AddComponent<Book3.LoaderBookScreen>().allowedLanguages = allowed;
			// Activation alone runs the screen's setup, so product, languages and the message are
			// checked before any frame.
			g.SetActive(true);
			Assert.Equal(2, ProductsManager.CurrentProductId);
			Assert.Equal(allowed, Localization.languages);
			Assert.Equal(text, Localization.GetMessage("B3Chat.Stranger.19"));
			// The switch to the main menu waits for this frame.
			Host.RunFrame();
			Assert.Equal("mainmenu", SceneManager.GetActiveScene().name);
		}

		[Fact]
		public void PreviewLoaderForcesRussianAndOpensMainMenuAFrameLater()
		{
			SceneManager.Register("mainmenu", () => { });
			ProductsManager.CurrentProductId = 0;
			// Added to an active object. After one frame the product and the Russian locale are
			// set but the active scene name is still empty; only the second frame opens the main
			// menu.
			new GameObject("Loader").AddComponent<Book3.LoaderPreviewScreen>();
			Host.RunFrame();
			Assert.Equal(2, ProductsManager.CurrentProductId);
			Assert.Equal(new[] { SystemLanguage.Russian }, Localization.languages);
			Assert.Equal(SystemLanguage.Russian, Localization.currentLocale);
			Assert.Equal("", SceneManager.GetActiveScene().name);
			Host.RunFrame();
			Assert.Equal("mainmenu", SceneManager.GetActiveScene().name);
		}

		// A 1.5 background in a view 10 high: 2:1 keeps the middle 0.75 of the height, 1:1 the middle 2/3 of the width.
		[Theory]
		[InlineData(2f, 0f, 0.125f, 1f, 0.75f)]
		[InlineData(1f, 1f / 6f, 0f, 2f / 3f, 1f)]
		public void LoaderBackgroundFillsViewWithMargin(float aspect, float x, float y, float width, float height)
		{
			var g = Off("Loader");
			var main = g.AddComponent<Book3.LoaderMain>();
			main.camera = g.AddComponent<Camera>();
			main.camera.aspect = aspect;
			main.background = g.AddComponent<PPBackground>();
			main.background.size = new Vector2(15f, 10f);
			g.SetActive(true);
			Host.RunFrame();
			AssertRect(main.background.uvArea, x, y, width, height);
			// backgroundSize is the view plus 2 on each axis: aspect 2 gives (22, 12), aspect 1
			// gives (12, 12).
			Assert.Equal(new Vector2(10f * aspect + 2f, 12f), main.background.backgroundSize);
		}

		// Items follow the view's width on the wide view (20 / 15), its height on the narrow one (10 / 10).
		[Theory]
		[InlineData(2f, 0f, 0.125f, 1f, 0.75f, 20f / 15f)]
		[InlineData(1f, 1f / 6f, 0f, 2f / 3f, 1f, 1f)]
		public void MainMenuFitsViewAndOpensSettings(float aspect, float x, float y, float width, float height, float itemScale)
		{
			// The main menu lays out against the shared graphics camera, not a camera of its own.
			PPGraphicsCore.current.camera = PPGraphicsCore.current.gameObject.AddComponent<Camera>();
			PPGraphicsCore.current.camera.aspect = aspect;
			ProductsManager.CurrentProductId = 1;
			var popup = new GameObject("Popup");
			// The popup sits under an inactive parent, so FindObjectOfType, which skips inactive
			// objects, can only return an opened copy.
			popup.transform.parent = Off("Prefabs").transform;
			popup.AddComponent<PPOpacityController>();
			var menu = Off("Menu");
			var screen = menu.AddComponent<Book3.MainMenuScreen>();
			screen.settingsPopup = popup.AddComponent<MainMenuSettingsPopup>();
			screen.background = menu.AddComponent<PPBackground>();
			screen.background.size = new Vector2(15f, 10f);
			// Disabled here so the test can see the screen enable it.
			screen.background.enabled = false;
			screen.backgroundItems = new GameObject("Items").transform;
			screen.settingsButton = menu.AddComponent<PPButtonBase>();
			menu.SetActive(true);
			Host.RunFrame();
			Assert.Equal(2, ProductsManager.CurrentProductId);
			Assert.True(screen.background.enabled);
			AssertRect(screen.background.uvArea, x, y, width, height);
			// Unlike the loader, there is no margin: aspect 2 gives (20, 10).
			Assert.Equal(new Vector2(10f * aspect, 10f), screen.background.backgroundSize);
			Assert.True(new Vector3(itemScale, itemScale, 1f) == screen.backgroundItems.localScale);

			screen.settingsButton.UserTap();
			MainMenuSettingsPopup open = null;
			// Polls up to 30 frames for an opened popup that reports ready, then checks it was
			// placed at z 10.
			Assert.True(Host.RunUntil(() => (open = Object.FindObjectOfType<MainMenuSettingsPopup>()) && open.isReady, 30));
			Assert.Equal(10f, open.transform.position.z);
		}

		/// <summary>
		/// Builds a logo scaled by scale over a container scaled 2, with the cloth at (1, -1, 3), a
		/// one-vertex mesh and a texture bundle with a material, then runs one frame.
		/// </summary>
		static Book3.MainMenuLogo Logo(float scale)
		{
			var g = Off("Logo");
			g.transform.localScale = new Vector3(scale, scale, 1f);
			var logo = g.AddComponent<Book3.MainMenuLogo>();
			logo.clothContainer = new GameObject("Container").transform;
			logo.clothContainer.parent = g.transform;
			logo.clothContainer.localScale = new Vector3(2f, 2f, 1f);
			logo.clothRenderer = new GameObject("Cloth").AddComponent<SkinnedMeshRenderer>();
			logo.clothRenderer.transform.parent = logo.clothContainer;
			logo.clothRenderer.transform.localPosition = new Vector3(1f, -1f, 3f);
			logo.clothRenderer.sharedMesh = logo.clothMesh = new Mesh { vertices = new[] { new Vector3(1f, 2f, 3f) } };
			logo.textureBundle = g.AddComponent<PPTextureBundleBase>();
			logo.textureBundle.material = new Material();
			g.SetActive(true);
			Host.RunFrame();
			return logo;
		}

		[Fact]
		public void LogoBakesScaleIntoClothCopyAndFreesItWhenDestroyed()
		{
			// At 0.8 the combined scale 0.8 * 2 = 1.6 is baked in: x and y become 1.6 and -1.6, z
			// stays 3, and the container returns to scale one. The renderer gets a copied,
			// non-readable mesh, and the source vertex stays (1, 2, 3).
			var logo = Logo(0.8f);
			var cloth = logo.clothRenderer;
			var copy = cloth.sharedMesh;
			Assert.NotSame(logo.clothMesh, copy);
			Assert.False(copy.isReadable);
			Assert.Equal(new[] { new Vector3(1f, 2f, 3f) }, logo.clothMesh.vertices);
			Assert.True(new Vector3(1.6f, -1.6f, 3f) == cloth.transform.localPosition);
			Assert.Equal(Vector3.one, logo.clothContainer.localScale);
			Assert.Same(logo.textureBundle.material, cloth.sharedMaterial);
			Assert.Equal(1, logo.textureBundle.holders);

			// Deactivation clears the material and drops the bundle's holder to 0 but keeps the
			// copy; destroying the logo destroys the copy too.
			logo.gameObject.SetActive(false);
			Assert.Same(copy, cloth.sharedMesh);
			Assert.Null(cloth.sharedMaterial);
			Assert.Equal(0, logo.textureBundle.holders);
			Object.DestroyImmediate(logo.gameObject);
			Assert.False(copy);
		}

		[Fact]
		public void LogoAtUnitScaleKeepsSharedClothAndContainer()
		{
			// At scale 1 nothing is baked: the shared mesh, position, container scale and parent
			// stay as built.
			var logo = Logo(1f);
			Assert.Same(logo.clothMesh, logo.clothRenderer.sharedMesh);
			Assert.Equal(new Vector3(1f, -1f, 3f), logo.clothRenderer.transform.localPosition);
			Assert.Equal(new Vector3(2f, 2f, 1f), logo.clothContainer.localScale);
			Assert.Same(logo.transform, logo.clothContainer.parent);
		}
	}
}
