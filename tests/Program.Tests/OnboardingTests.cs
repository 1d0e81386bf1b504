/*
 * Tests OnboardingManager against TourRules, a StepRules that logs each call it receives and whose
 * ShouldRunOnboarding answer the test sets. Tour builds a scene whose steps carry the given
 * overlay modes and sets the manager's private fields by name. Running a frame then lets the
 * manager decide whether to start, based on the rules and the GENERAL_ONBOARDING first-run flag.
 * Tests move through the tour with CompleteStep and PreviousStep, then check the visible step
 * through Shown along with the overlays and the call log.
 */
using System.Collections.Generic;
using System.Linq;
using Advent.Core;
using StandIn;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class OnboardingTests : AppTest
    {
        /// <summary>The scene's rule object: records what the manager asks of it.</summary>
        class TourRules : StepRules
        {
            public bool run = true;
            public readonly List<string> calls = new List<string>();
            public override void ApplySpecialStepRule(int stepNumber) => calls.Add("step " + stepNumber);
            public override void PrepareOnboarding() => calls.Add("prepare");
            public override void CloseOnboarding() => calls.Add("close");
            public override bool ShouldRunOnboarding() => run;
        }

        const string Flag = "GENERAL_ONBOARDING";
        OnboardingManager manager;
        TourRules rules;
        GameObject canvas, overlay, invisible;
        List<OnboardingStep> steps;

        /// <summary>A scene holding a tour of the given steps (built, not yet started).</summary>
        void Tour(params OverlayMode[] modes)
        {
            Engine.Build(() =>
            {
                manager = Make<OnboardingManager>("Onboarding");
                rules = manager.gameObject.AddComponent<TourRules>();
                canvas = new GameObject("Onboarding Canvas");
                overlay = new GameObject("Overlay");
                invisible = new GameObject("Invisible Overlay");
                steps = modes.Select((m, i) =>
                {
                    var step = Make<OnboardingStep>("Step " + i, canvas.transform);
                    step.showOverlay = m;
                    return step;
                }).ToList();
                Set(manager, "OnboardingSteps", steps);
                Set(manager, "OnboardingCanvas", canvas);
                Set(manager, "StepRuleClass", rules);
                Set(manager, "PlayerPrefsFirstRunFlag", Flag);
                Set(manager, "Overlay", overlay);
                Set(manager, "InvisibleOverlay", invisible);
            });
        }

        /// <summary>
        /// The index of the first active step, or -1 when no step is showing.
        /// </summary>
        int Shown => steps.FindIndex(s => s.gameObject.activeSelf);

        [Fact]
        public void FirstRunWalksTheStepsAndLaterRunsDoNot()
        {
            // One step per overlay mode: Opaque shows the overlay, Invisible shows the invisible
            // overlay, and None shows neither.
            Tour(OverlayMode.Opaque, OverlayMode.Invisible, OverlayMode.None);
            Engine.RunFrames(1);
            Assert.True(manager.InProgress && manager.IsFirstRun && canvas.activeSelf);
            // Starting a first run stores 1 under the flag.
            Assert.Equal(1, PlayerPrefs.GetInt(Flag));
            var seen = new List<(int, bool, bool)> { (Shown, overlay.activeSelf, invisible.activeSelf) };
            rules.CompleteStep();
            seen.Add((Shown, overlay.activeSelf, invisible.activeSelf));
            rules.PreviousStep();
            seen.Add((Shown, overlay.activeSelf, invisible.activeSelf));
            rules.CompleteStep();
            rules.CompleteStep();
            seen.Add((Shown, overlay.activeSelf, invisible.activeSelf));
            Assert.Equal(new[] { (0, true, false), (1, false, true), (0, true, false), (2, false, false) }, seen);
            // Completing the last step ends the tour and hides the canvas.
            rules.CompleteStep();
            Assert.False(manager.InProgress || canvas.activeSelf);
            Assert.Equal(-1, Shown);
            // Prepare comes first, each step shown applies its rule, and close comes last.
            Assert.Equal(new[] { "prepare", "step 0", "step 1", "step 0", "step 1", "step 2", "close" }, rules.calls);

            // A second tour with the flag already at 1 does not start itself and makes no calls,
            // not even prepare.
            Object.Destroy(manager.gameObject);
            Tour(OverlayMode.Opaque);
            Engine.RunFrames(1);
            Assert.False(manager.InProgress || canvas.activeSelf);
            Assert.Empty(rules.calls);
        }

        [Fact]
        public void HiddenStepsAreSkippedBothWaysAndAHiddenLastStepEndsTheTour()
        {
            Tour(OverlayMode.Opaque, OverlayMode.Opaque, OverlayMode.Opaque, OverlayMode.Opaque);
            // Step 1 is mobile-only and step 3 is first-run-only. With the flag already at 1, the
            // tour does not start itself.
            steps[1].platform = PlatformMode.Mobile;
            steps[3].firstRunOnly = true;
            PlayerPrefs.SetInt(Flag, 1);
            Engine.RunFrames(1);
            Assert.False(manager.InProgress);

            // Opened again by hand on a later run: the first-run-only step stays hidden too.
            manager.OpenOnboarding();
            // CompleteStep from step 0 skips hidden step 1 and lands on 2, and PreviousStep skips
            // it again back to 0. Completing step 2 passes the hidden last step and ends the tour.
            rules.CompleteStep();
            Assert.Equal(2, Shown);
            rules.PreviousStep();
            Assert.Equal(0, Shown);
            rules.CompleteStep();
            rules.CompleteStep();
            Assert.False(manager.InProgress || canvas.activeSelf);
        }

        [Fact]
        public void CloseEventEndsTheTourAndLaterStepEventsAreIgnored()
        {
            Tour(OverlayMode.Opaque, OverlayMode.Opaque);
            Engine.RunFrames(1);
            // The close event ends the tour. Step calls made afterwards show nothing.
            EventManager.instance.DispatchEvent(OnboardingManager.ONBOARDING_CLOSE_KEY);
            Assert.False(manager.InProgress || canvas.activeSelf);
            rules.CompleteStep();
            Assert.Equal(-1, Shown);
            Assert.Equal("close", rules.calls.Last());
        }

        [Fact]
        public void RulesThatSayNoOrAnEmptyTourOpenNothing()
        {
            Tour(OverlayMode.Opaque);
            // When the rules decline, the tour does not start and the flag is never written.
            rules.run = false;
            Engine.RunFrames(1);
            Assert.False(manager.InProgress);
            Assert.False(PlayerPrefs.HasKey(Flag));

            Object.Destroy(manager.gameObject);
            // A tour with no steps does not open, and its only logged call is close.
            Tour();
            Engine.RunFrames(1);
            Assert.False(manager.InProgress || canvas.activeSelf);
            Assert.Equal(new[] { "close" }, rules.calls);
        }

        [Fact]
        public void ContinueOnDifferentSceneRunsTheTourAgainThere()
        {
            PlayerPrefs.SetInt(Flag, 1);
            Scene(SceneNavigator.mainScene.sceneName, () => Tour(OverlayMode.Opaque));
            Open(SceneNavigator.mainScene.sceneName);
            var first = manager;
            Assert.False(first.InProgress);

            Scene("Homebase", () => Tour(OverlayMode.Opaque));
            // Continuing resets the flag to 0 and loads Homebase, where the new scene's manager
            // starts the tour again at step 0.
            first.ContinueOnDifferentScene("Homebase");
            Assert.Equal(0, PlayerPrefs.GetInt(Flag));
            Assert.True(Engine.RunUntil(() => ActiveScene == "Homebase" && manager != first && manager.InProgress));
            Assert.Equal(0, Shown);
        }
    }
}
