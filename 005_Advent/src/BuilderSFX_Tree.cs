using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Advent.Core;

public class BuilderSFX_Tree : BuilderSFX
{
        public List<AudioClip> GlassAudioClips;
        public List<AudioClip> SnoopyAudioClips;
        public List<AudioClip> LightsAudioClips;
        public List<AudioClip> StarsAudioClips;
        public List<AudioClip> GarlandsAudioClips;

    /// <summary>
    /// One rotating clip index per list, in the order glass, Snoopy, lights, stars, garlands.
    /// </summary>
    private List<int> placementIndexs = new List<int>();

    public BuilderSFX_Tree()
    {
            // Initializes Empty List
        GlassAudioClips = new List<AudioClip>();
        SnoopyAudioClips = new List<AudioClip>();
        LightsAudioClips = new List<AudioClip>();
        StarsAudioClips = new List<AudioClip>();
        GarlandsAudioClips = new List<AudioClip>();
        placementIndexs.Add(0); // Glass
        placementIndexs.Add(0); // Snoopy
        placementIndexs.Add(0); // Lights
        placementIndexs.Add(0); // Stars
        placementIndexs.Add(0); // Garlands
    }

    /// <summary>
    /// Picks a clip list from the tenth character of the path, so paths shorter than ten characters
    /// throw.
    /// </summary>
    public override void PlayPlacementSound(object e)
    {
        // Need to check what ornament has been placed to ensure we play the correct sound clip.
        var path = (string)e;

        // Which clip should be played depends on the sprite. This string parsing gets the correct index to use
        // from the array.
        if (path[9] == '1')
        {
            PlaySound(GlassAudioClips, 0);
        } else if (path[9] == '2'){
            PlaySound(SnoopyAudioClips, 1);
        } else if (path[9] == '3') {
            PlaySound(LightsAudioClips, 2);
        } else if (path.Contains("stars")) {
            PlaySound(StarsAudioClips, 3);
        } else if (path.Contains("garlands")) {
            PlaySound(GarlandsAudioClips, 4);
        }
    }

    /// <summary>
    /// Plays clips in turn and wraps to the first, e.g. with three clips the order is 0, 1, 2, 0;
    /// an empty list throws.
    /// </summary>
    private void PlaySound(List<AudioClip> clips, int IndexPosition){

        var index = placementIndexs[IndexPosition];
        Debug.Log("Clip index " + index.ToString());
        SFXPlayer.instance.PlayOneShot(clips[index]);
        placementIndexs[IndexPosition] += 1;

        if (placementIndexs[IndexPosition] >= clips.Count)
        {
            placementIndexs[IndexPosition] = 0;
        }

    }

    public override void PlayFirstColumnSound(object e)
    {
        SFXPlayer.instance.PlayOneShot(FirstColumnSelection);
    }

    public override void PlaySecondColumnSound(object e)

    {
        var data = (string)e;

        Debug.Log(data);

        // Some sounds need to be played depending on which menu was opened in the second column
        switch (data)
        {

            // Lights sounds are played every time a bulb is toggled on or off.
            case "Lights":
                // Shares the rotation slot used on placement, so both kinds of event move the same
                // index on.
                PlaySound(LightsAudioClips, 2);
                break;

            // Garland sounds are played every time a bit of garland is toggled on or off
            case "Garland":
                PlaySound(GarlandsAudioClips, 4);
                break;

            // Play Default sound in all other cases.    
            default:
                SFXPlayer.instance.PlayOneShot(SecondColumnSelection);
                break;

        }
    }

    public override void PlaySelectObjectSound(object e)
    {
        SFXPlayer.instance.PlayOneShot(SelectPlacedObject);
    }
}
