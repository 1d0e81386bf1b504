/*
 * On Awake, sets each listed RectTransform's sizeDelta to its mobile or desktop size, using one
 * inherited IsMobile result for every entry.
 */
using System.Collections.Generic;
using UnityEngine;
 
public class AdjustSizeByPlatform : AdjustByPlatform
{
    public List<SizeEntry> goToAdjust;
 
    private void Awake()
    {
        var isMobile = IsMobile();
        foreach (var entry in goToAdjust)
            entry.transform.sizeDelta = isMobile ? entry.mobileSize : entry.desktopSize;
    }
 
    [System.Serializable]
    public struct SizeEntry
    {
        public RectTransform transform;
        public Vector2 desktopSize;
        public Vector2 mobileSize;
    }
}
