/*
 * Checks SceneNavigator's routes and what they record. Go performs a move and asserts arrival at
 * the expected scene. The first test's moves depend on one another, because each expectation
 * relies on the LAST_SCENE_VISIT value and the last hub left by earlier moves. It expects exactly
 * one onPrenavigation event per move, five in all, the first carrying "Homebase".
 */
using Advent.Core;
using StandIn;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class NavigatorTests : AppTest
    {
        void Go(System.Action move, string scene)
        {
            move();
            Assert.True(ArriveAt(scene));
        }

        [Fact]
        public void NavigatesHomebaseLastHubLastSceneVideoDayAndMainScene()
        {
            Open(SceneNavigator.mainScene.sceneName);
            Listen("onPrenavigation");

            Go(() => SceneNavigator.GoToHomebase(), "Homebase");
            Assert.Equal("HomeInterior_Art", PlayerPrefs.GetString("LAST_SCENE_VISIT"));
            Go(() => SceneNavigator.GoToGenericVideoScene(7), "VideoScene");
            Assert.Equal(7, PlayerPrefs.GetInt("currentVideoIndex"));
            // From the video scene, last hub returns to Homebase, and last scene then returns to
            // the video scene.
            Go(() => SceneNavigator.GoToLastHub(), "Homebase");
            Go(() => SceneNavigator.GoToLastScene(), "VideoScene");
            Go(() => SceneNavigator.GoToMainScene(), "HomeInterior_Art");
            Assert.Equal("VideoScene", PlayerPrefs.GetString("LAST_SCENE_VISIT"));
            Assert.Equal(5, Events.Count);
            Assert.Equal("Homebase", Events[0].data);
        }

        [Fact]
        public void LastHubIsTheMainSceneWhenNoHubWasLeft()
        {
            // With no hub visited since opening the login screen, last hub falls back to the main
            // scene.
            Open("LoginScreen");
            Go(() => SceneNavigator.GoToLastHub(), SceneNavigator.mainScene.sceneName);
        }

        [Fact]
        public void SceneNavigationComponentGoesToItsScene()
        {
            Open("Homebase");
            var nav = Make<SceneNavigationComponent>("Door");
            nav.sceneToNavigateTo = "VideoScene";
            Go(nav.GoToScene, "VideoScene");
            Go(nav.GoToHomebase, "Homebase");
        }
    }
}
