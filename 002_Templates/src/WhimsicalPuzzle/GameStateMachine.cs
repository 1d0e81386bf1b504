/*
 * Starts play at once with the game type at GameIndex. It builds a PlayableStateDTO from the
 * shared event manager and from the board container and onboarding manager of
 * _gamePlayableStateDTO, then starts the timer. When play ends it dispatches
 * VictoryAnimationTriggered and asks the WhimsySceneManager found in Start to show the win panel.
 * ResetBoard and GameSelect destroy the board container's first child before starting the next
 * state.
 */
using Advent.Core;
using Templates.Whimsy.Games;
using Templates.Whimsy.Games.Puzzle;
using UnityEngine;

namespace WhimsicalPuzzle
{
    /// <summary>
    /// Starts different top-level game states and manages game state transitions.
    /// </summary>
    public class GameStateMachine : Templates.Whimsy.Games.Puzzle.GameStateMachine
    {
        public WhimsyTimer timer;
        public PlayableStateDTO PlayState;
        public int GameIndex;

        WhimsySceneManager sceneManager;

        /// <summary>
        /// GameIndex must be a valid index into the asset list, or the list indexer throws.
        /// </summary>
        protected override void Start()
        {
            _gameTypeSelected = _gameSelectStateDTO.GameTypeAssetsSO.GameTypeAssetsDTOs[GameIndex];


            StartGamePlayState(_gameTypeSelected);

            if (sceneManager == null)
            {
                sceneManager = FindFirstObjectByType<WhimsySceneManager>();
            }
        }

        public void DebugWin()
        {

            // Runs the same steps as a real game end.
            base.OnGameEndedCallback();
            EventManager.instance.DispatchEvent("VictoryAnimationTriggered", null);
            sceneManager.StartWinPanelDelay();
        }

        protected override void OnGameEndedCallback()
        {
            base.OnGameEndedCallback();

            EventManager.instance.DispatchEvent("VictoryAnimationTriggered", null);

            sceneManager.StartWinPanelDelay();
        }

        protected override void StartGamePlayState(Templates.Whimsy.Games.Puzzle.GameTypeAssetsDTO gameType)
        {
            _gameTypeSelected = gameType;

            PlayableStateDTO dto = new PlayableStateDTO();
            dto.GameTypeSelected = gameType;
            dto.EventManager = EventManager.instance;
            // Ties the state's end event to OnGameEndedCallback, which triggers the victory steps.
            dto.OnGameEnded += OnGameEndedCallback;

            dto.BoardContainer = _gamePlayableStateDTO.BoardContainer;

            dto.OnboardingManager = _gamePlayableStateDTO.OnboardingManager;

            this.PlayState = dto;
            ChangeState(new PlayableState(dto));

            timer.StartTimer();
        }

        public void GameSelect()
        {
            Destroy(_gamePlayableStateDTO.BoardContainer.GetChild(0).gameObject);

            GameStateMachine.DiscardSelectedGameType();
            StartGameSelectState();

            
        }
        public void ResetBoard()
        {
            Destroy(_gamePlayableStateDTO.BoardContainer.GetChild(0).gameObject);

            StartGamePlayState(_gameTypeSelected);

           
        }
    }
}
