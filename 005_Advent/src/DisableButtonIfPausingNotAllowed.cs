using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Disable a button's 'interactable' property automatically when the game is allowed to be paused or not.
/// </summary>
public class DisableButtonIfPausingNotAllowed : MonoBehaviour
{
    /// <summary>
    /// Mirrors PausingAllowed onto the button every frame.
    /// </summary>
    private Button button;

    void Start()
    {
        button = GetComponent<Button>();
    }

    void Update()
    {
        button.interactable = SkiGameController.instance.PausingAllowed;
    }
}
