/*
 * Fills the snowman builder's category trays with buttons. FillTrays takes the toggle names the
 * builder manager reports for the UI and walks every tray in menuTrays. Placeable trays get
 * numbered placeable buttons, and toggle trays get numbered toggle buttons that also dispatch the
 * tray-cycle sound event when clicked.
 */
using Advent.Core;
using alverio.advent.lib;
using alverio.advent.lib.scene;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class SnowmanBuilderTrayHandler : TreeBuilderBasedTrayHandler
{
    public override void FillTrays()
    {
        var nameList = builderManager.GetToggleNamesForUI();
        FillAllMenus(nameList);
    }

    public override int ScavengerHuntOrnamentsFound()
    {
        // This handler reports no scavenger hunt ornaments found.
        return 0;
    }

    public void FillAllMenus(List<string> togglesToTurnOn)
    {
        foreach (var tray in menuTrays)
        {
            var category = tray.categoryInfo;
            // Trays whose item type is neither Placeable nor Toggle are left empty.
            if (tray.categoryInfo.itemType == ItemType.Placeable)
            {
                FillPlaceableMenu(tray, category.maxSpriteIndex, category.resourcePath, category.spriteNameTemplate);
            }
            else if (tray.categoryInfo.itemType == ItemType.Toggle)
            {
                FillToggleMenus(tray, category.maxSpriteIndex, category.resourcePath, category.spriteNameTemplate, category.categoryName, togglesToTurnOn);
            }
        }
    }

    private void FillPlaceableMenu(BuilderMenuTray tray, int lastSpriteIndex, string resourcePath, string spriteNameTemplate)
    {
        var list = tray.menuObject.GetComponent<ItemScrollMenu>();
        var content = list.ScrollingContent.content;
        // Placeable buttons run from 1 to maxSpriteIndex inclusive, so a max of 5 gives five
        // buttons.
        for (int i = 1; i <= lastSpriteIndex; i++)
        {
            AddPlaceableTrayButton(i, resourcePath, spriteNameTemplate, content.gameObject);
        }

        // Closing the tray turns the ornament icons off. This listener is added each time the tray
        // is filled.
        tray.menuObject.transform.Find("CloseButton").GetComponentInChildren<Button>().onClick.AddListener(() =>
        {
            builderInteractionManager.OrnamentIconsOff();

        });
    }

    private void FillToggleMenus(BuilderMenuTray tray, int lastSpriteIndex, string resourcePath, string spriteNameTemplate, string category, List<string> togglesToTurnOn)
    {
        var list = tray.menuObject.GetComponent<ItemScrollMenu>();
        var content = list.ScrollingContent.content;

        // Toggle buttons start at index 0, so a max of 5 gives six buttons, one more than a
        // placeable tray.
        for (int i = 0; i <= lastSpriteIndex; i++)
        {
            var trayButtonPrefab = AddToggleTrayButton(i, resourcePath, spriteNameTemplate, category, togglesToTurnOn, content.gameObject);
            var trayButton = trayButtonPrefab.GetComponent<Button>();
            trayButton.onClick.AddListener(delegate { EventManager.instance.DispatchEvent(SnowmanBuilderSoundEvents.TrayCycle, null); });
        }
    }
}
