/*
 * UI window that is shown and hidden by toggling its GameObject's active flag.
 */
using UnityEngine;

namespace Templates.Whimsy.Games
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
