/*
 * Onboarding step rule for the snowflake maker. It needs an OnboardingManager on the same object,
 * and at step 2 it either continues onboarding in the "SnowflakeBuilder" scene on a first run or
 * closes onboarding on later runs.
 */
using Advent.Core;
using TMPro;
using UnityEngine;

public class SnowflakeMakerStepRule : StepRules
{
    //Step rule variables
    private OnboardingManager onboardingManager = null;

    public TMP_Text startButtonText;

    private void Awake()
    {
        // Throwing in Awake makes a missing manager fail as soon as the object loads, before any
        // step rule runs.
        onboardingManager = GetComponent<OnboardingManager>();

        if(onboardingManager == null)
        {
            throw new System.ArgumentException("No Onboarding Manager detected!");
        }
    }

    public override void ApplySpecialStepRule(int stepNumber)
    {
        if (onboardingManager.IsFirstRun)
        {
            if (stepNumber == 2)
            {
                onboardingManager.ContinueOnDifferentScene("SnowflakeBuilder");
            }   
        }
        else
        {
            if (stepNumber == 2)
            {
                onboardingManager.CloseOnboarding();
            }
        }
    }

    public override void CloseOnboarding()
    {

    }

    public override void PrepareOnboarding()
    {
        // On repeat runs the start button is relabelled. A null text reference is skipped.
        if(onboardingManager.IsFirstRun is false && startButtonText != null)
        {
            startButtonText.text = "Get Started";
        }
    }
}
