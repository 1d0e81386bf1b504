/*
 * Plays mySound on this object's own AudioSource when playEE is called. Nothing happens while that
 * source is still playing, so repeated calls never overlap.
 */
using UnityEngine;
using Advent.Core;

public class PlayMySoundOnClick : MonoBehaviour, IAdventEEClickToPlay, InteractiveObject
{
	public AudioClip mySound;
	public AudioSource myAudioSource;

	public void playEE() {
		if(!myAudioSource.isPlaying)
			playSound(mySound);
    }

	private void playSound(AudioClip audioClip) {
		if (audioClip != null) {

			myAudioSource.PlayOneShot(audioClip);

		}
	}
}
