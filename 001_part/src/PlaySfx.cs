/*
 * Plays the audio source at a random pitch, automatically on each enable if playOnAwake is set.
 */
using UnityEngine;

public class PlaySfx : MonoBehaviour
{
    public AudioSource source;
    public float minPitch = 1f;
    public float maxPitch = 1f;
    public bool playOnAwake = true;

    void OnEnable()
    {
        if (playOnAwake)
        {
            Play();
        }
    }

    public void Play()
    {
        // With the default range of 1 to 1, the pitch stays at 1.
        source.pitch = Random.Range(minPitch, maxPitch);
        source.Play();
    }
}
