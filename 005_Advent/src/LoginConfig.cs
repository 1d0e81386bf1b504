/*
 * Static configuration for the login flow. Three boolean switches are stored in PlayerPrefs as 0
 * or 1 under the string keys declared first, so they persist between launches; the Set methods are
 * thin wrappers over them. Each endpoint property reads the staging switch on every access and
 * returns the staging or production URL, so a change takes effect on the next read. Several
 * templates carry numbered placeholders for string.Format, while the register and anonymous-status
 * URLs end at client_id= with no placeholder.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Networking;

public class LoginConfig
{
	/// <summary>
	/// These constants double as the PlayerPrefs key names; renaming one orphans the stored value
	/// and the switch reads false again.
	/// </summary>
	public const string USES_APPLE_NATIVE_AUTH = "USES_APPLE_NATIVE_AUTH";
    public const string USES_STAGE_URLS = "USES_STAGE_URLS";
    public const string USES_TEST_SMASHUP_CONTENT_ID = "USES_TEST_SMASHUP_CONTENT_ID";

    public static bool useNativeAppleLogin
    {
        // A missing key defaults to 0, so on a fresh install every switch is off: production URLs,
        // no native Apple auth, and the non-test content id.
        get { return PlayerPrefs.GetInt(USES_APPLE_NATIVE_AUTH, 0) == 1; }
        // PlayerPrefs has no bool type, so true is stored as 1, and any stored value other than 1
        // reads back as false.
        set { PlayerPrefs.SetInt(USES_APPLE_NATIVE_AUTH, value ? 1 : 0); }
    }

    public static bool useStaging
    {
        get { return PlayerPrefs.GetInt(USES_STAGE_URLS, 0) == 1; }
        set { PlayerPrefs.SetInt(USES_STAGE_URLS, value ? 1 : 0); }
    }

    public static bool useTestSmashUp
    {
        get { return PlayerPrefs.GetInt(USES_TEST_SMASHUP_CONTENT_ID, 0) == 1; }
        set { PlayerPrefs.SetInt(USES_TEST_SMASHUP_CONTENT_ID, value ? 1 : 0); }
    }

    /// <summary>
    /// The switch is rechecked on every read; a caller that caches the returned string keeps the
    /// old environment after a switch.
    /// </summary>
    public static string LoginRequest
    {
        get
        {
            if (useStaging)
                return stageLoginRequest;
            return productionLoginRequest;
        }
    }

    public static string ThirdPartySignInRequest
    {
        get
        {
            if (useStaging)
                return stageThirdPartySignInRequest;
            return productionThirdPartySignInRequest;
        }
    }

    public static string UserIDRequest
    {
        get
        {
            if (useStaging)
                return stageUserIDRequest;
            return productionUserIDRequest;
        }
    }

    public static string GiftActivationRequest
    {
        get
        {
            if (useStaging)
                return stageGiftActivationRequest;
            return productionGiftActivationRequest;
        }
    }

    public static string AccountDeletionRequest
    {
        get
        {
            if (useStaging)
                return stageDeleteAccountRequest;
            return productionDeleteAccountRequest;
        }
    }


    public static string RegisterRequest
    {
        get
        {
            if (useStaging)
                return stageRegisterRequest;
            return productionRegisterRequest;
        }
    }
    /// <summary>
    /// Both base URLs end without a trailing slash.
    /// </summary>
    public static string Domain
    {
        get
        {
            if (useStaging)
                return stageDomain;
            return productionDomain;
        }
    }

    public static string V2Domain
    {
        get
        {
            if (useStaging)
                return stageDomainV2;
            return productionDomainV2;
        }
    }
    /// <summary>
    /// Placeholder order matters: in the user, gift-activation and delete templates the path id,
    /// when present, comes first at {0}, then oauth_token, then client_id.
    /// </summary>
    public static string stageLoginRequest = "https://stage.api.cardshop.example/simple/oauth?client_id={0}";
    public static string stageUserIDRequest = "https://stage.api.cardshop.example/simple/user?oauth_token={0}&client_id={1}";
    public static string stageThirdPartySignInRequest = "https://stage.www.cardshop.example/auth/advent/signin?provider={0}&source={1}";
    public static string stageGiftActivationRequest = "https://stage.api.cardshop.example/simple/user/{0}/gift-activations?oauth_token={1}&client_id={2}";
    public static string stageRegisterRequest = "https://stage.api.cardshop.example/simple/register?client_id=";
    public static string stageAnonymousStatusRequest = "https://stage.api.cardshop.example/simple/user/anonymous?client_id=";
    public static string stageDeleteAccountRequest = "https://stage.api.cardshop.example/simple/user/{0}?oauth_token={1}&client_id={2}";
    public static string stageDomain = "https://stage.api.cardshop.example/simple";
    public static string stageDomainV2 = "https://stage.api.cardshop.example/v2/simple";
    private const string stageAppShieldSettingsURL = "https://assets.cardshop.example/PeanutsAdvent/app-shields/cold_settings.json";
    private const string stageCreateACardURL = "https://stage.www.cardshop.example/account/session/peanuts";
    private const string stageOnlineActivationLink = "https://stage.www.cardshop.example/advent/peanuts/activate";

    public static string productionLoginRequest = "https://api.cardshop.example/simple/oauth?client_id={0}";
    public static string productionUserIDRequest = "https://api.cardshop.example/simple/user?oauth_token={0}&client_id={1}";
    public static string productionThirdPartySignInRequest = "https://www.cardshop.example/auth/advent/signin?provider={0}&source={1}";
    public static string productionGiftActivationRequest = "https://api.cardshop.example/simple/user/{0}/gift-activations?oauth_token={1}&client_id={2}";
    public static string productionRegisterRequest = "https://api.cardshop.example/simple/register?client_id=";
    public static string productionAnonymousStatusRequest = "https://api.cardshop.example/simple/user/anonymous?client_id=";
    public static string productionDeleteAccountRequest = "https://api.cardshop.example/simple/user/{0}?oauth_token={1}&client_id={2}";
    public static string productionDomain = "https://api.cardshop.example/simple";
    public static string productionDomainV2 = "https://api.cardshop.example/v2/simple";
    private const string productionAppShieldSettingsURL = "https://assets.cardshop.example/PeanutsAdvent/app-shields/settings.json";
    private const string productionCreateACardURL = "https://cardshop.example/account/session/peanuts";
    private const string productionOnlineActivationLink = "https://www.cardshop.example/advent/peanuts/activate";

    /// <summary>
    /// Opened by the update shield's button in AppShields.
    /// </summary>
    public static string desktopPurchaseLink = "https://www.cardshop.example/digital-gifts/peanuts-advent-calendar?source=ag1016";
    public static string adventLearnMoreLink = "https://www.cardshop.example/digital-gifts/peanuts-advent-calendar?source=ag1016";
    public static string adventForgotPasswordLink = "https://www.cardshop.example/myaccount/forgotpassword?source=ag1016";
    /// <summary>
    /// Custom URL scheme prefix, with no host or path after it.
    /// </summary>
    public static string deepLinkUrl = "peanutsadventcalendar://";

    public static string AppShieldSettingsURL
    {
        get { return productionAppShieldSettingsURL; }
    }
    public static string CreateACardURL
    {
        get
        {
            if (useStaging)
                return stageCreateACardURL;
            return productionCreateACardURL;
        }
    }

    public static string ActivateOnlineURL
    {
        get
        {
            if (useStaging)
                return stageOnlineActivationLink;
            return productionOnlineActivationLink;
        }
    }

    /// <summary>
    /// A public static mutable list shared by every reader; anything added at runtime affects all
    /// later checks.
    /// </summary>
    public static List<string> AcceptableGiftWords = new List<string>()
    {
        //list of words you want to accept from the url
        "Peanuts", //set of characters you want to check.
        "com.jalvovio.advent.peanuts.2025.general.products.3561073" //Content id for general products box (full smashup)
    };

    public static List<string> AcceptableRedeemWords = new List<string>()
    {
        //list of words you want to accept from the url
        "redeemed"
    };

    /// <summary>
    /// Shared value for the client_id positions in the templates above; public and assignable at
    /// runtime.
    /// </summary>
    public static string clientID = "YOUR_CLIENT_ID";

    /// <summary>
    /// Writes through the property to PlayerPrefs; PlayerPrefs.Save is not called here, so the
    /// value reaches disk when Unity next saves, as on quit.
    /// </summary>
    public static void SetEnviromentToStage(bool useStage)
    {
        useStaging = useStage;
    }

    public static void SetAuthToNative(bool useNative)
    {
        useNativeAppleLogin = useNative;
    }

    public static void SetSmashUpToTest(bool useTest)
    {
        useTestSmashUp = useTest;
    }

    /// <summary>
    /// Picks between two fixed content ids by the test switch, rereading PlayerPrefs on every
    /// access.
    /// </summary>
    public static string SmashUpContentID
    {
        get
        {
            if (useTestSmashUp)
                return "3515655";

            return "3560700";
        }
    }
}
