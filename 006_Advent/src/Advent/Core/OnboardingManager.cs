/*
 * Runs a sequence of onboarding steps over a canvas. Start decides whether to open, based on the
 * optional StepRules and a PlayerPrefs flag. While open, it listens for next, previous and close
 * events on EventManager; StepRules dispatches these. GoToStep shows one step at a time with its
 * overlay mode. Steps that decline to show are skipped in the direction of travel. Closing hides
 * everything and removes the listeners.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

namespace Advent.Core {
public class OnboardingManager : MonoBehaviour
    {
        [Header("Onboarding Objects")]
        [SerializeField] protected List<OnboardingStep> OnboardingSteps;
        [SerializeField] protected GameObject OnboardingCanvas;
        [SerializeField] protected StepRules StepRuleClass;

        [Header("First Run Settings")]
        [SerializeField] private string PlayerPrefsFirstRunFlag;

        [Header("Overlays")]
        [SerializeField] protected GameObject Overlay;
        [SerializeField] protected GameObject InvisibleOverlay;

        [Header("Dev Tools")]
        [SerializeField] private bool forceFirstRun;

        protected int currentStep = 0;
        /// <summary>
        /// A value of -1 means no steps are loaded. OpenOnboarding sets it to the last index.
        /// </summary>
        protected int maxStep = -1;

        private bool inProgress = false;
        private bool isFirstRun = false;

        // Onboarding Events
        public const string ONBOARDING_NEXT_STEP_KEY = "Onboarding_NextStep";
        public const string ONBOARDING_PREVIOUS_STEP_KEY = "Onboarding_PreviousStep";
        public const string ONBOARDING_CLOSE_KEY = "Onboarding_Close";

        public int MaxStep { get { return maxStep; } }
        public bool InProgress { get { return inProgress; } }
        public bool IsFirstRun { get { return isFirstRun; } }

        void Start()
        {
            forceFirstRun = false;
            OnboardingCanvas.SetActive(false);
            SetAllStepsInactive();
            inProgress = false;

            // A StepRules component can veto onboarding entirely. When none is assigned, the check
            // is skipped.
            if (StepRuleClass && !StepRuleClass.ShouldRunOnboarding()) {
                return;
            }

            // Runs when the flag is not 1, meaning unset or 0. It writes 1 first, so a later Start
            // will not reopen onboarding on its own.
            if (IsFirstRunPlayerPrefSet() || forceFirstRun)
            {
                PlayerPrefs.SetInt(PlayerPrefsFirstRunFlag, 1);
                isFirstRun = true;
                OpenOnboarding();
            }
        }

        public void OpenOnboarding() {
            currentStep = 0;
            maxStep = OnboardingSteps.Count - 1;

            // If there's no steps in the onboarding, close the onboarding
            // Also set current step to zero, and max step to minus one
            if (maxStep == -1) {                
                CloseOnboarding();
                return;
            }

            // Using the EventManager to create listener for Onboarding Objects
            EventManager.instance.AddEventListener(ONBOARDING_NEXT_STEP_KEY, NextStepEvent);
            EventManager.instance.AddEventListener(ONBOARDING_PREVIOUS_STEP_KEY, PreviousStepEvent);
            EventManager.instance.AddEventListener(ONBOARDING_CLOSE_KEY, CloseOnboardingEvent);

            if (StepRuleClass) {
                StepRuleClass.PrepareOnboarding();
            }

            // Enable Onboarding Gameobject and Onboarding Canvas
            OnboardingCanvas.SetActive(true);
            inProgress = true;
            // The step rules are prepared before step 0 is shown, so ApplySpecialStepRule can rely
            // on that setup.
            GoToStep(0);
        }

        public virtual void CloseOnboarding() {
            SetAllStepsInactive();
            OnboardingCanvas.gameObject.SetActive(false);            
            inProgress = false;
            isFirstRun = false;

            if (StepRuleClass)
            {
                StepRuleClass.CloseOnboarding();
            }

            // Using the EventManager to create remove listeners for Onboarding Objects
            EventManager.instance.RemoveEventListener(ONBOARDING_NEXT_STEP_KEY, NextStepEvent);
            EventManager.instance.RemoveEventListener(ONBOARDING_PREVIOUS_STEP_KEY, PreviousStepEvent);
            EventManager.instance.RemoveEventListener(ONBOARDING_CLOSE_KEY, CloseOnboardingEvent);
        }

        /// <summary>
        /// dir gives the travel direction. A step that declines to show forwards to NextStep or
        /// PrevStep, which recurse back here. A run of hidden steps is therefore skipped in one
        /// call.
        /// </summary>
        private void GoToStep(int step, bool dir=true) {
            if (step >= OnboardingSteps.Count) {
                return;
            }

            if (OnboardingSteps[step].ShouldStepShow(isFirstRun)) {
                SetAllStepsInactive();

                SetOverlaysForStep(step);

                if (StepRuleClass)
                {
                    StepRuleClass.ApplySpecialStepRule(step);
                }

                // All steps are hidden and the overlays set before the chosen step is shown, so
                // only one step is visible.
                OnboardingSteps[step].ShowStep();
            }
            else
            {
                if (dir) {
                    NextStep();
                }
                else
                {
                    PrevStep();
                }
            }
        }

        /// <summary>
        /// For example, with 3 steps, maxStep is 2. NextStep from 1 shows step 2, and NextStep from
        /// 2 closes onboarding.
        /// </summary>
        public virtual void NextStep() {
            // If there's a next step and we're at a value less than the max step

            if (currentStep + 1 <= maxStep)
            {
                currentStep++;
                GoToStep(currentStep);
            }
            else if (currentStep == maxStep) {
                CloseOnboarding();
            }
        }

        public void PrevStep() {
            if (currentStep - 1 >= 0) {
                currentStep--;
                GoToStep(currentStep, false);
                // Reapplies the overlay for whichever step currentStep ended on after any
                // skipping.
                SetOverlaysForStep(currentStep);
            }
        }

        public void ContinueOnDifferentScene(string sceneName) {
            // Clearing the flag to 0 makes a manager reading the same key treat the next Start as
            // a first run, so onboarding resumes in the target scene.
            PlayerPrefs.SetInt(PlayerPrefsFirstRunFlag, 0);
            SceneNavigator.GoToScene(sceneName, SceneTransitionType.COLOR);
        }

        /// <summary>
        /// Invisible enables only the invisible overlay, and Opaque only the visible one. Any other
        /// mode turns both off.
        /// </summary>
        protected void SetOverlaysForStep(int step) {
            if (OnboardingSteps[step].showOverlay == OverlayMode.Invisible)
            {
                Overlay.SetActive(false);
                InvisibleOverlay.SetActive(true);
            }
            else if (OnboardingSteps[step].showOverlay == OverlayMode.Opaque)
            {
                Overlay.SetActive(true);
                InvisibleOverlay.SetActive(false);
            }
            else
            {
                Overlay.SetActive(false);
                InvisibleOverlay.SetActive(false);
            }
        }

        private void SetAllStepsInactive() {
            foreach( OnboardingStep step in OnboardingSteps) {
                step.HideStep();
            }
        }

        private void CloseOnboardingEvent(object e) {
            CloseOnboarding();
        }

        private void NextStepEvent(object e) {
            NextStep();
        }

        private void PreviousStepEvent(object e) {
            PrevStep();
        }

        private bool IsFirstRunPlayerPrefSet() {
            return PlayerPrefs.GetInt(PlayerPrefsFirstRunFlag, 0) != 1;
        }

        /// <summary>
        /// Listeners are removed again on destroy, because the object may be destroyed while
        /// onboarding is still open.
        /// </summary>
        private void OnDestroy()
        {
            EventManager.instance.RemoveEventListener(ONBOARDING_NEXT_STEP_KEY, NextStepEvent);
            EventManager.instance.RemoveEventListener(ONBOARDING_PREVIOUS_STEP_KEY, PreviousStepEvent);
            EventManager.instance.RemoveEventListener(ONBOARDING_CLOSE_KEY, CloseOnboardingEvent);
        }
    }
}
