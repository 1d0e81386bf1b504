/*
 * Gates the login flow behind a settings file fetched from the network. Awake turns the login
 * manager off. Start hides the shield canvas and starts a coroutine that downloads and parses the
 * settings. It then shows the maintenance shield, or else the update shield when the installed
 * version is below the minimum, and otherwise turns the login manager back on. The checks share
 * the settings field: when the download or parse fails it stays null, both checks return false,
 * and login proceeds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class AppShields : MonoBehaviour
{
    [SerializeField]
    private LoginManager loginManager;

    [Header("")]
    private AppShieldSettings settings;

    [SerializeField]
    private GameObject maintenanceShield;

    [SerializeField]
    private GameObject updateShield;

    [SerializeField]
    private Button updateButton;

    private CanvasGroup canvasGroup;

    private void Awake()
    {
        if(loginManager != null)
        {
            // Turned off in Awake so it stays off until ShieldLogicEntryPoint finishes; if either
            // shield is shown, nothing here turns it back on.
            loginManager.enabled = false;
        }
    }

    private void Start()
    {
        updateButton.onClick.AddListener(OnGetUpdateButtonPressed);
        // Requires a CanvasGroup on this same object, since the next lines use the result without
        // a null check.
        canvasGroup = GetComponent<CanvasGroup>();
        // The shield stays invisible and lets clicks pass through until one of the Show methods
        // sets these three values back.
        canvasGroup.alpha = 0f;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;

        //Set off coroutine to get serialized shield settings
        StartCoroutine(ShieldLogicEntryPoint());
    }

    private IEnumerator ShieldLogicEntryPoint()
    {
        // Yielding the nested enumerator makes Unity run it to completion first, so settings is
        // filled or left null before any check reads it.
        yield return GetShieldSettingsJson();

        //Check for maintenance
        if(CheckMaintenanceInProgress())
        {
            // Maintenance is checked first, so it wins even when an update would also be required.
            ShowMaintenanceShield();
            yield break;
        }

        //check for minimimum app version
        if (CheckUpdateRequired())
        {
            // The two Show methods each activate one shield object and deactivate the other, so
            // only one is ever visible at a time.
            ShowUpdateRequiredShield();
            yield break;
        }

        if (loginManager != null)
        {
            loginManager.enabled = true;
        }
    }

    private void ShowMaintenanceShield()
    {
        maintenanceShield.SetActive(true);
        updateShield.SetActive(false);
        canvasGroup.alpha = 1f;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
    }

    private void ShowUpdateRequiredShield()
    {
        updateShield.SetActive(true);
        maintenanceShield.SetActive(false);
        canvasGroup.alpha = 1f;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
    }

    private bool CheckMaintenanceInProgress()
    {
        if(settings == null)
        {
            return false;
        }
        return settings.maintenanceInProgress;
    }

    private bool CheckUpdateRequired()
    {
        if(settings == null)
        {
            return false;
        }

        string onDeviceAppVersion = Application.version;

        // Either parse can fail, for example on the empty string returned when settings is null,
        // or on a label such as "1.2-beta"; no update is demanded then.
        if (!System.Version.TryParse(onDeviceAppVersion, out var installedVersion) || !System.Version.TryParse(GetPlatformSpecificMinimumVersion(), out var minimumRequired))
        {
            return false;
        }

        //if comparison less than 0 than installed is less than minimum required
        if (installedVersion.CompareTo(minimumRequired) < 0)
        {
            // E.g. installed 1.4.0 against minimum 1.10: the majors tie and minor 4 is below 10,
            // so CompareTo is negative and the update shield is shown.
            return true;
        }

        return false;
    }

    private string GetPlatformSpecificMinimumVersion()
    {
        if (settings == null)
        {
            return string.Empty;
        }

        // Only the desktop minimum is read, whichever platform the app runs on.
        return settings.minimumDesktopVersionRequired;
    }

    public void OnGetUpdateButtonPressed()
    {
        // Bound to the update button in Start.
        Application.OpenURL(LoginConfig.desktopPurchaseLink);
    }

    private IEnumerator GetShieldSettingsJson()
    {
        // The using block disposes the request after its text has been copied out.
        using (UnityWebRequest request = UnityWebRequest.Get(LoginConfig.AppShieldSettingsURL))
        {
            yield return request.SendWebRequest();

            // Only a successful request reaches the JSON parse; text that is no JSON leaves
            // settings null.
            if (request.result == UnityWebRequest.Result.Success)
            {
                string json = request.downloadHandler.text;
                try { settings = JsonUtility.FromJson<AppShieldSettings>(json); } catch (System.ArgumentException) { }
            }
        }
        yield break;
    }

    public void Quit()
    {
        // Application.Quit has no effect inside the Unity editor.
        Application.Quit();
    }
}
