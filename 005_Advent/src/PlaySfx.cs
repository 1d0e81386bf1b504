/*
 * Plays the assigned AudioSource at a random pitch between minPitch and maxPitch, on each enable
 * when playOnAwake is set, or on demand.
 */
using UnityEngine;

public class PlaySfx : MonoBehaviour
{

    public AudioSource source;

    public float minPitch = 1;
    public float maxPitch = 1;

    public bool playOnAwake = true;

    private void OnEnable()
    {
        if (playOnAwake)
        {
            Play();
        }
    }

    public void Play()
    {
        source.pitch = Random.Range(minPitch, maxPitch);
        source.Play();
    }
}
