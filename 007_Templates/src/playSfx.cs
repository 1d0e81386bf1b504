/*
 * Plays the AudioSource at a random pitch between minPitch and maxPitch each time the component is
 * enabled, if playOnAwake is set.
 */
using System;
using UnityEngine;

public class PlaySfx : MonoBehaviour {

    public AudioSource source;
    public float minPitch = 1.0f;
    public float maxPitch = 1.0f;
    public bool playOnAwake = true;

    void OnEnable () {
        if (playOnAwake)
        {
            Play ();
        }
    }

    public void Play () {
        source.pitch = UnityEngine.Random.Range(minPitch, maxPitch);
        source.Play ();
    }
}
