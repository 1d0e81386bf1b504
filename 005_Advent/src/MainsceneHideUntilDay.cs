using UnityEngine;
using Advent.Core;

/// <summary>
/// Shows or hides an object once, at Start, based on the calendar day. showUntilDayReached flips
/// the meaning of visible.
/// </summary>
public class MainsceneHideUntilDay : MonoBehaviour {

    // THIS CLASS HANDLES OBJECTS THAT ARE HIDDEN UNTIL A CERTAIN DAY REACHED

    // AT WHICH DATE WITH THIS OBJICT SET STOP BEING DISPLAYED
    public int hideUntilDay;

    // WHETHER THIS OBJECT SHOULD BE SHOWN UNTIL A CERTAIN DATE IS REACHED
    public bool showUntilDayReached = false;

    // DISABLE OPENING VIGNETTE DOOR HIDE LOGIC
    public bool bypassVignette = false;

    void Start()
    {
        bool show = true;

        if (showUntilDayReached)
        {
            show = false;
        }

        // FIND OUT THE DAY
        int currentDay = DateModel.instance.CurrentCalendarDay;

        // HIDE/SHOW IN HIDING OR SHOWING MODE
        if (currentDay > hideUntilDay
            || (DateModel.instance.VisitedActivities[hideUntilDay - 1] == true))
        {
            // The reveal happens after the day has passed or once that day's activity has been
            // visited. VisitedActivities is zero-based, so hideUntilDay has to be at least 1.
            gameObject.SetActive(show);
        }
        else
        {
            // On the day itself the object normally stays hidden until the activity is visited,
            // unless bypassVignette is set.
            if (bypassVignette && currentDay == hideUntilDay)
            {
                // DISABLED VIGNETTE DOOR HIDE LOGIC
                gameObject.SetActive(show);
            }
            else
            {
                gameObject.SetActive(!show);
            }
        }
    }
}
