/*
 * Drives the scene loader from the login screen and checks what a load leaves behind. Each test
 * opens LoginScreen and then starts a load, either through AccessControl.AdvanceAfterValidation or
 * by passing LoaderSettings straight to LoaderManager.Load. It then advances the engine clock and
 * checks the active scene, the events recorded by Listen, the transition triggers and the loading
 * bar. Server answers the external data request and records the requests it gets. The freemium
 * cases call Hooks and set a handheld device type before opening the scene.
 */
using System.Collections.Generic;
using System.Linq;
using Advent.Core;
using StandIn;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class LoadingTests : AppTest
    {
        [Fact]
        public void SignedInLoadRunsTransitionStepsAndExternalDataThenRaisesItsEvents()
        {
            // The 2027 set on the server is the value later expected in the current_advent_year
            // pref, so the saved year follows from this setting.
            Server.MaxResetYear = 2027;
            Hooks();
            Open("LoginScreen");
            var loader = LoaderManager.instance;
            // Get reaches the loader's externalDataLoader field by name, so the product URL can be
            // pointed at the server before any load begins.
            Get<ExternalDataLoader>(loader, "externalDataLoader").externalProductDataURL = Server.ProductDataUrl;
            // Listening starts before the load so that all three events are recorded, including
            // the ones raised early.
            Listen("onScenesLoaded", "onLoadingComplete", ExternalDataLoader.EXTERNAL_DATA_LOADED);

            AccessControl.AdvanceAfterValidation();
            Assert.True(loader.sceneTransition.gameObject.activeSelf);
            // RunUntil returns false if the condition never holds, which fails the assert. The
            // extra second of ticks gives the closing transition time, so sceneTransition can be
            // checked as inactive afterwards.
            Assert.True(Engine.RunUntil(() => Events.Any(e => e.name == "onLoadingComplete")));
            Engine.Tick(1f);

            Assert.Equal(SceneNavigator.mainScene.sceneName, ActiveScene);
            // The names are sorted because only which events fired is asserted, not the order they
            // were raised in.
            Assert.Equal(new[] { "ExternalDataLoaded", "onLoadingComplete", "onScenesLoaded" }, Events.Select(e => e.name).OrderBy(n => n));
            Assert.True(((ExternalDataLoadedEvent)Events.Single(e => e.name == ExternalDataLoader.EXTERNAL_DATA_LOADED).data).succeeded);
            Assert.Equal(2027, PlayerPrefs.GetInt("current_advent_year"));
            Assert.Equal(new[] { "Start", "End" }, loader.loaderTransition.Triggers);
            Assert.Equal(1f, loader.loadingBar.CurrentValue);
            Assert.False(loader.sceneTransition.gameObject.activeSelf);
            Assert.Contains("GET /product/data.json", Server.Requests);
        }

        [Fact]
        public void SyncStepsRunInTurnAndAsyncStepsAllAtOnce()
        {
            var order = new List<string>();
            Open("LoginScreen");
            var settings = new LoaderSettings { nextScenes = new[] { "Homebase", "VideoScene" } };
            // Sync steps are kept in list order. sync1 only records itself, so the load stops
            // after it until a completion call arrives.
            settings.loaderFunctionsSync.Add(isAsync => order.Add("sync1"));
            // sync2 reports its own completion with false as soon as it runs.
            settings.loaderFunctionsSync.Add(isAsync => { order.Add("sync2"); LoaderManager.instance.onUpdateComplete(false); });
            settings.loaderFunctionsAsync.Add(isAsync => order.Add("async"));

            // Load runs the async step and the first sync step straight away, which gives the
            // order async, sync1.
            LoaderManager.instance.Load(settings);
            Assert.Equal(new[] { "async", "sync1" }, order);
            // One false call moves the load on to the next sync step, which starts sync2.
            LoaderManager.instance.onUpdateComplete(false);
            Assert.Equal(new[] { "async", "sync1", "sync2" }, order);
            Listen("onLoadingComplete");
            // Both sync steps are done, yet two seconds pass with no onLoadingComplete. The load
            // still waits for the true call made below.
            Engine.Tick(2f);
            Assert.Empty(Events);
            LoaderManager.instance.onUpdateComplete(true);
            Engine.RunFrames(2);
            Assert.Single(Events);
            // Two scenes are loaded, one for each entry in nextScenes.
            Assert.Equal(2, UnityEngine.SceneManagement.SceneManager.sceneCount);
        }

        [Fact]
        public void ExternalDataStepWithoutUrlStillCompletesTheLoad()
        {
            Open("LoginScreen");
            Listen(ExternalDataLoader.EXTERNAL_DATA_LOADED);
            // No URL was set on the external data step, yet its event still fires with succeeded
            // false and the main scene is reached.
            AccessControl.AdvanceAfterValidation();
            Assert.True(Engine.RunUntil(() => ActiveScene == SceneNavigator.mainScene.sceneName));
            Assert.False(((ExternalDataLoadedEvent)Events.Single().data).succeeded);
        }

        [Fact]
        public void ExternalDataThatIsNoJsonStillCompletesTheLoad()
        {
            // An HTML body is served where JSON is expected. The step reports failure, and the
            // load still reaches the main scene.
            Server.UpdateFiles["data.json"] = System.Text.Encoding.UTF8.GetBytes("<html>Busy</html>");
            Open("LoginScreen");
            Get<ExternalDataLoader>(LoaderManager.instance, "externalDataLoader").externalProductDataURL = Server.Url + "/update/data.json";
            Listen(ExternalDataLoader.EXTERNAL_DATA_LOADED);
            AccessControl.AdvanceAfterValidation();
            Assert.True(ArriveAt(SceneNavigator.mainScene.sceneName));
            Assert.False(((ExternalDataLoadedEvent)Events.Single().data).succeeded);
        }

        [Fact]
        public void FreemiumGateShowsTheUpsellForALockedSceneAndLoadsAFreeOne()
        {
            Hooks();
            SystemInfo.deviceType = DeviceType.Handheld;
            Open("LoginScreen");

            // On a handheld device, loading VideoScene keeps LoginScreen active and spawns an
            // Upsell instance, while Homebase loads normally.
            LoaderManager.instance.Load(new LoaderSettings { nextScenes = new[] { "VideoScene" } });
            Engine.Tick(2f);
            Assert.Equal("LoginScreen", ActiveScene);
            Assert.NotNull(GameObject.Find("Upsell(Clone)"));

            LoaderManager.instance.Load(new LoaderSettings { nextScenes = new[] { "Homebase" } });
            Assert.True(Engine.RunUntil(() => ActiveScene == "Homebase"));
        }

        [Fact]
        public void LockedVideoSceneOpensForAnEarlyDaysVideo()
        {
            Hooks();
            SystemInfo.deviceType = DeviceType.Handheld;
            Open("LoginScreen");
            // A video for FinalFreemiumDay opens VideoScene with no upsell, so the last freemium
            // day still counts as open.
            SceneNavigator.GoToGenericVideoScene(AccessControl.FinalFreemiumDay);
            Assert.True(Engine.RunUntil(() => ActiveScene == "VideoScene"));
            Assert.Null(GameObject.Find("Upsell(Clone)"));
        }

        [Fact]
        public void SceneOutsideTheBuildAndASecondRequestWhileLoadingAreDropped()
        {
            Open("LoginScreen");
            // The unknown scene is ignored and Homebase is taken. The VideoScene request arrives
            // while Homebase is loading and is dropped, so Homebase is still active after three
            // seconds.
            LoaderManager.instance.Load(new LoaderSettings { nextScenes = new[] { "NoSuchScene" } });
            LoaderManager.instance.Load(new LoaderSettings { nextScenes = new[] { "Homebase" } });
            LoaderManager.instance.Load(new LoaderSettings { nextScenes = new[] { "VideoScene" } });
            Engine.Tick(3f);
            Assert.Equal("Homebase", ActiveScene);
        }

        [Fact]
        public void SnowTransitionFadesToWhiteBeforeLoading()
        {
            Open("LoginScreen");
            var loader = LoaderManager.instance;
            // A SNOW transition activates snowSceneTransition and fires no loaderTransition
            // triggers, and its overlay ends fully opaque, to three decimal places.
            loader.Load(new LoaderSettings { nextScenes = new[] { "Homebase" }, transitionType = SceneTransitionType.SNOW });
            Assert.True(loader.snowSceneTransition.gameObject.activeSelf);
            Assert.Empty(loader.loaderTransition.Triggers);
            Assert.True(Engine.RunUntil(() => ActiveScene == "Homebase"));
            Assert.Equal(1f, loader.snowSceneTransition.fadeOverlay.color.a, 3);
        }
    }
}
