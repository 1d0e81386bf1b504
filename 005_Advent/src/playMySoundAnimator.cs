/*
 * On entering the state, plays mySound on the animator's AudioSource unless that source is already
 * playing.
 */
using UnityEngine;

public class PlayMySoundAnimator : StateMachineBehaviour
{
	public AudioClip mySound;
	private AudioSource myAudioSource;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// The source is looked up on first entry and cached for every later entry.
		if(myAudioSource == null) {
			myAudioSource = animator.GetComponent<AudioSource>();
		}

		if(!myAudioSource.isPlaying)
		playSound(mySound);
	}

	
	private void playSound(AudioClip audioClip) {
		if (audioClip != null) {

			myAudioSource.PlayOneShot(audioClip);

		}
	}
}
