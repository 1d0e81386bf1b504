/*
 * Before any scene loads, this restores a windowed game to its saved windowed size, or falls back
 * to a size from the acceptable resolution list. Then, from the scene that holds it, it loads the
 * scene named in the inspector after one frame.
 */
using System.Collections;
using System.Collections.Generic;
using Advent.Core;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Advent.Core {

    public class BootstrapManager : MonoBehaviour {
        public string goToScene;
        
        /// <summary>
        /// Unity calls this static method once at startup without needing an instance in any scene.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void OnBeforeSceneLoadRuntimeMethod()
        {
            if (!Screen.fullScreen)
            {
                List<Resolution> supportedResolutions = ResolutionSettings.pickAcceptableResList();
                // Same fallback as ResolutionSettings: the second-largest acceptable size, or the
                // only one, when nothing is saved.
                int fallbackIndex = supportedResolutions.Count > 1 ? 1 : 0;
                int windowedWidth = PlayerPrefs.GetInt("Windowed_size_width", supportedResolutions[fallbackIndex].width);
                int windowedHeight = PlayerPrefs.GetInt("Windowed_size_height", supportedResolutions[fallbackIndex].height);
                Screen.SetResolution(windowedWidth, windowedHeight, false,  60);
            }
        }

        private IEnumerator Start() {
            // Defers the scene load until the first frame has finished rendering.
            yield return new WaitForEndOfFrame();
            SceneManager.LoadScene(goToScene);
        }
    }
}
