/*
 * Onboarding step rules for the stocking decorator, requiring an OnboardingManager on the same
 * object. At step 2, a first run continues into the scene named by ContineuScene and later runs
 * close the onboarding. PrepareOnboarding sets the start button's label and click sound: Get
 * Started for repeat runs, Next on the first run.
 */
using System;
using Advent.Core;
using AO.Models;
using TMPro;
using UnityEngine;

public class StockingDecorartorStepRule : StepRules
{
    private OnboardingManager onboardingManager;
    public TMP_Text startButtonText;
    [SerializeField]
    private OnClickSound onClickSound;
    [SerializeField]
    private AudioClip nextAudioClip;
    [SerializeField]
    private AudioClip getStartedAudioClip;
    public string ContineuScene = "StockingDecorator";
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
            onboardingManager.ContinueOnDifferentScene(ContineuScene);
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
            // The null-conditional skips the label when no text is assigned, but onClickSound must
            // still be set.
            startButtonText?.SetText("Get Started");
            onClickSound.m_Clip = getStartedAudioClip;
        }
        else
        {
            startButtonText?.SetText("Next");
            onClickSound.m_Clip = nextAudioClip;
        }
    }

}
