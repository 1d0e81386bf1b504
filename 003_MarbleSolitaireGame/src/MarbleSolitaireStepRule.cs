/*
 * Onboarding step rules that keep the game mode popup's first-run flag in step with the onboarding
 * manager on the same object.
 */
using Advent.Core;
using MarbleSolitaireGame;
using System;
using UnityEngine;

public class MarbleSolitaireStepRule : StepRules
{
    private OnboardingManager onboardingManager;
    public GameModeSelectPopup gameModeSelect;

    void Awake()
    {
        onboardingManager = base.GetComponent<OnboardingManager>();
        // Failing in Awake means PrepareOnboarding never runs without a manager.
        if (onboardingManager == null)
        {
            throw new ArgumentException("No Onboarding Manager detected!");
        }
    }
    public override void ApplySpecialStepRule(int stepNumber)
    {
    }

    public override void CloseOnboarding()
    {
        // Cleared on close whatever the manager reports.
        gameModeSelect.onboardingFirstRun = false;
    }

    public override void PrepareOnboarding()
    {
        gameModeSelect.onboardingFirstRun = onboardingManager.IsFirstRun;
    }
}
