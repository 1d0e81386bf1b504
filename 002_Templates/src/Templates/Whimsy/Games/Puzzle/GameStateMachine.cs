/*
 * Unity component driving the puzzle flow through game selection, play and end game. Each Start*
 * method fills the matching serialized DTO with the shared EventManager instance and a callback,
 * then ChangeState swaps in a new state object. The chosen game type is kept in a static field, so
 * it outlives this component.
 */
using Advent.Core;
using UnityEngine;

namespace Templates.Whimsy.Games.Puzzle
{
	public class GameStateMachine : MonoBaseStateMachine
	{
		[SerializeField] protected GameSelectStateDTO _gameSelectStateDTO = default;
		[SerializeField] protected PlayableStateDTO _gamePlayableStateDTO = default;
		[SerializeField] protected EndGameStateDTO _gameEndStateDTO = default;
		
		protected static GameTypeAssetsDTO _gameTypeSelected;

		public static void DiscardSelectedGameType() => _gameTypeSelected = null;
		public static bool IsSelectedGameType() => _gameTypeSelected != null;
		
		protected virtual void Start()
		{
			// A selection left over from an earlier run, such as after a scene reload, skips the
			// selection state and starts play directly.
			if (IsSelectedGameType())
			{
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
			_gameSelectStateDTO.OnGameTypeSelected = OnBoardCreatedCallback;
			ChangeState(new GameSelectState(_gameSelectStateDTO));
		}

		protected virtual void OnBoardCreatedCallback(GameTypeAssetsDTO gameType)
		{
			StartGamePlayState(gameType);
		}

		protected virtual void StartGamePlayState(GameTypeAssetsDTO gameType)
		{
			_gameTypeSelected = gameType;
			_gamePlayableStateDTO.GameTypeSelected = gameType;
			_gamePlayableStateDTO.EventManager = EventManager.instance;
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
			// Exiting first lets the active state release what it built, such as PlayableState's
			// board and logic managers.
			CurrentActiveState.Exit();
			base.Dispose();
		}
	}
}
