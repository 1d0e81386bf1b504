using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Shows one GameScreen at a time and switches between them behind a fade.
/// </summary>
public class GameScreenController : MonoBehaviour
{
    public GameScreen[] gameScreens;
    public ScreenTransition screenTransition;

    public event System.Action<string> OnScreenSwitched;

    /// <summary>
    /// Requests made during a switch are dropped, not queued.
    /// </summary>
    bool isChangingScreens;

    void Start()
    {
        // The first array entry is the screen shown at startup, with no fade.
        GoToScreenImmediately(gameScreens[0]);
    }

    public void GoToScreen(string ID)
    {
        GoToScreen(ID, null);
    }

    public void GoToScreenImmediately(GameScreen screenToEnter)
    {
        foreach (var screen in gameScreens)
        {
            screen.gameObject.SetActive(screen == screenToEnter);
        }
    }

    /// <summary>
    /// An unknown ID is ignored. With duplicate ids the last match wins.
    /// </summary>
    public void GoToScreen(string ID, System.Action onSwitchCallback = null)
    {
        if (isChangingScreens) return;

        GameScreen screenToEnter = null;

        //screen IDs are not case sensitive
        ID = ID.ToUpperInvariant();

        //Find the screen in gameScreens whose name matches ID 
        foreach (var screen in gameScreens)
        {
            if (screen.id.ToUpperInvariant() == ID)
            {
                screenToEnter = screen;
            }
        }

        //bail out if the screen couldn't be found
        if (screenToEnter == null)
        {
            return;
        }

        // The switch runs on this component's coroutine, so disabling this object would leave
        // isChangingScreens set.
        StartCoroutine(SwitchScreens(screenToEnter, onSwitchCallback));
    }

    /// <summary>
    /// Triggers the fade transition between screens
    /// Brings up screenToEnter instead of screenToExit
    /// </summary>
    IEnumerator SwitchScreens(GameScreen screenToEnter, System.Action onSwitchCallback = null)
    {
        isChangingScreens = true;

        screenTransition.FadeIn();

        //Give screen transition time to finish fading
        yield return new WaitForSeconds(screenTransition.TotalFadeInTime);

        //Switch the old screen with the new one
        foreach (var screen in gameScreens)
        {
            // Swapped while the overlay covers the screen.
            screen.gameObject.SetActive(screen == screenToEnter);
        }

        //Notify the caller that the screen has just been switched
        onSwitchCallback?.Invoke();

        screenTransition.FadeOut();

        // Waits so a new request cannot start during the fade out.
        yield return new WaitForSeconds(screenTransition.TotalFadeOutTime);
        //Done
        isChangingScreens = false;
    }
}
