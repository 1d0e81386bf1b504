using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Core {
    /// <summary>
    /// Payload sent with SETTINGS_TAB_CHANGED_KEY, carrying the selected tab index.
    /// </summary>
    public class SettingsTabChangedEvent {
        public int index;
        public SettingsTabChangedEvent(int tabNumber) {
            this.index = tabNumber;
        }
    }


    /// <summary>
    /// Controls the functionality of the whole settings menu logic.
    /// </summary>
    public class SettingsMenu : MonoBehaviour {
        [SerializeField] private SettingsMenuConfig config;
        public GameObject[] selectors, tabs;
        public TextMeshProUGUI statusText;
        public TextMeshProUGUI versionText;
        /// <summary>
        /// A list of gamobjects that should be removed when you are logged out.
        /// </summary>
        public List<GameObject> hideOnLoggedOut;
        /// <summary>
        /// All the logout buttons in the settings manager. This is a list as the logout button
        /// can be on either the Account tab or the Help & Support tab.
        /// </summary>
        public Button[] logoutButtons;

        [SerializeField] private int defaultTab = 0;
        public const string SETTINGS_TAB_CHANGED_KEY = "SettingsTabChanged";

        /// <summary>
        /// When this component becomes visible on screen, update the account settings page
        /// to detect any changes in the user's account.
        /// </summary>
        private void OnEnable() {
            // Runs each time the menu is shown, so it always reopens on defaultTab.
            UpdateAccountPageText();
            PrepareTabs();
            SelectTab(defaultTab);
        }

        /// <summary>
        /// Updates the status of the account settings tab and refreshes the version text.
        /// </summary>
        public void UpdateAccountPageText() {
            if (AccessControl.FullCalendarExperienceUnlocked()) {
                statusText.text = "Full calendar experience is unlocked.";
            }
            else {
                statusText.text = "Full calendar experience is locked.";
            }
            versionText.text = Application.version;
        }

        /// <summary>
        /// Checks whether to show or hide account related objects based on login status and other preferences.
        /// </summary>
        public void Init() {
            // Called once by SettingsManager.init. These listeners keep visibility in step with
            // later login and logout events.
            EventManager.instance.AddEventListener("onAnonUserEntered", AnonLoginSuccessful);
            EventManager.instance.AddEventListener("onLoginSuccessful", ShowLoggedInObjects);
            EventManager.instance.AddEventListener("onLoginSuccessful", EnableLogoutButtons);
            EventManager.instance.AddEventListener("onLogoutSuccessful", HideLoggedInObjects);
            EventManager.instance.AddEventListener("onLogoutSuccessful", DisableLogoutButtons);
            PrepareTabs();
        }

        /// <summary>
        /// On enable, check whether to hide or show logged in objects based on whether there is
        /// a logged-in user, a JANUS ID, or debug activation is true.
        /// </summary>
        public void PrepareTabs() {
            // A stored JANUSUserID, the AnonUser flag or DebugActivation each count as logged in.
            // The else branch leaves the logout buttons as they are.
            if (!string.IsNullOrEmpty(PlayerPrefs.GetString("JANUSUserID")) ||
                PlayerPrefs.GetInt("AnonUser", 0) != 0 ||
                PlayerPrefs.GetInt("DebugActivation", 0) != 0) {
                ShowLoggedInObjects();
                EnableLogoutButtons();
            } else {
                HideLoggedInObjects();
            }
        }

        /// <summary>
        /// When an anonymous user enters the app, show logged-in objects if they have wanted to sign into
        /// the JANUS game previously.
        /// </summary>
        public void AnonLoginSuccessful(object e = null) {
            // Anonymous users always get working logout buttons. Objects in hideOnLoggedOut appear
            // only when a JANUSUserID is stored.
            if (!string.IsNullOrEmpty(PlayerPrefs.GetString("JANUSUserID"))) {
                ShowLoggedInObjects();
                EnableLogoutButtons();
            } else {
                HideLoggedInObjects();
                EnableLogoutButtons();
            }
        }
        /// <summary>
        /// Shows anything that shouldn't be shown before the user is signed into a JANUS account,
        /// or is an anonymous user.
        /// </summary>
        public void ShowLoggedInObjects(object e = null) {
            foreach (var obj in hideOnLoggedOut) {
                obj.SetActive(true);
            }
        }

        /// <summary>
        /// Hides elements which should be hidden if the user is not signed into their JANUS account.
        /// </summary>
        public void HideLoggedInObjects(object e = null) {
            foreach (GameObject obj in hideOnLoggedOut) {
                obj.SetActive(false);
            }
        }

        /// <summary>
        /// Enables all logout buttons from the settings manager if the user is logged in.
        /// </summary>
        public void EnableLogoutButtons(object e = null) {
            foreach (Button logoutButton in logoutButtons) {
                logoutButton.interactable = true;
            }
        }

        /// <summary>
        /// Disables all logout buttons from the settings manager if the user is not logged in.
        /// </summary>
        public void DisableLogoutButtons(object e = null) {
            foreach (Button logoutButton in logoutButtons) {
                logoutButton.interactable = false;
            }
        }

        #region Button callbacks

        public void onHelpClicked() {
            // Without a config, every link button does nothing.
            if (config == null)
                return;

            Application.OpenURL(config.HelpLink);
        }

        public void onJLLinkClicked() {
            if (config == null)
                return;

            Application.OpenURL(config.WebsiteLink);
        }

        public void onSendAsGiftClicked() {
            if (config == null)
                return;

            Application.OpenURL(config.SendAsGiftLink);
        }

        public void onTermsClicked() {
            if (config == null)
                return;

            Application.OpenURL(config.TermLink);
        }

        public void onPrivacyPolicyClicked() {
            if (config == null)
                return;

            Application.OpenURL(config.PrivatePolicyLink);
        }

        #endregion

        /// <summary>
        /// Shows the tab with the given index and hides all the others.
        /// </summary>
        public void SelectTab(int tab)
        {
            // The event goes out before the tabs change. selectors and tabs are paired by index,
            // so tabs needs at least as many entries as selectors. An index outside the range
            // hides every tab.
            EventManager.instance.DispatchEvent(SETTINGS_TAB_CHANGED_KEY, new SettingsTabChangedEvent(tab));
            bool isSelected;
            for (int i = 0; i < selectors.Length; i++)
            {
                isSelected = i == tab;
                selectors[i].SetActive(isSelected);
                tabs[i].SetActive(isSelected);
            }
        }

        /// <summary>
        /// Hides the settings menu.
        /// </summary>
        public void closeSettingsMenu() {
            SettingsManager.instance.HideSettingsMenu();
        }

        /// <summary>
        /// Triggers the logout sequence.
        /// </summary>
        public void logout() {
            // Order: log out, start the scene change, then hide the menu.
            AccessControl.Logout();
            SceneNavigator.GoToScene(SystemInfo.deviceType == DeviceType.Desktop ? "Update_Desktop" : "Update_Mobile", SceneTransitionType.COLOR);
            closeSettingsMenu();
        }

        /// <summary>
        /// Quits the application.
        /// </summary>
        public void quit() {
            Application.Quit();
        }
    }

}
