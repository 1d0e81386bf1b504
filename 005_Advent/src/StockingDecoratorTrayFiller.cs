/*
 * Builds the category buttons and hidden item menus for one side of the stocking decorator's tray
 * UI, and records each menu in the interaction manager's shared tray array. The left side
 * allocates that eight-slot array and fills it from index 0. The right side writes from index 4,
 * so it depends on the left having run first. Each category button switches the tray and plays a
 * selection sound.
 */
using System.Text.RegularExpressions;
using Advent.Core;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class StockingDecoratorTrayFiller : MonoBehaviour
{

    public BuilderInteractionManager interactionManager;

    [Header("Menu")]
    public RectTransform layoutParent;
    public BuilderCategoryButton categoryButtonPrefab;

    [NonReorderable]
    public BuilderTrayHandler.CategoryButtonInfo[] categoryButtonInfos;

    [Header("Item Menus")]
    public RectTransform itemMenuParent;
    public GameObject itemMenuPrefab;


    public AudioClip TraySelectionAudioClip;

    /// <summary>
    /// This is the offset of the right side's entries in the shared tray array. Right entry i lands
    /// in slot i + 4, so its first category goes to slot 4 and its fourth to slot 7, the last of
    /// the eight slots.
    /// </summary>
    private int leftCategories = 4;

    // A scene holds two of these, one per side. The interaction manager raises its initialization
    // event on Start, before it fills the trays: the left filler (first in the scene) makes the tray
    // array and its menus, the right filler adds its menus after them.
    public bool rightSide;
    void Awake()
    {
        interactionManager.OnInitializationEvent.AddListener(rightSide ? CreateRightMenus : CreateLeftMenus);
    }

    public virtual void CreateLeftMenus()
    {
        // Clears buttons already under the layout, so a repeat call rebuilds them rather than
        // duplicating them; the item menus under itemMenuParent are not cleared.
        HelperChildren.DestroyAllChildren(layoutParent);

        int numCategories = 8;
        // Replaces the whole tray array and drops any trays set before. The left entries take
        // slots 0 onward, so they must leave slots 4 to 7 free for the right filler.
        interactionManager.trayHandler.menuTrays = new BuilderTrayHandler.BuilderMenuTray[numCategories];
        foreach (BuilderTrayHandler.CategoryButtonInfo info in categoryButtonInfos)
        {
            // Create button
            BuilderCategoryButton button = Instantiate(categoryButtonPrefab, layoutParent);
            button.icon.sprite = info.iconSprite;
            button.gameObject.name = "CAT_" + info.categoryName;
            // Clears runtime listeners on the new copy. The lambda captures this iteration's info,
            // so each button opens its own category.
            button.frame.onClick.RemoveAllListeners();
            button.frame.onClick.AddListener(() =>
            {
                interactionManager.ChangeTray(info.categoryName);
                SFXPlayer.instance.PlayOneShot(TraySelectionAudioClip);

            });

            info.categoryButtonInstance = button;

            // Fill in button text
            TMP_Text btnText = button.gameObject.GetComponentInChildren<TMP_Text>();
            if (btnText != null)
            {
                // Underscores become spaces for display, so "Cuff_Color" shows as "Cuff Color";
                // ChangeTray still receives the unchanged name.
                btnText.SetText(Regex.Replace(info.categoryName, "_", " "));
            }
        }

        
        for (int i = 0; i < categoryButtonInfos.Length; i++)
        {
            BuilderTrayHandler.CategoryButtonInfo menuItem = categoryButtonInfos[i];

            GameObject newMenuGo = Instantiate(itemMenuPrefab, itemMenuParent);
            interactionManager.trayHandler.menuTrays[i] = new BuilderTrayHandler.BuilderMenuTray()
            {
                name = menuItem.categoryName,
                menuObject = newMenuGo,
                categoryInfo = menuItem
            };
            newMenuGo.transform.localScale = layoutParent.localScale;
            Vector3 menuAnchor = GetItemMenuAnchorPosition();
            RectTransform menuRect = newMenuGo.GetComponent<RectTransform>();
            menuRect.anchoredPosition = menuAnchor;
            newMenuGo.name = menuItem.categoryName + "Menu";
            newMenuGo.SetActive(false);
        }
    }

    /// <summary>
    /// Uses the tray array that CreateLeftMenus allocates and never creates one itself.
    /// </summary>
    public void CreateRightMenus()
    {
        HelperChildren.DestroyAllChildren(layoutParent);
        foreach (BuilderTrayHandler.CategoryButtonInfo info in categoryButtonInfos)
        {
            // Create button
            BuilderCategoryButton button = Instantiate(categoryButtonPrefab, layoutParent);
            button.icon.sprite = info.iconSprite;
            button.gameObject.name = "CAT_" + info.categoryName;
            button.frame.onClick.RemoveAllListeners();
            button.frame.onClick.AddListener(() =>
            {
                interactionManager.ChangeTray(info.categoryName);
                SFXPlayer.instance.PlayOneShot(TraySelectionAudioClip);

            });

            info.categoryButtonInstance = button;

            // Fill in button text
            TMP_Text btnText = button.gameObject.GetComponentInChildren<TMP_Text>();
            if (btnText != null)
            {
                btnText.SetText(Regex.Replace(info.categoryName, "_", " "));
            }
        }

        for (int i = 0; i < categoryButtonInfos.Length; i++)
        {
            BuilderTrayHandler.CategoryButtonInfo menuItem = categoryButtonInfos[i];

            GameObject newMenuGo = Instantiate(itemMenuPrefab, itemMenuParent);
            interactionManager.trayHandler.menuTrays[i + leftCategories] = new BuilderTrayHandler.BuilderMenuTray()
            {
                name = menuItem.categoryName,
                menuObject = newMenuGo,
                categoryInfo = menuItem
            };
            newMenuGo.transform.localScale = layoutParent.localScale;
            Vector3 menuAnchor = GetItemMenuAnchorPosition();
            // Flips x and anchors and pivots the menu at the middle of the parent's right edge. On
            // mobile, (320, -50) becomes (-320, -50), which puts the menu 320 units in from the
            // right edge.
            menuAnchor = new Vector2(-1 * menuAnchor.x, menuAnchor.y);

            RectTransform menuRect = newMenuGo.GetComponent<RectTransform>();
            menuRect.anchorMin = new Vector2(1, 0.5f);
            menuRect.anchorMax = new Vector2(1, 0.5f);
            menuRect.pivot = new Vector2(1, 0.5f);

            menuRect.anchoredPosition = menuAnchor;
            newMenuGo.name = menuItem.categoryName + "Menu";
            newMenuGo.SetActive(false);
        }
    }



    private Vector3 GetItemMenuAnchorPosition()
    {
        if (DeviceUtils.isMobile()) 
            return new Vector3(320, -50, 0);
        else
            return new Vector3(260, 0, 0);
    }

    public void DisplayOnboardDemo(bool show){
    
        // Slot 0 holds the left filler's first category, so only that menu is shown or hidden.
        interactionManager.trayHandler.menuTrays[0].menuObject.SetActive(show);
    }
}
