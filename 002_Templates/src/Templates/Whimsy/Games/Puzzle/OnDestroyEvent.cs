using System;

namespace Templates.Whimsy.Games.Puzzle
{
    using UnityEngine;
    /// <summary>
    /// Will execute an Action before object is destroyed
    /// </summary>
    public class OnDestroyEvent : MonoBehaviour
    {
        /// <summary>
        /// Public field, so a caller can replace or clear all handlers, as AudioEvent does.
        /// </summary>
        public Action OnDestroyAction;

        private void OnDestroy()
        {
            OnDestroyAction?.Invoke();
        }
    }
}
