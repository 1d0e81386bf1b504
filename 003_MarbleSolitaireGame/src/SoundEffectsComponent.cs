/*
 * Plays clips by index through one shared instance, found by object name in the scene.
 */
using UnityEngine;

public class SoundEffectsComponent : MonoBehaviour
{
    static SoundEffectsComponent instance;
    bool playSounds = true;

    [SerializeField] AudioSource source;
    [SerializeField] AudioClip[] clips;

    static SoundEffectsComponent GetSoundEffects()
    {
        var go = GameObject.Find("SoundEffects");
        if (!go)
            return null;
        return go.GetComponent<SoundEffectsComponent>();
    }

    void Start()
    {
        // Until Start runs, or if no such object exists, PlayEffect silently does nothing.
        instance = GetSoundEffects();
    }

    public void Play(int effect)
    {
        if (!playSounds)
            return;

        // Effect values index the array directly, and empty slots play nothing.
        var clip = clips[effect];
        if (clip != null)
            source.PlayOneShot(clip);
    }

    public static void PlayEffect(SoundEffect effect)
    {
        if (!instance)
            return;
        instance.Play((int)effect);
    }
}
