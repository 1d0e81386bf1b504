/*
 * Tests the account parts of the settings screens: deleting the account through a modal, the
 * logout button, the audio on/off switch driven by the music and SFX sliders, the highlighting of
 * settings tabs, and the reset-calendar button. Each scene piece is made with Make and has its
 * private fields filled by Set. The fields kept on the class let a test drive the deletion modal's
 * controls after DeletionModal has built it. SignedIn puts a registered server account into the
 * PlayerPrefs keys that mark a user as signed in.
 */
using System.Linq;
using Advent.Core;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class AccountTests : AppTest
    {
        /// <summary>
        /// Parts of the deletion modal, assigned inside DeletionModal and read by the deletion
        /// tests after it returns.
        /// </summary>
        AccountDeletion deletion;
        Button delete, cancel, okay;
        TMP_InputField email;
        GameObject success, failure;

        /// <summary>The settings menu (shown) and the account-deletion modal opened from it.</summary>
        void DeletionModal()
        {
            Hooks();
            // All parts are made and wired inside one Engine.Build call, and the tests then reach
            // them through the fields assigned here.
            Engine.Build(() =>
            {
                var manager = Make<SettingsManager>("SettingsManager");
                manager.overlay = Make<Image>("Overlay", manager).gameObject;
                manager.desktopSettingsMenu = Engine.MakePrefab("Settings Menu");
                manager.logoutModal = Make<ConfirmModal>("Logout Modal", manager);
                deletion = Make<AccountDeletion>("Delete Modal");
                Set(deletion, "deleteButton", delete = Make<Button>("Delete", deletion));
                Set(deletion, "cancelButton", cancel = Make<Button>("Cancel", deletion));
                Set(deletion, "okayButton", okay = Make<Button>("Okay", deletion));
                Set(deletion, "emailField", email = Make<TMP_InputField>("Email", deletion));
                Set(deletion, "emailInputParent", Make<RectTransform>("Email Parent", deletion).gameObject);
                Set(deletion, "successText", success = Make<RectTransform>("Success", deletion).gameObject);
                Set(deletion, "failureText", failure = Make<RectTransform>("Failure", deletion).gameObject);
                // Success, failure and Okay start hidden, so a test can wait for whichever becomes
                // active as the outcome of the deletion request.
                success.SetActive(false);
                failure.SetActive(false);
                okay.gameObject.SetActive(false);
            });
            // The settings menu is shown and one frame is run, so the modal is in place before any
            // test input.
            SettingsManager.instance.ShowSettingsMenu();
            Engine.RunFrames(1);
        }

        /// <summary>
        /// Registers an account on the local server and writes its token, ID and email to
        /// PlayerPrefs as the signed-in state. A token such as "stale-token" is stored in place of
        /// the server's real token, and the refused-deletion test relies on it to get a failure
        /// while the account stays on the server.
        /// </summary>
        LocalServer.Account SignedIn(string token = null)
        {
            var account = Server.AddAccount("sally@example.com", "Passw0rd!");
            PlayerPrefs.SetString("OauthToken", token ?? Server.TokenFor(account));
            PlayerPrefs.SetString("JANUSUserID", account.Id);
            PlayerPrefs.SetString("LoggedInEmail", account.Email);
            return account;
        }

        [Fact]
        public void DeletingTheAccountNeedsItsEmailThenClearsEverythingButTheWindowSizeAndGoesToSignIn()
        {
            SignedIn();
            // A 1600x900 window size is stored first, because the deletion must leave these keys
            // alone while clearing the account keys.
            PlayerPrefs.SetInt("Windowed_size_width", 1600);
            PlayerPrefs.SetInt("Windowed_size_height", 900);
            DeletionModal();
            // The Delete button is enabled only after the typed email matches the signed-in
            // account; a different address leaves it off.
            email.text = "someone@else.com";
            email.EndEdit();
            Assert.False(delete.interactable);
            email.text = "sally@example.com";
            email.EndEdit();
            Assert.True(delete.interactable);

            Click(delete);
            // Assert.True around RunUntil fails the test if the success text never appears. The
            // server must then hold no accounts, and the app must reach LoginScreen.
            Assert.True(Engine.RunUntil(() => success.activeSelf));
            Assert.Empty(Server.Accounts);
            Assert.True(ArriveAt("LoginScreen"));
            // Unity's == on a destroyed object returns true against null, so this asserts that the
            // modal was destroyed, not merely hidden.
            Assert.True(deletion == null);
            Assert.False(SettingsManager.instance.overlay.activeSelf);
            Assert.Equal(1600, PlayerPrefs.GetInt("Windowed_size_width"));
            Assert.Equal("", PlayerPrefs.GetString("LoggedInEmail"));
            Assert.Equal("", PlayerPrefs.GetString("OauthToken"));
        }

        [Fact]
        public void ARefusedDeletionShowsTheFailureAndOkayCloses()
        {
            // The stale token makes the server refuse the request, so the failure text and the
            // Okay button appear and the account is still there.
            SignedIn("stale-token");
            DeletionModal();
            Click(delete);
            Assert.True(Engine.RunUntil(() => failure.activeSelf));
            Assert.Single(Server.Accounts);
            Assert.True(okay.gameObject.activeSelf);
            Click(okay);
            Engine.RunFrames(1);
            Assert.True(deletion == null);
        }

        [Fact]
        public void DeletionIsOffWhenNotSignedInAndCancelCloses()
        {
            // No SignedIn call is made here, so Delete stays disabled even though no email has
            // been typed.
            DeletionModal();
            Assert.False(delete.interactable);
            Click(cancel);
            Engine.RunFrames(1);
            Assert.True(deletion == null);
        }

        [Fact]
        public void TheLogoutButtonLogsOutAndGoesToSignIn()
        {
            Hooks();
            SignedIn();
            AccessControl.SetFullCalendarExperienceUnlock();
            Open(SceneNavigator.mainScene.sceneName);
            // logout is called directly instead of clicking the button. It must clear the unlock
            // flag set above and the user ID, and then go to LoginScreen.
            Make<PeanutsLogoutButton>("Logout").logout();
            Assert.True(ArriveAt("LoginScreen"));
            Assert.False(AccessControl.FullCalendarExperienceUnlocked());
            Assert.Equal("", PlayerPrefs.GetString("JANUSUserID"));
        }

        /// <summary>
        /// Builds a ToggleSwitch whose fill is 100 wide and whose handle is 40 wide. The handle's
        /// on position of 60 asserted later matches the fill width minus the handle width, and its
        /// off position is 0.
        /// </summary>
        static ToggleSwitch Switch(Component parent)
        {
            var toggle = Make<ToggleSwitch>("Audio Switch", parent);
            var fill = Make<Image>("Fill", toggle);
            fill.rectTransform.sizeDelta = new Vector2(100, 40);
            Set(toggle, "fillImage", fill);
            var handle = Make<Image>("Handle", fill);
            handle.rectTransform.sizeDelta = new Vector2(40, 40);
            Set(toggle, "handleImage", handle.gameObject);
            Set(toggle, "offText", Make<TextMeshProUGUI>("Off", toggle));
            Set(toggle, "onText", Make<TextMeshProUGUI>("On", toggle));
            return toggle;
        }

        [Fact]
        public void TheAudioSwitchFollowsTheVolumeSlidersAndAnimatesWhenToggled()
        {
            PeanutsSettingsHelper helper = null;
            Slider music = null, sfx = null;
            ToggleSwitch audio = null;
            Engine.Build(() =>
            {
                helper = Make<PeanutsSettingsHelper>("Sound Settings");
                Set(helper, "musicSlider", music = Make<Slider>("Music", helper));
                Set(helper, "sfxSlider", sfx = Make<Slider>("SFX", helper));
                Set(helper, "audioSwitch", audio = Switch(helper));
            });
            // Music raised to 0.5 turns the switch on within one frame: the On text is fully
            // opaque and the handle sits at x 60.
            music.value = 0.5f;
            Engine.RunFrames(1);
            var on = Get<TextMeshProUGUI>(audio, "onText");
            Assert.Equal(1f, on.alpha);
            Assert.Equal(60f, audio.transform.Find("Fill/Handle").GetComponent<RectTransform>().anchoredPosition.x);

            // With both sliders at 0 the switch reads off. Raising either slider, here SFX to 0.3,
            // turns it back on, and no frame is needed between the changes.
            music.value = 0f;
            Assert.Equal(0f, on.alpha);
            sfx.value = 0.3f;
            Assert.Equal(1f, on.alpha);

            // Toggle animates the switch off. After a 1.1 s tick the animation is complete,
            // exactly one off event has fired, the On text is hidden and the handle is back at x
            // 0.
            int offEvents = 0;
            audio.OnToggleSwitchOffEvents.AddListener(() => offEvents++);
            audio.Toggle();
            Engine.Tick(1.1f);
            Assert.Equal(1, offEvents);
            Assert.Equal(0f, on.alpha);
            Assert.Equal(0f, audio.transform.Find("Fill/Handle").GetComponent<RectTransform>().anchoredPosition.x);
        }

        [Fact]
        public void MutedVolumesStartWithTheSwitchOff()
        {
            // Both saved volumes are set to -80, which the switch treats as muted, so with isOn
            // false the Off text is fully shown after the first frame.
            PlayerPrefs.SetFloat("MusicPlayerVolume", -80f);
            PlayerPrefs.SetFloat("SFXPlayerVolume", -80f);
            ToggleSwitch audio = null;
            Engine.Build(() =>
            {
                var helper = Make<PeanutsSettingsHelper>("Sound Settings");
                Set(helper, "musicSlider", Make<Slider>("Music", helper));
                Set(helper, "sfxSlider", Make<Slider>("SFX", helper));
                Set(helper, "audioSwitch", audio = Switch(helper));
                Set(audio, "isOn", false);
            });
            Engine.RunFrames(1);
            Assert.Equal(1f, Get<TextMeshProUGUI>(audio, "offText").alpha);
        }

        [Fact]
        public void SettingsTabsHighlightTheChosenTabAndHover()
        {
            // Builds two tabs numbered 0 and 1, each with red as its highlight colour.
            var tabs = Enumerable.Range(0, 2).Select(i =>
            {
                var tab = Make<SettingsNavigationButtons>("Tab " + i);
                Set(tab, "text", Make<TextMeshProUGUI>("Text", tab));
                Set(tab, "highlightColor", Color.red);
                Set(tab, "tabNumber", i);
                return tab;
            }).ToArray();
            TextMeshProUGUI Text(int i) => Get<TextMeshProUGUI>(tabs[i], "text");
            // Choosing tab 1 colours its text red in bold uppercase and leaves tab 0 black.
            EventManager.instance.DispatchEvent("SettingsTabChanged", new SettingsTabChangedEvent(1));
            Assert.Equal((Color.black, Color.red), (Text(0).color, Text(1).color));
            Assert.Equal(FontStyles.UpperCase | FontStyles.Bold, Text(1).fontStyle);

            var pointer = new PointerEventData(EventSystem.current);
            // Hovering paints an unchosen tab red, and leaving it restores black, while the chosen
            // tab keeps its red after a pointer exit.
            tabs[0].OnPointerEnter(pointer);
            Assert.Equal(Color.red, Text(0).color);
            tabs[0].OnPointerExit(pointer);
            tabs[1].OnPointerExit(pointer);
            Assert.Equal((Color.black, Color.red), (Text(0).color, Text(1).color));
        }

        [Fact]
        public void ResetCalendarButtonStartsTheResetFlow()
        {
            Listen("ResetCalendarFlow");
            // The click handler must raise exactly one event, named ResetCalendarFlow.
            Make<ResetCalendarButton>("Reset").onResetCalendarClicked();
            Assert.Equal("ResetCalendarFlow", Events.Single().name);
        }
    }
}
