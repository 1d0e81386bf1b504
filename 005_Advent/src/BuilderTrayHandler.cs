using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class BuilderTrayHandler : MonoBehaviour
{
    [NonReorderable]
    public BuilderMenuTray[] menuTrays;
    private GameObject currentPlaceableButton;

    protected Dictionary<string, GameObject> categoryToggleButtons = new Dictionary<string, GameObject>();

    //Responsible for handling the swapping from one menu to the other here.
    public void ChangeTrays(string menuName)
    {
        // Every tray is disabled first, so an unknown name leaves all trays closed.
        foreach (var tray in menuTrays)
        {
            tray.DisableTray();
        }

        foreach (var tray in menuTrays)
        {
            if (tray.name == menuName)
            {
                tray.EnableTray();
                return;
            }
        }
    }

    [System.Serializable]
    public enum ItemType
    {
        Uninitialized,
        Toggle,
        Placeable,
        Select
    }

    [System.Serializable]
    public class CategoryButtonInfo
    {
        public string categoryName;
        public Sprite iconSprite;
        public ItemType itemType;
        public string spriteNameTemplate; // Just the base sprite numbering. ex: Items_0001

        [Header("Asset Metadata")]
        public string resourcePath = "Images/Builders/XXXX/Icons/XXXX_tray"; // Name of the spritesheet asset inside the resources folder
        public bool resourcePathIsSpriteSheet;

        public int maxSpriteIndex;          // Max sprite with same name and different indexes
        public AssetInfo[] assetInfos;
        public BuilderCategoryButton categoryButtonInstance;
    }

    [System.Serializable]
    public class AssetInfo
    {
        public bool booleanData; //If we later support multiple data types, convert this to variant type objects
    }


    public abstract void FillTrays();

    public virtual void UpdateToggleTrayButton(bool showButtonOn, string category, GameObject tb)
    {
        // Child 0 of a tray button is its checkmark; all button helpers here assume it exists.
        HelperChildren.GetChildren(tb)[0].SetActive(showButtonOn); //Checkmark state enable toggle

        if (showButtonOn)
        {
            // Only one toggle button per category shows a checkmark; the previous one is cleared
            // first.
            if (categoryToggleButtons.ContainsKey(category) && categoryToggleButtons[category] != null)
            {
                HelperChildren.GetChildren(categoryToggleButtons[category])[0].SetActive(false);
            }
            categoryToggleButtons[category] = tb;
        }
        else
        {
            categoryToggleButtons[category] = null;
        }
    }

    public virtual void SelectPlaceableTrayButton(GameObject tb)
    {
        if (currentPlaceableButton != null)
        {
            HelperChildren.GetChildren(currentPlaceableButton)[0].SetActive(false);
        }

        //Now that the last button is turned off, set the newly activated button, and show it visually
        currentPlaceableButton = tb;
        HelperChildren.GetChildren(tb)[0].SetActive(true);
    }

    public virtual void UnselectPlaceableTrayButton()
    {
        if (currentPlaceableButton != null)
        {
            // currentPlaceableButton is kept after the checkmark is hidden, so a later select
            // hides it again with no harm.
            HelperChildren.GetChildren(currentPlaceableButton)[0].SetActive(false);
        }
    }

    public virtual void UnselectAllToggleButtons()
    {
        // ToArray takes a copy of the keys because the loop writes to the dictionary.
        foreach (var category in categoryToggleButtons.Keys.ToArray())
        {
            if (categoryToggleButtons[category] != null)
            {
                HelperChildren.GetChildren(categoryToggleButtons[category])[0].SetActive(false);
                categoryToggleButtons[category] = null;
            }
        }
    }

    [System.Serializable]
    public class BuilderMenuTray
    {
        public string name;
        public GameObject menuObject;
        public CategoryButtonInfo categoryInfo; //Tree Handler only fills in category icon, Snowman and Sampler fill in proper data

        public void DisableTray()
        {
            menuObject.SetActive(false);
            if(categoryInfo.categoryButtonInstance)
            {
                categoryInfo.categoryButtonInstance.Unselect();
            }
        }

        public void EnableTray()
        {
            menuObject.SetActive(true);
            if (categoryInfo.categoryButtonInstance)
            {
                categoryInfo.categoryButtonInstance.Select();
            }
        }
    }

    //Returns the number of ornaments found
    public abstract int ScavengerHuntOrnamentsFound();
}
