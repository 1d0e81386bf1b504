/*
 * Adds named flows to OnboardingManager. Each flow is an ordered list of transition steps that
 * pair enter and exit events with an optional OnboardingStep. Opening a flow hides every step,
 * sets maxStep from the flow's length and enters step zero. NextStep fires the current exit event
 * and advances only if that step allows it and a next step exists. Entering a step fires its enter
 * event before showing the step and setting overlays. OpenOnboarding must run first, because
 * NextStep and GoToStep read currentFlow.
 */
using Advent.Core;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;

public class MultiflowOnboardingManager : OnboardingManager
{
    public OnboardingFlow[] onboardingFlows;
    private OnboardingFlow currentFlow;
    public UnityEvent OnCloseOnboarding;

    public void OpenOnboarding(string name)
    {
        var flow = GetFlowByName(name);
        // An unknown name is ignored, leaving any open flow untouched.
        if (flow == null) return;
        OpenOnboarding(flow);
    }

    private OnboardingFlow GetFlowByName(string name)
    {
        foreach (var flow in onboardingFlows)
        {
            // Names match case-insensitively; if names repeat, the first match wins.
            if (flow.name.ToUpperInvariant() == name.ToUpperInvariant())
            {
                return flow;
            }
        }
        return null;
    }
    public void OpenOnboarding(OnboardingFlow flow)
    {
        SetAllStepsInactive();
        currentFlow = flow;
        // An empty flow gives maxStep -1, so GoToFlowStep rejects index 0 and only the canvas is
        // shown.
        maxStep = flow.flowSteps.Count - 1;
        OnboardingCanvas.gameObject.SetActive(true);
        currentStep = 0;
        GoToFlowStep(currentStep);

    }

    public override void CloseOnboarding()
    {
        // The event fires before the base close runs.
        OnCloseOnboarding?.Invoke();
        base.CloseOnboarding();
        
    }

    public void GoToFlowStep(int stepIndex)
    {
        // Out-of-range indices are ignored and currentStep is left unchanged.
        if (stepIndex < 0) return;
        if (stepIndex > maxStep) return;
        currentStep = stepIndex;
        var transitionStep = currentFlow.flowSteps[stepIndex];
        transitionStep.enterStep?.Invoke();
        // A transition step without an OnboardingStep only runs its enter event, so the previously
        // shown step stays visible.
        if (transitionStep.step != null)
        {
            GoToStepWithoutEvents(transitionStep.step);
        }
    }
    public override void NextStep()
    {
        var transitionStep = currentFlow.flowSteps[currentStep];

        transitionStep.exitStep?.Invoke();
        // The exit event fires even when the flow doesn't advance, e.g. on the last step or one
        // with progressToNextStep off.
        if(transitionStep.progressToNextStep && currentStep + 1 <= maxStep)
        {
            currentStep++;
            GoToFlowStep(currentStep);
        }
    }
    public void GoToStepWithoutEvents(OnboardingStep step)
    {
        if (!step) return;
        // Only steps registered in OnboardingSteps can be shown.
        if (!OnboardingSteps.Contains(step)) return;

        SetAllStepsInactive();
        step.gameObject.SetActive(true);
        step.ShowStep();
        SetOverlaysForCurrentStep(step);
    }
    public void GoToStep(OnboardingTransitionStep flowStep)
    {
        if (flowStep == null) return;
        if (!currentFlow.flowSteps.Contains(flowStep)) return;

        // Matches by reference; the first occurrence sets currentStep.
        for (int i = 0; i < currentFlow.flowSteps.Count; i++)
        {
            if(currentFlow.flowSteps[i] == flowStep)
            {
                currentStep = i;
                break;
            }
        }
        GoToFlowStep(currentStep);
    }

    protected void SetOverlaysForCurrentStep(OnboardingStep step)
    {
        // Exactly one of the two overlays is active after each step is shown.
        if(step.showOverlay == OverlayMode.NoOverlay)
        {
            Overlay.SetActive(false);
            InvisibleOverlay.SetActive(true);
        }
        else
        {
            Overlay.SetActive(true);
            InvisibleOverlay.SetActive(false);
        }
    }

    private void SetAllStepsInactive()
    {
        foreach (var step in OnboardingSteps)
        {
            step.HideStep();
        }
    }
}
[Serializable]
public class OnboardingFlow
{
    public string name;
    public List<OnboardingTransitionStep> flowSteps;
}

[Serializable]
public class OnboardingTransitionStep
{
    public UnityEvent enterStep;
    public OnboardingStep step;
    public UnityEvent exitStep;
    /// <summary>
    /// Defaults to true, so steps advance unless this is turned off in the Inspector.
    /// </summary>
    public bool progressToNextStep = true;
}
