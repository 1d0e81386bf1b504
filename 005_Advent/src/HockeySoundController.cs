/*
 * Plays sound effects for hockey shootout events. Start registers one handler per event key with
 * EventManager, and OnDestroy removes the same handlers. Blocks and game ends each play a single
 * clip, while shots and goals step through their clip lists in order. Every clip goes through the
 * shared MusicPlayer sfxPlayer with PlayOneShot, so a new sound does not cut off one still
 * playing.
 */
using System.Collections.Generic;
using Advent.Core;
using UnityEngine;
using static Advent.Core.EventManager;
public class HockeySoundController : MonoBehaviour
{
    [SerializeField] private AudioClip shotBlockedSfx;
    [SerializeField] private AudioClip gameFinishedDefault;
    [SerializeField] private AudioClip gameFinishedHighscore;
    [SerializeField] private List<AudioClip> puckShootSfx;
    [SerializeField] private List<AudioClip> goalScoredSfx;

    /// <summary>
    /// Index of the next clip in each list, wrapping to 0 after the last entry and carrying over
    /// between games.
    /// </summary>
    private int goalScoredIndex;
    private int puckShootIndex;
    private bool rightTrayOpen;

    public void Start()
    {
        EventManager.instance.AddEventListener(HockeyShootoutEvents.GoalScored, PlayGoalScored);
        EventManager.instance.AddEventListener(HockeyShootoutEvents.PuckShoot, PlayPuckShoot);
        EventManager.instance.AddEventListener(HockeyShootoutEvents.ShotBlocked, PlayShotBlocked);
        EventManager.instance.AddEventListener(HockeyShootoutEvents.GameFinishedDefault, PlayGameFinishedDefault);
        EventManager.instance.AddEventListener(HockeyShootoutEvents.GameFinishedHighscore, PlayGameFinishedHighscore);
    }

    public void PlayShotBlocked(object e)
    {
        MusicPlayer.instance.sfxPlayer.PlayOneShot(shotBlockedSfx);
    }

    public void PlayGameFinishedDefault(object e)
    {
        MusicPlayer.instance.sfxPlayer.PlayOneShot(gameFinishedDefault);
    }

    public void PlayGameFinishedHighscore(object e)
    {
        MusicPlayer.instance.sfxPlayer.PlayOneShot(gameFinishedHighscore);
    }


    /// <summary>
    /// With three clips, successive shots play clips 0, 1, 2, then 0 again.
    /// </summary>
    public void PlayPuckShoot(object e)
    {
        MusicPlayer.instance.sfxPlayer.PlayOneShot(puckShootSfx[puckShootIndex]);
        puckShootIndex++;
        if (puckShootIndex >= puckShootSfx.Count)
        {
            puckShootIndex = 0;
        }
    }

    public void PlayGoalScored(object e)
    {
        MusicPlayer.instance.sfxPlayer.PlayOneShot(goalScoredSfx[goalScoredIndex]);
        goalScoredIndex++;
        if (goalScoredIndex >= goalScoredSfx.Count)
        {
            goalScoredIndex = 0;
        }
    }

    private void OnDestroy()
    {
        EventManager.instance.RemoveEventListener(HockeyShootoutEvents.GoalScored, PlayGoalScored);
        EventManager.instance.RemoveEventListener(HockeyShootoutEvents.PuckShoot, PlayPuckShoot);
        EventManager.instance.RemoveEventListener(HockeyShootoutEvents.ShotBlocked, PlayShotBlocked);
        EventManager.instance.RemoveEventListener(HockeyShootoutEvents.GameFinishedDefault, PlayGameFinishedDefault);
        EventManager.instance.RemoveEventListener(HockeyShootoutEvents.GameFinishedHighscore, PlayGameFinishedHighscore);
    }
}
