using UnityEngine;

namespace Advent.Core {
/// <summary>
/// Base class for per-onboarding hooks: preparing, applying rules to a step by index, and closing.
/// CompleteStep and PreviousStep dispatch the same event names OnboardingManager listens to. Steps
/// can therefore advance onboarding without referencing the manager.
/// </summary>
public abstract class StepRules : MonoBehaviour
    {
        public void CompleteStep()
        {
            EventManager.instance.DispatchEvent("Onboarding_NextStep");
        }

        public void PreviousStep()
        {
            EventManager.instance.DispatchEvent("Onboarding_PreviousStep");
        }

        public abstract void ApplySpecialStepRule(int stepNumber);

        public abstract void PrepareOnboarding();
        public abstract void CloseOnboarding();

        /// <summary>
        /// By default onboarding always runs. Subclasses can return false to stop it in Start.
        /// </summary>
        public virtual bool ShouldRunOnboarding() {
            return true;
        }
    }
}
