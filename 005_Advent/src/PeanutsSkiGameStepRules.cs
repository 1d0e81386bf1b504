/*
 * Plays one of two sounds when asked to continue. On the title screen it also invokes
 * titleScreenAction and plays the play sound; otherwise it plays the continue sound. The StepRules
 * overrides are left empty.
 */
using Advent.Core;
using UnityEngine;
using UnityEngine.Events;

public class PeanutsSkiGameStepRules : StepRules
{
    public GameObject titleScreen;
    public UnityEvent titleScreenAction;
    public AudioClip playGameSound;
    public AudioClip continueSound;
    public void StartGameIfOnTitleScreen()
    {
        // A missing titleScreen counts as not on the title screen; activeSelf checks only the
        // object's own flag, not its parents.
        if(titleScreen && titleScreen.activeSelf)
        {
            titleScreenAction?.Invoke();
            SFXPlayer.instance.PlayOneShot(playGameSound);
        }
        else
        {
            SFXPlayer.instance.PlayOneShot(continueSound);
        }
    }
    public override void ApplySpecialStepRule(int stepNumber)
    {
        
    }

    public override void CloseOnboarding()
    {
        
    }

    public override void PrepareOnboarding()
    {
        
    }
}
