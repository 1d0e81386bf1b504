/*
 * Plays sound effects from an indexed clip array, using a SoundEffect enum value cast to an index.
 * Static calls go through the component found in Start on a GameObject named SoundEffects. They do
 * nothing before Start has run or if no such object exists.
 */
using UnityEngine;

namespace Templates.Whimsy.Games.Puzzle
{
    public class SoundEffectsComponent : MonoBehaviour
    {
        private static SoundEffectsComponent instance;
        [SerializeField] private AudioSource source;
        [SerializeField] private AudioClip[] clips;
        private bool playSounds = true;

        private static SoundEffectsComponent GetSoundEffects()
        {
            GameObject soundEffects = GameObject.Find("SoundEffects");
            if (!(bool)soundEffects) return null;
            return soundEffects.GetComponent<SoundEffectsComponent>();
        }

        void Start()
        {
            instance = GetSoundEffects();
        }

        public void Play(int effect)
        {
            if (!playSounds)
                return;

            // The enum value must be a valid index into clips; a null entry plays nothing.
            AudioClip clip = clips[effect];
            if (clip != null)
            {
                source.PlayOneShot(clip);
            }
        }
        public static void PlayEffect(SoundEffect effect)
        {
            if (!instance) return;
            instance.Play((int)effect);
        }

        public static void PlayEffectInterruptable(SoundEffect effect)
        {
            if (!instance) return;
            instance.PlayInterruptable((int)effect);
        }

        public void PlayInterruptable(int effect)
        {
            if (!playSounds)
                return;

            AudioClip clip = clips[effect];
            if (clip != null)
            {
                // The clip is its own key, so replaying the same effect cuts off its previous
                // instance.
                AudioEvent.PlayOneShotInterruptable(clip, clip);
            }
        }
    }
}
