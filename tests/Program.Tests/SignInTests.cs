/*
 * Runs the sign-in flow against the test Server inside the test engine. The login scene is built
 * with Scenes.SignIn, the test waits for its manager to enable, fills in the page's input fields,
 * then clicks submit. Results are read back from PlayerPrefs keys, raised events, each page's
 * CanvasGroup alpha, error labels, and the server's recorded requests and accounts. Other tests
 * cover splash routing, deep links at boot and while running, register checks, guest play,
 * activation codes, the environment and auth switchers, the update and maintenance shields, and
 * tab focus. Most waits use Engine.RunUntil, because server replies arrive over several frames.
 */
using System.Linq;
using Advent.Core;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class SignInTests : AppTest
    {
        /// <summary>
        /// The password is accepted by registration, unlike the weaker one refused later.
        /// </summary>
        const string Email = "sally@example.com", Password = "Passw0rd!";

        /// <summary>The sign-in scene with its sign-in page open: through the landing page's continue
        /// button (and its animation), or else straight, as its back buttons open it.</summary>
        SignInScene OpenSignIn(bool landing = false)
        {
            _ = Server;
            SignInScene s = null;
            Scene("LoginScreen", () => s = Scenes.SignIn());
            Open("LoginScreen");
            // The test fails if the manager never enables, as happens when an update or
            // maintenance shield holds it back.
            Assert.True(Engine.RunUntil(() => s.manager.enabled));
            Engine.RunFrames(2);
            if (!landing)
            {
                // Without the landing page, the sign-in page is opened directly, the way its back
                // buttons open it.
                s.ui.OpenInitialPage();
                return s;
            }
            // The landing path waits for the continue button, then for the sign-in page's
            // CanvasGroup to become interactable once its animation ends.
            Assert.True(Engine.RunUntil(() => s.continueButton.interactable));
            Click(s.continueButton);
            Assert.True(Engine.RunUntil(() => s.signIn.GetComponent<CanvasGroup>().interactable));
            return s;
        }

        static Button Submit(LoginPage page) => Get<Button>(page, "submitButton");
        static string ErrorOf(LoginPage page) => Get<TextMeshProUGUI>(Get<LoginUIErrorMessage>(page, "generalError"), "text").text;
        static string ErrorOf(LoginInput input) => Get<TextMeshProUGUI>(input, "errorText").text;
        /// <summary>
        /// A page counts as shown only at an alpha of exactly 1.
        /// </summary>
        static bool Shown(LoginPage page) => page.GetComponent<CanvasGroup>().alpha == 1;

        SignInScene SignInAs(string email, string password, bool landing = false)
        {
            var s = OpenSignIn(landing);
            s.email.InputField.text = email;
            s.password.InputField.text = password;
            // Only clicks submit; callers wait for the server's reply themselves.
            Click(Submit(s.signIn));
            return s;
        }

        [Fact]
        public void SplashSendsADeepLinkTokenStraightToSignInWhichSignsInWithIt()
        {
            var account = Server.AddAccount(Email, Password);
            // The token arrives in the launch URL, as on a cold start from a deep link.
            Application.absoluteURL = "peanutsadventcalendar://?provider=apple&response=" + Server.TokenFor(account);
            Scenes.Register();
            SceneManager.LoadScene("Bootstrap");

            Assert.True(Engine.RunUntil(() => PlayerPrefs.GetString("JANUSUserID") == account.Id));
            // Boot passes through the splash scene to the login scene, and the stored deep-link
            // token is removed once it has been used.
            Assert.Equal(new[] { "Bootstrap", "Splash", "LoginScreen" }, SceneManager.LoadHistory);
            Assert.False(PlayerPrefs.HasKey(BootstrapDeepLinkHandler.DeepLinkTokenKey));
            Assert.Equal("apple", BootstrapDeepLinkHandler.LastProvider);
        }

        [Fact]
        public void SplashGoesToSignInOnAHandheld()
        {
            SystemInfo.deviceType = DeviceType.Handheld;
            Scene("Splash", () => Make<SplashScreenManager>("Splash"));
            Open("Splash");
            // On a handheld device, the splash moves to the login scene within 2.5 s.
            Engine.Tick(2.5f);
            Assert.Equal("LoginScreen", ActiveScene);
        }

        [Fact]
        public void SignInStoresTokenAndUserIdThenWaitsBehindTheActivationPageWithoutAGift()
        {
            var account = Server.AddAccount(Email, Password);
            // Listens for both the login event and the event for going to the activation page.
            Listen("onLoginSuccessful", LoginManager.LOGIN_GO_TO_PURGATORY_KEY);
            var s = SignInAs(Email, Password, landing: true);

            Assert.True(Engine.RunUntil(() => Shown(s.activate)));
            Assert.Equal(account.Id, PlayerPrefs.GetString("JANUSUserID"));
            Assert.NotEmpty(PlayerPrefs.GetString("OauthToken"));
            Assert.Equal(Email, PlayerPrefs.GetString("LoggedInEmail"));
            // The events come in order: login first, then the move to the activation page; without
            // a gift the calendar stays locked.
            Assert.Equal(new[] { "onLoginSuccessful", "LoginPurgatory" }, Events.Select(e => e.name));
            Assert.False(AccessControl.FullCalendarExperienceUnlocked());
        }

        [Fact]
        public void WrongPasswordShowsTheErrorOnTheSignInPage()
        {
            Server.AddAccount(Email, Password);
            var s = SignInAs(Email, "Wrong1234");
            Assert.True(Engine.RunUntil(() => ErrorOf(s.signIn) != ""));
            Assert.Equal("Incorrect email or password. Please try again.", ErrorOf(s.signIn));
            // A failed sign-in stores no token and enables submit again.
            Assert.Equal("", PlayerPrefs.GetString("OauthToken"));
            Assert.True(Submit(s.signIn).interactable);
        }

        [Fact]
        public void AnEmailWithALongTopLevelDomainSignsIn()
        {
            var account = Server.AddAccount("sally@peanuts.holiday", Password);
            SignInAs("sally@peanuts.holiday", Password);
            Assert.True(Engine.RunUntil(() => PlayerPrefs.GetString("JANUSUserID") == account.Id));
        }

        [Fact]
        public void AnUnreachableServerShowsAnErrorOnTheSignInPage()
        {
            var s = OpenSignIn();
            // The server is shut down only after the scene has opened, so the page loads but the
            // sign-in request fails.
            Server.Dispose();
            s.email.InputField.text = Email;
            s.password.InputField.text = Password;
            Click(Submit(s.signIn));
            Assert.True(Engine.RunUntil(() => ErrorOf(s.signIn) != ""));
            Assert.StartsWith("Sorry, an error occurred.", ErrorOf(s.signIn));
        }

        [Fact]
        public void SignInFormRefusesAnInvalidEmailWithoutAsking()
        {
            var s = SignInAs("not-an-email", "");
            Assert.Equal("Enter a valid email", ErrorOf(s.email));
            Assert.Equal("Password is required", ErrorOf(s.password));
            // The fields are checked locally: after five frames no oauth request has been sent.
            Engine.RunFrames(5);
            Assert.Empty(Server.Requests.Where(r => r.Contains("oauth")));
        }

        LoginPage Register(SignInScene s, string email, string password, bool terms = true)
        {
            Click(s.registerButton);
            s.firstName.InputField.text = "Sally";
            s.lastName.InputField.text = "Brown";
            s.registerEmail.InputField.text = email;
            s.registerPassword.InputField.text = password;
            // The terms toggle defaults to on here; the register tests switch it off to check its
            // error.
            s.terms.Toggle.isOn = terms;
            Click(Submit(s.register));
            return s.register;
        }

        [Fact]
        public void RegisteringCreatesTheAccountAndSignsIn()
        {
            var s = OpenSignIn();
            Register(s, Email, Password);
            // The stored user id matches the single account the server created, with the names
            // typed in.
            Assert.True(Engine.RunUntil(() => PlayerPrefs.GetString("JANUSUserID") != ""));
            var account = Server.Accounts.Single();
            Assert.Equal((Email, "Sally", "Brown"), (account.Email, account.FirstName, account.LastName));
            Assert.Equal(account.Id, PlayerPrefs.GetString("JANUSUserID"));
        }

        [Fact]
        public void RegisteringShowsFieldErrorsForAWeakPasswordABadEmailAndMissingTerms()
        {
            var s = OpenSignIn();
            Register(s, Email, "password1");
            Assert.True(Engine.RunUntil(() => ErrorOf(s.registerPassword) != ""));
            // The password has no uppercase letter or symbol, and the server's reply shows under
            // the password field.
            Assert.StartsWith("Password must be at least 8 characters", ErrorOf(s.registerPassword));

            Click(Submit(s.register));
            // An address with no dot after the @ is refused by the server's check, and no account
            // is created.
            s.registerEmail.InputField.text = "sally@nowhere";
            s.registerPassword.InputField.text = Password;
            Click(Submit(s.register));
            Assert.True(Engine.RunUntil(() => ErrorOf(s.registerEmail) != ""));
            Assert.Equal("Please enter a valid email address.", ErrorOf(s.registerEmail));
            Assert.Empty(Server.Accounts);

            s.terms.Toggle.isOn = false;
            Click(Submit(s.register));
            // With terms unchecked, the error appears at once, without waiting for a reply.
            Assert.True(Get<LoginUIErrorMessage>(s.terms, "errorMessage").gameObject.activeSelf);
        }

        [Fact]
        public void AnExistingAccountCannotRegisterAgain()
        {
            Server.AddAccount(Email, Password);
            var s = OpenSignIn();
            Register(s, Email, Password);
            Assert.True(Engine.RunUntil(() => ErrorOf(s.register) != ""));
            // Registering an email that already has an account shows the server's message at the
            // top of the page.
            Assert.Equal("There is already a membership registered with this email address.", ErrorOf(s.register));
        }

        [Fact]
        public void TheFreeAccountHasNoPasswordAndIsRefusedBeforeAnyRequest()
        {
            var s = OpenSignIn();
            Click(s.registerButton);
            Click(s.freeAccountButton);
            // The free-account button has no password to send, so it stops with a field error
            // before any register request.
            Assert.True(Engine.RunUntil(() => ErrorOf(s.registerPassword) != ""));
            Assert.Empty(Server.Requests.Where(r => r.Contains("register")));
        }

        [Fact]
        public void GuestPlayOnMobileGoesToTheMainScene()
        {
            Hooks();
            // Guest play is offered only on handheld devices, so the device type is set before the
            // scene opens.
            SystemInfo.deviceType = DeviceType.Handheld;
            Listen("onAnonUserEntered");
            var s = OpenSignIn();
            Assert.True(s.guestButton.gameObject.activeSelf);
            Click(s.guestButton);
            Assert.True(ArriveAt(SceneNavigator.mainScene.sceneName));
            // Playing as a guest stores AnonUser as 1 and raises the guest event once.
            Assert.Equal(1, PlayerPrefs.GetInt("AnonUser"));
            Assert.Single(Events);
        }

        [Fact]
        public void AnUnlockedDeviceSkipsSignInForTheMainScene()
        {
            Hooks();
            // An unlocked device goes straight from the login scene to the main scene.
            AccessControl.SetFullCalendarExperienceUnlock();
            _ = Server;
            Scene("LoginScreen", () => Scenes.SignIn());
            Open("LoginScreen");
            Assert.True(ArriveAt(SceneNavigator.mainScene.sceneName));
        }

        [Fact]
        public void GuestPlayIsOnlyOfferedOnMobile()
        {
            var s = OpenSignIn();
            // Without a handheld device type, the guest button stays hidden.
            Assert.False(s.guestButton.gameObject.activeSelf);
        }

        [Fact]
        public void AStoredTokenOpensTheActivationPageAndCheckingAgainFindsNoGift()
        {
            var account = Server.AddAccount(Email, Password);
            // A stored token and user id make the scene open on the activation page without
            // signing in again.
            PlayerPrefs.SetString("OauthToken", Server.TokenFor(account));
            PlayerPrefs.SetString("JANUSUserID", account.Id);
            _ = Server;
            SignInScene s = null;
            Scene("LoginScreen", () => s = Scenes.SignIn());
            Open("LoginScreen");
            Assert.True(Engine.RunUntil(() => Shown(s.activate)));

            Click(s.checkAgainButton);
            Assert.True(Engine.RunUntil(() => ErrorOf(s.activate) != ""));
            // Checking again still finds no gift, so the calendar stays locked.
            Assert.StartsWith("We have no record of a Snowdrift Advent Calendar", ErrorOf(s.activate));
            Assert.False(AccessControl.FullCalendarExperienceUnlocked());
        }

        [Fact]
        public void AGiftCodeIsRefusedAndTheCalendarStaysLocked()
        {
            Server.AddAccount(Email, Password);
            var s = SignInAs(Email, Password);
            Assert.True(Engine.RunUntil(() => Shown(s.activate)));
            s.code.InputField.text = "DG12345678-1234-1234-1234-123456789012";
            Click(Submit(s.activate));
            Assert.True(Engine.RunUntil(() => ErrorOf(s.activate) != ""));
            Assert.Equal("Sorry, the code you entered is not valid. Please try a different activation code.", ErrorOf(s.activate));
            // The code is sent as a PUT to the user endpoint, and the refusal keeps the calendar
            // locked.
            Assert.Contains(Server.Requests, r => r.StartsWith("PUT /simple/user/"));
            Assert.False(AccessControl.FullCalendarExperienceUnlocked());
        }

        [Fact]
        public void LoggingOutFromTheActivationPageGoesBackToSignIn()
        {
            Server.AddAccount(Email, Password);
            var s = SignInAs(Email, Password);
            Assert.True(Engine.RunUntil(() => Shown(s.activate)));
            // Logging out from the activation page clears the token and brings back the sign-in
            // page.
            s.ui.LogoutFromPurgatory();
            Assert.True(Shown(s.signIn));
            Assert.False(Shown(s.activate));
            Assert.Equal("", PlayerPrefs.GetString("OauthToken"));
        }

        [Fact]
        public void EnvironmentAndAuthSwitchersStoreTheirChoice()
        {
            var env = Make<EnviromentSwitcher>("Environment");
            var dropdown = Make<TMP_Dropdown>("Dropdown");
            dropdown.AddOptions(new System.Collections.Generic.List<string> { "Stage", "Production" });
            dropdown.value = 0;
            // Each switcher reads the dropdown value: 0 picks staging, whose login URL uses the
            // stage host, and turns native Apple sign-in off; 1 picks production and turns it on.
            env.OnDropdownChanged(dropdown);
            Assert.True(LoginConfig.useStaging);
            Assert.StartsWith("https://stage.api.", LoginConfig.LoginRequest);
            Make<AuthSwitcher>("Auth").OnDropdownChanged(dropdown);
            Assert.False(LoginConfig.useNativeAppleLogin);
            dropdown.value = 1;
            env.OnDropdownChanged(dropdown);
            Make<AuthSwitcher>("Auth").OnDropdownChanged(dropdown);
            Assert.False(LoginConfig.useStaging);
            Assert.True(LoginConfig.useNativeAppleLogin);
        }

        [Fact]
        public void AppleSignInIsUnavailableHereSoTheButtonOpensTheWebSignIn()
        {
            // Native Apple sign-in is switched on, but the engine platform doesn't support it, so
            // a warning is logged and the web sign-in URL is opened instead.
            LoginConfig.useNativeAppleLogin = true;
            var s = OpenSignIn();
            Click(s.appleButton);
            Assert.Equal("https://www.cardshop.example/auth/advent/signin?provider=Apple&source=YOUR_CLIENT_ID", Engine.OpenedUrls.Single());
            Assert.Contains("Warning: [Apple Sign In] Unsupported platform.", Engine.Log);
        }

        [Fact]
        public void ARuntimeDeepLinkSignsInAndShowsItsStatus()
        {
            var account = Server.AddAccount(Email, Password);
            var s = OpenSignIn();
            var handler = Make<DeepLinkHandler>("Deep Link Handler");
            handler.loginManager = s.manager;
            // One frame lets the handler start before a link is opened.
            Engine.RunFrames(1);
            Application.OpenDeepLink("peanutsadventcalendar://?provider=apple&response=" + Server.TokenFor(account));
            Assert.True(Engine.RunUntil(() => PlayerPrefs.GetString("JANUSUserID") == account.Id));
            Assert.StartsWith("Status: Login Complete!", s.status.text);
            // The status text starts with the completion line and ends with the provider line.
            Assert.EndsWith("Provider: apple", s.status.text);
        }

        [Fact]
        public void TheDeepLinkStatusKeepsTheTokenOffScreen()
        {
            var s = OpenSignIn();
            Make<DeepLinkHandler>("Deep Link Handler").loginManager = s.manager;
            Engine.RunFrames(1);
            string token = Server.TokenFor(Server.AddAccount(Email, Password));
            Application.OpenDeepLink("peanutsadventcalendar://?provider=apple&response=" + token);
            Assert.True(Engine.RunUntil(() => s.status.text.StartsWith("Status: Login Complete!")));
            // The token must not appear anywhere in the status text shown on screen.
            Assert.DoesNotContain(token, s.status.text);
        }

        [Fact]
        public void AppShieldsHoldSignInBackWhenTheAppIsTooOld()
        {
            // With a minimum desktop version of 2.0.0, the update shield appears, the manager
            // stays disabled and the maintenance shield stays hidden.
            Server.MinimumDesktopVersion = "2.0.0";
            _ = Server;
            SignInScene s = null;
            Scene("LoginScreen", () => s = Scenes.SignIn());
            Open("LoginScreen");
            Assert.True(Engine.RunUntil(() => s.updateShield.activeSelf));
            Assert.False(s.manager.enabled);
            Assert.False(s.maintenanceShield.activeSelf);
            Click(s.updateShield.GetComponentInChildren<Button>());
            // The shield's button opens the desktop purchase link.
            Assert.Equal(LoginConfig.desktopPurchaseLink, Engine.OpenedUrls.Single());
        }

        [Fact]
        public void AppShieldsLetSignInThroughWithoutAMinimumVersion()
        {
            Server.MinimumDesktopVersion = "";
            // With an empty minimum version, no shield holds sign-in back, so OpenSignIn's own
            // waits pass.
            OpenSignIn();
        }

        [Fact]
        public void AppShieldsShowMaintenance()
        {
            // Maintenance shows its shield and keeps the manager disabled.
            Server.Maintenance = true;
            _ = Server;
            SignInScene s = null;
            Scene("LoginScreen", () => s = Scenes.SignIn());
            Open("LoginScreen");
            Assert.True(Engine.RunUntil(() => s.maintenanceShield.activeSelf));
            Assert.False(s.manager.enabled);
        }

        [Fact]
        public void TabMovesThroughTheFieldsAndPasswordCanBeShown()
        {
            var s = OpenSignIn();
            Input.Press(KeyCode.Tab);
            Engine.RunFrames(1);
            // Tab moves focus to the email field first.
            Assert.Same(s.email.InputField.gameObject, UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject);
            var toggle = s.password.GetComponentInChildren<PasswordToggle>();
            Assert.Equal(TMP_InputField.ContentType.Password, s.password.InputField.contentType);
            toggle.TogglePasswordVisibility();
            // The password toggle switches the field's content type from Password to Standard.
            Assert.Equal(TMP_InputField.ContentType.Standard, s.password.InputField.contentType);
        }
    }
}
