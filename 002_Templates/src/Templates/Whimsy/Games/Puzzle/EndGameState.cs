/*
 * Game-over state. On entering, it dispatches a popup request through EventManager, carrying a DTO
 * whose button callbacks go home, reload the scene, or discard the chosen game type and then
 * reload.
 */
using UnityEngine;
using Advent.Core;
using UnityEngine.SceneManagement;

namespace Templates.Whimsy.Games.Puzzle
{
    public class EndGameState : BaseGameState<EndGameStateDTO>
    {
        protected virtual GameEndPopupDTO _gameFinishedDTO { get; set; } = new GameEndPopupDTO();

        public EndGameState(EndGameStateDTO dto) : base(dto)
        {
            _gameFinishedDTO.OnPlayAgainClicked = OnPlayAgainCallback;
            _gameFinishedDTO.OnDonePlayingClicked = OnDonePlayingCallback;
            _gameFinishedDTO.OnSelectPuzzleClicked = OnSelectPuzzleCallback;
        }

        public override void Enter()
        {
            // Guards against a repeated Enter while running, so the popup is dispatched only once;
            // the dispatch comes before base.Enter, which sets Running.
            if (IsCurrentStatus(StateStatus.Running))
            {
                return;
            }

            _dto.EventManager.DispatchEvent(TemplatePuzzleEvents.ShowGameFinishedPopup, _gameFinishedDTO);
            base.Enter();
        }

        protected virtual void OnDonePlayingCallback()
        {
            SceneNavigator.GoToHomebase();
        }

        protected virtual void OnPlayAgainCallback()
        {
            // Reloading by name rebuilds the active scene from scratch.
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }

        private void OnSelectPuzzleCallback()
        {
            GameStateMachine.DiscardSelectedGameType();
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }

        public override void Exit()
        {
            _gameFinishedDTO = null;

            base.Exit();
        }
    }
}
