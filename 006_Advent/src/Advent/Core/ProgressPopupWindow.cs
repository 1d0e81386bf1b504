/*
 * Adds a fill-image progress bar and a status line to the base window, with chainable setters.
 * Reset clears both, along with the message.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace Advent.Core
{
    public class ProgressPopupWindow : PopupWindow
    {
        public Image progressBar;
        public TextMeshProUGUI statusMessage;

        public ProgressPopupWindow SetProgress(float normalizedProgress)
        {
            // Clamping keeps the fill between 0 and 1, so 1.2 shows as full and -0.3 as empty.
            progressBar.fillAmount = Mathf.Clamp01(normalizedProgress);
            return this;
        }

        public ProgressPopupWindow SetStatusMessage(string text)
        {
            statusMessage.text = text;
            return this;
        }

        public new ProgressPopupWindow Reset()
        {
            base.Reset();
            SetProgress(0);
            SetStatusMessage("");
            return this;
        }
    }
}
