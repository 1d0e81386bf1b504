using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Advent.Core.Books
{
    /// <summary>
    /// ScavengerHuntBookImage handles the logic around Visiting a page / img, there is one of these scripts for each image for each day
    /// This script should be attached to gameobject that is the obj container of the main sketch / FX image for that object
    /// </summary>
    public class ScavengerHuntBookImage : MonoBehaviour
    {
        public Image sketchImage;
        public Image colorImage;
        public bool clicked;
        /// <summary>
        /// Looked up in Awake; the Button on this object is required.
        /// </summary>
        Button button;

        public int dayIndex;
        public int imageIndex;

        /// <summary>
        /// Lets DisableImage and SetToColorImage run setup themselves when they are called before
        /// Unity's Awake.
        /// </summary>
        bool wasAwakeCalled;
        private void Awake()
        {
            if (wasAwakeCalled) return;
            wasAwakeCalled = true;

            button = GetComponent<Button>();
            sketchImage.enabled = true;
            colorImage.enabled = false;
            button.interactable = true;
        }

        /// <summary>
        /// Call this when you want to mark an image as Visited, this triggers an animation and other logic to mark a page complete
        /// This should be called from the on click logic attached to button
        /// </summary>
        public void Click()
        {
            // The clicked guard keeps a second click from repeating the save, event and sound.
            if (clicked)
            {
                return;
            }
            Animate();

            // The event listener also calls ImageClicked, so the save and completion dispatch can
            // run twice for one click; the save itself is idempotent.
            EventManager.instance.DispatchEvent(LockableScavengerHuntBook.IMAGECLICKED, (dayIndex, imageIndex));

            LockableScavengerHuntBook.ImageClicked(dayIndex, imageIndex);

            button.interactable = false;
            sketchImage.raycastTarget = false;
            colorImage.raycastTarget = false;
            clicked = true;

            if (LockableScavengerHuntBook.Current != default)
            {
                LockableScavengerHuntBook.Current.PlaySound_PaintImage();
            }
        }

        public void DisableImage()
        {
            if (!wasAwakeCalled)
            {
                Awake();
            }
            button.interactable = false;
        }

        /// <summary>
        /// Crossfades over 1 second from the sketch to the colour image, starting from fully opaque
        /// sketch and transparent colour.
        /// </summary>
        public void Animate()
        {
            sketchImage.enabled = true;
            sketchImage.color = HelperAlpha.SetAlphaValue(sketchImage.color, 1.0f);
            colorImage.enabled = true;
            colorImage.color = HelperAlpha.SetAlphaValue(colorImage.color, 0.0f);
            sketchImage.DOFade(0.0f, 1);
            colorImage.DOFade(1.0f, 1);
        }

        public void SetToColorImage()
        {
            if (!wasAwakeCalled)
            {
                Awake();
            }
            sketchImage.enabled = false;
            colorImage.enabled = true;

            button.interactable = false;
            sketchImage.raycastTarget = false;
            colorImage.raycastTarget = false;
        }
    }
}
