/*
 * Tracks which calendar days' hidden items the player has found and stores them in PlayerPrefs as
 * one '1' or '0' character per day. foundItem loads the saved flags, marks the day, shows the
 * pop-up, writes the flags back and raises events for the first find and for a full set.
 * getFoundItems decodes the stored string, and getAllFound and HasItenBeenFound read from it. The
 * pop-up is cached in a static field by Start, so a tracker must have started before foundItem is
 * called.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Advent.Core;

public class ScavengerHuntTracker : MonoBehaviour
{
    public static string PLAYERPREF_SH_TRACKER_KEY = "sh_found";
    public static string PLAYERPREF_SH_MODAL_SHOWN_KEY = "sh_modal_shown";
    /// <summary>
    /// Set to true once every day has been found; it is never set back to false here.
    /// </summary>
    static bool foundAll = false;
    public static int mostRecentFound = 0;

    /// <summary>
    /// Static so that the static foundItem can reach it; whichever tracker instance runs Start last
    /// sets it.
    /// </summary>
    private static ScavengerPopUp myPopUp;
    public List<ScavengerHuntFound> Snowmen;


    public void Start()
    {
        myPopUp = GameObject.FindObjectOfType<ScavengerPopUp>();
    }

    /// <summary>
    /// day is 1-based, so day 1 sets flag index 0. A day outside 1..MAX_DAYS, or one already found,
    /// changes nothing: there is no pop-up, no save and no event.
    /// </summary>
    static public void foundItem(int day, string myName = "")
    {
        bool[] foundItems;

        if (PlayerPrefs.HasKey(PLAYERPREF_SH_TRACKER_KEY))
        {
            foundItems = getFoundItems();
        } else {
            foundItems = new bool[DateModelConfig.MAX_DAYS];
        }

        // Example: with day 3 and an empty save, flags start all false and index 2 is set.
        if (day >= 1 && day <= DateModelConfig.MAX_DAYS && !foundItems[day-1]) {
            foundItems[day-1] = true;
            
            myPopUp.UpdateText("December "+day.ToString());

            // The flags must be saved before getAllFound runs, because it reads them back from
            // PlayerPrefs and not from the local array.
            PlayerPrefs.SetString(PLAYERPREF_SH_TRACKER_KEY, foundItemsToString(foundItems));
            // The first find opens the hunt's list once, so the player learns where finds are kept.
            if (!PlayerPrefs.HasKey(PLAYERPREF_SH_MODAL_SHOWN_KEY))
            {
                PlayerPrefs.SetInt(PLAYERPREF_SH_MODAL_SHOWN_KEY, 1);
                Advent.Core.EventManager.instance.DispatchEvent(ScavengerHuntCanvas.OPEN_SCAVENGER_HUNT_MODAL);
            }

            if (getAllFound())
            {
                foundAll = true;
                Advent.Core.EventManager.instance.DispatchEvent("showSHCongrats", new object());
            }
        }
    }

    /// <summary>
    /// Returns false when no data has been saved. Otherwise it returns true only if every flag from
    /// getFoundItems is set, so days past the end of a shorter saved string count as not found.
    /// </summary>
    static public bool getAllFound()
    {
        if (PlayerPrefs.HasKey(PLAYERPREF_SH_TRACKER_KEY))
        {
            bool[] foundItems = getFoundItems();
            foreach(bool found in foundItems)
            {
                if (!found)
                {
                    return false;
                }
            }
        } else {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Writes one character per flag, e.g. {true, false, true} gives "101".
    /// </summary>
    static private string foundItemsToString(bool[] arr)
    {
        string str = "";

        foreach(bool state in arr)
        {
            str += (state?'1':'0');
        }

        return str;
    }

    /// <summary>
    /// Any character other than '0' counts as found. The result always has MAX_DAYS entries, and a
    /// shorter string leaves the remaining days false.
    /// </summary>
    static public bool[] getFoundItems()
    {
        bool[] result = new bool[DateModelConfig.MAX_DAYS];
        if (PlayerPrefs.HasKey(PLAYERPREF_SH_TRACKER_KEY))
        {
            string foundString = PlayerPrefs.GetString(PLAYERPREF_SH_TRACKER_KEY);

            for (int i = 0; i < foundString.Length; i++)
            {
                result[i] = (foundString[i] == '0' ? false : true);
            }
        }

        return result;
    }

    private void OnDestroy()
    {
    }

    void updatePanelForCompletion()
    {
    }

    /// <summary>
    /// Here day is used directly as the array index, so day 0 reads the first flag. A negative day
    /// or no saved data returns false.
    /// </summary>
    public bool HasItenBeenFound(int day)
    {
        bool status = false;

        if (day >= 0 && PlayerPrefs.HasKey(PLAYERPREF_SH_TRACKER_KEY))
        {
            bool[] arr = getFoundItems();

            status = arr[day];
        }

        return status;
    }
}
