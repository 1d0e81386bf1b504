/*
 * Plays mySound once through the music player's SFX player, if one is assigned.
 */
using Advent.Core;
using UnityEngine;

public class PlayMySound : MonoBehaviour {

    public AudioClip mySound;

    public void playSound()
    {
        if (mySound != null)
        {
            MusicPlayer.instance.sfxPlayer.PlayOneShot(mySound);
        }

    }
}
