/*
 * Forwards subtitle text and styling to a legacy UI Text and to Image, Shadow and Outline
 * components found on this object or its children. Awake finds the Text if none is assigned. Init
 * must run before the background, shadow and outline setters, which do nothing while their fields
 * are null. Each setter skips a missing component instead of raising an error.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SubtitltesTool 
{
    public class TextComponentWrapper : MonoBehaviour
    {
        [SerializeField]
        private Text standartTextComponent;

        [SerializeField]
        private TextMeshProUGUI tmpTextComponent;

        private Image backgroundComponent;
        private Shadow shadowComponent;
        private Outline outlineComponent;

        public void Awake()
        {
            // A Text assigned in the inspector takes priority; the search runs only when the field
            // is empty.
            if (standartTextComponent == null)
                standartTextComponent = GetComponentInChildren<Text>();
        }
        public void SetText(string text)
        {
            if (standartTextComponent != null)
                standartTextComponent.text = text;
        }

        internal void Init()
        {
            backgroundComponent = GetComponentInChildren<Image>();
            // Outline derives from Shadow in Unity UI, so this call can return an Outline if one
            // is found first.
            shadowComponent = GetComponentInChildren<Shadow>();
            outlineComponent = GetComponentInChildren<Outline>();

        }

        public void SetTextColor(Color color)
        {
            if (standartTextComponent != null)
                standartTextComponent.color = color;
        }

        internal void SetOutlineBorder(Vector2 distance)
        {
            // effectDistance is the outline's x and y offset in pixels.
            if (outlineComponent != null)
                outlineComponent.effectDistance = distance;
        }

        internal void SetFontStyle(FontStyle fontStyle)
        {
            if (standartTextComponent != null)
                standartTextComponent.fontStyle = (FontStyle)fontStyle;
        }

        internal void SetFont(string fontName, FontsContainer fonts)
        {
            if (standartTextComponent != null)
            {
                Font font = fonts.GetFontByName(fontName);
                standartTextComponent.font = font;
            }
        }

        internal void SetFontSize(int fontSize)
        {
            if (standartTextComponent != null)
                standartTextComponent.fontSize = fontSize;
        }

        internal void SetOutlineColor(Color outlineColour)
        {
            if (outlineComponent != null)
                outlineComponent.effectColor = outlineColour;
        }

        /// <summary>
        /// Waits one frame, then sets the outline colour on the font material at the end of each
        /// frame until reading it back equals c1.
        /// </summary>
        private IEnumerator ChangeOutlineColor(Color c1)
        {
            yield return new WaitForEndOfFrame();
            Color c2 = tmpTextComponent.fontMaterial.GetColor("_OutlineColor");
            while (!c2.Equals(c1))
            {
                // TextMeshPro's fontMaterial is this text's own material instance, so other texts
                // that share the font are not affected.
                tmpTextComponent.fontMaterial.SetColor("_OutlineColor", c1);
                yield return new WaitForEndOfFrame();
                c2 = tmpTextComponent.fontMaterial.GetColor("_OutlineColor");
            }
        }

        internal void SetBackgroundColor(Color outlineColour)
        {
            if (backgroundComponent != null)
                backgroundComponent.color = outlineColour;
        }

        /// <summary>
        /// TextAnchor sets vertical and horizontal placement together, for example LowerCenter for
        /// lines centred at the bottom.
        /// </summary>
        internal void SetAlignment(TextAnchor textAnchor)
        {
            if (standartTextComponent != null)
                standartTextComponent.alignment = textAnchor;
        }

        internal void SetShadowColor(Color backColor)
        {
            if (shadowComponent != null)
                shadowComponent.effectColor = backColor;
        }

        internal bool IsTMPUsed()
        {
            return false;
        }

        /// <summary>
        /// Returns the height of the Text's RectTransform box, not the height of the rendered
        /// lines.
        /// </summary>
        internal float GetTotalTextHeight()
        {
            RectTransform textRect = null; 
            if (standartTextComponent != null)
                textRect = standartTextComponent.transform as RectTransform;
            return textRect.rect.height;
        }
    }
}
