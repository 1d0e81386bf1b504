/*
 * Takes deep links from Unity's deepLinkActivated event, from the launch URL and from command-line
 * arguments, reads the response token and provider from the query, raises DeepLinkHandlerEvent and
 * passes the token to the login manager. The latest link, token and provider are static, so every
 * instance shares them.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using UnityEngine;

// THIS HANDLES THE DEEP LINK RESPONSE FROM JANUS FOR TRADITIONAL SIGN IN (e.g. FACEBOOK DEEP LINK LOGIN)
public class DeepLink_Smaship : MonoBehaviour
{
    // REFERENCE TO THE LOGIN MANAGER
    public Smashup_LoginManager loginManager;

    public static string LastDeepLink { get; private set; }
    public static string LastToken    { get; private set; }
    public static string LastProvider { get; private set; }

    private void Awake()
    {
        Application.deepLinkActivated += OnDeepLinkActivated;

        if (!string.IsNullOrEmpty(Application.absoluteURL))
            OnDeepLinkActivated(Application.absoluteURL);

        // Platform-specific argument handling
        string[] args = System.Environment.GetCommandLineArgs();
        foreach (string arg in args)
        {
            // Only arguments that start with the app's scheme are handled as links.
            if (arg.StartsWith("holidayapp://"))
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
        // Only the part before '?' is logged, which keeps the token in the query out of the log.
        Debug.Log("[DeepLinkHandler] Deep link: " + (url ?? string.Empty).Split('?')[0]);
        LastDeepLink = url;

        try
        {
            var uri = new Uri(url);
            NameValueCollection queryDictionary = HttpUtility.ParseQueryString(uri.Query);

            // Query parsing turns '+' into spaces, so they are turned back to restore the token. A
            // missing response parameter gives null, and the resulting exception lands in the
            // catch below.
            LastToken = queryDictionary.Get("response").Replace(' ', '+');
            LastProvider = queryDictionary.Get("provider");

            Debug.Log("[DeepLinkHandler] Token: " + (string.IsNullOrEmpty(LastToken) ? "none" : "received"));
            Debug.Log("[DeepLinkHandler] Provider: " + LastProvider);

            // Notify UI or call API
            DeepLinkHandlerEvent.OnDeepLinkReceived?.Invoke(url, LastToken, LastProvider);

            // LOGIN USER
            if (loginManager != null)
            {
                loginManager.LoginWithOauthToken(LastToken);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("[DeepLinkHandler] Parse error: " + e);
        }
    }
}
