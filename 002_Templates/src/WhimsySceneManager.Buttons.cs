/// <summary>
/// The handlers that Start binds to the restart and levels buttons. Both ask for confirmation
/// first: restart rebuilds the board through the reset modal, levels leaves for the scene set on
/// nav through the exit modal.
/// </summary>
public partial class WhimsySceneManager
{
    private void OnRestartButton()
    {
        ResetModal.SetupModal(RestartBoard, delegate { });
        ResetModal.showModal();
    }

    private void OnLevelsButton()
    {
        ExitModal.SetupModal(GoToNavigationScene, delegate { });
        ExitModal.showModal();
    }
}
