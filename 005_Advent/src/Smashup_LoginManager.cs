/*
 * Runs sign-in, registration and gift activation for the login screen against a remote account
 * service. It reports outcomes only by dispatching EventManager events named by the public key
 * strings. Start takes one of three routes: it advances straight past login when access is already
 * granted, goes to the purgatory step when a saved OAuth token and user ID exist, or starts the
 * standard flow. Sign-in chains coroutines: LoginAttempt saves a token, UserIDAttempt saves the
 * user ID and dispatches success, and GiftActivationCheckAttempt checks owned gifts to unlock the
 * full calendar. PlayerPrefs carries the token, user ID and anonymous flag between steps.
 */
using Advent.Core;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using DisplayUnlocker;
using System.Text.RegularExpressions;
using System.Linq;

public class Smashup_LoginManager : MonoBehaviour, ILoginable, IRegisterable, IActivatable
{
    /// <summary>
    /// These strings are the event names passed to EventManager.DispatchEvent, so they must match
    /// whatever listens for them.
    /// </summary>
    public static string LOGIN_STANDARD_FLOW_KEY = "GoToStandardLogin";
    public static string LOGIN_STARTED_KEY = "LoginStarted";
    public static string LOGIN_DISPLAY_ERROR_KEY = "DisplayLoginError";
    public static string LOGIN_GO_TO_PURGATORY_KEY = "LoginPurgatory";
    public static string LOGIN_SUCCESS_KEY = "LoginSuccess";
    public GameObject loginPage;
    public SettingsMenuConfig settingsMenuConfig;
    [SerializeField] private bool registerDebug = false;

    /// <summary>
    /// Form values stored by Login, Register and Activate so that the coroutines they start can
    /// read them later.
    /// </summary>
    private string email = "";
    private string password = "";
    private string firstName = "";
    private string lastName = "";
    private string countryCode = "";
    private string activationCode = "";
    /// <summary>
    /// Requires at least 8 characters including a digit, a lowercase letter and an uppercase
    /// letter, e.g. "Abcdefg1" passes and "abcdefg1" fails.
    /// </summary>
    private string passwordCheck = @"^(?=.*\d)(?=.*[a-z])(?=.*[A-Z]).{8,}$";

    public GameObject loginStatus;
    private TMP_Text loginStatusText;
    private TMP_Text activeStatusText;

    private bool newsletter = false;
    private bool policy = false;

    /// <summary>
    /// Re-evaluated through DeviceUtils on every read rather than cached.
    /// </summary>
    private bool isMobile => DeviceUtils.isMobileDevice();

    private Color mainTextColor = new Color(44f / 255f, 43f / 255f, 43f / 255f);
    private Color errorTextColor = new Color(0.8f, 0f, 0f);

    /// <summary>
    /// Read only when building the AffiliatedAccount JSON during registration.
    /// </summary>
    public string provider;
    public string providerId; 

    public GameObject RegisterPasswordError;
    public GameObject RegisterEmailError;

    void Start()
    {
        Debug.Log("[Login Manager] Start()");

        // When JustLoggedOut is set, the automatic advance is skipped and the login flow below
        // runs instead.
        if (AccessControl.JustLoggedOut == false)
        {
            // stay here on L0, login again with the token saved, go to calendar directly
            if (AccessCheckAdvance()) return;
        }

        // Assigned after the early return, so loginStatusText stays null whenever
        // AccessCheckAdvance advances.
        loginStatusText = loginStatus.GetComponent<TMP_Text>();

        // L2 and user has OAuth token, go to Purgatory
        if (!String.IsNullOrEmpty(PlayerPrefs.GetString("OauthToken", ""))
            && !String.IsNullOrEmpty(PlayerPrefs.GetString("JANUSUserID", "")))
        {
            Debug.Log("[Login Manager] GoToPurgatory");

            // Returning here means neither the IAP handlers nor the standard flow event are set
            // up.
            EventManager.instance.DispatchEvent(LOGIN_GO_TO_PURGATORY_KEY, new { });
            return;
        }

        // IAP events are subscribed only on mobile and only when the standard flow is reached.
        // OnDestroy unsubscribes regardless, and removing a handler that was never added leaves a
        // C# event unchanged.
        if (isMobile)
        {
            IAPStore.restoreTransactionsFinishedEvent += OnRestorePurchasesFinished;
            IAPStore.purchaseSucceededEvent += IAPSuccess;
        }

        // standard login first page
        EventManager.instance.DispatchEvent(LOGIN_STANDARD_FLOW_KEY, new { });
    }

    private void OnDestroy()
    {
        IAPStore.restoreTransactionsFinishedEvent -= OnRestorePurchasesFinished;
        IAPStore.purchaseSucceededEvent -= IAPSuccess;
    }

    /// <summary>
    /// Checks if anonymous use or if user has purchased access to full experience
    /// </summary>
    /// <returns>"true" if free user gets automatically validated, "false" if
    /// a user still needs to log in and the login screen should be displayed
    /// </returns>
    public bool AccessCheckAdvance()
    {
        // Advances when the full experience is unlocked, or when the anonymous flag is set on a
        // mobile device; an anonymous flag on desktop alone returns false.
        if (AccessControl.FullCalendarExperienceUnlocked() ||
            (PlayerPrefs.GetInt("AnonUser", 0) != 0 && isMobile))
        {
            // The flag is read again because the unlocked case can reach this point without it;
            // the anonymous event fires only when the flag is set.
            if (PlayerPrefs.GetInt("AnonUser", 0) != 0)
            {
                EventManager.instance.DispatchEvent("onAnonUserEntered", new object());
            }
            AccessControl.AdvanceAfterValidation();
            AccessControl.JustLoggedOut = false;
            return true;
        }
        return false;
    }

    /// <summary>
    /// The flag is saved first so that AccessCheckAdvance sees it; on desktop the check still
    /// returns false unless the full experience is unlocked.
    /// </summary>
    public void PlayWithoutJoining()
    {
        PlayerPrefs.SetInt("AnonUser", 1);
        AccessCheckAdvance();
    }

    public void GoToPurgatory()
    {
        EventManager.instance.DispatchEvent(LOGIN_GO_TO_PURGATORY_KEY, new { });
    }

    public void Login(string email, string password)
    {
        this.email = email;
        this.password = password;

        // Started is dispatched before the connectivity check, so an offline attempt raises both
        // the started event and the error event.
        EventManager.instance.DispatchEvent(LOGIN_STARTED_KEY, new { });

        StartCoroutine(LoginAttempt());
    }

    /// <summary>
    /// Skips the password step: stores a token obtained elsewhere and goes straight to the user ID
    /// lookup.
    /// </summary>
    public void LoginWithOauthToken(string token)
    {
        PlayerPrefs.SetString("OauthToken", token);
        AccessControl.JustLoggedOut = false;
        StartCoroutine(UserIDAttempt());
    }

    /// <summary>
    /// First link of the sign-in chain. It posts username, password and response_type=token as
    /// multipart form data; on success it saves the access token and the email, then starts
    /// UserIDAttempt.
    /// </summary>
    IEnumerator<UnityWebRequestAsyncOperation> LoginAttempt()
    {
        if (IsInternetConnectionLost())
        {
            DisplayInternetError();
            yield break;
        }

        List<IMultipartFormSection> loginFormData = new List<IMultipartFormSection>
        {
            new MultipartFormDataSection("username", email),
            new MultipartFormDataSection("password", password),
            new MultipartFormDataSection("response_type", "token")
        };

        byte[] boundary = UnityWebRequest.GenerateBoundary();
        var loginRequest = UnityWebRequest.Post(string.Format(LoginConfig.LoginRequest, LoginConfig.clientID), loginFormData, boundary);

        yield return loginRequest.SendWebRequest();
        // Network errors and HTTP error bodies both go to JanusErrorHandler, which turns the error
        // type into a user message.
        if (loginRequest.isNetworkError || loginRequest.isHttpError)
        {
            JanusErrorHandler(loginRequest.downloadHandler.text);
        }
        else
        {
            // The body is expected to carry an access_token field, which JsonUtility maps by name.
            JanusSuccessfulLoginResponse successfulLogin = JsonUtility.FromJson<JanusSuccessfulLoginResponse>(loginRequest.downloadHandler.text);
            PlayerPrefs.SetString("OauthToken", successfulLogin.access_token);
            PlayerPrefs.SetString("LoggedInEmail", email);
            AccessControl.JustLoggedOut = false;
            StartCoroutine(UserIDAttempt());
        }
    }

    IEnumerator<UnityWebRequestAsyncOperation> UserIDAttempt()
    {
        if (IsInternetConnectionLost())
        {
            DisplayInternetError();
            yield break;
        }

        // The saved token is URL-escaped before it is formatted into the request URL together with
        // the client ID.
        UnityWebRequest userIDRequest = UnityWebRequest.Get(string.Format(LoginConfig.UserIDRequest, UnityWebRequest.EscapeURL(PlayerPrefs.GetString("OauthToken")), LoginConfig.clientID));

        yield return userIDRequest.SendWebRequest();
        if (userIDRequest.isNetworkError || userIDRequest.isHttpError)
        {
            JanusErrorHandler(userIDRequest.downloadHandler.text);
        }
        else
        {
            UserResponse userJson = JsonUtility.FromJson<UserResponse>(userIDRequest.downloadHandler.text);

            // A successful response with no item or a blank id counts as a failure, so no user ID
            // is saved and the chain stops here.
            if (userJson.item == null || string.IsNullOrWhiteSpace(userJson.item.id))
            {
                EventManager.instance.DispatchEvent(LOGIN_DISPLAY_ERROR_KEY, new LoginErrorMessageEvent("Sorry, an error occurred. Please try again and if the problem persists, please <u><link=\"https://www.greetingsco.example/contact-us\">contact us</link></u>"));
                yield break;
            }

            string janusUserID = userJson.item.id;
            Debug.Log("[LoginManager] janusUserID: " + janusUserID);
            PlayerPrefs.SetString("JANUSUserID", janusUserID);
            // Success is dispatched in the same frame that the gift check starts, so it does not
            // wait for the unlock result. With checkingAgain false, that check unlocks quietly and
            // shows nothing otherwise.
            StartCoroutine(GiftActivationCheckAttempt());
            EventManager.instance.DispatchEvent(LOGIN_SUCCESS_KEY, new object());
        }
    }

    /// <summary>
    /// checkingAgain chooses how results are reported: false only unlocks when redeemed, while true
    /// also dispatches success or an error message.
    /// </summary>
    IEnumerator<UnityWebRequestAsyncOperation> GiftActivationCheckAttempt(bool checkingAgain = false)
    {
        if (IsInternetConnectionLost())
        {
            DisplayInternetError();
            yield break;
        }

        // GiftActivationRequest takes three format slots in order: escaped user ID, escaped token,
        // and client ID.
        UnityWebRequest giftRequest = UnityWebRequest.Get(string.Format(LoginConfig.GiftActivationRequest,
            UnityWebRequest.EscapeURL(PlayerPrefs.GetString("JANUSUserID")), UnityWebRequest.EscapeURL(PlayerPrefs.GetString("OauthToken")), LoginConfig.clientID));

        yield return giftRequest.SendWebRequest();

        if (giftRequest.isNetworkError || giftRequest.isHttpError)
        {
            JanusErrorHandler(giftRequest.downloadHandler.text);
        }
        else
        {
            Debug.Log(giftRequest.downloadHandler.text);
            OwnedDigitalGifts giftJson = JsonUtility.FromJson<OwnedDigitalGifts>(giftRequest.downloadHandler.text);
            OwnedDGCheck(giftJson, checkingAgain);
        }

    }

    /// <summary>
    /// Scans the gifts for an item_id in AcceptableGiftWords. Any such match sets created. The scan
    /// stops at the first match whose status is in AcceptableRedeemWords, setting redeemed. For
    /// example, one matching gift with an unaccepted status followed by one with an accepted status
    /// sets both flags to true.
    /// </summary>
    private void OwnedDGCheck(OwnedDigitalGifts giftJson, bool checkingAgain)
    {
        bool redeemed = false;
        bool created = false;

        for (int i = 0; i < giftJson.owned_digital_gifts.Length; i++)
        {
            if (LoginConfig.AcceptableGiftWords.Contains(giftJson.owned_digital_gifts[i].item_id)
               )
            {
                created = true;
                if (LoginConfig.AcceptableRedeemWords.Contains(giftJson.owned_digital_gifts[i].status)
                    )
                {
                    redeemed = true;
                    break;
                }
            }
        }

        // Without checkingAgain, an unredeemed result changes nothing and shows no message.
        if (checkingAgain)
        {
            CheckAgainHandler(redeemed, created);
        }
        else
        {
            if (redeemed)
            {
                AccessControl.SetFullCalendarExperienceUnlock();
                return;
            }
        }
    }

    /// <summary>
    /// Redeemed unlocks the calendar and dispatches success; otherwise both branches dispatch the
    /// same no-record message whether or not a matching gift was found.
    /// </summary>
    private void CheckAgainHandler(bool redeemed, bool created)
    {
        if (redeemed)
        {
            AccessControl.SetFullCalendarExperienceUnlock();

            Debug.Log("[Login Manager] CheckAgainHandler Activated!");
            EventManager.instance.DispatchEvent(LOGIN_SUCCESS_KEY, new object());
        }
        else
        {

            if (created)
            {
                string inResponseToConversation = "We have no record of a Peanuts Advent Calendar activated on the email address you gave when you logged in. Please check you are using the correct email address, or email help@greetingsco.example for assistance.";
                EventManager.instance.DispatchEvent(LOGIN_DISPLAY_ERROR_KEY, new LoginErrorMessageEvent(inResponseToConversation));
            }
            else
            {
                // this has no logical difference between the two cases, and is unlikely but means if something goes wrong and the 'created' variable isn't set for whatever reason we can continue with a fallback message

                string inResponseToConversation = "We have no record of a Peanuts Advent Calendar activated on the email address you gave when you logged in. Please check you are using the correct email address, or email help@greetingsco.example for assistance.";
                EventManager.instance.DispatchEvent(LOGIN_DISPLAY_ERROR_KEY, new LoginErrorMessageEvent(inResponseToConversation));
            }
        }
    }

    private bool PasswordRegCheck(string password)
    {
        // A match count above zero means the whole pattern matched the password at least once.
        return Regex.Matches(password, passwordCheck, RegexOptions.IgnorePatternWhitespace).Count > 0;
    }

    private static bool IsInternetConnectionLost()
    {
        // Only NotReachable counts as lost, and Unity's reachability value does not confirm that
        // the server itself can be reached.
        return Application.internetReachability == NetworkReachability.NotReachable;
    }

    private void DisplayInternetError()
    {
        EventManager.instance.DispatchEvent(LOGIN_DISPLAY_ERROR_KEY, new LoginErrorMessageEvent("Unable to connect to the server.  Please check your internet connection and try again."));
    }

    /// <summary>
    /// Displays on the login screen a user facing error message encapsulating the errors
    /// that could be returned from a Janus call.
    /// </summary>
    /// <param name="downloadText"></param>
    private void JanusErrorHandler(string downloadText)
    {
        Debug.Log("[Login Manager] JanusErrorHandler: " + downloadText);

        // An empty or differently shaped body leaves errorType null, which falls to the default
        // message.
        LoginErrorWrapper loginError = null;
        try { loginError = JsonUtility.FromJson<LoginErrorWrapper>(downloadText); } catch (ArgumentException) { }
        // The null-conditional reads keep a failed or partial parse from throwing here.
        string errorType = loginError?.error?.type;
        string errorMessage = loginError?.error?.message;

        Debug.Log("[LoginManager] Error: " + errorMessage);

        string inResponseToConversation = string.Empty;

        switch (errorType)
        {
            case "HTTPForbidden":
                inResponseToConversation = "Incorrect email or password. Please try again.";
                break;
            case "CustomerAlreadyRegistered":
                inResponseToConversation = "There is already a membership registered with this email address.";
                break;
            case "Invalid":
                inResponseToConversation = "Some required information is either missing or invalid. Please try again.";
                // Invalid with email details swaps the sentence for the key "BadEmail", just as
                // RegisterAttempt sends "BadPassword" for the password rule.
                if (loginError.error.details != null && loginError.error.details.email != null)
                {
                    inResponseToConversation = "BadEmail";
                }
                break;
            default:
                inResponseToConversation = "Sorry, an error occurred. Please try again and if the problem persists, please email help@greetingsco.example";
                break;
        }

        if (!string.IsNullOrEmpty(inResponseToConversation))
        {
            var conversation = new LoginErrorMessageEvent(inResponseToConversation);
            EventManager.instance.DispatchEvent(LOGIN_DISPLAY_ERROR_KEY, conversation);
        }
    }

    /// <summary>
    /// The desktop and mobile variants start the same reporting gift check.
    /// </summary>
    public void CheckAgainDesktop()
    {
        StartCoroutine(GiftActivationCheckAttempt(checkingAgain: true));
    }

    public void CheckAgainMobile()
    {
        StartCoroutine(GiftActivationCheckAttempt(checkingAgain: true));
    }
    /// <summary>
    /// Each Open...Link method opens a configured URL with the platform handler; the last three
    /// read settingsMenuConfig, so it must be assigned in the Inspector.
    /// </summary>
    public void OpenDesktopPurchaseLink()
    {
        Application.OpenURL(LoginConfig.desktopPurchaseLink);
    }

    public void OpenActivateOnlineLink()
    {
        Application.OpenURL(LoginConfig.ActivateOnlineURL);
    }

    public void OpenLearnMoreLink()
    {
        Application.OpenURL(LoginConfig.adventLearnMoreLink);
    }

    public void OpenForgotPasswordLink()
    {
        Application.OpenURL(LoginConfig.adventForgotPasswordLink);
    }

    public void OpenPrivacyPolicyLink()
    {
        Application.OpenURL(settingsMenuConfig.PrivatePolicyLink);
    }

    public void OpenTermsLink()
    {
        Application.OpenURL(settingsMenuConfig.TermLink);
    }

    public void OpenFAQLink()
    {
        Application.OpenURL(settingsMenuConfig.HelpLink);
    }

    /// <summary>
    /// Sets DebugActivation, dispatches success and unlocks before advancing, with no network calls
    /// at all.
    /// </summary>
    public void DebugProgress()
    {
        PlayerPrefs.SetInt("DebugActivation", 1);
        EventManager.instance.DispatchEvent(LOGIN_SUCCESS_KEY, new object());
        AccessControl.SetFullCalendarExperienceUnlock();

        AccessControl.AdvanceAfterValidation();
    }


    public void IAPSuccess(Product product)
    {
    }

    public void OnRestorePurchasesFinished(bool successful)
    {
    }

    //======================================================================================================================
    // REGISTER
    //======================================================================================================================
    
    public void RegisterFreeAccount()
    {
        // Clears every stored field and forces both consent flags true before running the same
        // registration coroutine.
        email = "";
        password = "";
        firstName = "";
        lastName = "";
        countryCode = "0";
        newsletter = true;
        policy = true;
        StartCoroutine(RegisterAttempt());
    }

    public void Register(string firstName, string lastName, string email, string password, bool policy, bool newsletter)
    {
        this.email = email;
        this.password = password;
        this.firstName = firstName;
        this.lastName = lastName;
        this.countryCode = "0";
        this.newsletter = newsletter;
        this.policy = policy;

        StartCoroutine(RegisterAttempt());
    }

    [Serializable]
    public class AffiliatedAccount
    {
        public string platform;
        public string account_id;
    }

    /// <summary>
    /// Builds a one-element JSON array of permission answers, where newsletter picks the result "C"
    /// or "U". The field preDASHchecked becomes "pre-checked" because every "DASH" is replaced with
    /// a hyphen, which a C# field name cannot contain. For example, {"preDASHchecked":1,...}
    /// becomes [{"pre-checked":1,...}].
    /// </summary>
    private string BuildPermissionsJSON()
    {
        int permissionNumber = 2000;
        string result = newsletter ? "C" : "U";
        int preDASHchecked = 1;
        int permissionQuestionPageNumber = 4000;
        int permissionQuestionNumber = 5030;
        string source = "ag1016";

        LoginPermissions loginPermissions = new LoginPermissions()
        {
            permission_number = permissionNumber,
            result = result,
            preDASHchecked = preDASHchecked,
            page_number = permissionQuestionPageNumber,
            page_question_status_number = permissionQuestionNumber,
            source = source
        };

        string loginPermissionJSON = JsonUtility.ToJson(loginPermissions).Replace("DASH", "-").Insert(0, "[");
        return loginPermissionJSON.Insert(loginPermissionJSON.Length, "]");
    }

    /// <summary>
    /// Validates and posts the registration form; on success it signs in through LoginAttempt with
    /// the same stored email and password.
    /// </summary>
    IEnumerator<UnityWebRequestAsyncOperation> RegisterAttempt()
    {
        if (IsInternetConnectionLost())
        {
            yield break;
        }
        List<IMultipartFormSection> registerFormData = new List<IMultipartFormSection>();

        // An exception while building the form ends the attempt with an error event instead of a
        // request.
        try
        {
            registerFormData.Add(new MultipartFormDataSection("email", email));
            registerFormData.Add(new MultipartFormDataSection("password", password));
            registerFormData.Add(new MultipartFormDataSection("first_name", firstName));
            registerFormData.Add(new MultipartFormDataSection("last_name", lastName));
            registerFormData.Add(new MultipartFormDataSection("permissions", BuildPermissionsJSON()));

            var account = new AffiliatedAccount
            {
                platform =  this.provider,
                account_id = this.providerId
            };
            
            var affAccJson = JsonUtility.ToJson(account); 
            Debug.Log("affAccJson " + affAccJson); 
        }

        catch (ArgumentException ageExc)
        {
            Debug.Log("Sorry, an error occurred. Please try again and if the problem persists. \n");
            // These handlers report through the login error event.
            EventManager.instance.DispatchEvent(LOGIN_DISPLAY_ERROR_KEY, new LoginErrorMessageEvent("Sorry, an error occurred. Please try again and if the problem persists. \n" + ageExc.Message));
            yield break;
        }

        catch (MissingFieldException mfExc)
        {
            Debug.Log("Some required information is either missing or invalid. \n");
            EventManager.instance.DispatchEvent(LOGIN_DISPLAY_ERROR_KEY, new LoginErrorMessageEvent("Some required information is either missing or invalid.\n" + mfExc.Message));
            yield break;
        }

        // The password rule runs after the form is built but before any request; a failure
        // dispatches the "BadPassword" key.
        if (!(PasswordRegCheck(password)))
        {
            EventManager.instance.DispatchEvent(LOGIN_DISPLAY_ERROR_KEY, new LoginErrorMessageEvent("BadPassword"));
            yield break;
        }


        byte[] boundary = UnityWebRequest.GenerateBoundary();

        // RegisterRequest is joined to clientID by concatenation, unlike the other endpoints,
        // which use string.Format.
        var registerRequest = UnityWebRequest.Post(LoginConfig.RegisterRequest + LoginConfig.clientID, registerFormData, boundary);

        Debug.Log("URL: " + registerRequest.url);

        yield return registerRequest.SendWebRequest();
        if (registerRequest.isNetworkError || registerRequest.isHttpError)
        {
            JanusErrorHandler(registerRequest.downloadHandler.text);
        }
        else
        {
            // LoginAttempt reads the email and password fields that Register stored.
            StartCoroutine(LoginAttempt());
        }
    }

    //======================================================================================================================
    // ACTIVATION
    //======================================================================================================================

    public void Activate(string code)
    {
        activationCode = code;
        
        StartCoroutine(ActivateAttempt());
    }

    /// <summary>
    /// PUTs the activation key as JSON to the same gift endpoint used for checking. It builds the
    /// URL from the JANUSUserID and OauthToken that UserIDAttempt and the login step saved in
    /// PlayerPrefs.
    /// </summary>
    IEnumerator<UnityWebRequestAsyncOperation> ActivateAttempt()
    {
        if (IsInternetConnectionLost())
        {
            DisplayInternetError();
            yield break;
        }

        var json = JsonUtility.ToJson(new ActivationData
        {
            activation_key = activationCode
        });

        var request = UnityWebRequest.Put(string.Format(LoginConfig.GiftActivationRequest, 
            UnityWebRequest.EscapeURL(PlayerPrefs.GetString("JANUSUserID")), 
            UnityWebRequest.EscapeURL(PlayerPrefs.GetString("OauthToken")), 
            LoginConfig.clientID), json);
        // Marks the PUT body as JSON for the server.
        request.SetRequestHeader("Content-Type", "application/json");

        yield return request.SendWebRequest();
        if (request.isNetworkError || request.isHttpError)
        { 
            JanusErrorHandler(request.downloadHandler.text);
        }
        else
        {
            // On success the follow-up check reports its result (checkingAgain true), so it unlocks
            // and signals success when redeemed and otherwise shows a message.
            StartCoroutine(GiftActivationCheckAttempt(checkingAgain: true));
        }
    }
}
