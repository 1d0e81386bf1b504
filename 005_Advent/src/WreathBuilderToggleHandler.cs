using UnityEngine;

/// <summary>
/// Is the caller for the AddToggle method in the BuilderManager which then gets run here
/// in this specific builder implementation
/// </summary>
public class WreathBuilderToggleHandler : BuilderToggleHandler
{
    public override GameObject AddToggle(string category, string item)
    {
        // Upper-casing makes the category match case-insensitive. Only BOWS creates a toggle; any
        // other category returns null.
        category = category.ToUpper();

        if (category == "BOWS")
        {
            GameObject newItem = Instantiate(builderManager.TogglesOptions.Find(x => x.name == item), builderManager.TogglesParent.transform, false);
            // Drops the "(Clone)" suffix so the manager can match toggles by name.
            newItem.name = item;
            return newItem;
        }
        else return null;
    }
}
