using TMPro;
using UnityEngine;

/// <summary> A popup-window </summary>
public abstract class PopupWindow : MonoBehaviour
{
    /// <summary> The window itself </summary>
    public RectTransform window;
    /// <summary> The window's body question text </summary>
    public TextMeshProUGUI message;
    
    /// <summary> Helper class for onPopupWindowClosed global event. Passes popup types to GlobalPopUpWindows. </summary>
    public class GlobalPopupWindowEvent {
        public PopupWindow popupWindow;        
    }

    /// <summary> Open the window </summary>
    public PopupWindow Open()
    {
        window.gameObject.SetActive(true);
        // Every open is reported to GlobalPopUpWindows, so its instance must exist before any
        // popup opens.
        GlobalPopUpWindows.instance.PopUpWindowOpened( new GlobalPopupWindowEvent(){ popupWindow = this });

        return this;
    }

    /// <summary> Close the window </summary>
    public PopupWindow Close()
    {
        window.gameObject.SetActive(false);
        // Each close is reported even when the window is already hidden, so a repeated Close sends
        // a repeated event.
        GlobalPopUpWindows.instance.PopUpWindowClosed( new GlobalPopupWindowEvent(){ popupWindow = this });

        return this;
    }
    
    /// <summary> Set the modal's body text </summary>
    public PopupWindow SetMessage(string text)
    {
        message.text = text;
        return this;
    }

    /// <summary> Reset the component. Call this first if the component is being reused </summary>
    public PopupWindow Reset()
    {
        SetMessage("");
        return this;
    }
}
