/*
 * Pauses and resumes the snow particles with the game's pause events, staying subscribed only
 * while this component is enabled.
 */
using UnityEngine;

public class Weather : MonoBehaviour
{
    public ParticleSystem snow;

    private void OnEnable()
    {
        SkiGameController.OnPaused += Pause;
        SkiGameController.OnUnpaused += Unpause;
    }

    void OnDisable()
    {
        SkiGameController.OnPaused -= Pause;
        SkiGameController.OnUnpaused -= Unpause;
    }

    void Pause()
    {
        snow.Pause();
    }

    void Unpause()
    {
        snow.Play();
    }
}
