/*
 * Shows or hides this screen's GameObject, then invokes the matching UnityEvent so listeners run
 * after the active state changes.
 */
using UnityEngine;
using UnityEngine.Events;

public class TileSliderPuzzleSelectionScreen : MonoBehaviour
{
    public UnityEvent OnShow;
    public UnityEvent OnHide;

    public void Show()
    {
        gameObject.SetActive(true);
        OnShow.Invoke();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        OnHide.Invoke();
    }
}
