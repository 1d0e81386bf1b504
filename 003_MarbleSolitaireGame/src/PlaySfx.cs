/*
 * Plays the assigned audio source at a random pitch, optionally each time the object is enabled.
 */
using UnityEngine;

public class PlaySfx : MonoBehaviour
{
    /// <summary>
    /// The equal defaults of 1 keep the pitch unchanged.
    /// </summary>
    public float minPitch = 1f;
    public float maxPitch = 1f;
    public AudioSource source;
    public bool playOnAwake = true;

    void OnEnable()
    {
        if (playOnAwake)
            Play();
    }

    public void Play()
    {
        source.pitch = UnityEngine.Random.Range(minPitch, maxPitch);
        source.Play();
    }
}
