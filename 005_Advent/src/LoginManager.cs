using System;
using System.Collections;
using System.Collections.Generic;
using Advent.Core;
using Advent.Audio;
using Advent.Dialog.UI;
using AG.Purchasing;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Networking;
using System.Text.RegularExpressions;
using TMPro;

/*
 * This class handles the intial user login. The general flow is:
 *
 * 1. Authenticate - user provides their email and password and then the app makes a request to JANUS' /token endpoint. JANUS responds with an Oauth Token.
 * 2. The app then makes a request using the Oauth token to /user/current. JANUS responds with a jsonified
 *    object of user information. We just need their stored "id".
 * 3.  Next we call the gift activations endpoint to see if the user has an activated digital gift. If yes, the full
 *     calendar is unlocked. If no, they are sent to the purgatory screen, or shown an error when checking again.
 *
 * When the app is first loaded, we skip login if access is already unlocked, log in with a deeplink token if one
 * was found, or go straight to the purgatory screen if a token and user ID are already stored.
 */

public class LoginManager : MonoBehaviour, ILoginable, IRegisterable, IActivatable {
    private string email                 = "";
    private string password              = "";
    private string firstName             = "";
    private string lastName              = "";
    private string countryCode           = "";
    private string activationCode        = "";
    /// <summary>
    /// Requires at least one digit, one lowercase letter, one uppercase letter and 8 or more
    /// characters in total. "Passw0rd" passes, but "password1" fails because it has no uppercase
    /// letter.
    /// </summary>
    private string passwordCheck         = @"^(?=.*\d)(?=.*[a-z])(?=.*[A-Z]).{8,}$";

    /// <summary>
    /// These names are dispatched through EventManager as plain strings, so any listener must use
    /// exactly the same text.
    /// </summary>
    public static string LOGIN_STANDARD_FLOW_KEY    = "GoToStandardLogin";
    public static string LOGIN_STARTED_KEY          = "LoginStarted";
    public static string LOGIN_DISPLAY_ERROR_KEY    = "DisplayLoginError";
    public static string LOGIN_GO_TO_PURGATORY_KEY  = "LoginPurgatory";
    private bool newsletter, policy;

    Color mainTextColor = new Color(0.172549f, 0.1686275f, 0.1686275f);
    Color errorTextColor = new Color(0.8f, 0f, 0f);

    //This refers to the platform the content is running on
    private bool isMobile { get { return DeviceUtils.isMobileDevice(); } }

    public SettingsMenuConfig settingsMenuConfig;

    [SerializeField] private bool registerDebug = false;
    public GameObject loginStatus;
    public string provider;
    public string providerId;

    TMP_Text activeStatusText;

    /// <summary>
    /// The checks run in this order: an unlocked or anonymous session skips login, then a deeplink
    /// token, then a stored token with a user ID. Only when none of these apply are the purchase
    /// events hooked and the standard form shown.
    /// </summary>
    void Start() {
        Debug.Log($"[Login Manager] Start()");

        //STEP 1 - CHECKING SESSION AND DEEPLINKS

        //If a user has either gone to login again manually, or they're coming from a platform deeplink, don't skip login
        if (!AccessControl.JustLoggedOut && AccessCheckAdvance()) return;

        //Has a deeplink login code been found?
        var deepLinkToken = UnityEngine.PlayerPrefs.GetString(BootstrapDeepLinkHandler.DeepLinkTokenKey, string.Empty);
        if (!string.IsNullOrEmpty(deepLinkToken))
        {
            //If so, let's save it as a regular oauth token.
            UnityEngine.PlayerPrefs.SetString("OauthToken", deepLinkToken);
            // The deeplink key is deleted once its token is copied, so it is used for one launch
            // only. The next start falls through to the stored-token check.
            UnityEngine.PlayerPrefs.DeleteKey(BootstrapDeepLinkHandler.DeepLinkTokenKey);     

            //Then we'll exec the login with token function
            LoginWithOauthToken(PlayerPrefs.GetString("OauthToken"));
            return;
        }

        // Both the token and the user ID must be present. A token alone falls through to the
        // standard form.
        if (!string.IsNullOrEmpty(UnityEngine.PlayerPrefs.GetString("OauthToken", "")) && !string.IsNullOrEmpty(PlayerPrefs.GetString("JANUSUserID", "")))
        {
            EventManager.instance.DispatchEvent(LOGIN_GO_TO_PURGATORY_KEY, new { });
            return;
        }

        // The purchase events are hooked only on mobile and only on the standard-form path. Every
        // early return above leaves them unhooked.
        if (isMobile) {
            IAPStore.restoreTransactionsFinishedEvent += OnRestorePurchasesFinished;
            IAPStore.purchaseSucceededEvent += IAPSuccess;
        }
        
        //If we've got this far it means none of the above appply and we are presenting standard login and registration
        EventManager.instance.DispatchEvent(LOGIN_STANDARD_FLOW_KEY, new { });
    }

    /// <summary>
    /// This unsubscribes even when Start never subscribed. Removing a handler that was never added
    /// does nothing for C# events.
    /// </summary>
    void OnDestroy() {
        IAPStore.restoreTransactionsFinishedEvent -= OnRestorePurchasesFinished;
        IAPStore.purchaseSucceededEvent -= IAPSuccess;
    }

    /// <summary>
    /// This passes when the calendar is already unlocked, or when the anonymous flag is set on a
    /// mobile device. On desktop the flag alone does not advance. It clears JustLoggedOut so a
    /// later Start may skip login again.
    /// </summary>
    public bool AccessCheckAdvance() {
        if (AccessControl.FullCalendarExperienceUnlocked() || (PlayerPrefs.GetInt("AnonUser", 0) != 0 && isMobile)) {
            if (PlayerPrefs.GetInt("AnonUser", 0) != 0) EventManager.instance.DispatchEvent("onAnonUserEntered", new object());
            AccessControl.AdvanceAfterValidation();
            AccessControl.JustLoggedOut = false;
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// The flag is written before the check because AccessCheckAdvance reads it, and it stays set
    /// for later launches.
    /// </summary>
    public void PlayWithoutJoining() {
        PlayerPrefs.SetInt("AnonUser", 1);
        AccessCheckAdvance();
    }

    public void GoToPurgatory() {
        EventManager.instance.DispatchEvent(LOGIN_GO_TO_PURGATORY_KEY, new { });
    }

    public void Login(string email, string password) {
        this.email = email;
        this.password = password;

        EventManager.instance.DispatchEvent(LOGIN_STARTED_KEY, new { });
        StartCoroutine(LoginAttempt());
    }

    public void AppleLogin(string email, string password) {
        this.email = email;
        this.password = password;

        EventManager.instance.DispatchEvent(LOGIN_STARTED_KEY, new { });
        StartCoroutine(LoginAttempt());
    }

    /// <summary>
    /// The token is stored first because UserIDAttempt reads it back from PlayerPrefs instead of
    /// taking it as a parameter.
    /// </summary>
    public void LoginWithOauthToken(string token) {
        PlayerPrefs.SetString("OauthToken", token);
        AccessControl.JustLoggedOut = false;
        //Get the userID from the Oauth Token. This starts off a chain of requests and no more requests are made after this one.
        StartCoroutine(UserIDAttempt());

    }
    public void RegisterWithApple(UserRegistrationCredentials credentials) {
        Debug.Log("RegisterWithApple");
        if (registerDebug) LoginConfig.SetEnviromentToStage(true);

        // Null credentials become empty strings so every form section gets a string value.
        email = credentials.email == null ? "" : credentials.email;
        password = credentials.password ?? "";
        firstName = credentials.firstName ?? "";
        lastName = credentials.lastName ?? "";
        countryCode = "0";
        newsletter = true;
        policy = true;
        provider = credentials.provider ?? "";
        providerId = credentials.providerId ?? "";

        StartCoroutine(AppleRegisterAttempt());
    }

    /// <summary>
    /// This is the first link of the chain: /token, then UserIDAttempt, then
    /// GiftActivationCheckAttempt. Any failed step stops the chain and reports through
    /// JanusErrorHandler.
    /// </summary>
    IEnumerator LoginAttempt() {

        if (IsInternetConnectionLost())
        {
            DisplayInternetError();
            yield break;
        }

        //Configure a request to /token
        List<IMultipartFormSection> loginFormData = new List<IMultipartFormSection>();
        loginFormData.Add(new MultipartFormDataSection("username", email));
        loginFormData.Add(new MultipartFormDataSection("password", password));
        loginFormData.Add(new MultipartFormDataSection("response_type", "token"));

        //Send the request
        byte[] boundary   = UnityWebRequest.GenerateBoundary();
        // LoginConfig.LoginRequest is a format string, and the client ID fills its only slot.
        var loginRequest  = UnityWebRequest.Post(String.Format(LoginConfig.LoginRequest, LoginConfig.clientID), loginFormData, boundary);
        yield return loginRequest.SendWebRequest();

        //Wait for the response!
        if (loginRequest.isNetworkError || loginRequest.isHttpError) {
            JanusErrorHandler(loginRequest.downloadHandler.text);
        } else {
            //Success! We got an Oauth Token. Let's set the player pref and then...
            JanusSuccessfulLoginResponse res  = JsonUtility.FromJson<JanusSuccessfulLoginResponse>(loginRequest.downloadHandler.text);
            // The token must be in PlayerPrefs before the next step, which reads it from there.
            PlayerPrefs.SetString("OauthToken", res.access_token);
            PlayerPrefs.SetString("LoggedInEmail", email);
            AccessControl.JustLoggedOut = false;

            //Get the userID from the Oauth Token. This starts off a chain of requests and no more requests are made after this one.
            StartCoroutine(UserIDAttempt());
        }
    }
    IEnumerator UserIDAttempt() {

        if (IsInternetConnectionLost())
        {
            DisplayInternetError();
            yield break;
        }

        //Configure a request
        UnityWebRequest userIDRequest = UnityWebRequest.Get(String.Format(LoginConfig.UserIDRequest, UnityWebRequest.EscapeURL(PlayerPrefs.GetString("OauthToken")), LoginConfig.clientID));

        //Send a GET request here
        yield return userIDRequest.SendWebRequest();

        //Wait for response
        if (userIDRequest.isNetworkError || userIDRequest.isHttpError) {
            JanusErrorHandler(userIDRequest.downloadHandler.text);
        } else {
            //Got a response! Turn it into a UserResponse object...
            UserResponse res = JsonUtility.FromJson<UserResponse>(userIDRequest.downloadHandler.text);

            // A success status with no item or a blank id is treated as an error. JANUSUserID is
            // then left unchanged and the gift check never starts.
            if (res.item == null || string.IsNullOrWhiteSpace(res.item.id))
            {
                EventManager.instance.DispatchEvent(LOGIN_DISPLAY_ERROR_KEY, new LoginErrorMessageEvent("Sorry, an error occurred. Please try again and if the problem persists, please <u><link=\"https://www.cardmaker.example/contact-us\">contact us</link></u>"));
                yield break;
            }

            //..and store userID to player prefs.
            string janusID = res.item.id;
            Debug.Log("[LoginManager] janusUserID: " + janusID);

            // The ID must be stored before the gift check starts, because that check builds its
            // URL from PlayerPrefs.
            PlayerPrefs.SetString("JANUSUserID", janusID);

            //Finally, next chain request to get the users diital gift activations. We parse the response here.
            StartCoroutine(GiftActivationCheckAttempt());

            // StartCoroutine runs the gift check only up to its first yield, so this event fires
            // before the gift result is known.
            EventManager.instance.DispatchEvent("onLoginSuccessful", new object());
        }
    }

    /// <summary>
    /// checkingAgain is true only from the check-again buttons. When nothing is owned, it shows a
    /// message instead of sending the user to purgatory.
    /// </summary>
    IEnumerator GiftActivationCheckAttempt(bool checkingAgain = false) {

        if (IsInternetConnectionLost())
        {
            DisplayInternetError();
            yield break;
        }

        //Configure the request...
        UnityWebRequest giftRequest = UnityWebRequest.Get(String.Format(
            LoginConfig.GiftActivationRequest, UnityWebRequest.EscapeURL(PlayerPrefs.GetString("JANUSUserID")),
            UnityWebRequest.EscapeURL(PlayerPrefs.GetString("OauthToken")), LoginConfig.clientID));

        //Send it!
        yield return giftRequest.SendWebRequest();

        //Check the response
        if (giftRequest.isNetworkError || giftRequest.isHttpError) {
            JanusErrorHandler(giftRequest.downloadHandler.text);
        } else {
            //Create the response object from the data sent...
            Debug.Log(giftRequest.downloadHandler.text);
            OwnedDigitalGifts giftResponse = JsonUtility.FromJson<OwnedDigitalGifts>(giftRequest.downloadHandler.text);
            //And then handle it based on the results.
            OwnedDGCheck(giftResponse, checkingAgain);
        }
    }

    /// <summary>
    /// created means some gift has an accepted item ID. owned means that same gift also has an
    /// accepted status. The loop stops at the first owned gift, and an empty list leaves both
    /// false.
    /// </summary>
    void OwnedDGCheck(OwnedDigitalGifts giftJson, bool checkingAgain) {
        bool owned   = false;
        bool created = false;
        for (int i = 0; i < giftJson.owned_digital_gifts.Length; i++) {
            if (LoginConfig.AcceptableGiftWords.Contains(giftJson.owned_digital_gifts[i].item_id)) {
                created = true;
                if (LoginConfig.AcceptableRedeemWords.Contains(giftJson.owned_digital_gifts[i].status)) {
                    owned = true;
                    break;
                }
            }
        }
		
		//Depending on the check performed, either present the user with the standard FRE results or unlock their access.
        if (checkingAgain) {
            CheckAgainHandler(owned, created);
        }
        else {
            if (owned) {
                // The unlock is recorded before advancing, and AccessCheckAdvance reads it to skip
                // login on later launches.
                AccessControl.SetFullCalendarExperienceUnlock();
                AccessControl.AdvanceAfterValidation();
            } else if (created) {
                GoToPurgatory();
            } else {
                GoToPurgatory();
            }
        }
    }

    void CheckAgainHandler(bool redeemed, bool created) {
        if (redeemed) {
            AccessControl.SetFullCalendarExperienceUnlock();
            AccessControl.AdvanceAfterValidation();
        } else if (created) {
            var message = "We have no record of a Snowdrift Advent Calendar activated on the email address you gave when you logged in. Please check you are using the correct email address, or email help@cardmaker.example for assistance.";
            EventManager.instance.DispatchEvent(LOGIN_DISPLAY_ERROR_KEY, new LoginErrorMessageEvent(message));
        } else {
            var message = "We have no record of a Snowdrift Advent Calendar activated on the email address you gave when you logged in. Please check you are using the correct email address, or email help@cardmaker.example for assistance.";
            EventManager.instance.DispatchEvent(LOGIN_DISPLAY_ERROR_KEY, new LoginErrorMessageEvent(message));
        }
    }

    /// <summary>
    /// The pattern is anchored at both ends, so it gives at most one match and only a whole-string
    /// match counts.
    /// </summary>
    bool PasswordRegCheck(string password) {
        MatchCollection sucessful  = Regex.Matches(password, passwordCheck ,RegexOptions.IgnorePatternWhitespace);
        if(sucessful.Count > 0) {
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// This reports device-level reachability only. A request can still fail on a reachable
    /// network, and that failure goes through JanusErrorHandler.
    /// </summary>
    private static bool IsInternetConnectionLost()
    {
        return Application.internetReachability ==
               NetworkReachability.NotReachable;
    }

    private void DisplayInternetError()
    {
        EventManager.instance.DispatchEvent(LOGIN_DISPLAY_ERROR_KEY, new LoginErrorMessageEvent("Unable to connect to the server.  Please check your internet connection and try again."));
    }

    /// <summary>
    /// Two error body shapes are handled: an error object with type and message, or flat error and
    /// error_desc strings. The second parse runs only when the first gives neither field.
    /// </summary>
    void JanusErrorHandler(string downloadText) {
        Debug.Log($"[Login Manager] JanusErrorHandler: {downloadText}");
        LoginErrorWrapper errorJson = null;
        try {
            errorJson = JsonUtility.FromJson<LoginErrorWrapper>(downloadText);
        } catch (ArgumentException) {
        }
        string ec = errorJson?.error?.type; //gift payload is errorJson.error.type
        string ecDesc = errorJson?.error?.message; //gift payload is errorJson.error.message

        if (ec == null && ecDesc == null && errorJson != null) {
            ActivateErrorWrapper giftErrorJson = JsonUtility.FromJson<ActivateErrorWrapper>(downloadText);
            ec = giftErrorJson.error;
            ecDesc = giftErrorJson.error_desc;
        }

        Debug.Log($"[LoginManager] Error: {ecDesc}");

        var alert = string.Empty;

        // Unknown or null codes fall through to the default text.
        switch (ec) {
            case "HTTPForbidden":
                alert = "Incorrect email or password. Please try again.";
                break;
            case "CustomerAlreadyRegistered":
                alert = "There is already a membership registered with this email address.";
                break;
            case "Invalid":
                alert = "Some required information is either missing or invalid. Please try again.";
                if (errorJson.error.details != null && errorJson.error.details.email != null) {
                    // BadEmail, like BadPassword elsewhere, is sent as the message string itself
                    // instead of readable text.
                    alert = "BadEmail";
                }
                break;
            case "AlreadyRedeemed":
                alert = "This activation code has already been activated under a different email address.";
                break;
            case "AlreadyOwned":
                alert = "This activation code has already been activated for your email address.";
                break;
            case "InvalidActivationKey":
                alert = "Sorry, the code you entered is not valid. Please try a different activation code.";
                break;
            default:
                alert = "Sorry, an error occurred. Please try again and if the problem persists, please email help@cardmaker.example";
                break;
        }
        //Display the error message
        if (!string.IsNullOrEmpty(alert)) {
            EventManager.instance.DispatchEvent(LOGIN_DISPLAY_ERROR_KEY, new LoginErrorMessageEvent(alert));
        }
    }

    public void CheckAgainDesktop() {
        StartCoroutine(GiftActivationCheckAttempt(true));
    }
    public void CheckAgainMobile() {
        StartCoroutine(GiftActivationCheckAttempt(true));
    }

    public void OpenDesktopPurchaseLink() {
        Application.OpenURL(LoginConfig.desktopPurchaseLink);
    }
    public void OpenActivateOnlineLink() {
        Application.OpenURL(LoginConfig.ActivateOnlineURL);
    }
    public void OpenLearnMoreLink() {
        Application.OpenURL(LoginConfig.adventLearnMoreLink);
    }
    public void OpenForgotPasswordLink() {
        Application.OpenURL(LoginConfig.adventForgotPasswordLink);
    }
    public void OpenPrivacyPolicyLink() {
        Application.OpenURL(settingsMenuConfig.PrivatePolicyLink);
    }
    public void OpenTermsLink() {
        Application.OpenURL(settingsMenuConfig.TermLink);
    }
    public void OpenFAQLink() {
        Application.OpenURL(settingsMenuConfig.HelpLink);
    }

    //Debugging login flows
    public void DebugProgress() {
        // This unlocks with no request to the account service and marks the session with
        // DebugActivation.
        PlayerPrefs.SetInt("DebugActivation", 1);
        EventManager.instance.DispatchEvent("onLoginSuccessful", new object());
        AccessControl.SetFullCalendarExperienceUnlock();
        AccessControl.AdvanceAfterValidation();
    }

    public void IAPSuccess(Product product) {
    }

    public void OnRestorePurchasesFinished(bool successful) {
    }

    //Accessedt through the angled lines on the splash screen
    //Creates a fake user account so someone can view the content without
    //otherwise registering for one - used for in store and consumer events.
    public void RegisterFreeAccount() {
        email            = "";
        password         = "";
        firstName        = "";
        lastName         = "";
        countryCode      = "0";
        newsletter       = true;
        policy           = true;
        StartCoroutine(RegisterAttempt());
    }

    public void Register(string firstName, string lastName, string email, string password, bool policy, bool newsletter) {
        this.email            = email;
        this.password         = password;
        this.firstName        = firstName;
        this.lastName         = lastName;
        this.countryCode      = "0";
        this.newsletter       = newsletter;
        this.policy           = policy;
        StartCoroutine(RegisterAttempt());
    }

    /// <summary>
    /// JsonUtility cannot emit a field named pre-checked, so the field is called preDASHchecked and
    /// every DASH in the output becomes a hyphen. The single object is then wrapped in brackets to
    /// send a one-element array, for example
    /// [{"permission_number":2000,"result":"C","pre-checked":1,...}]. result is C with the
    /// newsletter on and U otherwise.
    /// </summary>
    string BuildPermissionsJSON() {
        var perm = JsonUtility.ToJson(new LoginPermissions {
            permission_number         = 2000,
            result                    = newsletter ? "C" : "U",
            preDASHchecked            = 1,
            page_number               = 4000,
            page_question_status_number = 5030,
            source = "ag1016"
        }).Replace("DASH", "-").Insert(0, "[");

        return perm.Insert(perm.Length, "]");
    }

    IEnumerator AppleRegisterAttempt()
    {
        Debug.Log("[LoginManager] Apple Register Attempt");

        if (IsInternetConnectionLost())
        {
            yield break;
        }

        List<IMultipartFormSection> registerFormData = new List<IMultipartFormSection>();
        try
        {
            registerFormData.Add(new MultipartFormDataSection("email", email));
            registerFormData.Add(new MultipartFormDataSection("password", password));
            registerFormData.Add(new MultipartFormDataSection("first_name", firstName));
            registerFormData.Add(new MultipartFormDataSection("last_name", lastName));
            registerFormData.Add(new MultipartFormDataSection("provider", provider));
            registerFormData.Add(new MultipartFormDataSection("providerId", providerId));
            registerFormData.Add(new MultipartFormDataSection("permissions", BuildPermissionsJSON()));

            var affiliatedAccount = JsonUtility.ToJson(new AffiliatedAccount()
            {
                platform = provider,
                account_id = providerId
            });

            registerFormData.Add(new MultipartFormDataSection("affiliated_account", affiliatedAccount));
        }
        catch (ArgumentException e)
        {
            Debug.Log("Sorry, an error occurred. Please try again and if the problem persists. \n");
            EventManager.instance.DispatchEvent(LOGIN_DISPLAY_ERROR_KEY, new LoginErrorMessageEvent("Sorry, an error occurred. Please try again and if the problem persists. \n" + e.Message));
            yield break;
        }
        catch (MissingFieldException f)
        {
            Debug.Log("Some required information is either missing or invalid. \n");
            EventManager.instance.DispatchEvent(LOGIN_DISPLAY_ERROR_KEY, new LoginErrorMessageEvent("Some required information is either missing or invalid.\n" + f.Message));
            yield break;
        }

        // The password is checked only after the form is built, so a form error is reported before
        // a weak password.
        if (!PasswordRegCheck(password))
        {
            EventManager.instance.DispatchEvent(LOGIN_DISPLAY_ERROR_KEY, new LoginErrorMessageEvent("BadPassword"));
            yield break;
        }

        byte[] boundary        = UnityWebRequest.GenerateBoundary();
        // Unlike LoginRequest, here the client ID is appended to the URL instead of being
        // formatted in.
        UnityWebRequest registerRequest = UnityWebRequest.Post(LoginConfig.RegisterRequest + LoginConfig.clientID, registerFormData, boundary);
        Debug.Log("URL: " + registerRequest.url);

        yield return registerRequest.SendWebRequest();

        // On success, the same email and password are used to log straight in.
        if (registerRequest.isNetworkError || registerRequest.isHttpError) {
            JanusErrorHandler(registerRequest.downloadHandler.text);
        } else {
            //STEP 2 - AUTO LOGIN
            StartCoroutine(LoginAttempt());
        }
    }

    /// <summary>
    /// This matches AppleRegisterAttempt without the provider fields and the affiliated account.
    /// </summary>
    IEnumerator RegisterAttempt() {
        Debug.Log("[LoginManager] RegisterAttempt");

        if (IsInternetConnectionLost())
        {
            yield break;
        }

        List<IMultipartFormSection> registerFormData = new List<IMultipartFormSection>();
        try
        {
            registerFormData.Add(new MultipartFormDataSection("email", email));
            registerFormData.Add(new MultipartFormDataSection("password", password));
            registerFormData.Add(new MultipartFormDataSection("first_name", firstName));
            registerFormData.Add(new MultipartFormDataSection("last_name", lastName));
            registerFormData.Add(new MultipartFormDataSection("permissions", BuildPermissionsJSON()));
			
        }
        catch (ArgumentException e)
        {
			Debug.Log("Sorry, an error occurred. Please try again and if the problem persists. \n");
			EventManager.instance.DispatchEvent(LOGIN_DISPLAY_ERROR_KEY, new LoginErrorMessageEvent("Sorry, an error occurred. Please try again and if the problem persists. \n" + e.Message));
			yield break;
		}
		catch (MissingFieldException f)
		{
			Debug.Log("Some required information is either missing or invalid. \n");
			EventManager.instance.DispatchEvent(LOGIN_DISPLAY_ERROR_KEY, new LoginErrorMessageEvent("Some required information is either missing or invalid.\n" + f.Message));
            yield break;
		}

        // Check password meets requirements
        if (!PasswordRegCheck(password))
        {
            EventManager.instance.DispatchEvent(LOGIN_DISPLAY_ERROR_KEY, new LoginErrorMessageEvent("BadPassword"));
            yield break;
        }

        byte[] boundary        = UnityWebRequest.GenerateBoundary();
        UnityWebRequest registerRequest = UnityWebRequest.Post(LoginConfig.RegisterRequest + LoginConfig.clientID, registerFormData, boundary);
        Debug.Log("URL: " + registerRequest.url);

        yield return registerRequest.SendWebRequest();

        if (registerRequest.isNetworkError || registerRequest.isHttpError) {
            JanusErrorHandler(registerRequest.downloadHandler.text);
        } else {
            //STEP 2 - AUTO LOGIN
            StartCoroutine(LoginAttempt());
        }
    }

    //Gets a different json which requires a new parser in the LoginConfig
    //Requires an Oauth token which is stored as a PlayerPref after the login flow has been executed.
    public void Activate(string code) 
    {
        // This needs OauthToken and JANUSUserID already stored by the login chain, because both go
        // into the URL.
        activationCode = code;
        StartCoroutine(ActivateAttempt());
    }

    IEnumerator ActivateAttempt() {

        if (IsInternetConnectionLost())
        {
            DisplayInternetError();
            yield break;
        }

        //Form The request
        string json     = JsonUtility.ToJson(new ActivationData { activation_key = activationCode });
        // This is a PUT to the same URL the gift check GETs, with the code as a JSON body, so the
        // content type is set to JSON explicitly.
        var request     = UnityWebRequest.Put(String.Format(
                    LoginConfig.GiftActivationRequest, UnityWebRequest.EscapeURL(PlayerPrefs.GetString("JANUSUserID")),
                    UnityWebRequest.EscapeURL(PlayerPrefs.GetString("OauthToken")), LoginConfig.clientID), json);
            request.SetRequestHeader("Content-Type", "application/json");

        //Send Request
        yield return request.SendWebRequest();

        // After a successful PUT, the gift list is read again with checkingAgain false. The result
        // then either unlocks the calendar or goes to purgatory, without showing a message.
        if (request.isNetworkError || request.isHttpError) {
            JanusErrorHandler(request.downloadHandler.text);
        } else {
            //Check that the email with activation code was used and redeemed/created on.
            StartCoroutine(GiftActivationCheckAttempt(false));
        }
    }

    public class AffiliatedAccount {
        public string platform;
        public string account_id;
    }
}

/// <summary>
/// This is Serializable so JsonUtility writes it, and the field name becomes the JSON key
/// activation_key.
/// </summary>
[Serializable]
public class ActivationData {
    public string activation_key;
}

/// <summary>
/// This is the payload of the display-error event. message is either readable text or a key such as
/// BadEmail or BadPassword.
/// </summary>
public class LoginErrorMessageEvent {
    public string message;
    public LoginErrorMessageEvent(string message) {
        this.message = message;
    }
}
