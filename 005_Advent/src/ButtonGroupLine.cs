/*
 * Switches a divider line between its normal and extended sprites. When extended, it highlights
 * the background on the side opposite to left. Collapsing resets both sides to the unselected
 * colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonGroupLine : MonoBehaviour
{
    [SerializeField] Color unselectedColor = Color.white;
    [SerializeField] Color highlightedColor = Color.red;

    [Header("Line")]
    [SerializeField] Sprite lineNormal;
    [SerializeField] Sprite lineExtended;
    [SerializeField] Image lineImage;

    [Header("Background")]
    [SerializeField] Image leftSide;
    [SerializeField] Image rightSide;

    public void Toggle(bool extended, bool left)
    {
        lineImage.sprite = extended ? lineExtended : lineNormal;

        // Extending never clears the other side, so an earlier highlight stays until a
        // non-extended call resets both sides.
        if (extended)
        {
            if (left)
            {
                rightSide.color = highlightedColor;
            }
            else
            {
                leftSide.color = highlightedColor;
            }
        }
        else
        {
            leftSide.color = unselectedColor;
            rightSide.color = unselectedColor;
        }
    }
}
