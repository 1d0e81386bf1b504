/*
 * Base for pop-up windows whose setters return the window so calls can be chained. Open and Close
 * switch the window object on or off and report to the shared GlobalPopUpWindows instance, which
 * shows or hides the backdrop.
 */
using UnityEngine;
using TMPro;

namespace Advent.Core
{
    public abstract class PopupWindow : MonoBehaviour
    {
        public class GlobalPopupWindowEvent
        {
            public PopupWindow popupWindow;
        }

        public RectTransform window;
        public TextMeshProUGUI message;

        public PopupWindow Open()
        {
            window.gameObject.SetActive(true);
            // Reading the instance creates the pop-up manager from its prefab if none exists yet.
            GlobalPopUpWindows.instance.PopUpWindowOpened(new GlobalPopupWindowEvent { popupWindow = this });
            return this;
        }

        public PopupWindow Close()
        {
            window.gameObject.SetActive(false);
            GlobalPopUpWindows.instance.PopUpWindowClosed(new GlobalPopupWindowEvent { popupWindow = this });
            return this;
        }

        public PopupWindow SetMessage(string text)
        {
            message.text = text;
            return this;
        }

        // Method that resets the pop-up window back to its default settings
        public PopupWindow Reset()
        {
            SetMessage("");
            return this;
        }
    }
}
