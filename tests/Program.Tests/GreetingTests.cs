/*
 * Exercises the video-greeting scene from choosing a recipient through preview, sending, sharing
 * and sign-in. The constructor registers a "SmashUp" scene that holds the local server, a login
 * manager, a login UI with its pages, and a SmashUpAPI wired to a media player. It also builds two
 * SmashupUIManager panels, desktop and mobile, whose public fields are filled by type through
 * reflection. Helpers open the scene and wait for the name menu, put a signed-in account's token
 * and id into PlayerPrefs, and pick a recipient. The tests read the results from the panel's
 * objects, the media player, PlayerPrefs, the clipboard and the server's outbox.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Advent.Core;
using RenderHeads.Media.AVProVideo;
using RenderHeads.Media.AVProVideo.Demos;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>The video-greeting maker: pick a recipient, preview, add a message, send or share.</summary>
    public class GreetingTests : AppTest
    {
        /// <summary>
        /// These fields are filled when the scene is built and read by the tests. ui is the desktop
        /// panel.
        /// </summary>
        SmashUpAPI api;
        SmashupUIManager ui;
        MediaPlayer player;
        Smashup_LoginManager login;

        /// <summary>The video-greeting scene, as it holds the desktop and mobile panels and its sign-in.</summary>
        public GreetingTests()
        {
            // The setup is stored under the name "SmashUp", which Open and PlayGame use later to
            // build the scene.
            Scene("SmashUp", () =>
            {
                // Server is read and the result discarded; only the effect of reading it matters
                // here.
                _ = Server;
                login = Make<Smashup_LoginManager>("Login Manager");
                login.loginStatus = Make<TextMeshProUGUI>("Login Status").gameObject;
                var loginUI = Make<LoginUIManager_smashups>("Login UI");
                loginUI.gameObject.AddComponent<RectTransform>();
                // Each login page field is set by name with Set. Every one of them gets a
                // HavingTroublePage made by Scenes.Page.
                foreach (string f in new[] { "signOnPageDesktop", "registerPageDesktop", "registerPageMobile", "activationPageDesktop", "havingTroublePage" })
                    Set(loginUI, f, Scenes.Page<HavingTroublePage>(f, loginUI, null));
                foreach (string f in new[] { "settingsButton", "helpButton" }) Set(loginUI, f, Make<CanvasGroup>(f, loginUI));

                api = Make<SmashUpAPI>("SmashUp API");
                api.mediaObject = Make<RectTransform>("Media").gameObject;
                api.mediaPlayer = player = Make<MediaPlayer>("Media Player", api.mediaObject.transform);
                api.mediaPlayerUI = Make<MediaPlayerUI>("Player UI", api.mediaObject.transform);
                api.BackButton = Make<Button>("Back").gameObject;
                api.ExitButton = Make<Button>("Exit").gameObject;
                api.subtitleObj = Make<RectTransform>("Subtitles").gameObject;
                // The desktop and mobile panels are built the same way. Their fields are set by
                // reflection, and the dropdown field names end in "Desktop" and "Mobile", unlike
                // the panel suffixes "Desk" and "Mobile", so the name is picked separately.
                foreach (string kind in new[] { "Desk", "Mobile" })
                {
                    var panel = Panel(kind, loginUI);
                    typeof(SmashUpAPI).GetField("SelectionPanel_" + kind).SetValue(api, panel);
                    typeof(SmashUpAPI).GetField(kind == "Desk" ? "DropdownMenu_Desktop" : "DropdownMenu_Mobile").SetValue(api, panel.DropdownMenu);
                }
                // Every test drives the desktop panel.
                ui = api.SelectionPanel_Desk;
            });
        }

        /// <summary>
        /// RunUntil returns false if the name menu never appears, so the assertion fails the test
        /// rather than letting it run against a scene that never loaded.
        /// </summary>
        void GreetingScene()
        {
            Open("SmashUp");
            Assert.True(Engine.RunUntil(() => ui.NameSelectionMenu.activeSelf));
        }

        /// <summary>
        /// Walks every public instance field and makes a child object named after the field for
        /// each supported type: GameObject, Button, TMP_Text, TMP_Dropdown, LoginInput and
        /// LoginPage. Fields of any other type keep their default.
        /// </summary>
        static SmashupUIManager Panel(string name, LoginUIManager_smashups loginUI)
        {
            var panel = Make<SmashupUIManager>(name);
            panel.gameObject.AddComponent<RectTransform>();
            foreach (FieldInfo f in typeof(SmashupUIManager).GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                object value = f.FieldType == typeof(GameObject) ? Make<RectTransform>(f.Name, panel).gameObject
                    : f.FieldType == typeof(Button) ? Make<Button>(f.Name, panel)
                    : f.FieldType == typeof(TMP_Text) ? Make<TextMeshProUGUI>(f.Name, panel)
                    : f.FieldType == typeof(TMP_Dropdown) ? Make<TMP_Dropdown>(f.Name, panel)
                    : f.FieldType == typeof(LoginInput) ? Scenes.Input(f.Name, panel)
                    : f.FieldType == typeof(LoginPage) ? Scenes.Page<HavingTroublePage>(f.Name, panel, null)
                    : (object)null;
                // A null value marks an unsupported field type, so that field is left untouched.
                if (value != null) f.SetValue(panel, value);
            }
            panel.LoginUI = loginUI;
            return panel;
        }

        /// <summary>
        /// Adds the account to the local server. When purchased is true, it also adds a purchase
        /// record. The OAuth token and user id are then stored in PlayerPrefs, where the scene
        /// finds a signed-in user.
        /// </summary>
        LocalServer.Account SignedIn(bool purchased = true)
        {
            var account = Server.AddAccount("sally@example.com", "Passw0rd!");
            if (purchased) account.Purchases.Add(new System.Collections.Generic.Dictionary<string, string> { ["product_number"] = "3561073" });
            PlayerPrefs.SetString("OauthToken", Server.TokenFor(account));
            PlayerPrefs.SetString("JANUSUserID", account.Id);
            return account;
        }

        /// <summary>Picks a recipient name and goes on to the message page.</summary>
        void ChooseName(int option)
        {
            // Option 0 is the "Select a recipient" prompt, so 1 picks Charlie, 2 Lucy and 3 Linus.
            ui.DropdownMenu.value = option;
            ui.OnPersonalMessageButtonPressed();
            Assert.True(Engine.RunUntil(() => ui.PersonalMessageMenu.activeSelf));
        }

        [Fact]
        public void TheCatalogAndItsNamesLoadIntoTheDropdown()
        {
            GreetingScene();
            // The catalog adds its names after the prompt option, and the title carries the live
            // content id.
            Assert.Equal(new[] { "Select a recipient", "Charlie", "Lucy", "Linus" }, ui.DropdownMenu.options.Select(o => o.text));
            Assert.Equal("Holiday Greeting 3560700", api.SmashTitle);
            Assert.False(api.SelectionPanel_Mobile.gameObject.activeSelf);
        }

        [Fact]
        public void PreviewNeedsANameThenPlaysTheGreetingWithItsCaptionsConvertedToSrt()
        {
            GreetingScene();
            // Previewing with only the prompt selected shows the name error. Choosing Lucy (option
            // 2) hides the error again before the next preview.
            ui.OnPreview();
            Assert.True(ui.NameSelectionError.activeSelf);

            ui.DropdownMenu.value = 2;
            Assert.False(ui.NameSelectionError.activeSelf);
            ui.OnPreview();
            // The preview button reads "Loading..." while the media opens and returns to "Preview"
            // once it plays.
            Assert.Equal("Loading...", ui.NameSelectionPreviewButtonText.text);
            Assert.True(Engine.RunUntil(() => player.IsPlaying));
            Assert.Equal("https://playlist.smashup.example/media/n1/master.m3u8", player.MediaPath.Path);
            Assert.Equal("english.srt", player.SubtitlesPath.Path);
            // The captions are written to english.srt in persistentDataPath and parsed back. The
            // first caption runs from 0.5 s to 3 s and carries the chosen name.
            string srt = File.ReadAllText(Path.Combine(Application.persistentDataPath, "english.srt"));
            var captions = (SubtitltesTool.SubtitlePart[])new SubtitltesTool.SRTParser().ParseString(srt);
            Assert.Equal((0.5f, 3f, "Merry Christmas, Lucy!"), (captions[0].StartTime, captions[0].EndTime, captions[0].Text));
            Assert.Equal("Preview", ui.NameSelectionPreviewButtonText.text);

            // Finishing playback hides the media object, shows the panel again and closes the
            // player.
            player.Finish();
            Assert.False(api.mediaObject.activeSelf);
            Assert.True(ui.gameObject.activeSelf);
            Assert.False(player.IsOpen);
        }

        [Fact]
        public void ASignedInBuyerSendsTheGreetingByEmailAndBySms()
        {
            // This test enters through PlayGame, not Open, and still waits for the name menu
            // before choosing Charlie.
            SignedIn();
            Assert.True(PlayGame("SmashUp"));
            Assert.True(Engine.RunUntil(() => ui.NameSelectionMenu.activeSelf));
            ChooseName(1);
            ui.PersonalMessageInputField.InputField.text = "Have a cozy one!";
            ui.OnSendOrShareButtonPressed();
            ui.OnEmailTextButtonPressed();
            ui.NameInputField.InputField.text = "Peppermint Patty";
            ui.EmailTextInputField.InputField.text = "patty@example.com";
            // The email path ends on the confirmation menu. The server's single outbox entry holds
            // a mailto: recipient and the personal message.
            ui.OnSendButtonPressed();
            Assert.True(Engine.RunUntil(() => ui.ConfirmEmailMenu.activeSelf));
            Assert.Equal("Sent to: Peppermint Patty at patty@example.com", ui.FinalEmailText.text);
            var sent = Server.Outbox.Single();
            Assert.Contains("mailto:patty@example.com", sent["recipients"]);
            Assert.Contains("Have a cozy one!", sent["personalizations"]);

            // After going back, the same field is given a ten-digit phone number. It is sent as an
            // SMS: "5551234567" becomes "smsviaserver:+15551234567", and the delivery method is
            // "smsviaserver".
            ui.OnBackButton();
            ui.EmailTextInputField.InputField.text = "5551234567";
            ui.OnSendButtonPressed();
            Assert.True(Engine.RunUntil(() => Server.Outbox.Count == 2));
            Assert.Contains("smsviaserver:+15551234567", Server.Outbox[1]["recipients"]);
            Assert.Equal("smsviaserver", Server.Outbox[1]["delivery_method"]);
        }

        [Fact]
        public void BackFromTheSentConfirmationShowsTheEmailForm()
        {
            SignedIn();
            GreetingScene();
            ChooseName(1);
            ui.OnSendOrShareButtonPressed();
            ui.OnEmailTextButtonPressed();
            ui.NameInputField.InputField.text = "Patty";
            ui.EmailTextInputField.InputField.text = "patty@example.com";
            ui.OnSendButtonPressed();
            Assert.True(Engine.RunUntil(() => ui.ConfirmEmailMenu.activeSelf));
            // Back from the confirmation returns to the email form, with both InputMenus and
            // EmailTextMenu active.
            ui.OnBackButton();
            Assert.True(ui.InputMenus.activeSelf && ui.EmailTextMenu.activeSelf);
        }

        [Fact]
        public void SendingNeedsAPurchaseAndAValidRecipient()
        {
            // The account has no purchase. "patty" is rejected at once for lacking a valid
            // address. The valid address then fails with the purchase error, and nothing reaches
            // the outbox.
            SignedIn(purchased: false);
            GreetingScene();
            ChooseName(1);
            ui.OnSendOrShareButtonPressed();
            ui.NameInputField.InputField.text = "Patty";
            ui.EmailTextInputField.InputField.text = "patty";
            ui.OnSendEmailOnlyButton();
            Assert.Equal("Please enter a recipient email", Get<TextMeshProUGUI>(ui.EmailTextInputField, "errorText").text);

            ui.EmailTextInputField.InputField.text = "patty@example.com";
            ui.OnSendEmailOnlyButton();
            Assert.True(Engine.RunUntil(() => Get<TextMeshProUGUI>(ui.EmailTextInputField, "errorText").text == "Send requires a purchase"));
            Assert.Empty(Server.Outbox);
        }

        [Fact]
        public void CopyingTheLinkPutsThePickupUrlOnTheClipboardAndMarksTheCardSent()
        {
            var account = SignedIn();
            GreetingScene();
            // Linus is chosen. The copied pickup URL is the account id followed by "-1", and the
            // outbox records the card as sent with a copy: recipient.
            ChooseName(3);
            ui.OnSendOrShareButtonPressed();
            ui.OnCopyLinkButtonPressed();
            Assert.True(Engine.RunUntil(() => ui.ConfirmLinkMenu.activeSelf));
            Assert.Equal("https://www.cardshop.example/pickup/" + account.Id + "-1", GUIUtility.systemCopyBuffer);
            Assert.Equal("sent", Server.Outbox.Single()["send_status"]);
            Assert.Contains("copy:Nobdy@email.com", Server.Outbox.Single()["recipients"]);
        }

        [Fact]
        public void SendingWhileSignedOutAsksToRegisterAndSigningInContinues()
        {
            // The account exists but no token is stored, so Send or Share shows the login panel
            // instead of the input menus. Signing in moves on to the send-or-share menu and stores
            // the user id.
            var account = Server.AddAccount("sally@example.com", "Passw0rd!");
            GreetingScene();
            ChooseName(1);
            ui.OnSendOrShareButtonPressed();
            Assert.True(ui.LoginPanel.activeSelf);
            Assert.False(ui.InputMenus.activeSelf);

            login.Login("sally@example.com", "Passw0rd!");
            Assert.True(Engine.RunUntil(() => ui.SendOrShareMenu.activeSelf));
            Assert.False(ui.LoginPanel.activeSelf);
            Assert.Equal(account.Id, PlayerPrefs.GetString("JANUSUserID"));
        }

        [Fact]
        public void AHolidayAppLinkSignsInTheGreetingMaker()
        {
            var account = Server.AddAccount("sally@example.com", "Passw0rd!");
            GreetingScene();
            // The deep-link handler is made after the scene is open and pointed at its login
            // manager. The link passes the account's token as the response.
            Make<DeepLink_Smaship>("Deep Link").loginManager = login;
            Application.OpenDeepLink("holidayapp://signin?provider=apple&response=" + Server.TokenFor(account));
            Assert.True(Engine.RunUntil(() => PlayerPrefs.GetString("JANUSUserID") == account.Id));
        }

        [Fact]
        public void TheSwitcherPicksTheTestOrLiveGreeting()
        {
            // This test needs no scene: only the dropdown and the switcher. Option 1 ("Test") sets
            // content id 3515655 and option 0 ("Live") sets 3560700.
            var dropdown = Make<TMP_Dropdown>("Content");
            dropdown.AddOptions(new System.Collections.Generic.List<string> { "Live", "Test" });
            var switcher = Make<SmashUpSwitcher>("Switcher");
            dropdown.value = 1;
            switcher.OnDropdownChanged(dropdown);
            Assert.Equal("3515655", LoginConfig.SmashUpContentID);
            dropdown.value = 0;
            switcher.OnDropdownChanged(dropdown);
            Assert.Equal("3560700", LoginConfig.SmashUpContentID);
        }
    }
}
