/*
 * Runs onboarding only when the stored general onboarding flag is 1 and the calendar has started.
 * While running, it keeps the main camera centred on the day-one ornament; PrepareOnboarding and
 * CloseOnboarding switch the flag that Update reads.
 */
using Advent.Core;
using UnityEngine;
using UnityEngine.UI;

public class DayOneOnboardingStepRules : StepRules
{
    [SerializeField]
    Transform dayOneOrnament;
    [SerializeField]
    Image canvasOrnamentImage;
    [SerializeField]
    Sprite redOrnament;
    [SerializeField]
    Sprite greenOrnament;

    bool isRunning;
    public override bool ShouldRunOnboarding()
    {
        return PlayerPrefs.GetInt("GENERAL_ONBOARDING", 0) == 1 && DateModel.instance.hasCalendarStarted();
    }

    public override void CloseOnboarding()
    {
        isRunning = false;
    }

    public override void PrepareOnboarding()
    {   
        isRunning = true;
        // Calendar day 1 shows the red sprite, and every other day shows the green one.
        canvasOrnamentImage.sprite = DateModel.instance.CurrentCalendarDay == 1 ? redOrnament : greenOrnament;
    }

    void Update()
    {
        // Only x and y follow the ornament; the camera's own z is kept, so its depth does not
        // change.
        if(isRunning)
        {
            //Keep Position with the tall day one ornament
            Vector3 newPos = new Vector3(dayOneOrnament.position.x, dayOneOrnament.position.y, Camera.main.transform.position.z);
            Camera.main.transform.position = newPos;
        }
    }

    public override void ApplySpecialStepRule(int stepNumber)
    {
    }


    public void OnOrnamentClicked()
    {
        EventManager.instance.DispatchEvent(VideoTransitionCanvas.SHOW_VIDEO_TRANSITION_MODAL_EVENT, new ShowVideoTransitionModalEvent(1, false));
    }
}
