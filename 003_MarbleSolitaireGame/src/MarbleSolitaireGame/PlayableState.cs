/*
 * Gameplay state: on entry it initializes the board, listens for the logic manager's game end,
 * starts the timer on the first slot press and announces the board type. A loss shows the lost
 * popup and plays a sound but stays in this state. From that popup, keep playing only dispatches
 * an event, forfeit leaves to the last hub and play again reloads the scene. A win plays a sound,
 * stops the timer and reports to GameStateMachine. Choosing a game mode saves it to PlayerPrefs
 * and reloads the scene so that selection picks it up.
 */
using Advent.Core;
using Templates.Games;
using Templates.Games.Puzzle;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MarbleSolitaireGame
{
    public class PlayableState : BaseGameState<PlayableStateDTO>
    {
        private GameLostPopupDTO _gameLostDTO = new GameLostPopupDTO();

        public PlayableState(PlayableStateDTO dto) : base(dto)
        {
			_gameLostDTO.OnKeepPlayingClicked += OnKeepPlayingCallback;
			_gameLostDTO.OnForfeitClicked += OnForfeitCallback;
			_gameLostDTO.OnPlayAgainClicked += OnPlayAgainCallback;

			// Registered at construction rather than in Enter; Exit removes it.
			_dto.EventManager.AddEventListener(MarbleSolitaireEvents.GameModeSelected, OnGameModeSelectedCallback);
		}

		public override void Enter()
		{
			if (IsCurrentStatus(StateStatus.Running))
			{
				return;
			}

            _dto.BoardManager.Initialize();

			//add gameEnded event
			_dto.LogicManager.OnGameEnded += OnGameEndedCallback;

			// One-shot subscription: the handler removes itself, so the timer starts only on the
			// first press after entry.
			_dto.BoardManager.OnBoardSlotPressed += OnBoardSlotPressed;
            EventManager.instance.DispatchEvent(MarbleSolitaireEvents.PlayableStateStarted, _dto.BoardManager.BoardType);

			base.Enter();
		}

        private void OnBoardSlotPressed(BoardSlotController obj)
        {
            _dto.BoardManager.OnBoardSlotPressed -= OnBoardSlotPressed;

			// Falls back to the current board's BoardType name when no mode has been saved under
			// the key.
			var gameModeKey = PlayerPrefs.GetString(_dto.GameModeKey, _dto.BoardManager.BoardType.ToString());
			_dto.TimerView.Initialize(_dto.GameTimerKey, gameModeKey);
		}

		private void OnGameModeSelectedCallback(object e) 
        {
            // The event payload must be a boxed BoardType, or this cast throws.
            BoardType boardType = (BoardType)e;
            PlayerPrefs.SetString(_dto.GameModeKey, boardType.ToString());
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }

        private void OnGameEndedCallback(bool isWin)
        {
            //we first show the loose screen if loses
            if (!isWin)
            {
                ShowGameLostScreen();
                //GameplayManager doesnt move to next state
				_dto.EventManager.DispatchEvent(TemplatePuzzleEvents.PlaySoundClip, "game_lose");
                return;
			}

			_dto.EventManager.DispatchEvent(TemplatePuzzleEvents.PlaySoundClip, "game_win");
			_dto.TimerView.OnGameEnded(null);
			_dto.OnGameEnded?.Invoke(isWin);
		}

        private void ShowGameLostScreen()
        {
			_dto.EventManager.DispatchEvent(MarbleSolitaireEvents.ShowGameLostPopup, _gameLostDTO);
        }

		private void OnKeepPlayingCallback()
		{
			_dto.EventManager.DispatchEvent(MarbleSolitaireEvents.OnKeepPlaying);
		}
		private void OnForfeitCallback()
		{
            SceneNavigator.GoToLastHub();
		}

		private void OnPlayAgainCallback()
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
		}

		public override void Exit()
		{
            _dto.BoardManager.Dispose();
			// The OnGameEnded handler added in Enter needs no explicit removal, because
			// BaseLogicManager.Dispose clears that event.
			_dto.LogicManager.Dispose();

			_dto.EventManager.RemoveEventListener(MarbleSolitaireEvents.GameModeSelected, OnGameModeSelectedCallback);
			_dto = null;
			_gameLostDTO = null;

			base.Exit();
		}
	}

	[Serializable]
	public class PlayableStateDTO : BaseStateDTO
	{
        /// <summary>
        /// Fields without NonSerialized come from the inspector; the NonSerialized ones are filled
        /// by GameStateMachine before the state is created.
        /// </summary>
        public OnboardingManager OnboardingManager;
		public TimersView TimerView;
		public string GameTimerKey;

		[NonSerialized]
		public Action<bool> OnGameEnded;

        [NonSerialized]
        public BaseBoardManager BoardManager;

		[NonSerialized]
		public EventManager EventManager;

		[NonSerialized]
		public BaseLogicManager LogicManager;

		[NonSerialized]
		public string GameModeKey;
	}
}
