/*
 * Names positioning modes: none, manual mobile, or pointing to a RectTransform or Transform.
 */
using UnityEngine;

namespace Advent.Core
{
    public enum SpecialPositioningOptions
    {
        None,
        ManualMobilePositioning,
        PointToRectTransform,
        PointToTransform
    }
}
