using UnityEngine;
using Advent.Core;
using UnityEngine.SceneManagement;

/// <summary>
/// Sends the player back to the scene stored under LAST_SCENE_VISIT, falling back to a scene
/// component or homebase when that is impossible.
/// </summary>
public class BackToLastSceneButton : MonoBehaviour {
    public SceneTransitionType sceneTransitionType;
    public SceneNavigationComponent backupSceneNav;
    public void OnClick() {
        if (PlayerPrefs.HasKey("LAST_SCENE_VISIT")) {
            // Skip going "back" when the stored scene is the one already open, since that would
            // just reload it.
            if (PlayerPrefs.GetString("LAST_SCENE_VISIT") != SceneManager.GetActiveScene().name) {
                SceneNavigator.GoToLastScene(sceneTransitionType);
                return;
            }
        } 
        // If there was no last scene or it is the currently active scene, then either do the optional scene navigation or a simple go to homebase.
        if (backupSceneNav != null) {
            backupSceneNav.GoToScene();
        } else {
            SceneNavigator.GoToHomebase();
        }          
    }

    /// <summary>
    /// Unlike OnClick, this does not check whether the stored scene is the active one.
    /// </summary>
    public static void TryGoToLastScene(SceneTransitionType sceneTransitionType = SceneTransitionType.NONE) {
        if (PlayerPrefs.HasKey("LAST_SCENE_VISIT")) {
            SceneNavigator.GoToLastScene(sceneTransitionType);
        } else {
            SceneNavigator.GoToHomebase();
        }          
    }
}
