/*
 * Abstract base that subscribes four sound handlers to named EventManager events in Start and
 * removes the same handlers in OnDestroy. Subclasses decide what each handler plays, so this class
 * holds the shared clips and event names but plays nothing itself.
 */
using Advent.Core;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class that handles the placement sound of a placable (BuilderPlaceable).
/// This script is attached to the Placeables in the Grid
/// </summary>
public abstract class BuilderSFX : MonoBehaviour
{
    public AudioClip FirstColumnSelection;
    public AudioClip SecondColumnSelection;
    public AudioClip SelectPlacedObject;

    /// <summary>
    /// Listeners are registered under these strings, so any code raising these events must use
    /// exactly the same names.
    /// </summary>
    public static string FIRST_COLUMN_SELECT = "FIRSTCOLUMNSELECT_BUILDERSFX";
    public static string SECOND_COLUMN_SELECT = "SECONDCOLUMNSELECT_BUILDERSFX";
    public static string SELECT_PLACED_OBJECT = "SELECTPLACEDOBJECT_BUILDERSFX";
    public static string PLACEOBJECT = "PLACEOBJECT_BUILDERSFX";
    private void Start()
    {
        EventManager.instance.AddEventListener(FIRST_COLUMN_SELECT, PlayFirstColumnSound);
        EventManager.instance.AddEventListener(SECOND_COLUMN_SELECT, PlaySecondColumnSound);
        EventManager.instance.AddEventListener(SELECT_PLACED_OBJECT, PlaySelectObjectSound);
        EventManager.instance.AddEventListener(PLACEOBJECT, PlayPlacementSound);
    }

    /// <summary>
    /// Passes the same method groups that Start registered, one per event name, so each
    /// subscription made in Start is matched here.
    /// </summary>
    public void OnDestroy()
    {
        EventManager.instance.RemoveEventListener(FIRST_COLUMN_SELECT, PlayFirstColumnSound);
        EventManager.instance.RemoveEventListener(SECOND_COLUMN_SELECT, PlaySecondColumnSound);
        EventManager.instance.RemoveEventListener(SELECT_PLACED_OBJECT, PlaySelectObjectSound);
        EventManager.instance.RemoveEventListener(PLACEOBJECT, PlayPlacementSound);
    }

    /// <summary>
    /// Each handler receives the event payload as object; the shown wreath subclass ignores it.
    /// </summary>
    public abstract void PlayPlacementSound(object e);
    public abstract void PlayFirstColumnSound(object e);
    public abstract void PlaySecondColumnSound(object e);
    public abstract void PlaySelectObjectSound(object e);
}
