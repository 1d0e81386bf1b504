/*
 * Drives the loading screen's background Image, which has two modes. The sprite mode shows a
 * sprite under a white tint so its colours stay unchanged. The colour mode tints the image with a
 * stored colour. Show and Hide toggle the whole object.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Advent.Core
{
    public class LoaderCanvas : MonoBehaviour
    {
        private Color white = Color.white;
        public Image backgroundImage;
        private Color backgroundColor;
        public void setBackgroundColor(Color color)
        {
            backgroundColor = color;
        }
        
        
        /// <summary>
        /// Resetting the tint to white matters because the colour mode may have left a colour on
        /// the image, which would otherwise tint the new sprite.
        /// </summary>
        public void setBackgroundImage(Sprite sprite)
        {
            backgroundImage.sprite = sprite;
            backgroundImage.color = white;
        }
        
        /// <summary>
        /// Uses whatever colour setBackgroundColor last stored, which LoaderManager sets to its
        /// default in Awake.
        /// </summary>
        public void setBackgroundImageToBackgroundColor()
        {
            backgroundImage.color = backgroundColor;
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
