/*
 * Plays mySound once through playSoundB on the shared effects source and skips a null clip.
 */
using UnityEngine;

public class PlayMySoundB : MonoBehaviour
{
	public AudioClip mySound;

    public void playSoundB() {
		if (mySound != null) {
			Advent.Core.MusicPlayer.instance.sfxPlayer.PlayOneShot(mySound);
		}
	}
}
