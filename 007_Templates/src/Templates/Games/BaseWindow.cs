/*
 * Shows and hides a window by toggling its GameObject, which also fires Unity's OnEnable and
 * OnDisable on its components.
 */
using UnityEngine;

namespace Templates.Games
{
    public abstract class BaseWindow : MonoBehaviour
    {
        public virtual void Show()
        {
            gameObject.SetActive(true);
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
