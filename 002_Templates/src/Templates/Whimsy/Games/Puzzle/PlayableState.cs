/*
 * Play state: on entry it spawns the chosen game type's board prefab, builds a LogicManager over
 * that board, enables onboarding and announces PlayStateStarted with the game type. When the logic
 * manager reports the game over, it announces PlayStateEnded and then calls the owner's
 * OnGameEnded. Exit disposes the board and logic managers.
 */
using Advent.Core;
using static Templates.Whimsy.Games.Puzzle.TemplatePuzzleEvents;
using Templates.Whimsy.Games;
using UnityEngine;

namespace Templates.Whimsy.Games.Puzzle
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
			{
				return;
			}

			// The board must exist first, because the logic manager's DTO takes the board manager.
			InitializeBoardManager();
			InitializeLogicManager();
			_dto.OnboardingManager.enabled = true;

			_dto.EventManager.DispatchEvent(PlayStateStarted, _dto.GameTypeSelected);
			base.Enter();
		}

		protected virtual void InitializeBoardManager()
		{
			var boardManagerDto = new BoardManagerDTO();
			boardManagerDto.GameTypeSelected = _dto.GameTypeSelected; 
			boardManagerDto.EventManager = _dto.EventManager; 
	
			_boardManager = Object.Instantiate(_dto.GameTypeSelected.BoardPrefab, _dto.BoardContainer);
			_boardManager.Initialize(boardManagerDto);
		}

		protected virtual void InitializeLogicManager()
		{
			var logicManagerDTO = new LogicManagerDTO();
			logicManagerDTO.BoardManager = _boardManager;
			logicManagerDTO.GameTypeSelected = _dto.GameTypeSelected;
			
			_logicManager = new LogicManager(logicManagerDTO);
			// Subscribing before Initialize means an end reported during set-up is still caught.
			_logicManager.OnGameEnded += OnGameEndedCallback;
			_logicManager.Initialize();
		}

		protected virtual void OnGameEndedCallback()
		{
			_dto.EventManager.DispatchEvent(PlayStateEnded, null);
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
