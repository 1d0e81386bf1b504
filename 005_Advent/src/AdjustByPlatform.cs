/*
 * Base class that gives platform-adjusting components one shared mobile check.
 */
using Advent.Core;
using UnityEngine;

public abstract class AdjustByPlatform : MonoBehaviour
{
    public static bool IsMobile() => DeviceUtils.isMobile(7);
}
