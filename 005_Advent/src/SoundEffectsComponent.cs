using UnityEngine;

public class SoundEffectsComponent : MonoBehaviour {

	private static SoundEffectsComponent instance;

	[SerializeField] private AudioSource source;
	[SerializeField] private AudioClip[] clips;
	[SerializeField] private AudioClip[] moveCardClips;
	private int moveCardClipIndex;

	private bool playSounds = true;

	/// <summary>
	/// Looks up the scene object named "SoundEffects"; returns null when it is absent, which leaves
	/// the static instance unset and turns every static play call into a no-op.
	/// </summary>
	private static SoundEffectsComponent GetSoundEffects () {
        // Try to find an object with a SoundEffects component
        GameObject soundEffects = GameObject.Find("SoundEffects");
        if (!soundEffects) return null;
        return soundEffects.GetComponent<SoundEffectsComponent>();
	}

    void Start () {
		instance  = GetSoundEffects();
	}

	public void Play (int effect) {
        if (!playSounds) return;

		// The effect value indexes the clips array directly, so each SoundEffect value must have a
		// slot in it, even when MoveCard is served from moveCardClips.
		AudioClip effectClip = clips[effect];
        if (effect == (int)SoundEffect.MoveCard && moveCardClips.Length > 0)
        {
            effectClip = moveCardClips[moveCardClipIndex];
            moveCardClipIndex = (moveCardClipIndex + 1) % moveCardClips.Length;
        }
        if (effectClip != null) source.PlayOneShot(effectClip);
	}

    public static void PlayEffect (SoundEffect effect) {

        // If there's no instance of the component then we can't play sound effects so just return
        if (!instance) return;

        instance.Play((int)effect);
    }

    public static void PlayEffectInterruptable (SoundEffect effect) {

        // If there's no instance of the component then we can't play sound effects so just return
        if (!instance) return;

        instance.PlayInterruptable((int)effect);
    }

    // Play again if the sound is already playing
    public void PlayInterruptable (int effect) {
        if (!playSounds) return;

        AudioClip effectClip = clips[effect];
        if (effectClip != null) Advent.Core.MusicPlayer.instance.sfxPlayer.PlaySFXInterruptable(effectClip, null);
    }
}
