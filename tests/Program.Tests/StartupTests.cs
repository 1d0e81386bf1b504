/*
 * Checks app startup: a saved windowed size is applied, and the first scenes load in a fixed order
 * up to the login screen with a user signed in. Without a saved size, the window picks its size
 * from the acceptable resolution list.
 */
using System;
using System.Linq;
using Advent.Core;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Program.Tests
{
    public class StartupTests : AppTest
    {
        [Fact]
        public void HooksThenBootstrapSplashAndUpdateSceneLeadToTheNextScene()
        {
            PlayerPrefs.SetInt("Windowed_size_width", 1600);
            PlayerPrefs.SetInt("Windowed_size_height", 900);
            // Scenes are registered before the load so that build index 0 resolves to Bootstrap.
            Scenes.Register();

            Hooks();
            SceneManager.LoadScene(0);

            Assert.Equal((1600, 900), (Screen.width, Screen.height));
            Assert.Equal(new DateTime(2026, 12, 1), DateModelConfig.APP_START_DATE);
            Assert.Equal(3, AccessControl.FinalFreemiumDay);
            Assert.Contains("Homebase", AccessControl.FreemiumAccessableScenes);
            Assert.True(StorageInterface.Storage.IsLoggedIn);
            Assert.Equal("Advent Player", StorageInterface.Storage.CurrentUserID);
            Assert.True(Engine.RunUntil(() => ActiveScene == "LoginScreen"));
            // Bootstrap, Splash and UpdateScene each hand on to the next before LoginScreen.
            Assert.Equal(new[] { "Bootstrap", "Splash", "UpdateScene", "LoginScreen" }, SceneManager.LoadHistory);
            Assert.NotNull(GameObject.Find("Storage System Scene Helper"));
        }

        [Fact]
        public void WindowWithoutSavedSizeOpensAtTheSecondLargestAcceptableSize()
        {
            Hooks();
            // With no saved size, the second entry of the acceptable list is used.
            Assert.Equal(ResolutionSettings.pickAcceptableResList()[1].width, Screen.width);
            Assert.Equal(ResolutionSettings.pickAcceptableResList()[1].height, Screen.height);
        }

        [Fact]
        public void WindowOnADisplayWithOneAcceptableSizeOpensAtThatSize()
        {
            // A display offering only one acceptable size has no second entry, so that size is
            // used.
            Screen.resolutions = new[] { new Resolution { width = 1600, height = 900 } };
            Hooks();
            Assert.Equal((1600, 900), (Screen.width, Screen.height));
        }
    }
}
