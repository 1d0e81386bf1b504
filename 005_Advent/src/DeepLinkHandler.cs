using System;
using System.Collections.Specialized;
using System.Web;
using UnityEngine;

// THIS HANDLES THE DEEP LINK RESPONSE FROM JANUS FOR TRADITIONAL SIGN IN (e.g. FACEBOOK DEEP LINK LOGIN)
public class DeepLinkHandler : MonoBehaviour
{
    // REFERENCE TO THE LOGIN MANAGER
    public LoginManager loginManager;

    /// <summary>
    /// Static so the last link, token and provider outlive this component and stay readable from
    /// any scene.
    /// </summary>
    public static string LastDeepLink { get; private set; }
    public static string LastToken    { get; private set; }
    public static string LastProvider { get; private set; }

    private void Awake()
    {
        // Subscribe first so links that arrive while the app is running reach the same handler as
        // the launch link.
        Application.deepLinkActivated += OnDeepLinkActivated;

        // absoluteURL holds the link that cold-started the app; an empty value means it was not
        // launched from a link.
        if (!string.IsNullOrEmpty(Application.absoluteURL))
            OnDeepLinkActivated(Application.absoluteURL);

        // Platform-specific argument handling
        string[] args = System.Environment.GetCommandLineArgs();
        // Command-line arguments are also scanned; only those starting with the configured deep
        // link prefix are treated as links.
        foreach (string arg in args)
        {
            if (arg.StartsWith(LoginConfig.deepLinkUrl))
            {
                OnDeepLinkActivated(arg);
            }
        }
    }

    private void OnDestroy()
    {
        Application.deepLinkActivated -= OnDeepLinkActivated;
    }

    private void OnDeepLinkActivated(string url)
    {
        // Only the part before '?' is logged, so the token in the query never reaches the log.
        Debug.Log("[DeepLinkHandler] Deep link: " + (url ?? string.Empty).Split('?')[0]);
        LastDeepLink = url;

        try
        {
            var uri = new Uri(url);
            NameValueCollection queryDictionary = HttpUtility.ParseQueryString(uri.Query);

            // Query parsing decodes '+' as a space, so spaces are turned back into '+' to restore
            // the token. A missing "response" throws here and ends in the catch below.
            string newToken = queryDictionary.Get("response").Replace(' ', '+');

            // if we are trying to log in on mobile and we already logged in on the browser, don't try to log in again
            if (LastToken == newToken)
            {
                Debug.LogWarning("Already processed this response. Ignoring deep link.");
                return;
            }

            // Repeats the parse done above, so LastToken equals newToken.
            LastToken = queryDictionary.Get("response").Replace(' ', '+');
            LastProvider = queryDictionary.Get("provider");


            Debug.Log("[DeepLinkHandler] Token: " + (string.IsNullOrEmpty(LastToken) ? "none" : "received"));
            Debug.Log("[DeepLinkHandler] Provider: " + LastProvider);

            // Notify UI or call API
            DeepLinkHandlerEvent.OnDeepLinkReceived?.Invoke(url, LastToken, LastProvider);

            // LOGIN USER
            if (loginManager != null)
            {
                // Runs only for a new token; a repeated token returned earlier, before the event
                // and the login.
                loginManager.LoginWithOauthToken(LastToken);
            }
        }
        catch (Exception e)
        {
            // A malformed URL or a missing "response" parameter lands here; LastDeepLink has
            // already been set by this point.
            Debug.LogError("[DeepLinkHandler] Parse error: " + e);
        }
    }
}
