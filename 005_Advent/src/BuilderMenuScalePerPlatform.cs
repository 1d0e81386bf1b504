/*
 * Scales and places the builder's menus once at Awake, depending on whether DeviceUtils reports a
 * mobile device, and hides every menu in MenusToAdjust so they start closed. The static
 * GetItemMenuAnchorPosition gives other code the matching item-menu anchor for the same platform
 * check.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Advent.Core;

public class BuilderMenuScalePerPlatform : MonoBehaviour
{
    public List<GameObject> MenusToAdjust;

    public GameObject CategoryMenu;
    public GameObject EditMenu;

    public float mobileScale = 0.9f;
    public float desktopScale = 0.6f;

    private void Awake()
    {
        if (DeviceUtils.isMobile())
        {
            foreach (GameObject menu in MenusToAdjust)
            {
                menu.transform.localScale = new Vector3(mobileScale, mobileScale, 1);
                // On mobile each item menu is anchored at x 257. GetItemMenuAnchorPosition reports
                // the same x, but with y -50 rather than 0.
                menu.transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(257,0,0);
                menu.SetActive(false);
            }

            CategoryMenu.transform.localScale = new Vector3(mobileScale, mobileScale, 1);

            // Only the mobile branch also lowers EditMenu, by 45 units relative to its existing
            // anchored position.
            EditMenu.transform.localScale = new Vector3(mobileScale, mobileScale, 1);
            //set EditMenu position
            EditMenu.transform.GetComponent<RectTransform>().anchoredPosition = EditMenu.transform.GetComponent<RectTransform>().anchoredPosition + new Vector2(0, -45);
            // Returning here keeps the desktop settings below from overwriting the mobile ones.
            return;
        }

        foreach (GameObject menu in MenusToAdjust)
        {
            menu.transform.localScale = new Vector3(desktopScale, desktopScale, 1);
            menu.transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(183, 0, 0);
            menu.SetActive(false);
        }

        CategoryMenu.transform.localScale = new Vector3(desktopScale, desktopScale, 1);
        EditMenu.transform.localScale = new Vector3(desktopScale, desktopScale, 1);
    }

    public static Vector3 GetItemMenuAnchorPosition()
    {
        if (!DeviceUtils.isMobile())
        {
            return new Vector3(183, 0, 0);
        }
        else 
        {
            return new Vector3(257, -50, 0);  
        }
    }
}
