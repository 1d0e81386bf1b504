/*
 * Plays the assigned audio source on each call, with a pitch picked at random between minPitch and
 * maxPitch.
 */
using UnityEngine;

public class PlayMergeSFX1010 : MonoBehaviour
{
    public float minPitch = 1;
    public float maxPitch = 1;

    public AudioSource source;
    public bool playOnAwake = true;

    public void Play(int rowsMatched, int columnsMatched)
    {
        source.pitch = UnityEngine.Random.Range(minPitch, maxPitch);
        source.Play();
    }
}
