using System;
using UnityEngine;
using Advent.Core;

/// <summary>
/// Changes scenes at set onboarding steps for the tree builder.
/// </summary>
public class TreeBuilderSpecialStepRules : StepRules
{

    private OnboardingManager onboardingManager;
    /// <summary>
    /// Needs an OnboardingManager on the same object; without one the component fails straight
    /// away.
    /// </summary>
    private void Awake()
    {
        // Initialize any necessary variables here
	    onboardingManager = GetComponent<OnboardingManager>();
	    if (onboardingManager == null)
	    {
	        throw new  ArgumentException("No Onboarding Manager detected!");
	    }
    }
    
    //Runs at the start of every step. Unfortunately, simply continuing as the scene starts won't work, so we set the scene number and start the scene.
    public override void ApplySpecialStepRule(int stepNumber)
    {
        // Check if we need to add any special step rules at this point in the onboarding sequence
        if(onboardingManager.IsFirstRun && stepNumber == 2)
        {
            onboardingManager.ContinueOnDifferentScene("TreeBuilder");
        }
    }
    
   
    //Runs when we exit onboarding after the final step has completed. So, if you moved to a different scene during the final step, you can move back to your main scene.
    public override void CloseOnboarding()
    {
    }
    
    public override void PrepareOnboarding()
    {
  
    }
    
}
