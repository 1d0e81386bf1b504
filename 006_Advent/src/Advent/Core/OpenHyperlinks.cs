using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Advent.Core
{
    /// <summary>
    /// Opens the link under the pointer when a TextMeshPro text with &lt;link="url"&gt; tags is
    /// clicked.
    /// </summary>
    public class OpenHyperlinks : MonoBehaviour, IPointerClickHandler
    {
        public TMP_Text pTextMeshPro;
        public Camera pCamera;

        protected virtual void Awake()
        {
            if (pTextMeshPro == null)
            {
                pTextMeshPro = GetComponent<TMP_Text>();
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            int linkIndex = TMP_TextUtilities.FindIntersectingLink(pTextMeshPro, Input.mousePosition, pCamera);
            if (linkIndex != -1)
            {
                Application.OpenURL(pTextMeshPro.textInfo.linkInfo[linkIndex].GetLinkID());
            }
        }
    }
}
