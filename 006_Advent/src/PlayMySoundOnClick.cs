/*
 * Fulfils the click-to-play interface by playing mySound once through the music player's SFX
 * player whenever a clip is assigned.
 */
using Advent.Core;
using UnityEngine;

public class PlayMySoundOnClick : MonoBehaviour, IAdventEEClickToPlay {

    public AudioClip mySound;

    public void playEE()
    {
        if (mySound != null)
        {
            MusicPlayer.instance.sfxPlayer.PlayOneShot(mySound);
        }
    }

    private void playSound(AudioClip audioClip)
    {
        if (mySound != null)
        {
            MusicPlayer.instance.sfxPlayer.PlayOneShot(audioClip);
        }
    }

}
