using Advent.Core;
using DG.Tweening;
using System.Collections;
using UnityEngine;

/// <summary>
/// Listens for "VictoryAnimationTriggered" from Start until OnDestroy. The two calls must use the
/// same event name and handler so the listener is removed.
/// </summary>
public class VictoryAnimationController : MonoBehaviour
{
    public games_particleSequencer[] victoryParticles;
    public CanvasGroup cg;
    public float waitTime = -1;
    public float fadeDuration = -1;
    public float afterFadeCompleteWaitTime = 1.0f;

    private void Start()
    {
        EventManager.instance.AddEventListener("VictoryAnimationTriggered", ActivateVictoryAnimation);
    }

    private void OnDestroy()
    {
        EventManager.instance.RemoveEventListener("VictoryAnimationTriggered", ActivateVictoryAnimation);
    }

    public void ActivateVictoryAnimation(object e)
    {
        StartCoroutine(DisplayVictoryScreen(cg, waitTime, fadeDuration, afterFadeCompleteWaitTime));
    }

    /// <summary>
    /// Display victory screen after several seconds then fade in a transparent screen. If nothing is available, increase the duration of the coroutine.
    /// </summary>
    /// <param name="waitTime">Wait Time before fading the screen in.</param>
    /// <param name="fadeDuration">The duration of the fade in effect.</param>
    /// <returns></returns>
    public IEnumerator DisplayVictoryScreen(CanvasGroup cg, float waitTime = -1, float fadeDuration = -1, float afterFadeCompleteWaitTime = 1)
    {
        // Without a canvas group, the same total time is still waited, with negative values
        // counted as zero. For example, waitTime 2 and fadeDuration -1 wait 2 seconds.
        if (cg != null)
        {
            cg.gameObject.SetActive(true);
            cg.alpha = 0;

            // A zero or negative waitTime starts the fade at once.
            if (waitTime > 0)
                yield return new WaitForSeconds(waitTime);

            cg.DOFade(1, fadeDuration); //No need to wait as long as aferWaitTime is above 0.
        }

        else //No display screen so wait until the animation is complete.
            yield return new WaitForSeconds(Mathf.Max(waitTime, 0) + Mathf.Max(fadeDuration, 0) );
        
        if (afterFadeCompleteWaitTime > 0)
            yield return new WaitForSeconds(afterFadeCompleteWaitTime);

        // Play Particles
        games_particleSequencer[] particles = FindObjectsOfType<games_particleSequencer>();
        // Plays every sequencer found in the scene, not only those listed in victoryParticles.
        foreach (games_particleSequencer startRender in particles)
        {
            startRender.PlayParticles();
        }
    }
}
