using Advent.Core;
using Advent.Utilities;
using UnityEngine;

/// <summary>
/// Handles open/close of the expand UI menu when the hamburger button is pressed. It also handles events that occur when buttons on
/// the screen get pressed - specifically the restart and exit buttons.
/// </summary>
public class GameExpandUIController : MonoBehaviour
{
    #region Variables
    [Header("Modals")]
    public ConfirmModal exitModal;
    public ConfirmModal restartModal;
    #endregion

    #region Unity Lifecycle Methods
    protected virtual void Start()
    {
        // Subscribe to events
        SkiGameController.OnPausingAllowedChanged += OnPausingAllowedChanged;

        // Subscribe modals to events
        if (exitModal) exitModal.SetupModal(SkiGameController.instance.ExitToTitle, SkiGameController.instance.UnpauseGame);
        // Confirm restarts the game with a fade; cancel unpauses.
        if (restartModal) restartModal.SetupModal(SkiGameController.instance.ResetGameWithFade, SkiGameController.instance.UnpauseGame);
    }

    protected void OnDestroy()
    {
        // Unsubscribe to events
        SkiGameController.OnPausingAllowedChanged -= OnPausingAllowedChanged;
    }

    protected void OnPausingAllowedChanged(bool isAllowed)
    {
        // Modals are closed when pausing becomes disallowed, so they cannot stay open during play.
        if (!isAllowed)
        {
            ForceCloseModals();
        }
    }
    #endregion

    #region UI Animation Methods
    public void ClickedExpandUI()
    {
        ExpandUI expand = SkiGameController.instance.expandUI;
        if (!expand) return;

        // IsOpen is read after the menu toggles, so an open menu pauses the game and a closed one
        // resumes it.
        if (expand.IsOpen)
            SkiGameController.instance.PauseGame();
        else
            SkiGameController.instance.UnpauseGame();
    }

    public void ForceCloseModals()
    {
        if (exitModal) exitModal.hideModal();

        if (restartModal) restartModal.hideModal();
    }
    #endregion

    #region Button Event Methods
    public void ExitButtonPressed()
    {
        // The button does nothing while pausing is disallowed.
        if (!SkiGameController.instance.PausingAllowed) return;

        SkiGameController.instance.PauseGame();
        if (exitModal) exitModal.showModal();
    }
    public void NewGameButtonPressed()
    {
        if (!SkiGameController.instance.PausingAllowed) return;

        SkiGameController.instance.PauseGame();
        if (restartModal) restartModal.showModal();
    }
    #endregion
}
