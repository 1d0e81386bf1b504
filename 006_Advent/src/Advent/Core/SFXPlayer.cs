/*
 * Plays sound effects through one persistent player that is found or created on demand. One-shot
 * effects share a single AudioSource, and each clip's name stays listed for the clip's length so
 * non-overlapping calls can skip a sound still playing. Interruptable effects each get a pooled
 * AudioSource under an object key, and a new call with the same key restarts that source. Update
 * returns finished sources to the pool. Addressable clips load asynchronously and play as
 * one-shots when loading completes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Advent.Core
{
    public class SFXPlayer : MonoBehaviour
    {
        [SerializeField] private AudioSource sfxSource;
        
        [Header("Interruptable SFX Settings")]
        [SerializeField] private GameObject interruptableSFXPrefab;
        /// <summary>
        /// Sources created up front; when all are busy, new ones are made and later join the pool,
        /// so it can grow past this size.
        /// </summary>
        [SerializeField] private int interruptableSFXPoolSize = 5;
        private List<AudioSource> interruptableSFXAudioSourcesPool;
        /// <summary>
        /// A key stays in this map until Update sees its source has stopped.
        /// </summary>
        private Dictionary<object, AudioSource> activeInterruptableSFXAudioSources;

        private static SFXPlayer sfxPlayer;
        /// <summary>
        /// Finds an existing SFXPlayer or instantiates the Resources prefab, then calls Awake
        /// directly so the pools exist before the caller uses them; the awake flag makes that call
        /// a no-op if Unity already ran it.
        /// </summary>
        public static SFXPlayer instance
        {
            get
            {
                if (sfxPlayer == null)
                {
                    sfxPlayer = GameObject.FindFirstObjectByType(typeof(SFXPlayer)) as SFXPlayer;
                    if (!sfxPlayer)
                    {
                        GameObject newGameObject = Instantiate(Resources.Load("Prefabs/SFX Player")) as GameObject;
                        newGameObject.name = "SFX Player";
                        sfxPlayer = newGameObject.GetComponent<SFXPlayer>();
                        sfxPlayer.Awake();
                    }
                }
                return sfxPlayer;
            }
        }

        private bool awakeAlreadyCalled = false;

        void Awake()
        {
            if (awakeAlreadyCalled)
                return;

            // A second instance, such as one loaded with a scene, destroys itself here, so the
            // first one keeps persisting across loads.
            if (FindObjectsByType<SFXPlayer>(FindObjectsSortMode.None).Length != 1)
            {
                Destroy(gameObject);
                awakeAlreadyCalled = true;
                return;
            }
            DontDestroyOnLoad(gameObject);
            sfxPlayer = this;

            interruptableSFXAudioSourcesPool = new List<AudioSource>();
            activeInterruptableSFXAudioSources = new Dictionary<object, AudioSource>();
            for (int i = 0; i <interruptableSFXPoolSize; i++){
                AudioSource newAudioSource = Instantiate(interruptableSFXPrefab, gameObject.transform).GetComponent<AudioSource>();
                interruptableSFXAudioSourcesPool.Add(newAudioSource);
            }
            awakeAlreadyCalled = true;
        }


        /// <summary>
        /// Stopped keys are gathered first because removing from the dictionary while enumerating
        /// its keys would throw; their sources then return to the pool.
        /// </summary>
        void Update(){
            foreach(object key in activeInterruptableSFXAudioSources.Keys){
                if(!activeInterruptableSFXAudioSources[key].isPlaying){
                    inactiveSources.Add(key);
                }
            }
            foreach(object key in inactiveSources){
                AudioSource source = activeInterruptableSFXAudioSources[key];
                activeInterruptableSFXAudioSources.Remove(key);
                interruptableSFXAudioSourcesPool.Add(source);
            }
            inactiveSources.Clear();
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (sfxSource == null)
                return;

            // Tracked by name, so a name played twice stays listed until both removals run, one
            // per coroutine.
            currentlyPlayingSFX.Add(clip.name);
            sfxSource.PlayOneShot(clip);

            StartCoroutine(RemoveSound(clip));
        }

        /// <summary>
        /// With no key the clip itself is the key, so replaying a clip cuts off its earlier play
        /// instead of layering it; passing a shared key lets different clips interrupt each other.
        /// </summary>
        public void PlaySFXInterruptable(AudioClip clip, object key = null){
            if(clip == null)
                return;
            if (key == null)
                key = clip;
            if(activeInterruptableSFXAudioSources.ContainsKey(key)){
                AudioSource source = activeInterruptableSFXAudioSources[key];
                source.Stop();
                source.clip = clip;
                source.Play();
            } else {
                AudioSource audioSource;
                if(interruptableSFXAudioSourcesPool.Count > 0){
                    // Takes the last source, and Remove then drops that same entry.
                    audioSource = interruptableSFXAudioSourcesPool[interruptableSFXAudioSourcesPool.Count - 1];
                    interruptableSFXAudioSourcesPool.Remove(audioSource);
                }else{
                    audioSource = Instantiate(interruptableSFXPrefab, gameObject.transform).GetComponent<AudioSource>();
                }
                audioSource.clip = clip;
                audioSource.Play();
                activeInterruptableSFXAudioSources.Add(key, audioSource);
            }
        }

        /// <summary>
        /// With overlap false, the clip is skipped while its name is still listed from an earlier
        /// PlayOneShot.
        /// </summary>
        public void PlayOneShotOverlap(AudioClip clip, bool overlap){
            if(!overlap){
                if(!currentlyPlayingSFX.Contains(clip.name))
                    PlayOneShot(clip);
            }else{
                PlayOneShot(clip);
            }
        }

        IEnumerator RemoveSound(AudioClip clip)
        {
            yield return new WaitForSeconds(clip.length);
            currentlyPlayingSFX.Remove(clip.name);
        }
        
        public void PlayAddressableSFX(AsyncOperationHandle<AudioClip> obj)
        {
            // Nothing plays when the handle has no result.
            if (obj.Result != null)
            {
                PlayOneShot(obj.Result);
            }
        }

        public void LoadAndPlaySFX(AssetReference sfx)
        {
            // Playback happens in the Completed callback, so the sound starts only once loading
            // finishes.
            Addressables.LoadAssetAsync<AudioClip>(sfx).Completed += PlayAddressableSFX;
        }
        
        /// <summary>
        /// Reused by Update each frame instead of allocating a new list.
        /// </summary>
        List<object> inactiveSources = new List<object>();
        List<string> currentlyPlayingSFX = new List<string>();
    }
}
