using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Advent.Core;

/// <summary>
/// Kite version of the builder manager, adding handling of the default crossbar.
/// </summary>
public class KiteBuilderManager : BuilderManager
{
    public string TopToggleLayer = "Middleground";
    public KiteBuilderToggleHandler handler;

    // -----------------------------------------------------------------------------
    // Boolean for selecting or toggling only --------------------------------------
    // -----------------------------------------------------------------------------
    public override bool ToggleOrSelectOn(string category, string item, bool selectMode)
    {
        // Null is only logged here; the crossbar calls below will still throw if the handler is
        // missing.
        KiteBuilderToggleHandler myKiteToggleHandler = handler;

        if (myKiteToggleHandler == null)
        {
            Debug.LogWarning("Forgot to hookup Kite Builder toggle handler.");
        }

        // if we currently have a toggle on with the category key
        // check if the passed item name is the currently on toggle's name
        // if they are, remove the toggle and return false


        GameObject foundToggle = null;
        string foundKey = null;
        // Category keys match without regard to case, so the matched key is kept for removal.
        if (CurrentActiveTogglesContainsKey_CaseInsensitive(category, out foundToggle, out foundKey))
        {
            bool areTheSame = foundToggle.name == item;
            if (!selectMode)
            {
                // In toggle mode any current item in the category is removed first; tapping the
                // same item just turns it off.
                Destroy(foundToggle);
                CurrentActiveToggles.Remove(foundKey);

                if (category.ToLower().Contains("crossbar")){
                    // Removing a crossbar brings the default crossbar back; the index comes from
                    // the digits in the item name, so it needs at least one digit.
                    myKiteToggleHandler.AddOrRemoveDefaultCrossbar("crossbar", int.Parse(Regex.Replace(item, "[^0-9]", "")), true);
                }

                if (areTheSame)
                {
                    return false;
                }
            }
            else // existing item, and select mode is on
            {
                // In select mode a different item replaces the current one.
                if (!areTheSame)
                {
                    Destroy(foundToggle);
                    CurrentActiveToggles.Remove(foundKey);
                    
                    if (category.ToLower().Contains("crossbar")){
                        myKiteToggleHandler.AddOrRemoveDefaultCrossbar("crossbar", int.Parse(Regex.Replace(item, "[^0-9]", "")), true);
                    }
                }

                if (areTheSame) // trying to select the same item
                {
                    return true; // return early to avoid sound
                }
                
            }
        }

        // if we don't, add a new toggle with supplied collections of strings
        GameObject newToggle = TogglesHandler.AddToggle(category, item);

        if (newToggle != null)
        {
            // Stores under the category as passed, which may differ in case from older keys.
            CurrentActiveToggles.Add(category, newToggle);

        }
        return true;
    }


}
