/*
 * Sends app analytics to Google Analytics and Unity Analytics from one persistent object. Awake
 * starts Unity Services initialization and keeps only the first instance alive across scene loads.
 * Start subscribes to event-manager messages, records a launch event, and starts Unity data
 * collection once the initialization task finishes. Scene-exit and purchase-failed messages flow
 * through LogEvent, which sends each one to every enabled backend.
 */
using System.Collections.Generic;
using Advent.Core;
using DTT.UI;
using UnityEngine;
using Unity.Services.Analytics;
using Unity.Services.Core;

namespace Advent.Analytics
{
    public class Analytics : MonoBehaviour
    {
        private bool firebaseInitialized;
        private bool useGa4;
        private bool useUnityAnalytics;
        /// <summary>
        /// Static, so it is shared by every copy; it holds the GameObject that survives scene
        /// changes.
        /// </summary>
        private static GameObject instance;
        private System.Threading.Tasks.Task servicesInitialization;
    
        private void Awake()
       {
       	   // Started in Awake so that the task already exists when UnityAnalyticsSetup awaits it
       	   // from Start.
       	   servicesInitialization = UnityServices.InitializeAsync();
	       SingletonSetup();
	}

        void Start()
        {
            EventListenerSetup();
            
            FirebaseSetup();

            UnityAnalyticsSetup();

            useGa4 = true;
            if (useGa4)
            {
                AltaNix.GoogleAnalytics.Instance.TrackEvent(AnalyticsEvents.AdventLaunched, null);
            }
        }

        private void EventListenerSetup()
        {
            EventManager.instance.AddEventListener("onLoginSuccessful" , OnUserLoggedIn);
            EventManager.instance.AddEventListener(AnalyticsEvents.SceneExit , OnSceneExit);
            EventManager.instance.AddEventListener(AnalyticsEvents.PurchaseFailed , OnPurchaseFailed);
        }
        
        private void SingletonSetup()
        {
            // A second copy, such as one placed again in a reloaded scene, removes itself so that
            // listeners and launch events are registered only once.
            if (instance != null && instance != gameObject)
            {
                Destroy(gameObject);
            }
            else
            {
                instance = gameObject;
                DontDestroyOnLoad(gameObject);
            }
        }
        
        private void FirebaseSetup()
        {
        }
        
        private void InitializeFirebase()
        {
        }
        
        private void SetFirebaseUserId()
        {
        }
        
        /// <summary>
        /// This also runs on every login message, so data collection is started again and a launch
        /// event is recorded again for each login.
        /// </summary>
        private async void UnityAnalyticsSetup()
        {
            useUnityAnalytics = true;
            if (useUnityAnalytics)
            {
                // Unity's services must finish initialising before analytics can be used.
                await servicesInitialization;
                AnalyticsService.Instance.StartDataCollection();
                // Log that we launched this.
                LogUnityAnalyticsEvent(AnalyticsEvents.AdventLaunched, null);
            }
        }
        
        private void OnUserLoggedIn(object e)
        {
            SetFirebaseUserId();
            UnityAnalyticsSetup();
        }

        private void OnSceneExit(object e)
        {
            // The payload must be a string-keyed dictionary or null; any other type throws
            // InvalidCastException here.
            Dictionary<string, object> _params = (Dictionary<string, object>)e;
            LogEvent(AnalyticsEvents.SceneExit, _params);
        }

        private void OnPurchaseFailed(object e)
        {
            Dictionary<string, object> _params = (Dictionary<string, object>)e;
            LogEvent(AnalyticsEvents.PurchaseFailed, _params);
        }

        /// <summary>
        /// One call sends the event to the Firebase hook, to Google Analytics when useGa4 is set,
        /// and to Unity Analytics.
        /// </summary>
        private void LogEvent(string eventName, Dictionary<string, object> _params = null)
        {
            LogFirebaseEvent(eventName, _params);
            if (useGa4)
            {
                AltaNix.GoogleAnalytics.Instance.TrackEvent(eventName, _params);
            }
            LogUnityAnalyticsEvent(eventName, _params);

        }

        private void LogFirebaseEvent(string eventName, Dictionary<string, object> _params)
        {
        }
        
        private void LogUnityAnalyticsEvent(string eventName, Dictionary<string, object> _params)
        {
            // Until UnityAnalyticsSetup has set this flag, events do not reach Unity Analytics.
            if (!useUnityAnalytics)
            {
                return;
            }

            var custom = new CustomEvent(eventName);

            if (_params != null)
            {
                // Each pair becomes a parameter on the event; for example, {"scene": "Menu"} is
                // recorded as scene=Menu.
                foreach (KeyValuePair<string, object> option in _params)
                {
                    custom.Add(option.Key, option.Value);
                }
            }

            AnalyticsService.Instance.RecordEvent(custom);
        }
    }
}
