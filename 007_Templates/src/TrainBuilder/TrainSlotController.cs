/*
 * Caches its RectTransform in Awake for other code to read, and implements press and release
 * handlers so the event system delivers those events to it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace TrainBuilder
{
    public class TrainSlotController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public RectTransform RectTransform { get; private set; }

        private void Awake()
        {
            this.RectTransform = GetComponent<RectTransform>();
        }

        public void Initialize() { }

        public void OnPointerDown(PointerEventData eventData)
        {
        }

        public void OnPointerUp(PointerEventData eventData)
        {
        }
    }
}
