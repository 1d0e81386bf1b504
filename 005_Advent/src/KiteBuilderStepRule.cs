/*
 * Adjusts onboarding for the kite builder through the OnboardingManager on the same object. At
 * step 2, a first run continues in the KiteDecorator scene and any later run closes onboarding. On
 * later runs, preparation relabels the start button and swaps its click sound.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Advent.Core;
using TMPro;

public class KiteBuilderStepRule : StepRules
{
    OnboardingManager onboardingManager;
    public TMP_Text startButtonText;
    public AudioClip letsGoSfx;
    public OnClickSound onClickSound;
     
     void Awake()
     {
         // Awake throws if the manager is missing, because every other method reads it without a
         // null check.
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
             onboardingManager.ContinueOnDifferentScene("KiteDecorator"); 
             return;
         }
         else if (!onboardingManager.IsFirstRun && stepNumber == 2){
            onboardingManager.CloseOnboarding();
         }
     }
     
    public override void CloseOnboarding()
     {
         return;
     }
     
     public override void PrepareOnboarding()
     {
         if (! onboardingManager.IsFirstRun && startButtonText != null)
         {
             startButtonText.text = "Get Started";
             // onClickSound must be assigned whenever startButtonText is set and this is not a
             // first run.
             onClickSound.m_Clip = letsGoSfx;
         }
     }
}
