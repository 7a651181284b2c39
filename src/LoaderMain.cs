/*
 * Sizes the loader background for a new view size. It crops the texture's UV area to match the
 * camera's aspect, centred, and sets the background to 2 * newSize plus 2 in height, with the
 * width scaled by the aspect.
 */
using UnityEngine;

namespace Braveland.Book3
{
    public class LoaderMain : global::LoaderMain
    {
        protected override void ConfigureBackground(float newSize)
        {
            float aspect = this.camera.aspect;
            Vector2 size = this.background.size;
            float backgroundAspect = size.x / size.y;
            float height = 2f * newSize + 2f;
            float width = 2f * aspect * newSize + 2f;
            // A wider screen crops the top and bottom; a narrower one crops the sides. For
            // example, a 16:9 camera (1.78) with a 4:3 background (1.33) gives visibleHeight 0.75,
            // so the UV rect runs from y 0.125 to 0.875. With newSize 5, the background is 19.8 by
            // 12.
            if (aspect > backgroundAspect)
            {
                float visibleHeight = backgroundAspect / aspect;
                this.background.uvArea = new Rect(0f, 0.5f * (1f - visibleHeight), 1f, visibleHeight);
            }
            else
            {
                float visibleWidth = aspect / backgroundAspect;
                this.background.uvArea = new Rect(0.5f * (1f - visibleWidth), 0f, visibleWidth, 1f);
            }
            this.background.backgroundSize = new Vector2(width, height);
        }
    }
}
