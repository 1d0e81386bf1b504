using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Fills tray menus for the tree builder, splitting placeable and toggle categories.
/// </summary>
public class TreeBuilderTrayHandler : TreeBuilderBasedTrayHandler
{
    public override void FillTrays()
    {
        List<string> currentToggles = builderManager.GetToggleNamesForUI();
        FillAllMenus(currentToggles);
    }

    /// <summary>
    /// Always returns zero here.
    /// </summary>
    public override int ScavengerHuntOrnamentsFound()
    {
        int count = 0; 

        return count;
    }

    public void FillAllMenus(List<string> togglesToTurnOn)
    {

        // Categories that are neither placeable nor toggle get no buttons.
        foreach (BuilderTrayHandler.BuilderMenuTray menuTray in menuTrays)
        {
            
            BuilderTrayHandler.CategoryButtonInfo info = menuTray.categoryInfo;
            if (menuTray.categoryInfo.itemType == BuilderTrayHandler.ItemType.Placeable)
            {
                FillPlaceableMenu(menuTray, info.maxSpriteIndex, info.resourcePath, info.spriteNameTemplate, info.resourcePathIsSpriteSheet);
            }
            else if (menuTray.categoryInfo.itemType == BuilderTrayHandler.ItemType.Toggle)
            {
                FillToggleMenus(menuTray, 
                    info.maxSpriteIndex, 
                    info.resourcePath,
                    info.spriteNameTemplate,
                    info.categoryName, 
                    togglesToTurnOn, info.resourcePathIsSpriteSheet);
            }
        }
    }

    void FillPlaceableMenu(BuilderTrayHandler.BuilderMenuTray tray, int lastSpriteIndex, string resourcePath, string spriteNameTemplate, bool resourcePathIsSpriteSheet = false)
    {

        var itemMenu = tray.menuObject.GetComponent<ItemScrollMenu>();
        // Clicking the X on a menu should close the menu as well as return the UI to the state 
        // it was in when the menu was opened
        itemMenu.onCloseActions += () =>
        {
            tray.DisableTray();
        };

        RectTransform menuContent = itemMenu.ScrollingContent.content;

        // Starting at 1 because the first item for a placeable category is always a "none" option.
        for(int spriteIndex = 1; spriteIndex <= lastSpriteIndex; spriteIndex++)
        {
            AddPlaceableTrayButton(spriteIndex, resourcePath, spriteNameTemplate, menuContent.gameObject, resourcePathIsSpriteSheet);
        }

        //The X on the icon menus is a grand child and needs given the functionality for the turning off ornament
        //icons
        tray.menuObject.transform.Find("CloseButton").GetComponentInChildren<Button>().onClick.AddListener(()=> { builderInteractionManager.OrnamentIconsOff(); });
    }

    void FillToggleMenus(BuilderTrayHandler.BuilderMenuTray tray, int lastSpriteIndex, string resourcePath, string spriteNameTemplate, string category, List<string> togglesToTurnOn, bool resourcePathIsSpriteSheet = false)
    {

        var itemMenu = tray.menuObject.GetComponent<ItemScrollMenu>();
        // Clicking the X on a menu should close the menu as well as return the UI to the state 
        // it was in when the menu was opened
        itemMenu.onCloseActions += () =>
        {
            tray.DisableTray();
        };

        RectTransform menuContent = itemMenu.ScrollingContent.content;

        // Starting at 1 because the first item for a toggle category is always a "none" option.
        for(int spriteIndex = 1; spriteIndex <= lastSpriteIndex; spriteIndex++)
        {
            AddToggleTrayButton( spriteIndex, resourcePath, spriteNameTemplate, category, togglesToTurnOn, menuContent.gameObject, resourcePathIsSpriteSheet);
        }




    }
}
