using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Text.RegularExpressions;
using Advent.Core;

/// <summary>
/// Builds the category buttons and hidden item menus for both side trays.
/// </summary>
public class KiteBuilderTrayFiller : MonoBehaviour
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
    

    // A scene holds two of these, one per side. The interaction manager raises its initialization
    // event on Start, before it fills the trays: the left filler (first in the scene) makes the tray
    // array and its menus, the right filler adds its menus after them.
    public bool rightSide;
    void Awake()
    {
        interactionManager.OnInitializationEvent.AddListener(rightSide ? CreateRightMenus : CreateLeftMenus);
    }

    //--------- Make category buttons
    public virtual void CreateLeftMenus()
    {        
        
        // destroy all previous children
        HelperChildren.DestroyAllChildren(layoutParent);

        // Room for eight trays, shared by both sides.
        int lastMenuIndex = 8;
        // Only the left menus make a new array; the right menus write into it, so left must run
        // first.
        interactionManager.trayHandler.menuTrays = new BuilderTrayHandler.BuilderMenuTray[lastMenuIndex];
        
        for (int i = 0; i < categoryButtonInfos.Length; ++i)
        {
            var info = categoryButtonInfos[i];

            var categoryButton = Instantiate(categoryButtonPrefab, layoutParent);
            categoryButton.icon.sprite = info.iconSprite;

            categoryButton.gameObject.name = "CAT_" + info.categoryName;

            // Old listeners are cleared before adding the tray switch and the sound event.
            categoryButton.frame.onClick.RemoveAllListeners();
            categoryButton.frame.onClick.AddListener(() =>
            {
                interactionManager.ChangeTray(info.categoryName);

            });
            categoryButton.frame.onClick.AddListener(() =>
            {
                EventManager.instance.DispatchEvent(KiteBuilderSoundEvents.OpenLeftTray);
            });

            // The info is a class here, so the button reference is kept in the array entry.
            info.categoryButtonInstance = categoryButton;
            
            TMP_Text textChild = categoryButton.gameObject.GetComponentInChildren<TMP_Text>();
            if (textChild != null)
                textChild.SetText(Regex.Replace(info.categoryName, "_", " "));
        }
        

        for (int i = 0; i < categoryButtonInfos.Length; ++i)
        {
            var info = categoryButtonInfos[i];
            
            // create the item tooltip menu
            GameObject scrollMenu = Instantiate(itemMenuPrefab, itemMenuParent);

            // adds into the list of trays via delayed instantiation
            interactionManager.trayHandler.menuTrays[i] = new BuilderTrayHandler.BuilderMenuTray()
            {
                categoryInfo = info,
                name = info.categoryName,
                menuObject = scrollMenu,
            };

            scrollMenu.transform.localScale = layoutParent.localScale;
            var newItemPos = GetItemMenuAnchorPosition();
            // Every menu uses the same anchored position.
            scrollMenu.GetComponent<RectTransform>().anchoredPosition = newItemPos;
            scrollMenu.name = info.categoryName + "Menu";

            scrollMenu.SetActive(false);
        }
    }


    //--------- fill the tray with the right set of Objects (noting categories on the right)
    public void CreateRightMenus()
    {
        // destroy all previous children
        HelperChildren.DestroyAllChildren(layoutParent);

        for (int i = 0; i < categoryButtonInfos.Length; ++i)
        {
            var info = categoryButtonInfos[i];

            var categoryButton = Instantiate(categoryButtonPrefab, layoutParent);
            categoryButton.icon.sprite = info.iconSprite;

            categoryButton.gameObject.name = "CAT_" + info.categoryName;

            categoryButton.frame.onClick.RemoveAllListeners();
            categoryButton.frame.onClick.AddListener(() =>
            {
                interactionManager.ChangeTray(info.categoryName);

            });
            categoryButton.frame.onClick.AddListener(() =>
            {
                EventManager.instance.DispatchEvent(KiteBuilderSoundEvents.OpenRightTray);
            });

            info.categoryButtonInstance = categoryButton;

            TMP_Text textChild = categoryButton.gameObject.GetComponentInChildren<TMP_Text>();
            if (textChild != null)
                textChild.SetText(Regex.Replace(info.categoryName, "_", " "));
        }
        

        for (int i = 0; i < categoryButtonInfos.Length; ++i)
        {
            var info = categoryButtonInfos[i];
            
            // create the item tooltip menu
            GameObject scrollMenu = Instantiate(itemMenuPrefab, itemMenuParent);

            // adds into the list of trays via delayed instantiation
            interactionManager.trayHandler.menuTrays[i + 4] = new BuilderTrayHandler.BuilderMenuTray()
            {
                categoryInfo = info,
                name = info.categoryName,
                menuObject = scrollMenu,
            };

            scrollMenu.transform.localScale = layoutParent.localScale;
            var newItemPos = GetItemMenuAnchorPosition();
            // mirror x position
            newItemPos = new Vector2(-1 * newItemPos.x, newItemPos.y);

            // alignment of the scroll menus has to be different on the right side.
            RectTransform scrollTransform = scrollMenu.GetComponent<RectTransform>();
            scrollTransform.anchorMin = new Vector2(1f, 0.5f);
            scrollTransform.anchorMax = new Vector2(1f, 0.5f);
            scrollTransform.pivot = new Vector2(1f, 0.5f);
            scrollTransform.anchoredPosition = newItemPos;
            scrollMenu.name = info.categoryName + "Menu";

            scrollMenu.SetActive(false);
        }
    }

    private Vector2 GetItemMenuAnchorPosition()
    {
        // Mobile uses a larger offset than desktop.
        if (DeviceUtils.isMobile()) return new Vector3(340, -50, 0);

        else return new Vector3(260, 0, 0);
    }

    // Shows or hides the first tray's menu.
    public void DisplayOnboardDemo(bool show)
    {
        // Tray 0 is the first left category.
        interactionManager.trayHandler.menuTrays[0].menuObject.SetActive(show);
    }
}
