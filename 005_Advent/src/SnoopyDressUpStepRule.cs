/*
 * Custom onboarding step handling for the dress-up activity. At step 2, a first run continues on
 * the ContineuScene scene while later runs simply close onboarding. The start screen shows Next on
 * a first run and Get Started otherwise. Requires an OnboardingManager on the same object.
 */
using Advent.Core;
using System;
using UnityEngine;
using AdventCoreNamespace = Advent.Core;


public class SnoopyDressUpStepRule : AdventCoreNamespace.StepRules
{
    private AdventCoreNamespace.OnboardingManager onboardingManager;

    public GameObject GetStartedButton;
    public GameObject Nextbutton;

    private void Awake()
    {
        onboardingManager = GetComponent<AdventCoreNamespace.OnboardingManager>();

        // Failing here makes a missing manager show up at load rather than as a null reference
        // when a step is applied.
        if (onboardingManager == null)
        {
            throw new ArgumentException("No Onboarding Manager detected!");
        }
    }

    public string ContineuScene = "SnoopyDressup";

    public override void ApplySpecialStepRule(int stepNumber)
    {
        if (onboardingManager.IsFirstRun)
        {
            // Steps other than 2 get no special rule on either path.
            if (stepNumber == 2)
            {
                onboardingManager.ContinueOnDifferentScene(ContineuScene);
                return;
            }
        }
        else
        {
            if (stepNumber == 2)
            {
                onboardingManager.CloseOnboarding();
                return;
            }
        }
    }

    public override void CloseOnboarding()
    {
    }

    public override void PrepareOnboarding()
    {
        // Exactly one of the two buttons is shown, chosen by whether this is the first run.
        if (!onboardingManager.IsFirstRun)
        {
            GetStartedButton.SetActive(true);
            Nextbutton.gameObject.SetActive(false);
            return;
        }
        else
        {
            Nextbutton.gameObject.SetActive(true);
            GetStartedButton.SetActive(false);
        }
    }
}
