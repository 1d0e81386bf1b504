using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Advent.Core;

/// <summary>
/// Fills kite trays from tray info and the toggles already on.
/// </summary>
public class KiteBuilderTrayHandler : TreeBuilderBasedTrayHandler
{
    public override void FillTrays()
    {
        // Set up list of things that are toggled on.
        List<string> togglesToTurnOn = builderManager.GetToggleNamesForUI();

        FillAllMenus(togglesToTurnOn);
    }

    /// <summary>
    /// Kites have no scavenger hunt.
    /// </summary>
    public override int ScavengerHuntOrnamentsFound()
    {
        return 0;
    }

    public virtual void FillAllMenus(List<string> togglesToTurnOn)
    {
        // Every slot must be filled; an empty tray slot throws here.
        foreach (BuilderMenuTray menuTray in menuTrays)
        {
            Debug.Log("Filling tray " + menuTray.name);
            var info = menuTray.categoryInfo;

            if (menuTray.categoryInfo.itemType == ItemType.Placeable)
            {
                FillPlaceableMenu(menuTray, info.maxSpriteIndex, info.resourcePath, info.spriteNameTemplate);
            }
            else if (menuTray.categoryInfo.itemType == ItemType.Toggle)
            {
                FillToggleMenus(menuTray, info.maxSpriteIndex, info.resourcePath, info.spriteNameTemplate, info.categoryName, togglesToTurnOn);
            }
        }
    }


    void FillPlaceableMenu(BuilderMenuTray tray, int lastSpriteIndex, string resourcePath, string spriteNameTemplate)
    {
        var contentRoot = tray.menuObject.GetComponent<ItemScrollMenu>().ScrollingContent.content;

        // Placeables skip index 0, the empty item.
        for (int i = 1; i <= lastSpriteIndex ; ++i) // start at 1 to exclude the first null item
        {
            AddPlaceableTrayButton(i, resourcePath, spriteNameTemplate, contentRoot.gameObject);
        }
        // assign to close button!
        tray.menuObject.transform.Find("CloseButton").GetComponentInChildren<Button>().onClick.AddListener(
            () => builderInteractionManager.OrnamentIconsOff());
    }

    void FillToggleMenus(BuilderMenuTray tray, int lastSpriteIndex, string resourcePath, string spriteNameTemplate, 
                        string category, List<string> togglesToTurnOn)
    {
        var contentRoot = tray.menuObject.GetComponent<ItemScrollMenu>().ScrollingContent.content;

        // Toggles include index 0 so "none" can be chosen.
        for (int i = 0; i <= lastSpriteIndex ; ++i)
        {
            
            //Loops through passed in array and instantiates the button prefab and assigns the sprite passed in as the iconsprite for the button prefab
            GameObject addedToggle = AddToggleTrayButton(i, resourcePath, spriteNameTemplate, category, 
                                                            togglesToTurnOn, contentRoot.gameObject);
            // add onclick listener to play the tray cycle sound
            if (addedToggle != null){
                // Each toggle button also sends the cycle sound event.
                addedToggle.GetComponent<Button>().onClick.AddListener(() =>
                    EventManager.instance.DispatchEvent(KiteBuilderSoundEvents.TrayCycle));
                
            }
        }
    }
}
