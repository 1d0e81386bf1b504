/*
 * Counts whole seconds of play and shows them as mm:ss in a text field. The counting coroutine
 * starts on the first move event rather than on load. Pausing only stops the increments while the
 * coroutine keeps ticking, so resuming continues from the stored count.
 */
using System.Collections;
using Advent.Core;
using TMPro;
using UnityEngine;

public class BiscuitDecoratorTimer : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI currentTimeTxt;
    protected bool isPaused = false;
    protected int currentTime = 0;
    protected Coroutine timerCo;

    public int CurrentTime { get { return currentTime; } }

    public string CurrentTimeText { get { return GetTimerMask(currentTime); } }

    private void Awake()
    {
        EventManager.instance.AddEventListener(BiscuitDecoratorGameManager.MOVE_MADE_EVENT, OnMoveMade);
    }

    public void StartTimer()
    {
        // Resetting first stops any running coroutine, so a restart never leaves two counters
        // incrementing the same field.
        ResetTimer();
        timerCo = StartCoroutine(TimerCoroutine());
    }

    public void ResetTimer()
    {
        Dispose();
        currentTimeTxt.text = "00:00";
        isPaused = false;
        currentTime = 0;

    }

    public void PauseTimer()
    {
        isPaused = true;
    }

    public void ResumeTimer()
    {
        isPaused = false;
    }

    protected IEnumerator TimerCoroutine()
    {
        while(true)
        {
            // Each tick waits one second before checking the pause flag, so a tick that lands
            // while paused is not counted.
            yield return new WaitForSeconds(1);
            if (!isPaused)
            {
                currentTime++;
                currentTimeTxt.text = GetTimerMask(currentTime);
            }
        }
    }

    public static string GetTimerMask(int time)
    {
        // Each part below 10 is zero-padded; e.g. 125 seconds gives 2 min 5 sec, shown as 02:05,
        // and minutes are not capped at 59.
        int min = time / 60;
        int sec = time % 60;
        return "" + (min < 10 ? string.Format("0{0}", min) : (object)min) + ":" + (sec < 10 ? string.Format("0{0}", sec) : (object)sec);
    }

    public virtual void Dispose()
    {
        if (timerCo != null)
        {
            StopCoroutine(timerCo);
            timerCo = null;
        }
    }

    public void OnMoveMade(object e)
    {
        // A null handle means no timer is running, so later moves do not restart the count.
        if(timerCo == null)
        {
            // we do not want to start the timer until the first move is taken so that it is fair
            StartTimer();
        }
    }

    private void OnDestroy()
    {
        EventManager.instance.RemoveEventListener(BiscuitDecoratorGameManager.MOVE_MADE_EVENT, OnMoveMade);
    }
}
