using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Advent.Core
{
    /// <summary>
    /// The app's scene router. Every move goes through LoaderManager, so transitions, loader steps
    /// and the freemium gate apply. Before it loads, it tells listeners ("onPrenavigation"), stores
    /// the scene being left under LAST_SCENE_VISIT and remembers it when it is a hub.
    /// </summary>
    public static class SceneNavigator
    {
        [Serializable]
        public class SceneEntry
        {
            public string sceneName;
            public SceneType sceneType;

            public SceneEntry(string sceneName, SceneType sceneType)
            {
                this.sceneName = sceneName;
                this.sceneType = sceneType;
            }
        }

        public const string LAST_SCENE_VISIT_KEY = "LAST_SCENE_VISIT";
        public const string CURRENT_VIDEO_INDEX_KEY = "currentVideoIndex";
        public const string PRENAVIGATION_EVENT = "onPrenavigation";

        public static readonly SceneEntry mainScene = new SceneEntry("HomeInterior_Art", SceneType.MAINSCENE);
        public static readonly SceneEntry homebaseScene = new SceneEntry("Homebase", SceneType.HOMEBASE);
        public static readonly SceneEntry genericVideoScene = new SceneEntry("VideoScene", SceneType.VIDEO);

        public static readonly List<SceneEntry> Scenes = new List<SceneEntry>
        {
            mainScene,
            homebaseScene,
            genericVideoScene,
            new SceneEntry("UpdateScene", SceneType.OTHER),
            new SceneEntry("Update_Desktop", SceneType.OTHER),
            new SceneEntry("Update_Mobile", SceneType.OTHER),
            new SceneEntry("LoginScreen", SceneType.OTHER),
            new SceneEntry("Mahjong", SceneType.PASTTIME),
            new SceneEntry("Memory", SceneType.PASTTIME),
        };

        /// <summary>The last hub (main scene or homebase) the player left; null before the first.</summary>
        static string lastHub;

        static bool IsHub(string sceneName)
        {
            SceneEntry entry = Scenes.FirstOrDefault(scene => scene.sceneName == sceneName);
            return entry != null && (entry.sceneType == SceneType.MAINSCENE || entry.sceneType == SceneType.HOMEBASE);
        }

        public static void GoToScene(string sceneName, SceneTransitionType transitionType = SceneTransitionType.COLOR)
        {
            string currentScene = SceneManager.GetActiveScene().name;
            EventManager.instance.DispatchEvent(PRENAVIGATION_EVENT, sceneName);
            PlayerPrefs.SetString(LAST_SCENE_VISIT_KEY, currentScene);
            if (IsHub(currentScene))
            {
                lastHub = currentScene;
            }

            LoaderManager.instance.Load(new LoaderSettings
            {
                nextScenes = new string[] { sceneName },
                transitionType = transitionType
            });
        }

        public static void GoToMainScene(SceneTransitionType transitionType = SceneTransitionType.COLOR)
        {
            GoToScene(mainScene.sceneName, transitionType);
        }

        public static void GoToHomebase(SceneTransitionType transitionType = SceneTransitionType.COLOR)
        {
            GoToScene(homebaseScene.sceneName, transitionType);
        }

        /// <summary>Back to the hub the player came from; the main scene when there was none.</summary>
        public static void GoToLastHub(SceneTransitionType transitionType = SceneTransitionType.COLOR)
        {
            GoToScene(lastHub ?? mainScene.sceneName, transitionType);
        }

        public static void GoToLastScene(SceneTransitionType transitionType = SceneTransitionType.COLOR)
        {
            GoToScene(PlayerPrefs.GetString(LAST_SCENE_VISIT_KEY, mainScene.sceneName), transitionType);
        }

        /// <summary>Opens the video room on a day's video (the video scene plays the day it is handed); LoaderManager reads the day back for its freemium check.</summary>
        public static void GoToGenericVideoScene(int day, SceneTransitionType transitionType = SceneTransitionType.COLOR)
        {
            PlayerPrefs.SetInt(CURRENT_VIDEO_INDEX_KEY, day);
            VideoScene.PrepareVideoScene(day);
            GoToScene(genericVideoScene.sceneName, transitionType);
        }
    }
}
