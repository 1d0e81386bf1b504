/*
 * Base for UI screens that report their ScreenType; by default, showing or hiding toggles the
 * GameObject active and runs the callback at once, ignoring instant.
 */
using UnityEngine;

namespace TrainBuilder
{
    public abstract class BaseGameScreen : MonoBehaviour
    {
        public abstract ScreenTypes ScreenType
        {
            get;
        }

        public virtual void ShowScreen(System.Action onComplete = null, bool instant = false)
        {
            this.gameObject.SetActive(true);
            onComplete?.Invoke();
        }

        public virtual void HideScreen(System.Action onComplete = null, bool instant = false)
        {
            this.gameObject.SetActive(false);
            onComplete?.Invoke();
        }
    }
}
