/*
 * Sets a category button's highlight sprite when the button is selected or unselected, and
 * dispatches a column-select sound event on select. Both sprite changes happen only when
 * selectedSprite is assigned.
 */
using Advent.Core;
using UnityEngine;
using UnityEngine.UI;

public class BuilderCategoryButton : MonoBehaviour
{
    public Image selected;
    public Button frame;
    public Image icon;
    public Sprite selectedSprite;
    public Sprite unselectedSprite;

    public void Select()
    {
        if(selectedSprite)
            selected.sprite = selectedSprite;
        EventManager.instance.DispatchEvent(BuilderSFX.FIRST_COLUMN_SELECT);
    }

    public void Unselect()
    {
        if (selectedSprite)
            selected.sprite = unselectedSprite != null ? unselectedSprite: null;
    }
}
