/*
 * A registration form built on LoginPage: Show clears the inputs, and submit checks the required
 * fields and the terms toggle before passing the values to the assigned manager's Register. Error
 * codes that come back are mapped to per-field messages, and the fields are enabled again.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using Advent.Core;
using NativeShareNamespace;

public class RegisterPage : LoginPage
{
	/// <summary>
	/// Typed as MonoBehaviour so any component can be assigned; Register is called only when it
	/// implements IRegisterable.
	/// </summary>
	[SerializeField] private MonoBehaviour manager;
	[SerializeField] private LoginInput firstNameTextInput;
	[SerializeField] private LoginInput lastNameTextInput;
	[SerializeField] private LoginInput emailTextInput;
	[SerializeField] private LoginInput passwordTextInput;
	[SerializeField] private LoginToggle privacyAndTermsToggle;
	[SerializeField] private LoginToggle newsletterToggle;
	
	public override void Show()
	{
		base.Show();

		firstNameTextInput.Clear();
		lastNameTextInput.Clear();
		emailTextInput.Clear();
		passwordTextInput.Clear();
		// Only the terms toggle is reset; the newsletter toggle keeps its previous state.
		privacyAndTermsToggle.Reset();
	}

	public override void OnLoginError(LoginErrorMessageEvent e)
	{
		// The two known codes get field-specific messages, and every other message goes to the
		// general error display. Every branch then enables the fields again so the user can retry.
		if(e.message == "BadPassword")
		{	
			passwordTextInput.ShowError("Password must be at least 8 characters including at least one capital letter and one number.");
		}
		else if(e.message == "BadEmail")
		{
			emailTextInput.ShowError("Please enter a valid email address.");
		}
		else
		{
			// Without a general error display the unknown error is dropped; the fields are still
			// enabled again below.
			if(generalError != null)
				generalError.SetMessageAndDisplay(e.message);
		}

		ToggleFields(true);
	}

	protected override void OnSubmitClicked()
	{
		// Validation runs before the form is disabled, so invalid input leaves the fields editable
		// with their errors shown.
		if (!ValidateInput())
        {
			return;
        }

		ToggleFields(false);
		ClearError();

		if(manager is IRegisterable)
		{
			(manager as IRegisterable).Register(firstNameTextInput.InputField.text, lastNameTextInput.InputField.text, emailTextInput.InputField.text, passwordTextInput.InputField.text, privacyAndTermsToggle.Toggle.isOn, newsletterToggle.Toggle.isOn);
		}
	}

	public override void ToggleFields(bool active)
	{
		base.ToggleFields(active);	

		if (active)
		{
			firstNameTextInput.Enable();
			lastNameTextInput.Enable();			
			emailTextInput.Enable();
			passwordTextInput.Enable();
		}
		else
		{
			firstNameTextInput.Disable();
			lastNameTextInput.Disable();
			emailTextInput.Disable();
			passwordTextInput.Disable();
		}

		// The toggles have no Enable or Disable, so they are blocked through a CanvasGroup and
		// dimmed to half alpha.
		CanvasGroup checkboxCG = privacyAndTermsToggle.gameObject.GetOrAddComponent<CanvasGroup>();
		checkboxCG.interactable = active;
		checkboxCG.alpha = active ? 1f : 0.5f;

		CanvasGroup newsletterCG = newsletterToggle.gameObject.GetOrAddComponent<CanvasGroup>();
		newsletterCG.interactable = active;
		newsletterCG.alpha = active ? 1f : 0.5f;
	}

	protected override bool ValidateInput()
	{
		// Every check runs instead of stopping at the first failure, so all problems are flagged
		// at once. Only blank fields and the unticked terms toggle fail here; email format is not
		// checked.
		bool isValid = true;
		if (string.IsNullOrWhiteSpace(firstNameTextInput.InputField.text))
		{
			firstNameTextInput.ShowError("First name is required");
			isValid = false;
		}

		if (string.IsNullOrWhiteSpace(lastNameTextInput.InputField.text))
		{
			lastNameTextInput.ShowError("Last name is required");
			isValid = false;
		}

		if (string.IsNullOrWhiteSpace(emailTextInput.InputField.text))
		{
			emailTextInput.ShowError("Email is required");
			isValid = false;
		}

		if (string.IsNullOrWhiteSpace(passwordTextInput.InputField.text))
		{
			passwordTextInput.ShowError("Password is required");
			isValid = false;
		}

		if(!privacyAndTermsToggle.Toggle.isOn)
        {
			privacyAndTermsToggle.DisplayError();
			isValid = false;
        }

		return isValid;
	}	

}
