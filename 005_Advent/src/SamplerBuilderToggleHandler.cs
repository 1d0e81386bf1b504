/*
 * Builds sampler toggles for the two categories Bows and Lights. Each toggle clones the ToggleBase
 * option, is named after the item, loads its sprite from the category's resource folder and takes
 * that category's sorting order.
 */
using UnityEngine;

// handles adding "toggles" in the Sampler Builder activity
public class SamplerBuilderToggleHandler : BuilderToggleHandler
{
    /// <summary>
    /// These sorting orders are applied to bow and light toggle sprites and decide which category
    /// draws above the other.
    /// </summary>
    public int bowSortOrder;
    public int lightSortOrder;

    public override GameObject AddToggle(string category, string item)
    {
        string spritePath;
        int sortOrder;
        switch (category)
        {
            case "Bows":
                spritePath = "Images/Builders/Sampler/Toggles/bows/" + item;
                sortOrder = bowSortOrder;
                break;
            case "Lights":
                spritePath = "Images/Builders/Sampler/Toggles/lights/" + item;
                sortOrder = lightSortOrder;
                break;
            // Any other category, including the same name in different casing, creates nothing and
            // returns null.
            default:
                return null;
        }

        GameObject newToggleButton = Instantiate(
            builderManager.TogglesOptions.Find(x => x.name == "ToggleBase"), builderManager.TogglesParent.transform,
            false);

        newToggleButton.name = item;

        newToggleButton.gameObject.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(spritePath);
        newToggleButton.gameObject.GetComponent<SpriteRenderer>().sortingOrder = sortOrder;

        return newToggleButton;
    }
}
