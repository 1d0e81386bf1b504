using UnityEngine;

/// <summary>
/// Script that manages building the wreath.
/// </summary>
public class WreathBuilderManager : BuilderManager
{
    public string TopToggleLayer = "Middleground";
    /// <summary>
    /// When a toggle is clicked, this toggles the button on or off.
    /// So if the ribbon is toggled off and clicked, it toggles it on.  If it's on and clicked, it toggles it off.
    /// In the case of select mode (= true), it keeps it on
    /// </summary>
    /// <param name="category"></param>
    /// <param name="item"></param>
    public override bool ToggleOrSelectOn(string category, string item, bool selectMode)
    {
        // remove the toggle if it's active already, and make sure it is the same item we're looking for
        if (CurrentActiveTogglesContainsKey_CaseInsensitive(category, out GameObject currentToggle, out string currentActiveCategory))
        {
            // Depends on AddToggle renaming the instance to the item name. An instance still
            // carrying the "(Clone)" suffix would never match.
            bool do_these_actually_match = currentToggle.name == item;

            // If we're not selecting, destroy the icon and delete the item from the current active toggles
            if (!selectMode)
            {
                Destroy(currentToggle);
                CurrentActiveToggles.Remove(currentActiveCategory);

                if (do_these_actually_match)
                {
                    // If we're not in select mode and they're the same item, we want to toggle off so we exit here.
                    return false;
                }
            }
            else if (selectMode)
            {
                if (!do_these_actually_match)
                {
                    Destroy(currentToggle);
                    CurrentActiveToggles.Remove(currentActiveCategory);
                }

                // If we're in select mode and they're the same item, we want to exit out here.
                if (do_these_actually_match)
                {
                    return true;
                }
            }

        }

        //Verify TogglesHandler class is instantiated on the builder manager, then create that toggle and put it in the builder...
        var newToggle = TogglesHandler.AddToggle(category, item);
        

        // if there's a new toggle, add it to the set of toggles saved 
        if (newToggle != null)
        {
            // Puts the sprite and its child sprites on TopToggleLayer and shifts each order by
            // sortingNumberOffset, so their order relative to each other is kept.
            CurrentActiveToggles.Add(category, newToggle);
            if (newToggle.GetComponent<SpriteRenderer>())
            {
                newToggle.GetComponent<SpriteRenderer>().sortingLayerName = TopToggleLayer;
                newToggle.GetComponent<SpriteRenderer>().sortingOrder += sortingNumberOffset;
            }
            foreach (GameObject child in HelperChildren.GetChildren(newToggle))
            {
                if (child.gameObject.GetComponent<SpriteRenderer>())
                {
                    child.gameObject.GetComponent<SpriteRenderer>().sortingLayerName = TopToggleLayer;
                    child.gameObject.GetComponent<SpriteRenderer>().sortingOrder += sortingNumberOffset;
                }
            }
        }
        // Also reached when AddToggle returns null for an unsupported category. Nothing is
        // recorded in that case, but true is still returned.
        return true;
    }
}
