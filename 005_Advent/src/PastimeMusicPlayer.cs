/*
 * Plays a local music track while its object exists. The play or pause choice is stored in
 * PlayerPrefs under PASTIME_MUSIC_PLAYER_PLAYONAWAKE; 1 plays, while any other value or a missing
 * key keeps it stopped. On Awake it fades the shared MusicPlayer volume out over one second. It
 * fades that volume back in when destroyed, so the shared music is lowered only while this object
 * exists.
 */
using Advent.Core;
using Advent.Utilities;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class PastimeMusicPlayer : MonoBehaviour
{
    #region Variables
    [HideInInspector]
    public AudioSource musicSource;

    // PROGRESS KEYS
    public const string PASTIME_MUSIC_PLAYER_PLAYONAWAKE = "PASTIME_MUSIC_PLAYER_PLAYONAWAKE";
    #endregion

    #region Unity Lifecycle Methods
    // Awake is called on object instantiation
    private void Awake()
    {
        // RequireComponent ensures the AudioSource is present.
        musicSource = GetComponent<AudioSource>();
        if (PlayerPrefs.GetInt(PASTIME_MUSIC_PLAYER_PLAYONAWAKE, 0) == 1) musicSource.Play();
        else musicSource.Stop();
        MusicPlayer.FadeOutMusicPlayerVolume(1f);
    }

    // Called on object destruction
    void OnDestroy()
    {
        MusicPlayer.FadeInMusicPlayerVolume(1f);
    }
    #endregion

    #region Public Methods
    public void PauseMusic()
    {
        musicSource.Pause();
        // The stored value is what Awake and PastimeMusicButton's starting icon read on the next
        // load.
        PlayerPrefs.SetInt(PASTIME_MUSIC_PLAYER_PLAYONAWAKE, 0);
    }

    public void PlayMusic()
    {
        musicSource.Play();
        PlayerPrefs.SetInt(PASTIME_MUSIC_PLAYER_PLAYONAWAKE, 1);
    }
    #endregion
}
