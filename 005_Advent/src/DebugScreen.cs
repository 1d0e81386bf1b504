using UnityEngine;

public class DebugScreen : MonoBehaviour
{
    /// <summary>
    /// The canvas for controlling the scene
    /// </summary>
    public GameObject sceneNavigatorTab;

    /// <summary>
    /// The canveas for controlling the date/time
    /// </summary>
    public GameObject datePickerTab;

    /// <summary>
    /// A canvas to hold various things.
    /// </summary>
    public GameObject otherTab;

    // Start is called before the first frame update
    void Start()
    {
        OpenSceneNavigatorTab();
    }

    /// <summary>
    /// Tabs are exclusive: each Open method closes all three before showing one. Start opens the
    /// scene navigator.
    /// </summary>
    public void OpenSceneNavigatorTab()
    {
        CloseAllTabs();
        sceneNavigatorTab.SetActive(true);
    }
    public void OpenDatePickerTab()
    {
        CloseAllTabs();
        datePickerTab.SetActive(true);
    }
    public void OpenOtherTab()
    {
        CloseAllTabs();
        otherTab.SetActive(true);
    }
    /// <summary>
    /// All three tab references must be assigned.
    /// </summary>
    public void CloseAllTabs()
    {
        this.sceneNavigatorTab.SetActive(false);
        this.datePickerTab.SetActive(false);
        this.otherTab.SetActive(false);
    }
}
