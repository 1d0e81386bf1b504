/*
 * On Awake, sets each listed RectTransform's anchored position to its mobile or desktop value,
 * chosen from the inherited IsMobile check.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdjustPositionByPlatform : AdjustByPlatform
{
    public List<PositionEntry> goToAdjust;

    private void Awake()
    {
        // Evaluated once, so every entry gets the same platform answer.
        var isMobile = IsMobile();
        foreach (var entry in goToAdjust)
            entry.transform.anchoredPosition = isMobile ? entry.mobilePosition : entry.desktopPosition;
    }

    [System.Serializable]
    public struct PositionEntry
    {
        public RectTransform transform;
        public Vector2 desktopPosition;
        public Vector2 mobilePosition;
    }
}
