/*
 * Snowman builder toggle logic that overrides BuilderManager.ToggleOrSelectOn, keeping at most one
 * item per category in CurrentActiveToggles. Select mode keeps the current item if it is requested
 * again. Toggle mode turns that item off and reports false.
 */
using System.Collections.Generic;
using UnityEngine;

public class SnowmanBuilderManager : BuilderManager
{
    public string TopToggleLayer = "Middleground";
    
    public SnowmanBuilderToggleHandler handler;
    
    public override bool ToggleOrSelectOn(string category, string item, bool selectMode)
    {
        // This only warns. The method carries on and uses TogglesHandler regardless.
        if (handler == null)
        {
            Debug.LogWarning("Forgot to hookup Kite Builder toggle handler.");
        }

        // The lookup ignores case, and keyName returns the key as stored so the removal below
        // matches it.
        if (CurrentActiveTogglesContainsKey_CaseInsensitive(category, out GameObject currentGameObject, out string keyName))
        {
            bool notChangedToggle = currentGameObject.name == item;
            // Toggle mode always removes the current item. Asking for the same item ends there and
            // returns false; a different item falls through and is added.
            if (selectMode is false)
            {
                Destroy(currentGameObject);
                CurrentActiveToggles.Remove(keyName);
                if (notChangedToggle)
                {
                    return false;
                }
            }
            else
            {
                // Select mode keeps an already chosen item and reports true. A different item
                // replaces it.
                if (notChangedToggle is false)
                {
                    Destroy(currentGameObject);
                    CurrentActiveToggles.Remove(keyName);
                }
                else
                {
                    return true;
                } 
            }
        }

        GameObject addedGO = TogglesHandler.AddToggle(category, item);
        // If the handler returns null, nothing is recorded, but the method still returns true.
        if (addedGO != null)
        {
            CurrentActiveToggles.Add(category, addedGO);
        }
        
        return true;
    }
}
