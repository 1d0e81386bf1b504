using System.Collections.Generic;
using UnityEngine;

namespace ZaldaTix.WordGame
{
    /// <summary>
    /// This guarantees the RectTransform that RectT looks up exists, so it never returns null.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class UIScreen : MonoBehaviour
    {
        public string id;
        public List<GameObject> worldObjects;

        public RectTransform RectT
        {
            // This is looked up on every access, not cached.
            get { return gameObject.GetComponent<RectTransform>(); }
        }

        // Overridable method used to intialize the screen. This method is meant to be called once when
        // the UIScreenController is initialized.
        public virtual void Initialize()
        {
        }

        // Overridable method that is called when the screen is about to be transitioned in.
        public virtual void OnShowing(object data)
        {
        }
    }
}
