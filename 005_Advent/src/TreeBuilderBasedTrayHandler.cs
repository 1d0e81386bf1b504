using System.Collections.Generic;
using Advent.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
/// <summary>
/// The class that generates the tray for use at the bottom of the wreath
/// and list ornaments on the top of the wreath building screen
/// </summary>
public abstract class TreeBuilderBasedTrayHandler : BuilderTrayHandler
{
    public BuilderManager builderManager;                       //tell this class how many toggles are going to be added
    public BuilderInteractionManager builderInteractionManager; //controls interaction events for when you click on an ornament icon in the tray
    public GameObject TrayButtonPrefab;                         //holds the button with an empty image and a script to track what ornament is in the tray

    /// <summary>
    /// Builds one placeable tray icon. The item name is the template plus the index, e.g. "Icon" +
    /// 3 gives "Icon3". That name is both the sprite looked up and the value passed on click.
    /// </summary>
    public GameObject AddPlaceableTrayButton(int i, string path, string spriteNameTemplate, GameObject menuContentGameObject, bool resourcePathIsSpriteSheet = false)
    {
        var finalSpriteName = spriteNameTemplate + i;

        var sprite = LoadIconSprite(path, finalSpriteName, resourcePathIsSpriteSheet);

        var placeableButtonToAdd = Instantiate(TrayButtonPrefab);


        // Set sprties
        placeableButtonToAdd.GetComponent<Image>().sprite = sprite;

        // Add In On Click Event to Each Item in the Menu...
        placeableButtonToAdd.GetComponent<Button>().onClick.AddListener(() => builderInteractionManager.OrnamentIconClicked(placeableButtonToAdd.GetComponent<TrayButton>().itemStr, placeableButtonToAdd));

        // The click listener reads itemStr when clicked, not when added, so setting it after the
        // listener is wired is fine.
        placeableButtonToAdd.GetComponent<TrayButton>().itemStr = finalSpriteName;

        // worldPositionStays false keeps the prefab's local layout under the tray content instead
        // of its world position.
        placeableButtonToAdd.transform.SetParent(menuContentGameObject.transform, false);

        return placeableButtonToAdd;
    }

    /// <summary>
    /// Like AddPlaceableTrayButton, but clicks go to ToggleTouched with the category. When the name
    /// is in togglesToTurnOn, the button's first child is shown as the on indicator, so the prefab
    /// needs at least one child.
    /// </summary>
    public virtual GameObject AddToggleTrayButton(int i, string path, string spriteNameTemplate, string category, List<string> togglesToTurnOn, GameObject menuContentGameObject, bool resourcePathIsSpriteSheet = false)
    {
        var finalSpriteName = spriteNameTemplate + i;
        var sprite = LoadIconSprite(path, finalSpriteName, resourcePathIsSpriteSheet);

        //create a new toggle button, add the sprite, and set its behavior
        var placeableButtonToAdd = Instantiate(TrayButtonPrefab);

        // Set sprites
        placeableButtonToAdd.GetComponent<Image>().sprite = sprite;

        // Add In On Click Event to Each Toggle in the Menu...
        placeableButtonToAdd.GetComponent<Button>().onClick.AddListener(() => builderInteractionManager.ToggleTouched(category, placeableButtonToAdd.GetComponent<TrayButton>().itemStr, placeableButtonToAdd));

        placeableButtonToAdd.GetComponent<TrayButton>().itemStr = finalSpriteName;

        placeableButtonToAdd.transform.SetParent(menuContentGameObject.transform, false);

        // Turn on the indicator if this toggle is already active
        if (togglesToTurnOn.Contains(finalSpriteName)) { HelperChildren.GetChildren(placeableButtonToAdd)[0].SetActive(true); }


        return placeableButtonToAdd;
    }

    /// <summary>
    /// Same as AddToggleTrayButton except clicks route to SelectTouched.
    /// </summary>
    public GameObject AddSelectTrayButton(int i, string path, string spriteNameTemplate, string category, List<string> togglesToTurnOn, GameObject menuContentGameObject, bool resourcePathIsSpriteSheet = false)
    {
        var finalSpriteName = spriteNameTemplate + i;
        var sprite = LoadIconSprite(path, finalSpriteName, resourcePathIsSpriteSheet);

        //create a new toggle button, add the sprite, and set its behavior
        var placeableButtonToAdd = Instantiate(TrayButtonPrefab);

        //Set sprites
        placeableButtonToAdd.GetComponent<Image>().sprite = sprite;

        //Add In On Click Event to Each Toggle in the Menu...
        placeableButtonToAdd.GetComponent<Button>().onClick.AddListener(() => builderInteractionManager.SelectTouched(category, placeableButtonToAdd.GetComponent<TrayButton>().itemStr, placeableButtonToAdd));

        placeableButtonToAdd.GetComponent<TrayButton>().itemStr = finalSpriteName;

        placeableButtonToAdd.transform.SetParent(menuContentGameObject.transform, false);

        //Turn on the indicator if this toggle is already active
        if (togglesToTurnOn.Contains(finalSpriteName)) { HelperChildren.GetChildren(placeableButtonToAdd)[0].SetActive(true); }

        return placeableButtonToAdd;
    }

    /// <summary>
    /// Keyed by "path/spriteName" and filled only in sprite-sheet mode.
    /// </summary>
    public Dictionary<string, Sprite> builderIconSprites = new Dictionary<string, Sprite>();
    public virtual Sprite LoadIconSprite(string path, string spriteName, bool resourcePathIsSpriteSheet)
    {
        string builderIconResourcesPath = (path + "/" + spriteName);

        if (resourcePathIsSpriteSheet)
        {
            // The first request for a sheet loads every sprite in it, and later names from the
            // same sheet come from the cache. If two sprites share a name, the first one loaded is
            // kept.
            if (!builderIconSprites.ContainsKey(builderIconResourcesPath))
            {
                foreach (Sprite spriteLoaded in Resources.LoadAll<Sprite>(path))
                {
                    var loadedResource = path + "/" + spriteLoaded.name;
                    if (!builderIconSprites.ContainsKey(loadedResource))
                    {
                        builderIconSprites.Add(loadedResource, spriteLoaded);
                    }
                }
            }

            // A name that is not in the sheet returns null rather than throwing.
            if (!builderIconSprites.ContainsKey(builderIconResourcesPath))
            {
                return null;
            }
            else
            {
                return builderIconSprites[builderIconResourcesPath];
            }
            
        }
        else
        {
            // Single-sprite resources are not cached. Resources.Load returns null when nothing is
            // at the path.
            return Resources.Load<Sprite>(builderIconResourcesPath);
        }
    }
}
