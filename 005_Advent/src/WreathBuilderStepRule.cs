/*
 * Onboarding rules for the wreath builder: at step 2, a first run continues in the WreathBuilder
 * scene while later runs close onboarding, and later runs also relabel the start button.
 */
using TMPro;
using Advent.Core;
using UnityEngine;

/// <summary>
/// Method to enforce rules/conditions for special onboarding steps.
/// </summary>
public class WreathBuilderStepRule : StepRules
{
    private OnboardingManager onboardingManager;
    public TMP_Text startButtonText;

    /// <summary>
    /// Requires an OnboardingManager on the same GameObject; without one, Awake throws, because
    /// every other method dereferences it.
    /// </summary>
    private void Awake()
    {
        onboardingManager = GetComponent<OnboardingManager>();
        if (onboardingManager == null)
        {
            throw new System.ArgumentException("No Onboarding Manager detected!");
        }
    }
    public override void ApplySpecialStepRule(int stepNumber)
    {
        if (onboardingManager.IsFirstRun && stepNumber == 2)
        {
            onboardingManager.ContinueOnDifferentScene("WreathBuilder");
        }
        else if (!onboardingManager.IsFirstRun && stepNumber == 2)
        {
            onboardingManager.CloseOnboarding();
        }
    }
    /// <summary>
    /// Intentionally empty; step 2 closes onboarding through OnboardingManager instead.
    /// </summary>
    public override void CloseOnboarding()
    {
        return;
    }
    public override void PrepareOnboarding()
    {
        if (!onboardingManager.IsFirstRun && startButtonText != null)
        {
            startButtonText.text = "Get Started";
        }
    }
}
