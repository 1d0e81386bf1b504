using Templates.Whimsy.Games.Puzzle;
using Advent.Core;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Templates.Whimsy.Games
{
    /// <summary>
    /// This class contains data and functions to manage a game's UI. This is a base class
    /// so that child classes can interact with it and modify it to fit the needs of the game
    /// that the UI is being built for.
    /// </summary>
    public class BaseUIManager : BaseMonoBehaviorManager
    {
        [Space(10)]
        [SerializeField] protected ConfirmModal _exitModal;
        [SerializeField] protected ConfirmModal _restartModal;


        /// <summary>
        /// Function to show the exit confirm modal.
        /// </summary>
        public virtual void ShowExitModal()
        {

            // Exit drops the chosen game type and reloads the scene, so it opens on game select.
            _exitModal.SetupModal(() =>
            {
                GameStateMachine.DiscardSelectedGameType();
                SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            }, () => { });
            _exitModal.showModal();
        }

        /// <summary>
        /// Function to show the restart confirm modal.
        /// </summary>
        public virtual void ShowRestartModal()
        {

            // Restart reloads the scene and keeps the chosen game type.
            _restartModal.SetupModal(() =>
            {
                SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            }, () => { });
            _restartModal.showModal();
        }
    }
}
