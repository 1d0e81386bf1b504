/*
 * Onboarding step rules for the snowman builder, attached beside an OnboardingManager that Awake
 * requires. On a first run, reaching step 2 moves the onboarding into the SnowmanBuilder scene; on
 * later runs step 2 closes it. On those later runs PrepareOnboarding also relabels the start
 * button and swaps its click sound.
 */
using System;
using Advent.Core;
using AO.Models;
using TMPro;
using UnityEngine;

public class SnowmanBuilderStepRule : StepRules
{
    private OnboardingManager onboardingManager;
    public TMP_Text startButtonText;
    public AudioClip letsGoSfx;
    public OnClickSound onClickSound;
    private void Awake()
    {
        onboardingManager = GetComponent<OnboardingManager>();
        if (onboardingManager == null)
        {
            throw new ArgumentException("No Onboarding Manager detected!");
        }
    }

    public override void ApplySpecialStepRule(int stepNumber)
    {
        if (onboardingManager.IsFirstRun && stepNumber == 2)
        {
            onboardingManager.ContinueOnDifferentScene("SnowmanBuilder");
        }
        else if (!onboardingManager.IsFirstRun && stepNumber == 2)
        {
            onboardingManager.CloseOnboarding();
        }
    }

    public override void CloseOnboarding()
    {
        
    }

    public override void PrepareOnboarding()
    {
        if (!onboardingManager.IsFirstRun)
        {
            // The click sound is changed only when the button text is assigned, so both are
            // swapped together.
            if(startButtonText != null)
            {
                startButtonText.text = "Get Started";
                onClickSound.m_Clip = letsGoSfx;
            }

        }
    }
}
