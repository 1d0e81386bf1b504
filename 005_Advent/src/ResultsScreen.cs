using UnityEngine;

/// <summary>
/// Refreshes the present indicators and shows the win modal when the screen is entered.
/// </summary>
public class ResultsScreen : GameScreen
{
    public PresentCollectedIndicator[] presentIndicators;
    public SkiGameWinModal winModal;

    /// <summary>
    /// Static, so the flag can be set before this screen is active.
    /// </summary>
    static bool showWinModal;

    void OnEnable()
    {
        UpdateResultsScreen();
        ShowWinModal();
    }

    /// <summary>
    /// Call when switching to this screen from the game, to indicate to the screen
    /// that it should display the win modal once it's switched to
    /// </summary>
    public static void ShowWinModalOnEnter()
    {
        showWinModal = true;
    }

    public void ShowWinModal()
    {
        if (showWinModal)
        {
            // Cleared first so the modal shows once per request.
            showWinModal = false;
            winModal.showModal();
        }
    }

    public void UpdateResultsScreen()
    {
        UpdatePresentIndicators();
    }

    void UpdatePresentIndicators()
    {
        foreach (var indicator in presentIndicators)
        {
            indicator.UpdateState();
        }
    }
}
