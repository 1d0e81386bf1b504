/*
 * Asks the scene's screen controller to switch to the screen named by sceneToSwitchTo.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class GameScreenSwitchComponent : MonoBehaviour
{
    GameScreenController gameScreenController;
    public string sceneToSwitchTo;

    public UnityEvent onScreenSwitch;

    private void Awake()
    {
        gameScreenController = FindObjectOfType<GameScreenController>();
    }

    public void SwitchToScene()
    {
        // The UnityEvent fires after the screens swap and before the fade out; calls made while
        // another switch is running are dropped.
        gameScreenController.GoToScreen(sceneToSwitchTo, onScreenSwitch != null ? new System.Action(onScreenSwitch.Invoke) : null);
    }
}
