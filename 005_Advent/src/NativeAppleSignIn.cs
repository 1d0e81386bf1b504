/*
 * Runs native Sign in with Apple and hands the outcome to the login manager. When LoginConfig
 * enables it and the platform supports it, Setup creates the AppleAuthManager, which Update pumps
 * every frame, and wires the button. On a press, a stored Apple user id leads to a
 * credential-state check, and an authorized state reuses the stored identity token; with no stored
 * id, a fresh login asks Apple for email and full name. The user id and identity token live in
 * PlayerPrefs under two keys, and both are cleared when Apple reports the credential revoked.
 */
using AppleAuth;
using AppleAuth.Enums;
using AppleAuth.Extensions;
using AppleAuth.Interfaces;
using AppleAuth.Native;
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class NativeAppleSignIn : MonoBehaviour
{
    /// <summary>
    /// These are PlayerPrefs keys: one holds Apple's user id, and the other holds the raw identity
    /// token string that later serves as the login password.
    /// </summary>
    private const string AppleUserIdKey = "AppleUserId";
    private const string AppleIdentiyKey = "AppleIdentity";

    // REFERENCE TO THE LOGIN MANAGER
    public LoginManager loginManager;
    private IAppleAuthManager _appleAuthManager;

    public Button signInButton;

    private void Start()
    {
        if (LoginConfig.useNativeAppleLogin)
        {
            Setup();
        }
    }

    void Update()
    {
        if (this._appleAuthManager != null)
        {
            // The manager gets its per-frame update here, which is where its pending callbacks are
            // handled.
            this._appleAuthManager.Update();
        }
    }

    private void Setup()
    {
        // Apple Sign In Setup
        if (AppleAuthManager.IsCurrentPlatformSupported)
        {
            Debug.Log("[Apple Sign In] Using Native Apple Login");

            var deserializer = new PayloadDeserializer();
            this._appleAuthManager = new AppleAuthManager(deserializer);
            // When Apple reports the credential revoked, both stored values are dropped so the
            // next press starts a fresh login.
            this._appleAuthManager.SetCredentialsRevokedCallback((result) =>
            {
                Debug.Log("[Apple Sign In] Received revoked callback " + result);
                PlayerPrefs.DeleteKey(AppleUserIdKey);
                PlayerPrefs.DeleteKey(AppleIdentiyKey);
            });
        }
        else
        {
            Debug.LogWarning("[Apple Sign In] Unsupported platform.");
            return;
        }

        // CONNECT THE BUTTON ONCLICK TO THE CORRECT FUNCTION
        signInButton.onClick.AddListener(() =>
        {
            OnSignInWithApplePressed();
        });
    }

    private void OnSignInWithApplePressed()
    {
        // A stored user id means an earlier Apple login went through, so its credential state is
        // checked before asking Apple again.
        if (PlayerPrefs.HasKey(AppleUserIdKey))
        {
            string appleUserId = PlayerPrefs.GetString(AppleUserIdKey);
            AttemptLoginWithCredentials(appleUserId);
        }
        else
        {
            AttemptNewLogin();
        }
    }

    private void AttemptNewLogin()
    {
        var loginArgs = new AppleAuthLoginArgs(LoginOptions.IncludeEmail | LoginOptions.IncludeFullName);
        this._appleAuthManager.LoginWithAppleId(loginArgs,
            (credential) =>
            {
                // The id is stored before processing, so the next press takes the
                // stored-credential path.
                PlayerPrefs.SetString(AppleUserIdKey, credential.User);
                ProcessAppleCredential(credential);
            },
            (error) =>
            {
                var authorizationErrorCode = error.GetAuthorizationErrorCode();
                Debug.LogWarning("Sign in with Apple failed " + authorizationErrorCode.ToString() + " " + error.ToString());
                // The user sees only a generic message through the login error event, while the
                // error code goes to the log.
                Advent.Core.EventManager.instance.DispatchEvent(LoginManager.LOGIN_DISPLAY_ERROR_KEY, new LoginErrorMessageEvent("Sign in with Apple failed."));
            });
    }

    private void LoginWithStoredCredentials()
    {
        string appleIdToken = PlayerPrefs.GetString(AppleIdentiyKey, string.Empty);
        // The email is read back from the stored token's payload rather than stored on its own,
        // and an empty token skips decoding.
        var email = string.IsNullOrEmpty(appleIdToken) ? null : DecodeEmailFromIdentityToken(appleIdToken);

        // If either value is missing, a fresh Apple login replaces both through
        // ProcessAppleCredential.
        if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(appleIdToken))
        {
            Debug.LogWarning("[Apple Sign In] Stored credentials not found.");
            AttemptNewLogin();
            return;
        }

        Debug.LogWarning($"[Apple Sign In] Signing in with stored credentials.. | email: {email}");
        // The identity token is sent as the password.
        loginManager.Login(email, appleIdToken);
    }

    private string DecodeEmailFromIdentityToken(string identityToken)
    {
        // identityToken is a JWT with 3 base64 parts
        string[] parts = identityToken.Split('.');
        // A JWT has the form header.payload.signature, so index 1 is the payload; the signature is
        // not checked here.
        string payload = parts[1];
        string jsonPayload = Base64UrlDecode(payload);
        AppleIdTokenPayload data = JsonUtility.FromJson<AppleIdTokenPayload>(jsonPayload);
        return data.email;
    }

    public static string Base64UrlDecode(string base64UrlString)
    {
        // Convert base64url to standard base64 (replace '-' with '+' and '_' with '/')
        string base64 = base64UrlString.Replace('-', '+').Replace('_', '/');

        // Pad with '=' to make length a multiple of 4, as required by Base64
        // Calculate the number of padding characters needed
        switch (base64.Length % 4)
        {
            case 2:
                base64 += "==";
                break;
            case 3:
                base64 += "=";
                break;
        }

        // Convert from base64 string to byte array
        byte[] bytes = Convert.FromBase64String(base64);

        // Convert bytes to UTF-8 string
        return Encoding.UTF8.GetString(bytes);
    }

    private void AttemptLoginWithCredentials(string appleUserId)
    {
        this._appleAuthManager.GetCredentialState(
            appleUserId,
            state =>
            {
                // A state that matches none of these cases leaves the press with no further
                // action.
                switch (state)
                {
                    case CredentialState.Authorized:
                        LoginWithStoredCredentials();
                        break;
                    case CredentialState.Revoked:
                    case CredentialState.NotFound:
                        // The stale id is removed first, so if this new login also fails, the next
                        // press goes straight to a new login.
                        PlayerPrefs.DeleteKey(AppleUserIdKey);
                        AttemptNewLogin();
                        break;
                }
            },
            error =>
            {
                var authorizationErrorCode = error.GetAuthorizationErrorCode();
                Debug.LogWarning("Error while trying to get credential state " + authorizationErrorCode.ToString() + " " + error.ToString());
                Advent.Core.EventManager.instance.DispatchEvent(LoginManager.LOGIN_DISPLAY_ERROR_KEY, new LoginErrorMessageEvent("Sign in with Apple failed."));
            });
    }

    public void ProcessAppleCredential(ICredential receivedCredential)
    {
        // The null-conditional read stops a null credential from throwing before the check below.
        var userId = receivedCredential?.User;

        if (receivedCredential == null)
        {
            Debug.LogWarning("NO CREDENTIALS RECEIVED" + "\n" +
                             "Probably credential status for " + userId + "was Authorized");
            return;
        }

        IAppleIDCredential appleIdCredential = receivedCredential as IAppleIDCredential;
        IPasswordCredential passwordCredential = receivedCredential as IPasswordCredential;
        if (appleIdCredential != null)
        {
            if (loginManager != null)
            {
                // A missing email is taken to mean the user is already registered, so the
                // credential is used to log in rather than to register.
                var registrationNotComplete = false;
                var _registrationData = new UserRegistrationCredentials();

                if (appleIdCredential.FullName != null)
                {
                    _registrationData.firstName = appleIdCredential.FullName.GivenName;
                    _registrationData.lastName = appleIdCredential.FullName.FamilyName;
                    Debug.Log($"Full name: {appleIdCredential.FullName.ToLocalizedString()}");
                }

                if (!string.IsNullOrEmpty(appleIdCredential.Email))
                {
                    _registrationData.email = appleIdCredential.Email;
                }
                else
                {
                    Debug.Log("[Apple Sign In] Didn't receive email from Apple, user must already be registered.");
                    registrationNotComplete = true;
                }

                if (appleIdCredential.IdentityToken != null)
                {
                    // The token arrives as bytes and is decoded as UTF-8; it becomes the password
                    // and is stored for LoginWithStoredCredentials.
                    string identityToken = Encoding.UTF8.GetString(
                        appleIdCredential.IdentityToken,
                        0,
                        appleIdCredential.IdentityToken.Length);

                    _registrationData.password = identityToken;
                    PlayerPrefs.SetString(AppleIdentiyKey, identityToken);
                }

                _registrationData.zipCode = "";
                _registrationData.country = "";
                _registrationData.permissions = "";

                _registrationData.provider = "Apple";
                if (appleIdCredential.User != null)
                {
                    _registrationData.providerId = appleIdCredential.User;
                    Debug.Log($"Provider id: {_registrationData.providerId}");
                }

                if (registrationNotComplete)
                {
                    // The email comes from the token's own payload, because Apple did not return
                    // one in this response.
                    var email = DecodeEmailFromIdentityToken(_registrationData.password);
                    loginManager.AppleLogin(email, _registrationData.password);
                }
                else
                {
                    loginManager.RegisterWithApple(_registrationData);
                }
            }
        }
        else if (passwordCredential != null)
        {
            var message = new StringBuilder();
            message.AppendLine("USERNAME/PASSWORD RECEIVED");
            message.AppendLine("<b>Username:</b> " + passwordCredential.User);
            message.AppendLine("<b>Password:</b> " + passwordCredential.Password);
        }
    }
}
