/*
 * Onboarding rule hook for the hockey game. Awake throws if no OnboardingManager sits on the same
 * GameObject.
 */
using System;
using Advent.Core;
using TMPro;
using UnityEngine;

public class HockeyStepRule : StepRules
{
    private OnboardingManager onboardingManager;
    public TMP_Text startButtonText;
    public HockeyShootoutGameController hockeyController;
    public AudioClip letsPlaySfx;
    public OnClickSound onClickSound;

    private void Awake()
    {
        onboardingManager = GetComponent<OnboardingManager>();

        if (onboardingManager == null)
        {
            throw new System.ArgumentException("No Onboarding Manager detected!");
        }
    }

    /// <summary>
    /// No per-step behaviour for this game.
    /// </summary>
    public override void ApplySpecialStepRule(int stepNumber)
    {
    }

    public override void CloseOnboarding()
    {
    }

    /// <summary>
    /// If onboarding opens while a game is running, the start button is relabelled Play Game and
    /// its click sound becomes letsPlaySfx.
    /// </summary>
    public override void PrepareOnboarding()
    {
        if (hockeyController.GameStarted && startButtonText != null)
        {
            startButtonText.text = "Play Game";
            onClickSound.m_Clip = letsPlaySfx;
        }
    }
}
