/*
 * Treats the device as mobile when iOSUtils.isPhone is true, or when the device type is Handheld
 * and the screen diagonal is under maxSize inches (7 by default). The diagonal is the pixel width
 * and height divided by Screen.dpi and combined by Pythagoras: 1080×1920 at 440 dpi gives about
 * 5.0 inches.
 */
using UnityEngine;

namespace Advent.Core {
  public static class DeviceUtils {
    /// <summary>
    /// Which checks isMobile applies; All runs the phone and the handheld-size checks.
    /// </summary>
    public enum OperationModes {
      All
    }

    /// <summary>
    /// The mode argument is not read, so this always runs the default 7-inch check.
    /// </summary>
    public static bool isMobile(OperationModes mode) {
      return isMobile();
    }

    public static bool isMobile(int maxSize = 7) {
      if (iOSUtils.isPhone() || (isMobileDevice() && DeviceDiagonalSizeInInches() < maxSize)) {
        return true;
      } else {
        return false;
      }
    }

    public static bool isMobileDevice() {
      return UnityEngine.Device.SystemInfo.deviceType == DeviceType.Handheld;
    }

    public static float DeviceDiagonalSizeInInches() {
      float screenWidth = Screen.width / Screen.dpi;
      float screenHeight = Screen.height / Screen.dpi;
      float diagonalInches = Mathf.Sqrt(Mathf.Pow(screenWidth, 2) + Mathf.Pow(screenHeight, 2));

      return diagonalInches;
    }
  }
}
