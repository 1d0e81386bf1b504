/*
 * Runs one round of play. Enter instantiates the selected board prefab under the container and
 * initializes it, then creates a LogicManager that needs that board, enables onboarding and
 * announces PlayStateStarted with the game type. When LogicManager reports completion, the state
 * announces PlayStateEnded and calls the DTO's OnGameEnded, which GameStateMachine uses to switch
 * to the end state. That switch calls Exit, which disposes both managers.
 */
using Advent.Core;
using UnityEngine;

namespace Templates.Games.Puzzle
{
    public class PlayableState : BaseGameState<PlayableStateDTO>
    {
        protected LogicManager _logicManager;
        protected BoardManager _boardManager;

        public PlayableState(PlayableStateDTO dto) : base(dto)
        {
        }

        public override void Enter()
        {
            if (IsCurrentStatus(StateStatus.Running))
                return;

            InitializeBoardManager();
            InitializeLogicManager();
            
            _dto.OnboardingManager.enabled = true;
            
            _dto.EventManager.DispatchEvent(TemplatePuzzleEvents.PlayStateStarted, _dto.GameTypeSelected);
            base.Enter();
        }

        protected virtual void InitializeBoardManager()
        {
            BoardManagerDTO dto = new BoardManagerDTO();
            dto.GameTypeSelected = _dto.GameTypeSelected;
            dto.EventManager = _dto.EventManager;
            // Instantiate returns the BoardManager on the clone, parented to BoardContainer.
            _boardManager = Object.Instantiate(_dto.GameTypeSelected.BoardPrefab, _dto.BoardContainer);
            _boardManager.Initialize(dto);
        }

        protected virtual void InitializeLogicManager()
        {
            LogicManagerDTO dto = new LogicManagerDTO();
            dto.BoardManager = _boardManager;
            dto.GameTypeSelected = _dto.GameTypeSelected;
            _logicManager = new LogicManager(dto);
            // Subscribed before Initialize, since the end can only be raised by later drops.
            _logicManager.OnGameEnded += OnGameEndedCallback;
            _logicManager.Initialize();
        }

        protected virtual void OnGameEndedCallback()
        {
            // This runs inside the drop handling, so the switch to the end state and this state's
            // Exit both happen before the drop callbacks return.
            _dto.EventManager.DispatchEvent(TemplatePuzzleEvents.PlayStateEnded, null);
            _dto.OnGameEnded?.Invoke();
        }

        public override void Exit()
        {
            _boardManager.Dispose();
            _logicManager.Dispose();
            base.Exit();
        }
    }
}
