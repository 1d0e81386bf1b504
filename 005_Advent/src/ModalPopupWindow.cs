/*
 * A single-button popup whose setters each return the window, so calls can be chained.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ModalPopupWindow : PopupWindow
{

	public Button button;
	public TextMeshProUGUI buttonText;

	//Accessor Methods
	public ModalPopupWindow SetButtonText(string text)
	{
		buttonText.text = text;
		return this;
	}

	public ModalPopupWindow SetButtonAction(UnityEngine.Events.UnityAction action)
	{
		// Clearing first keeps repeated calls from stacking listeners. Close is added before the
		// caller's action, so the window closes before that action runs.
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(() =>
			{
				Close();
			});
		button.onClick.AddListener(action);
		return this;
	}

	/// <summary>
	/// Replaces PopupWindow.Reset and also restores the defaults: an "Ok" label and an empty
	/// action.
	/// </summary>
	public new ModalPopupWindow Reset()
	{
		base.Reset();
		SetButtonText("Ok");
		SetButtonAction(() =>
		{
		});
		return this;
	}

	public ModalPopupWindow OpenSimpleWindow(string message, string buttonText)
	{

		Reset().SetButtonText(buttonText)
			   .SetMessage(message)
			   .Open();
		return this;
	}
}
