/*
 * Plays snowman builder sound effects in response to events from the shared EventManager. One clip
 * plays when the left tray opens, and a rotating clip plays each time a tray item is clicked.
 * Listeners are added in Start and removed in OnDestroy using the same method groups.
 */
using System.Collections.Generic;
using Advent.Core;
using UnityEngine;

public class SnowmanBuilderSoundController : MonoBehaviour
{
    [SerializeField]
    private AudioClip openTraySfx;
    [SerializeField]
    private List<AudioClip> leftTrayCycleSfx;
    private int leftTrayCycleIndex = 0;

    public void Start()
    {
        EventManager.instance.AddEventListener(SnowmanBuilderSoundEvents.OpenLeftTray, PlayOpenLeftTray);
        EventManager.instance.AddEventListener(SnowmanBuilderSoundEvents.TrayCycle, PlayTrayCycle);
    }

    private void OnDestroy()
    {
        EventManager.instance.RemoveEventListener(SnowmanBuilderSoundEvents.OpenLeftTray, PlayOpenLeftTray);
        EventManager.instance.RemoveEventListener(SnowmanBuilderSoundEvents.TrayCycle, PlayTrayCycle);
    }
    public void PlayOpenLeftTray(object e)
    {
        MusicPlayer.instance.sfxPlayer.PlayOneShot(openTraySfx);
    }

    public void PlayTrayCycle(object e)
    {
        // Steps through the clips in order and wraps around, so with three clips successive clicks
        // play 0, 1, 2, 0. The list needs at least one clip.
        MusicPlayer.instance.sfxPlayer.PlayOneShot(leftTrayCycleSfx[leftTrayCycleIndex]);
        leftTrayCycleIndex++;
        if (leftTrayCycleIndex >= leftTrayCycleSfx.Count)
        {
            leftTrayCycleIndex = 0;
        }
    }
}
