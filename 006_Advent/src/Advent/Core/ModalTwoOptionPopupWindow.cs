using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Advent.Core
{
    /// <summary>
    /// Two-button dialog; each button closes it and then runs its own action.
    /// </summary>
    public class ModalTwoOptionPopupWindow : PopupWindow
    {
        public Button leftButton;
        public TextMeshProUGUI leftButtonText;

        public Button rightButton;
        public TextMeshProUGUI rightButtonText;

        public ModalTwoOptionPopupWindow SetLeftButtonText(string text)
        {
            leftButtonText.text = text;
            return this;
        }

        public ModalTwoOptionPopupWindow SetRightButtonText(string text)
        {
            rightButtonText.text = text;
            return this;
        }

        /// <summary>
        /// Calling this again replaces the earlier action instead of adding another. Close runs
        /// before the action.
        /// </summary>
        public ModalTwoOptionPopupWindow SetLeftButtonAction(UnityAction action)
        {
            // First, always remove all current listeners
            leftButton.onClick.RemoveAllListeners();
            // Add close function as default listener
            leftButton.onClick.AddListener(() => { Close(); });
            // Add specified action to on-click listener
            leftButton.onClick.AddListener(action);
            return this;
        }

        /// <summary>
        /// Same rule as the left button: the action replaces the earlier one and runs after Close.
        /// </summary>
        public ModalTwoOptionPopupWindow SetRightButtonAction(UnityAction action)
        {
            // First, always remove all current listeners
            rightButton.onClick.RemoveAllListeners();
            // Add close function as default listener
            rightButton.onClick.AddListener(() => { Close(); });
            // Add specified action to on-click listener
            rightButton.onClick.AddListener(action);
            return this;
        }

        // Method that resets the pop-up window back to its default settings
        public new ModalTwoOptionPopupWindow Reset()
        {
            base.Reset();
            SetLeftButtonText("Ok");
            SetLeftButtonAction(() => { });
            SetRightButtonText("Ok");
            SetRightButtonAction(() => { });
            return this;
        }
    }
}
