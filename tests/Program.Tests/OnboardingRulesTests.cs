/*
 * Exercises the scene-specific StepRules classes that an OnboardingManager consults: the
 * main-scene tour, the day-one tour, the homebase tour, and a MultiflowOnboardingManager with
 * named flows. Each test builds its scene inside Engine.Build, sets private fields by name through
 * Set, and reads them back through Field. It then runs frames so that the manager's startup
 * decides whether the tour opens. After that, the tests drive the tour with NextStep, mouse input,
 * ticks, events or clicks, and check the scene objects the rules changed.
 */
using System.Collections.Generic;
using System.Linq;
using Advent.Core;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class OnboardingRulesTests : AppTest
    {
        public OnboardingRulesTests() => Hooks();

        /// <summary>
        /// A shorter name for Get that reads a private member by name.
        /// </summary>
        static T Field<T>(object o, string name) => Get<T>(o, name);

        /// <summary>The main scene's tour: 19 steps, the menu, the world camera, the bauble and homebase highlights with their panels.</summary>
        static MainSceneOnboardingStepRules MainTour()
        {
            var rules = Engine.Build(() =>
            {
                Make<EventSystem>("EventSystem");
                var cam = Make<Camera>("Main Camera");
                cam.tag = "MainCamera";
                // The bauble at x 20 lies inside these x bounds, so the camera can scroll to the x
                // of 20 that the bauble test expects.
                var scroll = cam.gameObject.AddComponent<ScrollingSceneCamera>();
                (scroll.worldBoundsX, scroll.worldBoundsY) = (new Vector2(-50, 50), new Vector2(20, -20));
                (scroll.worldMaximumBoundsX, scroll.worldMaximumBoundsY) = (new Vector2(-52, 52), new Vector2(22, -22));
                (scroll.DesktopResetCameraButton, scroll.MobileResetCameraButton) = (new GameObject("Reset"), new GameObject("Reset Mobile"));
                var manager = Make<OnboardingManager>("Onboarding");
                var r = manager.gameObject.AddComponent<MainSceneOnboardingStepRules>();
                var canvas = Make<RectTransform>("Onboarding Canvas");
                // The nineteen steps are parented under the canvas in order, so
                // OnboardingCanvas.GetChild(n) is step n in the drag test.
                Set(manager, "OnboardingSteps", Enumerable.Range(0, 19).Select(i => Make<OnboardingStep>("Step " + i, canvas)).ToList());
                Set(manager, "OnboardingCanvas", canvas.gameObject);
                Set(manager, "StepRuleClass", r);
                // The first-run flag key. After the homebase step's panel button, the bauble test
                // expects 0 here, the same value ContinueOnDifferentScene leaves in
                // OnboardingTests.
                Set(manager, "PlayerPrefsFirstRunFlag", "GENERAL_ONBOARDING");
                Set(manager, "Overlay", new GameObject("Overlay"));
                Set(manager, "InvisibleOverlay", new GameObject("Invisible Overlay"));
                Set(r, "manager", manager);
                Set(r, "interactionManager", Make<InteractionManager>("Interaction"));
                Set(r, "scrollingCamera", scroll);
                Set(r, "closeButtons", new List<GameObject> { new GameObject("Skip") });
                var menu = Make<ExpandUI>("Menu");
                menu.buttonContainers = new List<GameObject> { new GameObject("Menu Buttons") };
                Set(menu, "menuDotsIconImage", Make<Image>("Dots", menu));
                Set(r, "expandUI", menu);
                Set(r, "menuCG", menu.gameObject.AddComponent<CanvasGroup>());
                Set(r, "titleBanner", Make<RectTransform>("Title", canvas));
                Set(r, "introPanel", Make<CanvasGroup>("Intro", canvas));
                var bauble = Make<SpriteRenderer>("Bauble 1");
                bauble.sprite = new Sprite { name = "bauble" };
                bauble.transform.position = new Vector3(20, 0, 0);
                Set(r, "pointToBauble", bauble.transform);
                // Lines up with the bauble's x of 20, which is where the bauble test expects the
                // camera to end.
                Set(r, "cameraPosition", new Vector3(20, 0, -10));
                Set(r, "baubleImage_desktop", Make<Image>("Bauble Highlight", canvas).rectTransform);
                var panel = Make<OnboardingPanel>("Bauble Panel", canvas);
                // The panel targets the highlight, which lets the bauble test compare the panel's
                // position with the highlight's.
                panel.targetRect = Field<RectTransform>(r, "baubleImage_desktop");
                Set(r, "baubleStepPanel_desktop", panel);
                var toScreen = Make<WorldToScreenUI2D>("World To Screen");
                toScreen.uiCanvas = canvas.gameObject.AddComponent<Canvas>();
                Set(r, "worldToScreenUI2D", toScreen);
                Set(r, "pointToHomebase", new GameObject("Homebase Door").transform);
                Set(r, "homebaseOrnament", Make<RectTransform>("Homebase Ornament", canvas));
                Set(r, "homebaseStepPanel", Make<OnboardingPanel>("Homebase Panel", canvas));
                var button = Make<Button>("Panel Button", canvas);
                Make<TextMeshProUGUI>("Label", button);
                Set(r, "panelButton", button);
                return r;
            });
            // One frame lets the manager start and take its first-run decision before the rules
            // are handed back.
            Engine.RunFrames(1);
            return rules;
        }

        static OnboardingManager Manager(StepRules r) => Field<OnboardingManager>(r, "manager");

        [Fact]
        public void OnAFirstRunTheTourLocksTheMenuShowsTheIntroAfterLoadingAndADragCompletesTheNavigationSteps()
        {
            var tour = MainTour();
            var menuCG = Field<CanvasGroup>(tour, "menuCG");
            Assert.True(Manager(tour).InProgress && Manager(tour).IsFirstRun);
            // On a first run the menu is locked and interaction is off, while the close buttons
            // stay hidden and the menu stays shut.
            Assert.False(menuCG.interactable || Field<InteractionManager>(tour, "interactionManager").enabled);
            Assert.False(Field<List<GameObject>>(tour, "closeButtons")[0].activeSelf || Field<ExpandUI>(tour, "expandUI").IsOpen);

            // The intro waits for loading to complete. 5.1 seconds later the title banner sits at
            // y -50 and the intro panel is fully visible and interactable.
            EventManager.instance.DispatchEvent("onLoadingComplete");
            Engine.Tick(5.1f);
            Assert.Equal(-50f, Field<RectTransform>(tour, "titleBanner").anchoredPosition.y, 3);
            var intro = Field<CanvasGroup>(tour, "introPanel");
            Assert.True(intro.alpha == 1f && intro.interactable);

            // After a click with no camera movement, step 1 is the one showing. After the camera
            // moves 4 units and 0.2 seconds pass, the next click shows step 2.
            Manager(tour).NextStep();
            var cam = Camera.main.transform;
            Input.Press(KeyCode.Mouse0);
            Engine.Frame();
            Input.Release(KeyCode.Mouse0);
            Engine.Frame();
            Assert.True(Field<GameObject>(Manager(tour), "OnboardingCanvas").transform.GetChild(1).gameObject.activeSelf);
            cam.position += new Vector3(4, 0, 0);
            Engine.Tick(0.2f);
            Input.Press(KeyCode.Mouse0);
            Engine.Frame();
            Input.Release(KeyCode.Mouse0);
            Engine.Frame();
            Assert.True(Field<GameObject>(Manager(tour), "OnboardingCanvas").transform.GetChild(2).gameObject.activeSelf);

            // Closing the tour undoes the first-run locks and leaves the menu open.
            Manager(tour).CloseOnboarding();
            Assert.True(menuCG.interactable && Field<InteractionManager>(tour, "interactionManager").enabled && Field<ExpandUI>(tour, "expandUI").IsOpen);
        }

        [Fact]
        public void TheBaubleStepScrollsToTheBaubleHighlightsItThenShowsItsPanelAndTheHomebaseStepMovesOn()
        {
            var tour = MainTour();
            var manager = Manager(tour);
            for (int i = 0; i < 17; i++) manager.NextStep();
            var panel = Field<OnboardingPanel>(tour, "baubleStepPanel_desktop");
            var highlight = Field<RectTransform>(tour, "baubleImage_desktop");
            // The panel starts transparent, and the highlight has taken the bauble's sprite.
            Assert.Equal(0f, panel.GetComponent<CanvasGroup>().alpha);
            Assert.Equal("bauble", highlight.GetComponent<Image>().sprite.name);
            // After 1.5 seconds the camera has reached x 20. The panel sits at the highlight's x,
            // 100 plus its spacing above it, and is fully faded in.
            Engine.Tick(1.5f);
            Assert.Equal(20f, Camera.main.transform.position.x, 2);
            Assert.Equal(highlight.position.x, panel.transform.position.x, 2);
            Assert.Equal(highlight.position.y + 100f + panel.spacing, panel.transform.position.y, 2);
            Assert.Equal(1f, panel.GetComponent<CanvasGroup>().alpha);

            manager.NextStep();
            // Step 18's panel button takes the player to Homebase and resets the general flag to
            // 0.
            Click(Field<Button>(tour, "panelButton"));
            Assert.True(ArriveAt("Homebase"));
            Assert.Equal(0, PlayerPrefs.GetInt("GENERAL_ONBOARDING"));
        }

        [Theory]
        [InlineData(0, 12, 1, false)]
        [InlineData(1, 12, 1, true)]
        [InlineData(1, 11, 28, false)]
        public void TheDayOneTourRunsAfterTheGeneralTourOnceTheCalendarHasStartedAndItsOrnamentOpensDayOne(int general, int month, int day, bool runs)
        {
            PlayerPrefs.SetInt("GENERAL_ONBOARDING", general);
            // Pins DateModel's clock at noon on the row's month and day, which is what the
            // calendar check reads.
            DateModel.instance.setOverrides(2026, month, day, 12, 0, 0);
            Listen(VideoTransitionCanvas.SHOW_VIDEO_TRANSITION_MODAL_EVENT);
            var (manager, rules) = Engine.Build(() =>
            {
                Make<Camera>("Main Camera").tag = "MainCamera";
                var m = Make<OnboardingManager>("Day One Tour");
                var r = m.gameObject.AddComponent<DayOneOnboardingStepRules>();
                var ornament = new GameObject("Day One Ornament").transform;
                ornament.position = new Vector3(7, 3, 0);
                Set(r, "dayOneOrnament", ornament);
                Set(r, "canvasOrnamentImage", Make<Image>("Ornament Image"));
                Set(r, "redOrnament", new Sprite { name = "red" });
                Set(r, "greenOrnament", new Sprite { name = "green" });
                Set(m, "OnboardingSteps", new List<OnboardingStep> { Make<OnboardingStep>("Step") });
                Set(m, "OnboardingCanvas", new GameObject("Canvas"));
                Set(m, "StepRuleClass", r);
                Set(m, "PlayerPrefsFirstRunFlag", "DAY_1_ONBOARDING");
                Set(m, "Overlay", new GameObject("Overlay"));
                Set(m, "InvisibleOverlay", new GameObject("Invisible"));
                return (m, r);
            });
            Camera.main.transform.position = new Vector3(0, 0, -10);
            // Two frames, after which the tour has either started or declined.
            Engine.RunFrames(2);
            Assert.Equal(runs, manager.InProgress);
            if (!runs) return;
            // A run sets its own flag, shows the red ornament, and moves the camera onto the
            // ornament's x and y while keeping its z of -10.
            Assert.Equal(1, PlayerPrefs.GetInt("DAY_1_ONBOARDING"));
            Assert.Equal("red", Field<Image>(rules, "canvasOrnamentImage").sprite.name);
            Assert.Equal(new Vector3(7, 3, -10), Camera.main.transform.position);
            // Clicking the ornament dispatches exactly one video transition event, whose data
            // carries day 1.
            rules.OnOrnamentClicked();
            Assert.Equal(1, Assert.IsType<ShowVideoTransitionModalEvent>(Assert.Single(Events).data).day);
            // Once the tour is closed, the camera is no longer held: moving it to zero still holds
            // after a frame.
            manager.CloseOnboarding();
            Camera.main.transform.position = Vector3.zero;
            Engine.Frame();
            Assert.Equal(Vector3.zero, Camera.main.transform.position);
        }

        [Fact]
        public void HomebaseTourHidesItsCloseButtonsOnlyOnTheFirstRun()
        {
            var (manager, skip) = Engine.Build(() =>
            {
                var m = Make<OnboardingManager>("Onboarding");
                var r = m.gameObject.AddComponent<HomebaseOnboardingStepRules>();
                var skipButton = new GameObject("Skip");
                Set(r, "manager", m);
                Set(r, "closeButtons", new List<GameObject> { skipButton });
                Set(m, "OnboardingSteps", new List<OnboardingStep> { Make<OnboardingStep>("Step") });
                Set(m, "OnboardingCanvas", new GameObject("Canvas"));
                Set(m, "StepRuleClass", r);
                Set(m, "PlayerPrefsFirstRunFlag", "HOMEBASE_ONBOARDING");
                Set(m, "Overlay", new GameObject("Overlay"));
                Set(m, "InvisibleOverlay", new GameObject("Invisible"));
                return (m, skipButton);
            });
            Engine.RunFrames(1);
            // The skip button is hidden on the first run and shown when the tour is reopened after
            // closing.
            Assert.False(skip.activeSelf);
            manager.CloseOnboarding();
            manager.OpenOnboarding();
            Assert.True(skip.activeSelf);
        }

        [Fact]
        public void AFlowRunsItsNamedStepsWithTheirEventsAndStepsByPlatform()
        {
            var (manager, steps, log) = Engine.Build(() =>
            {
                var m = Make<MultiflowOnboardingManager>("Flows");
                var s = new[] { Make<OnboardingStep>("Desktop Step"), Make<OnboardingStep>("Mobile Step"), Make<OnboardingStep>("Done") };
                s[2].showOverlay = OverlayMode.NoOverlay;
                Set(m, "OnboardingSteps", s.ToList());
                Set(m, "OnboardingCanvas", new GameObject("Canvas"));
                Set(m, "Overlay", new GameObject("Overlay"));
                Set(m, "InvisibleOverlay", new GameObject("Invisible"));
                var l = new List<string>();
                var byPlatform = Make<GoToStepByPlatform>("By Platform");
                // The first transition step has no step of its own. Its enter event calls
                // GoToStepByPlatform, which jumps without events to the desktop step or the mobile
                // step.
                var first = new OnboardingTransitionStep { enterStep = new UnityEngine.Events.UnityEvent(), exitStep = new UnityEngine.Events.UnityEvent() };
                first.enterStep.AddListener(byPlatform.GoToStep);
                first.exitStep.AddListener(() => l.Add("exit 0"));
                // Because progressToNextStep is false here, the second NextStep leaves Done on
                // screen rather than ending the flow.
                var last = new OnboardingTransitionStep { step = s[2], enterStep = new UnityEngine.Events.UnityEvent(), exitStep = new UnityEngine.Events.UnityEvent(), progressToNextStep = false };
                last.exitStep.AddListener(() => l.Add("exit 1"));
                m.onboardingFlows = new[] { new OnboardingFlow { name = "Decorating", flowSteps = new List<OnboardingTransitionStep> { first, last } } };
                (byPlatform.desktopStep, byPlatform.mobileStep) = (new UnityEngine.Events.UnityEvent(), new UnityEngine.Events.UnityEvent());
                byPlatform.desktopStep.AddListener(() => m.GoToStepWithoutEvents(s[0]));
                byPlatform.mobileStep.AddListener(() => m.GoToStepWithoutEvents(s[1]));
                m.OnCloseOnboarding = new UnityEngine.Events.UnityEvent();
                m.OnCloseOnboarding.AddListener(() => l.Add("closed"));
                return (m, s, l);
            });
            Engine.RunFrames(1);
            // Lowercase "decorating" still opens the "Decorating" flow, the same as the exact name
            // used later.
            manager.OpenOnboarding("decorating");
            Assert.True(steps[0].gameObject.activeSelf && !steps[1].gameObject.activeSelf);
            manager.NextStep();
            Assert.True(steps[2].gameObject.activeSelf);
            Assert.True(Field<GameObject>(manager, "InvisibleOverlay").activeSelf && !Field<GameObject>(manager, "Overlay").activeSelf);
            manager.NextStep();
            Assert.True(steps[2].gameObject.activeSelf);
            manager.CloseOnboarding();
            // Each transition's exit event runs in order, and the close listener runs last.
            Assert.Equal(new[] { "exit 0", "exit 1", "closed" }, log);

            // A handheld device makes the platform step choose the mobile step.
            SystemInfo.deviceType = DeviceType.Handheld;
            manager.OpenOnboarding("Decorating");
            Assert.True(steps[1].gameObject.activeSelf && !steps[0].gameObject.activeSelf);
        }
    }
}
