using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Advent.Core
{
    /// <summary>
    /// Static class that manages the queue of System.Action objects.
    /// 
    /// When invoked, these System.Action objects need to open the corresponding modal pop up
    /// window GlobablPopupWindow's modal that was passed to the static method, and set the desired values.
    ///  Use GlobalPopupMessageQueue.ModalPopUpMessage as an example. 
    /// </summary>
    public class GlobalPopupMessageQueue : MonoBehaviour
    {
        /// <summary>
        /// Queue of System.Action objects which each open a pop up window when invoked.
        /// </summary>
        public static Queue<System.Action> messageQueue = new Queue<System.Action>();

        /// <summary>
        /// Adds a modal <see cref="GlobalPopupWindow.Modal"/> window to the message queue to show a mesage with a single button with button text. 
        /// Allows the user to pass a System.Action callback to do something as well when that button has been pressed.
        /// Callback is called on modal close.
        /// </summary>
        /// <param name="messageText">The desired message for the pop up window to display.</param>
        /// <param name="buttonText">The desired text to display on the pop up window's button.</param>
        /// <param name="buttonAction">An optional callback System.Action object to trigger when the 
        /// single button modal is closed.</param>
        public static void ModalPopUpMessage(string messageText, string buttonText, System.Action buttonAction = null)
        {
            // Only enqueues the action. Nothing opens until something dequeues and invokes it, and
            // the window is looked up at that time.
            messageQueue.Enqueue(new System.Action(() =>
            {
                // Reset comes first so settings from an earlier message do not carry over. The
                // null check is inside the lambda so the button always gets a callback.
                GlobalPopUpWindows.instance.modalPopup
                    .Reset()
                    .SetButtonAction(() => buttonAction?.Invoke())
                    .SetButtonText(buttonText)
                    .SetMessage(messageText)
                    .Open();
            }));
        }

        /// <summary>
        ///  Adds a modal <see cref="GlobalPopupWindow.ModalTwoOption"/> window to the message queue to show a mesage with two buttons with button texts. 
        /// Allows the user to pass System.Action callbacks to do something as well when those buttons have been pressed.
        /// Callbacks are called on modal close.
        /// </summary>
        /// <param name="messageText">The desired message for the pop up window to display.</param>
        /// <param name="leftButtonText">The desired text to display on the left button of the pop up window modal.</param>
        /// <param name="rightButtonText">The desired text to display on the right button of the pop up window modal.</param>
        /// <param name="leftButtonAction">An optional System.Action object to trigger on pressing the left button of the modal.</param>
        /// <param name="rightButtonAction">An optional System.Action object to trigger on pressing the right button of the modal.</param>
        public static void ModalTwoOptionPopUpMessage(string messageText, string leftButtonText, string rightButtonText, System.Action leftButtonAction = null, System.Action rightButtonAction = null)
        {
            messageQueue.Enqueue(new System.Action(() =>
            {
                // Same pattern as ModalPopUpMessage: reset first, and null actions become
                // callbacks that do nothing.
                GlobalPopUpWindows.instance.modalTwoOptionPopup
                    .Reset()
                    .SetLeftButtonAction(() => leftButtonAction?.Invoke())
                    .SetLeftButtonText(leftButtonText)
                    .SetRightButtonAction(() => rightButtonAction?.Invoke())
                    .SetRightButtonText(rightButtonText)
                    .SetMessage(messageText)
                    .Open();
            }));
        }
    }
}
