using System;
using UnityEngine;


/// <summary>
/// Catches sign-in links from the command line, the launch URL or the OS at runtime, and stores the
/// token from their query string.
/// </summary>
public class BootstrapDeepLinkHandler : MonoBehaviour
{
    // Stash last received link so scene can read if needed later
    // also accessible from PlayerPrefs.GetString(BootstrapDeepLinkHandler.DeepLinkTokenKey);
    public static string DeepLinkTokenKey = "DeepLinkToken";
    public static string LastDeepLink { get; private set; }
    public static string LastToken { get; private set; }
    public static string LastProvider { get; private set; }

    private void Awake()
    {
        Application.deepLinkActivated += OnDeepLinkActivated;
        string[] args = Environment.GetCommandLineArgs();

        foreach (var arg in args)
        {
            // Only the part before '?' is logged, so no token is written to the log.
            Debug.Log("[DeepLink]" + arg.Split('?')[0]);
            if (arg.StartsWith(LoginConfig.deepLinkUrl))
            {
                OnDeepLinkActivated(arg);
            }
        }

        if (!string.IsNullOrEmpty(Application.absoluteURL))
        {
            OnDeepLinkActivated(Application.absoluteURL);
        }
    }

    private void OnDestroy()
    {
        Application.deepLinkActivated -= OnDeepLinkActivated;
    }
    /// <summary>
    /// If the app is backgrounded while opening a link (e.g. OAuth from browser),
    /// the OS brings it to foreground and fires this. If the app was running, our static
    /// still knows final state. So read final state. better than Awake vs startup timing
    /// </summary>
    /// Input url 'advent://?provider=apple&response=Aatp...'
    /// <param name="url"></param>
    private void OnDeepLinkActivated(string url)
    {
        Debug.Log("[DeepLinkHandler] Deep link: " + url.Split('?')[0]);
        LastDeepLink = url;

        try
        {
            var uri = new Uri(url);
            var query = System.Web.HttpUtility.ParseQueryString(uri.Query);
            // Query parsing turns '+' into a space, so spaces are put back as '+' to restore the
            // base64 token; a missing response value throws and ends in the catch.
            LastToken = query.Get("response").Replace(' ', '+');
            LastProvider = query.Get("provider");
            Debug.Log("[DeepLinkHandler] Token received: " + !string.IsNullOrEmpty(LastToken));
            Debug.Log("[DeepLinkHandler] Provider: " + LastProvider);

            // Listeners are notified before the token is saved to PlayerPrefs.
            DeepLinkHandlerEvent.OnDeepLinkReceived?.Invoke(url, LastToken, LastProvider);

            // This key decides the splash screen's desktop route, so once saved, later launches
            // skip the update scene.
            PlayerPrefs.SetString(DeepLinkTokenKey, LastToken);
        }
        catch (Exception ex)
        {
            Debug.LogError("[DeepLinkHandler] Parse error: " + ex);
        }
    }
}
