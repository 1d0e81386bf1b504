/*
 * Drives one character through idle, playing and carolling, keeping active only the clip
 * controller for the current state. Playing and carolling fall back to idle when their clip raises
 * OnStopPlayingEvent, and playing cannot interrupt carolling.
 */
using UnityEngine;
using FTRuntime;
using Advent.Core;

public class MusicSequencerCharacter : MonoBehaviour
{
    public SwfClipController idle, playing, carolling;
    public AudioClip playingClip;
    public CharacterState currentState = CharacterState.Idle;

    void Start()
    {
        GoToIdle();

        // These handlers are subscribed once in Start. They are anonymous, so they cannot be
        // removed later.
        playing.OnStopPlayingEvent += delegate { GoToIdle(); };
        carolling.OnStopPlayingEvent += delegate { GoToIdle(); };
    }

    public void GoToPlaying()
    {
        // A tap during the carol is ignored, so the group song keeps running.
        if (currentState == CharacterState.Carolling) // Overriding playing with carollling
        {
            return;
        }

        currentState = CharacterState.Playing;
        SetActiveSWFAnimator(CharacterState.Playing);
        playing.GotoAndPlay(0);

        if (playingClip)
            SFXPlayer.instance.PlaySFXInterruptable(playingClip, this);
    }

    public void GoToIdle()
    {
        currentState = CharacterState.Idle;
        SetActiveSWFAnimator(CharacterState.Idle);
        idle.GotoAndPlay(0);
    }

    public void GoToCarol()
    {
        // A second carol call does not restart the clip from frame 0.
        if (currentState == CharacterState.Carolling) // Already carolling
        {
            return;
        }

        currentState = CharacterState.Carolling;
        SetActiveSWFAnimator(CharacterState.Carolling);
        carolling.GotoAndPlay(0);
    }

    /// <summary>
    /// Use this for imitating fading between multiple spritesheets.
    /// </summary>
    private void SetActiveSWFAnimator(CharacterState state)
    {
        idle.gameObject.SetActive(state == CharacterState.Idle);
        playing.gameObject.SetActive(state == CharacterState.Playing);
        carolling.gameObject.SetActive(state == CharacterState.Carolling);
    }

    public enum CharacterState
    {
        Idle, Playing, Carolling
    }
}
