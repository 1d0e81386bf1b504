/*
 * Builds the settings manager and the music player from prefabs registered as resources, opens the
 * main scene, and shows the menu with a settings button. The tests then cover tab switching,
 * toggling with Escape, help and legal links, the delete modal, quitting, logout with and without
 * confirmation, what is shown for each account state, screen resolution and window mode, and the
 * volume sliders. Every public field of the menu config is set to a test URL built from the
 * field's name, so opened links can be matched by name. Each test has its own AudioMixer, which
 * the music player writes to, so the volume test can read back decibel values.
 */
using System.Collections.Generic;
using System.Linq;
using Advent.Core;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class SettingsTests : AppTest
    {
        /// <summary>
        /// Volume icon sprites for the off, half and full levels; assertions compare their names.
        /// </summary>
        static readonly Sprite Off = new Sprite { name = "off" }, Half = new Sprite { name = "half" }, Full = new Sprite { name = "full" };
        /// <summary>
        /// Passed to the music player prefab, so reading it back shows what the volume code set.
        /// </summary>
        readonly AudioMixer mixer = new AudioMixer();
        readonly SettingsMenuConfig config = ScriptableObject.CreateInstance<SettingsMenuConfig>();

        public SettingsTests()
        {
            Hooks();
            foreach (var link in typeof(SettingsMenuConfig).GetFields()) link.SetValue(config, "https://site.test/" + link.Name);
            // Registered under resource paths so that loading by path returns these test prefabs.
            Engine.RegisterResource("Prefabs/SettingsManager", Engine.MakePrefab("SettingsManager", Manager));
            Engine.RegisterResource("Prefabs/Music Player", Engine.MakePrefab("Music Player", go =>
            {
                var player = go.AddComponent<MusicPlayer>();
                player.musicSource = go.AddComponent<AudioSource>();
                player.audioMixer = mixer;
                player.overlay = Make<RectTransform>("Overlay", player).gameObject;
            }));
            // Opens the main scene only after both prefabs are registered.
            Open(SceneNavigator.mainScene.sceneName);
        }

        /// <summary>
        /// The logout modal's Confirm and Decline buttons are created in that order, which OpenMenu
        /// relies on when it picks choices[0] and choices[1].
        /// </summary>
        void Manager(GameObject go)
        {
            var manager = go.AddComponent<SettingsManager>();
            manager.overlay = Make<Image>("Overlay", manager).gameObject;
            manager.desktopSettingsMenu = Engine.MakePrefab("Desktop Settings Menu", Menu);
            manager.mobileSettingsMenu = Engine.MakePrefab("Mobile Settings Menu", Menu);
            manager.logoutModal = Make<ConfirmModal>("Logout Modal", manager);
            Make<Button>("Confirm", manager.logoutModal);
            Make<Button>("Decline", manager.logoutModal);
            // The modal starts hidden; only the logout event or a logout button brings it up.
            manager.logoutModal.gameObject.SetActive(false);
        }

        /// <summary>Tabs: 0 account (status, delete account, logout), 1 display and sound, 2 help.</summary>
        void Menu(GameObject go)
        {
            var menu = go.AddComponent<SettingsMenu>();
            Set(menu, "config", config);
            // Selectors and tabs are parallel arrays of three, so selecting tab i should show only
            // selectors[i] and tabs[i].
            menu.selectors = Enumerable.Range(0, 3).Select(i => Make<Image>("Selector " + i, menu).gameObject).ToArray();
            menu.tabs = Enumerable.Range(0, 3).Select(i => Make<RectTransform>("Tab " + i, menu).gameObject).ToArray();
            menu.versionText = Make<TextMeshProUGUI>("Version", menu);
            var account = menu.tabs[0].transform;
            menu.statusText = Make<TextMeshProUGUI>("Status", account);
            var delete = Make<DeleteAccountButton>("Delete Account", account);
            Set(delete, "delete", delete.gameObject.AddComponent<Button>());
            Set(delete, "deleteModalPrefab", Engine.MakePrefab("Delete Modal", modal => modal.AddComponent<RectTransform>()));
            // The delete-account button is the one object the menu hides for signed-out users.
            menu.hideOnLoggedOut = new List<GameObject> { delete.gameObject };
            menu.logoutButtons = new[] { Make<Button>("Logout", account) };

            var display = menu.tabs[1].transform;
            var resolution = Make<ResolutionSettings>("Resolution", display);
            resolution.dropdown = Make<TMP_Dropdown>("Sizes", resolution);
            resolution.fullscreenDropdown = Make<TMP_Dropdown>("Mode", resolution);
            // Option 0 is fullscreen and option 1 is windowed; the resolution tests set these
            // values directly.
            resolution.fullscreenDropdown.AddOptions(new List<string> { "Fullscreen", "Windowed" });
            resolution.screenModeTitle = Make<TextMeshProUGUI>("Mode Title", resolution);
            var volume = Make<VolumeController>("Volume", display);
            // Field names are put together from the kind, for example "musicSlider" and
            // "sfxVolumeIconImage".
            foreach (string kind in new[] { "music", "sfx" })
            {
                Set(volume, kind + "Slider", Make<Slider>(kind, volume));
                Set(volume, kind + "VolumeIconImage", Make<Image>(kind + " Icon", volume));
            }
            Set(volume, "volumeOffSprite", Off);
            Set(volume, "volumeHalfSprite", Half);
            Set(volume, "volumeFullSprite", Full);
        }

        /// <summary>Opens the menu with the scene's settings button; wires the buttons the prefab wires.</summary>
        static (SettingsManager manager, SettingsMenu menu) OpenMenu()
        {
            var button = Make<Button>("Settings Button");
            button.onClick.AddListener(button.gameObject.AddComponent<SettingsButton>().onClick);
            Click(button);
            // One frame after the click lets the manager create its menu before the menu is looked
            // up.
            Engine.RunFrames(1);
            var manager = SettingsManager.instance;
            var menu = manager.GetComponentInChildren<SettingsMenu>(true);
            menu.logoutButtons[0].onClick.AddListener(menu.logout);
            var choices = manager.logoutModal.GetComponentsInChildren<Button>(true);
            // Confirm comes first and Decline second, in the order Manager created them.
            choices[0].onClick.AddListener(manager.logoutModal.onConfirm);
            choices[1].onClick.AddListener(manager.logoutModal.onDecline);
            return (manager, menu);
        }

        /// <summary>
        /// Reads activeSelf for each object, in the order given.
        /// </summary>
        static bool[] Shown(IEnumerable<GameObject> objects) => objects.Select(o => o.activeSelf).ToArray();
        /// <summary>
        /// Escape is held for exactly one frame, so each call is a single press.
        /// </summary>
        static void Esc() { Input.Press(KeyCode.Escape); Engine.RunFrames(1); Input.Release(KeyCode.Escape); }

        [Fact]
        public void ButtonAndEscToggleTheMenuWithTabsStatusVersionLinksDeleteModalAndQuit()
        {
            // A stored user id and an unlocked calendar make the status read as unlocked and keep
            // the delete button visible.
            PlayerPrefs.SetString("JANUSUserID", "42");
            AccessControl.SetFullCalendarExperienceUnlock();
            var (manager, menu) = OpenMenu();

            Assert.True(menu.gameObject.activeSelf && manager.overlay.activeSelf);
            Assert.Equal("Full calendar experience is unlocked.", menu.statusText.text);
            Assert.Equal(Application.version, menu.versionText.text);
            Assert.True(menu.hideOnLoggedOut[0].activeSelf);
            menu.SelectTab(2);
            Assert.Equal(new[] { false, false, true }, Shown(menu.tabs));
            Assert.Equal(new[] { false, false, true }, Shown(menu.selectors));
            // Escape closes the menu and overlay; pressing it again reopens the menu on tab 0, not
            // the tab 2 that was selected last.
            Esc();
            Assert.False(menu.gameObject.activeSelf || manager.overlay.activeSelf);
            Esc();
            Assert.True(menu.gameObject.activeSelf);
            Assert.Equal(new[] { true, false, false }, Shown(menu.tabs));

            menu.onHelpClicked();
            menu.onJLLinkClicked();
            menu.onSendAsGiftClicked();
            menu.onTermsClicked();
            menu.onPrivacyPolicyClicked();
            // Each of the five handlers opens its own config link, and the links are checked in
            // the order clicked.
            Assert.Equal(new[] { "Help", "Website", "SendAsGift", "Term", "PrivatePolicy" }.Select(l => "https://site.test/" + l + "Link"), Engine.OpenedUrls);

            Click(Get<Button>(menu.hideOnLoggedOut[0].GetComponent<DeleteAccountButton>(), "delete"));
            // The delete modal is created as the manager's last child, so it is read from there.
            var modal = manager.transform.GetChild(manager.transform.childCount - 1);
            Assert.Equal("Delete Modal(Clone)", modal.name);
            Assert.True(modal.gameObject.activeInHierarchy);

            menu.quit();
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void LogoutButtonLogsOutThroughAccessControlAndOpensTheDesktopUpdateScene()
        {
            // The same signed-in, unlocked start as the first test, so the effect of logging out
            // can be seen.
            PlayerPrefs.SetString("JANUSUserID", "42");
            AccessControl.SetFullCalendarExperienceUnlock();
            var (manager, menu) = OpenMenu();
            Listen("onLogoutSuccessful");

            Click(menu.logoutButtons[0]);
            // A logout button skips the confirmation modal and goes straight to the desktop update
            // scene.
            Assert.True(ArriveAt("Update_Desktop"));

            Assert.True(AccessControl.JustLoggedOut);
            // After logout the user id reads as empty, the unlock is cleared, exactly one logout
            // event is raised, and the logout button is disabled.
            Assert.Equal("", PlayerPrefs.GetString("JANUSUserID"));
            Assert.False(AccessControl.FullCalendarExperienceUnlocked());
            Assert.Single(Events);
            Assert.False(menu.gameObject.activeSelf || manager.overlay.activeSelf);
            Assert.False(menu.logoutButtons[0].interactable || menu.hideOnLoggedOut[0].activeSelf);
        }

        [Fact]
        public void LogoutEventAsksFirstDeclineReopensTheMenuAndConfirmKeepsOnlyTheWindowSize()
        {
            PlayerPrefs.SetString("JANUSUserID", "42");
            // A saved window size is set so the test can check that logging out leaves it in
            // place.
            PlayerPrefs.SetInt("Windowed_size_width", 1280);
            PlayerPrefs.SetInt("Windowed_size_height", 720);
            var (manager, menu) = OpenMenu();
            var choices = manager.logoutModal.GetComponentsInChildren<Button>(true);
            Listen("onLogoutSuccessful");

            // The logout event hides the menu and shows the confirmation modal instead of logging
            // out straight away.
            EventManager.instance.DispatchEvent("logout");
            Assert.True(manager.logoutModal.gameObject.activeSelf);
            Assert.False(menu.gameObject.activeSelf);
            Click(choices[1]);
            Assert.True(menu.gameObject.activeSelf);
            Assert.False(manager.logoutModal.gameObject.activeSelf);
            // Declining brings the menu back and raises no logout event.
            Assert.Empty(Events);

            EventManager.instance.DispatchEvent("logout");
            Click(choices[0]);
            Assert.True(ArriveAt("Update_Desktop"));
            // Confirming deletes the user id key but keeps both window-size keys.
            Assert.False(PlayerPrefs.HasKey("JANUSUserID"));
            Assert.Equal(1280, PlayerPrefs.GetInt("Windowed_size_width"));
            Assert.Equal(720, PlayerPrefs.GetInt("Windowed_size_height"));
            Assert.Single(Events);
            Assert.False(manager.logoutModal.gameObject.activeSelf || menu.gameObject.activeSelf);
        }

        [Fact]
        public void SignedOutMenuLocksTheStatusAndShowsAccountItemsOnlyAfterASignIn()
        {
            var (_, menu) = OpenMenu();
            // With no stored user id, the status reads as locked and the delete button is hidden.
            Assert.Equal("Full calendar experience is locked.", menu.statusText.text);
            Assert.False(menu.hideOnLoggedOut[0].activeSelf);

            EventManager.instance.DispatchEvent("onLogoutSuccessful");
            // A logout event disables the logout button, and a guest entry enables it again.
            Assert.False(menu.logoutButtons[0].interactable);
            EventManager.instance.DispatchEvent("onAnonUserEntered");
            Assert.True(menu.logoutButtons[0].interactable);
            // A guest still doesn't see the delete button; it appears only after a login event
            // with a stored user id.
            Assert.False(menu.hideOnLoggedOut[0].activeSelf);
            PlayerPrefs.SetString("JANUSUserID", "42");
            EventManager.instance.DispatchEvent("onLoginSuccessful");
            Assert.True(menu.hideOnLoggedOut[0].activeSelf);
        }

        [Fact]
        public void WindowedSizesAreSavedFullScreenTakesTheLargestAndWindowedRestoresTheSavedSize()
        {
            var (_, menu) = OpenMenu();
            menu.SelectTab(1);
            Engine.RunFrames(1);
            var resolution = menu.GetComponentInChildren<ResolutionSettings>();
            // Sizes are listed from largest to smallest, and 1600x900 at index 1 starts selected.
            Assert.Equal(new[] { "1920x1080", "1600x900", "1280x720", "800x600" }, resolution.dropdown.options.Select(o => o.text));
            Assert.Equal(1, resolution.dropdown.value);

            // Choosing index 2 applies 1280x720 windowed at once.
            resolution.dropdown.value = 2;
            Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));
            resolution.fullscreenDropdown.value = 0;
            // Fullscreen takes the largest size, 1920x1080, renames the mode title and saves the
            // windowed size of 1280x720.
            Assert.Equal((1920, 1080, true), (Screen.width, Screen.height, Screen.fullScreen));
            Assert.Equal("Fullscreen Mode", resolution.screenModeTitle.text);
            Assert.Equal((1280, 720), (PlayerPrefs.GetInt("Windowed_size_width"), PlayerPrefs.GetInt("Windowed_size_height")));

            resolution.fullscreenDropdown.value = 1;
            // Switching back to windowed restores the saved 1280x720 and selects its entry again.
            Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));
            Assert.Equal(2, resolution.dropdown.value);
        }

        [Fact]
        public void WindowedModeOnADisplayWithOneAcceptableSizeTakesThatSize()
        {
            // A display that lists only 1600x900, so no other windowed size is available.
            Screen.resolutions = new[] { new Resolution { width = 1600, height = 900 } };
            var (_, menu) = OpenMenu();
            menu.SelectTab(1);
            var resolution = menu.GetComponentInChildren<ResolutionSettings>();
            resolution.fullscreenDropdown.value = 0;
            resolution.fullscreenDropdown.value = 1;
            // Going to fullscreen and back to windowed ends at the one listed size.
            Assert.Equal((1600, 900, false), (Screen.width, Screen.height, Screen.fullScreen));
        }

        [Fact]
        public void VolumeSlidersStartFromTheSavedLevelsAndSetTheMixerAndTheSavedDecibels()
        {
            // Saves the effects level in decibels for a linear 0.5, so the slider should start at
            // 0.5.
            PlayerPrefs.SetFloat(MusicPlayer.SFX_PLAYER_VOLUME_KEY, MusicPlayer.LinearToDb(0.5f));
            var (_, menu) = OpenMenu();
            menu.SelectTab(1);
            Engine.RunFrames(1);
            var volume = menu.GetComponentInChildren<VolumeController>();
            Slider music = Get<Slider>(volume, "musicSlider"), sfx = Get<Slider>(volume, "sfxSlider");
            // Music has no saved level, so its slider starts at 1 with the full icon, while
            // effects at 0.5 shows the half icon.
            Assert.Equal((1f, "full"), (music.value, Get<Image>(volume, "musicVolumeIconImage").sprite.name));
            Assert.Equal(0.5f, sfx.value, 3);
            Assert.Equal("half", Get<Image>(volume, "sfxVolumeIconImage").sprite.name);

            music.value = 0.25f;
            mixer.GetFloat(MusicPlayer.MUSIC_PLAYER_VOLUME_KEY, out float db);
            mixer.GetFloat(MusicPlayer.INTERACTIVE_VIGNETTE_VOLUME, out float vignette);
            // A linear 0.25 is 20·log10(0.25) ≈ -12.04 dB; the vignette channel gets the same
            // value and it is saved under the music key.
            Assert.Equal(-12.04f, db, 2);
            Assert.Equal(db, vignette);
            Assert.Equal(db, PlayerPrefs.GetFloat(MusicPlayer.MUSIC_PLAYER_VOLUME_KEY));

            volume.onSFXSliderIconClicked();
            mixer.GetFloat(MusicPlayer.SFX_PLAYER_VOLUME_KEY, out db);
            // Clicking the effects icon mutes it: -80 dB in the mixer and in PlayerPrefs, and the
            // icon changes to off.
            Assert.Equal((-80f, -80f), (db, PlayerPrefs.GetFloat(MusicPlayer.SFX_PLAYER_VOLUME_KEY)));
            Assert.Equal("off", Get<Image>(volume, "sfxVolumeIconImage").sprite.name);
        }
    }
}
