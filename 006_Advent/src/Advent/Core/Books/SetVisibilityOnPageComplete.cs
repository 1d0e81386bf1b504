/*
 * Fades its object when ALLIMAGESFORDAYCLICKED reports its day complete. setVisible objects start
 * transparent and fade in; the others start opaque and fade out. It subscribes in Awake, so it
 * must be awake before the book's LoadState replays completed days.
 */
using DG.Tweening;
using UnityEngine;

namespace Advent.Core.Books
{
    /// <summary>
    /// This will enable / disable the gameobject that it's attached to based on selections within the travelogue visit page UI
    /// </summary>
    public class SetVisibilityOnPageComplete : MonoBehaviour
    {
        public int day;
        public bool setVisible;
        CanvasGroup cg;

        private void Awake()
        {
            // For tweens
            cg = GetComponent<CanvasGroup>();
            if (!cg)
            {
                cg = gameObject.AddComponent<CanvasGroup>();
            }
            cg.alpha = setVisible ? 0 : 1;
            EventManager.instance.AddEventListener(LockableScavengerHuntBook.ALLIMAGESFORDAYCLICKED, OnPageComplete);
        }

        private void OnDestroy()
        {
            EventManager.instance.RemoveEventListener(LockableScavengerHuntBook.ALLIMAGESFORDAYCLICKED, OnPageComplete);
        }

        public void OnPageComplete(object e)
        {
            (int eDay, bool animate) = ((int, bool))e;
            if (eDay != day)
            {
                return;
            }
            // With animate false, the durations and delay are 0, so the state snaps. With animate
            // true, a fade-in waits 1 s and takes 1 s, while a fade-out starts at once.
            float animTime = animate ? 1 : 0;
            if (setVisible)
            {
                cg.DOFade(1, animTime).SetDelay(animTime);
            }
            else
            {
                cg.DOFade(0, animTime);
            }
        }
    }
}
