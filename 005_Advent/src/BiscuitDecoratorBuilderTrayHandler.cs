/*
 * Builds the biscuit decorator's tray menus from inspector-configured sections. FillTrays empties
 * every section and asks the builder manager which toggles are active. FillAllMenus then creates
 * numbered buttons per section: toggle buttons that call ToggleTouched and placeable buttons that
 * call OrnamentIconClicked. Toggle buttons whose name is among the active toggles are shown
 * selected and recorded in categoryToggleButtons, which UnselectToggleButtons later walks to hide
 * their markers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BiscuitDecoratorBuilderTrayHandler : BuilderTrayHandler
{
    [SerializeField]
    BuilderManager builderManager;

    [SerializeField]
    BuilderInteractionManager builderInteractionManager;

    /// <summary>
    /// One entry per tray section; itemType decides whether a section gets toggle buttons or
    /// placeable buttons.
    /// </summary>
    [SerializeField]
    CategorySectionInfo[] categorySectionInfos;

    public override void FillTrays()
    {
        foreach (CategorySectionInfo cv in categorySectionInfos)
        {
            // Old buttons are destroyed first so refilling does not duplicate them.
            HelperChildren.DestroyAllChildren(cv.categoryParent.transform);
        }

        List<string> toggleNamesForUI = builderManager.GetToggleNamesForUI();

        FillAllMenus(toggleNamesForUI);
    }

    public void UnselectToggleButtons()
    {
        foreach (string key in categoryToggleButtons.Keys)
        {
            if (categoryToggleButtons[key] != null)
            {
                // The first child of a toggle button is its selection marker;
                // AddTogglePrefabButton turns it on for active toggles.
                HelperChildren.GetChildren(categoryToggleButtons[key])[0].SetActive(false);
            }
        }
    }

    public void FillAllMenus(List<string> togglesToTurnOn)
    {
        foreach (CategorySectionInfo categorySectionInfo in categorySectionInfos)
        {
            // Sections of any other item type get no buttons.
            if (categorySectionInfo.itemType == ItemType.Toggle)
            {
                FillToggleMenus(
                categorySectionInfo.categoryParent,
                categorySectionInfo.categoryPrefab,
                categorySectionInfo.maxSpriteIndex,
                categorySectionInfo.resourcePath,
                categorySectionInfo.spriteNameTemplate,
                categorySectionInfo.categoryName,
                togglesToTurnOn);

            }
            else if (categorySectionInfo.itemType == ItemType.Placeable)
            {
                FillPlaceableMenu(
                categorySectionInfo.categoryParent,
                categorySectionInfo.categoryPrefab,
                categorySectionInfo.maxSpriteIndex,
                categorySectionInfo.resourcePath,
                categorySectionInfo.spriteNameTemplate);
            }
        }
    }

    private void FillToggleMenus(GameObject sectionParent, GameObject sectionPrefab, int lastSpriteIndex, string resourcePath, string spriteNameTemplate, string category, List<string> togglesToTurnOn)
    {
        // Indices run from 1 to lastSpriteIndex inclusive; a value of 0 or less creates no
        // buttons.
        for (int i = 1; i <= lastSpriteIndex; ++i)
        {
            AddTogglePrefabButton(i, resourcePath, spriteNameTemplate, category, togglesToTurnOn, sectionParent, sectionPrefab);
        }
    }

    private void FillPlaceableMenu(GameObject sectionParent, GameObject sectionPrefab, int lastSpriteIndex, string resourcePath, string spriteNameTemplate)
    {
        for (int i = 1; i <= lastSpriteIndex; ++i)
        {
            AddPlaceableTrayButton(i, resourcePath, spriteNameTemplate, sectionParent, sectionPrefab);
        }
    }

    public GameObject AddTogglePrefabButton(int i, string path, string spriteNameTemplate, string category, List<string> togglesToTurnOn, GameObject menuContentGameObject, GameObject togglePrefab)
    {
        // The item name is the template plus the index, e.g. template "icing" with index 3 gives
        // "icing3", and it also names the sprite loaded from under path.
        string spriteName = spriteNameTemplate + i.ToString();
        GameObject placeableButtonToAdd = Instantiate<GameObject>(togglePrefab);
        if (spriteName.Contains("icing") && !spriteName.Contains("outline"))
        {
            placeableButtonToAdd.GetComponent<Image>().sprite = Resources.Load<Sprite>(path + "/" + spriteName);
        }
        else
        {
            placeableButtonToAdd.GetComponent<Image>().sprite = Resources.Load<Sprite>(path + "/" + spriteName);
        }
        // The lambda reads itemStr at click time, so setting it just below, after the listener is
        // added, still takes effect.
        placeableButtonToAdd.GetComponent<Button>().onClick.AddListener(() =>
            builderInteractionManager.ToggleTouched(category, placeableButtonToAdd.GetComponent<TrayButton>().itemStr, placeableButtonToAdd));

        placeableButtonToAdd.GetComponent<TrayButton>().itemStr = spriteName;
        placeableButtonToAdd.transform.SetParent(menuContentGameObject.transform, false);

        // Matching against the active toggle names restores the selected look after a refill.
        if (togglesToTurnOn.Contains(spriteName))
        {
            HelperChildren.GetChildren(placeableButtonToAdd)[0].SetActive(true);

            categoryToggleButtons.Add(category, placeableButtonToAdd);
        }

        return placeableButtonToAdd;
    }

    public GameObject AddPlaceableTrayButton(int i, string path, string spriteNameTemplate, GameObject menuContentGameObject, GameObject placeablePrefab)
    {
        string spriteName = spriteNameTemplate + i.ToString();
        GameObject placeableButtonToAdd = Instantiate<GameObject>(placeablePrefab);
        placeableButtonToAdd.GetComponent<Image>().sprite = Resources.Load<Sprite>(path + "/" + spriteName);

        // Placeable buttons hand their item name to OrnamentIconClicked instead of toggling.
        placeableButtonToAdd.GetComponent<Button>().onClick.AddListener(() =>
            builderInteractionManager.OrnamentIconClicked(placeableButtonToAdd.GetComponent<TrayButton>().itemStr, placeableButtonToAdd));

        placeableButtonToAdd.GetComponent<TrayButton>().itemStr = spriteName;
        placeableButtonToAdd.transform.SetParent(menuContentGameObject.transform, false);

        return placeableButtonToAdd;
    }

    public override int ScavengerHuntOrnamentsFound()
    {
        return 0;
    }
}

/// <summary>
/// Inspector description of one tray section. Its sprites are found at resourcePath + "/" +
/// spriteNameTemplate + index, for indices 1 to maxSpriteIndex.
/// </summary>
[System.Serializable]
public class CategorySectionInfo
{
    public string categoryName;
    public GameObject categoryParent;
    public GameObject categoryPrefab;
    public BuilderTrayHandler.ItemType itemType;

    [Header("Asset Metadata")]
    public string resourcePath = "Images/Builders/XXXX/Icons/XXXX_tray";
    public string spriteNameTemplate;

    public int maxSpriteIndex;

    public BuilderTrayHandler.AssetInfo[] assetInfos;
}
