using System.Collections;
using System.Collections.Generic;
using Advent.Core;
using UnityEngine;

/// <summary>
/// This script takes care of the timing for games that have a victory animation.
/// Currently this plays each particle system in order to bring attention to the sticker
/// given at victory. Waits are also included to give the player time to see what is happening
/// on screen.
/// </summary>
public class VictoryAnimationController : MonoBehaviour
{
    public games_particleSequencer[] victoryParticles;


    // Start is called before the first frame update
    void Start()
    {
        EventManager.instance.AddEventListener("VictoryAnimationTriggered", ActivateVictoryAnimation);
    }

    private void OnDestroy()
    {
        EventManager.instance.RemoveEventListener("VictoryAnimationTriggered", ActivateVictoryAnimation);
    }

    public void ActivateVictoryAnimation(object e)
    {
        // Uses the inspector fields, not per-event data.
        StartCoroutine(DisplayVictoryScreen(cg, waitTime, fadeDuration,afterFadeCompleteWaitTime));
    }

    public float waitTime = -1f;
    public float fadeDuration = -1f;
    public float afterFadeCompleteWaitTime = 1f;
    public CanvasGroup cg;
    /// <summary>
    /// Negative times mean no wait, except that afterFadeCompleteWaitTime of exactly 0 still yields
    /// a zero wait.
    /// </summary>
    public IEnumerator DisplayVictoryScreen(CanvasGroup cg, float waitTime = -1f, float fadeDuration = -1f, float afterFadeCompleteWaitTime = 1f)
    {
        if (cg != null)
        {
            cg.gameObject.SetActive(true);
            // The canvas stays invisible at alpha 0, and fadeDuration is not used on this path.
            cg.alpha = 0;
            // Refactored out fading of the victory screen and just jump straight to particles.
            if (waitTime > 0f)
            {
                yield return new WaitForSeconds(waitTime);
            }
        }
        else
        {
            // Without a canvas, the wait and fade times are combined into one delay, each clamped
            // at 0.
            yield return new WaitForSeconds(Mathf.Max(waitTime, 0f) + Mathf.Max(fadeDuration, 0f));
        }

        if (afterFadeCompleteWaitTime >= 0f)
        {
            yield return new WaitForSeconds(afterFadeCompleteWaitTime);
        }

        // Plays every sequencer in the scene, not just victoryParticles.
        games_particleSequencer[] ps = GameObject.FindObjectsOfType<games_particleSequencer>();
        foreach (games_particleSequencer particle in ps)
        {
            particle.PlayParticles();
        }

        yield break;
    }
}
