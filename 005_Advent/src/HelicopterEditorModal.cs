/*
 * One reusable yes/no dialog. SetupModal fills the texts and rewires both buttons, then ShowModal
 * displays it. Either button runs the caller's action and then hides the dialog. Listeners are
 * cleared on every setup, so an action from an earlier dialog cannot fire again. The optional
 * dropdown is filled separately, and stays hidden until SetupDropDownField turns it on.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HelicopterEditorModal : MonoBehaviour
{
    public GameObject overlay;
    public GameObject modal;

    public TMP_Text titleField;
    public TMP_Text subtitleField;

    public TMP_InputField inputField;
    public TMP_Dropdown dropDownField;

    public Button confirmButton;
    public TMP_Text confirmButtonText;
    public Button declineButton;
    public TMP_Text declineButtonText;

    void Awake()
    {
        // Starts hidden, so nothing shows until a caller sets it up and shows it.
        HideModal();
    }

    public void SetupModal(string title, string subtitle, UnityAction confirmAction = null, UnityAction declineAction = null, bool showInputField = false, string confirmText = "Yes", string declineText = "No")
    {
        titleField.text = title;
        // The subtitle text is also used as the input field's placeholder.
        subtitleField.text = ((TMP_Text)inputField.placeholder).text = subtitle;
        confirmButtonText.text = confirmText;
        declineButtonText.text = declineText;
        inputField.gameObject.SetActive(showInputField);
        // Clears text typed in a previous dialog.
        inputField.text = string.Empty;

        confirmButton.onClick.RemoveAllListeners();
        if (confirmAction != null)
            confirmButton.onClick.AddListener(confirmAction);
        // HideModal is added after the caller's action, so the action can still read the input and
        // dropdown values before they are deactivated.
        confirmButton.onClick.AddListener(HideModal);

        declineButton.onClick.RemoveAllListeners();
        if (declineAction != null)
            declineButton.onClick.AddListener(declineAction);
        declineButton.onClick.AddListener(HideModal);
    }

    public void SetupDropDownField(System.Collections.Generic.List<string> options)
    {
        dropDownField.ClearOptions();
        dropDownField.AddOptions(options);
        // The caller reads the value when the confirm button is pressed, so no change handler is
        // kept.
        dropDownField.onValueChanged.RemoveAllListeners();
        dropDownField.gameObject.SetActive(true);
    }

    public void ShowModal()
    {
        overlay.SetActive(true);
        modal.SetActive(true);
    }

    public void HideModal()
    {
        overlay.SetActive(false);
        modal.SetActive(false);
        // The input and dropdown are hidden here too, so the next dialog shows them only if its
        // setup asks for them again.
        inputField.gameObject.SetActive(false);
        dropDownField.gameObject.SetActive(false);
    }
}
