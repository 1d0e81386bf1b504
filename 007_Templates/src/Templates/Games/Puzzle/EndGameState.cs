/*
 * Shows the finished-game popup by dispatching its DTO on the EventManager and handles its three
 * buttons. Done goes to the home base. Play again reloads the scene and keeps the static game
 * type, so play restarts directly. Select puzzle clears that type first, so the reload returns to
 * selection.
 */
using Advent.Core;
using UnityEngine.SceneManagement;

namespace Templates.Games.Puzzle
{
    public class EndGameState : BaseGameState<EndGameStateDTO>
    {
        protected virtual GameEndPopupDTO _gameFinishedDTO { get; set; } = new GameEndPopupDTO();

        /// <summary>
        /// The callbacks are wired once per state object, before Enter dispatches the DTO.
        /// </summary>
        public EndGameState(EndGameStateDTO dto) : base(dto)
        {
            _gameFinishedDTO.OnPlayAgainClicked = OnPlayAgainCallback;
            _gameFinishedDTO.OnDonePlayingClicked = OnDonePlayingCallback;
            _gameFinishedDTO.OnSelectPuzzleClicked = OnSelectPuzzleCallback;
        }

        public override void Enter()
        {
            // Repeats the base guard so the popup is requested only once.
            if (IsCurrentStatus(StateStatus.Running))
                return;

            _dto.EventManager.DispatchEvent(TemplatePuzzleEvents.ShowGameFinishedPopup, _gameFinishedDTO);
            base.Enter();
        }

        protected virtual void OnDonePlayingCallback()
        {
            SceneNavigator.GoToHomebase();
        }

        protected virtual void OnPlayAgainCallback()
        {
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
