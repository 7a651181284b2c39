/*
 * Skill tooltip that shows a localized title and description, the cost, and an optional status
 * message, with an action button that turns invisible when no tap handler is set. A vertical flip
 * is not done by mirroring: it switches to an alternate sprite layout and may then mirror only
 * horizontally. Mirroring moves the content and the touch area together.
 */
using System;
using PPTech;
using UnityEngine;

namespace Braveland.Book3.UI
{
    public class SkillTooltip : Tooltip
    {
        [NonSerialized] public string titleKey;
        [NonSerialized] public string textKey;
        [NonSerialized] public string message;
        [NonSerialized] public int cost;

        public PPSpriteButton button;
        [SerializeField] protected TouchLayerArea layer;
        [SerializeField] protected Transform content;
        [SerializeField] protected PPTextMesh titleText;
        [SerializeField] protected PPTextMesh costText;
        [SerializeField] protected PPTextMesh messageText;

        protected override void Configure()
        {
            // With no textKey, the plain text field is wrapped at 33; otherwise the localized text
            // for textKey is used with the same limit of 33.
            if (string.IsNullOrEmpty(textKey))
            {
                textMesh.text = PPText.Wrap(text, 33);
            }
            else
            {
                textMesh.SetLocalizedText(textKey, 33);
            }

            // When no Tap handler is set, the button is made fully transparent; its input handling
            // is not changed here.
            if (button.Tap == null)
            {
                button.OpacityController.opacity = 0.0f;
            }

            titleText.SetLocalizedText(titleKey, 0);
            // costText and messageText are optional, and a null message shows as empty text.
            if (costText)
            {
                costText.text = cost.ToString();
            }

            if (messageText)
            {
                messageText.text = message ?? string.Empty;
            }
        }

        protected override void Cleanup()
        {
            if (button)
            {
                // Clearing Tap keeps the learn handler from staying attached to the tooltip's
                // button.
                button.Tap = null;
            }
        }

        protected override void Invert(bool invertX, bool invertY)
        {
            // A vertical flip swaps in the "tultip_1" sprite with fixed offsets and rebuilds the
            // touch area from it. It then cancels invertY and mirrors horizontally only when the
            // tooltip sits right of x = 0.
            if (invertY)
            {
                var sprite = GetComponent<PPSprite>();
                sprite.Play("tultip_1");
                sprite.offset = new Vector2(246.0f, -48.0f);
                content.localPosition = new Vector3(252.0f, -28.0f, -0.5f);
                layer.TouchArea = sprite.GetSpriteArea();
                invertY = false;
                invertX = transform.position.x > 0.0f;
            }

            // The base inversion runs only if a flip is still requested.
            if (invertX || invertY)
            {
                base.Invert(invertX, invertY);
            }
        }

        /// <summary>
        /// Mirrors the content around the tooltip's origin. The touch rect's x maps to -width - x
        /// so the rect covers the mirrored span: x 10 with width 200, spanning 10..210, becomes x
        /// -210, spanning -210..-10. The y axis works the same way with the height.
        /// </summary>
        protected override void InvertContent(bool invertX, bool invertY)
        {
            if (invertX)
            {
                var pos = content.localPosition;
                pos.x = -pos.x;
                content.localPosition = pos;
                var rect = layer.TouchArea;
                rect.x = -rect.width - rect.x;
                layer.TouchArea = rect;
            }

            if (invertY)
            {
                var pos = content.localPosition;
                pos.y = -pos.y;
                content.localPosition = pos;
                var rect = layer.TouchArea;
                rect.y = -rect.height - rect.y;
                layer.TouchArea = rect;
            }
        }
    }
}
