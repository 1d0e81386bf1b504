/*
 * Gives static access to sound effects. It finds the "SoundEffects" object at Start and plays its
 * clips by effect index.
 */
using UnityEngine;

public class SoundEffectsComponent : MonoBehaviour
{
    private static SoundEffectsComponent instance;

    [SerializeField] private AudioSource source;
    [SerializeField] private AudioClip[] clips;

    private bool playSounds = true;

    private static SoundEffectsComponent GetSoundEffects()
    {
        var se = GameObject.Find("SoundEffects");

        return (se) ? se.GetComponent<SoundEffectsComponent>() : null;
    }

    private void Start()
    {
        instance = GetSoundEffects();
    }

    public void Play(int effect)
    {
        if (!playSounds) return;
        // The enum value is used as the index, so the clip order must match SoundEffect.
        AudioClip clip = clips[effect];
        if (clip != null) source.PlayOneShot(clip);
    }



    public static void PlayEffect(SoundEffect effect)
    {
        // Calls made before Start has run, or when no such object was found, do nothing.
        if (!instance)
        {
            return;
        }
        instance.Play((int)effect);
    }

}
