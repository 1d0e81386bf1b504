/*
 * Yields once per frame until the given time has run out, counting down only on frames when the
 * game controller is not paused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PausableWaitForSeconds
{
    public static IEnumerator Wait(float time)
    {
        float timer = time;

        while (true)
        {
            // Pausable Handling
            if (!SkiGameController.instance.isPaused)
            {
                timer -= Time.deltaTime;
            }

            // A time of zero or less breaks on the first pass, so the wait yields no frames.
            if (timer <= 0)
            {
                break;
            }

            yield return new WaitForEndOfFrame();
        }
    }
}
