/*
 * Overrides the inherited click handling: a click on any link in the text raises OnEvent,
 * whichever link was hit.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using TMPro;

namespace Advent.Core
{
    public class OpenHyperLinkSceneAction : OpenHyperlinks
    {
        public UnityEvent OnEvent;

        public override void OnPointerClick(PointerEventData eventData)
        {
            // Returns -1 when the mouse is over no link.
            int linkIndex = TMP_TextUtilities.FindIntersectingLink(pTextMeshPro, Input.mousePosition, pCamera);
            if (linkIndex != -1)
            { // was a link clicked?
                OnEvent?.Invoke();
            }
        }
    }
}
