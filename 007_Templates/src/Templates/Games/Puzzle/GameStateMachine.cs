/*
 * Drives the puzzle game through selection, play and end states, building a fresh state object
 * with its DTO for each change. The chosen game type lives in a static field, so it survives scene
 * reloads. Start goes straight to play when a type is remembered and otherwise opens selection,
 * and a selection then starts play. When play reports that the game has ended, the end state takes
 * over, and destroying the machine exits whichever state is current.
 */
using Advent.Core;
using UnityEngine;

namespace Templates.Games.Puzzle
{
    public class GameStateMachine : MonoBaseStateMachine
    {
        [SerializeField] protected GameSelectStateDTO _gameSelectStateDTO;
        [SerializeField] protected PlayableStateDTO _gamePlayableStateDTO;
        [SerializeField] protected EndGameStateDTO _gameEndStateDTO;
        
        /// <summary>
        /// Static so that the restart and play-again reloads keep the selection;
        /// DiscardSelectedGameType clears it.
        /// </summary>
        protected static GameTypeAssetsDTO _gameTypeSelected;
        
        public static void DiscardSelectedGameType()
        {
            _gameTypeSelected = null;
        }

        public static bool IsSelectedGameType()
        {
            return _gameTypeSelected != null;
        }

        protected virtual void Start()
        {
            if (IsSelectedGameType())
            {
                // Skips selection when a type is remembered from before the reload.
                StartGamePlayState(_gameTypeSelected);
                return;
            }
            
            StartGame();
        }

        protected virtual void StartGame()
        {
            StartGameSelectState();
        }

        protected virtual void StartGameSelectState()
        {
            _gameSelectStateDTO.EventManager = EventManager.instance;
            // A selection reaches StartGamePlayState through this callback.
            _gameSelectStateDTO.OnGameTypeSelected = OnBoardCreatedCallback;
            ChangeState(new GameSelectState(_gameSelectStateDTO));
        }

        protected virtual void OnBoardCreatedCallback(GameTypeAssetsDTO gameType)
        {
            StartGamePlayState(gameType);
        }

        protected virtual void StartGamePlayState(GameTypeAssetsDTO gameType)
        {
            // Remembered before the state is built, so a later reload restarts this same type.
            _gameTypeSelected = gameType;
            _gamePlayableStateDTO.GameTypeSelected = gameType;
            _gamePlayableStateDTO.EventManager = EventManager.instance;
            // PlayableState invokes this when LogicManager reports the end.
            _gamePlayableStateDTO.OnGameEnded += OnGameEndedCallback;
            ChangeState(new PlayableState(_gamePlayableStateDTO));
        }

        protected virtual void OnGameEndedCallback()
        {
           StartEndGameState();
        }

        protected virtual void StartEndGameState()
        {
            _gameEndStateDTO.EventManager = EventManager.instance;
            ChangeState(new EndGameState(_gameEndStateDTO));
        }

        protected virtual void OnDestroy()
        {
            Dispose();
        }

        public override void Dispose()
        {
            // For PlayableState this disposes the board and logic managers.
            CurrentActiveState.Exit();
            base.Dispose();
        }
    }
}
