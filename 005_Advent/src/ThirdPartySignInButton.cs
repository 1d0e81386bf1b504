/*
 * Opens a browser sign-in page for the chosen provider on click, filling LoginConfig's request
 * template with the provider and client id. Apple, when native login is enabled on a supported
 * platform, gets no listener here.
 */
using AppleAuth;
using UnityEngine;
using UnityEngine.UI;

public class ThirdPartySignInButton : MonoBehaviour
{
    [SerializeField] private SignInProvider provider;
    [SerializeField] private Button loginButton; 
    
    void Awake()
    {
        if (AppleAuthManager.IsCurrentPlatformSupported && provider == SignInProvider.Apple && LoginConfig.useNativeAppleLogin)
        {
            return;
        }
        loginButton.onClick.AddListener(OpenLoginPage);
    }

    void OpenLoginPage()
    {
        string loginUrl = string.Format(LoginConfig.ThirdPartySignInRequest, provider, LoginConfig.clientID);

        Debug.Log("[LoginButton] Opening: " + loginUrl);
        Application.OpenURL(loginUrl);
    }
}
