/*
 * Checks the analytics wiring against two recorders: Recorded holds the custom events the Unity
 * Analytics service received, and Tracked holds the name and parameters the GoogleAnalytics
 * recorder received. The tests cover the launch event, a scene-exit report that is sent only after
 * a long enough stay, a failed purchase, a re-sent launch on sign-in, the single-instance rule,
 * Unity Services starting in the production environment, and the in-app review prompt that follows
 * the day-two game.
 */
using System.Collections.Generic;
using System.Linq;
using Advent.Core;
using AltaNix;
using StandIn;
using Unity.Services.Analytics;
using Unity.Services.Core;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class AnalyticsTests : AppTest
    {
        /// <summary>
        /// The newest entry of either list is read with Last, because earlier events such as
        /// AdventLaunched are still in the lists.
        /// </summary>
        static List<CustomEvent> Recorded => AnalyticsService.Instance.Recorded;
        static List<(string name, Dictionary<string, object> parameters)> Tracked => GoogleAnalytics.Instance.Tracked;

        [Fact]
        public void LaunchIsRecordedAndALongStayInASceneIsReportedWithItsNameAndTime()
        {
            Open("Homebase");
            Make<Advent.Analytics.Analytics>("Analytics");
            Make<SceneAnalytics>("Scene Analytics");
            Engine.RunFrames(1);
            Assert.Equal("AdventLaunched", Recorded.Single().Name);
            Assert.Equal("AdventLaunched", Tracked.Single().name);

            // A 4 s stay in Homebase, followed by leaving, yields a SceneExit event whose time
            // falls between 4 and 4.2 s. A 2 s stay in the next test yields no event, so the
            // reporting threshold lies between those two times.
            Engine.Tick(4f);
            SceneNavigator.GoToMainScene();
            var exit = Recorded.Last();
            Assert.Equal("SceneExit", exit.Name);
            Assert.Equal("Homebase", exit["sceneName"]);
            Assert.InRange((float)exit["timeSpentInScene"], 4f, 4.2f);
            Assert.Equal("Homebase", Tracked.Last().parameters["sceneName"]);
        }

        [Fact]
        public void AShortStayIsNotReported()
        {
            Open("Homebase");
            Make<Advent.Analytics.Analytics>("Analytics");
            Make<SceneAnalytics>("Scene Analytics");
            Engine.Tick(2f);
            SceneNavigator.GoToMainScene();
            Assert.DoesNotContain(Recorded, e => e.Name == "SceneExit");
        }

        [Fact]
        public void AFailedPurchaseAndASignInAreRecorded()
        {
            Make<Advent.Analytics.Analytics>("Analytics");
            Engine.RunFrames(1);
            // The payload keys productId and failureReason are passed on as parameters:
            // failureReason reaches Unity Analytics and productId reaches the GoogleAnalytics
            // recorder.
            EventManager.instance.DispatchEvent("PurchaseFailed", new Dictionary<string, object> { ["productId"] = "p", ["failureReason"] = "PaymentDeclined" });
            Assert.Equal("PurchaseFailed", Recorded.Last().Name);
            Assert.Equal("PaymentDeclined", Recorded.Last()["failureReason"]);
            Assert.Equal(("PurchaseFailed", "p"), (Tracked.Last().name, (string)Tracked.Last().parameters["productId"]));
            // A login success sends AdventLaunched again, so there are two in total after the
            // first frame's launch.
            EventManager.instance.DispatchEvent("onLoginSuccessful", new object());
            Assert.Equal(2, Recorded.Count(e => e.Name == "AdventLaunched"));
        }

        [Fact]
        public void ASecondAnalyticsObjectRemovesItself()
        {
            var first = Make<Advent.Analytics.Analytics>("Analytics");
            var second = Make<Advent.Analytics.Analytics>("Analytics 2");
            Engine.RunFrames(1);
            // After one frame the second instance has destroyed itself and the first survives. A
            // login then adds exactly one more launch event, two in all, which shows that only one
            // instance is listening.
            Assert.True(second == null);
            Assert.False(first == null);
            EventManager.instance.DispatchEvent("onLoginSuccessful", new object());
            Assert.Equal(2, Recorded.Count(e => e.Name == "AdventLaunched"));
        }

        [Fact]
        public void UnityServicesStartInProduction()
        {
            Make<InitializeUnityServices>("Services");
            Engine.RunFrames(1);
            Assert.Equal(ServicesInitializationState.Initialized, UnityServices.State);
            Assert.Equal("production", UnityServices.Environment);
        }

        [Fact]
        public void TheReviewPromptFollowsTheDayTwoGameOnce()
        {
            // The tracker is created and run first so that its mark exists when InAppReview
            // starts. The prompt is logged, and the review flag is cleared to 0 so that the prompt
            // does not show again.
            Make<Day2GameAccessedTracker>("Tracker");
            Engine.RunFrames(1);
            Make<InAppReview>("Review");
            Engine.RunFrames(1);
            Assert.Contains("Display in app review prompt.", Engine.Log);
            Assert.Equal(0, PlayerPrefs.GetInt(InAppReview.InAppReviewFlag));
        }
    }
}
