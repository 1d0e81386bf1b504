/*
 * Fills the sampler's menu trays from each tray's category info. Placeable trays get one button
 * per sprite index from 1 to maxSpriteIndex, plus a close handler. Toggle trays get one toggle
 * button per index, and each button is passed the builder's current toggle names. The scavenger
 * hunt count is fixed at zero here.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SamplerBuilderTrayHandler : TreeBuilderBasedTrayHandler
{
    public override void FillTrays()
    {
        // Names of the toggles currently active in the builder, passed down to every toggle button
        // that the trays create.
        List<string> togglesToTurnOn = builderManager.GetToggleNamesForUI();
        FillAllMenus(togglesToTurnOn);
    }

    public override int ScavengerHuntOrnamentsFound()
    {
        return 0;
    }

    public void FillAllMenus(List<string> togglesToTurnOn)
    {
        foreach (BuilderTrayHandler.BuilderMenuTray tray in menuTrays)
        {
            BuilderTrayHandler.CategoryButtonInfo info = tray.categoryInfo;

            // Trays whose item type is neither Placeable nor Toggle are left empty.
            if (tray.categoryInfo.itemType == BuilderTrayHandler.ItemType.Placeable)
            {
                FillPlaceableMenu(tray, info.maxSpriteIndex, info.resourcePath, info.spriteNameTemplate);
            }
            else if (tray.categoryInfo.itemType == BuilderTrayHandler.ItemType.Toggle)
            {
                FillToggleMenus(tray, info.maxSpriteIndex, info.resourcePath, info.spriteNameTemplate, info.categoryName,
                    togglesToTurnOn);
            }
        }
    }

    private void FillPlaceableMenu(BuilderTrayHandler.BuilderMenuTray tray, int lastSpriteIndex, string resourcePath,
        string spriteNameTemplate)
    {
        RectTransform contentParent =
            tray.menuObject.GetComponent<ItemScrollMenu>().ScrollingContent.content;

        // Indices run from 1 to lastSpriteIndex inclusive, so a maximum of 0 adds no buttons; a
        // maximum of 4 adds buttons 1, 2, 3 and 4.
        for (int spriteIncrement = 1; spriteIncrement <= lastSpriteIndex; spriteIncrement++)
        {
            AddPlaceableTrayButton(spriteIncrement, resourcePath, spriteNameTemplate, contentParent.gameObject);
        }

        // Closing a placeable tray turns the ornament icons off through the interaction manager.
        tray.menuObject.transform.Find("CloseButton").GetComponentInChildren<Button>().onClick.AddListener(() =>
        {
            builderInteractionManager.OrnamentIconsOff();
        });
    }

    private void FillToggleMenus(BuilderTrayHandler.BuilderMenuTray tray, int lastSpriteIndex, string resourcePath,
        string spriteNameTemplate,
        string category, List<string> togglesToTurnOn)
    {
        RectTransform contentParent =
            tray.menuObject.GetComponent<ItemScrollMenu>().ScrollingContent.content;

        // Uses the same 1-based inclusive range as the placeable menu, and the category and
        // active-toggle names go to every button.
        for (int spriteIncrement = 1; spriteIncrement <= lastSpriteIndex; spriteIncrement++)
        {
            AddToggleTrayButton(spriteIncrement, resourcePath, spriteNameTemplate, category, togglesToTurnOn,
                contentParent.gameObject);
        }
    }
}
