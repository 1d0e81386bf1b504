/*
 * A Button that tints several graphics at once. On each selection-state change it picks the
 * matching color from its color block and cross-fades every graphic listed in the sibling
 * MultiImageTargetGraphics component.
 */
using UnityEngine;

using UnityEngine.UI;

[RequireComponent(typeof(MultiImageTargetGraphics))]
public class MultiImageButton : Button
{
    private Graphic[] graphics;
    private MultiImageTargetGraphics targetGraphics;

    protected override void Start()
    {
        base.Start();
    }

    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        // With no component or an empty list, no tint is applied at all.
        if (!GetGraphics()) return;

        Color tintColor;

        switch (state)
        {
            case SelectionState.Disabled:
                tintColor = colors.disabledColor;
                break;
            case SelectionState.Highlighted:
                tintColor = colors.highlightedColor;
                break;
            case SelectionState.Pressed:
                tintColor = colors.pressedColor;
                break;
            case SelectionState.Selected:
                tintColor = colors.selectedColor;
                break;
            case SelectionState.Normal:
                tintColor = colors.normalColor;
                break;
            default:
                tintColor = UnityEngine.Color.white;
                break;
        }

        foreach (var graphic in graphics)
        {
            // Instant transitions use zero duration; the last two arguments ignore time scale and
            // fade alpha as well.
            graphic.CrossFadeColor(tintColor, instant ? 0f : colors.fadeDuration, true, true);
        }
    }

    private bool GetGraphics()
    {
        // Unity's object comparison is true for a missing or destroyed component, so the lookup is
        // retried until one is found.
        if (targetGraphics == false)
        {
            targetGraphics = GetComponent<MultiImageTargetGraphics>();
        }

        graphics = targetGraphics != null ? targetGraphics.GetTargetGraphics : null;
        return graphics != null && graphics.Length > 0;
    }
}
