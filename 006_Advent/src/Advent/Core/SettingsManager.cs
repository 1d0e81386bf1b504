/*
 * Keeps one settings object alive across scenes. It builds a mobile or desktop settings menu under
 * itself and opens or closes that menu with an overlay, from Escape or from callers. On a "logout"
 * event it asks for confirmation. Confirming wipes saved preferences except the windowed size,
 * signals logout and returns to the update scene.
 */
using Advent.Generated;
using UnityEngine;

namespace Advent.Core {
	public class SettingsManager : MonoBehaviour {
		public GameObject overlay;
		public GameObject desktopSettingsMenu;
		public GameObject mobileSettingsMenu;
		private GameObject settingsMenu;
		public ConfirmModal logoutModal;

		#region singleton
		private static SettingsManager settingsManager;

		public static SettingsManager instance {
			get {
				// Looks up an existing scene object first and spawns the Resources prefab only if
				// none exists, so the first access may create the object and run its Awake.
				if(settingsManager == null) {
					settingsManager = FindObjectOfType(typeof(SettingsManager)) as SettingsManager;
					if (!settingsManager) {
						GameObject settingsManagerObject = Instantiate(Resources.Load("Prefabs/SettingsManager")) as GameObject;
						settingsManagerObject.name = "SettingsManager";
						settingsManager = settingsManagerObject.GetComponent<SettingsManager>();
					}
				}
				return settingsManager;
			}
		}

		#endregion

		void Awake() {
			// The search includes this object, so any count other than one means another copy
			// exists, and this copy removes itself before registering listeners or persisting.
			if(FindObjectsOfType<SettingsManager>().Length != 1) {
				Destroy(gameObject);
				return;

			}
			init();
			DontDestroyOnLoad(gameObject);
		}

		private void init() {
			overlay.SetActive(false);
			GameObject settingsMenuPrefab;
			if (SystemInfo.deviceType == DeviceType.Handheld)
			{
				settingsMenuPrefab = mobileSettingsMenu;
			}
			else
			{
				settingsMenuPrefab = desktopSettingsMenu;
			}

			settingsMenu = Instantiate(settingsMenuPrefab, transform, false);
			settingsMenu.GetComponent<SettingsMenu>()?.Init();
			settingsMenu.SetActive(false);
			EventManager.instance.AddEventListener("logout", Logout);
		}

		// Update is called once per frame
		void Update() {
			if (Input.GetKeyDown(KeyCode.Escape))
            {
				ToggleSettingsMenu();
				
            }
		}

		public void ShowSettingsMenu() {
			overlay.SetActive(true);
			settingsMenu.SetActive(true);
		}

		public void HideSettingsMenu() {
			overlay.SetActive(false);
			settingsMenu.SetActive(false);
		}

		public void ToggleSettingsMenu() {
			if (settingsMenu.activeInHierarchy) {
				HideSettingsMenu();
			} else {
				ShowSettingsMenu();
			}
		}

		public void Logout(object e) {
			HideSettingsMenu();
			logoutModal.SetupModal(() => {
                // -1 marks a missing value. The windowed size is read before DeleteAll and written
                // back only when both dimensions were saved, so the next launch can restore the
                // window size.
                int width = PlayerPrefs.GetInt("Windowed_size_width", -1);
                int height = PlayerPrefs.GetInt("Windowed_size_height", -1);

                PlayerPrefs.DeleteAll();

                if (height != -1 && width != -1)
                {
                    PlayerPrefs.SetInt("Windowed_size_width", width);
                    PlayerPrefs.SetInt("Windowed_size_height", height);
                }
                EventHelpers.DispatchOnLogoutSuccessfulEvent();
				SceneNavigator.GoToScene(SystemInfo.deviceType == DeviceType.Desktop ? "Update_Desktop" : "Update_Mobile", SceneTransitionType.COLOR);
			}, () => {
				ShowSettingsMenu();
			});

			logoutModal.showModal();
		}

		public void LogoutWithoutHidingSettingsMenu(object e)
		{
			int width = PlayerPrefs.GetInt("Windowed_size_width", -1);
			int height = PlayerPrefs.GetInt("Windowed_size_height", -1);

			PlayerPrefs.DeleteAll();

			if (height != -1 && width != -1)
			{
				PlayerPrefs.SetInt("Windowed_size_width", width);
				PlayerPrefs.SetInt("Windowed_size_height", height);
			}
			EventHelpers.DispatchOnLogoutSuccessfulEvent();
			SceneNavigator.GoToScene(SystemInfo.deviceType == DeviceType.Desktop ? "Update_Desktop" : "Update_Mobile", SceneTransitionType.COLOR);
		}
	}
}
