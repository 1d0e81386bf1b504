/*
 * Offers exit and restart confirmations that both reload the current scene. Exit also clears the
 * remembered game type, so the reloaded GameStateMachine returns to game selection instead of
 * going straight into play.
 */
using Advent.Core;
using Templates.Games.Puzzle;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Templates.Games
{
    public class BaseUIManager : BaseMonoBehaviorManager
    {
        [Space(10)]
        [SerializeField] protected ConfirmModal _exitModal;
        [SerializeField] protected ConfirmModal _restartModal;

        public virtual void ShowExitModal()
        {
            // Callbacks are set before the modal is shown, and the second callback does nothing.
            _exitModal.SetupModal(() =>
            {
                GameStateMachine.DiscardSelectedGameType();
                SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            },
            () =>
            {
            });

            _exitModal.showModal();
        }

        public virtual void ShowRestartModal()
        {
            _restartModal.SetupModal(() =>
            {
                SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            },
            () =>
            {
            });

            _restartModal.showModal();
        }
    }
}
