using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary> A popup window that shows a progress bar and a status message </summary>
public class ProgressPopupWindow : PopupWindow
{
    public Image progressBar;
    public TextMeshProUGUI statusMessage;

    /// <summary> Set the progress bar's fill amount </summary>
    /// <param name="normalizedProgress"> The normalized value to set the progress bar to (between 0 and 1) </param>
    public ProgressPopupWindow SetProgress(float normalizedProgress)
    {
        // Out-of-range input is clamped, for example 1.4 fills fully and -0.2 shows empty.
        progressBar.fillAmount = Mathf.Clamp01(normalizedProgress);
        return this;
    }
    
    /// <summary> Set the text of the progress bar's status </summary>
    public ProgressPopupWindow SetStatusMessage(string text)
    {
        statusMessage.text = text;
        return this;
    }

    /// <summary>
    /// Hides the base Reset, so callers must hold a ProgressPopupWindow reference for the bar and
    /// status to be cleared as well.
    /// </summary>
    public new ProgressPopupWindow Reset()
    {
        base.Reset();
        SetProgress(0);
        SetStatusMessage("");
        return this;
    }
}
