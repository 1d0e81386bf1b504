/*
 * Invokes the mobile event on handheld devices and the desktop event otherwise; the early return
 * keeps both from firing.
 */
using UnityEngine;
using UnityEngine.Events;

public class GoToStepByPlatform : MonoBehaviour
{
    public UnityEvent desktopStep;
    public UnityEvent mobileStep;

    public void GoToStep()
    {
        if(UnityEngine.Device.SystemInfo.deviceType == DeviceType.Handheld)
        {
            mobileStep?.Invoke();
            return;
        }
        desktopStep?.Invoke();
    }
}
