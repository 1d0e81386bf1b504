/*
 * Drives a step-by-step flow for building and sending a smashup: gathering base data, picking a
 * name, writing a message, then sending it by email, by SMS or as a copied link. Each step is a
 * GameObject that is switched on or off. InputMenus holds the name, message, send-or-share and
 * email/text steps, and it is swapped with the start, login and confirmation panels. Work that
 * needs data goes through SmashUpAPI.Instance with callbacks that move to the next menu, and the
 * triggering button shows "Loading..." or "Sending..." until then. Sending and copying need a
 * non-empty "OauthToken" in PlayerPrefs; without one, the register page opens, and a
 * LOGIN_SUCCESS_KEY event brings the user back to the send-or-share step.
 */
using System.Collections.Generic;
using System.Linq;
using Advent.Core;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Text.RegularExpressions;

internal class SelectionOption 
{
    public string id;
    public string value;
}

public class SmashupUIManager : MonoBehaviour
{
    public bool IsMobile;
    [Header("Menus")]
    public GameObject StartMenu;

    public GameObject InputMenus;
    public GameObject NameSelectionMenu;
    public GameObject NameSelectionError;
    public GameObject PersonalMessageMenu;
    public GameObject SendOrShareMenu;
    public GameObject EmailTextMenu;
    public GameObject ConfirmEmailMenu;
    public GameObject ConfirmLinkMenu;

    public GameObject VideoPlayerObject;
    

    [Header("LoginPanel")]
    public GameObject LoginPanel;
    public LoginPage SignInPage;
    public LoginPage RegisterPage;
    public LoginPage RegisterPageMobile;

    [Header("Content")]
    public TMP_Dropdown DropdownMenu;
    public List<RawImage> ThumbnailImages;
    public LoginInput NameInputField;
    public LoginInput PersonalMessageInputField;
    public LoginInput EmailTextInputField;
    public LoginUIManager_smashups LoginUI;

    public TMP_Text FinalEmailText;

    public TMP_Text SmashTitle;

    [Header("Buttons")] 
    public Button BackButton;
    public Button NameSelectionPreviewButton;
    public TMP_Text  NameSelectionPreviewButtonText;
    public Button PersonalMsgPreviewButton;
    public TMP_Text  PersonalMsgPreviewButtonText;
    public Button NameSelectionNextButton;
    public TMP_Text  NameSelectionNextButtonText;
    
    public Button personalMessageNextButton;
    public TMP_Text  personalMessageNextButtonText;

    public Button EmailTextNextButton;
    public TMP_Text  EmailTextNextButtonText;
    
    public Button CopyLinkButton;
    public TMP_Text CopyLinkButtonText;
    
    public Button SendEmailButton;
    public TMP_Text  SendEmailButtonText;
    
    
    /// <summary>
    /// Labels written back whenever the buttons are reset, so each button's idle text is defined
    /// only here.
    /// </summary>
    private string defaultPreviewButtonText = "Preview";
    private string defaultNameSelectionButtonTest = "Add message and send";
    private string defaultPersonalMessageButtonText = "Send or Share";
    private string defaultEmailTextButtonText = "Email or Text";
    private string defaultEmailTextButtonText_Mobile = "Email";
    private string defaultCopyLinkButtonText = "Copy Link";
    private string defaultCopyLinkButtonText_mobile = "Share";
    private string defaultSendEmailButtonText = "Send";

    /// <summary>
    /// Snapshot of the personal message taken when the user reaches the send-or-share step; the
    /// email, SMS and copy-link calls send this copy, not the live input field.
    /// </summary>
    private string UserMsg = "";

    private bool isEmailNotCopy = true;
    /// <summary>
    /// Must be called before the flow is used: it resets every menu and then subscribes to the
    /// login event, which OnDestroy removes again.
    /// </summary>
    public void Initiate()
    {
        ResetToStart();
        EventManager.instance.AddEventListener(Smashup_LoginManager.LOGIN_SUCCESS_KEY, OnLoginComplete);
    }

    private void OnDestroy()
    {
        EventManager.instance.RemoveEventListener(Smashup_LoginManager.LOGIN_SUCCESS_KEY, OnLoginComplete);
    }
    
    /// <summary>
    /// Hides every panel except StartMenu, restores all button states and labels, and clears the
    /// inputs and the SmashUpAPI data. It then calls StartButtonPressed, so a reset immediately
    /// starts a new data fetch, and its success callback leaves the start menu.
    /// </summary>
    private void ResetToStart()
    {
        StartMenu.SetActive(true);
        InputMenus.SetActive(false);
        NameSelectionMenu.SetActive(false);
        PersonalMessageMenu.SetActive(false);
        SendOrShareMenu.SetActive(false);
        EmailTextMenu.SetActive(false);
        ConfirmEmailMenu.SetActive(false);
        ConfirmLinkMenu.SetActive(false);
        LoginPanel.SetActive(false);
        
        BackButton.gameObject.SetActive(false);
        NameSelectionPreviewButton.interactable = true;
        PersonalMsgPreviewButton.interactable = true;
        NameSelectionPreviewButtonText.text = defaultPreviewButtonText;
        PersonalMsgPreviewButtonText.text = defaultPreviewButtonText;
        NameSelectionNextButton.interactable = true;
        NameSelectionNextButtonText.text = defaultNameSelectionButtonTest;
        personalMessageNextButton.interactable = true;
        personalMessageNextButtonText.text = defaultPersonalMessageButtonText;
        EmailTextNextButton.interactable = true;
        // Mobile devices get the shorter "Email" and "Share" labels; the choice is made on each
        // reset, not cached.
        EmailTextNextButtonText.text = DeviceUtils.isMobileDevice() ? defaultEmailTextButtonText_Mobile : defaultEmailTextButtonText;
        CopyLinkButton.interactable = true;
        CopyLinkButtonText.text = DeviceUtils.isMobileDevice() ? defaultCopyLinkButtonText_mobile : defaultCopyLinkButtonText;
        SendEmailButton.interactable = true;
        SendEmailButtonText.text = defaultSendEmailButtonText;
        
        DropdownMenu.ClearOptions();
        clearInputs();
        SmashUpAPI.Instance.ClearData();
        StartButtonPressed();
    }

    private void clearInputs()
    {
        NameInputField.InputField.text = "";
        PersonalMessageInputField.InputField.text = "";
        EmailTextInputField.InputField.text = "";
        FinalEmailText.text = "";
    }

    /// <summary>
    /// Checked every frame while the message step is visible, so the error is shown again on each
    /// frame as long as the text has 1500 or more characters.
    /// </summary>
    void Update()
    {
        if (PersonalMessageMenu.activeSelf && PersonalMessageInputField.InputField.text.Length >= 1500)
        {
            PersonalMessageInputField.ShowError("Text area is full");
        }
    }

    #region Start Menu

    public void StartButtonPressed()
    {
        SmashUpAPI.Instance.GatherBaseData(OnCompleteGatherData, OnErrorGatherData);
    }

    /// <summary>
    /// Success callback for GatherBaseData: the only path shown from the start menu into the name
    /// selection step.
    /// </summary>
    public void OnCompleteGatherData()
    {
        Debug.Log("Gathered data successfully.");

        StartMenu.SetActive(false);
        InputMenus.SetActive(true);
        NameSelectionMenu.SetActive(true);
    }

    public void OnErrorGatherData(string error)
    {
        Debug.LogError("Error gathering data: " + error);       
    }

    #endregion

    #region Name Selection Menu

    /// <summary>
    /// Tells SmashUpAPI to leave the video and re-enables both preview buttons that OnPreview
    /// disabled.
    /// </summary>
    public void OnExitVideo()
    {
        SmashUpAPI.Instance.ExitVideo();
        NameSelectionPreviewButton.interactable = true;
        PersonalMsgPreviewButton.interactable = true;
        NameSelectionPreviewButtonText.text = defaultPreviewButtonText;
        PersonalMsgPreviewButtonText.text = defaultPreviewButtonText;
    }

    public void ReturnToStart()
    {
        ResetToStart();
    }

    /// <summary>
    /// Refuses to preview until SmashUpAPI reports the name selection as complete. Otherwise both
    /// preview buttons, on the name and message steps, are locked with "Loading..." until
    /// OnExitVideo or ResetPreviewButtons restores them.
    /// </summary>
    public void OnPreview()
    {
        if (SmashUpAPI.Instance.NameSelectionComplete() == false)
        {
            NameSelectionError.SetActive(true);
            return;
        }
        
        NameSelectionError.SetActive(false);
        NameSelectionPreviewButton.interactable = false;
        PersonalMsgPreviewButton.interactable = false;
        NameSelectionPreviewButtonText.text = "Loading...";
        PersonalMsgPreviewButtonText.text = "Loading...";
        
        SmashUpAPI.Instance.OnPreview();
    }

    public void ResetPreviewButtons()
    {
        NameSelectionPreviewButton.interactable = true;
        PersonalMsgPreviewButton.interactable = true;
        NameSelectionPreviewButtonText.text = defaultPreviewButtonText;
        PersonalMsgPreviewButtonText.text = defaultPreviewButtonText;
    }

    /// <summary>
    /// Any dropdown entry other than index 0 hides the name selection error; picking index 0 leaves
    /// it as it is.
    /// </summary>
    public void OnDropDownChange(int v)
    {
        if (v != 0)
            NameSelectionError.SetActive(false);
    }
    #endregion

    #region Name Selection Menu
    /// <summary>
    /// Advances to the personal message step only after the playlist data arrives. The Next button
    /// stays disabled with "Loading..." until the callback restores it, shows the back button and
    /// swaps the menus.
    /// </summary>
    public void OnPersonalMessageButtonPressed()
    {
        if (!SmashUpAPI.Instance.NameSelectionComplete())
        {
            NameSelectionError.SetActive(true);
            return;
        }

        NameSelectionError.SetActive(false);

        SmashUpAPI.Instance.GetPlaylistData(() =>
        {
            NameSelectionNextButton.interactable = true;
            NameSelectionNextButtonText.text = defaultNameSelectionButtonTest;
            BackButton.gameObject.SetActive(true);
            NameSelectionMenu.SetActive(false);
            PersonalMessageMenu.SetActive(true);
        });
        
        
        
        NameSelectionNextButton.interactable = false;
        NameSelectionNextButtonText.text = "Loading...";
    }

    /// <summary>
    /// With no stored token, the register page replaces InputMenus and this method returns;
    /// OnLoginComplete later does the same menu swap and message snapshot. With a token, the
    /// message is captured here.
    /// </summary>
    public void OnSendOrShareButtonPressed()
    {
        if (PlayerPrefs.GetString("OauthToken") == null || PlayerPrefs.GetString("OauthToken") == "")
        {
            //Login Menu
            LoginPanel.SetActive(true);
            LoginUI.OpenRegisterPage();
            InputMenus.SetActive(false);
            return;
        }

        PersonalMessageMenu.SetActive(false);
        SendOrShareMenu.SetActive(true);

        UserMsg = PersonalMessageInputField.InputField.text;
        
    }

    public void OnEmailTextButtonPressed()
    {
        
        SendOrShareMenu.SetActive(false);
        EmailTextMenu.SetActive(true);
    }
    #endregion

    #region Login

    /// <summary>
    /// Cancels login by showing InputMenus again; the step that was active inside it remains as it
    /// was.
    /// </summary>
    public void BackButtonFromLogin()
    {
        InputMenus.SetActive(true);
        LoginPanel.SetActive(false);
    }

    /// <summary>
    /// Runs on LOGIN_SUCCESS_KEY whichever button opened the login panel, so the user always
    /// returns to the send-or-share step, not to the email or copy action.
    /// </summary>
    void OnLoginComplete(object e)
    {
        LoginPanel.SetActive(false);
        InputMenus.SetActive(true);
        PersonalMessageMenu.SetActive(false);
        SendOrShareMenu.SetActive(true);
        
        UserMsg = PersonalMessageInputField.InputField.text;
    }
    #endregion

    #region Enter Email or Phone

    /// <summary>
    /// Accepts any string that contains '@'. The stricter format check is isValidEmailRegEx, and
    /// the send handlers use both.
    /// </summary>
    bool isEmailValid(string s)
    {
        if (s.Contains("@"))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True only for exactly 10 digit characters, for example "5551234567"; spaces, dashes or a
    /// leading "+1" make it false.
    /// </summary>
    bool isPhoneValid(string s)
    {
        if (s.All(Char.IsDigit) == true && s.Length == 10)
        {
            return true;
        }

        return false;
    }
    
    public void SetEmailError(string error)
    {
        EmailTextInputField.ShowError(error);
    }

    public static bool isValidEmailRegEx(string inputEmail)
    {
        Regex pattern = new Regex("^([a-zA-Z0-9_\\-\\.]+)@((\\[[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\.)|(([a-zA-Z0-9\\-]+\\.)+))([a-zA-Z]{2,}|[0-9]{1,3})(\\]?)$");
        if (pattern.IsMatch(inputEmail))
        {
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// Email-only version of OnSendButtonPressed. Each check overwrites the message set before it,
    /// so the last failing check decides what is shown: a missing '@' or empty field beats
    /// non-ASCII text, which beats a failed regex. Name and email errors are shown separately, and
    /// any error stops the send.
    /// </summary>
    public void OnSendEmailOnlyButton()
    {
          
        //check for consistency of isEmail and Input Name
        string errorMsg = "";
        string nameError = "";
        if (HasNonASCIIChars(NameInputField.InputField.text))
        {
            Debug.Log("Name is not valid for having non ascii");
            nameError = "Name contains invalid characters";
        }
        // All() is true for an empty string and for names made only of punctuation, such as "!!";
        // a name such as "A!" passes because it contains one letter.
        if (NameInputField.InputField.text.All(c => !Char.IsLetterOrDigit(c) && c != ' '))
        {
            nameError = "Name contains invalid characters";
        }
        if (NameInputField.InputField.text.Length == 0)
        {
            nameError = "Please enter a recipient name";
        }
        if (isEmailValid(EmailTextInputField.InputField.text) && !isValidEmailRegEx(EmailTextInputField.InputField.text))
        {
            errorMsg = "Email contains invalid characters";
        }
        if (HasNonASCIIChars(EmailTextInputField.InputField.text))
        {
            errorMsg = "Email/Phone contains invalid characters";
        }
        if (EmailTextInputField.InputField.text.Length == 0)
        {
            errorMsg = "Please enter a recipient email";
        }
        

        if (!isEmailValid(EmailTextInputField.InputField.text))
        {
            errorMsg = "Please enter a recipient email";
        }

        if (nameError != "")
        {
            NameInputField.ShowError(nameError);
        }

        if (errorMsg != "")
        {
            EmailTextInputField.ShowError(errorMsg);
        }

        if (errorMsg != "" || nameError != "")
        {
            return;
        }

        OnSend();

    }

    /// <summary>
    /// Same checks as OnSendEmailOnlyButton, except that a 10-digit phone number is also accepted
    /// as the recipient, so the input may be either an email or a phone number.
    /// </summary>
    public void OnSendButtonPressed()
    {
        //check for consistency of isEmail and Input Name
        string errorMsg = "";
        string nameError = "";
        if (HasNonASCIIChars(NameInputField.InputField.text))
        {
            Debug.Log("Name is not valid for having non ascii");
            nameError = "Name contains invalid characters";
        }
        if (NameInputField.InputField.text.All(c => !Char.IsLetterOrDigit(c) && c != ' '))
        {
            nameError = "Name contains invalid characters";
        }
        if (NameInputField.InputField.text.Length == 0)
        {
            nameError = "Please enter a recipient name";
        }
        if (isEmailValid(EmailTextInputField.InputField.text) && !isValidEmailRegEx(EmailTextInputField.InputField.text))
        {
            errorMsg = "Email contains invalid characters";
        }
        if (HasNonASCIIChars(EmailTextInputField.InputField.text))
        {
            errorMsg = "Email/Phone contains invalid characters";
        }
        if (EmailTextInputField.InputField.text.Length == 0)
        {
            errorMsg = "Please enter a recipient email or phone number";
        }
        

        // Final gate: input with no '@' that is not exactly 10 digits is rejected here even if no
        // earlier check matched.
        if (!isEmailValid(EmailTextInputField.InputField.text) && !isPhoneValid(EmailTextInputField.InputField.text))
        {
            errorMsg = "Please enter a recipient email or phone number";
        }

        if (nameError != "")
        {
            NameInputField.ShowError(nameError);
        }

        if (errorMsg != "")
        {
            EmailTextInputField.ShowError(errorMsg);
        }

        if (errorMsg != "" || nameError != "")
        {
            return;
        }

        OnSend();

    }

    /// <summary>
    /// Shared send step after validation. Without a token it opens registration instead. Otherwise
    /// it locks the Send button, fetches user data, and then chooses email or SMS by the presence
    /// of '@'. Each success callback fills FinalEmailText and switches to the confirmation panel.
    /// </summary>
    void OnSend()
    {
        if (PlayerPrefs.GetString("OauthToken") == null || PlayerPrefs.GetString("OauthToken") == "")
        {
            isEmailNotCopy = true;
            LoginPanel.SetActive(true);
            LoginUI.OpenRegisterPage();

            InputMenus.SetActive(false);
            return;
        }

        Debug.Log("User is logged in, gather data to send email.");
        SendEmailButton.interactable = false;
        SendEmailButtonText.text = "Sending...";

        SmashUpAPI.Instance.GetUserData(() =>
        {
            SendEmailButton.interactable = true;
            SendEmailButtonText.text = defaultSendEmailButtonText;
            LoginPanel.SetActive(false);
            InputMenus.SetActive(true);

            if (EmailTextInputField.InputField.text.Contains("@"))
            {
                Debug.Log("Sending email to " + EmailTextInputField.InputField.text);
                SmashUpAPI.Instance.SendViaEmailExternal(UserMsg, EmailTextInputField.InputField.text, NameInputField.InputField.text, () =>
                {
                    Debug.Log("Email sent successfully.");
                    FinalEmailText.text = "Sent to: " + NameInputField.InputField.text + " at " + EmailTextInputField.InputField.text;

                    InputMixFinalEmailMenu();
                    

                });
            }
            else
            {
                string phone = EmailTextInputField.InputField.text;
                // Only 10-character input gets the "+1" prefix, so "5551234567" is sent as
                // "+15551234567"; the confirmation text still shows the input as typed.
                if(phone.Length == 10)
                {
                    phone = "+1" + phone;
                }
                SmashUpAPI.Instance.SendViaSMSExternal(UserMsg, phone, NameInputField.InputField.text, () =>
                {
                    Debug.Log("SMS sent successfully.");
                    FinalEmailText.text = "Sent to: " + NameInputField.InputField.text + " at " + EmailTextInputField.InputField.text;
                    InputMixFinalEmailMenu();
                });
            }
            
        });

    }

    /// <summary>
    /// Like OnSend, it needs a stored token and opens registration without one. After user data
    /// loads it asks SmashUpAPI to copy a link carrying UserMsg, then replaces InputMenus with the
    /// link confirmation panel.
    /// </summary>
    public void OnCopyLinkButtonPressed()
    {
        if (PlayerPrefs.GetString("OauthToken") == null || PlayerPrefs.GetString("OauthToken") == "")
        {
            isEmailNotCopy = false;
            LoginPanel.SetActive(true);
            LoginUI.OpenRegisterPage();
            InputMenus.SetActive(false);
            return;
        }
        SmashUpAPI.Instance.GetUserData(() =>
        {
            SmashUpAPI.Instance.CopyLinkExternal(UserMsg, () => {
                InputMenus.SetActive(false); 
                ConfirmLinkMenu.SetActive(true);
            });
        
        
        });
    }

    public void OnConfirmEmailButtonPressed()
    {
        InputMenus.SetActive(false);
        ConfirmEmailMenu.SetActive(true);
    }
    

    #endregion

    /// <summary>
    /// Hides both the email/text step and its InputMenus container, so OnBackButton has to
    /// re-enable both to return.
    /// </summary>
    private void InputMixFinalEmailMenu()
    {
        EmailTextMenu.SetActive(false);
        InputMenus.SetActive(false);
        ConfirmEmailMenu.SetActive(true);
    }

    /// <summary>
    /// UTF-8 encodes ASCII characters as one byte each and all other characters as two or more, so
    /// the byte count equals the character count only for pure ASCII. For example, "José" has 4
    /// characters but 5 bytes.
    /// </summary>
    bool HasNonASCIIChars(string str)
    {
        return (System.Text.Encoding.UTF8.GetByteCount(str) != str.Length);
    }

    /// <summary>
    /// Steps back one screen, checking from the last step to the first so that only the frontmost
    /// visible menu is handled. Leaving the link confirmation only shows InputMenus again; leaving
    /// the email confirmation also restores the email/text step. The back button is hidden once the
    /// name step is reached. On any other screen it does nothing.
    /// </summary>
    public void OnBackButton()
    {
        if (ConfirmLinkMenu.activeSelf)
        {
            ConfirmLinkMenu.SetActive(false);
            InputMenus.SetActive(true);
            return;
        }
        if (ConfirmEmailMenu.activeSelf)
        {
            ConfirmEmailMenu.SetActive(false);
            InputMenus.SetActive(true);
            EmailTextMenu.SetActive(true);
            return;
        }
        
        if(EmailTextMenu.activeSelf)
        {
            EmailTextMenu.SetActive(false);
            SendOrShareMenu.SetActive(true);
            return;
        }
        
        if(SendOrShareMenu.activeSelf)
        {
            SendOrShareMenu.SetActive(false);
            PersonalMessageMenu.SetActive(true);
            return;
        }

        if (PersonalMessageMenu.activeSelf)
        {
            PersonalMessageMenu.SetActive(false);
            NameSelectionMenu.SetActive(true);
            BackButton.gameObject.SetActive(false);
            return;
        }
    }
}
