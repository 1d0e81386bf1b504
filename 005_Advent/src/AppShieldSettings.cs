/// <summary>
/// Serializable holder for a maintenance flag and per-platform minimum version strings.
/// </summary>
[System.Serializable]
public class AppShieldSettings
{
    public bool maintenanceInProgress;
    public string minimumiOSVersionRequired;
    public string minimumAndroidVersionRequired;
    public string minimumDesktopVersionRequired;
}
