using Advent.Core;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Concept art for users playing on mobile featured a bigger and more open playarea to interact with
/// The String Mechanic. Given this concept arts presence in the marketing materials, 
/// AdjustPositionPerPlatfrom will offset the MG contents when played on mobile.
/// Safe to use on your MG regardless of extent of reach.
/// </summary>

[System.Serializable]
public class PositionObjects
{
    public RectTransform obj;
    public Vector3 Offset;
}

public class AdjustPositionPerPlatform : MonoBehaviour
{

    public List<PositionObjects> Objects = new List<PositionObjects>();

    private void Awake()
    {
        // Offsets are added once, in Awake, to the current anchored position. Running this again
        // would shift the objects a second time.
        if (DeviceUtils.isMobile(7))
        {
            foreach (PositionObjects o in Objects)
            {
                // Every entry needs obj assigned.
                o.obj.anchoredPosition3D += o.Offset;
            }
        }
    }
}
