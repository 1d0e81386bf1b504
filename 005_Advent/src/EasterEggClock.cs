using UnityEngine;
using Advent.Core;
using DG.Tweening;

/// <summary>
/// a class for controlling the easter egg/stopwatch hands
/// </summary>
public class EasterEggClock : MonoBehaviour, IAdventEEClickToPlay, InteractiveObject
{
    public GameObject hourHand; // a reference to the hour hand so the time can set from the hour
    public GameObject minuteHand; // a reference to the minute hand so the time can be set from the minute
    private bool runTimeUpdate = true;
    private float spinMinute = 0f; // a float to temporarily hold the spin rotation for the minute hand
    private float spinHour = 0f; // a float to temporarily hold the spin rotation for the hour hand
    private bool spinning = false;
    private Animator myAnimator;

    // Start is called before the first frame update
    void Start()
    {
        myAnimator = GetComponent<Animator>();
        StartCoroutine(timeUpdate());
    }

    // Update is called once per frame
    void Update()
    {

        //check if we are rotating
        if (spinning)
        {
            System.DateTime currentTime = DateModel.instance.getCurrentTime();

            //move the hands (pass in normal time)
            moveHands(currentTime.Hour, currentTime.Minute, currentTime.Second);
        }
    }

    // updates the time every 15 seconds, unless there is an interrupt
    System.Collections.IEnumerator timeUpdate()
    {
        while (runTimeUpdate)
        {
            if (!spinning)
            {
                System.DateTime currentTime = DateModel.instance.getCurrentTime();
                moveHands(currentTime.Hour, currentTime.Minute, currentTime.Second);
            }
            // Outside a spin the hands refresh only every 15 s. During a spin, Update moves them
            // every frame.
            yield return new WaitForSeconds(15);
        }
    }

    /// <summary>
    /// Angles are negative so the hands turn clockwise. The hour hand makes two turns per day:
    /// 15:30 gives 15.5 / 24 × -720 = -465°, the same as 3:30 on a 12-hour face. For the minute
    /// hand, 30 min 30 s gives 30.5 / 60 × -360 = -183°.
    /// </summary>
    private void moveHands(int newHour, int newMinute, int newSecond)
    {
        float stepMillis = (newSecond) / (float)60; // set the small step to the proper millisecond
        float newMinuteRot = ((newMinute + stepMillis) / (float)60) * -360 + spinMinute; // calc the new minute rotation in degs
        // The spin offset is subtracted here but added for the minute hand, so the two hands spin
        // in opposite directions.
        float newHourRot = (((newHour) + (newMinute / (float)60)) / (float)24) * -720 - spinHour; // calc the new hour rotation in degs

        // set the rotation for the hands
        hourHand.transform.rotation = Quaternion.Euler(0f, 0f, newHourRot);
        minuteHand.transform.rotation = Quaternion.Euler(0f, 0f, newMinuteRot);
    }

    /// <summary>
    /// Tell the animator to play the easter egg animation and twirl the hands
    /// </summary>
    public void playEE()
    {
        //if we aren't already playing
        if (!this.spinning)
        {
            //prevent a hefty runup in the hand speed by setting the droift earlier than when the spin actual happens
            spinOver();

            spinning = true;
            // The drifts end at 1080° and 720°, both whole turns, so resetting them to 0 in
            // spinOver causes no jump. The minute tween runs 2.02 s so it completes after the 2 s
            // hour tween.
            DOTween.To(() => spinMinute, x => spinMinute = x, 1080f, 2.02f).OnComplete(spinOver);
            DOTween.To(() => spinHour, x => spinHour = x, 720f, 2f);

            this.myAnimator.SetTrigger("Transition");
        }
    }

    /// <summary>
    /// Set the hands to the canonical rotation and revert the drift to 0
    /// </summary>
    private void spinOver()
    {
        spinHour = 0f;
        spinMinute = 0f;
        spinning = false;
    }

    void OnDestroy()
    {
        // KillAll stops every active DOTween tween in the app, not only this clock's.
        DOTween.KillAll(false); // stop all of the tweeners to prevent memory bugs
    }
}
