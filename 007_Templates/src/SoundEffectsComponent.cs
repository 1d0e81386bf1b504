/*
 * Plays sound effects from a clip array through one AudioSource. Start caches the component on the
 * scene object named SoundEffects, so the static PlayEffect does nothing until that lookup
 * succeeds; it then turns the enum value into a clip index.
 */
using UnityEngine;

public class SoundEffectsComponent : MonoBehaviour {

    private static SoundEffectsComponent instance;

    [SerializeField]
    private AudioSource source;

    [SerializeField]
    private AudioClip[] clips;

    private bool playSounds = true;

    static SoundEffectsComponent GetSoundEffects () {
        GameObject soundEffectsObj = GameObject.Find("SoundEffects");

        if (!soundEffectsObj)
        {
            return null;
        }

        return soundEffectsObj.GetComponent<SoundEffectsComponent>();
    }

    void Start () {
        instance = GetSoundEffects();
    }

    public void Play (int effect) {
        if (playSounds == false) return;

        // The effect value must be a valid index into clips, or this throws.
        AudioClip clip = clips[(int)effect];

        if (clip != null)
        {
            source.PlayOneShot(clip);
        }
    }

    public static void PlayEffect (SoundEffect effect) {
        if (!instance)
        {
            return;
        }

        instance.Play((int)effect);
    }
}
