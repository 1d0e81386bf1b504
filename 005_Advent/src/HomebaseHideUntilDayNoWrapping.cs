using UnityEngine;
using Advent.Core;

public class HomebaseHideUntilDayNoWrapping : MonoBehaviour
{
    public int hideUntilDay; // Easter egg becomes interactive after the current calendar date reaches this day.

    //showUntilDayReached indicates whether this object will be shown or hidden once the day is reached.
    public bool showUntilDayReached; // Show this object until the day has been reached
    
    // All the objects INSIDE
    public GameObject[] Inside;

    public GameObject upsellModal;

    public GameObject OverlayBlocker;           // GameObject of a FullScreenOverlay to block clicks

    [SerializeField]
    protected InteractiveObjectDataManager dataManager;

    // Use this for initialization
    void Start()
    {
       //showUntilDayReached indicates whether this object will be shown or hidden once the day is reached.
        bool showThingy = true;
        // showThingy is false when showUntilDayReached is set, so the object is visible only
        // before the day.
        if (showUntilDayReached)
        {
            showThingy = false;
        }
        // Inside objects are turned on only once the day is reached; before that, whatever state
        // they had in the scene is kept.
        if (DateModel.instance.CurrentCalendarDay >= hideUntilDay)
		{
			gameObject.SetActive(showThingy);
            foreach (GameObject g in Inside)
            {
                g.SetActive(true);
            }
        }
        else
        {
            // Before the day the result is the opposite of showThingy, so the object is visible
            // there only when showUntilDayReached is set.
            this.gameObject.SetActive(!showThingy);
        }
    }

}
