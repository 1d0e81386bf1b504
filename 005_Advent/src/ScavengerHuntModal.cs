using Advent.Core;
using UnityEngine;
using UnityEngine.UI;

public class ScavengerHuntModal : MonoBehaviour
{
    [SerializeField] private GameObject ScavengerHuntItemContainer;
    public Button exitButton;

    ScavengerHuntItem[] scavengerHuntItems;

    void Awake()
    {
        // Passing true also collects items on inactive children, so hidden ones are updated too.
        scavengerHuntItems = ScavengerHuntItemContainer.GetComponentsInChildren<ScavengerHuntItem>(true);
    }

    private void OnEnable()
    {
        // The grid is refreshed each time it is shown, so days unlocked or found while it was
        // hidden are displayed correctly.
        updateModal();
    }

    /// <summary>
    /// Resets the modal to show the most up to date array of found items.
    /// </summary>
    public void updateModal()
    {
        ScavengerHuntTracker.getAllFound();

        bool[] foundItems = ScavengerHuntTracker.getFoundItems();

        foreach (ScavengerHuntItem item in scavengerHuntItems)
        {
            // Skip null
            if(item == null)
            {
                continue;
            }

            int itemID = item.Day;

            // Check if item is locked
            if (itemID == 0 || itemID > DateModel.instance.CurrentCalendarDay)
            {
                item.Locked();
                continue;    
            }

            // Get index into items found
            // For day 1 itemID is at index 0

            if(!foundItems[itemID - 1])
            {
                item.Unlocked();
                continue;
            }

            item.Found();
        }
    }
}
