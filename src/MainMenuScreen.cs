/*
 * Fits the Book3 main menu background to the camera by cropping its UV area to the camera's
 * aspect. It scales backgroundItems to match and opens a settings popup when the settings button
 * is tapped.
 */
using UnityEngine;

namespace Braveland.Book3
{
    public class MainMenuScreen : global::MainMenuScreen
    {
        public Transform backgroundItems;
        public MainMenuSettingsPopup settingsPopup;

        protected override void ConfigureSpecial()
        {
            Braveland.GameData.ProductsManager.CurrentProductId = Braveland.GameData.ProductsManager.Book3ProductId;

            Camera c = PPGraphicsCore.current.camera;
            float aspect = c.aspect;
            Vector2 bgSize = this.background.size;
            float bgAspect = bgSize.x / bgSize.y;
            float sizeY = 2f * c.orthographicSize;
            float sizeX = aspect * sizeY;
            // When the screen is wider than the background, the items scale by view width over
            // background width: a 20-unit-wide view over a 16-unit background gives 1.25.
            // Otherwise they scale by height.
            if (aspect > bgAspect)
            {
                float h = bgAspect / aspect;
                background.uvArea = new Rect(0f, 0.5f * (1f - h), 1f, h);
                h = sizeX / bgSize.x;
                backgroundItems.localScale = new Vector3(h, h, 1f);
            }
            else
            {
                float w = aspect / bgAspect;
                background.uvArea = new Rect(0.5f * (1f - w), 0f, w, 1f);
                w = sizeY / bgSize.y;
                backgroundItems.localScale = new Vector3(w, w, 1f);
            }
            this.background.backgroundSize = new Vector2(sizeX, sizeY);
            background.enabled = true;

            settingsButton.Tap = OnSettingsTap;
        }
        
        private void OnSettingsTap(PPButtonBase button)
        {
            // Each tap creates a new popup instance at z 10.
            GameObject.Instantiate(settingsPopup, new Vector3(0f, 0f, 10f), Quaternion.identity);
        }
    }
}
