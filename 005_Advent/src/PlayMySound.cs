/*
 * Plays mySound once on the shared music player's effects source and skips a null clip.
 */
using UnityEngine;

public class PlayMySound : MonoBehaviour
{
	public AudioClip mySound;

    public void playSound() {
		if (mySound != null) {
			Advent.Core.MusicPlayer.instance.sfxPlayer.PlayOneShot(mySound);
		}
	}
}
