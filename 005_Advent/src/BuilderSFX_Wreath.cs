using System.Collections.Generic;
using Advent.Core;
using UnityEngine;

/// <summary>
/// Class that handles the placement sound of a placable (BuilderPlaceable).
/// This script is attached to the Placeables in the Grid
/// </summary>
public class BuilderSFX_Wreath : BuilderSFX
{
    private int placementClipIndex = 0;
    public List<AudioClip> PlacementClips = new List<AudioClip>();

    /// <summary>
    /// Cycles through PlacementClips in order, e.g. with three clips: 0, 1, 2, 0. An empty list
    /// throws on the first placement.
    /// </summary>
    public override void PlayPlacementSound(object e)
    {
        SFXPlayer.instance.PlayOneShot(PlacementClips[placementClipIndex]);
        placementClipIndex++;
        if (placementClipIndex >= PlacementClips.Count)
        {
            placementClipIndex = 0;
        }
    }

    public override void PlayFirstColumnSound(object e)
    {
        SFXPlayer.instance.PlayOneShot(FirstColumnSelection);
    }

    public override void PlaySecondColumnSound(object e)
    {
        SFXPlayer.instance.PlayOneShot(SecondColumnSelection);
    }

    public override void PlaySelectObjectSound(object e)
    {
        SFXPlayer.instance.PlayOneShot(SelectPlacedObject);
    }
}
