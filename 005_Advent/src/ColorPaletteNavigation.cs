/*
 * Pages a palette grid vertically by moving its content rect in steps of one page of rows.
 */
using UnityEngine;

public class ColorPaletteNavigation : MonoBehaviour
{
    public UnityEngine.UI.GridLayoutGroup gridGroup;

    int maxPages = 4;
    int pageGridHeight = 6; // Amount of rows per page

    public RectTransform content;
    int pageNumber;

    void Awake() 
    {
        // Mobile gets more, shorter pages than other platforms, replacing the field defaults.
        if (AdjustByPlatform.IsMobile()) 
        {
            maxPages = 5;
            pageGridHeight = 3;
        } else {
            maxPages = 3;
            pageGridHeight = 5; 
        }
    }

    public void PageUp()
    {
        pageNumber = Mathf.Max(pageNumber - 1, 0);
        // The offset is page × cell height × rows per page, e.g. page 2 with 100-unit cells and 3
        // rows gives y = 600.
        content.anchoredPosition = new Vector2(0, pageNumber * gridGroup.cellSize.y * pageGridHeight);
    }

    public void PageDown()
    {
        // Clamps at the last page, maxPages − 1.
        pageNumber = Mathf.Min(pageNumber + 1, maxPages - 1);
        content.anchoredPosition = new Vector2(0, pageNumber * gridGroup.cellSize.y * pageGridHeight);
    }
}
