using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Advent.Core
{
    /// <summary>
    /// Single-button dialog; pressing the button closes it and then runs the caller's action.
    /// </summary>
    public class ModalPopupWindow : PopupWindow
    {
        public Button button;
        public TextMeshProUGUI buttonText;

        public ModalPopupWindow SetButtonText(string text)
        {
            buttonText.text = text;
            return this;
        }

        /// <summary>
        /// Listeners run in the order they are added, so Close runs first and the action may reopen
        /// the window.
        /// </summary>
        public ModalPopupWindow SetButtonAction(UnityAction action)
        {
            // First, always remove all current listeners
            button.onClick.RemoveAllListeners();
            // Add close function as default listener
            button.onClick.AddListener(() => { Close(); });
            // Add specified action to on-click listener
            button.onClick.AddListener(action);
            return this;
        }

        // Method that resets the pop-up window back to its default settings
        public new ModalPopupWindow Reset()
        {
            base.Reset();
            SetButtonText("Ok");
            SetButtonAction(() => { });
            return this;
        }

        public ModalPopupWindow OpenSimpleWindow(string message, string buttonText)
        {
            // Reset first so text and actions from an earlier use don't carry over.
            Reset().SetButtonText(buttonText).SetMessage(message).Open();
            return this;
        }
    }
}
