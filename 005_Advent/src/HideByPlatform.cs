/*
 * Deactivates the listed objects during Awake when the device matches the chosen platform.
 */
using Advent.Core;
using System.Collections.Generic;
using UnityEngine;
 
public class HideByPlatform : AdjustByPlatform
{
    public List<GameObject> goToAdjust;
    public PlatformHide platformToHideOn;
 
    private void Awake()
    {
        var isMobile = DeviceUtils.isMobileDevice();
        // Any value other than Mobile counts as desktop, so choosing Desktop hides the objects
        // only on non-mobile devices.
        if((isMobile && platformToHideOn == PlatformHide.Mobile) || (!isMobile && platformToHideOn != PlatformHide.Mobile))
        {
            foreach (var entry in goToAdjust)
                entry.SetActive(false);
        }       
    }
 
    public enum PlatformHide
    {
        Mobile,
        Desktop,
    }
}
