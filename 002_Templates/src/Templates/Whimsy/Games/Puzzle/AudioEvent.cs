/*
 * Plays one-shot clips by instantiating a prefab that carries an AudioSource and an
 * OnDestroyEvent, then destroying that instance after the clip or a given length. A static list of
 * playing clip names suppresses repeats of a name that is still sounding, and each instance's
 * destroy callback removes its name. A separate keyed dictionary lets a new clip cut off the one
 * last played under the same key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Templates.Whimsy.Games.Puzzle
{
    public class AudioEvent
    {
        /// <summary>
        /// Loaded once, when the class is first used. It must have AudioSource and OnDestroyEvent
        /// components, because every play path fetches both.
        /// </summary>
        static GameObject prefab = Resources.Load("Prefabs/AudioEvent") as GameObject;
        /// <summary>
        /// Overwritten on every play, so it refers to the most recently created source.
        /// </summary>
        public static AudioSource audioSource;

        /// <summary>
        /// Holds the names of clips that are playing. With overlap a name can appear more than
        /// once; each destroy removes one occurrence, so the name blocks repeats until its last
        /// instance ends.
        /// </summary>
        static List<string> sounds = new List<string>();

        static Dictionary<object, GameObject> interruptableSFXDictionary = new Dictionary<object, GameObject>();

        public static void PlayOneShotLength(AudioClip clip, float length)
        {
            if (clip == null)
                return;
            if (!sounds.Contains(clip.name))
            {
                PlayOneShotLengthInternal(clip, length);
            }
        }

        public static void PlayOneShot(AudioClip clip, bool overlap = false)
        {
            if (clip == null)
                return;

            if (overlap)
            {
                PlayOneShotInternal(clip);
                return;
            }
            if (!sounds.Contains(clip.name))
            {
                PlayOneShotInternal(clip);
            }
        }

        private static void PlayOneShotInternal(AudioClip clip, bool DontDestroyOnLoad=false)
        {
            sounds.Add(clip.name);

            var newSource = GameObject.Instantiate(prefab);
            audioSource = newSource.GetComponent<AudioSource>();
            audioSource.PlayOneShot(clip);

            if (DontDestroyOnLoad) GameObject.DontDestroyOnLoad(newSource);

            newSource.GetComponent<OnDestroyEvent>().OnDestroyAction += () =>
            {
                sounds.Remove(clip.name);
            };
            // Destroying after clip.length seconds fires OnDestroyAction, which frees the name for
            // the next non-overlapping play.
            GameObject.Destroy(newSource, clip.length);
        }

        private static void PlayOneShotLengthInternal(AudioClip clip, float length)
        {
            sounds.Add(clip.name);

            var newSource = GameObject.Instantiate(prefab);
            audioSource = newSource.GetComponent<AudioSource>();
            audioSource.PlayOneShot(clip);
            newSource.GetComponent<OnDestroyEvent>().OnDestroyAction += () =>
            {
                sounds.Remove(clip.name);
            };
            // Lifetime is the caller's length, so a shorter value cuts the clip off and a longer
            // one keeps its name blocked past the clip's end.
            GameObject.Destroy(newSource, length);
        }

        public static void PlayOneShotInterruptable(AudioClip clip, object key)
        {
            if (clip == null || key == null)
                return;

            PlayOneShotInterruptable_Internal(clip, key);

        }

        private static void PlayOneShotInterruptable_Internal(AudioClip clip, object key)
        {
            if (interruptableSFXDictionary.ContainsKey(key))
            {
                if (interruptableSFXDictionary[key] != null)
                {
                    // Clearing the old callback first stops it from removing the key once the key
                    // points at the new source.
                    interruptableSFXDictionary[key].GetComponent<OnDestroyEvent>().OnDestroyAction = null;
                    GameObject.Destroy(interruptableSFXDictionary[key]);
                }
            }
            var newSource = GameObject.Instantiate(prefab);
            interruptableSFXDictionary[key] = newSource;

            audioSource = newSource.GetComponent<AudioSource>();
            audioSource.PlayOneShot(clip);

            newSource.GetComponent<OnDestroyEvent>().OnDestroyAction += () =>
            {
                // Fires only for the latest source under this key, since replaced sources had
                // their callback cleared.
                if (interruptableSFXDictionary.TryGetValue(key, out var source))
                {
                    if (source != null)
                        interruptableSFXDictionary.Remove(key);
                }
            };
            GameObject.Destroy(newSource, clip.length);
        }

        
        public static void PlayOneShot_DontDestroyOnLoad(AudioClip clip)
        {
            if (clip == null)
                return;

            // Skips the name check, so this always plays, and the instance survives scene loads
            // until its clip length elapses.
            PlayOneShotInternal(clip, true);
        }


    }

}
