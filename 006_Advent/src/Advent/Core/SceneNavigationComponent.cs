using UnityEngine;

namespace Advent.Core
{
    /// <summary>
    /// Lets a button or scene object navigate through SceneNavigator to the scene set in the
    /// inspector.
    /// </summary>
    public class SceneNavigationComponent : MonoBehaviour
    {
        public string sceneToNavigateTo;

        public void GoToScene()
        {
            SceneNavigator.GoToScene(sceneToNavigateTo);
        }

        public void GoToHomebase()
        {
            SceneNavigator.GoToHomebase();
        }
    }
}
