/*
 * Builds the category buttons and hidden item menus for one side of the dress-up screen and
 * registers each menu as a tray on the interaction manager's tray handler. Each category button
 * opens its tray by category name through ChangeTray. The left side allocates an 11-slot tray
 * array and fills it from slot 0. The right side writes its trays from slot 6 on and mirrors the
 * menu position across the right edge.
 */
using Advent.Core;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;
using static BuilderTrayHandler;

public class SnoopyDressUpTrayFiller : MonoBehaviour
{

    public BuilderInteractionManager interactionManager;

    /// <summary>
    /// Tray slot where the right side's trays begin; for example, the right side's third category
    /// goes to slot 8.
    /// </summary>
    int leftCategories = 6;

    [Header("Menu")]
    public RectTransform layoutParent;
    public BuilderCategoryButton categoryButtonPrefab;

    [NonReorderable]
    public CategoryButtonInfo[] categoryButtonInfos;

    [Header("Item Menus")]
    public RectTransform itemMenuParent;
    public GameObject itemMenuPrefab;

    // A scene holds two of these, one per side. The interaction manager raises its initialization
    // event on Start, before it fills the trays: the left filler (first in the scene) makes the tray
    // array and its menus, the right filler adds its menus after them.
    public bool rightSide;
    void Awake()
    {
        // Subscribed in Awake so the listener is in place before the manager raises the event on
        // Start.
        interactionManager.OnInitializationEvent.AddListener(rightSide ? CreateRightMenus : CreateLeftMenus);
    }

    public virtual void CreateLeftMenus()
    {
        // Clears any earlier category buttons under the layout parent before fresh ones are added.
        HelperChildren.DestroyAllChildren(layoutParent);
        // The fixed size covers both sides: 6 left slots plus up to 5 right slots at indices 6 to
        // 10.
        int len = 11;
        interactionManager.trayHandler.menuTrays = new BuilderMenuTray[len];

        foreach (CategoryButtonInfo info in categoryButtonInfos)
        {
            BuilderCategoryButton menuButton = Instantiate(categoryButtonPrefab, layoutParent);
            menuButton.icon.sprite = info.iconSprite;
            menuButton.gameObject.name = "CAT_" + info.categoryName;
            menuButton.frame.onClick.RemoveAllListeners();
            // The lambda captures the foreach variable, which in C# 5 and later is a new variable
            // on each pass, so each button opens its own category.
            menuButton.frame.onClick.AddListener(() =>
            {
                interactionManager.ChangeTray(info.categoryName);
            });
            info.categoryButtonInstance = menuButton;

            TMP_Text label = menuButton.gameObject.GetComponentInChildren<TMP_Text>();
            if (label != null)
            {
                // Underscores in category names become spaces, so Winter_Hats is shown as Winter
                // Hats.
                label.SetText(Regex.Replace(info.categoryName, "_", " "));
            }
        }

        for (int i = 0; i < categoryButtonInfos.Length; i++)
        {
            CategoryButtonInfo info = categoryButtonInfos[i];

            // Add the item menu that that category opens.
            GameObject itemMenu = Instantiate(itemMenuPrefab, itemMenuParent);
            // The tray index matches the category's position in categoryButtonInfos.
            interactionManager.trayHandler.menuTrays[i] = new BuilderMenuTray
            {
                name = info.categoryName,
                menuObject = itemMenu,
                categoryInfo = info
            };

            // Mobile uses a fixed 0.91 scale; other devices copy the scale of the button layout.
            if (DeviceUtils.isMobile())
            {
                itemMenu.transform.localScale = new Vector3(.91f, .91f, .91f);
            }
            else
            {
                itemMenu.transform.localScale = layoutParent.localScale;
            }
            Vector3 menuAnchorPosition = GetItemMenuAnchorPosition();


            itemMenu.GetComponent<RectTransform>().anchoredPosition = menuAnchorPosition;
            itemMenu.name = info.categoryName + "Menu";

            // Menus start hidden.
            itemMenu.SetActive(false);


        }



    }

    public void CreateRightMenus()
    {
        HelperChildren.DestroyAllChildren(layoutParent);

        foreach (CategoryButtonInfo info in categoryButtonInfos)
        {
            BuilderCategoryButton menuButton = Instantiate(categoryButtonPrefab, layoutParent);
            menuButton.icon.sprite = info.iconSprite;
            menuButton.gameObject.name = "CAT_" + info.categoryName;
            menuButton.frame.onClick.RemoveAllListeners();
            menuButton.frame.onClick.AddListener(() =>
            {
                interactionManager.ChangeTray(info.categoryName);
            });
            info.categoryButtonInstance = menuButton;

            TMP_Text label = menuButton.gameObject.GetComponentInChildren<TMP_Text>();
            if (label != null)
            {
                label.SetText(Regex.Replace(info.categoryName, "_", " "));
            }
        }

        for (int i = 0; i < categoryButtonInfos.Length; i++)
        {
            CategoryButtonInfo info = categoryButtonInfos[i];

            // Add the item menu that that category opens.
            GameObject itemMenu = Instantiate(itemMenuPrefab, itemMenuParent);
            // Offset by leftCategories, so the right side's first category lands in slot 6 of the
            // array that the left side made.
            interactionManager.trayHandler.menuTrays[i + leftCategories] = new BuilderMenuTray
            {
                name = info.categoryName,
                menuObject = itemMenu,
                categoryInfo = info
            };

            if (DeviceUtils.isMobile())
            {
                itemMenu.transform.localScale = new Vector3(.91f, .91f, .91f);
            }
            else
            {
                itemMenu.transform.localScale = layoutParent.localScale;
            }
            Vector3 menuAnchorPosition = GetItemMenuAnchorPosition();
            // Mirrors the left position horizontally; on desktop, (275, -35) becomes (-275, -35).
            menuAnchorPosition = new Vector2((-1 * menuAnchorPosition.x), menuAnchorPosition.y);

            RectTransform menuRectTransform = itemMenu.GetComponent<RectTransform>();
            // Anchors and pivots at the middle of the right edge, so the negative x places the
            // menu inward from the right side by the same distance the left menus sit from the
            // left.
            menuRectTransform.anchorMin = new Vector2(1, 0.5f);
            menuRectTransform.anchorMax = new Vector2(1, 0.5f);
            menuRectTransform.pivot = new Vector2(1, 0.5f);

            menuRectTransform.anchoredPosition = menuAnchorPosition;
            itemMenu.name = info.categoryName + "Menu";

            itemMenu.SetActive(false);
        }
    }


    /// <summary>
    /// Offset of an item menu from its anchor: (348, -73) on mobile and (275, -35) elsewhere. The
    /// right side negates x.
    /// </summary>
    private Vector3 GetItemMenuAnchorPosition()
    {
        if (DeviceUtils.isMobile())
        {
            return new Vector3(348, -73, 0);
        }
        else
        {
            return new Vector3(275, -35, 0);
        }
    }


    public void DisplayOnboardDemo(bool show)
    {
        // Shows or hides the menu in tray slot 0, which is the left side's first category.
        interactionManager.trayHandler.menuTrays[0].menuObject.SetActive(show);
    }
}
