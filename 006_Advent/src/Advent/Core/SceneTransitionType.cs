using UnityEngine;

namespace Advent.Core
{
    /// <summary>
    /// How the screen is covered while the scene changes.
    /// </summary>
    public enum SceneTransitionType
    {
        COLOR, // color overlay cross fade in
        IMAGE, // image set over visuals after .5 seconds, with 2 second delay on cross fade
        SNOW,  // particle system over visuals, alpha over particles after cross fade time, after 2 seconds
        // Names other scenes pass; LoaderManager shows each of them as COLOR.
        NONE,
        FADE,
        Fade,
        CutToInstant,
        Backward,
        CROSS_FADE,
        Default
    }
}
