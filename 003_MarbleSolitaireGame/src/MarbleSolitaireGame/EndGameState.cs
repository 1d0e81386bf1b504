/*
 * End-of-game state: on entry after a win, it dispatches the win popup event with a DTO whose two
 * callbacks either go to the home base scene or reload the active scene. A loss shows nothing from
 * here. Entering while already running does nothing.
 */
using Advent.Core;
using Templates.Games;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MarbleSolitaireGame
{
    public class EndGameState : BaseGameState<EndGameStateDTO>
    {
        private GameWonPopupDTO _gameWonDTO = new GameWonPopupDTO();

        public EndGameState(EndGameStateDTO dto) : base(dto)
        {
            _gameWonDTO.OnPlayAgainClicked += OnPlayAgainCallback;
            _gameWonDTO.OnDonePlayingClicked += OnDonePlayingCallback;
        }

        public override void Enter()
        {
            if (IsCurrentStatus(StateStatus.Running))
            {
                return;
            }

			// Only IsWin decides what is shown. EventManager must already be set, which
			// GameStateMachine does before each ChangeState.
			if(_dto.IsWin)
			{
				ShowGameWinScreen();
			}

			base.Enter();
		}

        private void ShowGameWinScreen()
        {
            _dto.EventManager.DispatchEvent(MarbleSolitaireEvents.ShowGameWonPopup, _gameWonDTO);
		}

        private void OnDonePlayingCallback() 
        {
            SceneNavigator.GoToHomebase();
        }

        private void OnPlayAgainCallback()
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
		}

		public override void Exit()
		{
            _gameWonDTO = null;
			base.Exit();
		}
	}

	[Serializable]
	public class EndGameStateDTO : BaseStateDTO
	{
        [NonSerialized]
        public bool IsWin;

        [NonSerialized]
		public EventManager EventManager;
    }
}
