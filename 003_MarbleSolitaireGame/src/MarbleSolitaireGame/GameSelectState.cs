/*
 * First state: it picks a board type, instantiates the matching board prefab under the configured
 * parent and hands the new board to OnBoardCreated. The type comes from a string saved in
 * PlayerPrefs under GameModeKey, or DefaultBoardType when no value is saved. The callback runs
 * synchronously inside Enter, so whatever it triggers happens before base.Enter runs on this
 * state.
 */
using System;
using System.Collections.Generic;
using Advent.Core;
using Templates.Games;
using Templates.Games.Puzzle;
using UnityEngine;

namespace MarbleSolitaireGame
{
    public class GameSelectState : BaseGameState<GameSelectStateDTO>
    {
        private GameModeSelectPopupDTO _gameSelectDTO = new GameModeSelectPopupDTO();

        public GameSelectState(GameSelectStateDTO dto) : base(dto)
        {
			_gameSelectDTO.OnBoardTypeSelected = OnBoadTypeSelected;
		}

		public override void Enter()
		{
			if (IsCurrentStatus(StateStatus.Running))
			{
				return;
			}

			GameSelect();

			base.Enter();
		}

		private void GameSelect()
        {
			var boardType = _dto.DefaultBoardType;
			if (PlayerPrefs.HasKey(_dto.GameModeKey))
			{
				// Enum.Parse throws if the stored string is not a BoardType name.
				boardType = (BoardType)Enum.Parse(typeof(BoardType), PlayerPrefs.GetString(_dto.GameModeKey));
			}

            // This pass only confirms that a prefab of the chosen type exists. A missing prefab
            // therefore raises an exception here instead of reaching the logged error in
            // OnBoadTypeSelected.
            foreach (var board in _dto.BoardPrefabs)
            {
                if (board.BoardType == boardType)
                {
                    OnBoadTypeSelected(boardType);
                    return;
				}
			}

            throw new Exception($"No game mode found for: {boardType}");
        }

        /// <summary>
        /// Also assigned as the popup DTO's selection callback. It uses the first prefab in list
        /// order whose type matches.
        /// </summary>
        private void OnBoadTypeSelected(BoardType boardType)
        {
			foreach (var board in _dto.BoardPrefabs)
			{
				if (board.BoardType == boardType)
				{
					InstantiateSelectedBoard(board, _dto.BoardParent);
					return;
				}
			}

			Debug.LogError($"Board with type {boardType} could not be found in the list!");
		}

        private void InstantiateSelectedBoard(BaseBoardManager boardPrefab, Transform boardParent)
        {
            BaseBoardManager selectedBoard = GameObject.Instantiate(boardPrefab, boardParent);

            _dto.OnBoardCreated?.Invoke(selectedBoard);
        }

        public override void Exit()
        {
            _gameSelectDTO = null;
            base.Exit();
        }
    }

    [Serializable]
    public class GameSelectStateDTO : BaseStateDTO
    {
        public string GameModeKey;
        public BoardType DefaultBoardType;
        public List<BaseBoardManager> BoardPrefabs;
        public Transform BoardParent;

        [NonSerialized]
        public EventManager EventManager;
		[NonSerialized]
		public Action<BaseBoardManager> OnBoardCreated;
    }
}
