/*
 * Plays kite builder tray sounds in response to three string-named events from EventManager.
 * Opening either tray plays one clip and records which side is open. Each tray-cycle event plays
 * the next clip from that side's list, wrapping back to the start. Listeners are added in Start
 * and removed in OnDestroy using the same method references.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Advent.Core;

public static class KiteBuilderSoundEvents
{
    /// <summary>
    /// KiteBuilderTrayFiller and KiteBuilderTrayHandler dispatch these exact strings, so a renamed
    /// value must match on both sides.
    /// </summary>
    public static string OpenLeftTray = "KiteBuilderEvents.OpenLeftTray";
    public static string OpenRightTray = "KiteBuilderEvents.OpenRightTray";
    public static string TrayCycle = "KiteBuilderEvents.TrayCycle";
}

public class KiteBuilderSoundController : MonoBehaviour
{
    [SerializeField]
    AudioClip openTraySfx;
    [SerializeField]
    List<AudioClip> leftTrayCycleSfx;
    [SerializeField]
    List<AudioClip> rightTrayCycleSfx;

    /// <summary>
    /// Each side keeps its own position across tray openings, so reopening a tray continues from
    /// the clip after the last one played.
    /// </summary>
    int leftTrayCycleIndex = 0;
    int rightTrayCycleIndex = 0;

    
    // are we using the right tray, on Build screen ornaments, as opposed to left tray on Toggles
    bool rightTrayOpen = false;

    public void Start()
    {
        EventManager.instance.AddEventListener(KiteBuilderSoundEvents.OpenLeftTray, PlayOpenLeftTray);
        EventManager.instance.AddEventListener(KiteBuilderSoundEvents.OpenRightTray, PlayOpenRightTray);
        EventManager.instance.AddEventListener(KiteBuilderSoundEvents.TrayCycle, PlayTrayCycle);
    }


    public void PlayOpenLeftTray(object e)
    {
        MusicPlayer.instance.sfxPlayer.PlayOneShot(openTraySfx);
        rightTrayOpen = false;
    }


    public void PlayOpenRightTray(object e)
    {
        MusicPlayer.instance.sfxPlayer.PlayOneShot(openTraySfx);
        rightTrayOpen = true;
    }


    public void PlayTrayCycle(object e)
    {
        // Only the most recent open event decides the side. Before any open event, the left list
        // is used.
        if (rightTrayOpen)
        {
            MusicPlayer.instance.sfxPlayer.PlayOneShot(rightTrayCycleSfx[rightTrayCycleIndex]);
            rightTrayCycleIndex += 1;
            // With three clips, the index runs 0, 1, 2, 0. Each list needs at least one clip
            // before the first cycle event.
            if (rightTrayCycleIndex >= rightTrayCycleSfx.Count)
                rightTrayCycleIndex = 0;
        }
        else
        {
            MusicPlayer.instance.sfxPlayer.PlayOneShot(leftTrayCycleSfx[leftTrayCycleIndex]);
            leftTrayCycleIndex += 1;
            if (leftTrayCycleIndex >= leftTrayCycleSfx.Count)
                leftTrayCycleIndex = 0;
        }
    }

    void OnDestroy()
    {
        EventManager.instance.RemoveEventListener(KiteBuilderSoundEvents.OpenLeftTray, PlayOpenLeftTray);
        EventManager.instance.RemoveEventListener(KiteBuilderSoundEvents.OpenRightTray, PlayOpenRightTray);
        EventManager.instance.RemoveEventListener(KiteBuilderSoundEvents.TrayCycle, PlayTrayCycle);
    }
}
