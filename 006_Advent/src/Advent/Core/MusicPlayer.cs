using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Advent.Core {
    /// <summary>
    /// Persistent singleton music player. It streams Addressable clips found under a label,
    /// persists volume, loop and shuffle through PlayerPrefs, and advances tracks on its own.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class MusicPlayer : MonoBehaviour
    {
        public AudioSource musicSource;
        [HideInInspector]
        public int musicTrack;

        public bool isPaused;
        public bool loop;
        public bool shuffle;
        public bool stopMusicOnLogout = true;
        public AudioMixer audioMixer;
        public GameObject musicPlayerUI;
        public GameObject overlay;

        //Events
        public event System.Action OnMusicTrackChanged;
        public event System.Action OnMusicLoaded;

        [HideInInspector]
        public List<string> musicClipNames;

        [SerializeField]
        private AssetLabelReference musicAddressableLabel;
        private AsyncOperationHandle<AudioClip> currentTrackHandle;
        private Coroutine fadeCoroutine;


        public SFXPlayer sfxPlayer
        {
            get { return SFXPlayer.instance; }
        }

        bool isMusicLoaded = false;
        public const string MUSIC_PLAYER_VOLUME_KEY = "MusicPlayerVolume";
        public const string SFX_PLAYER_VOLUME_KEY = "SFXPlayerVolume";
        public const string INTERACTIVE_VIGNETTE_VOLUME = "InteractiveVignetteVolume";

        static MusicPlayer musicPlayer;

        /// <summary>
        /// Lazily finds or creates the player. A newly created instance is initialised right away
        /// through Awake, and Start on its UI, so it is ready before this returns.
        /// </summary>
        public static MusicPlayer instance
        {
            //Create music player if one does not exist
            get
            {
                if (musicPlayer == null)
                {
                    //Find any object that implements the Music Player script
                    musicPlayer = FindFirstObjectByType(typeof(MusicPlayer)) as MusicPlayer;
                    //if none was found
                    if (!musicPlayer)
                    {
                        //Instantiate a new instance of the music player prefab at origin
                        GameObject newMusicPlayer = (Instantiate(Resources.Load("Prefabs/Music Player")) as GameObject);
                        newMusicPlayer.name = "Music Player";
                        musicPlayer = newMusicPlayer.GetComponent<MusicPlayer>();
                        musicPlayer.Awake();
                        if (musicPlayer.musicPlayerUI)
                        {
                            musicPlayer.musicPlayerUI.GetComponent<MusicPlayerUIElement>().Start();
                        }
                    }
                }
                return musicPlayer;
            }
        }

        /// <summary>
        /// Guards against running Awake twice, since the instance getter may call it before Unity
        /// does.
        /// </summary>
        bool awakeAlreadyCalled = false;

        void Awake()
        {
            if (awakeAlreadyCalled)
            {
                return;
            }

            //Find all GameObjects with a MusicPlayer component and if there is more than 1, delete this 
            if (FindObjectsByType<MusicPlayer>(FindObjectsSortMode.None).Length != 1)
            {
                Destroy(gameObject);
            }
            else
            {
                DontDestroyOnLoad(gameObject);
                musicPlayer = this;
                // Stored values are in dB, and 0 dB is used when nothing is saved.
                audioMixer.SetFloat(MUSIC_PLAYER_VOLUME_KEY, PlayerPrefs.GetFloat(MUSIC_PLAYER_VOLUME_KEY, 0));
                audioMixer.SetFloat(SFX_PLAYER_VOLUME_KEY, PlayerPrefs.GetFloat(SFX_PLAYER_VOLUME_KEY, 0));
                loop = PlayerPrefs.GetInt("musicLoop", 0) == 1;
                shuffle = PlayerPrefs.GetInt("musicShuffle", 0) == 1;

                // Player become active condition.
                EventManager.instance.AddEventListener("onAnonUserEntered", onLoginSuccessful);
                EventManager.instance.AddEventListener("onLoginSuccessful", onLoginSuccessful);
                EventManager.instance.AddEventListener("onLogoutSuccessful", onLogoutSuccessful);

                musicClipNames = new List<string>();

                // Load playlist
                StartCoroutine(LoadMusicTracks());
            }
            awakeAlreadyCalled = true;
        }

        IEnumerator LoadMusicTracks()
        {
            if (!musicAddressableLabel.RuntimeKeyIsValid())
            {
                Debug.LogWarning("[Music Player] No music addressable label set");

                yield break;
            }

            // Load list of song titles from addressables based on label
            AsyncOperationHandle<IList<UnityEngine.ResourceManagement.ResourceLocations.IResourceLocation>> musicOperationHandle = Addressables.LoadResourceLocationsAsync(musicAddressableLabel);
            yield return musicOperationHandle;

            // The primary keys are later used as Addressable keys in LoadAndPlay.
            foreach (var obj in musicOperationHandle.Result)
            {
                musicClipNames.Add(obj.PrimaryKey);
            }

            if (musicClipNames.Count > 0)
            {
                // alphabetical order
                musicClipNames.Sort();

                OnMusicLoaded?.Invoke();

                // play the first track upon completion
                LoadAndPlay(0);
            } else
            {
                Debug.LogWarning("[Music Player] No music tracks found");
            }
        }

        public void Play()
        {
            isPaused = false;

            if (!musicSource.isPlaying)
            {
                // Setting this lets Update auto-advance once the clip ends.
                isMusicLoaded = true;
                musicSource.Play();

                if (musicPlayer.musicPlayerUI)
                {
                    musicPlayerUI.GetComponent<MusicPlayerUIElement>().TogglePlayButtonImage();
                }
            }
        }

        public void PlayTrack(AsyncOperationHandle<AudioClip> obj)
        {
            // A default handle reports "InvalidHandle"; releasing it would throw, so only a real
            // previous clip is released.
            if (!string.Equals(currentTrackHandle.DebugName, "InvalidHandle"))
            {
                Addressables.Release(currentTrackHandle);
            }

            currentTrackHandle = obj;

            // play the clip from the addressable loading
            musicSource.clip = obj.Result;

            if (OnMusicTrackChanged != null)
            {
                OnMusicTrackChanged();
            }

            Play();
        }

        public void LoadAndPlay(int selectedTrackIndex)
        {
            musicTrack = selectedTrackIndex;
            // Loading is async, so musicTrack changes before the clip plays. The index must lie
            // within musicClipNames.
            Addressables.LoadAssetAsync<AudioClip>(musicClipNames[musicTrack]).Completed += PlayTrack;
        }

        public void Pause()
        {
            isPaused = true;

            if (musicSource.isPlaying)
            {
                musicSource.Pause();
            }
        }

        public void Stop()
        {
            isPaused = true;

            if (musicSource.isPlaying)
            {
                musicSource.Stop();
            }
        }

        public void TogglePlay()
        {
            if (!musicSource.isPlaying)
            {
                Play();
            }
            else
            {
                Pause();
            }
        }

        public void Next()
        {
            // Cleared so Update does not call Next again while the next clip loads. Play sets it
            // back.
            isMusicLoaded = false;

            // Loop takes priority over shuffle: the same index is reloaded from the start.
            if (loop)
            {
                // track loop
                musicSource.Stop();
            }
            else if (shuffle)
            {
                // randomly shuffle the tracks list
                int newTrack;

                do
                {
                    newTrack = Random.Range(0, musicClipNames.Count);
                }
                while (newTrack == musicTrack && musicClipNames.Count > 1);

                musicTrack = newTrack;
            }
            else
            {
                // continue with next track
                musicTrack = (musicTrack + 1) % musicClipNames.Count;
            }
            LoadAndPlay(musicTrack);
        }

        public void Previous()
        {
            if (loop)
            {
                // track loop
                musicSource.Stop();
            }
            else
            {
                // continue with previous track
                musicTrack = (musicTrack + musicClipNames.Count - 1) % musicClipNames.Count;
            }

            LoadAndPlay(musicTrack);
        }

        /// <summary>
        /// Converts a db value to a usable 0-1 range volume level.
        /// </summary>
        /// <param name="db">The decibel value to convert</param>
        /// <returns>A volume between 0-1</returns>
        public static float DbToLinear(float db)
        {
            // Example: -6 dB gives 10^(-0.3), about 0.5, and 0 dB gives 1.
            return Mathf.Clamp01(Mathf.Pow(10.0f, db / 20.0f));
        }

        /// <summary>
        /// Converts a usable 0-1 range volume level to a db value.
        /// </summary>
        /// <param name="linearVolume">The volume in the range 0-1</param>
        /// <returns>A decibel value</returns>
        public static float LinearToDb(float linearVolume)
        {
            // Floored at -80 dB because Log10(0) is -infinity. For example, 0.5 gives about -6 dB.
            return Mathf.Max(-80, 20.0f * Mathf.Log10(linearVolume));
        }

        /// <summary>
        /// Sets the music volume to a 0-1 range.
        /// </summary>
        /// <param name="linearVolume">The volume in the range 0-1</param>
        public void SetMusicVolumeNormalized(float linearVolume)
        {
            linearVolume = Mathf.Clamp01(linearVolume);
            float dB = LinearToDb(linearVolume);
            audioMixer.SetFloat(MUSIC_PLAYER_VOLUME_KEY, dB);
            // The vignette volume follows the music volume but is not saved to PlayerPrefs.
            audioMixer.SetFloat(INTERACTIVE_VIGNETTE_VOLUME, dB);
            PlayerPrefs.SetFloat(MUSIC_PLAYER_VOLUME_KEY, dB);
        }

        /// <summary>
        /// Gets the music volume in the 0-1 range
        /// </summary>
        /// <returns>The volume in the range 0-1</returns>
        public float GetMusicVolumeNormalized()
        {
            if (audioMixer.GetFloat(MUSIC_PLAYER_VOLUME_KEY, out float dB))
                return DbToLinear(dB);
            return 0;
        }

        /// <summary>
        /// Sets the SFX volume to a 0-1 range.
        /// </summary>
        /// <param name="linearVolume">The volume in the range 0-1</param>
        public void SetSFXVolumeNormalized(float linearVolume)
        {
            linearVolume = Mathf.Clamp01(linearVolume);
            float dB = LinearToDb(linearVolume);
            audioMixer.SetFloat(SFX_PLAYER_VOLUME_KEY, dB);
            PlayerPrefs.SetFloat(SFX_PLAYER_VOLUME_KEY, dB);
        }

        /// <summary>
        /// Gets the SFX volume in the 0-1 range.
        /// </summary>
        /// <returns>The volume in the range 0-1</returns>
        public float GetSFXVolumeNormalized()
        {
            if (audioMixer.GetFloat(SFX_PLAYER_VOLUME_KEY, out float dB))
                return DbToLinear(dB);
            return 0;
        }


        void Update()
        {
            // if the music has finished, player should play next song
            if (isMusicLoaded && !musicSource.isPlaying && !isPaused)
            {
                Next();
            }
        }

        public void ToggleMusicPlayerUI()
        {
            if (musicPlayerUI.activeInHierarchy)
            {
                musicPlayerUI.SetActive(false);
                overlay.SetActive(false);
            }
            else
            {
                musicPlayerUI.SetActive(true);
                overlay.SetActive(true);
            }
        }

        public static void FadeOutMusicPlayerVolume(float time = 1f)
        {
            if (instance != null)
            {
                // Stops any running fade on the player before starting this one.
                if (instance.fadeCoroutine != null) instance.StopCoroutine(instance.fadeCoroutine);
                instance.fadeCoroutine = instance.StartCoroutine(FadeNormalizationFilter(instance.audioMixer, "MusicPlayerScriptedVolumeControl", time, 0));
            }
        }

        public static void FadeInMusicPlayerVolume(float time = 1f)
        {
            if (instance != null)
            {
                if (instance.fadeCoroutine != null) instance.StopCoroutine(instance.fadeCoroutine);
                instance.fadeCoroutine = instance.StartCoroutine(FadeNormalizationFilter(instance.audioMixer, "MusicPlayerScriptedVolumeControl", time, 1));
            }
        }

        /// <summary>
        /// Animates an exposed mixer paramater that controls the "Normalization Filter", which acts as a volume fader.
        /// </summary>
        /// <param name="mixer">The audio mixer to modify</param>
        /// <param name="audioParam">The exposed name of the normalization filter in the mixer</param>
        /// <param name="fadeTime">The time in seconds that the fade should take</param>
        /// <param name="targetNormalization">The volume (0-1) that the normalization filter should fade towwards</param>
        /// <returns>An enumerator representing animation work over time.</returns>
        public static IEnumerator FadeNormalizationFilter(AudioMixer mixer, string audioParam, float fadeTime, float targetNormalization)
        {
            if (mixer == null)
                yield break;

            if (!mixer.GetFloat(audioParam, out float initialNormalization))
                yield break;

            float currentTime = 0;

            // fadeTime of 0 or less skips the loop and jumps straight to the target.
            while (currentTime < fadeTime)
            {
                currentTime += Time.deltaTime;

                float normalizationValue = Mathf.Lerp(initialNormalization, targetNormalization, currentTime / fadeTime);
                mixer.SetFloat(audioParam, normalizationValue);
                yield return null;
            }

            // Sets the exact target, since the last step's ratio may overshoot 1 and Lerp clamps.
            mixer.SetFloat(audioParam, targetNormalization);
        }

        void onLoginSuccessful(object e)
        {
            // Resumes only if a playlist has loaded; otherwise LoadMusicTracks starts playback
            // itself.
            if (isMusicLoaded)
            {
                Play();
            }
        }

        void onLogoutSuccessful(object e)
        {
            if (musicPlayer.musicPlayerUI)
            {
                musicPlayerUI.SetActive(false);
            }
            overlay.SetActive(false);

            if (stopMusicOnLogout)
            {
                Stop();
            }
        }
    }
}
