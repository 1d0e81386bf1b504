using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

namespace Advent.Core
{
    public class AccessControl : MonoBehaviour
    {
        public static string PLAYERPREF_EXPERIENCE_UNLOCKED_KEY = "full_calendar_exp";
        public static string DEVICE_SUCCESSFULLY_PURCHASED_KEY = "calendar_purchased";
        public static int FinalFreemiumDay;
        public static List<string> FreemiumAccessableScenes;
        public static bool JustLoggedOut = false;

        /// <summary>
        /// Runs before the first scene loads, so the freemium list and final day are set before any
        /// scene traversal check reads them.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        public static void Initialize()
        {
            AccessControlScriptableObject config = Resources.Load<AccessControlScriptableObject>("AccessControlConfig");
            // Falls back to the default asset when no custom config exists. At least one of the
            // two assets must be in a Resources folder, or the next line throws.
            if (config == null)
            {
                config = Resources.Load<AccessControlScriptableObject>("AccessControlConfig_Default");
            }
            
            FreemiumAccessableScenes = config.FreemiumAccessableScenes;
            FinalFreemiumDay = config.FinalFreemiumDay;
        }

        public static void AdvanceAfterValidation()
        {
            Debug.Log("[Access Control] AdvanceAfterValidation()");

            // Reloads the main scene through the loader. getExternalProductData is queued as a
            // synchronous loader step.
            LoaderSettings ls = new LoaderSettings
            {
                nextScenes = new string[] { SceneNavigator.mainScene.sceneName },
                loaderFunctionsSync = new List<LoaderStep>
                {
                    new LoaderStep(LoaderManager.getExternalProductData)
                },
                transitionType = SceneTransitionType.COLOR
            };

            LoaderManager.instance.Load(ls);
        }

        public static void Logout()
        {
            Debug.Log("[Access Control] Logout()");


            // Zeroing both flags makes FullCalendarExperienceUnlocked return false until either is
            // set to 1 again.
            PlayerPrefs.SetInt(PLAYERPREF_EXPERIENCE_UNLOCKED_KEY, 0);
            PlayerPrefs.SetInt(DEVICE_SUCCESSFULLY_PURCHASED_KEY, 0);
            
            PlayerPrefs.SetString("JANUSUserID", string.Empty);
            PlayerPrefs.SetString("OauthToken", string.Empty);
            PlayerPrefs.SetInt("AnonUser", 0);
            PlayerPrefs.SetInt("DebugActivation", 0);

            // Set before the event is dispatched so listeners can already read it.
            JustLoggedOut = true;
            EventManager.instance.DispatchEvent("onLogoutSuccessful", null);
        }

        /// <summary>
        /// Either flag unlocks, but only when it is exactly 1. A missing key reads as 0.
        /// </summary>
        public static bool FullCalendarExperienceUnlocked()
        {
            if (PlayerPrefs.GetInt(PLAYERPREF_EXPERIENCE_UNLOCKED_KEY, 0) == 1)
                return true;
            if (PlayerPrefs.GetInt(DEVICE_SUCCESSFULLY_PURCHASED_KEY, 0) == 1)
                return true;

            return false;
        }

        public static void SetFullCalendarExperienceUnlock()
        {
            PlayerPrefs.SetInt(PLAYERPREF_EXPERIENCE_UNLOCKED_KEY, 1);
        }

        public static void SetLocalDeviceSuccessfullyPurchased()
        {
            PlayerPrefs.SetInt(DEVICE_SUCCESSFULLY_PURCHASED_KEY, 1);
        }

        /// <summary>
        /// Desktop devices always pass. Mobile passes when unlocked or when the name exactly
        /// matches an entry in the freemium list. Initialize must have run first.
        /// </summary>
        public static bool SceneTraversalFreemiumCheck(string sceneName)
        {
            if (UnityEngine.Device.SystemInfo.deviceType == DeviceType.Desktop)
                return true;
            if (FullCalendarExperienceUnlocked())
                return true;
            if (FreemiumAccessableScenes.Contains(sceneName))
                return true;
            return false;
        }
    }
}
