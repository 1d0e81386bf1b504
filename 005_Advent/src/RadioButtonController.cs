/*
 * Keeps one button of a group shown as checked and reports the chosen index through
 * selectionAction.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RadioButtonController : MonoBehaviour
{
    public RadioButton[] buttons;

    public Sprite checkedSprite;
    public Sprite uncheckedSprite;
    public Color checkedTextColor;
    public Color uncheckedTextColor;

    public Action<int> selectionAction;
    public int defaultSelectionIndex;

    private void Start()
    {
        // Clamps the default into range. With 4 buttons, a default of 9 becomes 3. With none, it
        // becomes -1, is raised to 0, and the bounds check then skips Select.
        defaultSelectionIndex = Mathf.Min(buttons.Length - 1, defaultSelectionIndex);

        if (defaultSelectionIndex < 0)
        {
            defaultSelectionIndex = 0;
        }

        if (defaultSelectionIndex >= 0 && defaultSelectionIndex < buttons.Length && buttons[defaultSelectionIndex] != null)
        {
            Select(defaultSelectionIndex);
        }
    }

    public void Select(int index)
    {
        CheckButtonVisual(index);
        selectionAction?.Invoke(index);
    }

    public void CheckButtonVisual(int index)
    {
        foreach (RadioButton button in buttons)
        {
            button.UncheckButton();
        }

        // Every entry of buttons must be non-null, and index must be in range.
        buttons[index].CheckButton();
    }
}
