using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Assertions;

/// <summary> A popup window that has a confirmation option and cancel option </summary>
public class ModalTwoOptionPopupWindow : PopupWindow
{
    public Button leftButton;
    public TextMeshProUGUI leftButtonText;
    public Button rightButton;
    public TextMeshProUGUI rightButtonText;

    /// <summary> Set the text of the button on the left </summary>
    public ModalTwoOptionPopupWindow SetLeftButtonText(string text)
    {
        leftButtonText.text = text;
        return this;
    }

    /// <summary> Set the text of the button on the right </summary>
    public ModalTwoOptionPopupWindow SetRightButtonText(string text)
    {
        rightButtonText.text = text;
        return this;
    }

    /// <summary> Set the action performed when the left button is pressed. Modal will close automatically. </summary>
    public ModalTwoOptionPopupWindow SetLeftButtonAction(UnityAction action)
    {
        // Clearing first keeps repeated calls from stacking old handlers; Close is added before
        // the caller's action, so the window is already shut when that action runs.
        leftButton.onClick.RemoveAllListeners();
        leftButton.onClick.AddListener(() => Close());
        leftButton.onClick.AddListener(action);
        return this;
    }

    /// <summary> Set the action performed when the right button is pressed. Modal will close automatically. </summary>
    public ModalTwoOptionPopupWindow SetRightButtonAction(UnityAction action)
    {
        // Same ordering as the left button: existing listeners are dropped, then Close runs ahead
        // of the caller's action.
        rightButton.onClick.RemoveAllListeners();
        rightButton.onClick.AddListener(() => Close());
        rightButton.onClick.AddListener(action);
        return this;
    }

    /// <summary>
    /// Hides the base Reset, so it only runs when called through this type; a PopupWindow reference
    /// gets the base version with the button state left untouched.
    /// </summary>
    public new ModalTwoOptionPopupWindow Reset()
    {
        base.Reset();
        SetLeftButtonText("Ok");
        // An empty action still installs Close, so a reset window can always be dismissed from
        // either button.
        SetLeftButtonAction(() => { });
        SetRightButtonText("Ok");
        SetRightButtonAction(() => { });
        return this;
    }
}
