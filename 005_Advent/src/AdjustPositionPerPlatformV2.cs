/*
 * Sets a UI element's anchored position once at Awake according to the device class. A phone gets
 * mobilePosition and a tablet gets tabletPosition, each only when its flag is set. Desktop leaves
 * the position untouched, and SetPosition does nothing when no RectTransform was found.
 */
using Advent.Core;
using UnityEngine;

public class AdjustPositionPerPlatformV2 : MonoBehaviour
{
    [Header("Tablet Position")]
    [SerializeField] private bool adjustTabletLocation = false;
    [SerializeField] private Vector2 tabletPosition = new Vector2(0, 0);

    [Header("Mobile Position")]
    [SerializeField] private bool adjustMobileLocation = false;
    [SerializeField] private Vector2 mobilePosition = new Vector2(0, 0);

    private RectTransform myTransform;

    private void Awake()
    {
        myTransform = myTransform = GeneralUtils.GetRectTransform(this);
        if (DeviceUtils.isMobileDevice())
        {
            // Within the mobile-device branch, this check separates phones from everything else,
            // and everything else is treated as a tablet.
            if (DeviceUtils.isMobile())
            {
                //phone
                if (adjustMobileLocation)
                {
                    SetPosition(mobilePosition);
                }
            }
            else
            {
                //tablet
                if (adjustTabletLocation)
                {
                    SetPosition(tabletPosition);
                }
            }
        }
    }

    private void SetPosition(Vector2 pos)
    {
        if (myTransform == null)
        {
            return;
        }

        myTransform.anchoredPosition = pos;
    }
}
