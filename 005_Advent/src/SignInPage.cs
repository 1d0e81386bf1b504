/*
 * A sign-in form built on LoginPage: the guest button and its spacer appear only on mobile. Submit
 * clears old errors and checks that the email is present and well-formed and that a password is
 * present. Only then does it disable the form and pass the credentials to the manager when it
 * implements ILoginable.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using Advent.Core;
using NativeShareNamespace;
using System.Text.RegularExpressions;

public class SignInPage : LoginPage
{
	[SerializeField] private MonoBehaviour manager;
	[SerializeField] private LoginInput emailTextInput;
	[SerializeField] private LoginInput passwordTextInput;
	[SerializeField] private CanvasGroup thirdPartyLogin;
	[SerializeField] private Button registerAccountButton;

	[Header("Mobile Only")]
	[SerializeField] private Button continueAsGuestButton;
	[SerializeField] private GameObject continueAsGuestSpacer;

    private void Awake()
    {
		// Decided once in Awake; Show does not change this.
		continueAsGuestButton.gameObject.SetActive(DeviceUtils.isMobileDevice());
		continueAsGuestSpacer.SetActive(DeviceUtils.isMobileDevice());
	}

    public override void Show()
	{
		base.Show();

		emailTextInput.Clear();
		passwordTextInput.Clear();
	}

	protected override void OnSubmitClicked()
	{
		// Errors are cleared before validating, so old messages go away even when the new input
		// fails.
		ClearError();

		if(!ValidateInput())
        {
			return;
		}

		ToggleFields(false);

		if (manager is ILoginable)
		{
			(manager as ILoginable).Login( emailTextInput.InputField.text , passwordTextInput.InputField.text);
		}
	}

	public override void ToggleFields(bool active)
	{
		base.ToggleFields(active);		

		if (active)
		{
			emailTextInput.Enable();
			passwordTextInput.Enable();
		}
		else
		{
			emailTextInput.Disable();
			passwordTextInput.Disable();
		}

		thirdPartyLogin.interactable = active;
		thirdPartyLogin.alpha = active ? 1f : 0.5f;

		registerAccountButton.interactable = active;
		registerAccountButton.gameObject.GetOrAddComponent<CanvasGroup>().alpha = active ? 1f : 0.5f;

		// Dimmed on desktop too, although the button is hidden there.
		continueAsGuestButton.interactable = active;
		continueAsGuestButton.gameObject.GetOrAddComponent<CanvasGroup>().alpha = active ? 1f : 0.5f;
	}

	protected override bool ValidateInput()
	{
		bool isValid = true;		

		// An empty email fails both this check and the format check below, so ShowError is called
		// twice for it.
		if (string.IsNullOrWhiteSpace(emailTextInput.InputField.text))
		{
			emailTextInput.ShowError("Email is required");
			isValid = false;
		}
		//This is to check valid email:
		if (!isValidEmailRegEx(emailTextInput.InputField.text))
        {
			emailTextInput.ShowError("Enter a valid email");
			isValid = false;
        }

		if (string.IsNullOrWhiteSpace(passwordTextInput.InputField.text))
		{
			passwordTextInput.ShowError("Password is required");
			isValid = false;
		}		

		return isValid;
	}

	/// <summary>
	/// this validates the email 
	/// </summary>
	/// <param name="inputEmail"></param>
	/// <returns></returns>
	public static bool isValidEmailRegEx(string inputEmail)
    {
		string strRegex = @"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}" +
			@"\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\" +
			@".)+))([a-zA-Z]{2,}|[0-9]{1,3})(\]?)$";
		Regex re = new Regex(strRegex);
		
		if (re.IsMatch(inputEmail))
			return true;
		else
			return false;
    }

}
