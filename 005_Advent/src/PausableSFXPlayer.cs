using UnityEngine;

/// <summary>
/// Basic PausableSFXPlayer handler.
/// Assumes everything else is meant to be handled by the individual clip (doesn't include unique properties for volume control, or delay, etc)
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class PausableSFXPlayer : MonoBehaviour
{
    private AudioSource audioSource;
    private bool soundEffectPlaying;
    private bool pausedForGame;

    // Unity Methods

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
    }

    #region Basic Methods - For Public Initialization and Playback Dispatching

    public void PlayPausableSound()
    {
        // Stop before Play restarts the clip from the start rather than continuing.
        audioSource.Stop();
        audioSource.Play();

        soundEffectPlaying = true;
        pausedForGame = false;
    }

    #endregion

    #region Events for Loop-Handling

    private void Update()
    {
        // Check to see if we're done with the clip
        if(audioSource.clip.length - audioSource.time < .01f || (!audioSource.isPlaying && !pausedForGame))
        {
            soundEffectPlaying = false;
        }

        // Pause/unpause handling
        if(soundEffectPlaying && audioSource.isPlaying && SkiGameController.instance.isPaused)
        {
            audioSource.Pause();
            pausedForGame = true;
        }

        // Resumes only clips this player started and has not finished, so StopSound keeps it
        // silent after unpausing.
        if (soundEffectPlaying && !audioSource.isPlaying && !SkiGameController.instance.isPaused)
        {
            audioSource.Play();
            pausedForGame = false;
        }
    }

    #endregion

    /// <summary>Stop sound playback so it doesn't attempt to resume on unpause</summary>
    public void StopSound()
    {
        // Clearing the flag stops Update from resuming playback.
        audioSource.Stop();
        soundEffectPlaying = false;
    }
}
