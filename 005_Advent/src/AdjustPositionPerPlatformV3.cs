/*
 * On Awake, sets the local position of every listed GameObject to one of three configured vectors,
 * picked by device form factor, with desktop as the fallback.
 */
using UnityEngine;
using System.Collections.Generic;
using Advent.Core;

public class AdjustPositionPerPlatformV3 : MonoBehaviour
{
    public Vector3 mobilePosition = Vector3.zero;
    public Vector3 tabletPosition = Vector3.zero;
    public Vector3 desktopPosition = Vector3.zero;
    public List<GameObject> goToAdjust;

    void Awake()
    {
        AdjustGOs();
    }

    void AdjustGOs()
    {
        var adjustment = GetPosition();
        // Adjust the actual objects
        foreach (var go in goToAdjust)
        {
            go.transform.localPosition = adjustment;
        }
    }

    public Vector3 GetPosition()
    {
        // Tablet is tested first because the phone branch also needs isMobileDevice. A mobile
        // device that is not isMobile counts as a tablet; any other mobile device counts as a
        // phone.
        if (DeviceUtils.isMobileDevice() && ! DeviceUtils.isMobile ()) // tablet form factor
        {
            return tabletPosition;
        }
        else if (DeviceUtils.isMobileDevice()) // Phone form factor
        {
            return mobilePosition;
        }
        
        // Asume desktop
        return desktopPosition;
    }
}
