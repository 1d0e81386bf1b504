/*
 * Remembers, for each gallery key, the scene the player came from, and returns there on click.
 * Start reads the LAST_SCENE_VISIT preference into a static dictionary, unless that scene is
 * excluded, so the entry survives scene loads. OnClick goes to the stored scene, or to the
 * homebase when there is no key or no entry.
 */
using System.Collections.Generic;
using UnityEngine;
using Advent.Core;

public class BuilderGalleryBackToLastSceneButton : MonoBehaviour
{
    public string galleryKey;

    public static Dictionary<string, string> lastSceneStorage = new Dictionary<string, string>();

    public SceneTransitionType sceneTransitionType;

    public string[] excludedScenes;

    void Start()
    {
        if (string.IsNullOrWhiteSpace(galleryKey))
            return;

        if (PlayerPrefs.HasKey("LAST_SCENE_VISIT"))
        {
            var lastScene = PlayerPrefs.GetString("LAST_SCENE_VISIT");
            foreach(var exludedScene in excludedScenes)
            {
                if(lastScene == exludedScene)
                {
                    // An excluded last scene leaves any earlier stored entry for this key
                    // unchanged.
                    return;
                }
            }

            lastSceneStorage[galleryKey] = lastScene;
        }
    }

    public void OnClick()
    {
        if (string.IsNullOrWhiteSpace(galleryKey))
        {
            SceneNavigator.GoToHomebase(sceneTransitionType);
            return;
        }

        if (lastSceneStorage.TryGetValue(galleryKey, out string scene))
        {
            SceneNavigator.GoToScene(scene, sceneTransitionType);
        }
        else
        {
            SceneNavigator.GoToHomebase(sceneTransitionType);
        }
    }
}
