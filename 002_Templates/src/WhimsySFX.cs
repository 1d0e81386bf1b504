/*
 * Plays puzzle sound effects in response to three named events: Start subscribes one handler per
 * event name on EventManager, OnDestroy removes the same handlers, and each handler passes a clip
 * to SFXPlayer, with select clips taken in rotation.
 */
using Advent.Core;
using System.Collections.Generic;
using UnityEngine;

public class WhimsySFX : MonoBehaviour
{
    public static string WHIMSY_WIN_SFX = "WHIMSY_WIN_SFX";

    public static string WHIMSY_CONNECT_SFX = "WHIMSY_CONNECT_SFX";

    public static string WHIMSY_SELECT_SFX = "WHIMSY_SELECT_SFX";

    public AudioClip snap;

    public AudioClip win;

    public List<AudioClip> Select = new List<AudioClip>();

    private int index;

    private void Start()
    {
        EventManager.instance.AddEventListener(WHIMSY_WIN_SFX, PlayWinSound);
        EventManager.instance.AddEventListener(WHIMSY_CONNECT_SFX, PlayConnectSound);
        EventManager.instance.AddEventListener(WHIMSY_SELECT_SFX, PlaySelectSound);
    }

    public void OnDestroy()
    {
        EventManager.instance.RemoveEventListener(WHIMSY_WIN_SFX, PlayWinSound);
        EventManager.instance.RemoveEventListener(WHIMSY_CONNECT_SFX, PlayConnectSound);
        EventManager.instance.RemoveEventListener(WHIMSY_SELECT_SFX, PlaySelectSound);
    }

    private void Update()
    {
    }

    protected void PlayWinSound(object e)
    {
        SFXPlayer.instance.PlayOneShot(win);
    }

    public void PlayConnectSound(object e)
    {
        SFXPlayer.instance.PlayOneShot(snap);
    }

    public void PlaySelectSound(object e)
    {
        // Plays the clip at the current index, then advances it and wraps to zero, so three clips
        // play 0, 1, 2, 0 on successive selects; the list needs at least one clip for this
        // indexing to succeed.
        SFXPlayer.instance.PlayOneShot(Select[index]);
        index++;
        if (index >= Select.Count)
        {
            index = 0;
        }
    }
}
