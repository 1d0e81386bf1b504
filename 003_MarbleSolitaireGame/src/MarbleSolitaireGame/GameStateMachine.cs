/*
 * Drives the game through three states in order: board selection, play and end. Selection calls
 * back with the created board, which starts play with a new LogicManager and UndoManager bound to
 * that board. Play calls back with the outcome, which starts the end state. The DTOs are filled in
 * the inspector and reused, with their runtime fields set just before each state is created.
 */
using Advent.Core;
using Templates.Games;
using UnityEngine;

namespace MarbleSolitaireGame
{
    public class GameStateMachine : MonoBaseStateMachine
    {
        [SerializeField]
        private GameSelectStateDTO _gameSelectStateDTO;
        [SerializeField]
        private PlayableStateDTO _gamePlayableStateDTO;
        [SerializeField]
        private EndGameStateDTO _gameEndStateDTO;

        void Start()
        {
            StartGame();
        }

        public void StartGame() 
        {
            StartGameSelectState();
        }

        private void StartGameSelectState()
        {
            _gameSelectStateDTO.EventManager = EventManager.instance;
            _gameSelectStateDTO.OnBoardCreated = OnBoardCreatedCallback;
			ChangeState(new GameSelectState(_gameSelectStateDTO));
        }

        private void OnBoardCreatedCallback(BaseBoardManager obj)
        {
            StartGamePlayState(obj);
        }

        /// <summary>
        /// Inspector context-menu shortcut that jumps straight to the end state as a win.
        /// </summary>
        [ContextMenu("Force Win Game")]
        private void ForceWinGame()
        {
            StartEndGameState(isWin: true);
        }

        private void StartGamePlayState(BaseBoardManager gameBoard)
        {
            // Each board gets its own LogicManager and UndoManager. The LogicManager constructor
            // subscribes to this board's slot presses and to the undo manager's results.
            BaseLogicManagerDTO logicManagerDTO = new BaseLogicManagerDTO()
            {
                BoardManager = gameBoard,
                UndoManager = new UndoManager(EventManager.instance)
            };
            _gamePlayableStateDTO.LogicManager = new LogicManager(logicManagerDTO);

			_gamePlayableStateDTO.EventManager = EventManager.instance;
            _gamePlayableStateDTO.BoardManager = gameBoard;
            _gamePlayableStateDTO.OnGameEnded = OnGameEndedCallback;
            // Copied so that PlayableState reads and writes the same PlayerPrefs key that
            // selection uses.
            _gamePlayableStateDTO.GameModeKey = _gameSelectStateDTO.GameModeKey;
			ChangeState(new PlayableState(_gamePlayableStateDTO));
        }

        /// <summary>
        /// PlayableState invokes this only on a win, so outside ForceWinGame the end state receives
        /// true.
        /// </summary>
        private void OnGameEndedCallback(bool isWin)
        {
            StartEndGameState(isWin);
        }

        private void StartEndGameState(bool isWin)
        {
            _gameEndStateDTO.IsWin = isWin;
			_gameEndStateDTO.EventManager = EventManager.instance;
            ChangeState(new EndGameState(_gameEndStateDTO));
        }
    }
}
