/*
 * Deactivates its object at Start on any device that is not handheld.
 */
using UnityEngine;

public class HideOnStartOnDesktop : MonoBehaviour
{
    void Start()
    {
        if(UnityEngine.Device.SystemInfo.deviceType != DeviceType.Handheld)
        {
            gameObject.SetActive(false);
        }
    }
}
