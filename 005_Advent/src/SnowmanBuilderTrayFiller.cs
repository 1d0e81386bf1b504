/*
 * Builds the snowman builder's left-hand category buttons and their item menus when the
 * interaction manager signals initialization. Each category info gets a button that switches to
 * its tray and dispatches the open-tray sound event. Each info also gets a hidden item menu,
 * registered as a tray at the same index in the tray handler's menuTrays.
 */
using Advent.Core;
using alverio.advent.lib;
using alverio.advent.lib.scene;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class SnowmanBuilderTrayFiller : MonoBehaviour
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

    // The interaction manager raises its initialization event on Start, before it fills the trays.
    void Awake()
    {
        interactionManager.OnInitializationEvent.AddListener(CreateLeftMenus);
    }

    public virtual void CreateLeftMenus()
    {
        HelperChildren.DestroyAllChildren(layoutParent);

        // The tray array is fixed at six slots and filled by position, so categoryButtonInfos may
        // hold at most six entries.
        var numItemMenus = 6;
        interactionManager.trayHandler.menuTrays = new BuilderTrayHandler.BuilderMenuTray[numItemMenus];
        foreach (var info in categoryButtonInfos)
        {
            var button = Instantiate(categoryButtonPrefab, layoutParent);
            button.icon.sprite = info.iconSprite;
            button.name = "CAT_" + info.categoryName;
            // Clears any listeners carried over from the prefab before adding this category's
            // handlers.
            button.frame.onClick.RemoveAllListeners();
            // Each foreach iteration has its own info variable, so every button's delegate
            // captures its own category.
            button.frame.onClick.AddListener(delegate { interactionManager.ChangeTray(info.categoryName); });
            button.frame.onClick.AddListener(delegate { EventManager.instance.DispatchEvent(SnowmanBuilderSoundEvents.OpenLeftTray, null); });
            // Storing the button on the info object makes it reachable later through the tray's
            // categoryInfo.
            info.categoryButtonInstance = button;

            var text = button.gameObject.GetComponentInChildren<TMPro.TMP_Text>();
            if (text != null)
            {
                text.SetText(Regex.Replace(info.categoryName, "_", " ")); // replace underscores with spaces
            }
        }

        for (int i = 0; i < categoryButtonInfos.Length; i++)
        {
            var categoryInfo = categoryButtonInfos[i];
            var itemMenu = Instantiate(itemMenuPrefab, itemMenuParent);

            interactionManager.trayHandler.menuTrays[i] = new BuilderTrayHandler.BuilderMenuTray()
            {
                name = categoryInfo.categoryName,
                menuObject = itemMenu,
                categoryInfo = categoryInfo
            };

            // On mobile, menus use a fixed 1.06 scale and their own anchor; elsewhere they match
            // the category column's scale.
            if (DeviceUtils.isMobile())
            {
                itemMenu.transform.localScale = new Vector3(1.06f, 1.06f, 1.06f);
            }
            else
            {
                itemMenu.transform.localScale = layoutParent.localScale;
            }

            var anchoredPosition = GetItemMenuAnchorPosition();
            itemMenu.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
            itemMenu.name = categoryInfo.categoryName + "Menu";
            itemMenu.SetActive(false);
        }
    }

    private Vector3 GetItemMenuAnchorPosition()
    {
        return DeviceUtils.isMobile() ? new Vector3(400, -70, 0) : new Vector3(305, 0, 0);
    }


    /// <summary>
    /// Shows or hides the first tray's menu for the onboarding demo; CreateLeftMenus must have run
    /// first.
    /// </summary>
    public void DisplayOnboardDemo(bool show)
    {
        interactionManager.trayHandler.menuTrays[0].menuObject.SetActive(show);
    }

}
