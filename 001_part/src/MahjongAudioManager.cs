/*
 * Plays the Mahjong sound effects: each public method sends one serialized clip through
 * PlayOneShot on the shared MusicPlayer sfxPlayer source, so effects can overlap without stopping
 * one another. Awake publishes the component as Instance, which GameManager uses for select,
 * deselect, mismatch, match and win sounds. PlayTileSelect and PlayClipSelect play the same clip.
 */
using Advent.Core;
using UnityEngine;

public class MahjongAudioManager : MonoBehaviour
{
    public static MahjongAudioManager Instance;

    [SerializeField] AudioClip clipSelect;
    [SerializeField] AudioClip clipDeselect;
    [SerializeField] AudioClip clipMatch;
    [SerializeField] AudioClip clipShuffle;
    [SerializeField] AudioClip clipIncorrect;
    [SerializeField] AudioClip onboardSelect;
    [SerializeField] AudioClip win;

    private void Awake()
    {
        Instance = this;
    }

    public void PlayWinSound()
    {
        MusicPlayer.instance.sfxPlayer.PlayOneShot(win);
    }

    public void PlayOnboardSelect()
    {
        MusicPlayer.instance.sfxPlayer.PlayOneShot(onboardSelect);
    }

    public void PlayTileSelect()
    {
        MusicPlayer.instance.sfxPlayer.PlayOneShot(clipSelect);
    }

    public void PlayTileDeselect()
    {
        MusicPlayer.instance.sfxPlayer.PlayOneShot(clipDeselect);
    }   
    
    public void PlayClipSelect()
    {
        MusicPlayer.instance.sfxPlayer.PlayOneShot(clipSelect);
    }

    public void PlayClipMatch()
    {
        MusicPlayer.instance.sfxPlayer.PlayOneShot(clipMatch);
    }

    public void PlayClipShuffle()
    {
        MusicPlayer.instance.sfxPlayer.PlayOneShot(clipShuffle);
    }

    public void PlayClipMismatch()
    {
        MusicPlayer.instance.sfxPlayer.PlayOneShot(clipIncorrect);
    }
}
