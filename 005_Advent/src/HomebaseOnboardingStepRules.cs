/*
 * Hides the listed close buttons when onboarding is prepared on the manager's first run, and shows
 * them on later runs; the other step hooks do nothing.
 */
using System.Collections.Generic;
using Advent.Core;
using UnityEngine;

public class HomebaseOnboardingStepRules : StepRules
{
    [Header("General")]
    [SerializeField] OnboardingManager manager;
    [SerializeField] List<GameObject> closeButtons;

    public override void PrepareOnboarding()
    {
        if(manager.IsFirstRun)
        {
            ToggleCloseButtons(false);
        }
        else
        {
            ToggleCloseButtons(true);
        }
    }

    void ToggleCloseButtons(bool active)
    {
        // Every listed object gets the same active state, and an empty list changes nothing.
        foreach(GameObject b in closeButtons)
        {
            b.SetActive(active);
        }
    }

    public override void ApplySpecialStepRule(int stepNumber)
    {
    }

    public override void CloseOnboarding()
    {
    }

}
