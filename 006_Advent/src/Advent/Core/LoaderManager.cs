/*
 * Runs scene transitions as a single persistent loader. Load checks access, shows a colour, image
 * or snow transition, and runs pre-load actions. It then starts two things in parallel: the scene
 * loads, which begin after the transition's intro delay, and a set of loader steps. Async steps
 * are fired together, while sync steps run one at a time as each reports back through
 * onUpdateComplete. Update polls both counters each frame. When scenes and steps are both done, it
 * runs the post-load actions, dispatches events, plays the outro and clears the shared static
 * settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Assertions;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;

using Debug = UnityEngine.Debug;
namespace Advent.Core
{

    public class LoaderManager : MonoBehaviour
    {
        [Header("Transitions")]
        public LoaderCanvas sceneTransition;
        public SnowSceneTransition snowSceneTransition;
        public LoadingBar loadingBar;
        public Color defaultBackgroundColor;

        public Animator loaderTransition;
        public float transitionTime;

        [Header("Freemium")]
        public GameObject UpsellPrefab;

        /// <summary>
        /// Scene progress is counted by comparing completedSceneLoads against numSceneLoads, and
        /// the callbacks increment completedSceneLoads.
        /// </summary>
        int completedSceneLoads = 0;
        int numSceneLoads = 0;
        bool allScenesLoaded = false;
        bool isLoading = false;
        bool functionCallsComplete = false;

        /// <summary>
        /// Counts all loader steps, async and sync together. currentLoaderSyncStep is the index of
        /// the next sync step to start.
        /// </summary>
        int completedFunctionCalls = 0;
        int numLoaderFunctionCalls = 0;
        int currentLoaderSyncStep = 0;
        /// <summary>
        /// Static and shared: set in Load and nulled in reset when loading finishes, so any read
        /// outside a load sees null.
        /// </summary>
        static LoaderSettings loaderSettings;

        static Stopwatch watch = new Stopwatch();
        private static LoaderManager loaderManager;
        [SerializeField] ExternalDataLoader externalDataLoader;

        /// <summary>
        /// Lazy singleton. It first looks for an existing LoaderManager in the loaded scenes, and
        /// otherwise instantiates the Resources prefab. Either way it ensures an ExternalDataLoader
        /// is attached before returning.
        /// </summary>
        public static LoaderManager instance
        {
            get
            {
                if (loaderManager == null)
                {
                    loaderManager = FindObjectOfType(typeof(LoaderManager)) as LoaderManager;

                    if (!loaderManager)
                    {
                        GameObject loaderManagerObject = Instantiate(Resources.Load("Prefabs/LoaderManager")) as GameObject;
                        loaderManagerObject.name = "LoaderManager";
                        loaderManager = loaderManagerObject.GetComponent<LoaderManager>();
                        if (loaderManager.externalDataLoader == null)
                        {
                            loaderManager.externalDataLoader = loaderManagerObject.AddComponent<ExternalDataLoader>();
                        }
                        //no need to set don't destroy on load being it will not yet be in scene heirarchy
                    }
                }

                return loaderManager;
            }
        }

        void Awake()
        {
            // When more than one LoaderManager exists, this instance destroys itself. The one that
            // survives is kept across scene loads.
            if (FindObjectsOfType<LoaderManager>().Length != 1)
            {
                Destroy(gameObject);
            }
            else
            {
                DontDestroyOnLoad(gameObject);
            }

            sceneTransition.setBackgroundColor(defaultBackgroundColor);
            sceneTransition.Hide();
        }

        public void Load(LoaderSettings settings)
        {
            // Returns without loading if the first scene is not in the build settings; addressable
            // loads skip this check.
            if (!settings.useAddressables && SceneUtility.GetBuildIndexByScenePath(settings.nextScenes[0]) == -1)
            {
                return;
            }
            // Ignores any Load call that arrives while another load is still in progress, so
            // settings and counters are never overwritten mid-load.
            if (isLoading)
            {
                return;
            }

            // When the access check rejects the target scene, only the generic video scene is let
            // through. That happens only if the stored video index is at most FinalFreemiumDay.
            // Every other case shows the upsell and aborts.
            if(!AccessControl.SceneTraversalFreemiumCheck(settings.nextScenes[0]))
            {
                // Defaults to 30 when the key has never been saved.
                int lastViewedDay = PlayerPrefs.GetInt("currentVideoIndex", 30);
                if (settings.nextScenes[0] == SceneNavigator.genericVideoScene.sceneName &&
                    lastViewedDay <= AccessControl.FinalFreemiumDay)
                {
                    //Allow viewing room scene 
                    //Video Room Player Controller will handle video playback and upsell
                }
                else
                {
                    GameObject.Instantiate(UpsellPrefab);
                    return;
                }
            }  

            loaderSettings = settings;
            // Resets the bar before any scene callback can add to it.
            loadingBar.CurrentValue = 0f;

            // Snow uses its own overlay object. The other types use the canvas: IMAGE shows the
            // sprite when one is given, and every other type uses the stored colour.
            if (loaderSettings.transitionType != SceneTransitionType.SNOW)
            {
                if (loaderSettings.transitionType == SceneTransitionType.IMAGE)
                {
                    if (settings.backgroundImage != null)
                    {
                        sceneTransition.setBackgroundImage(settings.backgroundImage);
                    }
                }
                else
                {
                    sceneTransition.setBackgroundImageToBackgroundColor();
                }
                sceneTransition.Show();
            }
            else
            {
                snowSceneTransition.gameObject.SetActive(true);
            }

            isLoading = true;
            watch.Restart();

            // Each pre-load action runs in its own try block, so one that throws does not stop the
            // rest or the load.
            foreach (System.Action preloadFunctionCall in loaderSettings.loaderPreLoadFunctions)
            {
                try
                {
                    if (preloadFunctionCall != null)
                    {
                        preloadFunctionCall();
                    }
                }
                catch (Exception)
                {
                }
            }

            // Scene loading and loader steps proceed independently, and Update waits for both.
            StartSceneLoad();
            StartLoaderFunctionCalls();
        }

        private void StartSceneLoad()
        {
            completedSceneLoads = 0;
            numSceneLoads = loaderSettings.nextScenes.Length;
            allScenesLoaded = false;
            StartCoroutine(LoadLevel());

        }

        /// <summary>
        /// Scene loads start only after the intro has played. That wait is the snow fade-in time,
        /// or transitionTime after the animator's Start trigger.
        /// </summary>
        IEnumerator LoadLevel()
        {
            if (loaderSettings.transitionType == SceneTransitionType.SNOW)
            {
                snowSceneTransition.FadeInToWhite();
                yield return new WaitForSeconds(snowSceneTransition.TotalFadeInTime);
            }
            else
            {
                loaderTransition.SetTrigger("Start");
                yield return new WaitForSeconds(transitionTime);
            }

            if (loaderSettings.useAddressables)
            {
                LoadAddressableScenes();
            }
            else
            {
                LoadScenes();
            }
        }

        /// <summary>
        /// The coroutine reads loaderSettings before its first yield. Because onLoadingComplete
        /// starts it before calling reset, it still sees the settings.
        /// </summary>
        IEnumerator EndLoadLevel()
        {
            if (loaderSettings.transitionType == SceneTransitionType.SNOW)
            {
                snowSceneTransition.FadeOutFromWhite();
                yield return new WaitForSeconds(snowSceneTransition.TotalFadeOutTime);
            }
            else
            {
                loaderTransition.SetTrigger("End");
                yield return new WaitForSeconds(transitionTime);
            }
            sceneTransition.Hide();
        }

        private void LoadAddressableScenes()
        {
            // The first scene loads in Single mode, replacing what is open. The remaining scenes
            // load additively. Each one activates on load at priority 100 and is released when it
            // unloads.
            if (loaderSettings.nextScenes.Length == 0)
            {
                return;
            }
            
            // Single loading of scene followed by more additive loading scenes.
            Addressables.LoadSceneAsync( 
                loaderSettings.nextScenes[0], 
                LoadSceneMode.Single, 
                true, 
                priority: 100, 
                SceneReleaseMode.ReleaseSceneWhenSceneUnloaded).Completed += OnSceneLoadComplete;

            // Load subsequent scenes additively
            for (int i = 1; i < loaderSettings.nextScenes.Length; i++)
            {
                Addressables.LoadSceneAsync( 
                    loaderSettings.nextScenes[i], 
                    LoadSceneMode.Additive, 
                    true, 
                    priority: 100, 
                    SceneReleaseMode.ReleaseSceneWhenSceneUnloaded).Completed += OnSceneLoadComplete;
            }
        }

        private void LoadScenes()
        {
            if (loaderSettings.nextScenes.Length == 0)
            {
                return;
            }
            
            // Single loading of scene followed by more additive loading scenes.
            SceneManager.LoadSceneAsync(
                loaderSettings.nextScenes[0]
            ).completed += OnSceneLoadComplete;

            // Load subsequent scenes additively
            for (int i = 1; i < loaderSettings.nextScenes.Length; i++)
            {
                // Same pattern through SceneManager: index 0 replaces the current scenes, and
                // later indices are added alongside it.
                SceneManager.LoadSceneAsync(
                    loaderSettings.nextScenes[i],
                    LoadSceneMode.Additive
                ).completed += OnSceneLoadComplete;
            }
        }
        
        /// <summary>
        /// A failed addressable load is still counted, so loading can complete.
        /// </summary>
        private void OnSceneLoadComplete(AsyncOperationHandle<SceneInstance> obj)
        {
            // For example, with 3 scenes where one fails, the bar reaches two thirds (0.67) while
            // completedSceneLoads still reaches 3.
            if (obj.Status == AsyncOperationStatus.Succeeded)
            {
                stepLoadingBar();
            }
            completedSceneLoads += 1;
        }
        
        /// <summary>
        /// Steps the bar and counts the scene only when isDone reports true.
        /// </summary>
        private void OnSceneLoadComplete(AsyncOperation obj)
        {
            if (obj.isDone)
            {
                stepLoadingBar();
                completedSceneLoads += 1;
            }
        }

        /// <summary>
        /// Zeroing numSceneLoads stops isSceneLoadingComplete from matching again, so
        /// "onScenesLoaded" fires once per load. That holds as long as at least one scene was
        /// counted.
        /// </summary>
        void onAllSceneLoadingComplete()
        {
            numSceneLoads = 0;
            allScenesLoaded = true;
            EventManager.instance.DispatchEvent("onScenesLoaded");
        }

        /// <summary>
        /// With no steps at all, the step side is marked complete at once, and completion then
        /// depends only on the scenes.
        /// </summary>
        private void StartLoaderFunctionCalls()
        {
            functionCallsComplete = false;
            completedFunctionCalls = 0;
            currentLoaderSyncStep = 0;
            // For example, 2 async and 3 sync steps give 5. Loading finishes on the fifth
            // onUpdateComplete call.
            numLoaderFunctionCalls = loaderSettings.loaderFunctionsAsync.Count + loaderSettings.loaderFunctionsSync.Count;
            if (numLoaderFunctionCalls == 0)
            {
                functionCallsComplete = true;
                return;
            }

            // Async steps are all started immediately, each receiving true.
            foreach (LoaderStep loaderFuction in loaderSettings.loaderFunctionsAsync)
            {
                //Off to the races
                loaderFuction(true);
            }

            GoToNextSyncFunctionCall();
        }

        /// <summary>
        /// Starts the next sync step, receiving false, and advances the index first. Once every
        /// sync step has started, it does nothing. A null entry advances the index without running
        /// anything, so no completion callback comes for it.
        /// </summary>
        void GoToNextSyncFunctionCall()
        {
            if (loaderSettings.loaderFunctionsSync.Count == 0 ||
                currentLoaderSyncStep >= loaderSettings.loaderFunctionsSync.Count)
            {
                return;
            }

            LoaderStep loaderFuction = loaderSettings.loaderFunctionsSync[currentLoaderSyncStep];
            currentLoaderSyncStep++;
            if (loaderFuction != null)
            {
                loaderFuction(false);
            }
        }

        /// <summary>
        /// Steps report back here. The guard drops calls made while idle, or after the count was
        /// already reached and reset to zero.
        /// </summary>
        public void onUpdateComplete(bool isAsync)
        {
            if (numLoaderFunctionCalls == 0 || !isLoading)
            {
                return;
            }
            completedFunctionCalls++;
            if (completedFunctionCalls == numLoaderFunctionCalls)
            {
                onFunctionCallsComplete();
            }
            else
            {
                // Only a sync completion starts the next sync step, so the sync chain is strictly
                // sequential. Async completions only add to the count.
                if (!isAsync)
                {
                    GoToNextSyncFunctionCall();
                }
            }

        }

        void onFunctionCallsComplete()
        {
            currentLoaderSyncStep = 0;
            numLoaderFunctionCalls = 0;
            completedFunctionCalls = 0;
            functionCallsComplete = true;

        }

        /// <summary>
        /// Post-load actions run like the pre-load ones, with each exception swallowed on its own.
        /// </summary>
        void onLoadingComplete()
        {
            watch.Stop();
            foreach (System.Action preloadFunctionCall in loaderSettings.loaderPostLoadFunctions)
            {
                try
                {
                    if (preloadFunctionCall != null)
                    {
                        preloadFunctionCall();
                    }
                }
                catch (Exception)
                {
                }
            }

            // Listeners for "onLoadingComplete" run before the outro starts and before isLoading
            // clears.
            EventManager.instance.DispatchEvent("onLoadingComplete");

            StartCoroutine(EndLoadLevel());
            reset();
            isLoading = false;
        }

        /// <summary>
        /// Goes through instance, so calling it may find or create the LoaderManager.
        /// </summary>
        public static void getExternalProductData(bool isAsync = false)
        {
            if (instance.externalDataLoader != null)
            {
                instance.externalDataLoader.GetExternalData(isAsync);
            }
        }

        void reset()
        {
            loaderSettings = null;
        }

        /// <summary>
        /// Both checks run every frame while loading. Scene completion can fire on the same frame
        /// as overall completion.
        /// </summary>
        void Update()
        {
            if (isLoading )
            {
                if (isSceneLoadingComplete())
                {
                    onAllSceneLoadingComplete();
                }
                if (isLoadingComplete())
                {                   
                    onLoadingComplete();
                }
            }

           
        }

        bool isSceneLoadingComplete()
        {
            return (numSceneLoads == completedSceneLoads);
        }

        bool isLoadingComplete()
        {
            return allScenesLoaded && functionCallsComplete;
        }

        /// <summary>
        /// Only scene loads count toward the bar. Loader steps never move it.
        /// </summary>
        int getTotalSteps()
        {
            return numSceneLoads ;
        }

        /// <summary>
        /// Each step adds 1/numSceneLoads. For example, 4 scenes add 0.25 each, reaching 1.0.
        /// </summary>
        void stepLoadingBar()
        {
            loadingBar.CurrentValue = loadingBar.CurrentValue + 1.0f / getTotalSteps();
           

        }

    }

}
